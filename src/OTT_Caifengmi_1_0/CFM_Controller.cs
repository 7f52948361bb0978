/*
 * Runs a five-question addition quiz. Each round picks a target sum from 2 to 20, shows it, and
 * labels four option buttons with "a+b" expressions, one of which adds up to the target. Start
 * sets up the progress bar and waits for the "dialog_ok" callback before DelayQiPao reveals the
 * number and hands control to the cursor navigator. BtnClick sends a choice to DoTrue or DoFalse
 * by comparing the button text with daan_str. DoTrue advances ti_index and rebuilds the round with
 * InitData until five are done, then calls "answer" and moves on. zhezhaoPanel and
 * rowMajorNavi.enabled are toggled together to block input while feedback plays.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using OTTUtils_1_0;
namespace OTT_Caifengmi_1_0
{
    public class CFM_Controller : MonoBehaviour
    {
        /// <summary>
        /// Zero-based count of finished questions; the quiz ends when it reaches 5, and the
        /// progress bar stars follow it.
        /// </summary>
        public int ti_index;

        /// <summary>
        /// Target sum for the current question, from 2 to 20, shown in daan_Text.
        /// </summary>
        public int daan_index;//答案
        public List<string> xuanxiang_index_list = new List<string>();//当前题的所有答案选项
        /// <summary>
        /// The correct "a+b" expression; BtnClick compares button labels against this exact string.
        /// </summary>
        public string daan_str = "";

        public List<Transform> shou_pos_list = new List<Transform>();

        public AudioSource _audio;
        public AudioClip _clip_good;
        public AudioClip _clip_bad;
        public AudioClip _clip_ber;
        public AudioClip _clip_da;
        public AudioClip _clip_nizhenbang;
        public AudioClip _clip_zaishishi;

        public Text daan_Text;//裂开的气球
        public Transform xuanxiang_Group;
        public GameObject texiao;

        public GameObject zhezhaoPanel;

        public RowMajorNavi rowMajorNavi;

        Transform shou_image_new;

        /// <summary>
        /// Reset by InitView and DelayQiPao. In DoFalse the "error" dialog fires once it passes 3,
        /// and it keeps firing on later wrong clicks until the next reset.
        /// </summary>
        public int false_click = 0;//错误点击次数

        public Transform guangbiao;

        void Start()
        {
            Navigator.Do("AttachCursorNavi", rowMajorNavi);
            Navigator.Register("progressbar").Do("DoClearAll");

            Navigator.Register("progressbar").Do("DoShowStar", ti_index);

            rowMajorNavi.enabled = false;
            rowMajorNavi.HideCursor(0f);

            InitData();
            InitView();
            // The first question is revealed and made clickable only after the dialog confirms.
            Navigator.Set("dialog_ok", () =>
            {
                rowMajorNavi.enabled = false;
                StartCoroutine(DelayQiPao());
            });
        }
        public void InitData()
        {
            xuanxiang_index_list.Clear();
            // Hides the element that DoTrue shows after a correct answer, so a new round starts
            // without it.
            daan_Text.transform.parent.GetChild(1).gameObject.SetActive(false);

            for (int i = 0; i < 4; i++)
            {
                xuanxiang_Group.GetChild(i).GetChild(0).gameObject.SetActive(true);
            }

            // Random.Range with ints excludes the upper bound, so the target is 2 to 20.
            daan_index = UnityEngine.Random.Range(2, 21);

            int num_1;
            int num_2;
            if (daan_index <= 10)
            {
                // For targets up to 10 the first addend is 1 to target-1, so both addends are at
                // least 1; for example, 7 gives "1+6" to "6+1".
                num_1 = UnityEngine.Random.Range(1, daan_index);
                num_2 = daan_index - num_1;
            }
            else
            {
                // Targets above 10 always use a first addend of at least 10, e.g. 14 becomes
                // "10+4" to "13+1".
                num_1 = UnityEngine.Random.Range(10, daan_index);
                num_2 = daan_index - num_1;
            }
            daan_str = num_1.ToString() + "+" + num_2.ToString();

            daan_Text.text = daan_index.ToString();
            xuanxiang_index_list.Add(daan_str);

            List<int> shu_S = new List<int>();
            for (int i = 2; i < 21; i++)
            {
                shu_S.Add(i);
            }
            // Removing the target leaves 18 distinct sums. The first three after shuffling give
            // wrong options whose sums differ from the target and from each other, so only the
            // correct expression can match daan_str.
            shu_S.Remove(daan_index);

            List<int> shu_S2 = shu_S.OrderBy(r => UnityEngine.Random.value).ToList();
            List<int> shu_S3 = new List<int>();
            for (int i = 0; i < 3; i++)
            {
                shu_S3.Add(shu_S2[i]);
            }
            for (int i = 0; i < 3; i++)
            {
                int wrong_sum = shu_S3[i];
                int wrong_num_1;
                int wrong_num_2;
                if (wrong_sum <= 10)
                {
                    wrong_num_1 = UnityEngine.Random.Range(1, wrong_sum);
                    wrong_num_2 = wrong_sum - wrong_num_1;
                }
                else
                {
                    wrong_num_1 = UnityEngine.Random.Range(10, wrong_sum);
                    wrong_num_2 = wrong_sum - wrong_num_1;
                }
                xuanxiang_index_list.Add(wrong_num_1.ToString() + "+" + wrong_num_2.ToString());
            }

            List<string> xuanxiang_linshi = new List<string>();
            for (int i = 0; i < 4; i++)
            {
                xuanxiang_linshi.Add(xuanxiang_index_list[i]);
            }
            xuanxiang_index_list.Clear();
            // Shuffles the four expressions so the correct one lands on a random button.
            xuanxiang_index_list = xuanxiang_linshi.OrderBy(r => UnityEngine.Random.value).ToList();

            for (int i = 0; i < 4; i++)
            {
                xuanxiang_Group.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = xuanxiang_index_list[i].ToString();
            }
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);
        }

        public void InitView()
        {
            false_click = 0;//重置错误次数
        }

        IEnumerator DelayQiPao()
        {
            yield return new WaitForSeconds(0f);
            // Disabling then enabling makes Unity run the object's disable and enable again, so
            // any enable-driven effects on it replay each round.
            daan_Text.gameObject.SetActive(false);
            daan_Text.gameObject.SetActive(true);
            _audio.clip = _clip_ber;
            _audio.Play();
            yield return new WaitForSeconds(0.5f);
            zhezhaoPanel.SetActive(false);
            rowMajorNavi.enabled = true;
            // The cursor starts on the first hand position whenever a round becomes playable.
            rowMajorNavi.SetPos(shou_pos_list[0]);
            false_click = 0;
        }

        IEnumerator DoTrue(GameObject _obj)
        {
            zhezhaoPanel.SetActive(true);
            rowMajorNavi.enabled = false;
            yield return new WaitForSeconds(0f);
            _audio.clip = _clip_good;
            _audio.Play();
            texiao.SetActive(true);

            yield return new WaitForSeconds(0.5f);
            daan_Text.transform.parent.GetChild(1).gameObject.SetActive(true);
            yield return new WaitForSeconds(1f);
            _audio.Stop();
            texiao.SetActive(false);
            // Only the fifth correct answer (ti_index reaching 5) takes the finishing branch;
            // earlier ones rebuild the round in place.
            ti_index++;

            Debug.LogError(ti_index + "--后");

            if (ti_index < 5)
            {
                InitData();
                InitView();
                StartCoroutine(DelayQiPao());
            }
            else
            {
                Navigator.Register("progressbar").Do("DoShowStar", ti_index);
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

        IEnumerator DoFalse(GameObject _obj)
        {
            // Counted before the delay, so the check after the shake includes this click.
            false_click++;

            zhezhaoPanel.SetActive(true);
            yield return new WaitForSeconds(0.4f);
            _audio.clip = _clip_bad;
            _audio.Play();
            _obj.transform.GetComponent<Animator>().SetTrigger("doudong");
            yield return new WaitForSeconds(1f);
            // The fourth and later wrong clicks open the "error" dialog, and input is restored
            // only from its callback.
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
            // Navigation is switched off at once so no second choice is taken before DoTrue or
            // DoFalse runs.
            rowMajorNavi.enabled = false;
            if (_obj.transform.GetChild(0).GetComponent<Text>().text == daan_str)
            {
                StartCoroutine(DoTrue(_obj));
            }
            else
            {
                StartCoroutine(DoFalse(_obj));
            }
        }

        public void TweenMove(Transform trans, Vector3 v3, float _time)
        {
            // Moves in world space with a quadratic ease-in and plays once.
            var _tween = trans.DOMove(v3, _time);
            _tween.SetEase(Ease.InQuad);
            _tween.SetLoops(1);
            _tween.onComplete = () => { };
        }
    }
}
