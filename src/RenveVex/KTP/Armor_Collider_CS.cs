/*
 * Makes the attached collider an invisible trigger that carries a damage multiplier.
 */
using UnityEngine;

namespace RenveVex.KTP
{
	public class Armor_Collider_CS : MonoBehaviour 
	{
		
		[Header ("Armor settings")]

		[Tooltip ("Multiplier for the damage.")]
		public float damageMultiplier = 1f;
		
		void Awake ()
		{ // Modify the components.
			// Throws if the Collider or MeshRenderer is missing.
			GetComponent<Collider> ().isTrigger = true;
			GetComponent<MeshRenderer> ().enabled = false;
		}

	} //* Armor_Collider_CS
} //* Namespace
