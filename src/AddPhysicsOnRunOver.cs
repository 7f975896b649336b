/*
 * Turns a static mesh into a physics body the first time a vehicle hits it. The vehicle can be on
 * the hit object, a parent or a child. Its MeshCollider is made convex and a Rigidbody of the set
 * mass is added, and isLiving stops this from happening twice.
 */
using Invector.CharacterController;
using UnityEngine;

public class AddPhysicsOnRunOver: MonoBehaviour
{
    private Transform thisTransform;
	private Rigidbody rb;
	
    public float mass = 50;

    private bool isLiving = true;

    private void Awake()
    {
        thisTransform = transform;
    }

    private void OnCollisionEnter(Collision collision)
    {
        var vehicle = GetBasicVehicleFromCollision(collision);
        if (vehicle != null && isLiving)
        {
			EnablePhysics();
        }
    }

    private void EnablePhysics()
    {
        // Cleared first, so later vehicle hits do not add a second Rigidbody.
        isLiving = false;

        // Set mesh collider to convex to add physics
		gameObject.GetComponent<MeshCollider>().convex = true;
		
		// Add rigidbody
		rb = gameObject.AddComponent<Rigidbody>();
        rb.mass = mass;
    }

    /// <summary>
    /// Searches upward first, then downward, so a hit on any part of a vehicle counts; returns null
    /// when neither search finds one.
    /// </summary>
    private BasicVehicle GetBasicVehicleFromCollision(Collision collision)
    {
        var fromParent = collision.gameObject.GetComponentInParent<BasicVehicle>();
        if (fromParent == null)
        {
            return collision.gameObject.GetComponentInChildren<BasicVehicle>();
        }
        return fromParent;
    }
}
