using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using Invector.CharacterController;

//make appropriate range for sphere to trigger, maybe attach as child to thirdPersonController
public class BulletSnapSphere : MonoBehaviour
{
    public AudioMixerGroup SE;
    AudioSource source;
    float radius;
    public List<AudioClip> bulletSnaps = new List<AudioClip>();
    [HideInInspector]
    public vThirdPersonController cc;

    private void Awake()
    {
        // Needs a SphereCollider on this object and a vThirdPersonController on it or on a parent.
        source = gameObject.AddComponent<AudioSource>();
        source.spatialBlend = 1.0f;
        source.outputAudioMixerGroup = SE;
        radius = gameObject.GetComponent<SphereCollider>().radius;
        cc = gameObject.GetComponentInParent<vThirdPersonController>();
    }

    //on detecting bullets within enemy range, play sounds for evasion
    private void OnTriggerEnter(Collider other)
    {
        // Dead characters hear no near misses.
        if (cc.isDead) { return; }
        BasicTracer bullet = other.gameObject.GetComponent<BasicTracer>();
        if (bullet != null)
        {
            vThirdPersonController damageSource = bullet.getDamageSource();
            //if the damage source is not me
            if (damageSource != cc)
            {
                //dont play effects from teammates in friendly fire situations
                if (damageSource != null && cc != null && damageSource.Team == cc.Team) { return; }

                //calculate closeness to ratio for volume
                float ratio = 1 - Vector3.Distance(other.transform.position, transform.position) / radius;
                // An empty clip list leaves the trigger silent.
                if (bulletSnaps.Count > 0)
                {
                    source.clip = bulletSnaps[Random.Range(0, bulletSnaps.Count)];
                    source.volume = ratio;
                    source.Play();
                }
            }
        }
    }
}
