using UnityEngine;
using Invector.CharacterController;
using UnityEngine.UI;

namespace RenveVex.KTP
{
	public class PosMarker_Control_CS : MonoBehaviour
	{
		public Color friendColor = Color.clear;
		public Color enemyColor = Color.clear;
		[Tooltip ("Offset from the upper edge of the screen.")]public float upperOffset = 400.0f;
		[Tooltip ("Offset from the side edges of the screen.")]public float sideOffset = 32.0f; 

		private Transform thisTransform;

		private Image thisImage;

		// Linked from Spawner_CS.cs.
		[HideInInspector]public ID_Control_CS idScript;
		[HideInInspector]public Transform targetTransform;
		[HideInInspector]public AI_Control_CS aiScript;
		[HideInInspector]public CanvasScaler canvasScaler;

		private Quaternion initialRot = Quaternion.identity;
		private Quaternion leftRot = Quaternion.Euler(new Vector3(0, 0, -90));
		private Quaternion rightRot = Quaternion.Euler(new Vector3(0, 0, 90));

		void Awake ()
		{
			thisTransform = GetComponent<Transform> ();
			thisImage = GetComponent<Image> ();
		}

		void LateUpdate()
		{
			if (targetTransform) { // The target exists. 
				// The player's own tank never shows a marker and is not positioned.
				if (!Set_Enabled ()) { // Return false if the target is the player.
					return;
				}
				Set_Position ();
			} else { // The target does not exist.
				// The marker removes itself once its target is gone.
				Destroy (gameObject);
			}
		}

		private bool Set_Enabled()
		{
			if (idScript.isPlayer) { // The player is disabled.
				thisImage.enabled = false;
				return false;
			} else {
				float alpha;
				if (aiScript) { // AI exists.
					// Idle AI tanks fade to 30% alpha; tanks without AI stay fully opaque.
					if (aiScript.actionType == 0) { // Idling.
						alpha = 0.3f;
					} else {
						alpha = 1.0f;
					}
				} else {
					alpha = 1.0f;
				}
				// The alpha is written into the stored colour field itself. Relationships other
				// than 0 and 1 leave the image colour as it was.
				switch (idScript.relationship) {
				case 0: // Friend.
					friendColor.a = alpha;
					thisImage.color = friendColor;
					break;
				case 1: // Enemy.
					enemyColor.a = alpha;
					thisImage.color = enemyColor;
					break;
				}
				return true;
			}
		}

		private void Set_Position ()
		{ // Make the marker float.
			// Offsets are in reference-resolution pixels. With a reference height of 1080 on a
			// 2160-pixel screen, 400 becomes 800.
			var upperValue = upperOffset * Screen.height / canvasScaler.referenceResolution.y;
			var sideValue = sideOffset * Screen.width / canvasScaler.referenceResolution.x;
			var distance = Vector3.Distance(Camera.main.transform.position, targetTransform.position);
			var screenPos = Camera.main.WorldToScreenPoint (targetTransform.position);
			Quaternion rot;
			if (screenPos.z > 0) { // The target is in front of the Camera.
				screenPos.z = 100;

				if (screenPos.x < 0) { // The target is out of the readable range to the left.
					screenPos.x = sideValue;
					// Lerp clamps the ratio: 0 m gives 20% of screen height, 128 m gives 55%, 256
					// m or more gives 90%.
					screenPos.y = Screen.height * Mathf.Lerp(0.20f, 0.90f, distance / 256); // Move up as the target is far.
					rot = leftRot;
				} else if (screenPos.x > Screen.width) { // The target is out of the readable range to the right.
					screenPos.x = Screen.width - sideValue;
					screenPos.y = Screen.height * Mathf.Lerp(0.20f, 0.90f, distance / 256); // Move up as the target is far.
					rot = rightRot;
				} else { // The target is in the readable range.
					// On-screen targets keep only their x; y is pinned below the top edge.
					screenPos.y = Screen.height - upperValue;
					rot = initialRot;
				}
			} else { // The target is behind the Camera.
				screenPos.z = -100;

				// Behind the camera the projected x comes out mirrored, so the right half maps to
				// the left edge.
				if (screenPos.x > Screen.width * 0.5f) { // The marker is near the left side.
					screenPos.x = sideValue;
					rot = leftRot;
				} else { // The marker is near the right side.
					screenPos.x = Screen.width - sideValue;
					rot = rightRot;
				}
				screenPos.y = Screen.height * Mathf.Lerp(0.20f, 0.90f, distance / 256); // Move up as the target is far.
			}

			thisTransform.SetPositionAndRotation (screenPos, rot);
		}
	}
}
