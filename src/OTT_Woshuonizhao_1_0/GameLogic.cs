/*
 * Runs a five-round quiz in which a spoken shape name plays and the player clicks the matching
 * shape button. Start wires navigation, builds one Data per shape and a shuffled stack, and has
 * the dialog_ok callback start the first Ask. Ask pops the next Data, labels the buttons from its
 * shuffled choices, routes their clicks to DoResult, and plays the prompt. DoResult plays
 * feedback, then either asks again after a one-second pause or, once the stack is empty, runs the
 * answer step and calls Navigator.Next. SetNavi locks all input while audio plays.
 */
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using DG.Tweening;
using UniRx;
using FenlaBex;
using FenlaBex.Extension;
using OTTUtils_1_0;

namespace OTT_Woshuonizhao_1_0
{
    public class GameLogic : MonoBehaviour
    {


        /// <summary>
        /// One round: the correct shape name, its spoken prompt and the shuffled labels shown on
        /// the buttons.
        /// </summary>
        public class Data
        {
            public string answer;
            public AudioSource au;
            public List<string> cores;

            public Data(string _answer, AudioSource _au, List<string> _cores)
            {
                answer = _answer;
                au = _au;
                // The same answerpick list is passed to every call, so each call changes what the
                // next one sees. For the first call, removing 正方体 and then index 0 leaves three
                // names, and appending the answer gives four. Later answers are no longer in the
                // list, so only RemoveAt shrinks it, and the count stays at four.
                _cores.Remove(answer);
                _cores.RemoveAt(0);
                _cores.Add(answer);

                // ToList builds a new list, so later changes to the shared list do not reach this
                // round's labels.
                cores = _cores.OrderBy(e => Random.value).ToList();
            }
        }

        public AudioSource right;
        public AudioSource wrong;

        public AudioSource zft;
        public AudioSource cft;
        public AudioSource qt;
        public AudioSource yzhut;
        public AudioSource yzhuit;

        List<Data> data;
        /// <summary>
        /// Rounds still to ask. Ask pops from it, and DoResult treats an empty stack as the end of
        /// the quiz.
        /// </summary>
        Stack<Data> random;
        List<string> answerpick = new List<string> { "正方体", "长方体", "球体", "圆柱体", "圆锥体" };

        public RowMajorNavi rmn;
        public MultiInputHelper mih;
        public Transform content;

        public Animator animator;
        /// <summary>
        /// Outcome of each click in the current round. Ask clears it, and DoResult counts the false
        /// entries in it.
        /// </summary>
        List<bool> record = new List<bool>();

        public AudioSource daduile;
        public AudioSource zaishishi;

        void Start()
        {
            Navigator.Do("AttachCursorNavi", rmn);
            mih = Navigator.Get<MultiInputHelper>("MultiInputHelper");
            rmn.enabled = false;
            PrepareData();

            Navigator.Set("dialog_ok", () =>
            {
                Ask().WrapErrors();
            });
            Navigator.Register("progressbar").Do("DoClearAll");
            Navigator.Register("replay");


            // The navigation order is the replay button, then a null entry, then every child of
            // content in order.
            rmn._targets =
                new List<Transform>().Concat(new List<Transform> { Navigator.Get<Transform>("replay"), null }).Concat(
                content.FindChildren<Transform>()
                ).ToList();
            rmn.Reload();

        }

        void PrepareData()
        {
            data = new List<Data>{
                new Data("正方体",zft,answerpick),
                new Data("长方体",cft,answerpick),
                new Data("球体",qt,answerpick),
                new Data("圆柱体",yzhut,answerpick),
                new Data("圆锥体",yzhuit,answerpick),
            };

            random = new Stack<Data>();
            var temp = data.OrderBy(e => Random.value).ToList();
            // All five shuffled rounds are pushed, so the last element of temp is popped first.
            for (int i = 0; i < 5; i++)
            {
                random.Push(temp[i]);
            }
        }



