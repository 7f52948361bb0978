/*
 * Runs a five-round coin-recognition quiz. Each round shows three coin options, one of them the
 * answer, and plays a spoken question for that answer. At start, navigation stays off until the
 * "dialog_ok" handler starts the first prompt. InitData shuffles the answer order once, and
 * InitView builds each round's options from that order. Picking an option leads to DoTrue or
 * DoFalse. DoTrue animates the option away and moves on to the next round, or ends the game after
 * the fifth. ti_index, false_click and the shared overlay and cursor state tie the coroutines
 * together.
 */
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using OTTUtils_1_0;

namespace OTT_Xiaoqucunqianguan_1_0
{
    public class XQCQG_Controller : MonoBehaviour
    {
        /// <summary>
        /// Round counter, starting at 0 and raised only in DoTrue; it indexes random_index_list_Now
        /// and the progress bar, and reaching 5 ends the game.
        /// </summary>
        public int ti_index;
        /// <summary>
        /// Entry of the shuffled order for this round: 0 to 4 pick directly from qian_sprite_list,
        /// while 5 and 6 draw from yiyuan_sprite_list or wujiao_sprite_list instead.
        /// </summary>
        public int daan_index;
        /// <summary>
        /// BtnClick compares option sprites to this one by reference, so it must be the exact
        /// instance placed into the options.
        /// </summary>
        public Sprite daan_sprite;

        public List<Sprite> qian_sprite_list = new List<Sprite>();
        public List<Sprite> yiyuan_sprite_list = new List<Sprite>();
        public List<Sprite> wujiao_sprite_list = new List<Sprite>();


        public AudioSource _audio;
        public AudioSource _audioAgain;
        public AudioClip _clip_good;
        public AudioClip _clip_bad;
        public AudioClip _clip_ber;
        public AudioClip _clip_da;
        public List<AudioClip> _clip_tigan_list = new List<AudioClip>();
        public AudioClip _clip_nizhenbang;
        public AudioClip _clip_zaishishi;
        public AudioClip _clip_kache;


        public GameObject xigua;
        public Transform xigua_start_pos;
        public Transform xigua_end_pos;

        public GameObject tigan_parent;
        public Transform xuanxiang_Group;
        public Animator dalmerix_anim;
        public GameObject texiao;

        public GameObject zhezhaoPanel;

        public RowMajorNavi rowMajorNavi;
        private Transform shou_image_new;
        /// <summary>
        /// The three sprites shown this round, in child order of xuanxiang_Group.
        /// </summary>
        public List<Sprite> xuanxiang_sprite_list_Now = new List<Sprite>();
        public List<int> random_index_list_Now = new List<int>();
        public List<Transform> shou_pos_list = new List<Transform>();

        /// <summary>
        /// Wrong picks in the current round, reset by DelayQiPao; the fourth wrong pick opens the
        /// error dialog.
        /// </summary>
        public int false_click;
        private Button audio_again_btn;

        void Start()
        {
            // Cursor targets are the first three hand positions followed by the replay button, so
            // index 3 is the replay target.
            Navigator.Do("AttachCursorNavi", rowMajorNavi);
            rowMajorNavi._targets.Clear();
            for (int i = 0; i < 3; i++)
            {
                rowMajorNavi._targets.Add(shou_pos_list[i].transform);
            }

            rowMajorNavi._targets.Add(Navigator.Get<Button>("replay").transform);

            rowMajorNavi._auto_navi_rows = 2;
            rowMajorNavi.Reload();

            Navigator.Register("replay");
            audio_again_btn = Navigator.Get<Button>("replay");
            Navigator.Get<Button>("replay").onClick.AddListener(() => { LaBaBtnClick(); });
            Navigator.Register("progressbar").Do("DoClearAll");
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);
            // Input stays off until the "dialog_ok" callback below runs DelayQiPao.
            rowMajorNavi.enabled = false;
            rowMajorNavi.HideCursor();

            InitData();
            InitView();

            Navigator.Set("dialog_ok", () =>
            {
                rowMajorNavi.enabled = false;
                StartCoroutine(DelayQiPao());
            });
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        public void InitData()
        {
            // Only round 0 shuffles, so later calls from DoTrue keep the same order and no value
            // is asked twice.
            if (ti_index > 0)
            {
                return;
            }
            random_index_list_Now.Clear();
            List<int> indexlist = new List<int>();
            for (int i = 0; i < 7; i++)
            {
                indexlist.Add(i);
            }

            // One shuffle of 0..6 serves the five rounds and ti_index reads one entry from it, so
            // each round asks a different value.
            random_index_list_Now = indexlist.OrderBy(r => UnityEngine.Random.value).ToList();
        }

