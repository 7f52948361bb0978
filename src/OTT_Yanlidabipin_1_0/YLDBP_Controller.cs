/*
 * Runs a five-question picture-matching round. A shuffled order picks each question's answer
 * sprite, and BtnClick sends each choice to DoTrue or DoFalse. Start prepares the first question
 * but leaves navigation off until the "dialog_ok" callback starts DelayQiPao. Each correct answer
 * advances ti_index and rebuilds the view, and the fifth leads through Navigator to the next
 * scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using System;
using OTTUtils_1_0;
using UnityEngine.UI;

namespace OTT_Yanlidabipin_1_0
{
    public class YLDBP_Controller : MonoBehaviour
    {
        /// <summary>
        /// Zero-based current question; indexes random_index_list_Now and drives the progress
        /// stars.
        /// </summary>
        public int ti_index = 0;

        public List<Sprite> xuanxiang_sprite_list = new List<Sprite>();

        public Sprite daan_sprite;
        public AudioSource _audio;

        public AudioClip _clip_good;
        public AudioClip _clip_bad;
        public AudioClip _clip_ber;
        public AudioClip _clip_da;
        public AudioClip _clip_nizhenbang;
        public AudioClip _clip_zaishishi;
        public AudioClip _clip_success;

        /// <summary>
        /// Shuffled permutation of 0–4 giving the sprite index used for each question.
        /// </summary>
        public List<int> random_index_list_Now = new List<int>();
        public List<Transform> shou_pos_list = new List<Transform>();



        public Transform tigan_parent;
        Transform shou_image_new;
        public Transform xuanxiang_Group;

        public GameObject texiao;
        public GameObject zhezhaoPanel;

        public OTTUtils_1_0.RowMajorNavi rowMajorNavi;

        /// <summary>
        /// Wrong clicks on the current question; DelayQiPao resets it and DoFalse checks it.
        /// </summary>
        public int false_click;
        void Start()
        {

            Navigator.Do("AttachCursorNavi", rowMajorNavi);

            Navigator.Register("progressbar").Do("DoClearAll");
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);
            rowMajorNavi.enabled = false;
            rowMajorNavi.HideCursor(0);
            InitData();
            InitView();

            //点击开始作答
            Navigator.Set("dialog_ok", new System.Action(() => {
                rowMajorNavi.enabled = false;
                StartCoroutine(DelayQiPao());
            }));

        }

        public void InitData()
        {
            random_index_list_Now.Clear();

            List<int> int_list = new List<int>();
            for (int i = 0; i < 5; i++)
            {
                int_list.Add(i);
            }
            // Sorting by a fresh random key per element shuffles the list, so each sprite is the
            // answer exactly once across the five questions.
            random_index_list_Now = int_list.OrderBy(r => UnityEngine.Random.value).ToList();
        }
        public void InitView()
        {
            // Example: with order [3,0,4,1,2] and ti_index 2, the answer is sprite 4 of
            // xuanxiang_sprite_list.
            daan_sprite = xuanxiang_sprite_list[random_index_list_Now[ti_index]];

            tigan_parent.GetChild(0).GetComponent<Image>().sprite = daan_sprite;

            tigan_parent.GetChild(0).GetComponent<Image>().SetNativeSize();
            tigan_parent.GetChild(0).gameObject.SetActive(false);

            Navigator.Register("progressbar").Do("DoShowStar", ti_index);
        }
        //出考试题
        IEnumerator DelayQiPao()
        {
            _audio.clip = _clip_ber;
            _audio.Play();
            tigan_parent.GetChild(0).gameObject.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            zhezhaoPanel.SetActive(false);
            rowMajorNavi.enabled = true;
            // Input resumes with the cursor on the first hand position and a fresh wrong-click
            // count.
            rowMajorNavi.SetPos(shou_pos_list[0]);
            false_click = 0;
        }
        IEnumerator DoTrue(GameObject _obj)
        {
            _audio.clip = _clip_good;
            _audio.Play();
            rowMajorNavi.enabled = false;
            yield return new WaitForSeconds(1);

            _audio.clip = _clip_ber;
            _audio.Play();
            tigan_parent.GetChild(0).gameObject.SetActive(false);
            _obj.transform.GetChild(0).gameObject.SetActive(true);
            zhezhaoPanel.SetActive(true);
            // The button's own image is hidden while its first child stays shown, and the mask
            // blocks input during the pause.
            _obj.transform.GetComponent<Image>().enabled=(false);
            yield return new WaitForSeconds(1);
            ti_index++;
            Debug.LogError(ti_index + "--后");


            // Only questions 0–4 exist, so ti_index 5 ends the round.
            if (ti_index < 5)
            {
                InitView();
                StartCoroutine(DelayQiPao());
            }
            else
            {
                texiao.SetActive(true);

                _audio.clip = _clip_success;
                _audio.Play();
                yield return new WaitForSeconds(2f);
                // Navigator.Next runs one second after the answer dialog's callback fires.
                Navigator.Do("answer",()=> { StartCoroutine(DelayNext()); });
            }
        }
        IEnumerator DelayNext()
        {
            yield return new WaitForSeconds(1);
            Navigator.Next();
        }
        IEnumerator DoFalse(GameObject _obj)
        {
            false_click ++;

            zhezhaoPanel.SetActive(true);
            _audio.clip = _clip_bad;
            _audio.Play();
            _obj.transform.GetComponent<Animator>().SetTrigger("doudong");
            yield return new WaitForSeconds(1);
            // From the fourth wrong click on one question, input returns only when the error
            // dialog's callback runs.
            if(false_click > 3)
            {
                Navigator.Do("error", () =>
                {
                   
                    zhezhaoPanel.SetActive(false);
                    rowMajorNavi.enabled = true;
                    Debug.Log("error au end");

                });
            }
            else
            {
                zhezhaoPanel.SetActive(false);
                rowMajorNavi.enabled = true;
            }
            
        }

        public void BtnClick(GameObject _obj)
        {
            rowMajorNavi.enabled = false;
            // Compares sprite references, so the button counts as right only if its first child
            // shows the asset chosen in InitView.
            if (_obj.transform.GetChild(0).GetComponent<Image>().sprite == daan_sprite)
            {
                StartCoroutine(DoTrue(_obj));
            }
            else
            {
                StartCoroutine(DoFalse(_obj));
            }
        }

        //移动过去
        public void TweenMove(Transform trans, Vector3 v3, float _time)
        {
            // Moves linearly to a world position over _time seconds, once.
            var t = trans.DOMove(v3, _time);
            t.SetEase(Ease.Linear);
            t.SetLoops(1);
            t.onComplete = () =>
            {
                
            };
        }
    }
}
