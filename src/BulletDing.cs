/*
 * Plays a non-spatial clip through the SE mixer group whenever a BasicTracer, BasicRocket or
 * Bullet_Nav_CS collides with this object.
 */
using RenveVex.KTP;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Serialization;

public class BulletDing : MonoBehaviour
{
    public AudioClip bulletDing;
    public AudioMixerGroup SE;

    private AudioSource source;

    private void Awake()
    {
        // The source is built in Awake, so clip and SE must be set in the Inspector beforehand;
        // later changes to those fields do not reach it.
        source = gameObject.AddComponent<AudioSource>();
        source.volume = 1;
        // A spatialBlend of 0 makes the sound 2D, so distance to the listener does not change its
        // volume.
        source.spatialBlend = 0;
        source.clip = bulletDing;
        source.outputAudioMixerGroup = SE;
    }

    void OnCollisionEnter(Collision collision)
    {
        var bullet = collision.gameObject.GetComponent<BasicTracer>();
        var rocket = collision.gameObject.GetComponent<BasicRocket>();
        var shell = collision.gameObject.GetComponent<Bullet_Nav_CS>();
        if (bullet != null || rocket != null || shell != null)
        {
            source.Play();
        }
    }
}