        /// <summary>
        /// 初始化界面
        /// </summary>
        public void InitView()
        {
            // Resets each slot, because DoTrue moves the child image away, hides it and shows the
            // frame image on a correct pick.
            for (int i = 0; i < 3; i++)
            {
                xuanxiang_Group.GetChild(i).GetChild(0).gameObject.SetActive(true);
                xuanxiang_Group.GetChild(i).GetComponent<Image>().enabled = false;
                xuanxiang_Group.GetChild(i).GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            }

            xigua.SetActive(false);
            xigua.transform.position = xigua_start_pos.position;
            daan_index = random_index_list_Now[ti_index];

            if (daan_index == 5 || daan_index == 6)
            {
                if (daan_index == 5)
                {
                    // Integer Random.Range excludes the upper bound, so this picks index 0 or 1.
                    daan_sprite = yiyuan_sprite_list[UnityEngine.Random.Range(0, 2)];
                }
                else
                {
                    daan_sprite = wujiao_sprite_list[UnityEngine.Random.Range(0, 2)];
                }
            }
            else
            {
                daan_sprite = qian_sprite_list[random_index_list_Now[ti_index]];
            }

            xigua.transform.GetChild(0).GetComponent<Image>().sprite = daan_sprite;
            xigua.transform.GetChild(0).GetComponent<Image>().SetNativeSize();
            List<Sprite> list_old = new List<Sprite>();
            for (int i = 0; i < qian_sprite_list.Count; i++)
            {
                list_old.Add(qian_sprite_list[i]);
            }

            // For 5 and 6, daan_sprite comes from another list, so removing it would not drop the
            // matching value; the entry at that index is removed instead. For example, with
            // daan_index 6 the sprite at qian_sprite_list[6] can never appear as a distractor.
            if (daan_index == 5 || daan_index == 6)
            {
                if (daan_index == 5)
                {
                    list_old.Remove(qian_sprite_list[5]);
                }
                else
                {
                    list_old.Remove(qian_sprite_list[6]);
                }
            }
            else
            {
                list_old.Remove(daan_sprite);
            }

            // Two of the remaining sprites, chosen at random, become the distractors.
            List<Sprite> list = list_old.OrderBy(r => UnityEngine.Random.value).ToList();

            List<Sprite> list_temp = new List<Sprite>();
            for (int i = 0; i < 2; i++)
            {
                list_temp.Add(list[i]);
            }

            list_temp.Add(daan_sprite);

            // The answer is appended third, so a final shuffle is needed to put it in a random
            // slot.
            xuanxiang_sprite_list_Now = list_temp.OrderBy(r => UnityEngine.Random.value).ToList();

            for (int i = 0; i < 3; i++)
            {
                xuanxiang_Group.GetChild(i).GetChild(0).GetComponent<Image>().sprite = xuanxiang_sprite_list_Now[i];
                xuanxiang_Group.GetChild(i).GetChild(0).GetComponent<Image>().SetNativeSize();
                // The frame carries the same sprite, so it shows the chosen coin once DoTrue
                // enables it.
                xuanxiang_Group.GetChild(i).GetComponent<Image>().sprite = xuanxiang_sprite_list_Now[i];
                xuanxiang_Group.GetChild(i).GetComponent<Image>().SetNativeSize();
            }

            Navigator.Register("progressbar").Do("DoShowStar", ti_index);

        }

        

        /// <summary>
        /// 延迟弹出 气泡
        /// </summary>
        IEnumerator DelayQiPao()
        {
            // Plays the round's question with the replay button locked for one second, then
            // returns input with the cursor on the first option and clears the wrong-pick count.
            tigan_parent.SetActive(false);
            yield return new WaitForSeconds(0);
            audio_again_btn.interactable = false;
            // The clip stays on _audioAgain, so DelayAudioAgain replays the same question without
            // setting it again.
            _audioAgain.clip = _clip_tigan_list[random_index_list_Now[ti_index]];
            _audioAgain.Play();
            yield return new WaitForSeconds(1.0f);
            audio_again_btn.interactable = true;
            zhezhaoPanel.SetActive(false);
            rowMajorNavi.enabled = true;
            rowMajorNavi.SetPos(shou_pos_list[0]);
            false_click = 0;
        }


