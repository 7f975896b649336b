/*
 * Plays one randomly picked explosion clip as soon as the component wakes, through an AudioSource
 * it adds and configures from the inspector fields; PlayExplosionSound replays that same clip.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class ExplosionSoundOnAwake : MonoBehaviour
{
    public AudioMixerGroup SE;
    AudioSource source;
    public float maxAttenuationDistance = 500;
    public int priority = 128;
    public float volume = 1.0f;
    public float spatialBlend = 1.0f;
    public AudioRolloffMode rolloffMode;
    public List<AudioClip> explosions = new List<AudioClip>();

    //still no enclosure on inspector, no idea why
    private void Awake()
    {
        source = gameObject.AddComponent<AudioSource>();
        source.spatialBlend = spatialBlend;
        source.volume = volume;
        // An empty clip list makes this index out of range, since Random.Range(0, 0) returns 0.
        source.clip = explosions[Random.Range(0, explosions.Count)];
        source.outputAudioMixerGroup = SE;
        source.maxDistance = maxAttenuationDistance;
        source.priority = priority;
        source.rolloffMode = rolloffMode;
        source.Play();
    }
    public void PlayExplosionSound()
    {
        source.Play();
    }
}
