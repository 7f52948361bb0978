/*
 * Drives a five-question quiz round in which each question fills five stem slots and offers three
 * number options, one correct. Start links the cursor navigation, clears the progress bar,
 * shuffles question order and builds the first question, and input unlocks only when the
 * "dialog_ok" callback starts DelayQiPao. BtnClick sends a click to DoTrue or DoFalse. DoTrue
 * steps ti_index forward and either builds the next question or, after the fifth, runs Navigator's
 * "answer" step before moving to the next page. The panel and rowMajorNavi.enabled change together
 * to hold input during feedback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using OTTUtils_1_0;
using UnityEngine;
using UnityEngine.UI;

namespace OTT_Jiayijia_1_0
{
    public class JiaYiJia_Controller : MonoBehaviour
    {
        /// <summary>
        /// Current option numbers in display order; InitView rebuilds this list for every question.
        /// </summary>
        public List<int> xuanxiang_index_list = new List<int>();
        /// <summary>
        /// Stems as comma-separated strings, with the first five parts used; each row pairs with
        /// the same row of daan_index_list.
        /// </summary>
        public List<string> tigan_str_list = new List<string>();
        public List<int> daan_index_list = new List<int>();
        /// <summary>
        /// Current question position, 0 to 4, also sent to the progress bar as the star value.
        /// </summary>
        public int ti_index;
        public int daan_index;
        public AudioSource _audio;
        public AudioClip _clip_good;
        public AudioClip _clip_bad;
        public AudioClip _clip_ber;
        public AudioClip _clip_da;
        public AudioClip _clip_nizhenbang;
        public AudioClip _clip_zaishishi;
        public Text daan_Text;
        public Transform tigan_parent;
        public Transform xuanxiang_Group;
        public GameObject zhezhaoPanel;
        public RowMajorNavi rowMajorNavi;
        Transform shou_image_new;
        /// <summary>
        /// Random order of rows 0..4; entry ti_index picks the row for the current question.
        /// </summary>
        public List<int> random_index_list_Now = new List<int>();
        /// <summary>
        /// Only element 0 is used, as the cursor start after each question appears.
        /// </summary>
        public List<Transform> shou_pos_list = new List<Transform>();
        /// <summary>
        /// Wrong clicks on this question; DelayQiPao sets it back to zero.
        /// </summary>
        public int false_click = 0;
        // Use this for initialization
        void Start()
        {
            //通过注册机接口，绑定需要的课件组件，由课件组件实现导航功能，如：WASD方向键、鼠标移动、键盘
            Navigator.Do("AttachCursorNavi", rowMajorNavi);
            //销毁节点
            Navigator.Register("progressbar").Do("DoClearAll");
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);
            daan_Text.gameObject.SetActive(false);
            // Navigation stays off until the dialog_ok callback runs DelayQiPao.
            rowMajorNavi.enabled = false;
            rowMajorNavi.HideCursor();

            
            
            InitData();
            InitView();
            //点击语音播放按钮后的回调事件
            Navigator.Set("dialog_ok", delegate
            {
                rowMajorNavi.enabled = false;
                StartCoroutine(DelayQiPao());
            });
        }

        public void InitData()
        {
            random_index_list_Now.Clear();
            List<int> curently_index_list = new List<int>();
            for(int i = 0; i < 5; i++)
            {
                curently_index_list.Add(i);
            }
            // A random sort key per element yields a permutation such as [1,4,0,2,3];
            // tigan_str_list and daan_index_list therefore need five or more rows.
            random_index_list_Now = curently_index_list.OrderBy(r => UnityEngine.Random.value).ToList();
        }

        public void InitView()
        {
            daan_Text.gameObject.SetActive(false);
            daan_Text.text = "?";
            //设置提干内容
            for (int i=0;i<5;i++)
            {
                // Fewer than five comma-separated parts in the row would make this index throw.
                tigan_parent.GetChild(i).GetComponent<Text>().text = tigan_str_list[random_index_list_Now[ti_index]].Split(',')[i];
            }
            //设置答案
            daan_index = daan_index_list[random_index_list_Now[ti_index]];

            //设置迷惑选项
            xuanxiang_index_list.Clear();
            List<int> linshi_1=new List<int>();
            for (int d = 0; d < 21; d++)
            {
                linshi_1.Add(d);
            }
            // With the answer gone from the 0..20 pool, neither distractor can equal it, and the
            // two are distinct from each other.
            linshi_1.Remove(daan_index);
            List<int> linshi_a = linshi_1.OrderBy(r => UnityEngine.Random.value).ToList();
            List<int>linshi_2=new List<int>();
            for (int j = 0; j < 2; j++)
            {
                linshi_2.Add(linshi_a[j]);
            }
            linshi_2.Add(daan_index);
            // Example: answer 12 with a pool shuffled to start 5, 18 gives [5,18,12], and the
            // second shuffle places 12 in any of the three slots.
            xuanxiang_index_list = linshi_2.OrderBy(r => UnityEngine.Random.value).ToList();


            for (int i=0;i<3;i++)
            {
                // The label is the grandchild of each option; BtnClick reads it as the first child
                // of the clicked button, so the hierarchy must match.
                xuanxiang_Group.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = xuanxiang_index_list[i].ToString();
                // Clears the option's highlight Image that DoTrue enables on a correct pick.
                xuanxiang_Group.GetChild(i).GetComponent<Image>().enabled = false;
            }

            Navigator.Register("progressbar").Do("DoShowStar", ti_index);
            
            
        }

        IEnumerator DelayQiPao()
        {
          
            
            daan_Text.gameObject.SetActive(true);
            _audio.clip = _clip_ber;
            _audio.Play();
            yield return new WaitForSeconds(0.5f);
            zhezhaoPanel.SetActive(false);
            rowMajorNavi.enabled = true;
            // shou_pos_list must hold at least one element.
            rowMajorNavi.SetPos(shou_pos_list[0]);
            false_click = 0;
            
        }

        IEnumerator DoTrue(GameObject _obj)
        {
            rowMajorNavi.enabled = false;
           
            // Here the good sound starts one frame after navigation is switched off.
            yield return new WaitForSeconds(0);
            _audio.clip = _clip_good;
            _audio.Play();
           
            yield return new WaitForSeconds(1);
            
            daan_Text.text = daan_index.ToString();
            daan_Text.gameObject.SetActive(false);
            // Turning the text object off and on again makes Unity call OnEnable on its components
            // once more.
            daan_Text.gameObject.SetActive(true);
            _audio.clip = _clip_ber;
            _audio.Play();
           
            yield return new WaitForSeconds(1);
            zhezhaoPanel.SetActive(true);
            // The panel and the highlight on the chosen option appear in the same frame.
            _obj.transform.parent.GetComponent<Image>().enabled = true;
            
            yield return new WaitForSeconds(1);
            ti_index++;
            Debug.LogError(ti_index+"--后");
            // ti_index reaches 5 after the last question; calling InitView then would index past
            // random_index_list_Now, so the round finishes instead.
            if (ti_index < 5)
            {
                InitView();
                StartCoroutine(DelayQiPao());
               
            }
            else
            {
                // Navigator calls this back after its "answer" step; DelayNext waits one second
                // before Navigator.Next.
                Navigator.Do("answer", () =>
                {
                    StartCoroutine(DelayNext());
                });
            }
            
            
            
        }

        IEnumerator DelayNext()
        {
         
            yield return new WaitForSeconds(1);
            Navigator.Next();
        }

        IEnumerator DoFalse(GameObject _obj)
        {
          
            false_click += 1;
            zhezhaoPanel.SetActive(true);
            _audio.clip = _clip_bad;
            _audio.Play();
            _obj.transform.GetComponent<Animator>().SetTrigger("doudong");
            
            yield return new WaitForSeconds(1);
            // As the count restarts for each question, the fourth and later wrong clicks route
            // through the "error" step, whose callback restores input.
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

            // Locking input before starting either coroutine keeps it blocked for the whole
            // feedback sequence.
            rowMajorNavi.enabled = false;
            zhezhaoPanel.SetActive(true);
            // int.Parse throws on a label that is not an integer; InitView fills these labels from
            // xuanxiang_index_list.
            if (int.Parse(_obj.transform.GetChild(0).GetComponent<Text>().text) == daan_index)
            {
                StartCoroutine(DoTrue(_obj));
            }
            else
            {
                StartCoroutine(DoFalse(_obj));
            }
        }

        /// <summary>
        /// Tweens trans to world position v3 over _time seconds with an ease-in quad curve, playing
        /// once, with an empty completion handler.
        /// </summary>
        public void TweenMove(Transform trans, Vector3 v3, float _time)
        {
            var tween = trans.DOMove(v3, _time);
            tween.SetEase(Ease.InQuad);
            tween.SetLoops(1);
            tween.onComplete = () =>
            {
            };
        }
    }

}
