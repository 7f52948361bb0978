/*
 * Runs a five-round number-splitting quiz. Each round picks a total, splits it into two parts,
 * shows the total and one part, and asks the player to pick the missing part from three options.
 * Start sets up the progress bar and the first round, then waits for the "dialog_ok" action before
 * enabling the row-major cursor. BtnClick compares the clicked option's name with daan_index and
 * runs DoTrue or DoFalse, while the mask panel and the disabled navigator block input. DoTrue
 * either rebuilds the round through InitData then InitView, or after the fifth round hands control
 * to Navigator's "answer" and then Next.
 */
using DG.Tweening;
using OTTUtils_1_0;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace OTT_Fenxiangshiwu_1_0
{
    public class FXSW_Controller : MonoBehaviour
    {
        /// <summary>
        /// Zero-based round counter shown on the progress bar; reaching 5 ends the quiz.
        /// </summary>
        public int ti_index;
        /// <summary>
        /// Count of the missing part, and the only option value that counts as correct.
        /// </summary>
        public int daan_index;
        public int middle_index;
        public int left_index;
        public int right_index;
        /// <summary>
        /// 0 leaves the left part (tigan child 1) blank, 1 leaves the right part (tigan child 2)
        /// blank.
        /// </summary>
        public int random_index;

        public AudioSource _audio;
        public AudioClip _clip_good;
        public AudioClip _clip_bad;
        public AudioClip _clip_ber;
        public AudioClip _clip_nizhenbang;
        public AudioClip _clip_zaishishi;

        public Transform xuanxiang_Group;
        public Transform tigan_Group;
        public Transform texiao;
        public GameObject zhezhaoPanel;
        public RowMajorNavi rowMajorNavi;

        Transform shou_image_new;
        /// <summary>
        /// The three option counts in display order; InitView copies each into its option's name
        /// for BtnClick to parse.
        /// </summary>
        public List<int> xuanxiang_index_list = new List<int> { };
        public List<Transform> shou_pos_list = new List<Transform> { };

        /// <summary>
        /// Wrong clicks in the current round; reset by InitView.
        /// </summary>
        public int false_click;

        private void Start()
        {
            Navigator.Do("AttachCursorNavi", rowMajorNavi);


            Navigator.Register("progressbar").Do("DoClearAll");
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);
      
            // Input stays off until the dialog_ok action runs DelayQiPao.
            rowMajorNavi.enabled = false;

            rowMajorNavi.HideCursor();
            InitData();
            InitView();
            Navigator.Set("dialog_ok", new Action(() =>
            {
               rowMajorNavi.enabled = false;
                StartCoroutine(DelayQiPao());

            }));


        }

        /// <summary>
        /// //初始化数据
        /// </summary>
        public void InitData()
        {
            // Clears both food grids first, because the loops below only activate items and never
            // deactivate leftovers from the previous round.
            HideAllFood();


            // Range(int,int) excludes its upper bound, so the total is 2 to 5, left is 1 to
            // total-1, and right is at least 1. Example: total 5 and left 2 give right 3.
            middle_index = UnityEngine.Random.Range(2, 6);
            int left = UnityEngine.Random.Range(1, middle_index);
            int right = middle_index - left;
            for (int i = 0; i < 3; i++)
            {
                // Returns each option's food container to its origin, undoing the move DoTrue
                // tweened in the previous round.
                xuanxiang_Group.GetChild(i).GetChild(0).GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            }
            xuanxiang_index_list.Clear();
            random_index = UnityEngine.Random.Range(0, 2);
            if (random_index == 0)
            {
                daan_index = left;

                List<int> list = new List<int>();
                for (int i = 1; i < 6; i++)
                {
                    list.Add(i);
                }
                // Removing the answer before shuffling keeps the two distractors distinct from it
                // and from each other, all within 1 to 5. Example: answer 2 leaves {1,3,4,5}; the
                // first two after shuffling, say 4 and 1, join 2, and the three are shuffled again
                // so the answer's slot varies.
                list.Remove(daan_index);
                var shuffled = list.OrderBy(r => UnityEngine.Random.value).ToList();
                List<int> choices = new List<int>();
                for (int i = 0; i < 2; i++)
                {
                    choices.Add(shuffled[i]);
                }
                choices.Add(daan_index);
                xuanxiang_index_list = new List<int>(choices.OrderBy(r => UnityEngine.Random.value));

                // Shows the total in tigan child 0 and the known right part in child 2, while
                // child 1's second child marks the hidden left part. Example: total 5, left 2
                // shows 5 and 3 items, answer 2.
                for (int i = 0; i < middle_index; i++)
                {
                    tigan_Group.GetChild(0).GetChild(0).GetChild(i).gameObject.SetActive(true);
                }
                for (int i = 0; i < right; i++)
                {
                    tigan_Group.GetChild(2).GetChild(0).GetChild(i).gameObject.SetActive(true);
                }
                tigan_Group.GetChild(1).GetChild(1).gameObject.SetActive(true);
            }
            else
            {
                // Mirror of the branch above, with the right part hidden and the left part shown.
                daan_index = right;
                List<int> list = new List<int>();
                for (int i = 1; i < 6; i++)
                {
                    list.Add(i);
                }
                list.Remove(daan_index);

                var shuffled = list.OrderBy(r => UnityEngine.Random.value).ToList();


                List<int> choices = new List<int>();
                for (int i = 0; i < 2; i++)
                {
                    choices.Add(shuffled[i]);
                }
                choices.Add(daan_index);
                  xuanxiang_index_list = new List<int>(choices.OrderBy(r => UnityEngine.Random.value));

                for (int i = 0; i < middle_index; i++)
                {
                    tigan_Group.GetChild(0).GetChild(0).GetChild(i).gameObject.SetActive(true);
                }
                for (int i = 0; i < left; i++)
                {
                    tigan_Group.GetChild(1).GetChild(0).GetChild(i).gameObject.SetActive(true);
                }
                tigan_Group.GetChild(2).GetChild(1).gameObject.SetActive(true);
            }

        }
        /// <summary>
        /// 初始化界面
        /// </summary>
        public void InitView()
        {
            for (int i = 0; i < 3; i++)
            {
                // Activates as many food items as the option's value; relies on HideAllFood having
                // cleared the rest.
                for (int j = 0; j < xuanxiang_index_list[i]; j++)
                {
                    xuanxiang_Group.GetChild(i).GetChild(0).GetChild(0).GetChild(j).gameObject.SetActive(true);
                }
                xuanxiang_Group.GetChild(i).GetChild(0).name = xuanxiang_index_list[i].ToString();
            }
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);
            false_click = 0;

        }

        /// <summary>
        /// //隐藏全部食物
        /// </summary>
        public void HideAllFood()
        {
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    xuanxiang_Group.GetChild(i).GetChild(0).GetChild(0).GetChild(j).gameObject.SetActive(false);
                }

            }
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    tigan_Group.GetChild(i).GetChild(0).GetChild(j).gameObject.SetActive(false);
                }

            }

        }

        /// <summary>
        /// Short delay before handing input back and placing the cursor at the first entry of
        /// shou_pos_list, which must not be empty.
        /// </summary>
        IEnumerator DelayQiPao()
        {
            yield return new WaitForSeconds(0.3f);
            zhezhaoPanel.SetActive(false);
            rowMajorNavi.enabled = true;

            rowMajorNavi.SetPos(shou_pos_list[0]);
        }


        IEnumerator DoTrue(GameObject _obj)
        {
            rowMajorNavi.enabled = false;
            zhezhaoPanel.SetActive(true);
            yield return new WaitForSeconds(0f);
            _audio.clip = _clip_good;
            _audio.Play();
            // Hides both blank markers so the moved option's food fills the gap.
            tigan_Group.GetChild(1).GetChild(1).gameObject.SetActive(false);
            tigan_Group.GetChild(2).GetChild(1).gameObject.SetActive(false);

            if (random_index == 0)
            {
                texiao.GetChild(0).gameObject.SetActive(true);
                // Moves the clicked option's food container to the blank side's position over half
                // a second.
                TweenMove(_obj.transform.GetChild(0), tigan_Group.GetChild(1).GetChild(0).position, 0.5f);
            }
            else
            {
                texiao.GetChild(1).gameObject.SetActive(true);
                TweenMove(_obj.transform.GetChild(0), tigan_Group.GetChild(2).GetChild(0).position, 0.5f);
            }

            yield return new WaitForSeconds(2);
            for (int j = 0; j < 2; j++)
            {
                texiao.GetChild(j).gameObject.SetActive(false);
            }
            // The round counter advances only on a correct answer, so the check below counts
            // solved rounds.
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
                // After the last round the "answer" action runs, and its callback waits one second
                // in DelayNext before Navigator.Next.
                Navigator.Do("answer", new Action(() =>
                 {
                     StartCoroutine(DelayNext());
                 }));
            }




        }

        IEnumerator DelayNext()
        {
            yield return new WaitForSeconds(1f);
            Navigator.Next();
        }

        IEnumerator DoFalse(GameObject _obj)
        {
            // Navigation was already disabled by BtnClick; the mask blocks further clicks while
            // the shake plays.
            false_click++;
            zhezhaoPanel.SetActive(true);
            yield return new WaitForSeconds(0f);
            _audio.clip = _clip_bad;
            _audio.Play();
            _obj.transform.GetComponent<Animator>().SetTrigger("doudong");
            yield return new WaitForSeconds(1f);


            // From the fourth wrong click in a round onward, input returns only in the "error"
            // action's callback; earlier mistakes re-enable it right after the one-second shake.
            if (false_click > 3)
            {

                Navigator.Do("error", new Action(() =>
               {
                   zhezhaoPanel.SetActive(false);
                   rowMajorNavi.enabled = true;
                   Debug.Log("error au end" );
               }));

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
            // Option names hold their food count (set in InitView), so int.Parse turns the clicked
            // name into the chosen value.
            if (int.Parse(_obj.transform.name) == daan_index)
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
            // World-space move with an ease-in curve, played once; the completion callback does
            // nothing.
            trans.DOMove(v3, _time).SetEase(Ease.InQuad).SetLoops(1).onComplete = () =>
            {


            };

        }
    }

}
