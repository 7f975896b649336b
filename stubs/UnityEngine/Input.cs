// Stand-in for Unity's Input, fed by the host: keys pressed, held and released, mouse movement.
// Axes are read from the keys and the mouse without smoothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        static Vector2 mouseDelta;
        static float scroll;

        /// <summary>Starts at the centre of the screen, where Unity holds a locked cursor.</summary>
        public static Vector3 mousePosition { get; private set; } = ScreenCentre();

        public static bool anyKeyDown
        {
            get { return down.Count > 0; }
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return up.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return down.Contains(KeyCode.Mouse0 + button);
        }

        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse X": return mouseDelta.x;
                case "Mouse Y": return mouseDelta.y;
                case "Mouse ScrollWheel": return scroll;
                case "Horizontal": return Pair(KeyCode.D, KeyCode.A) + Pair(KeyCode.RightArrow, KeyCode.LeftArrow);
                case "Vertical": return Pair(KeyCode.W, KeyCode.S) + Pair(KeyCode.UpArrow, KeyCode.DownArrow);
            }
            Debug.LogError("Input Axis " + axisName + " is not setup.");
            return 0f;
        }

        public static float GetAxisRaw(string axisName)
        {
            return GetAxis(axisName);
        }

        static float Pair(KeyCode positive, KeyCode negative)
        {
            return (held.Contains(positive) ? 1f : 0f) - (held.Contains(negative) ? 1f : 0f);
        }

        /// <summary>Host: the key goes down now and stays held until released.</summary>
        public static void Press(KeyCode key)
        {
            if (held.Add(key)) down.Add(key);
        }

        /// <summary>Host: the key comes up now.</summary>
        public static void Release(KeyCode key)
        {
            if (held.Remove(key)) up.Add(key);
        }

        /// <summary>Host: the mouse moves by this much in the next frame.</summary>
        public static void MoveMouse(float dx, float dy)
        {
            mouseDelta = new Vector2(dx, dy);
            mousePosition += new Vector3(dx, dy, 0f);
        }

        /// <summary>Host: the scroll wheel turns by this much in the next frame.</summary>
        public static void Scroll(float amount)
        {
            scroll = amount;
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            mouseDelta = Vector2.zero;
            scroll = 0f;
        }

        internal static void Reset()
        {
            held.Clear();
            EndFrame();
            mousePosition = ScreenCentre();
        }

        static Vector3 ScreenCentre()
        {
            return new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
        }
    }
}
