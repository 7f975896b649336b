/*
 * Each frame, rotates this object so its forward axis points at the target's position.
 */
using UnityEngine;

public class BasicCameraPivotLookAt : MonoBehaviour {
    public GameObject target;

    private void Update() {
        transform.LookAt( target.transform.position );
    }
}
