using System.Collections;
using UnityEngine;

namespace RenveVex.KTP
{
    /// <summary>
    /// The mission's music, on the Game_Controller object. Game_Controller_CS starts these
    /// coroutines by name with a delay: the battle music loops, the victory or defeat clip replaces
    /// it and plays once.
    /// </summary>
    public class Audio_Manager_CS : MonoBehaviour
    {
        [Header("Music settings")]
        [Tooltip("Music of the battle. (Loops)")]
        public AudioClip musicClip;
        [Tooltip("Clip played on victory.")]
        public AudioClip victoryClip;
        [Tooltip("Clip played on defeat.")]
        public AudioClip defeatClip;

        private AudioSource thisAudio;

        void Awake()
        {
            thisAudio = GetComponent<AudioSource>();
            if (thisAudio == null)
            {
                thisAudio = gameObject.AddComponent<AudioSource>();
            }
            thisAudio.playOnAwake = false;
        }

        IEnumerator Start_Music(float delay)
        { // Called from 'Game_Controller'.
            yield return new WaitForSeconds(delay);
            Play_Clip(musicClip, true);
        }

        IEnumerator Play_Victory(float delay)
        { // Called from 'Game_Controller'.
            yield return new WaitForSeconds(delay);
            Play_Clip(victoryClip, false);
        }

        IEnumerator Play_Defeat(float delay)
        { // Called from 'Game_Controller'.
            yield return new WaitForSeconds(delay);
            Play_Clip(defeatClip, false);
        }

        void Play_Clip(AudioClip clip, bool isLoop)
        {
            thisAudio.Stop();
            if (clip == null)
            {
                return;
            }
            thisAudio.clip = clip;
            thisAudio.loop = isLoop;
            thisAudio.Play();
        }
    }
}
