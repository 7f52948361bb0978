/*
 * Runs an addition quiz that goes round by round until ti_index reaches 5. Each round picks a sum,
 * shows two addends, and offers four numbered choices, one of which is the sum. Start prepares the
 * round and waits for the "dialog_ok" callback, after which DelayQiPao plays the prompt and opens
 * input. BtnClick checks the chosen option's object name against daan_index and starts DoTrue or
 * DoFalse. While these play, rowMajorNavi is disabled and zhezhaoPanel is shown, so they block
 * input together.
 */
using DG.Tweening;
using OTTUtils_1_0;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace OTT_Zhaixigua_1_0
{
    public class ZXG_Controller : MonoBehaviour
    {
        /// <summary>
        /// Round counter sent to the progress bar; DoTrue increments it after each correct answer.
        /// </summary>
        public int ti_index;
        public int daan_index;
        /// <summary>
        /// Values shown in the four option slots, in slot order.
        /// </summary>
        public List<int> xuanxiang_index_list = new List<int>();
        public AudioSource _audio;
        public AudioClip _clip_good;
        public AudioClip _clip_bad;
        public AudioClip _clip_ber;
        public AudioClip _clip_da;
        public AudioClip _clip_nizhenbang;
        public AudioClip _clip_zaishishi;
        public AudioClip _clip_kache;
        public Text left_text;
        public Text right_text;
        public Text daan_Text;
        public GameObject xigua;
        public Transform xigua_start_pos;
        public Transform xigua_end_pos;
        public GameObject tigan_parent;
        public Transform xuanxiang_Group;
        public Animator xiaoqu_anim;
        public Transform kache_start_pos;
        public Transform kache_end_pos;
        public Transform kache_Parent;
        public GameObject zhezhaoPanel;

        /// <summary>
        /// Only the first entry is used, as the cursor's starting position each round.
        /// </summary>
        public List<Transform> shou_pos_list = new List<Transform>();
        public RowMajorNavi rowMajorNavi;
        Transform shou_image_new;
        /// <summary>
        /// Wrong taps in the current round, reset by InitView and DelayQiPao.
        /// </summary>
        public int false_click;  // Start is called before the first frame update
        void Start()
        {
            // The panel stays up, blocking input, until DelayQiPao hides it after the dialog is
            // confirmed.
            zhezhaoPanel.SetActive(true);
            Navigator.Do("AttachCursorNavi", rowMajorNavi);
            Navigator.Register("progressbar").Do("DoClearAll");
            Navigator.Register("progressbar").Do("DoShowStar",ti_index); 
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
        /// Rebuilds a round and undoes what DoTrue changed: the chosen option was hidden, its slot
        /// background was enabled, and the watermelon and truck were moved.
        /// </summary>
        public void InitData()
        {
            //选项
            for (int i = 0; i < 4; i++)
            {
                xuanxiang_Group.GetChild(i).GetChild(0).gameObject.SetActive(true);
                xuanxiang_Group.GetChild(i).GetComponent<Image>().enabled = false;
                xuanxiang_Group.GetChild(i).GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
            }
            xigua.SetActive(false);
            xigua.transform.position = xigua_start_pos.position;
            kache_Parent.transform.position = kache_start_pos.position;

            // The integer overload excludes the maximum, so the sum is 2 to 20.
            daan_index = UnityEngine.Random.Range(2, 21);

            int left_number = 0;
            int right_number = 0;
            if (daan_index <= 10)
            {
                // Right stays at least 1, e.g. a sum of 2 gives Range(1, 2) = 1, so 1 + 1.
                left_number = UnityEngine.Random.Range(1, daan_index);
                right_number = daan_index - left_number;
            }
            else
            {
                // Unity's integer Random.Range excludes its maximum, so an answer of 15 gives a
                // left number from 10 to 14 and a right number from 1 to 5.
                left_number = UnityEngine.Random.Range(10, daan_index);
                right_number = daan_index - left_number;
            }
            left_text.text = left_number + "";
            right_text.text = right_number + "";


            daan_Text.text = "?";
            // The watermelon carries the answer, so it can stand in for the chosen option in
            // DoTrue.
            xigua.transform.GetChild(0).GetComponent<Text>().text = daan_index + "";
            xuanxiang_index_list.Clear();
            List<int> number_other = new List<int>();
            // The pool is 1 to 20 without the answer; the first three after shuffling by random
            // keys are distinct wrong choices.
            for (int i = 1; i < 21; i++)
            {
                number_other.Add(i);
            }
            number_other.Remove(daan_index);
            List<int> shuffled_other = number_other.OrderBy(r => UnityEngine.Random.value).ToList();
            List<int> choices = new List<int>();
            for (int i = 0; i < 3; i++)
            {
                choices.Add(shuffled_other[i]);
            }
            choices.Add(daan_index);
            // A second shuffle places the correct value in a random slot.
            xuanxiang_index_list = choices.OrderBy(r => UnityEngine.Random.value).ToList();

            for (int i = 0; i < 4; i++)
            {
                xuanxiang_Group.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = xuanxiang_index_list[i] + "";
                // The object name holds the value because BtnClick parses it with int.Parse, so it
                // must stay an integer string.
                xuanxiang_Group.GetChild(i).GetChild(0).name = xuanxiang_index_list[i] + "";
            }
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);
        }
        public void InitView()
        {
            false_click = 0;
        }
        IEnumerator DelayQiPao()
        {
            // The question is switched off, then back on after a frame as the prompt sound starts.
            tigan_parent.SetActive(false);
            yield return new WaitForSeconds(0f);
            _audio.clip = _clip_ber;
            _audio.Play();
            tigan_parent.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            zhezhaoPanel.SetActive(false);
            rowMajorNavi.enabled = true;
            // The cursor always restarts on the first hand position.
            rowMajorNavi.SetPos(shou_pos_list[0]);
            false_click = 0;
        }
        /// <summary>
        /// Sequence for a right answer. The option flies to the watermelon for 0.5 s, matching
        /// TweenMove's default time. The watermelon then moves on, the truck drives for 1 s with
        /// its sound, and the praise clip plays.
        /// </summary>
        IEnumerator DoTrue(GameObject _obj)
        {
            rowMajorNavi.enabled = false;
            zhezhaoPanel.SetActive(true);
            daan_Text.gameObject.SetActive(false);
            daan_Text.GetComponent<Animator>().enabled = true;
            daan_Text.gameObject.SetActive(true);
            daan_Text.text = daan_index + "";
            yield return new WaitForSeconds(0f);
            _audio.clip = _clip_good;
            _audio.Play();
            _obj.transform.parent.GetComponent<Image>().enabled = true;
            TweenMove(_obj.transform, xigua_start_pos.position);
            yield return new WaitForSeconds(0.5f);
            _obj.gameObject.SetActive(false);
            xigua.SetActive(true);
            TweenMove(xigua.transform, xigua_end_pos.position);
            yield return new WaitForSeconds(0.5f);
            TweenMove(kache_Parent.transform, kache_end_pos.position, 1);
            _audio.clip = _clip_kache;
            _audio.Play();
            yield return new WaitForSeconds(1f);
            _audio.Stop();
            _audio.clip = _clip_nizhenbang;
            _audio.Play();
            xiaoqu_anim.SetTrigger("true");
            Debug.LogError(ti_index + "--前");
            yield return new WaitForSeconds(2f);
            ti_index++;
            Debug.LogError(ti_index + "--后");

            // Before the last round the next round starts at once; after it, "answer" is requested
            // and its callback moves on via DelayNext.
            if (ti_index < 5)
            {
                InitData();
                InitView();
                StartCoroutine(DelayQiPao());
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
        /// Wrong-answer sequence: a shake trigger on the tapped option, then the retry clip and the
        /// "false" character animation.
        /// </summary>
        IEnumerator DoFalse(GameObject _obj)
        {
            false_click++;
            zhezhaoPanel.SetActive(true);
            yield return new WaitForSeconds(0.4f);
            _audio.clip = _clip_bad;
            _audio.Play();
            _obj.transform.GetComponent<Animator>().SetTrigger("doudong");
            yield return new WaitForSeconds(1f);
            _audio.clip = _clip_zaishishi;
            _audio.Play();
            xiaoqu_anim.SetTrigger("false");
            yield return new WaitForSeconds(2f);
            // From the fourth wrong tap in a round, input reopens only in the "error" callback
            // instead of right away.
            if (false_click > 3)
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
            // Disabled here because DoFalse only raises the panel and never turns navigation off
            // itself.
            rowMajorNavi.enabled = false;
            if (int.Parse(_obj.transform.name) == daan_index)
            {
                StartCoroutine(DoTrue(_obj));
            }
            else
            {
                StartCoroutine(DoFalse(_obj));
            }
        }
        /// <summary>
        /// Starts a world-space DOTween move with quadratic ease-in and returns at once. Callers
        /// wait on their own for _time before the next step.
        /// </summary>
        public void TweenMove(Transform trans, Vector3 v3, float _time = 0.5f)
        {
            var v = trans.DOMove(v3, _time);
            v.SetEase(Ease.InQuad);
            v.SetLoops(1);
            v.onComplete = () =>
            {
            };
        }
    }
}
