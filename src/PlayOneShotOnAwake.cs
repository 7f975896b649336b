using UnityEngine;
using UnityEngine.Audio;

//for weapons to call play one shot
public class PlayOneShotOnAwake : MonoBehaviour
{
    public AudioSource source;

    //not very scalable, but fine for now
    public void PlaySource()
    {
        source.pitch = Random.Range(0.7f, 1.3f);
        // PlayOneShot lets shots overlap instead of cutting off the previous one.
        source.PlayOneShot(source.clip);
    }
}
