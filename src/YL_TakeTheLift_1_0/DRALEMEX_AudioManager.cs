/*
 * Keeps the lift game's clips and plays them through one shared AudioSource, which
 * DRALEMEX_InitGame calls.
 */
using System.Collections.Generic;
using UnityEngine;

namespace YL_TakeTheLift_1_0
{
    public class DRALEMEX_AudioManager : MonoBehaviour
    {
        public AudioSource audioSource;
        public AudioClip clipRight;
        public AudioClip clipWrong;
        public AudioClip clipBer;
        public AudioClip _clip_diantisheng;

        public List<AudioClip> _clip_tigan_list = new List<AudioClip>();

        /// <summary>
        /// Every call sets the clip and loop flag on the same AudioSource and calls Play, so only
        /// one of these sounds plays at a time.
        /// </summary>
        public void PlayAudio(AudioClip clip, bool isLoop = false)
        {
            audioSource.clip = clip;
            audioSource.loop = isLoop;
            audioSource.Play();
        }

        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
