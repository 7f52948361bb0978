/*
 * Runs a five-round listening quiz in which each round shows one picture, plays its clip and
 * offers three equation labels on the buttons under content, only one of which is correct. Start
 * builds the rounds up front with PrepareData and sets the start dialog to call Ask. Each Ask pops
 * one round, wires the buttons and replay, then plays the clip. Each click goes to DoResult, which
 * either asks the next round, finishes after the last, or counts wrong clicks toward the error
 * dialog. SetNavi and Replay lock input while a sound plays.
 */
using LitJson;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using FenlaBex.Extension;
using DG.Tweening;
using OTTUtils_1_0;

namespace OTT_Chitanglidexiaoyazi_1_0
{
    public class GameLogic : MonoBehaviour
    {
        public AudioSource right;
        public AudioSource wrong;
        public Image target;
        public Transform content;
        public RowMajorNavi rmn;
        private MultiInputHelper mih;
        public GameObject cur;//当前选择反馈

        public class Data
        {
            public GameObject go;
            public AudioSource au;
            public string answer;
            public List<string> options;
        }
        /// <summary>
        /// Each round is added here when it is asked.
        /// </summary>
        private List<Data> record = new List<Data>();
        /// <summary>
        /// Click results for the current question only, because Ask clears it; DoResult counts the
        /// false entries.
        /// </summary>
        private List<bool> record_err = new List<bool>();

        /// <summary>
        /// Holds the five prepared rounds; popping order does not matter because the pool was
        /// already shuffled.
        /// </summary>
        private Stack<Data> random;
        public List<GameObject> gos;
        public List<AudioSource> aus;
        public List<string> ops;
        private Button audioAgainBtn;

        public class Dic
        {
            public string op;
            public GameObject go;
            public AudioSource au;
        }

        // Start is called before the first frame update
        void Start()
        {
            Navigator.Do("AttachCursorNavi", rmn, null);
            mih = Navigator.Get<MultiInputHelper>("MultiInputHelper");

            rmn.enabled=false;
            PrepareData();
            // The start dialog's confirmation asks the first question.
            Navigator.Set("dialog_ok", () => Ask().WrapErrors());
            Navigator.Register("replay");
            audioAgainBtn = Navigator.Get<Button>("replay");//重播按钮


            Navigator.Register("progressbar")
                .Do("DoClearAll");
            // The navigation targets start with the replay button and an empty slot, followed by
            // every child of content.
            rmn._targets = new List<Transform>()
            .Concat(new List<Transform> { Navigator.Get<Transform>("replay"), null })
            .Concat(content.FindChildren<Transform>(null))
            .ToList();
        }

        /// <summary>
        /// Pairs ops, gos and aus by index, so gos and aus need at least ops.Count entries, and ops
        /// needs at least five for the loop below.
        /// </summary>
        private void PrepareData()
        {
            var dic = new List<Dic>();
            for (var k = 0; k < ops.Count; k++)
            {
                dic.Add(new Dic
                {
                    op = ops[k],
                    go = gos[k],
                    au = aus[k]
                });
            }
            // Sorting on a fresh random key shuffles the pool, so taking from the front picks five
            // distinct items.
            dic = dic.OrderBy(e => UnityEngine.Random.value).ToList();
            random = new Stack<Data>();
            for (var i = 0; i < 5; i++)
            {
                var pick = dic[0];
                dic.RemoveAt(0);
                var ans = pick.op;
                var list = new HashSet<string>();
                while (list.Count < 3)
                {
                    // The sum runs from 0 to 10 and x from 0 to sum, so both operands are never
                    // negative; for example sum 7 and x 3 gives y 4, which yields "3+4=7" or
                    // "7-4=3".
                    var sum = UnityEngine.Random.Range(0, 11);
                    var x = UnityEngine.Random.Range(0, sum + 1);
                    var y = sum - x;
                    string exp;
                    if (UnityEngine.Random.Range(0, 2) == 0)//加法
                    {
                        exp = $"{x}+{y}={sum}";
                    }
                    else//减法
                    {
                        exp = $"{sum}-{y}={x}";
                    }
                    // An expression equal to the answer string is dropped, and the HashSet also
                    // drops repeats; drawing goes on until three distractors survive, so Take(2)
                    // below always gives every round three options.
                    if (ans != exp) list.Add(exp);
                }
                // The answer plus two distractors are shuffled together, so the correct option's
                // button position changes from round to round.
                random.Push(new Data
                {
                    go = pick.go,
                    au = pick.au,
                    answer = ans,
                    options = new List<string> { ans }
                    .Concat(list.Take(2))
                    .OrderBy(e => UnityEngine.Random.value)
                    .ToList()
                });
            }
        }

