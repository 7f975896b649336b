/*
 * Plays a randomly chosen impact clip as soon as the component wakes, through an AudioSource it
 * adds and sets up from the inspector fields; PlayImpactSound replays that same clip.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class BulletImpactRicochet : MonoBehaviour
{
    public AudioMixerGroup SE;
    AudioSource source;
    public float maxAttenuationDistance = 500;
    public int priority = 128;
    public float volume = 1.0f;
    public float spatialBlend = 1.0f;
    public List<AudioClip> impacts = new List<AudioClip>();

    //still no enclosure on inspector, no idea why
    private void Awake()
    {
        source = gameObject.AddComponent<AudioSource>();
        source.spatialBlend = spatialBlend;
        source.volume = volume;
        // The integer Random.Range excludes its upper bound, so any index from 0 to Count-1 can be
        // drawn; an empty list throws here.
        source.clip = impacts[Random.Range(0, impacts.Count)];
        source.outputAudioMixerGroup = SE;
        source.maxDistance = maxAttenuationDistance;
        source.priority = priority;
        source.Play();
    }
    public void PlayImpactSound()
    {
        source.Play();
    }
}
