using System.Collections.Generic;
using UnityEngine;

namespace Invector.CharacterController
{
    //This class is used to create a gas that deals damage over time and ccList is used to list all the characters inside the gas
    //damageSource is the character credited with the damage
    public class PoisonGas : MonoBehaviour
    {
        public vThirdPersonController damageSource;
        public float damage = 5f;

        private List<vThirdPersonController> ccList = new List<vThirdPersonController>();

        private void LateUpdate()
        {
            for (int i = 0; i < ccList.Count; i++)
            {
                // A character destroyed, deactivated (in a vehicle) or dead in the gas sends no exit,
                // so its entries are dropped here.
                if (ccList[i] == null || !ccList[i].isActiveAndEnabled || ccList[i].isDead)
                {
                    ccList.RemoveAt(i--);
                    continue;
                }
                // A character listed once per collider is hurt by its first entry only.
                if (ccList.IndexOf(ccList[i]) != i) continue;
                // Damage is per second. At 5 and 60 fps, each frame deals about 0.083.
                ccList[i].TakeDamage(damage * Time.deltaTime,damageSource);
                Debug.Log(ccList[i].gameObject.name + " suffering from gas");
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            Debug.Log("Entered");

            vThirdPersonController cc = other.GetComponentInParent<vThirdPersonController>();

            if (cc != null)
            {
                // A character with several colliders is added once per collider, so it stays
                // listed until its last collider leaves.
                ccList.Add(cc);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            Debug.Log("Exit");
            vThirdPersonController cc = other.GetComponentInParent<vThirdPersonController>();

            if (cc != null)
            {
                // Remove drops only one matching entry per exiting collider.
                ccList.Remove(cc);
            }
        }
    }
}
