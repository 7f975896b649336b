/*
 * Serializable record that pairs a spawner with the UI texts showing its HP and kill counts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenveVex.KTP
{
	[System.Serializable]
	internal class tankListProp
	{
		public Spawner_CS spawnerScript;
		public Text hpText; // Edited by Spawner_CS.cs;
		public Text killsText; 
		public Text killedText;
	}
}
