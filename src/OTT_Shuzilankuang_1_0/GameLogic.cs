/*
 * Runs a five-question digit arithmetic quiz in Unity, where each question is a three-number
 * expression with one plus and one minus and is answered by picking one of three option buttons.
 * In single mode the questions come from a stack of five built up front. In the other mode the
 * class waits for a message carrying the target digit and builds a matching expression around it.
 * Ask fills the texts and buttons, a click feeds DoResult, and DoResult plays feedback and then
 * asks again, waits for the next message, or ends the round once five questions were shown.
 * Navigation is switched off during feedback and switched back on afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OTT_Shuzilankuang_1_0;
using OTTUtils_1_0;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using FenlaBex.Extension;
using Task = System.Threading.Tasks.Task;
using Newtonsoft.Json;


namespace OTT_Shuzilankuang_1_0
{
    public class GameLogic : MonoBehaviour
    {
        public AudioSource right;
        public AudioSource wrong;
        public AudioSource toulan;
        public AudioSource cheer;
        public RowMajorNavi rmn;
        MultiInputHelper mih;
        public Transform content;
        public Text num0, op0, num1, op1, num2, answer;
        /// <summary>
        /// Every question shown in the current round, in order; DoResult ends the round when it
        /// holds five, and OnModeChanged replaces it.
        /// </summary>
        List<Data> record = new List<Data>();
        public Animator anim;
        enum State
        {
            SINGLE,
            DOUBLE,
            INITIAL
        }


        public class Data
        {
            public string num0, op0;
            public string num1, op1, num2;
            public string answer;
            public List<String> options;
        }

        /// <summary>
        /// Outcome of each click on the current question; Ask clears it, so more than three false
        /// entries means the fourth or later wrong try on that question.
        /// </summary>
        List<bool> record_err = new List<bool>();
        /// <summary>
        /// While INITIAL, OnModeChanged does nothing; the dialog_ok callback sets SINGLE before
        /// calling it.
        /// </summary>
        ReactiveProperty<State> state = new ReactiveProperty<State>(State.INITIAL);


        private void Start()
        {
            Navigator.Do("AttachCursorNavi", rmn);
            mih = Navigator.Get<MultiInputHelper>("MultiInputHelper");

            SetNavi(false);
            Navigator.Register("progressbar").Do("DoClearAll");
            Navigator.Set("dialog_ok", () =>
            {
                state.Value = State.SINGLE;
                OnModeChanged(0);
            });
            PrepareData();
        }


        /// <summary>
        /// Questions for single mode, filled by PrepareData and popped by Ask when no question is
        /// passed in.
        /// </summary>
        Stack<Data> random;

        void PrepareData()
        {
            random = new Stack<Data>();

            for (int i = 0; i < 5; i++)
            {
                var num0 = UnityEngine.Random.Range(1, 10);
                // Since num1 stays below num0, ans = num0 + num2 - num1 is at least num2 + 1, so
                // it is never zero or negative. Example: num0 = 4, num2 = 3 and num1 = 2 give sum
                // 7 and ans 5.
                var num2 = UnityEngine.Random.Range(0, 9 - num0);
                var sum = num0 + num2;
                var num1 = UnityEngine.Random.Range(0, num0);
                var ans = sum - num1;

                // The options are the answer plus two other distinct digits from 0 to 9, drawn at
                // random and then shuffled, so the correct button position varies.
                var ops = new HashSet<string>(Enumerable.Range(0, 10).Select(e => e.ToString()));
                ops.ExceptWith(new List<string>() {ans.ToString()});

                var new_ops = (new List<string>() {ans.ToString()}).Concat(ops.OrderBy(e => UnityEngine.Random.value)
                        .ToList().Take(2))
                    .OrderBy(e => UnityEngine.Random.value)
                    .ToList();

                var plus_first = UnityEngine.Random.Range(0, 2);

                // Both operator orders give the same answer. With plus_first == 1 the question reads
                // "4 + 3 - 2", with plus_first == 0 it reads "4 - 2 + 3", and both equal 5.
                random.Push(new Data()
                {
                    num0 = num0.ToString(),
                    op0 = plus_first == 0 ? "-" : "+",
                    num1 = plus_first == 0 ? num1.ToString() : num2.ToString(),
                    op1 = plus_first != 0 ? "-" : "+",
                    num2 = plus_first != 0 ? num1.ToString() : num2.ToString(),
                    answer = ans.ToString(),
                    options = new_ops
                });
            }
        }


        /// <summary>
        /// Turns the option buttons and the cursor navigation on or off together, so neither clicks
        /// nor cursor moves land during feedback.
        /// </summary>
        void SetNavi(bool enable)
        {
            content.ChildrenForEach<Button>(e => { e.interactable = enable; });
            rmn.enabled = enable;
        }

        async Task Ask(Data d = null)
        {
            record_err.Clear();
            Navigator.Register("progressbar").Do("DoAddStar");
            // Without an argument this pops the single-mode stack, so each PrepareData supports at
            // most five such calls before Pop throws on the empty stack.
            var pick = d ?? random.Pop();
            record.Add(pick);
            num0.text = pick.num0;
            num1.text = pick.num1;
            num2.text = pick.num2;
            op0.text = pick.op0;
            op1.text = pick.op1;
            answer.text = "";
            content.gameObject.SetActive(true);
            // The i-th button child gets options[i], so content must not have more button children
            // than there are options.
            content.ChildrenForEach<Button>((e, i, a) =>
            {
                var value = pick.options[i];
                e.GetComponentInChildren<Text>().text = pick.options[i];
                e.onClick.RemoveAllListeners();
                e.onClick.AddListener(() =>
                {
                    content.gameObject.SetActive(false);
                    // Each listener captures its own value, hides the buttons and shows the choice
                    // in the answer slot before DoResult judges it.
                    this.answer.text = value;
                    DoResult(value == pick.answer).WrapErrors();
                });
            });
            rmn._targets = new List<Transform>().Concat(content.FindChildren<Transform>()).ToList();
            SetNavi(false);
            // Input stays off for half a second, and then for one more frame after the cursor is
            // reloaded onto the new buttons and placed.
            await Observable.Timer(TimeSpan.FromSeconds(.5f));
            rmn.Reload();
            rmn.SetPos(1, 0);

            await Observable.TimerFrame(1);
            SetNavi(true);
        }


        async Task DoResult(bool isright)
        {
            record_err.Add(isright);
            if (isright)
            {
                SetNavi(false);
                await right.WaitPlay();
                anim.SetTrigger("right");
                toulan.PlayDelayed(1.5f);

                await Observable.Timer(TimeSpan.FromSeconds(3));
                Debug.LogError(111);
                await cheer.WaitPlay();
                // Five shown questions end the round, and the answer dialog's callback moves on
                // through Navigator.Next.
                if (record.Count == 5)
                {
                    Navigator.Do("answer", () => { Navigator.Next(); });
                }
                else
                {
                    await Observable.Timer(TimeSpan.FromSeconds(1));
                    switch (state.Value)
                    {
                        case State.SINGLE:
                            await Ask();
                            break;
                        case State.DOUBLE:
                            OnWait();
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {
                SetNavi(false);
                await wrong.WaitPlay();
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    anim.SetTrigger("wrongL");
                }
                else
                {
                    anim.SetTrigger("wrongR");
                }

                toulan.PlayDelayed(1.5f);
                await Observable.Timer(TimeSpan.FromSeconds(3));

                // From the fourth wrong try on this question, the error dialog appears and
                // navigation comes back only through its callback.
                if (record_err.FindAll(e => !e).Count > 3)
                {
                    await Observable.Timer(TimeSpan.FromSeconds(1));
                    Navigator.Do("error", () => { SetNavi(true); });
                }
                else
                {
                    SetNavi(true);
                }

                // The same question stays: the buttons reappear with their listeners intact and
                // the answer slot is cleared for another try.
                content.gameObject.SetActive(true);
                this.answer.text = "";
            }
        }

        void PushEvent()
        {
            // Sends the digits 0 to 9 as a JSON array of strings.
            Navigator.Register("playmode").Do(
                "PushEvent", 
                JsonConvert.SerializeObject(Enumerable.Range(0, 10).Select(e => e.ToString()).ToList()));
        }

        
        private void OnScanSucceed()
        {
            PushEvent();
            OnWait();
        }

        void OnWait()
        {
            // Arms OnMessaged for exactly one incoming question and gives the cursor the single
            // playmode_single target.
            iswaiting = true;
            Navigator.Register("playmode").Do("WaitQuestion");
            rmn._targets = new List<Transform>() {Navigator.Get<Transform>("playmode_single")};
            rmn.Reload();
            rmn.SetPos(0, 0);
        }
        bool iswaiting = false;

        void OnMessaged(string msg)
        {
            if (!iswaiting)
            {
                return;
            }

            // Cleared at once so further messages are ignored until OnWait arms it again.
            iswaiting = false;

            PushEvent();

            // int.Parse throws on text that is not an integer.
            var question = int.Parse(msg);

            // The expression is built backwards from the digit: num0 + num1 = sum = num2 +
            // question, so num0 - num2 + num1 equals question. Example: question 5, num2 2 and
            // num0 4 give sum 7 and num1 3, shown as "4 - 2 + 3" or "4 + 3 - 2".
            var num2 = UnityEngine.Random.Range(0, 9 - question);
            var sum = num2 + question;
            var num0 = UnityEngine.Random.Range(num2, sum);
            var num1 = sum - num0;

            var ops = new HashSet<string>(Enumerable.Range(0, 10).Select(e => e.ToString()));
            ops.ExceptWith(new List<string>() {question.ToString()});

            var new_ops = (new List<string>() {question.ToString()}).Concat(ops.OrderBy(e => UnityEngine.Random.value)
                    .ToList().Take(2))
                .OrderBy(e => UnityEngine.Random.value)
                .ToList();

            var plus_first = UnityEngine.Random.Range(0, 2);
            
            // The returned task is not awaited here.
            Ask(new Data()
            {
                num0 = num0.ToString(),
                op0 = plus_first == 0 ? "-" : "+",
                num1 = plus_first == 0 ? num2.ToString() : num1.ToString(),
                op1 = plus_first != 0 ? "-" : "+",
                num2 = plus_first != 0 ? num2.ToString() : num1.ToString(),
                answer = question.ToString(),
                options = new_ops
            }).WrapErrors();
        }

        void OnModeChanged(int m)
        {
            if (state.Value == State.INITIAL)
            {
                return;
            }

            // A mode change starts a fresh round by clearing the shown questions and the progress
            // stars.
            record = new List<Data>();
            Navigator.Register("progressbar").Do("DoClearAll");
            // Mode 0 builds five new questions and asks the first at once; any other value only
            // switches to DOUBLE, where questions arrive through OnMessaged.
            if (m == 0)
            {
                state.Value = State.SINGLE;
                PrepareData();
                Ask().WrapErrors();
            }
            else
            {
                state.Value = State.DOUBLE;
            }
        }
    }
}
