using UnityEngine;


/// <summary>
/// Marker component, found by type to locate the tank indicator object.
/// </summary>
public class TankIndicator : MonoBehaviour {
	
	// Use this for initialization
	void Start () {

		
	}
	
	// Update is called once per frame
	void Update () {


    }
}
