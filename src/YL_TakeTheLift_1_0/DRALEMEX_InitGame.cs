/*
 * Runs a parity quiz with two lift doors. Each round shows a random number from 1 to 10, and the
 * player must pick the left door for odd numbers and the right door for even ones. Start wires the
 * door buttons and registers a dialog_ok callback that starts ShowBubble, which turns input on. A
 * correct pick plays audio, opens the door, walks the player in and closes it, then starts the
 * next round with Init and ShowBubble. After the fifth solved number, control passes to Navigator
 * instead. A wrong pick only plays a sound and turns the buttons back on.
 */
using DG.Tweening;
using OTTUtils_1_0;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace YL_TakeTheLift_1_0
{
    public class DRALEMEX_InitGame : MonoBehaviour
    {
        public DRALEMEX_AudioManager audioManager;
        /// <summary>
        /// Records each attempt as "(number,Y)," or "(number,N),"; for example, choosing the left
        /// door on 4 appends "(4,N),".
        /// </summary>
        StringBuilder sb_AnswerOrRW = new StringBuilder();
        public Button[] button_DoorArr;//按键框
        public Button[] button_DoorClick;//按键
        public List<Transform> shou_pos_list = new List<Transform>();
        public Text showNumber;//显示的数字
        public GameObject bubble;
        public GameObject player;
        /// <summary>
        /// The last entry is the current round's number; the count gives the progress stars and the
        /// five-round end check.
        /// </summary>
        List<int> appearNumList;//之前出现过的数字
        /// <summary>
        /// The player's starting position, restored before each new round and on restart.
        /// </summary>
        Vector3 oldPos_Player;
        /// <summary>
        /// Local x of the clicked door's second child before opening; OpenCloseLiftDoor uses it to
        /// close the door again.
        /// </summary>
        private float oldPos_x;
        public RowMajorNavi rowMajorNavi;
        Transform shou_image_new;

        /// <summary>
        /// Reset to 0 in ShowBubble at the start of each round's input; the fourth wrong click
        /// triggers the error dialog.
        /// </summary>
        public int false_click;//没有点开电梯的次数

        int numberReplayCount;

        private void Start()
        {
            Navigator.Do("AttachCursorNavi", rowMajorNavi);
            Navigator.Register("progressbar").Do("DoClearAll");

            // Input stays off until the dialog_ok callback runs ShowBubble.
            rowMajorNavi.enabled = false;
            rowMajorNavi.HideCursor(0);


            Navigator.Register("progressbar").Do("DoShowStar", 0);
            appearNumList = new List<int>();

            foreach (var item in button_DoorClick)
            {
                item.onClick.AddListener(() => { OnClickLiftDoor(); });
            }
            oldPos_Player = player.transform.position;
            Init();
            Navigator.Set("dialog_ok", () => 
            {
                rowMajorNavi.enabled = false;
                StartCoroutine(ShowBubble());
            });
        }

        public bool Init()
        {
            // Stars are shown before the new number is added, so they equal the rounds already
            // solved: 0 at first, 1 after the first correct answer.
            Navigator.Register("progressbar").Do("DoShowStar", appearNumList.Count);
            player.transform.localScale = Vector3.one * 0.7f;
            player.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 20;
            // The integer Random.Range excludes its upper bound, so the values run from 1 to 10.
            int currenrNumber = UnityEngine.Random.Range(1, 11);

            // Redrawing by recursion until an unused number comes up keeps numbers unique within a
            // game; the recursive call sets the text itself, so this branch returns early.
            if (appearNumList.Contains(currenrNumber))//如果之前出现过
            {
                Init();
                return false;
            }
            else
            {
                appearNumList.Add(currenrNumber);
            }
            showNumber.text = currenrNumber.ToString();

            return false;
        }

        IEnumerator ShowBubble()
        {
            // The first call hides the bubble; the second shows it again with the clipBer prompt.
            ShowOrHideBubble(null, false);
            ShowOrHideBubble(audioManager.clipBer, true);
            // The door buttons stay disabled for one second, so the prompt plays before a choice
            // can be made.
            ShowOrHideLiftButton(false);
            yield return new WaitForSeconds(1);
            ShowOrHideLiftButton(true);
            rowMajorNavi.enabled = true;
            rowMajorNavi.SetPos(shou_pos_list[0]);
            false_click = 0;
        }


        private void OnClickLiftDoor()
        {
            rowMajorNavi.enabled = false;
            // The selected object's name must match an entry of button_DoorArr, otherwise indexing
            // the empty result throws.
            Transform trans_Click = EventSystem.current.currentSelectedGameObject.transform;
            Transform trans_DoorClick = button_DoorArr.Where(i => i.name == trans_Click.name).ToArray()[0].transform;//找到点击的物体
            oldPos_x = trans_DoorClick.GetChild(1).localPosition.x;
            ShowOrHideLiftButton(false);
            sb_AnswerOrRW.Append("(" + appearNumList[appearNumList.Count - 1]);

            if (trans_DoorClick.name == "LiftDoor_Left")//点击了左边的电梯门
            {
                // Parity decides correctness: 7 is right on the left door and wrong on the right,
                // while 4 is the reverse.
                if (appearNumList[appearNumList.Count - 1] % 2 == 0)
                {
                    sb_AnswerOrRW.Append(",N),");
                    StartCoroutine(ClickWrong());
                }
                else
                {
                    sb_AnswerOrRW.Append(",Y),");
                    StartCoroutine(ClickRight(trans_DoorClick));
                }
            }
            else if (trans_DoorClick.name == "LiftDoor_Right")//点击了右边的电梯门
            {
                if (appearNumList[appearNumList.Count - 1] % 2 == 0)
                {
                    sb_AnswerOrRW.Append(",Y),");
                    StartCoroutine(ClickRight(trans_DoorClick));
                }
                else
                {
                    sb_AnswerOrRW.Append(",N),");
                    StartCoroutine(ClickWrong());
                }
            }
        }

        #region 点击后的效果
        IEnumerator ClickRight(Transform clickObj)
        {
            yield return new WaitForSeconds(0.4f);
            rowMajorNavi.enabled = false;
            audioManager.PlayAudio(audioManager.clipRight);
            yield return new WaitForSeconds(1f);
            // The list is indexed by number minus one, so it needs a clip for every value from 1
            // to 10; for example, number 7 plays element 6.
            audioManager.PlayAudio(audioManager._clip_tigan_list[appearNumList[appearNumList.Count - 1] - 1]);
            yield return new WaitForSeconds(2f);
            audioManager.PlayAudio(audioManager._clip_diantisheng);
            // Slides the two door halves to local x -310 and +310.
            OpenCloseLiftDoor(clickObj, 310);
            yield return new WaitForSeconds(1);
            // Keeps the player's depth and sets y to -3.2 under the door's x.
            Vector3 pos_inBox = new Vector3(clickObj.position.x, -3.2f, player.transform.position.z);



            player.transform.DOMove(pos_inBox, 2f);
            player.GetComponent<Animator>().SetInteger("walk", 51);
            // Shrinks the player from the 0.7 set in Init to 0.4 while it walks in.
            player.transform.DOScale(0.4f, 2f);
            yield return new WaitForSeconds(2f);
            player.GetComponent<Animator>().SetInteger("walk", 0);
            // Lowered from the 20 set in Init while the door closes; Init restores it next round.
            player.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 5;
            audioManager.PlayAudio(audioManager._clip_diantisheng);
            OpenCloseLiftDoor(clickObj, oldPos_x);
            yield return new WaitForSeconds(1.5f);
            // Wrong picks never add numbers, so the count reaches 5 only after the fifth correct
            // answer.
            if (appearNumList.Count == 5)
            {
                showNumber.gameObject.SetActive(false);
                showNumber.transform.parent.parent.gameObject.SetActive(false);
                Navigator.Do("answer", () =>
                {
                    StartCoroutine(DelayNext());
                });
            }
            else
            {
                // Position and rotation are reset before Init picks the next number.
                player.transform.position = oldPos_Player;
                player.transform.rotation = Quaternion.Euler(Vector3.zero);
                Init();
                StartCoroutine(ShowBubble());

            }

        }

        IEnumerator DelayNext()
        {
            // Waits one second after the answer callback fires before advancing Navigator.
            yield return new WaitForSeconds(1);
            Navigator.Next();
        }

        IEnumerator ClickWrong()
        {
            // The count is checked after the sound, so the first three wrong picks just turn input
            // back on, and the fourth opens the error dialog.
            false_click++;
            audioManager.PlayAudio(audioManager.clipWrong);
            yield return new WaitForSeconds(1);
            if (false_click > 3)//直接引出
            {
                Navigator.Do("error", () => 
                {
                    ShowOrHideLiftButton(false);
                    ShowOrHideLiftButton(true);
                    rowMajorNavi.enabled = true;
                    Debug.Log("error au end");
                });
            }
            else
            {
                ShowOrHideLiftButton(false);
                yield return new WaitForSeconds(0);
                ShowOrHideLiftButton(true);
                rowMajorNavi.enabled = true;
            }
        }

        private void OpenCloseLiftDoor(Transform clickObj, float _x)
        {
            // Child 0 moves to -_x and child 1 to +_x, each over one second with InOutCirc easing,
            // which opens or closes the door symmetrically.
            clickObj.GetChild(0).DOLocalMove(new Vector3(-_x, clickObj.GetChild(0).localPosition.y, clickObj.GetChild(0).localPosition.z), 1).SetEase(Ease.InOutCirc);
            clickObj.GetChild(1).DOLocalMove(new Vector3(_x, clickObj.GetChild(1).localPosition.y, clickObj.GetChild(1).localPosition.z), 1).SetEase(Ease.InOutCirc);
        }
        #endregion
        private void ShowOrHideLiftButton(bool isShow)//点击的时候是不可以点击的
        {
            foreach (var item in button_DoorClick)
            {
                // Disabling the Button component blocks clicks while the doors stay visible.
                item.enabled = isShow;
            }
        }

        private void ShowOrHideBubble(AudioClip clip, bool isShow)
        {
            audioManager.PlayAudio(clip);
            bubble.SetActive(isShow);
        }
        private void OnClickRestartButton()
        {
            // Clears the used-number history so a fresh run of five rounds can start, and counts
            // how many restarts happened.
            numberReplayCount++;
            appearNumList.Clear();
            player.transform.position = oldPos_Player;
            player.transform.rotation = Quaternion.Euler(Vector3.zero);
            Init();
        }

        /// <summary>
        /// 插值移动
        /// </summary>
        public void TweenMove(Transform trans, Vector3 v3, float _time)
        {
            // A linear, single-loop move over _time seconds whose completion callback does
            // nothing.
            Tweener tweener = trans.DOMove(v3, _time);
            tweener.SetEase(Ease.Linear);
            tweener.SetLoops(1);
            tweener.onComplete = () =>
            {
            };
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
