using UnityEngine;


/// <summary>
/// Marker component with empty methods.
/// </summary>
public class TankWaypointsContainer : MonoBehaviour {

    // Use this for initialization
    void Start () {

    }
	
	// Update is called once per frame
	void Update () {
		
	}

}
