/*
 * Ten seconds after Start, adds a child object 10 units back on local z with identity rotation and
 * a disabled Camera component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CreateDummyCamera : MonoBehaviour
{
	void Start()
	{
		StartCoroutine(DelayedDummyCameraCreate());
	}

	IEnumerator DelayedDummyCameraCreate()
	{
		// WaitForSeconds counts scaled time, so the delay grows when Time.timeScale is below 1.
		yield return new WaitForSeconds(10f);

		GameObject dummyCamera = new GameObject("DummyCameraForMeshes");
		dummyCamera.transform.parent = this.gameObject.transform;
		dummyCamera.transform.localPosition = new Vector3(0, 0, -10);
		dummyCamera.transform.localRotation = Quaternion.Euler(Vector3.zero);
		dummyCamera.AddComponent<Camera>();
		dummyCamera.GetComponent<Camera>().enabled = false;
	}
}
