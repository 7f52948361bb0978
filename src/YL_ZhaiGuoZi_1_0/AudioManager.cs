/*
 * Plays the game's sounds through one AudioSource. Both overloads swap the clip and restart
 * playback. Only the two-argument form sets looping, so the one-argument form keeps whatever loop
 * setting was last applied.
 */
using UnityEngine;

namespace YL_ZhaiGuoZi_1_0
{
    public class AudioManager : MonoBehaviour
    {
        public AudioSource audioSource;
        public AudioClip clipTrue,clipGood,clipFalse,clipAgain,clipBer,clipInToBasket,clipWalk;
        public AudioClip[]  clipNumber;

        // Use this for initialization
        void Start()
        {

        }
        public void PlayAudip(AudioClip clip)
        {
            audioSource.clip = clip;
            audioSource.Play();
        }
        public void PlayAudip(AudioClip clip, bool isLoop)
        {
            audioSource.loop = isLoop;
            audioSource.clip = clip;
            audioSource.Play();
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
