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
                // A character with several colliders is added once per collider, and each entry
                // deals damage every frame.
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
