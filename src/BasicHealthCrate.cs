/*
 * Every delay seconds, heals and resupplies ammo for characters whose colliders on layer 8 lie
 * within radius. If anyone was found, it also plays the crate's open and close animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Invector.CharacterController;

public class BasicHealthCrate : MonoBehaviour {
    public float radius = 5.0f;
    public float delay = 10.0f;
    public float healAmount = 25.0f;
    public Animator anim;
    int playerLayerMask = 1 << 8;
    private float timeToNextHeal;
    private bool playAnim;
    private bool atLeastOneFound;

    private void Update() {
        ApplyHealth();
    }

    private void ApplyHealth() {
        // timeToNextHeal starts at zero, so the first check runs on the first frame; the next
        // check is scheduled whether or not anyone was found.
        if(Time.time > timeToNextHeal) {
            Collider[] cols = Physics.OverlapSphere(transform.position, radius, playerLayerMask);
            foreach(Collider col in cols) {
                atLeastOneFound = true;
                var cc = col.gameObject.GetComponentInParent<vThirdPersonController>();
                cc.AddHealth(healAmount);
                cc.ResupplyAmmo();
                playAnim = true;
            }

            timeToNextHeal = Time.time + delay;

            if(atLeastOneFound) {
                StartCoroutine(PlayAnimations());
                atLeastOneFound = false;
            }
        }
    }

    /// <summary>
    /// Opens the crate, closes it 1.25 seconds later, then clears playAnim.
    /// </summary>
    private IEnumerator PlayAnimations() {
        if(playAnim) {
            anim.SetTrigger("openCrate");
            yield return new WaitForSeconds(1.25f);
            anim.SetTrigger("closeCrate");
            playAnim = false;
        }
    }
}
