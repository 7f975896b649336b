/*
 * Marks each BasicTracer that enters this trigger as having hit water, and spawns a Water impact
 * effect at its position.
 */
using UnityEngine;

public class WaterSplash : MonoBehaviour
{
	
	private LayerMask bulletLayer;
	private BasicProjectileImpact impactPool;
	private Rigidbody rb;
	
	public void Start()
	{
		bulletLayer = LayerMask.NameToLayer("Bullet");
		impactPool = FindObjectOfType<BasicProjectileImpact>().GetComponent<BasicProjectileImpact>();
		
		// Rigidbody needed to trigger raycast
		rb = gameObject.AddComponent<Rigidbody>();
		// Gravity is off so the added Rigidbody does not make the water surface fall.
		rb.useGravity = false;
        rb.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
	}
	
	void OnTriggerEnter(Collider other)
	{
	    BasicTracer bullet = other.gameObject.GetComponent<BasicTracer>();
	    if (bullet != null)
		{
            bullet.hasHitWater = true;
			// LookRotation(Vector3.up) points the effect's forward axis straight up, whatever
			// direction the bullet came from.
			impactPool.GetBulletImpactEffect("Water", other.transform.position, Quaternion.LookRotation(Vector3.up));
		}
	}

}
