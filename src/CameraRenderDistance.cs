/*
 * Holds an editable render distance for a camera, defaulting to 3500.
 */
using UnityEngine;

public class CameraRenderDistance : MonoBehaviour {
	
	public float cameraRenderDistance = 3500f;


}
