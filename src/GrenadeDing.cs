/*
 * Plays a non-spatial clip through the SE mixer group when an object carrying a BasicGrenade
 * enters this object's trigger.
 */
using Invector.CharacterController;
using UnityEngine;
using UnityEngine.Audio;

public class GrenadeDing : MonoBehaviour
{
    public AudioClip grenadeDing;
    public AudioMixerGroup SE;
    private AudioSource source;

    private void Awake()
    {
        source = gameObject.AddComponent<AudioSource>();
        source.volume = 1;
        source.spatialBlend = 0;
        source.clip = grenadeDing;
        source.outputAudioMixerGroup = SE;
    }

    /// <summary>
    /// Runs only when one of the two colliders is a trigger; plain collisions do not call it.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.GetComponent<BasicGrenade>() != null)
        {
            source.Play();
        }
    }
}
