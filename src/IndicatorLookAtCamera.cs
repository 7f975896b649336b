/*
 * Every frame, turns this object's forward axis toward the assigned camera object.
 */
using UnityEngine;

public class IndicatorLookAtCamera : MonoBehaviour
{
    public GameObject camera;
    private void Update()
    {
        this.transform.LookAt(camera.transform);
    }
}
