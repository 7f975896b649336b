// Stand-in for Unity's LayerMask and the project's layer names: the built-in layers plus those that
// the host names with Engine.SetLayerName.
namespace UnityEngine
{
    public struct LayerMask
    {
        int mask;

        public int value
        {
            get { return mask; }
            set { mask = value; }
        }

        public static implicit operator int(LayerMask layerMask)
        {
            return layerMask.mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask layerMask = new LayerMask();
            layerMask.mask = intVal;
            return layerMask;
        }

        /// <summary>The layer index with that name, or -1.</summary>
        public static int NameToLayer(string layerName)
        {
            return PhysicsLayers.NameToLayer(layerName);
        }

        /// <summary>The name of a layer, or "" for an unnamed one.</summary>
        public static string LayerToName(int layer)
        {
            return PhysicsLayers.LayerToName(layer);
        }

        /// <summary>The mask of the named layers; unknown names are left out.</summary>
        public static int GetMask(params string[] layerNames)
        {
            int result = 0;
            if (layerNames == null) return result;
            foreach (string name in layerNames)
            {
                int layer = PhysicsLayers.NameToLayer(name);
                if (layer >= 0) result |= 1 << layer;
            }
            return result;
        }
    }

    /// <summary>The project's 32 layer names (project settings: they survive Engine.Reset).</summary>
    internal static class PhysicsLayers
    {
        static readonly string[] names = Defaults();

        static string[] Defaults()
        {
            string[] result = new string[32];
            for (int i = 0; i < result.Length; i++) result[i] = "";
            result[0] = "Default";
            result[1] = "TransparentFX";
            result[2] = "Ignore Raycast";
            result[4] = "Water";
            result[5] = "UI";
            return result;
        }

        public static void SetName(int layer, string name)
        {
            if (layer < 0 || layer >= names.Length) throw new System.ArgumentOutOfRangeException(nameof(layer), "A layer is 0 to 31.");
            names[layer] = name ?? "";
        }

        public static int NameToLayer(string name)
        {
            if (string.IsNullOrEmpty(name)) return -1;
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] == name) return i;
            }
            return -1;
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < names.Length ? names[layer] : "";
        }
    }
}
