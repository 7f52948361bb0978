/*
 * Holds one AudioSource and four clips. PlayAudio puts the given clip on that shared source and
 * restarts it, so a new sound cuts off whatever was playing.
 */
using UnityEngine;

namespace YL_PlantTheSeed_1_0
{
    public class AudioManager : MonoBehaviour
    {
        public AudioSource audioSource;
        public AudioClip clipRight;
        public AudioClip clipYe;
        public AudioClip clipWrong;
        public AudioClip clipAgain;

        public void PlayAudio(AudioClip clip, bool isLoop=false)
        {
            audioSource.clip = clip;
            audioSource.loop = isLoop;
            audioSource.Play();
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }

}
