// Stand-in for Standard Assets' CrossPlatformInputManager (the virtual axes that on-screen controls
// set): SetAxis keeps the axis value; there are no on-screen controls here.
using System.Collections.Generic;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static void SetAxis(string name, float value)
        {
            axes[name] = value;
        }
    }
}
