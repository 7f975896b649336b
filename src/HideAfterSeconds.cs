/*
 * Each time the component is enabled, it shows every listed object, waits delay seconds, then
 * hides them all again. Deactivating its GameObject during the wait stops the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HideAfterSeconds : MonoBehaviour
{
	public float delay = 5.0f;
	public List<GameObject> objectsToHide = new List<GameObject>();

	private void OnEnable()
	{
		StartCoroutine(HideObjectAfterDelay());
	}

	private IEnumerator HideObjectAfterDelay()
	{
         foreach(GameObject gameObjectToHide in objectsToHide){
            gameObjectToHide.SetActive(true);
        }
		
		yield return new WaitForSeconds(delay);
		
		foreach(GameObject gameObjectToHide in objectsToHide){
            gameObjectToHide.SetActive(false);
        }
	}
}
