using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using RenveVex.KTP;

using Invector.CharacterController;


/// <summary>
/// Attach this to a child of your car to identify it as the "run over" collision object. By
/// default, this will kill any object with a vThirdPersonController component whose head is
/// below the trigger's height. This is to prevent the trigger from killing any airborn players
/// who pass it mid-jump, which would be patented "not cool" in most situations.
/// </summary>
public class BasicRunOver : MonoBehaviour
{
    BasicVehicle basicVehicle;
    Rigidbody rb;
    public float killSpeed = 5f;

    /// <summary>
    /// Looks for the vehicle anywhere under this object's root and takes its Rigidbody. The mesh is
    /// only a visual marker, so it is hidden at runtime.
    /// </summary>
    void Start()
    {
        basicVehicle = this.gameObject.transform.root.gameObject.GetComponentInChildren<BasicVehicle>();

        rb = basicVehicle.gameObject.GetComponent<Rigidbody>();


        GetComponent<MeshRenderer>().enabled = false;



    }

    void PrintSpeed()
    {
        if (rb != null) {
            Debug.Log("Tank speed: " + rb.velocity.magnitude);
        }
    }

    // Makes players that collide with this trigger die.
    void OnTriggerEnter(Collider other)
    {
        vThirdPersonController tpc = other.GetComponent<vThirdPersonController>();

        if (tpc != null)
        {
            // Kills when the vehicle moves faster than killSpeed, or at any speed when the
            // soldier's head is below this trigger's height. A soldier above it, for example
            // mid-jump, survives a slow pass.
            if (rb.velocity.magnitude > killSpeed || tpc.head.transform.position.y < transform.position.y)
            {
                if (tpc != null)
                {
                    tpc.gameObject.GetComponent<vThirdPersonAudioController>().PlayFinalMoanRunOver();
                    // The damage is infinite so the hit always kills, and the kill is credited to
                    // the driver, or to nobody when the vehicle has none.
                    tpc.TakeDamage(Mathf.Infinity, basicVehicle.driver == null ? null : basicVehicle.driver);
                }
            }

        }
    }
}
