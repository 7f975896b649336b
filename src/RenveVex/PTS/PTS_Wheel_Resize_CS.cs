/*
 * Sets an object to a uniform scale on Awake, then steps it back toward scale 1 each frame and
 * removes this component on arrival.
 */
using UnityEngine;

namespace RenveVex.PTS
{
	public class PTS_Wheel_Resize_CS : MonoBehaviour
	{
		public float ScaleDown_Size = 0.5f;
		public float Return_Speed = 0.05f;
		private bool isSmall;
		private Transform thisTransform;
		private Vector3 currentScale;

		void Awake ()
		{
			// Exactly 1 counts as small, so the first Update snaps straight to Vector3.one.
			if (ScaleDown_Size <= 1f) {
				isSmall = true;
			} else {
				isSmall = false;
			}
			thisTransform = transform;
			currentScale = new Vector3 (ScaleDown_Size, ScaleDown_Size, ScaleDown_Size);
			thisTransform.localScale = currentScale;
		}
		
		void Update ()
		{
			// Gradually return to the original scale.
			if (isSmall) {
				// Steps are per frame, not per second: from 0.5 by 0.05 takes about ten frames.
				ScaleDown_Size += Return_Speed;
				if (ScaleDown_Size >= 1f) {
					thisTransform.localScale = Vector3.one;
					Destroy (this);
					return;
				}
			} else {
				ScaleDown_Size -= Return_Speed;
				if (ScaleDown_Size <= 1f) {
					thisTransform.localScale = Vector3.one;
					Destroy (this);
					return;
				}
			}
			// Set the new scale.
			currentScale.x = ScaleDown_Size;
			currentScale.y = ScaleDown_Size;
			currentScale.z = ScaleDown_Size;
			thisTransform.localScale = currentScale;
		}
	}

}