        async Task Ask()
        {
            Navigator.Register("progressbar")
                .Do("DoAddStar");
            record_err.Clear();
            var pick = random.Pop();
            record.Add(pick);
            //音频再次播放
            Navigator.Get<Button>("replay").onClick.RemoveAllListeners();
            Navigator.Get<Button>("replay").onClick.AddListener(() => Replay(pick.au).WrapErrors());

            content.ChildrenForEach<Button>((b, i) =>
            {
                // Option i labels child button i, so content should hold no more than the three
                // buttons that match the options.
                var op = pick.options[i];
                b.GetComponentInChildren<Text>().text = pick.options[i];
                gos.ForEach(e => e.SetActive(false));
                pick.go.SetActive(true);
                b.onClick.RemoveAllListeners();
                b.onClick.AddListener(() =>
                {
                    if (op == pick.answer)
                    {
                        //展示对号
                        b.transform.GetChild(1).gameObject.SetActive(false);
                        b.transform.GetChild(1).gameObject.SetActive(true);


                    }
                    else
                    {
                        //动画触发 抖一抖
                        b.GetComponent<Animator>().Play("wrong");

                    }
                    DoResult(op == pick.answer).WrapErrors();
                });
            });
            // Replay turns navigation off and on again by itself; enabling it here again and
            // reloading puts the cursor at position (1,0) once the clip has ended.
            SetNavi(false);
            await Replay(pick.au);
            SetNavi(true);
            rmn.Reload();
            rmn.SetPos(1, 0);
        }
        private async Task DoResult(bool isright)
        {
            record_err.Add(isright);
            if (isright)
            {
                SetNavi(false);
                Navigator.Get<Button>("replay").interactable = false;
                await right.WaitPlay();
                if (random.Count == 0)
                {
                    // When no rounds remain, the answer dialog's callback moves on with
                    // Navigator.Next.
                    Navigator.Do("answer", () => Navigator.Next());
                }
                else
                {
                    // Waits one second after the right-answer sound before the next question.
                    await Observable.Timer(TimeSpan.FromSeconds(1));
                    await Ask();
                }
            }
            else
            {
                // The error dialog appears on the fourth wrong click of a question. Because
                // record_err is not cleared here, every later wrong click on that question shows
                // it again.
                if (record_err.FindAll(e => !e).Count > 3)
                {
                    SetNavi(false);
                    await wrong.WaitPlay();
                    Navigator.Do("error", () => SetNavi(true));
                }
                else
                {
                    // Only the buttons are locked while the wrong sound plays, so a second click
                    // cannot come in mid-sound.
                    content.ChildrenForEach<Button>(e => e.interactable = false);
                    await wrong.WaitPlay();
                    content.ChildrenForEach<Button>(e => e.interactable = true);
                }
            }
        }
        void SetNavi(bool enable)
        {
            content.ChildrenForEach<Button>(e => e.interactable = enable);
            rmn.enabled = enable;
        }
        /// <summary>
        /// The replay button stays disabled while the clip plays and is enabled again only once it
        /// ends.
        /// </summary>
        async Task Replay(AudioSource au)
        {
            SetNavi(false);
            Navigator.Get<Button>("replay").interactable=false;
            await au.WaitPlay();
            Navigator.Get<Button>("replay").interactable = true;
            SetNavi(true);
        }
    }
}