        /// <summary>
        /// 正确执行结果
        /// </summary>
        IEnumerator DoTrue(GameObject _obj)
        {
            
            // Takes about two seconds: 0.5 s for the option to fly to xigua's start, 0.5 s for
            // xigua to travel, then 1 s of sound.
            rowMajorNavi.enabled = false;
            zhezhaoPanel.SetActive(true);
            _audio.clip = _clip_good;
            _audio.Play();

            texiao.SetActive(true);
            _obj.transform.parent.GetComponent<Image>().enabled = true;


            TweenMove(_obj.transform, xigua_start_pos.position, 0.5f);
            yield return new WaitForSeconds(0.5f);
            _obj.gameObject.SetActive(false);
            xigua.SetActive(true);
            TweenMove(xigua.transform, xigua_end_pos.position, 0.5f);
            yield return new WaitForSeconds(0.5f);
            xigua.SetActive(false);

            _audio.clip = _clip_kache;
            _audio.Play();
             
            yield return new WaitForSeconds(1.0f);


            texiao.SetActive(false);
            _audio.Stop();
            // After the fifth correct pick, ti_index becomes 5 and the "answer" dialog leads to
            // DelayNext. Below 5, InitData returns at once and only InitView rebuilds.
            ti_index += 1;
            Debug.LogError(ti_index+"--后");
            if (ti_index < 5)
            {
                InitData();
                InitView();
                StartCoroutine(DelayQiPao());
            }
            else
            {
                Navigator.Do("answer", () => { StartCoroutine(DelayNext()); });
            }
        }

        IEnumerator DelayNext()
        {
            yield return new WaitForSeconds(1.0f);
            Navigator.Next();
        }


        /// <summary>
        /// 错误执行结果
        /// </summary>
        IEnumerator DoFalse(GameObject _obj)
        {
            // The count is checked after the one-second feedback. The first three wrong picks just
            // give control back, while the fourth and later wait for the error dialog's callback.
            false_click++;
            zhezhaoPanel.SetActive(true);
            _audio.clip = _clip_bad;
            _audio.Play();
            _obj.transform.GetComponent<Animator>().SetTrigger("doudong");

            yield return new WaitForSeconds(1.0f);
            if (false_click > 3)
            {
                audio_again_btn.interactable = false;

                Navigator.Do("error", () =>
                {
                    zhezhaoPanel.SetActive(false);
                    rowMajorNavi.enabled = true;
                    audio_again_btn.interactable = true;
                    Debug.Log("error au end");
                });
            }
            else
            {
                zhezhaoPanel.SetActive(false);
                rowMajorNavi.enabled = true;
            }
        }

        /// <summary>
        /// 按钮
        /// </summary>
        public void BtnClick(GameObject _obj)
        {
            rowMajorNavi.enabled = false;
            zhezhaoPanel.SetActive(true);
            // Reference comparison of sprites, which works because the answer slot holds
            // daan_sprite itself.
            if (_obj.transform.GetComponent<Image>().sprite == daan_sprite)
            {
                StartCoroutine(DoTrue(_obj));
            }
            else
            {
                StartCoroutine(DoFalse(_obj));
            }
        }

        /// <summary>
        /// 重新播放
        /// </summary>
        public void LaBaBtnClick()
        {
            audio_again_btn.interactable = false;
            rowMajorNavi.enabled = false;
            zhezhaoPanel.SetActive(true);
            StartCoroutine(DelayAudioAgain());
        }

        /// <summary>
        /// The 0.4 s pause lets the click register before the question plays again, and input
        /// returns one second after playback starts.
        /// </summary>
        IEnumerator DelayAudioAgain()
        {
            yield return new WaitForSeconds(0.4f);
            _audioAgain.Play();
            rowMajorNavi.enabled = false;
            yield return new WaitForSeconds(1.0f);
            audio_again_btn.interactable = true;
            rowMajorNavi.enabled = true;
            zhezhaoPanel.SetActive(false);
        }


        /// <summary>
        /// The tween is not awaited; DoTrue waits with WaitForSeconds matching _time instead.
        /// </summary>
        public void TweenMove(Transform trans, Vector3 v3, float _time)
        {
            var tw = trans.DOMove(v3, _time);
            tw.SetEase(Ease.InQuad);
            tw.SetLoops(1);
            tw.onComplete = () => { };
        }
    }
}
