/*
 * Two seconds after DespawnAllWeapons is called, clears the casings of each BasicShoot found under
 * this object and then destroys its GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using Invector.CharacterController;
using UnityEngine;

public class vThirdPersonDespawnWeaponsForPlayer : MonoBehaviour
{
    List<BasicShoot> basicShoots = new List<BasicShoot>();

    public void Start()
    {
        // The list is built once in Start, so weapons added later are not despawned.
        basicShoots = new List<BasicShoot>(gameObject.GetComponentsInChildren<BasicShoot>());
    }

    public void DespawnAllWeapons()
    {
        StartCoroutine(DespawnWeaponsInSeconds(2));
    }

    private IEnumerator DespawnWeaponsInSeconds(float seconds)
    {
		yield return new WaitForSeconds(seconds);
	
		for (int i = 0; i < basicShoots.Count; i++)
		{
			// Skips weapons destroyed during the wait, since Unity's null check treats destroyed
			// objects as null.
			if (basicShoots[i] == null)
			{
				continue;
			}
	
			basicShoots[i].DestroyCasings();
			Destroy(basicShoots[i].gameObject);
		}
	}
}
