/*
 * Runs a counting-sequence quiz. A random start number fills the first lane, and the child places
 * the four following numbers in order from shuffled options. InitData builds five consecutive
 * numbers and shuffles the last four into options, and InitView writes them into the UI. After the
 * intro dialog's callback, DelayQiPao opens input and marks lane 1. BtnClick compares the chosen
 * option with the number the current lane expects. DoTrue moves the option into its lane and
 * advances, with five questions before the answer callback and Navigator.Next; DoFalse counts
 * misses and hands off to the error callback after more than three.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace OTT_Saipaozhunbei_1_0
{
    public class SPZB_Controller : MonoBehaviour
    {
        /// <summary>
        /// Runs 0 to 4 and is shown as stars on the progress bar; reaching 5 ends the activity.
        /// </summary>
        public int ti_index; //第几题
        public int daan_index;

        /// <summary>
        /// Five consecutive numbers from first_num; index 0 is pre-filled, and 1 to 4 are the
        /// answers in lane order.
        /// </summary>
        public List<int> _index_lianxu_list = new List<int>();
        /// <summary>
        /// The four answers in random order, one per option slot.
        /// </summary>
        public List<int> xuanxiang_index_list = new List<int>();

        private int first_num;
        /// <summary>
        /// Lane awaiting a number, 1 to 4; a value past 4 means the question is solved.
        /// </summary>
        private int paodao_index = 1;
        public List<int> daan_index_list = new List<int>();
        public List<int> random_index_list_Now = new List<int>();

        public AudioSource _audio;
        public AudioClip _clip_good;
        public AudioClip _clip_bad;
        public AudioClip _clip_ber;
        public AudioClip _clip_da;
        public AudioClip _clip_nizhenbang;
        public AudioClip _clip_zaishishi;
        public AudioClip _clip_shaozi;
        public Transform paodao_Group;
        public Transform xuanxiang_Group;
        public Transform quan_group;
        public Transform dongwu_group;
        public GameObject zhezhaoPanel;
        public OTTUtils_1_0.RowMajorNavi rowMajorNavi;

        public List<Transform> shou_pos_list = new List<Transform>();
        private Transform shou_image_new;

        /// <summary>
        /// Misses in the current question; only DelayQiPao resets it.
        /// </summary>
        public int false_click;
        public Transform guangbiao;
        public GameObject texiao;

        // Start is called before the first frame update
        void Start()
        {
           
            //初始化光标
            Navigator.Do("AttachCursorNavi", rowMajorNavi);
            Navigator.Register("progressbar").Do("DoClearAll");
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);
            // Input stays off until the dialog_ok callback starts the first question.
            rowMajorNavi.enabled = false;
            rowMajorNavi.HideCursor();
            InitData();
            InitView();
            Navigator.Set("dialog_ok", new System.Action(() =>
            {
                rowMajorNavi.enabled = false;
                StartCoroutine(DelayQiPao());
            }));
        }

        public void InitData()
        {
            // Integer Random.Range excludes its maximum, so first_num is 1 to 16; for example, 16
            // gives 16 to 20.
            first_num = Random.Range(1, 17);
            

            _index_lianxu_list.Clear();
            for (int i = 0; i < 5 ; i++)
            {
                _index_lianxu_list.Add(first_num + i);
            }

            xuanxiang_index_list.Clear();
            List<int> sorted = new List<int>();
            for (int i = 0; i < 4; i++)
            {
                // Skips index 0, which is already shown, so the options are the four later
                // numbers.
                sorted.Add(_index_lianxu_list[i + 1]);
            }
            xuanxiang_index_list = sorted.OrderBy(r => Random.value).ToList();

        }
        public void InitView()
        {
            paodao_Group.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = first_num.ToString();

            for (int i = 0; i < 4; i++)
            {
                xuanxiang_Group.GetChild(i).GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = xuanxiang_index_list[i].ToString();
                // Puts each option back at its slot, since TweenMove moved it into a lane last
                // question.
                xuanxiang_Group.GetChild(i).GetChild(0).GetComponent<RectTransform>().anchoredPosition=new Vector2(0, 0); ;
            }
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);
            for (int i = 0; i < 4; i++)
            {
                // Hides the marks left by correct picks.
                quan_group.GetChild(i).gameObject.SetActive(false);
            }
        }

        IEnumerator DelayQiPao()
        {
            yield return new WaitForSeconds(.5f);
            zhezhaoPanel.SetActive(false);
            rowMajorNavi.enabled = true;
            // The cursor starts on the first hand position; every lane indicator is cleared, then
            // lane 1's is shown.
            rowMajorNavi.SetPos(shou_pos_list[0]);
            paodao_index = 1;
            for (int i = 0; i < 5; i++)
            {
                paodao_Group.GetChild(i).GetChild(1).GetChild(0).gameObject.SetActive(false);
            }
            paodao_Group.GetChild(paodao_index).GetChild(1).GetChild(0).gameObject.SetActive(true);
            false_click = 0;

        }

        public void BtnClick(GameObject _obj)
        {
            rowMajorNavi.enabled = false;
            // Reads the option's number and compares it with the current lane's value; with
            // first_num 7 and paodao_index 2 the expected number is 9.
            if (int.Parse(_obj.transform.GetChild(0).GetChild(0).GetComponent<Text>().text) == _index_lianxu_list[paodao_index])
            {
                StartCoroutine(DoTrue(_obj));
            }
            else
            {
                StartCoroutine(DoFalse(_obj));
            }
        }

        IEnumerator DoTrue(GameObject _obj)
        {
            rowMajorNavi.enabled = false;
            zhezhaoPanel.SetActive(true);
            yield return new WaitForSeconds(0f);
            // The option's parent name must be its slot index, 0 to 3, which selects the matching
            // mark.
            quan_group.GetChild(int.Parse(_obj.transform.parent.name)).gameObject.SetActive(true);
            _audio.clip = _clip_good;
            _audio.Play();
            // Eases the option onto the lane over 0.5 s; the 1 s wait after it covers the move.
            TweenMove(_obj.transform, paodao_Group.GetChild(paodao_index).GetChild(0).position, 0.5f);
            yield return new WaitForSeconds(1f);
            paodao_index++;
            // Filling lane 4 finishes the question: effect on, indicators and marks cleared, two
            // clips 2 s apart, then the next question or the end.
            if (paodao_index > 4)
            {
                texiao.SetActive(true);
                for (int i = 0; i < 5; i++)
                {
                    paodao_Group.GetChild(i).GetChild(1).GetChild(0).gameObject.SetActive(false);
                }

                _audio.clip = _clip_good;
                _audio.Play();
                for (int i = 0; i < 4; i++)
                {
                    quan_group.GetChild(i).gameObject.SetActive(false);
                }
                
                Debug.LogError(ti_index+"--前");
                yield return new WaitForSeconds(2f);
                _audio.clip = _clip_shaozi;
                _audio.Play();
                yield return new WaitForSeconds(2f);
                ti_index++;
                Debug.LogError(ti_index + "--后");
                if (ti_index<5)
                {
                    InitData();
                    InitView();
                    // InitView already reset the option positions, so the next question can start.
                    StartCoroutine(DelayQiPao());
                    texiao.SetActive(false);
                }
                else
                {
                    Navigator.Do("answer", new System.Action(() =>
                    {
                        StartCoroutine(DelayNext());
                    }));
                }
               
            }
            else
            {
                for (int i = 0; i < 5; i++)
                {
                    paodao_Group.GetChild(i).GetChild(1).GetChild(0).gameObject.SetActive(false);
                }
                // Moves the indicator to the next lane and reopens input.
                paodao_Group.GetChild(paodao_index).GetChild(1).GetChild(0).gameObject.SetActive(true);
                rowMajorNavi.enabled = true;
                zhezhaoPanel.SetActive(false);
            }
        }
        IEnumerator DelayNext()
        {
            yield return new WaitForSeconds(1f);
            Navigator.Next();
        }
        IEnumerator DoFalse(GameObject _obj)
        {
            // Counted before the check, so the fourth miss in a question (false_click 4) goes to
            // the error callback instead of the retry clip.
            false_click++;
            zhezhaoPanel.SetActive(true);
            yield return new WaitForSeconds(.4f);
            _audio.clip = _clip_bad;
            _audio.Play();
            // The parent name again selects the slot, this time to shake the matching animal's
            // animator.
            dongwu_group.GetChild(int.Parse(_obj.transform.parent.name)).GetComponent<Animator>().SetTrigger("doudong");
            _obj.transform.GetComponent<Animator>().SetTrigger("doudong");
            yield return new WaitForSeconds(1f);
            if (false_click>3)
            {

                // Input stays blocked until the error callback reopens it; false_click is not
                // reset there, so later misses in the same question take this path too.
                Navigator.Do("error", new System.Action(() =>
                {
                    zhezhaoPanel.SetActive(false);
                    rowMajorNavi.enabled = true;
                    Debug.Log("error au end");
                }));
            }
            else
            {
                _audio.clip = _clip_zaishishi;
                _audio.Play();
                yield return new WaitForSeconds(1f);
                zhezhaoPanel.SetActive(false);
                rowMajorNavi.enabled = true;
            }

        }


        public void TweenMove(Transform trans, Vector3 v3, float _time)
        {
            // Eases in over _time; the empty completion handler leaves the object where it lands.
            var tween = trans.DOMove(v3, _time);
            tween.SetEase(Ease.InQuad);
            tween.SetLoops(1);
            tween.onComplete = () =>
            {

            };
        }
    }
}
