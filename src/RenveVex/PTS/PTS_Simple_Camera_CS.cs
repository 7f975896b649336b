/*
 * Orbit camera driven by the mouse: this object turns on y for yaw and on z for tilt, and its
 * first child's local x offset sets the viewing distance. Awake seeds the stored angles and offset
 * from the scene pose, then Update changes those copies from input only while the cursor is
 * locked, and Shift toggles that lock.
 */
using UnityEngine;

// このスクリプトは、シンプルなカメラのコントローラです。
namespace RenveVex.PTS
{
    public class PTS_Simple_Camera_CS : MonoBehaviour
    {
        private Transform thisTransform;
        private Transform childTransform;
        private Vector3 currentAngles;
        private Vector3 currentChildPos;

        private void Awake()
        {
            thisTransform = transform;
            // Needs at least one child, because that child is the part that moves in and out.
            childTransform = thisTransform.GetChild(0);

            Cursor.lockState = CursorLockMode.Locked;

            // Start from the current pose so the first frame does not snap the view. A downward
            // tilt reads back near 360 degrees, so it is taken as the negative angle it is.
            currentAngles = thisTransform.eulerAngles;
            currentAngles.z = Mathf.DeltaAngle(0f, currentAngles.z);
            currentChildPos = childTransform.localPosition;
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift)) // シフトキーが押された時
            {
                if (Cursor.lockState == CursorLockMode.Locked)
                {
                    Cursor.lockState = CursorLockMode.None;
                }
                else
                {
                    Cursor.lockState = CursorLockMode.Locked;
                }
            }

            if (Cursor.lockState == CursorLockMode.Locked)
            {
                float ratio_X = Input.GetAxis("Mouse X"); // マウスが横方向に動いたら、横を向く
                float ratio_Y = Input.GetAxis("Mouse Y"); // マウスが上下に動いたら、上下を向く
                float ratio_Z = Input.GetAxis("Mouse ScrollWheel"); // マウスのホイールを回すと、視点の遠近が変わる

                // At 60 fps, a Mouse X of 0.5 adds 0.5 × 360 × 0.0167 ≈ 3 degrees of yaw, and yaw
                // is never clamped.
                currentAngles.y += ratio_X * 360 * Time.deltaTime;
                currentAngles.z -= ratio_Y * 360 * Time.deltaTime;
                currentAngles.z = Mathf.Clamp(currentAngles.z, -45, 90);

                if (ratio_Z != 0)
                {
                    currentChildPos.x -= ratio_Z * 1000 * Time.deltaTime;
                    // The 5 to 50 range is enforced only after a scroll, so a starting offset
                    // outside it stays until the wheel turns.
                    currentChildPos.x = Mathf.Clamp(currentChildPos.x, 5, 50);
                    childTransform.localPosition = currentChildPos;
                }
            }

            thisTransform.eulerAngles = currentAngles;
        }
    }
}
