/*
 * Camera-style success feedback. DoTrue picks the photo for the given index and then runs one
 * timed sequence: it plays the controller's target audio, fires a shutter, shows a developing
 * animation, fades the photo in, plays that index's pinyin clip and hands control back through
 * DoNext.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using OTTUtils_1_0;

namespace OTTpinyin_PinyinCamera_1_0
{
    public class OYCAMERA_Fankui1 : OYCAMERA_Fankui, IFankui
    {
        public GameObject ZaopianAnima;
        public GameObject ZaopianObj;
        public Sprite[] m_ZaopianSprite;
        public SpriteRenderer m_SPRender;

        public GameObject m_CameraTouch;
        public AudioClip m_KuaimenClip;
        public AudioClip[] m_PinyinClips;
        public void DoFalse(int _index)
        {

        }
        public  void DoTrue(int _index)
        {
            Debug.Log(_index);
            // The animation stays behind other sprites until the sequence lifts it to 99.
            ZaopianAnima.GetComponent<SpriteRenderer>().sortingOrder = -99;
            // The photo starts fully transparent so the later fade to white reveals it. Any
            // exception here, such as an index past the sprite array, is ignored and the sequence
            // still runs.
            try
            {
                m_SPRender.sprite = m_ZaopianSprite[_index];
                m_SPRender.color = new Color(1, 1, 1, 0);
            }
            catch(System.Exception)
            {

            }
            // Timeline: target audio at 1 s; shutter at 2 s with the touch object hidden for 0.2
            // s; animation at 2.5 s, in front at 3 s; photo at 3.4 s, faded in by 4.4 s; pinyin
            // clip; DoNext at about 7.4 s.
            var seq = DOTween.Sequence();
            seq.AppendInterval(1);
            seq.AppendCallback(() =>
            {
                m_Controller.playTargetAudio();
            });
            seq.AppendInterval(1);
            seq.AppendCallback(() =>
            {
                m_CameraTouch.SetActive(false);
                m_Audio.PlayOneShot(m_KuaimenClip);
            });
            seq.AppendInterval(0.2F);
            seq.AppendCallback(() =>
            {
                m_CameraTouch.SetActive(true);
            });
            seq.AppendInterval(0.3f);
            seq.AppendCallback(() =>
            {
                ZaopianAnima.SetActive(true);
            });
            seq.AppendInterval(0.5f);
            seq.AppendCallback(() =>
            {
                ZaopianAnima.GetComponent<SpriteRenderer>().sortingOrder = 99;
            });
            seq.AppendInterval(0.4f);
            seq.AppendCallback(() =>
            {
                ZaopianAnima.SetActive(false);
                ZaopianObj.SetActive(true);
            });
            seq.Append(m_SPRender.DOColor(Color.white,1));
            seq.AppendCallback(() =>
            {
                m_Audio.PlayOneShot(m_PinyinClips[_index]);
            });
            seq.AppendInterval(3);
            seq.AppendCallback(() =>
            {
                m_Controller.DoNext();
                ZaopianObj.SetActive(false);
            });
        }

    }
}
