/*
 * Runs a five-question subtraction quiz where the child picks one of three on-screen number
 * buttons. Start builds all five questions up front with PrepareData, then makes the "dialog_ok"
 * callback start the first Ask. Each Ask pops one question, relabels and rewires the buttons, and
 * hands the click result to DoResult. DoResult either plays the success sequence and moves to the
 * next question, or plays a retry sequence. After five questions answered correctly it calls
 * "answer" and then Navigator.Next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Navigator;
using OTTUtils_1_0;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using FenlaBex;
using FenlaBex.Extension;

namespace OTT_Tiaoyitiao_1_0
{
    public class GameLogic : MonoBehaviour
    {
        public AudioSource right;
        public AudioSource wrong;
        public AudioSource tryagain;
        public AudioSource goodjob;
        public Transform   content;
        public Animator    anim;
        public Animator    rootanim;

        public class Data
        {
            public string answer;
            public string question;
            public List<string> options;
            
            public Data(string _a,string _q,List<string> _op)
            {
                answer = _a;
                question = _q;
                options = _op;
            }
        }

        /// <summary>
        /// Filled once with five questions; each Ask pops one, so at most five Asks can run.
        /// </summary>
        private Stack<Data> random;
        public RowMajorNavi rmn;
        private MultiInputHelper mih;
        public Text question;
        public Text answer;
        
        void Start()
        {
            Navigator.Do("AttachCursorNavi",rmn);
            mih = Navigator.Get<MultiInputHelper>("MultiInputHelper");
            rmn.enabled     = false;
            PrepareData();
            Navigator.Set("dialog_ok", () =>
            {
                Ask().WrapErrors();
            });
            Navigator.Register("progressbar").Do("DoClearAll");
            rmn._targets = content.FindChildren<Transform>();
            rmn.Reload();
        }

        void PrepareData()
        {
            random = new Stack<Data>();
            for (int i = 0; i < 5; i++)
            {
                // b is the answer and a - b the subtrahend, so the question always works out to b;
                // for example a = 14 draws b from 10..14, say 12, giving "14-2=" with answer "12".
                // If a is below 10, b falls in 0..a.
                var                a      = UnityEngine.Random.Range(0, 21);
                var                b      = a >= 10 ? UnityEngine.Random.Range(10, a + 1) : UnityEngine.Random.Range(0, a + 1);
                // Wrong options come from 0..19 with b removed, so the two picked are distinct
                // from each other and from b, giving three options shuffled together.
                var other = new HashSet<int>(Enumerable.Range(0, 20));
                other.ExceptWith(new List<int>() { b });
                //双加上正确位置，共3格
                random.Push(
                    new Data(
                        b.ToString(),
                        string.Format("{0}-{1}=", a, a - b),
                        new List<int> { b }.
                            Concat(other.OrderBy(x => UnityEngine.Random.value).Take(2).ToList()).
                            OrderBy(x => UnityEngine.Random.value).Select(e => e.ToString()).ToList()));
            }
        }

        /// <summary>
        /// One entry per click on the current question, true for right; cleared at each Ask, so
        /// wrong answers are counted per question.
        /// </summary>
        private List<bool> record_err = new List<bool>();
        /// <summary>
        /// Holds every question asked so far; its count decides when the quiz ends.
        /// </summary>
        private List<Data> record = new List<Data>();
        
        async Task Ask()
        {
            record_err.Clear();
            Navigator.Register("progressbar").Do("DoAddStar");
            var pick = random.Pop();
            record.Add(pick);
            question.text = pick.question;
            answer.text = "";
            answer.gameObject.SetActive(false);
            // i indexes pick.options, so content must hold no more Button children than the three
            // options.
            content.ChildrenForEach<Button>((e, i) =>
            {
                var value = pick.options[i];
                e.GetComponentInChildren<Text>().text = value;
                // The buttons are reused for every question, so old handlers are dropped or a
                // click would also run the previous question's check.
                e.onClick.RemoveAllListeners();
                e.onClick.AddListener(() =>
                {
                    answer.text = value;
                    if (pick.answer != value)
                    {
                        e.GetComponent<Animator>().SetTrigger("wrong");
                    }

                    DoResult(pick.answer == value).WrapErrors();
                });
            });
            await Observable.TimerFrame(1);
            SetNavi(true);
            rmn.SetPos(0, 0);
        }


        private void aid()
        {
            SetNavi(true);
        }

        void SetNavi(bool enable)
        {
            content.ChildrenForEach<Button>(b => b.interactable = enable);
            rmn.enabled = enable;
        }

        async Task DoResult(bool isright)
        {
            record_err.Add(isright);
            if (isright)
            {
                // Input is off for the whole success sequence so no second click lands while it
                // plays.
                SetNavi(false);
                answer.gameObject.SetActive(true);
                await right.WaitPlay();
                rootanim.Play("right");
                anim.Play("OTT_IP_xiaoqu_bance_zuoshang");
                await Observable.Timer(TimeSpan.FromSeconds(1.7));
                anim.Play("OTT_IP_xiaoqu_bance_dui");
                await goodjob.WaitPlay();
                anim.Play("OTT_IP_xiaoqu_bance_idle");
                rootanim.Play("wrong");
                // record grows by one per Ask, so a count of five means the last question has just
                // been answered right.
                if (record.Count == 5)
                {
                    Navigator.Do("answer", () => { Navigator.Next(); });
                }
                else
                {
                    await Observable.Timer(TimeSpan.FromSeconds(1.0));
                    await Ask();
                }
                
            }
            else
            {
                // Only more than three wrong answers trigger the error dialog: wrongs one to three
                // get the retry sequence, and the fourth and any later one on the same question
                // show "error", which turns navigation back on when it closes.
                if (record_err.FindAll(e => e == false).Count > 3)
                {
                    SetNavi(false);
                    Navigator.Do("error", () =>
                    {
                        SetNavi(true);
                    });
                }
                else
                {
                    // Only the buttons are locked during the retry sounds; the navigator stays
                    // enabled.
                    content.ChildrenForEach<Button>(b => b.interactable = false);
                    await wrong.WaitPlay();
                    anim.Play("OTT_IP_xiaoqu_bance_cuo");
                    await tryagain.WaitPlay();
                    anim.Play("OTT_IP_xiaoqu_bance_idle");
                    answer.text = "";
                    content.ChildrenForEach<Button>(b => b.interactable = true);
                }
                
            }
        }
    }
}
