// Stand-in for Unity's Camera: nothing is drawn, but the camera projects world points onto the
// screen (Screen.width x Screen.height) through a perspective of `fieldOfView` degrees, vertically.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        /// <summary>The first enabled camera on an active object tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get { return Engine.SceneComponents<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera")); }
        }

        /// <summary>
        /// Pixels from the bottom-left corner of the screen in x and y; z is the depth in front of
        /// the camera in world units (negative behind it).
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float depth = local.z;
            float divisor = Math.Abs(depth) < 1e-6f ? (depth < 0f ? -1e-6f : 1e-6f) : depth;
            float halfHeight = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
            float x = local.x / (divisor * halfHeight * aspect);
            float y = local.y / (divisor * halfHeight);
            return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, depth);
        }

        /// <summary>The world point at the screen pixel x, y and the depth z in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
            float x = Screen.width > 0 ? position.x / Screen.width * 2f - 1f : 0f;
            float y = Screen.height > 0 ? position.y / Screen.height * 2f - 1f : 0f;
            Vector3 local = new Vector3(x * position.z * halfHeight * aspect, y * position.z * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>The ray from the camera through the screen pixel x, y.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            position.z = 1f;
            return new Ray(transform.position, ScreenToWorldPoint(position) - transform.position);
        }
    }
}
