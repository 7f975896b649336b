// Stand-in for Unity's renderers, materials, meshes and shaders: they keep their state (enabled,
// material, colour, shadow casting) and draw nothing. StaticBatchingUtility combines nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1
    }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material assigned;
        [NonSerialized] bool ownsInstance;

        public bool enabled { get; set; } = true;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;

        /// <summary>
        /// This renderer's own material: reading it the first time copies the assigned material (or
        /// makes a default one), so changes to it touch this renderer only, as in Unity.
        /// </summary>
        public Material material
        {
            get
            {
                if (!ownsInstance || assigned == null)
                {
                    assigned = assigned == null ? new Material("Default-Material (Instance)") : new Material(assigned);
                    ownsInstance = true;
                }
                return assigned;
            }
            set
            {
                assigned = value;
                ownsInstance = false;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public bool updateWhenOffscreen { get; set; }
    }

    public class TrailRenderer : Renderer
    {
    }

    public class Material : Object
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public Color color { get; set; } = Color.white;

        internal Material(string name)
        {
            this.name = name;
        }

        internal Material(Material source)
        {
            name = source.name.EndsWith(" (Instance)") ? source.name : source.name + " (Instance)";
            color = source.color;
            foreach (KeyValuePair<int, float> pair in source.floats) floats[pair.Key] = pair.Value;
        }

        public void SetFloat(int nameID, float value)
        {
            floats[nameID] = value;
        }
    }

    public class Mesh : Object
    {
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>The same id for the same property name for the whole run.</summary>
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id))
                {
                    id = ids.Count + 1;
                    ids[name] = id;
                }
                return id;
            }
        }
    }

    public static class StaticBatchingUtility
    {
        /// <summary>Nothing is drawn here, so there is nothing to batch: the objects stay as they are.</summary>
        public static void Combine(GameObject staticBatchRoot)
        {
        }
    }
}
