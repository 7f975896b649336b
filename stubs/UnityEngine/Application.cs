// Stand-in for Unity's Application, Cursor, Screen, QualitySettings and SystemInfo: the state they
// hold, with no window behind them. Application.persistentDataPath is the folder named by the
// environment variable UNITY_PERSISTENT_DATA_PATH, or a folder in the user's home.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        LinuxPlayer = 13,
        Android = 11,
        IPhonePlayer = 8
    }

    public static class Application
    {
        public static bool isEditor
        {
            // Always false in this stub, while Unity returns true when running in the Editor.
            get { return false; }
        }

        public static RuntimePlatform platform
        {
            // Fixed to LinuxPlayer whatever machine runs it, unlike Unity, which reports the real
            // platform.
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "DefaultCompany", "Game");
                }
                return path;
            }
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            // Only logs and raises Engine.QuitRequested, where Unity's Quit closes the player.
            Engine.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // Only logs the address, where Unity opens it in the system's browser.
            Debug.Log("Application.OpenURL: " + url);
        }
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }

        internal static void Reset()
        {
            visible = true;
            lockState = CursorLockMode.None;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }

    public static class Screen
    {
        static readonly int[][] sizes = { new[] { 1280, 720 }, new[] { 1366, 768 }, new[] { 1600, 900 }, new[] { 1920, 1080 } };

        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen { get; set; }

        public static Resolution[] resolutions
        {
            // A fixed list of four 60 Hz modes, not the monitor's supported modes as in Unity.
            get { return sizes.Select(s => new Resolution { width = s[0], height = s[1], refreshRate = 60 }).ToArray(); }
        }

        public static Resolution currentResolution
        {
            get { return resolutions.Last(); }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            width = currentResolution.width;
            height = currentResolution.height;
            fullScreen = true;
        }

        static Screen()
        {
            Reset();
        }
    }

    public static class QualitySettings
    {
        static int level = 5;

        public static string[] names
        {
            get { return new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" }; }
        }

        public static int vSyncCount { get; set; } = 1;

        public static int GetQualityLevel()
        {
            return level;
        }

        public static void SetQualityLevel(int index)
        {
            level = Mathf.Clamp(index, 0, names.Length - 1);
        }

        internal static void Reset()
        {
            level = 5;
            vSyncCount = 1;
        }
    }

    public static class SystemInfo
    {
        internal static int? reportedFrequency;

        /// <summary>The processor's clock in MHz as this machine reports it, or 0 where it can't be read.</summary>
        public static int processorFrequency
        {
            get
            {
                if (reportedFrequency.HasValue) return reportedFrequency.Value;
                try
                {
                    string max = "/sys/devices/system/cpu/cpu0/cpufreq/cpuinfo_max_freq";
                    if (File.Exists(max)) return int.Parse(File.ReadAllText(max).Trim()) / 1000;
                    string line = File.ReadLines("/proc/cpuinfo").FirstOrDefault(l => l.StartsWith("cpu MHz"));
                    if (line != null) return (int)float.Parse(line.Split(':')[1], System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (IOException)
                {
                }
                return 0;
            }
        }
    }
}