        async Task Ask()
        {
            record.Clear();
            var pick = random.Pop();
            // Clearing the old listeners keeps replay tied to this round's prompt only.
            Navigator.Get<Button>("replay").onClick.RemoveAllListeners();
            Navigator.Get<Button>("replay").onClick.AddListener(()=>
            {
                RePlay(pick).WrapErrors();
            });
            content.ChildrenForEach<Core>((b, i) =>
            {
                b.Shape = pick.cores[i];
                var bb = b.GetComponent<Button>();
                // Each new listener captures this round's pick, so clearing the old ones stops
                // earlier rounds from being scored.
                bb.onClick.RemoveAllListeners();
                bb.onClick.AddListener(() =>
                {
                    // DoResult runs up to its first await before Sfx or Wrong plays on the button.
                    DoResult(b.Shape == pick.answer).WrapErrors();
                    if (b.Shape == pick.answer)
                    {
                        b.Sfx();
                    }
                    else
                    {
                        b.Wrong();
                    }

                });

            });
            Navigator.Register("progressbar").Do("DoAddStar");
            await RePlay(pick);

            // The grid is reloaded and positioned only after the prompt has finished.
            rmn.Reload();
            rmn.SetPos(1, 0);

            await Observable.TimerFrame(1);
        }


        async Task DoResult(bool isright)
        {
            record.Add(isright);
            if (isright)
            {
                SetNavi(false);
                await right.WaitPlay().GetAwaiter();
                animator.Play("OTT_IP_xiaoqu_bance_dui");
                await daduile.WaitPlay().GetAwaiter();
                animator.Play("OTT_IP_xiaoqu_bance_idle");

                // An empty stack means this was the last round.
                if (random.Count == 0)
                {
                    Navigator.Do("answer", () =>
                       {
                           Navigator.Next();
                       });

                }
                else
                {
                    await Observable.Timer(System.TimeSpan.FromSeconds(1));
                    await Ask();
                }
            }
            else
            {
                // The fourth wrong pick in one question plays the help; after it the same question
                // takes input again.
                if (record.FindAll(e => !e).Count > 3)
                {
                    SetNavi(false);
                    await wrong.WaitPlay().GetAwaiter();
                  
                    await Observable.Timer(System.TimeSpan.FromSeconds(1));
                    Navigator.Do("error", () =>
                   {
                       SetNavi(true);
                   });
                }
                else
                {
                    // Below the help threshold, only the buttons are locked and rmn stays enabled.
                    // They unlock after the retry prompt.
                    Navigator.Get<Button>("replay").interactable = false;
                    content.ChildrenForEach<Button>(b => b.interactable = false);
                    await wrong.WaitPlay().GetAwaiter();
                    animator.Play("OTT_IP_xiaoqu_bance_cuo");
                    await zaishishi.WaitPlay().GetAwaiter();
                    animator.Play("OTT_IP_xiaoqu_bance_idle");
                    Navigator.Get<Button>("replay").interactable = true;
                    content.ChildrenForEach<Button>(b => b.interactable = true);
                }
            }

        }

        void SetNavi(bool enable)
        {
            content.ChildrenForEach<Button>(b => b.interactable = enable);
            rmn.enabled = enable;
            Navigator.Get<Button>("replay").interactable = enable;
        }

        /// <summary>
        /// Locks input while the round's prompt plays, then unlocks it and returns the character to
        /// idle.
        /// </summary>
        async Task RePlay(Data pick)
        {
            SetNavi(false);
            Navigator.Get<Button>("replay").interactable = false;
            await pick.au.WaitPlay().GetAwaiter();
            Navigator.Get<Button>("replay").interactable = true;
            SetNavi(true);
            animator.Play("OTT_IP_xiaoqu_bance_idle");
        }


        void Update()
        {


        }

        void ahu()
        {
            SetNavi(true);
        }


    }


}
