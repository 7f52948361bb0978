/*
 * Runs five rounds of a counting choice. Init shows two random trees with different fruit counts
 * from 1 to 13 and sets the target number to one of them. AudioChuTi reveals that number and
 * enables navigation, and the left or right button passes the press to that tree's ClickTree.
 * After a right answer, ClickTree raises indexSubject and calls DoNextSubject. That hides the
 * trees and builds another round while indexSubject is at most 4, otherwise it opens the answer
 * dialog and resets the index. isPressTrue and false_click are shared with ClickTree to lock input
 * and count misses.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace YL_ZhaiGuoZi_1_0
{
    public class GameCtrl : MonoBehaviour
    {
        public enum Lock_H
        {
            Lock,
            No_Lock,
            
        }
        public Lock_H _lock_h = Lock_H.No_Lock;
        public Transform treeParent;
        public Text textNumber;
        public AudioManager audioManager;
        public Animator animator;
        public Transform target;

        /// <summary>
        /// Local positions for the two chosen trees: index 0 on the left, index 1 on the right.
        /// This matches the texiao children and the Left and Right buttons.
        /// </summary>
        Vector3 [] treePos = new Vector3[] { new Vector3(-468f, 31f),
            new Vector3(350f, 31f) };
        List<Transform> selectedTreeList;  //每个场景中随机挑选两个果树
        /// <summary>
        /// Input lock shared with ClickTree: set on any press, and cleared by Init or after a miss.
        /// </summary>
        internal bool isPressTrue;
        /// <summary>
        /// Rounds won, raised by ClickTree after each right answer.
        /// </summary>
        internal int indexSubject;
        public GameObject bubble;
        internal Vector3 oldPos;
        //导航栏
        public OTTUtils_1_0.RowMajorNavi rowMajorNavi;
        public Transform shou_image_new;
        public Transform texiao;//0是左边的果树的，1是右边的
        public List<Transform> shou_pos_list = new List<Transform>();
        internal System.Text.StringBuilder sb_AnswerOrRW = new System.Text.StringBuilder();
        public int false_click;
        internal string str_Data;
        void Start()
        {
            Navigator.Do("AttachCursorNavi", rowMajorNavi);
            Navigator.Register("progressbar").Do("DoClearAll");
            Navigator.Register("progressbar").Do("DoShowStar", indexSubject);
            // oldPos is where RecoveryTrees parks hidden trees. The list must exist before Init
            // clears and fills it.
            oldPos = new Vector3(-2600, 0, 0);
            selectedTreeList = new List<Transform>();
            animator.SetBool("tuiche", true);

			Init();
            rowMajorNavi.enabled = false;
            rowMajorNavi.HideCursor(0);
            Navigator.Register("dialog");
            // Navigation stays off until the dialog's OK callback, which starts reading out the
            // number.
            Navigator.Set("dialog_ok", new System.Action(() =>
            {
                rowMajorNavi.enabled = false;
                StartCoroutine(AudioChuTi());
            }));
        }

        public bool Init()
        {
            isPressTrue = false;
            selectedTreeList.Clear();
            //随机挑选两个树，
            while (true)
            {

                // Draws random children until two distinct trees are chosen; treeParent needs at
                // least two children or the loop never ends.
                int index = Random.Range(0, treeParent.childCount);
                if (!selectedTreeList.Contains(treeParent.GetChild(index)))
                {
                    selectedTreeList.Add(treeParent.GetChild(index));
                }

                if (selectedTreeList.Count >= 2)
                    break;
            }
            
            // num1 is 1 to 13, since Unity's integer Random.Range excludes the upper bound, and
            // num2 starts within 2 of it. The fixes below keep num2 in 1..13 and never equal to
            // num1. E.g. 5 with band 0 gives 7, 9 with band 0 gives 7, 2 with band -2 gives 1, and
            // 13 with band 2 gives 12.
            int num1 = Random.Range(1, 14);
            int band = Random.Range(-2, 3);
            int num2 = num1 + band;
            if (num2 == num1)
            {
                if (num1 >= 7)
                    num2 = num1 - 2;
                else
                    num2 = num1 + 2;
            }
            if (num2 < 1)
            {
                if (num1 != 1)
                    num2 = 1;
                else
                    num2 = 2;
            }
            else if (num2 > 13)
            {
                if (num1 != 13)
                    num2 = 13;
                else
                    num2 = 12;
            }
            // Counts are assigned before the trees are activated below, because ClickTree.OnEnable
            // reads them.
            selectedTreeList[0].GetComponent<ClickTree>().numFruit = num1;
            selectedTreeList[1].GetComponent<ClickTree>().numFruit = num2;
            str_Data = "(" + num1 + "," + num2;
            for (int i = 0; i < selectedTreeList.Count; i++)
            {
                selectedTreeList[i].localPosition = treePos[i];
                selectedTreeList[i].gameObject.SetActive(true);
            }
            //程序无问题，设置一个问题数
            textNumber.text = selectedTreeList[Random.Range(0, selectedTreeList.Count)].GetComponent<ClickTree>().numFruit.ToString();
            // The target is one of the two counts picked at random; since they differ, exactly one
            // tree matches. The text stays hidden until AudioChuTi shows it.
            textNumber.gameObject.SetActive(false);
            rowMajorNavi.enabled = false;
            // Resets the miss count and hides both fireworks for the new round.
            false_click = 0;
            for (int i = 0; i < 2; i++)
                texiao.GetChild(i).gameObject.SetActive(false);
            return false;

        }

        //完成一个果树后的播放气泡动画
        public void PlayBubble()
        {
            StartCoroutine(ShowBubble());
        }
        IEnumerator ShowBubble()
        {
            // Re-enables navigation for another try after a miss.
            yield return new WaitForSeconds(0.0f);
            rowMajorNavi.enabled = true;
        }
        //播放音频读题
        IEnumerator AudioChuTi()
        {
			// Plays the sound and shows the target number, then half a second later enables
			// navigation with the cursor on the first hand position.
			audioManager.PlayAudip(audioManager.clipBer);
			textNumber.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            rowMajorNavi.enabled = true;
            rowMajorNavi.SetPos(shou_pos_list[0]);
        }
        //下一关
        public void DoNextSubject()
        {
            // indexSubject 0..4 means rounds remain. After the fifth right answer it is 5, so the
            // win path runs and the index returns to 0. Init also clears isPressTrue, reopening
            // input.
            if (indexSubject <= 4)
            {
                Navigator.Register("progressbar").Do("DoShowStar", indexSubject);
                RecoveryTrees();
                Init();
                StartCoroutine(AudioChuTi());
            }
            else if (indexSubject > 4)
            {
                StartCoroutine(DelayWin());
                indexSubject = 0;
            }
        }
        IEnumerator DelayWin()
        {
            // Hides the number and the animator's object before the answer dialog, whose callback
            // moves on after a second.
            textNumber.gameObject.SetActive(false);
            animator.gameObject.SetActive(false);
            yield return new WaitForSeconds(0);
            Navigator.Do("answer", () =>
            {
                StartCoroutine(DelayNext());
            });
        }

        IEnumerator DelayNext()
        {
            yield return new WaitForSeconds(1);
            Navigator.Next();
        }

        public void TweenMove(Transform trans, Vector3 v3, float _time)
        {
            // Moves in world space with linear easing, once; the completion callback does nothing.
            var myTween = trans.DOMove(v3, _time);
            myTween.SetEase(Ease.Linear);
            myTween.SetLoops(1);
            myTween.onComplete = () =>
            { };

        }

        void RecoveryTrees()
        {
            // Parks each chosen tree at oldPos and deactivates it, which makes its ClickTree
            // destroy leftover fruit in OnDisable.
            foreach (Transform item in selectedTreeList)
            {
                item.localPosition = oldPos;
                item.gameObject.SetActive(false);
            }
        }

        int numberReStart_Data;
        //重新load本关
        void ReLoad()
        {
            // Counts the reload, then rebuilds the round as DoNextSubject does but without a
            // progress star.
            numberReStart_Data++;
            RecoveryTrees();
            Init();
            StartCoroutine(AudioChuTi());
        }
        //按钮回调函数
        void OnClickButtonNext()
        {
            // Same rebuild as ReLoad, without counting it.
            RecoveryTrees();
            Init();
            StartCoroutine(AudioChuTi());
        }

        // Update is called once per frame
        void Update()
        {

        }
        public void LeftBtnClick()
        {
            // The press goes to the left tree first, which takes the lock. The count is then
            // compared again, and texiao child 0 lights only on a right answer.
            if (isPressTrue)
            {
                return;
            }
            rowMajorNavi.enabled = false;
            selectedTreeList[0].GetComponent<ClickTree>().OnPointerDown();
            if (selectedTreeList[0].GetComponent<ClickTree>().numFruit.ToString() == textNumber.text)
            {
                texiao.GetChild(0).gameObject.SetActive(true);//播放左边烟花
            }//点错了就什么动画都没有
        }
        public void RightBtnClick()
        {
            // Mirrors LeftBtnClick for the right tree and texiao child 1.
            if (isPressTrue)
            {
                return;
            }
            rowMajorNavi.enabled = false;
            selectedTreeList[1].GetComponent<ClickTree>().OnPointerDown();
            if (selectedTreeList[1].GetComponent<ClickTree>().numFruit.ToString() == textNumber.text)
            {
                texiao.GetChild(1).gameObject.SetActive(true);//播放右边烟花
            }
        }
    }

}
