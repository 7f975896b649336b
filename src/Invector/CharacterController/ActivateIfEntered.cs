/*
 * Hides the listed objects at start and shows them all when a listed trigger object enters this
 * collider. Each qualifying entry uses up one repetition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Invector.CharacterController
{
    public class ActivateIfEntered : MonoBehaviour
    {
        public List<GameObject> Objects = new List<GameObject>();
        public List<GameObject> Trigger = new List<GameObject>();
        public int repetitions = 1;

        void Start()
        {
            for (int i = 0; i < Objects.Count; i++)
            {
                Objects[i].SetActive(false);
            }
        }
        void OnTriggerEnter(Collider other)
        {
            if (Trigger.Contains(other.gameObject))
            {
                for (int i = 0; i < Objects.Count; i++)
                {
                    Objects[i].SetActive(true);
                }
                repetitions -= 1;
            }
            // This check runs for every entering collider. With repetitions 2, the second
            // qualifying entry reaches 0 and destroys this object 10 seconds later.
            if (repetitions == 0)
            {
                Destroy(gameObject, 10);
            }
        }
    }
}
