// Stand-in for Unity's Resources and TextAsset: Resources.Load reads a text asset from the folder
// Resources/ next to the program (AppContext.BaseDirectory), as the build copies the game's
// Resources folder there. The same path gives the same asset each time.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string content;

        internal TextAsset(string name, string content)
        {
            this.name = name;
            this.content = content;
        }

        public string text
        {
            get { return content; }
        }
    }

    public static class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>
        /// The asset at path (relative to Resources/, without extension), or null when there is none.
        /// Text files are the only assets here.
        /// </summary>
        public static Object Load(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string key = path.Replace('\\', '/').Trim('/');
            if (loaded.TryGetValue(key, out Object cached) && cached != null) return cached;
            string root = Path.Combine(AppContext.BaseDirectory, "Resources");
            foreach (string extension in textExtensions)
            {
                string file = Path.Combine(root, key.Replace('/', Path.DirectorySeparatorChar) + extension);
                if (!File.Exists(file)) continue;
                TextAsset asset = new TextAsset(Path.GetFileName(key), File.ReadAllText(file));
                loaded[key] = asset;
                return asset;
            }
            return null;
        }
    }
}
