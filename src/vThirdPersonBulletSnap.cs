/*
 * Waits one frame, then, if this object has a vThirdPersonController and an enabled
 * vThirdPersonInput, spawns a BulletSnapSphere as its child and hands it the controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Invector.CharacterController;
// Attach to any vThirdPersonController prefab to start the bullet snap logic.
public class vThirdPersonBulletSnap : MonoBehaviour
{
    public BulletSnapSphere bulletSnapSphere;
    private vThirdPersonInput input;
    private vThirdPersonController cc;
    private void Start()
    {
        StartCoroutine(BuildSphereOnNextFrame());
    }

    IEnumerator BuildSphereOnNextFrame()
    {
        yield return null;
        input = gameObject.GetComponent<vThirdPersonInput>();
        cc = gameObject.GetComponent<vThirdPersonController>();
        // Objects without a controller, or without enabled input, get no sphere.
        if (cc != null && input != null && input.enabled)
        {
            BulletSnapSphere sphere = Instantiate(bulletSnapSphere, transform.position + new Vector3(0, 0, 0), transform.rotation, transform);
            sphere.GetComponent<BulletSnapSphere>().cc = cc;
        }
    }
}
