using UnityEngine;
using UnityEngine.UI;

namespace UnityStandardAssets.CrossPlatformInput
{
    public class InputAxisScrollbar : MonoBehaviour
    {
        public string axis;

        private void Update()
        {
        }

        // this is used by the UI to drive the joystick
        public void HandleInput(float value)
        {
            // Maps the scrollbar's 0 to 1 range onto the axis range -1 to 1. For example, 0.5
            // gives 0.
            CrossPlatformInputManager.SetAxis(axis, value * 2f - 1f);
        }
    }
}
