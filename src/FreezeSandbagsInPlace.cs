/*
 * Lets a sandbag settle straight down under physics, then locks it fully once it has come to rest.
 */
using Invector.CharacterController;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
 
public class FreezeSandbagsInPlace : MonoBehaviour
{
    private Rigidbody rb;
 
    void Awake()
    {
        rb = GetComponent<Rigidbody>();
        rb.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY; // Constrain to not move, but allowed to drop down
        StartCoroutine(FreezeSandbagsOnceStationary());
    }
 
 
    private IEnumerator FreezeSandbagsOnceStationary()
    {
        rb.ResetInertiaTensor();
        // The one-second wait gives the sandbag time to start falling before the velocity check,
        // which then waits until its speed drops to 0.01 or below.
        yield return new WaitForSeconds(1);
        while(rb.velocity.magnitude > 0.01f)
        {
            yield return null;
        }
        rb.constraints = RigidbodyConstraints.FreezeAll; // Constrain to be frozen
    }
}
