/*
 * Keeps a UI marker on the screen edge showing where a tank lies relative to the main camera,
 * coloured by friend or enemy and faded for AI action type 0. Each LateUpdate hides the marker for
 * the local player's tank, otherwise sets its colour and then its position. The marker destroys
 * itself once its target transform is gone.
 */
using UnityEngine;
using UnityEngine.UI;



namespace RenveVex.KTP
{

	public class UNET_PosMarker_Control_CS : MonoBehaviour
	{
		[Tooltip ("Offset from the upper edge of the screen.")]
		public float upperOffset = 400;
		[Tooltip ("Offset from the side edges of the screen.")]
		public float sideOffset = 32;

		// Private variables.
		Transform thisTransform;
		Image thisImage;
		/// <summary>
		/// These colour copies have their alpha overwritten every frame before they are assigned to
		/// the image.
		/// </summary>
		Color friendColor = Color.blue;
		Color enemyColor = Color.red;
		Quaternion initialRot = Quaternion.identity;
		Quaternion leftRot = Quaternion.Euler (new Vector3 (0, 0, -90));
		Quaternion rightRot = Quaternion.Euler (new Vector3 (0, 0, 90));


		[HideInInspector]
		public UNET_ID_Control_CS idScript;
		[HideInInspector]
		public Transform targetTransform;
		[HideInInspector]
		public CanvasScaler canvasScaler;



		void Awake ()
		{
			thisTransform = GetComponent<Transform> ();
			thisImage = GetComponent<Image> ();
		}



		void LateUpdate ()
		{
			// Exit if missing "Main Camera".
			if (Camera.main == null) {
				return;
			}

			if (targetTransform) {
				if (!Set_Enabled ()) {
					return;
				}
				Set_Position ();
			} else {
				Destroy (gameObject);
			}
		}



		bool Set_Enabled ()
		{
			// The marker stays hidden for the local player's own tank. Returning false also skips
			// positioning.
			if (idScript.isLocalPlayer) {
				thisImage.enabled = false;
				return false;
			} else {
				thisImage.enabled = true;
			}
			float alpha;
			// The marker will be traslucent, while the target is not under AI control.
			switch (idScript.aiActionType) {
			case 0:
				alpha = 0.3f;
				break;
			case 1:
				alpha = 1;
				break;
			default:
				alpha = 1;
				break;
			}
			switch (idScript.relationship) {
			case 0:		// Friend.
				friendColor.a = alpha;
				thisImage.color = friendColor;
				break;
			case 1:		// Enemy.
				enemyColor.a = alpha;
				thisImage.color = enemyColor;
				break;
			}
			return true;
		}



		void Set_Position ()
		{
			// Adjust the offsets for the change of canvas scale.
			float emphasizedUpperOffset = upperOffset * Screen.height / canvasScaler.referenceResolution.y;
			float emphasizedSideOffset = sideOffset * Screen.width / canvasScaler.referenceResolution.x;

			float targetDist = Vector3.Distance (Camera.main.transform.position, targetTransform.position);
			Vector3 posVector = Camera.main.WorldToScreenPoint (targetTransform.position);		// Use "posVector.x and .y", as the screen pos. .z as the world distance.
			Quaternion rotation;
			// A positive z means the target is in front of the camera.
			if (posVector.z > 0) {
				posVector.z = 100;
				if (posVector.x < 0) {
					// Left side.
					posVector.x = emphasizedSideOffset;
					// Maps distance to height. At 128 units, 128/256 = 0.5 gives 0.55 of the
					// screen height. Lerp clamps, so anything beyond 256 units stays at 0.9.
					posVector.y = Screen.height * Mathf.Lerp (0.2f, 0.9f, targetDist / 256);
					rotation = leftRot;
				} else if (posVector.x > Screen.width) {
					// Right side.
					posVector.x = Screen.width - emphasizedSideOffset;
					posVector.y = Screen.height * Mathf.Lerp (0.2f, 0.9f, targetDist / 256);
					rotation = rightRot;
				} else {
					// A target inside the screen horizontally keeps its x and is pinned to the
					// upper band.
					posVector.y = Screen.height - emphasizedUpperOffset;	// For upper.
					rotation = initialRot;
				}
			} else {
				posVector.z = -100;
				// Behind the camera the projected x is mirrored, so a target in the right half is
				// shown on the left edge.
				if (posVector.x > Screen.width * 0.5f) {
					// Left side.
					posVector.x = emphasizedSideOffset;
					rotation = leftRot;
				} else {
					// Right side.
					posVector.x = Screen.width - emphasizedSideOffset;
					rotation = rightRot;
				}
				posVector.y = Screen.height * Mathf.Lerp (0.2f, 0.9f, targetDist / 256);
			}
			// Adjust the real position and angle.
			thisTransform.SetPositionAndRotation (posVector, rotation);
		}
	}
}
