/*
 * Runs a five-question pipe-repair quiz. Each question shows an hour from 1 to 12, and the player
 * picks the matching option from three. InitData shuffles the hours once and turns the first five
 * into question labels. InitView builds the options for the current ti_index, and
 * DelayShowTiganOne reveals the question and hands input to rowMajorNavi. BtnClick masks input and
 * branches to DoTrue or DoFalse; DoTrue advances ti_index and loops back through InitView until
 * five answers are right, then plays the closing animation and reports to Navigator. AgainClick
 * restarts the whole sequence.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using OTTUtils_1_0;
using DG.Tweening;
namespace YL_Xiuguandao_1_0
{
    /// <summary>
    /// 修管道逻辑
    /// </summary>
    public class XGD_Controller : MonoBehaviour
    {
        /// <summary>
        /// Index of the current question, 0 to 4; it selects the hour in daan_index_list, the
        /// question row, the pipe and shadow children, and the progress star.
        /// </summary>
        public int ti_index = 0;
        public List<string> str_tigan_list = new List<string>();
        public List<string> str_canshu_list = new List<string>();

        public List<int> xuanxiang_index_list = new List<int>();

        /// <summary>
        /// Hours 1 to 12 in random order; only the first five are used as the quiz answers, in that
        /// order.
        /// </summary>
        public List<int> daan_index_list = new List<int>();
        /// <summary>
        /// Hour the current question asks for, copied from daan_index_list at ti_index in InitView.
        /// </summary>
        public int daan_index = 0;

        public GameObject tigan_list_obj;
        public GameObject guandao_list_obj;
        public GameObject yinying_list_obj;
        public List<AudioClip> _shijian_clip_list = new List<AudioClip>();//时间语音

        public AudioSource _audio;
        public AudioClip _clip_dudu;//错了
        public AudioClip _clip_zhengque;//正确
        public AudioClip _clip_kecha;
        public AudioClip _clip_zuizhong_zhengque;
        public AudioClip _clip_bing;
        public AudioClip _clip_ber;
        public AudioClip _clip_dianliu;
        public AudioClip _clip_guangdang;
        public GameObject youxiang_obj;
        public Transform xuanxiang_group;
        public GameObject zhezhaoPanel;

        public RowMajorNavi rowMajorNavi;

        /// <summary>
        /// Cursor positions; entry 0 is where the cursor is placed whenever input is handed back.
        /// </summary>
        public List<Transform> shou_pos_list = new List<Transform>();
        private Transform shou_image_new;
        void Start()
        {
            Navigator.Do("AttachCursorNavi", rowMajorNavi, null);

            Navigator.Register("progressbar").Do("DoClearAll");
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);
            rowMajorNavi.enabled = false;
            rowMajorNavi.HideCursor(0f);




            InitData();
            InitView();

            // Input stays disabled until the dialog's OK action fires; only then does the first
            // question appear.
            Navigator.Set("dialog_ok", new System.Action(() =>
            {
                rowMajorNavi.enabled = false;
                StartCoroutine(DelayShowTiganOne());
            }));

        }

        public void InitData()
        {
            daan_index_list.Clear();
            List<int> numList = new List<int>();
            for (int i = 1; i < 13; i++)
            {
                numList.Add(i);
            }
            // Sorting on a fresh random key per element shuffles the list, so each hour from 1 to
            // 12 appears exactly once.
            daan_index_list = numList.OrderBy(r => UnityEngine.Random.value).ToList();

            // Each of the first five hours becomes a label such as "7 时" and a clock string such
            // as "7:00".
            for (int i = 0; i < 5; i++)
            {
                str_tigan_list.Add(daan_index_list[i].ToString() + " 时");
                str_canshu_list.Add(daan_index_list[i].ToString() + ":00");
            }
            // All question rows start hidden; DelayShowTiganOne reveals them one at a time.
            for (int i = 0; i < tigan_list_obj.transform.childCount; i++)
            {
                tigan_list_obj.transform.GetChild(i).gameObject.SetActive(false);
            }

        }

        /// <summary>
        /// Picks the answer for ti_index and two different wrong hours, then shuffles the three so
        /// the answer's position varies. For example, with answer 7 the other eleven hours are
        /// shuffled, 2 and 9 are taken, and the options come out as 9, 7, 2 or some other order.
        /// </summary>
        public void InitView()
        {

            daan_index = daan_index_list[ti_index];
            xuanxiang_index_list.Clear();
            List<int> numList = new List<int>();
            for (int i = 1; i < 13; i++)
            {
                numList.Add(i);
            }
            // Removing the answer first means the two distractors differ from it and from each
            // other.
            numList.Remove(daan_index);
            List<int> copy_list = numList.OrderBy(r => UnityEngine.Random.value).ToList();
            List<int> choose_list = new List<int>();

            for (int i = 0; i < 2; i++)
            {
                choose_list.Add(copy_list[i]);
            }
            choose_list.Add(daan_index);

            xuanxiang_index_list = choose_list.OrderBy(r => UnityEngine.Random.value).ToList();

            // Each option holds thirteen children indexed 0 to 12. All are hidden, and then only
            // the child whose index equals the option's hour is shown, so child 0 is never shown
            // here.
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 13; j++)
                {
                    xuanxiang_group.GetChild(i).GetChild(0).GetChild(j).gameObject.SetActive(false);
                }

            }
            for (int i = 0; i < 3; i++)
            {
                xuanxiang_group.GetChild(i).GetChild(0).GetChild(xuanxiang_index_list[i]).gameObject.SetActive(true);
                // The option is renamed to its hour so that BtnClick can identify the right answer
                // by comparing names with daan_index.
                xuanxiang_group.GetChild(i).GetChild(0).name = xuanxiang_index_list[i].ToString();
            }
            // Relabels every question row from str_tigan_list, so that list needs at least as many
            // entries as tigan_list_obj has children.
            for (int i = 0; i < tigan_list_obj.transform.childCount; i++)
            {
                tigan_list_obj.transform.GetChild(i).GetChild(0).GetComponent<Text>().text = str_tigan_list[i];
                tigan_list_obj.transform.GetChild(i).GetChild(0).GetComponent<Text>().color = Color.red;
            }
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);

            // The wrong-pick count applies to one question and is reset whenever a new question is
            // built.
            false_click = 0;
        }

        /// <summary>
        /// Reveals the current question row after 1.5 seconds and plays a cue. Half a second later
        /// it removes the mask and re-enables navigation at the first cursor position.
        /// </summary>
        IEnumerator DelayShowTiganOne()
        {

            yield return new WaitForSeconds(1.5f);
            tigan_list_obj.transform.GetChild(ti_index).gameObject.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            _audio.clip = _clip_ber;
            _audio.Play();


            yield return new WaitForSeconds(0.5f);
            zhezhaoPanel.SetActive(false);
            rowMajorNavi.enabled = true;
            rowMajorNavi.SetPos(shou_pos_list[0]);
        }


        void Update()
        {

        }

        /// <summary>
        /// Blocks input by disabling navigation and showing the mask before the result coroutine
        /// runs. It also stops the question text animation and holds the text red until the result
        /// is shown.
        /// </summary>
        public void BtnClick(GameObject _obj)
        {
            rowMajorNavi.enabled = false;

            zhezhaoPanel.SetActive(true);
            tigan_list_obj.transform.GetChild(ti_index).GetChild(0).GetComponent<Animator>().enabled = false;
            tigan_list_obj.transform.GetChild(ti_index).GetChild(0).GetComponent<Text>().color = new Color(1, 0, 0, 1);
            // The pick is correct only when the clicked object is one renamed in InitView and its
            // name equals the current hour, for example "7" against 7.
            if (_obj.name == daan_index.ToString())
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


            _audio.clip = _clip_zhengque;
            _audio.Play();



            yield return new WaitForSeconds(1.0f);
            // Hours run from 1 to 12, so subtracting one maps them onto clip indices 0 to 11;
            // _shijian_clip_list needs twelve entries.
            _audio.clip = _shijian_clip_list[daan_index_list[ti_index] - 1];
            _audio.Play();

            yield return new WaitForSeconds(1.0f);
            // Turns the question text green and shows the repaired pipe segment for this question;
            // after 0.6 seconds its shadow is hidden.
            tigan_list_obj.transform.GetChild(ti_index).GetChild(0).GetComponent<Animator>().enabled = true;
            tigan_list_obj.transform.GetChild(ti_index).GetChild(0).GetComponent<Animator>().SetBool("green", true);
            guandao_list_obj.transform.GetChild(ti_index).gameObject.SetActive(true);
            yield return new WaitForSeconds(0.6f);
            _audio.clip = _clip_guangdang;
            _audio.Play();
            yinying_list_obj.transform.GetChild(ti_index).gameObject.SetActive(false);

            yield return new WaitForSeconds(1.0f);

            // Once five questions are answered correctly (ti_index reaches 5), the closing
            // sequence runs instead of another question.
            ti_index++;
            if (ti_index < 5)
            {
                InitView();
                StartCoroutine(DelayShowTiganOne());

            }
            else
            {
                StartCoroutine(ChuiQiQiu());
            }

        }

        /// <summary>
        /// Plays the closing animation in four one-second steps, setting chui1 to chui4 on
        /// youxiang_obj's animator with a sound at each. It then asks Navigator for the answer
        /// feedback and moves on one second after that callback.
        /// </summary>
        IEnumerator ChuiQiQiu()
        {
            yield return new WaitForSeconds(0f);
            youxiang_obj.GetComponent<Animator>().enabled = true;

            _audio.clip = _clip_dianliu;
            _audio.Play();
            yield return new WaitForSeconds(1.0f);
            youxiang_obj.GetComponent<Animator>().SetInteger("chui1", 1);
            _audio.clip = _clip_dianliu;
            _audio.Play();
            yield return new WaitForSeconds(1.0f);
            youxiang_obj.GetComponent<Animator>().SetInteger("chui2", 2);
            _audio.clip = _clip_dianliu;
            _audio.Play();
            yield return new WaitForSeconds(1.0f);
            youxiang_obj.GetComponent<Animator>().SetInteger("chui3", 3);
            _audio.clip = _clip_dianliu;
            _audio.Play();
            yield return new WaitForSeconds(1.0f);
            youxiang_obj.GetComponent<Animator>().SetInteger("chui4", 4);
            _audio.clip = _clip_dianliu;
            _audio.Play();
            yield return new WaitForSeconds(1.0f);


            Navigator.Do("answer", new System.Action(() =>
            {
                StartCoroutine(DelayNext());

            }));
        }

        IEnumerator DelayNext()
        {
            yield return new WaitForSeconds(1.0f);

            Navigator.Next();
        }

        /// <summary>
        /// Plays the cue sound after half a second and does nothing else.
        /// </summary>
        IEnumerator Delayaudiober()
        {


            yield return new WaitForSeconds(0.5f);
            _audio.clip = _clip_ber;
            _audio.Play();
        }

        /// <summary>
        /// Counts wrong picks on the current question; InitView resets it.
        /// </summary>
        public int false_click = 0;//点击错误次数
        IEnumerator DoFalse(GameObject _obj)
        {
            false_click++;
            _audio.clip = _clip_dudu;
            _audio.Play();
            _obj.GetComponent<Animator>().SetTrigger("doudong");
            yield return new WaitForSeconds(1.0f);

            // Up to three wrong picks only shake the option and return input after another second.
            // The fourth and later picks go through Navigator's error action, and input stays
            // masked until its callback restores it.
            if (false_click > 3)
            {
                Navigator.Do("error", new System.Action(() =>
                {
                    tigan_list_obj.transform.GetChild(ti_index).GetChild(0).GetComponent<Animator>().enabled = true;
                    zhezhaoPanel.SetActive(false);
                    rowMajorNavi.enabled = true;
                    Debug.Log("error au end");
                }));
            }
            else
            {
                tigan_list_obj.transform.GetChild(ti_index).GetChild(0).GetComponent<Animator>().enabled = true;
                yield return new WaitForSeconds(1.0f);
                zhezhaoPanel.SetActive(false);
                rowMajorNavi.enabled = true;
            }


        }

        /// <summary>
        /// Moves trans to world position v3 over _time seconds with an ease-out curve, played once;
        /// the completion handler does nothing.
        /// </summary>
        public void TweenMove(Transform trans, Vector3 v3, float _time)
        {
            var tweener = trans.DOMove(v3, _time);
            tweener.SetEase(Ease.OutQuad).SetLoops(1);
            tweener.onComplete = () =>
            {

            };
        }
        /// <summary>
        /// Restarts from the first question. It draws five new hours, resets the question rows,
        /// shadows, pipes and the closing animation, and rebuilds the options.
        /// </summary>
        public void AgainClick()
        {
            str_tigan_list.Clear();
            str_canshu_list.Clear();
            List<int> numList = new List<int>();
            for (int i = 1; i < 13; i++)
            {
                numList.Add(i);
            }
            // Here the shuffled list replaces daan_index_list outright, and the string lists were
            // cleared above, so the labels match the new hours.
            List<int> copy_list = numList.OrderBy(r => UnityEngine.Random.value).ToList();
            daan_index_list = copy_list;


            for (int i = 0; i < 5; i++)
            {
                str_tigan_list.Add(copy_list[i].ToString() + " 时");
                str_canshu_list.Add(copy_list[i].ToString() + ":00");
            }
            for (int i = 0; i < tigan_list_obj.transform.childCount; i++)
            {
                tigan_list_obj.transform.GetChild(i).gameObject.SetActive(false);
            }
            for (int i = 0; i < tigan_list_obj.transform.childCount; i++)
            {
                tigan_list_obj.transform.GetChild(i).GetChild(0).GetComponent<Text>().text = str_tigan_list[i];
                tigan_list_obj.transform.GetChild(i).GetChild(0).GetComponent<Text>().color = Color.red;
            }
            for (int i = 0; i < 5; i++)
            {
                yinying_list_obj.transform.GetChild(i).gameObject.SetActive(true);
            }

            youxiang_obj.SetActive(true);
            for (int i = 0; i < tigan_list_obj.transform.childCount; i++)
            {
                tigan_list_obj.transform.GetChild(i).gameObject.SetActive(false);
                tigan_list_obj.transform.GetChild(i).GetChild(0).GetComponent<Animator>().SetBool("green", true);
            }
            // The coroutine is started before ti_index is reset and InitView runs. Because it
            // waits 1.5 seconds before reading ti_index, it still reveals question 0.
            StartCoroutine(DelayShowTiganOne());

            for (int i = 0; i < guandao_list_obj.transform.childCount; i++)
            {
                guandao_list_obj.transform.GetChild(i).gameObject.SetActive(false);
            }
            ti_index = 0;
            InitView();
            youxiang_obj.GetComponent<Animator>().Play("yl_4_youxiang_idle");
        }
    }

}
