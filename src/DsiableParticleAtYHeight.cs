/*
 * Plays a particle system while its object is above a height and stops it below that height.
 */
using UnityEngine;

public class DsiableParticleAtYHeight : MonoBehaviour 
{

	public float disableThreshold;
	public ParticleSystem particleSystem;
	/// <summary>
	/// Play and Stop each fire once per crossing. A height exactly equal to the threshold keeps the
	/// current state.
	/// </summary>
	bool isPlaying = false;
	
	// Update is called once per frame
	public void Update () 
	{
	
		if(gameObject.transform.position.y > disableThreshold && !isPlaying)
		{
			particleSystem.Play();
			isPlaying = true;
		}
		else if(gameObject.transform.position.y < disableThreshold && isPlaying)
		{
			particleSystem.Stop();
			isPlaying = false;
		}
	}
}
