/*
 * Base feedback component: Awake finds the scene's OYCAMERA_GameLogic and this object's
 * AudioSource, which subclasses use, and DoNext passes the step to that controller.
 */
using UnityEngine;
using DG.Tweening;

namespace OTTpinyin_PinyinCamera_1_0
{
    public class OYCAMERA_Fankui : MonoBehaviour
    {
        [HideInInspector]
        public OYCAMERA_GameLogic m_Controller;
        [HideInInspector]
        public AudioSource m_Audio;
        public void Awake()
        {
            m_Controller = FindObjectOfType<OYCAMERA_GameLogic>();
            m_Audio = GetComponent<AudioSource>();
        }
        public void DoNext()
        {
            m_Controller.DoNext();
        }

    }
}
