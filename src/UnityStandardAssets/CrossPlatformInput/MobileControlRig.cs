/*
 * Each time it is enabled, including in edit mode, it deactivates every direct child of this
 * object. On Start it creates an EventSystem with a StandaloneInputModule if the scene has none.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityStandardAssets.CrossPlatformInput
{
    [ExecuteInEditMode]
    public class MobileControlRig : MonoBehaviour
    {
        private void OnEnable()
        {
            CheckEnableControlRig();
        }
        private void Start()
        {
            EventSystem eventSystem = FindObjectOfType<EventSystem>();
            // Without an EventSystem, UI controls receive no pointer events.
            if (eventSystem == null)
            {
                GameObject eventSystemObject = new GameObject("EventSystem");
                eventSystemObject.AddComponent<EventSystem>();
                eventSystemObject.AddComponent<StandaloneInputModule>();
            }
        }

        private void CheckEnableControlRig()
        {
            // Always passes false, so the rig's children are hidden every time this component is
            // enabled.
            EnableControlRig(false);
        }

        private void EnableControlRig(bool enabled)
        {
            foreach (Transform t in transform)
            {
                t.gameObject.SetActive(enabled);
            }
        }
    }
}
