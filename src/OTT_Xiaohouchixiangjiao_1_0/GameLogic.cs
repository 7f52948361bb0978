/*
 * Runs a subtraction round in which a monkey eats bananas from a plate until the asked number
 * remain. The callback set as dialog_ok starts single mode, where PrepareData stacks five random
 * questions and Ask pops one, fills the plate and wires the trigger button. Each press runs
 * DoResult, which eats one banana through SetContent and, once the target is reached, plays praise
 * and the spoken answer. In double mode OnScanSucceed opens a wait and OnMessaged turns the
 * received number into a question. Five asked questions in record end the session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DG.Tweening;
using Newtonsoft.Json;
using PlayMode;
using RootScene;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using FenlaBex.Extension;
using Debug = UnityEngine.Debug;

namespace OTT_Xiaohouchixiangjiao_1_0
{
    public class GameLogic : MonoBehaviour, DoubleMode {

        /// <summary>
        /// One question: sum is the bananas on the plate, num0 how many are eaten, resultUp the
        /// formula and resultDown the full sentence; counts are strings parsed at each use.
        /// </summary>
        public class Data
        {
            public string sum;
            public string num0;
            public string resultUp;
            public string resultDown;

            public Data(string _s, string _n0, string _reU, string _reD)
            {
                sum = _s;
                num0 = _n0;
                resultUp = _reU;
                resultDown = _reD;
            }
        }

        /// <summary>
        /// Filled by PrepareData and popped by Ask when no question is passed in, so the last
        /// question pushed is asked first.
        /// </summary>
        private Stack<Data> random = new Stack<Data>();
        /// <summary>
        /// Gets one entry per Ask and is reset by OnModeChanged; DoResult ends the session when it
        /// holds five.
        /// </summary>
        private List<Data> record = new List<Data>();

        private List<bool> record_err = new List<bool>();
        
        public SoundQueueAsync sqa;
        
        //小孩回答对声
        public AudioSource right;

        //小孩回答错声
        public AudioSource wrong;
        
        //小孩夸赞的声音
        public AudioSource goodjob;

        //添加香蕉的声音
        public AudioSource add;
        //吃香蕉
        public AudioSource eat;
        //吃香蕉的音频
        public List<AudioSource> number_eat;
        
        //问小猴吃几根香蕉
        public List<AudioClip> number;
        //小猴吃几根香蕉剩几根的音频
        public List<AudioClip> number_result;
        
        
        public Animator anim;
        public Transform trigger;
        //香蕉盘子
        public Transform contentUp;
        public Transform contentDown;
        //吃香蕉的地方
        public Transform mouse;
        //香蕉数量
        public Text count;

        public OTTUtils_1_0.RowMajorNavi rmn;
        
        private ReactiveProperty<GameLogic.State> state = new ReactiveProperty<State>(State.INITIAL);
        
        private OTTUtils_1_0.MultiInputHelper mih;
        
        private enum State
        {
            SINGLE,DOUBLE,
            
            INITIAL,
        }
        

        //气泡
        public GameObject pop;
        //结果气泡
        public GameObject result;
        // Start is called before the first frame update
        void Start()
        {
            

			Navigator.Do("AttachCursorNavi", rmn);
			mih = Navigator.Get<OTTUtils_1_0.MultiInputHelper>("MultiInputHelper");

			Navigator.Register("progressbar")
				.Do("DoClearAll");

            // The state must leave INITIAL before OnModeChanged(0) runs, since that method returns
            // at once while the state is INITIAL.
            Navigator.Set("dialog_ok", delegate { state.Value = State.SINGLE; OnModeChanged(0); });

            Navigator.Register("playmode")
                .Do("Bind", this)
            .Do("SetIndex", "simple.html")
            .Do("PushEvent", JsonConvert.SerializeObject(Enumerable.Range(1,11).Select(e => e.ToString()).ToList()));

			rmn.enabled = false;

        }

        async Task Ask(Data d = null)
        {
            Navigator.Register("progressbar").Do("DoAddStar");

            anim.Play("ott_xiaohou_idle");
            
            record_err.Clear();
            var pick = d??random.Pop();
            Debug.Log($"{pick.sum},{pick.num0}");
            // Spoken answer of sum, eaten and remaining, said twice; sum 7 and num0 3 give
            // number[7], number[3], number[4] repeated, so number needs a clip for every count up
            // to the sum.
            number_result = new List<AudioClip>()
            {
                number[int.Parse(pick.sum)],
                number[int.Parse(pick.num0)],
                number[int.Parse(pick.sum) - int.Parse(pick.num0)],
                number[int.Parse(pick.sum)],
                number[int.Parse(pick.num0)],
                number[int.Parse(pick.sum) - int.Parse(pick.num0)],
            };
            record.Add(pick);
            await SetContent(int.Parse(pick.sum));
            pop.GetComponentInChildren<Text>().text = $"我想吃{pick.num0}根香蕉";
            result.transform.GetChild(0).GetComponent<Text>().text = pick.resultUp;
            result.transform.GetChild(1).GetComponent<Text>().text = pick.resultDown;
            result.SetActive(false);
            pop.SetActive(false);
            pop.SetActive(true);
            // Captured by the click handler and decremented per press, so it tracks bananas left;
            // with sum 7 the first press calls DoResult(6, target).
            var value = int.Parse(pick.sum); 
            trigger.gameObject.SetActive(true);
            trigger.GetComponent<Button>().onClick.RemoveAllListeners();
            trigger.GetComponent<Button>().onClick.AddListener(() =>
            {
                // Presses during a banana's eating tween are ignored, so the count cannot run
                // ahead of the animation.
                if (isanim) return;
                DoResult(--value,int.Parse(pick.sum) - int.Parse(pick.num0)).WrapErrors();
            });
            SetNavi(false);
            await number_eat[int.Parse(pick.num0) - 1].WaitPlay(null);

		    // Navigation is rebuilt for each question with the other mode's control, an empty slot
		    // and the banana trigger, and is enabled only after the question audio has finished.
		    rmn._targets = new List<Transform>
		    {
				state.Value == State.SINGLE ? Navigator.Get<Transform>("playmode_double") : Navigator.Get<Transform>("playmode_single"),
				null,
				trigger
			};
            rmn.Reload();
		    rmn.SetPos(1,0);

		    await Observable.TimerFrame(1);
		    SetNavi(true);
        }
        
        void SetNavi(bool enable)
        {
            rmn.enabled = enable;
        }

        private bool iswaiting;
        
        public void OnModeChanged(int v)
        {
	        // Mode changes are ignored until dialog_ok has left INITIAL; any v other than 0
	        // selects double mode, which asks nothing until a scan and a message arrive.
	        if(state.Value == State.INITIAL) return;
	        
			record = new List<Data>();
			Navigator.Register("progressbar").Do("DoClearAll");
			
            if (v == 0)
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

        public void OnMessaged(string v)
        {
	        // Only a message after OnWait is used, and the flag is cleared at once so a repeated
	        // message is dropped.
	        if(!iswaiting) return;
	        iswaiting = false;
	        
            var value = int.Parse(v);
            // Integer Random.Range excludes its upper bound, so the sum runs from value to 10;
            // value 3 might give sum 8 and the question 8-3=5.
            var sum= UnityEngine.Random.Range(value, 11);

            var num1 = sum - value;
            string questionB = $"{sum}-{value}={num1}";
            string resultB = $"盘子里共有{sum}根香蕉，小猴吃了{value}根，还剩下{num1}根，列成算式就是{questionB}。";
            Ask(new Data(sum.ToString(), value.ToString(),questionB, resultB)).WrapErrors();
        }

        void OnWait()
        {
	        iswaiting = true;
	        
			Navigator.Register("playmode")
		        .Do("WaitQuestion");
		    
			rmn._targets = new List<Transform>
			{
				state.Value == State.SINGLE ? Navigator.Get<Transform>("playmode_double") : Navigator.Get<Transform>("playmode_single")
			};

			rmn.Reload();
			rmn.SetPos(0, 0);
        }

        void PushEvent(System.Object obj)
        {
	        Navigator.Register("playmode")
		        .Do("PushEvent", JsonConvert.SerializeObject(obj));
        }

        public void OnScanSucceed()
        {
	        PushEvent(Enumerable.Range(1, 10).Select(e => e.ToString()).ToList());
	        OnWait();
        }

        /// <summary>
        /// Integer Random.Range excludes its maximum, so sum is 1 to 9 and num0 is 1 to sum,
        /// leaving 0 to sum-1 bananas; sum 5 with num0 5 gives 5-5=0.
        /// </summary>
        private void PrepareData()
        {
            for (int i = 0; i < 5; i++)
            {
                var sum = UnityEngine.Random.Range(1, 10);

                var num0 = UnityEngine.Random.Range(1,sum+1);

                var num1 = sum-num0;
                
                string questionB = $"{sum}-{num0}={num1}";
                string resultB = $"盘子里共有{sum}根香蕉，小猴吃了{num0}根，还剩下{num1}根，列成算式就是{questionB}。";
                random.Push(new Data(sum.ToString(), num0.ToString(),questionB, resultB));
            }
        }
        
        
        //初始化几个香蕉，还有画的图
       async Task SetContent(int v) {
            // A positive v resets the plate: the first v plate children are shown, every drawn
            // marker under contentDown is hidden and the counter shows v.
            if (v > 0) {
                var contentLong=contentUp.FindChildren<GameObject>().ToList();
                contentLong.ForEach(e=> {
                    e.SetActive(false);
                });
                contentLong.Take(v).ToList().ForEach(e=> {
                    e.SetActive(true);
                });
                contentDown.FindChildren<GameObject>().ToList().ForEach(e => {
                    e.SetActive(false);
                });
                count.text = v.ToString();
                return;
            }
            // A zero or negative v means keep -v bananas: the last active child, popped from a
            // Stack built over the list, is eaten and marker -v shown until -v remain, so 7
            // bananas with v -6 eat one and show marker 6.
            while(-v < contentUp.FindChildren<GameObject>(e=>e.activeSelf).Count) { 
                GameObject go=new Stack<GameObject>(contentUp.FindChildren<GameObject>(e=>e.activeSelf)).Pop();
                var downs = contentDown.FindChildren<GameObject>();
                //判断是否是在动
                if(!DOTween.IsTweening(go.transform)){
                    // isanim stays true for the tween so trigger presses wait; a banana already
                    // tweening is skipped and checked again next frame.
                    isanim = true;
                    downs[-v].SetActive(true);
                    var pos= go.transform.position;
                    anim.SetTrigger("chi");
                    add.Play();
                    await go.transform.DOMove(mouse.position, 0.5f);
                    eat.Play();  
                    go.SetActive(false);
                    go.transform.position=pos;
                    count.text = contentUp.FindChildren<GameObject>(e => e.activeSelf).Count.ToString();
                    isanim = false;
                }
                await Observable.TimerFrame(1);
                go = null;
            }
            await Observable.Timer(TimeSpan.FromSeconds(2));
        }
        bool isanim;
       async Task DoResult(int v,int t)
       {
           // Reaching the target hides the trigger and disables navigation before eating, so no
           // further press can lower the count.
           if (v == t)
           {
               trigger.gameObject.SetActive(false);
               SetNavi(false);
           }


           await SetContent(-v);
           if (v != t) return;
           await Observable.Timer(TimeSpan.FromSeconds(1));
           pop.SetActive(false);
           await right.WaitPlay(null);
           anim.Play("ott_xiaohou_dui");
           await goodjob.WaitPlay(null);  
           result.SetActive(true);
           //播放没有的和剩下的的语音
           await sqa.WaitPlay(number_result);
           await Observable.Timer(TimeSpan.FromSeconds(5));
           if (record.Count == 5)
           {
               Navigator.Do("answer", () => {
					Navigator.Next();
               });
               return;
           }

           // Single mode pops the next stacked question, while double mode waits for the other
           // player's number again.
           if (state.Value == State.SINGLE) {
               await Ask();
           } else if (state.Value == State.DOUBLE)
           {
               OnWait();
           }
       }
    }
}
