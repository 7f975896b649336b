/*
 * On Start, hides every listed object, then shows them all together on a one-in-oneInThisChance
 * roll; e.g. 10 draws 0 to 9, a 10% chance.
 */
using System.Collections.Generic;
using UnityEngine;

public class TitleRandomVehicleSpawn : MonoBehaviour
{

	public List<GameObject> turnOnObjects;
	public int oneInThisChance = 10;

    // Start is called before the first frame update
    void Start()
    {
        foreach(GameObject turnOnObject in turnOnObjects){
			turnOnObject.SetActive(false);
		}

		if(Random.RandomRange(0, oneInThisChance) == 0){
			foreach(GameObject turnOnObject in turnOnObjects){
				turnOnObject.SetActive(true);
			}
		}
    }

}
