/*
 * Runs a five-round multiplication quiz. Each round reveals one unused pit and fills its slots
 * with clones of a seed, chosen by the pit's number. It then writes the product and two nearby
 * wrong products onto three answer buttons whose positions are shuffled. A press is logged to
 * sb_AnswerRW and handed to ClickRight or ClickWrong. A right answer destroys the clones and calls
 * Init again through Recovery, until five pits have been used and control passes to Navigator.
 * selectPitList and cloneObjList carry state across rounds, and rowMajorNavi is disabled whenever
 * input must wait.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace YL_PlantTheSeed_1_0
{
    public class GameCtrl : MonoBehaviour
    {
        public AudioManager audioManager;
        public Transform[] pitArr;
        public Transform[] seedArr;
        public Transform[] operationArr;
        public Animator anim;

        /// <summary>
        /// Values of the current round: selectPitNum comes from the pit's PitAttribute,
        /// selectSeedNum from the seed's SeedAttribute, and sum is their product, the right answer.
        /// </summary>
        private int selectPitNum;
        private int selectSeedNum;
        private int sum;
        private List<GameObject> cloneObjList;
        //种子坑
        private List<Transform> selectPitList;

        /// <summary>
        /// Pairs of seed value and product, e.g. seed 5 with product 50. SetWrongOperation matches
        /// the current round against them to decide which distractors Init writes.
        /// </summary>
        private int[][] resultArr = new int[][] { new int[] { 2,20}, new int[] { 5, 50}, new int[] { 10, 100 } };

        /// <summary>
        /// Wrong answers in the current round. Init resets it and ClickWrong raises it, routing
        /// through the error dialog from the fourth miss on.
        /// </summary>
        public int false_click;

        //导航栏
        public OTTUtils_1_0.RowMajorNavi rowMajorNavi;
        public Transform shou_image_new;
        public Transform texiao;
        public List<Transform> shou_pos_list = new List<Transform>();
        System.Text.StringBuilder sb_AnswerRW = new System.Text.StringBuilder();
        /// <summary>
        /// Both lists must exist before Init runs, because Init reads selectPitList and fills
        /// cloneObjList. Navigation stays off until the dialog's OK callback turns it back on after
        /// a short delay.
        /// </summary>
        void Start()
        {
            Navigator.Do("AttachCursorNavi", rowMajorNavi);
            Navigator.Register("progressbar").Do("DoClearAll");
            rowMajorNavi.enabled = false;
            rowMajorNavi.HideCursor(0);
            cloneObjList = new List<GameObject>();
            selectPitList = new List<Transform>();
            Navigator.Register("progressbar").Do("DoShowStar", 0);
            Init();
            Navigator.Set("dialog_ok", new System.Action(() =>
            {
                rowMajorNavi.enabled = false;
                StartCoroutine(DelayShowHand());
            }));
        }

        
        public bool Init()
        {
            // Picks one not-yet-played pit at random by ordering on fresh GUIDs. If every pit is
            // already in selectPitList, the array is empty and indexing [0] throws, so the list
            // has to be cleared (as OnClickRestartButton does) before all pits are used.
            Transform lastPit = pitArr.Where(i => !selectPitList.Contains(i)).OrderBy(e => System.Guid.NewGuid()).Take(1).ToArray()[0];
            lastPit.gameObject.SetActive(true);
            selectPitList.Add(lastPit);
            selectPitNum = lastPit.GetComponent<PitAttribute>().pitNumber;
            Transform seedParent = null;
            // The pit number picks the seed group: 4 uses seedArr[2], 10 uses seedArr[0], and any
            // other number uses seedArr[1]. The group's first child is the seed that gets cloned.
            switch (selectPitNum)
            {
                case 4:
                    seedParent = seedArr[2];
                    break;
                case 10:
                    seedParent = seedArr[0];
                    break;
                default:
                    seedParent = seedArr[1];
                    break;
            }
            Transform lastSeed = seedParent.GetChild(0);
            selectSeedNum = lastSeed.GetComponent<SeedAttribute>().seedNumber;

            //克隆种子并排列
            for (int i = 0; i < lastPit.childCount; i++)
            {
                // Makes one clone per child slot of the pit, each placed at the slot's origin with
                // unit scale and no rotation. The clones are kept so SetPitAndSeed can later
                // reveal or destroy them.
                Transform clone = Instantiate(lastSeed);
                clone.SetParent(lastPit.GetChild(i));
                clone.localPosition = Vector3.zero;
                clone.localRotation = Quaternion.Euler(Vector3.zero);
                clone.localScale = Vector3.one;
                cloneObjList.Add(clone.gameObject);
            }
            sum = selectSeedNum * selectPitNum;
            // Button 0 always receives the right answer; the shuffle below changes where it
            // appears on screen.
            operationArr[0].GetChild(0).GetComponent<Text>().text = sum.ToString();
            // When the pair is in resultArr, the distractors are one and two pits fewer, e.g. seed
            // 5 with pit 10 gives 50, 45 and 40. Otherwise they are one pit fewer and one more,
            // e.g. seed 2 with pit 4 gives 8, 6 and 10.
            if (SetWrongOperation(selectSeedNum, sum))
            {
                operationArr[1].GetChild(0).GetComponent<Text>().text = ((selectPitNum - 1) * selectSeedNum).ToString();
                operationArr[2].GetChild(0).GetComponent<Text>().text = ((selectPitNum - 2) * selectSeedNum).ToString();
            }
            else
            {
                operationArr[1].GetChild(0).GetComponent<Text>().text = ((selectPitNum - 1) * selectSeedNum).ToString();
                operationArr[2].GetChild(0).GetComponent<Text>().text = ((selectPitNum + 1) * selectSeedNum).ToString();
            }
            //排序
            for (int i = 0; i < operationArr.Length - 1; i++)
            {//给前面两个排序
                // Swaps positions, not array entries. Each pass exchanges the slot at Length-1-i
                // with a random slot in 0..Length-1-i, a Fisher-Yates shuffle of where the buttons
                // sit.
                int randomIndex = UnityEngine.Random.Range(0, operationArr.Length - i);
                Vector3 v3 = operationArr[randomIndex].position;
                operationArr[randomIndex].position = operationArr[operationArr.Length - 1 - i].position;
                operationArr[operationArr.Length - 1 - i].position = v3;
            }
            false_click = 0;
            return false;
        }
        IEnumerator DelayShowHand()
        {
            // Input resumes 0.3 seconds after this starts, with the cursor placed on the first
            // hand position.
            yield return new WaitForSeconds(0.3f);
            rowMajorNavi.enabled = true;
            rowMajorNavi.SetPos(shou_pos_list[0]);
        }

        /// <summary>
        /// Returns true only when the seed value and the product both match within the same
        /// resultArr entry.
        /// </summary>
        bool SetWrongOperation(int selectSeedNum, int sum)
        {
            foreach (int[] item in resultArr)
            {
                if (item[0] == selectSeedNum && item[1] == sum)
                {
                    return true;
                }
            }
            return false;

        }

        //按键回调
        public void OnClickOperationButton(Transform _trans)
        {
            // Navigation and every button are disabled first, so one press is handled at a time.
            // ClickWrong, or Recovery after a right answer, turns them back on.
            rowMajorNavi.enabled = false;
            SetOperation(false);
            _trans.localScale = Vector3.one * 1.2f;
            string _str = _trans.GetChild(0).GetComponent<Text>().text;
            // Appends a record such as ((4,2,8),8,Y), for pit 4, seed 2, product 8 and chosen 8.
            // Nothing shown clears the builder, so records from every round accumulate.
            sb_AnswerRW.Append("((");
            sb_AnswerRW.Append(selectPitNum+","+selectSeedNum+","+sum);
            sb_AnswerRW.Append("),");
            sb_AnswerRW.Append(_str);
            // The choice is judged by string comparison, so the button label must equal
            // sum.ToString() exactly.
            if (_str == sum.ToString())
            {
                sb_AnswerRW.Append(",Y),");
                StartCoroutine(ClickRight());
            }
            else
            {
                sb_AnswerRW.Append(",N),");
                StartCoroutine(ClickWrong());
            }
        }
        IEnumerator ClickRight()
        {
            // Fireworks and the right sound come after 0.4 seconds. A second later each clone's
            // seed is shown and the animator gets its true trigger. The whole sequence takes 3.9
            // seconds before the next round is built.
            yield return new WaitForSeconds(0.4f);
            rowMajorNavi.enabled = false;
            audioManager.PlayAudio(audioManager.clipRight);
            texiao.gameObject.SetActive(true);//烟花
            yield return new WaitForSeconds(1.0f);
            SetPitAndSeed(false);//种子下落
            anim.SetTrigger("true");//蓝虫上升
            audioManager.PlayAudio(audioManager.clipYe);//爽声
            yield return new WaitForSeconds(1.0f);

            texiao.gameObject.SetActive(false);
            yield return new WaitForSeconds(1.5f);
            texiao.gameObject.SetActive(false);

            // Five used pits ends the quiz: the answer dialog opens, and its callback moves on
            // after a second without rebuilding a round.
            if (selectPitList.Count == 5)
            {//五关结束
                Navigator.Do("answer", () =>
                {
                    StartCoroutine(DelayNext());
                });
                yield break;
            }
            // Hides every pit played so far, before Init activates the next one.
            foreach (Transform item in selectPitList)
            {
                item.gameObject.SetActive(false);
            }
            Recovery();
            // Init inside Recovery has already added the new pit, so Count-1 equals the rounds
            // won. After the first win this passes 1.
            Navigator.Register("progressbar").Do("DoShowStar", selectPitList.Count - 1);
        }
        IEnumerator DelayNext()
        {
            yield return new WaitForSeconds(1f);
            Navigator.Next();
        }

        IEnumerator ClickWrong()
        {
            // Counts the miss before the sounds play. After 2.5 seconds input is restored, but
            // from the fourth miss on only once the error dialog's callback runs.
            false_click++;
            //点错了
            audioManager.PlayAudio(audioManager.clipWrong);
            yield return new WaitForSeconds(1.0f);
            audioManager.PlayAudio(audioManager.clipAgain);
            anim.SetTrigger("false");
            yield return new WaitForSeconds(1.5f);
            if (false_click>3)
            {
                //向看过者展示答案
                Navigator.Do("error", () =>
                {
                    SetOperation(true);
                    rowMajorNavi.enabled = true;
                    Debug.Log("error au end");
                });
            }
            else
            {
                SetOperation(true);
                rowMajorNavi.enabled = true;
            }
            

        }
        /// <summary>
        /// 回收种子
        /// </summary>
        /// <param name="isDestroy"></param>
        void SetPitAndSeed(bool isDestroy)
        {
            // With false it shows the first child of each clone; with true it destroys the clones
            // immediately. Either way the list is left as is, so Recovery clears it afterwards.
            foreach (GameObject item in cloneObjList)
            {
                if (!isDestroy)
                {
                    item.transform.GetChild(0).gameObject.SetActive(true);
                }
                else
                {
                    DestroyImmediate(item);
                }

            }
        }

        void SetOperation(bool isShow)
        {
            // Enables or disables every answer Button and resets each scale, undoing the 1.2
            // enlargement from a press.
            foreach (Transform item in operationArr)
            {
                item.GetComponent<Button>().enabled = isShow;
                item.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// 恢复关卡状态
        /// </summary>
        void Recovery()
        {
            // Order matters: old clones are destroyed and the list emptied before Init adds the
            // next round's clones, and DelayShowHand re-enables input last.
            SetPitAndSeed(true);
            SetOperation(true);
            cloneObjList.Clear();
            Init();
            StartCoroutine(DelayShowHand());
        }

        
        void OnClickRestartButton()
        {
            // Counts the restart, then hides and forgets all played pits so Init can draw from the
            // full set again.
            tracer_data_replayCount++;
            foreach (Transform item in selectPitList)
            {
                item.gameObject.SetActive(false);
            }
            selectPitList.Clear();
            Recovery();
        }
        int tracer_data_replayCount;
        void Update()
        {

        }
    }

}
