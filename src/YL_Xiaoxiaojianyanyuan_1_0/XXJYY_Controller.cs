/*
 * Runs a five-question counting round on a conveyor belt. InitData plans the round: it shuffles
 * the toy sprites, picks each question's item count, and assigns a prefab to each question.
 * InitView then builds the current question's item, moves it to the middle, and fills three number
 * options. DelayShiBie unlocks input once the belt stops. BtnClick routes a pick to GoTrue or
 * GoFalse, and GoTrue advances ti_index until all five questions are done.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Networking;
using System;
using OTTUtils_1_0;
namespace YL_Xiaoxiaojianyanyuan_1_0
{
    public class XXJYY_Controller : MonoBehaviour
    {
        public List<Sprite> wanju_sprite_list = new List<Sprite>();
        public List<Sprite> wanju_sprite_list_Now = new List<Sprite>();
        /// <summary>
        /// Correct count for each of the five questions. It always holds three 4s and two random
        /// values from 1 to 3, in shuffled order.
        /// </summary>
        public List<int> daan_int_list = new List<int>();
        public List<GameObject> prefab_obj_list = new List<GameObject>();
        /// <summary>
        /// Prefab for each question. Each 4 takes a different one of the first four prefabs, and
        /// each smaller count uses prefab_obj_list[4].
        /// </summary>
        public List<GameObject> prefab_obj_list_Now = new List<GameObject>();
        /// <summary>
        /// The three numbers shown on the option buttons for the current question. Exactly one of
        /// them equals the correct count.
        /// </summary>
        public List<int> xuanxiang_index_list_Now = new List<int>();
        public int daan_index = -1;
        public List<string> answer_list = new List<string>();
        public List<string> cleanSequence_list = new List<string>();
        public List<Transform> shou_pos_list = new List<Transform>();
        public int ti_index;
        public Transform cardstartPos;
        public Transform cardendPos;
        public GameObject yanwu_texiao;
        public Transform liwustartPos;
        public Transform luwumiddlePos;
        public Transform liwuendPos;

        public GameObject chuansongdai_UI;
        public GameObject cardSelf;

        public AudioSource _audio;
        public AudioClip _clip_kecha;
        public AudioClip _clip_good;
        public AudioClip _clip_bad;
        public AudioClip _clip_zhenbang;
        public AudioClip _clip_zaishishi;
        public AudioClip _clip_chuansongdai;
        public AudioClip _clip_shaushua;

        public Transform xuanxiang_Group;
        public GameObject zhezhaoPanel;
        public JinDuTiao_Controller jindulanController;//进度栏
        private bool isCleanShow;
        private float clean_Time;
        public MultiInputHelper multiInputHelper;
        public RowMajorNavi rowMajorNavi;
        public Transform shou_image_new;
        /// <summary>
        /// Wrong picks on the current question. It is reset by InitView and DelayShiBie.
        /// </summary>
        public int false_click;
        void Start()
        {
            // Input stays disabled and the cursor hidden until the dialog callback below starts
            // the first question.
            Navigator.Do("AttachCursorNavi", rowMajorNavi, null);
            rowMajorNavi.enabled = false;
            rowMajorNavi.HideCursor(0f);
            InitData();
            Navigator.Set("dialog_ok", () => 
            {
                rowMajorNavi.enabled = false;//禁止手势操作
                InitView();
                StartCoroutine(DelayShiBie());
            });
        }

        /// <summary>
        /// Restarts from question 0 with a newly shuffled plan.
        /// </summary>
        public bool OnReStart()
        {
            ti_index = 0;
            InitData();
            InitView();
            StartCoroutine(DelayShiBie());
            return true;
        }

        public void InitData()
        {
            //清理
            if (chuansongdai_UI.transform.childCount>0)
            {
                // Unity defers Destroy until the end of the frame, so childCount does not shrink
                // during this loop and every old item is removed.
                for (int i = 0; i < chuansongdai_UI.transform.childCount; i++)
                {
                    Destroy(chuansongdai_UI.transform.GetChild(i).gameObject);
                }
            }

            List<Sprite> sprites = new List<Sprite>();
            for (int i = 0; i < wanju_sprite_list.Count; i++)
            {
                sprites.Add(wanju_sprite_list[i]);
            }
            wanju_sprite_list_Now.Clear();
            // Sorting by a random key shuffles the toys. Since ti_index runs 0 to 4, at least five
            // sprites are needed.
            wanju_sprite_list_Now = sprites.OrderBy(r => Random.value).ToList();
            List<int> ints = new List<int>();
            // Three questions with a full set of 4 and two with a partial set of 1 to 3.
            for (int i = 0; i < 3; i++)
            {
                ints.Add(4);
            }
            for (int i = 0; i < 2; i++)
            {
                ints.Add(Random.Range(1, 4));
            }
            daan_int_list.Clear();
            daan_int_list = ints.OrderBy(r => Random.value).ToList();

            List<GameObject> gameObjects = new List<GameObject>();
            for (int i = 0; i < 4; i++)
            {
                gameObjects.Add(prefab_obj_list[i]);
            }
            List<GameObject> shuffledObjects = gameObjects.OrderBy(r => Random.value).ToList();
            int index = 0;
            prefab_obj_list_Now.Clear();
            // Example: counts {4,2,4,4,1} give shuffled[0], prefab[4], shuffled[1], shuffled[2],
            // prefab[4]. Only three shuffled prefabs are ever used.
            for (int i = 0; i < 5; i++)
            {
                if (daan_int_list[i]==4)
                {
                    prefab_obj_list_Now.Add(shuffledObjects[index]);
                    index++;
                }
                else
                {
                    prefab_obj_list_Now.Add(prefab_obj_list[4]);
                }
            }
        }


        public void InitView()
        {
            GameObject go = Instantiate(prefab_obj_list_Now[ti_index]);
            go.transform.SetParent(chuansongdai_UI.transform, false);
            go.transform.position = liwustartPos.position;
            // Every slot is a child of the item's first child, and each slot's own first child
            // holds the toy Image.
            if (daan_int_list[ti_index] == 4)
            {
                for (int i = 0; i < go.transform.GetChild(0).childCount; i++)
                {
                    go.transform.GetChild(0).GetChild(i).GetChild(0).GetComponent<Image>().sprite = wanju_sprite_list_Now[ti_index];
                }
            }
            else
            {
                for (int i = 0; i < go.transform.GetChild(0).childCount; i++)
                {
                    go.transform.GetChild(0).GetChild(i).gameObject.SetActive(false);
                }
                // A partial count hides all slots, then shows only the first N. With N=2, slots 0
                // and 1 display the toy.
                for (int i = 0; i < daan_int_list[ti_index]; i++)
                {                   
                    go.transform.GetChild(0).GetChild(i).gameObject.SetActive(true);
                    go.transform.GetChild(0).GetChild(i).GetChild(0).GetComponent<Image>().sprite = wanju_sprite_list_Now[ti_index];
                }
            }
            TweenMove(go.transform, luwumiddlePos.position, 1f);
            _audio.clip = _clip_chuansongdai;
            _audio.loop = true;
            _audio.Play();
            jindulanController.DoShowStar(ti_index);

            false_click = 0;
            // Builds the options. Example: for answer 3, {1,2,4} shuffles to {4,1,2}, the first
            // two give {4,1}, adding 3 gives {4,1,3}, and a final shuffle sets the button order.
            List<int> ints = new List<int>();

            for ( int i = 1; i < 5; i++)
            {
                ints.Add(i);
            }

            ints.Remove(daan_int_list[ti_index]);

            List<int> ints2 = ints.OrderBy(r => Random.value).ToList();
            List<int> ints3 = new List<int>();
            for (int i = 0; i < 2; i++)
            {
                ints3.Add(ints2[i]);
            }
            ints3.Add(daan_int_list[ti_index]);
            xuanxiang_index_list_Now = ints3.OrderBy(r => Random.value).ToList();
            for (int i = 0; i < 3; i++)
            {
                xuanxiang_Group.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = xuanxiang_index_list_Now[i].ToString();
            }
        }


        /// <summary>
        /// Lets the item finish its one-second move to the middle. It then stops the looping belt
        /// sound, removes the mask, and enables navigation with the cursor on the first hand
        /// position.
        /// </summary>
        IEnumerator DelayShiBie()
        {
            yield return new WaitForSeconds(1f);
            _audio.loop = false;
            _audio.Stop();
            yield return new WaitForSeconds(0.5f);
            zhezhaoPanel.SetActive(false);
            rowMajorNavi.enabled = true;//非黑暗遮挡的情况下开启手势
            rowMajorNavi.SetPos(shou_pos_list[0]);
            false_click = 0;
        }
        void Update()
        {
        }

        public void AgainBtnClick()
        {
            // Stops any running feedback sequence before rebuilding, so an old GoTrue cannot
            // advance the new round.
            StopAllCoroutines();
            ti_index =0;
            InitData();
            InitView();
            StartCoroutine(DelayShiBie());
        }

        /// <summary>
        /// Input is disabled at once so no second pick lands while the feedback plays. The option's
        /// first child Text must hold a plain integer.
        /// </summary>
        public void BtnClick(GameObject _obj)
        {
            rowMajorNavi.enabled = false;
            if (int.Parse(_obj.transform.GetChild(0).GetComponent<Text>().text) == daan_int_list[ti_index])
            {
                StartCoroutine(GoTrue(_obj));
            }
            else
            {
                StartCoroutine(GoFalse(_obj));
            }
        }
        /// <summary>
        /// Plays the success sequence on the current item (child 0 of the belt). In order: it shows
        /// the count label, then the smoke, then child 3 is revealed. Next the belt carries the
        /// item to the end, where it is destroyed.
        /// </summary>
        IEnumerator GoTrue(GameObject _obj)
        {
            yield return new WaitForSeconds(0.4f);
            rowMajorNavi.enabled = false;
            zhezhaoPanel.SetActive(true);
            _audio.clip = _clip_good;
            _audio.Play();
            yield return new WaitForSeconds(1f);
            // A zero duration places the card at its start position with no visible travel.
            TweenMove(cardSelf.transform, cardstartPos.position, 0);
            // Writes the correct count into the item's second child and shows it.
            chuansongdai_UI.transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = daan_int_list[ti_index].ToString();
            chuansongdai_UI.transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
            yield return new WaitForSeconds(1f);
            yanwu_texiao.SetActive(true);
            _audio.clip = _clip_shaushua;
            _audio.Play();
            yield return new WaitForSeconds(1f);
            chuansongdai_UI.transform.GetChild(0).GetChild(3).gameObject.SetActive(true);
            yanwu_texiao.SetActive(false);
            yield return new WaitForSeconds(1f);
            _audio.clip = _clip_chuansongdai;
            _audio.loop = true;
            _audio.Play();
            TweenMove(chuansongdai_UI.transform.GetChild(0), liwuendPos.position, 1f);
            yield return new WaitForSeconds(1f);
            _audio.loop = false;
            _audio.Stop();
            if (chuansongdai_UI.transform.childCount > 0)
            {
                for (int i = 0; i < chuansongdai_UI.transform.childCount; i++)
                {
                    Destroy(chuansongdai_UI.transform.GetChild(i).gameObject);
                }
            }
            yield return new WaitForSeconds(0f);
            ti_index++;
            // Questions 0 to 4 use the five planned entries. After the fifth, the "answer" action
            // runs, and its callback moves to the next page after one second.
            if (ti_index < 5)
            {
                InitView();
                StartCoroutine(DelayShiBie());
            }
            else
            {

                Navigator.Do("answer", () =>
                {
                    StartCoroutine(DelayNext());
                });

            }
        }
        IEnumerator DelayNext()
        {
            yield return new WaitForSeconds(1f);
            Navigator.Next();
        }
        /// <summary>
        /// Shows the mask, triggers the "doudong" animation on the chosen option, and plays the
        /// wrong and try-again clips. It then re-enables input without changing ti_index, so the
        /// same question can be answered again.
        /// </summary>
        IEnumerator GoFalse(GameObject _obj)
        {
            false_click++;
            zhezhaoPanel.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            _obj.transform.GetComponent<Animator>().SetTrigger("doudong");
            _audio.clip = _clip_bad;
            _audio.Play();
            yield return new WaitForSeconds(1f);
            _audio.clip = _clip_zaishishi;
            _audio.Play();
            
            yield return new WaitForSeconds(1f);
            zhezhaoPanel.SetActive(false);
            rowMajorNavi.enabled = true;//非黑暗遮挡的情况下开启手势
        }

        /// <summary>
        /// Moves to a world position with an InQuad ease, played once. The completion callback is
        /// empty.
        /// </summary>
        public void TweenMove(Transform trans, Vector3 v3, float _time)
        {
            Tweener tweener = trans.DOMove(v3, _time);
            tweener.SetEase(Ease.InQuad);
            tweener.SetLoops(1);
            tweener.onComplete = () =>
            {
            };
        }
    }
}
