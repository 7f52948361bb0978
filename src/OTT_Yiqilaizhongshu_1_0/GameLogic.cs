/*
 * Runs a five-round listening game. Each round pops a shuffled clip, plays it, and the player
 * picks the matching one of five option buttons under content. Ask binds the buttons to the popped
 * clip. DoResult then either moves the tree onto the chosen button and awaits the next Ask, or
 * counts the miss. Rounds chain through awaited calls, and record.Count reaching 5 ends the game.
 */
using DG.Tweening;
using RootScene;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using FenlaBex.Extension;


namespace OTT_Yiqilaizhongshu_1_0
{
    public class GameLogic : MonoBehaviour
    {
        public AudioSource right;
        public AudioSource wrong;

        public Transform content;

        public Transform tree;

        public OTTUtils_1_0.RowMajorNavi rmn;
        public GameObject cur;

        public List<AudioSource> aus;
        /// <summary>
        /// Every clip asked so far; its count is the number of rounds started.
        /// </summary>
        List<Data> record = new List<Data>();
        /// <summary>
        /// Click results for the current round only; Ask clears it.
        /// </summary>
        List<bool> record_err = new List<bool>();
        OTTUtils_1_0.MultiInputHelper mih;
        public class Data
        {
            public AudioSource au;
            public int index;
        }
        Stack<Data> random;
        void Start()
        {
            Navigator.Do("AttachCursorNavi", rmn);
            mih = Navigator.Get<OTTUtils_1_0.MultiInputHelper>("MultiInputHelper");
            rmn.enabled = false;
            Navigator.Register("progressbar").Do("DoClearAll");
            Navigator.Register("replay");
            Navigator.Set("dialog_ok", ()=>{Ask().WrapErrors();});
            PrepareData();
            // Cursor targets in row-major order: replay, then content children 0–4, with null
            // entries kept as placeholders. The position passed to SetPos in Ask is read against
            // this list.
            rmn._targets = new List<Transform>{
                Navigator.Get<Transform>("replay"), null, content.GetChild(0),  content.GetChild(1),null,  content.GetChild(2),  content.GetChild(3), content.GetChild(4),
            };
        }
        void PrepareData()
        {
            List<Data> datas = new List<Data>();
            for (int i = 0; i < 5; i++)
            {
                // Pairs clip i with option button i, so aus needs at least five entries in button
                // order.
                datas.Add(new Data { au = aus[i], index = i });
            }
            datas = datas.OrderBy(e => UnityEngine.Random.value).ToList();
            random = new Stack<Data>();
            // Pushing the shuffled list makes Pop return the five clips in random order without
            // repeats.
            datas.ForEach(e => random.Push(e));
        }
        async Task Ask()
        {
            Navigator.Register("progressbar").Do("DoAddStar");
            var pick = random.Pop();
            tree.gameObject.SetActive(true);

            record_err.Clear();
            // Added before answering, so record.Count already includes the current round when
            // DoResult checks it.
            record.Add(pick);
            Navigator.Get<Button>("replay").onClick.RemoveAllListeners();
            // Listeners are replaced each round so replay and options refer only to this pick.
            Navigator.Get<Button>("replay").onClick.AddListener(() => { Replay(pick.au).WrapErrors(); });
            content.ChildrenForEach<Button>((b, i) =>
            {
                b.onClick.RemoveAllListeners();
                b.onClick.AddListener(() =>
                {
                    if (pick.index == i)
                    {
                        b.transform.GetChild(1).gameObject.SetActive(false);
                        // Turning child 1 off then on re-activates it even if it was already
                        // active.
                        b.transform.GetChild(1).gameObject.SetActive(true);
                    }
                    DoResult(pick.index == i, b.transform).WrapErrors();
                });
            });

            SetNavi(false);

            // Input stays off until the clip has played once.
            await Replay(pick.au);
            SetNavi(true);
            rmn.Reload();
            rmn.SetPos(1, 0);

        }
        async Task DoResult(bool isright, Transform tar)
        {
            record_err.Add(isright);
            if (isright)
            {
                SetNavi(false);
                Navigator.Get<Button>("replay").interactable = false;
                await AwaitExtensions.WaitPlay(right);
                var pos = tree.position;
                // The tree flies to the chosen button in one second, then is put back and hidden
                // for the next round.
                await tree.DOMove(tar.position, 1);
                tar.GetChild(0).gameObject.SetActive(true);
                tree.position = pos;
                tree.gameObject.SetActive(false);
                // Example: after the fifth correct answer, record holds five entries, so the
                // answer dialog leads to Navigator.Next instead of another Ask.
                if (record.Count == 5)
                {
                    Navigator.Do("answer", () => { Navigator.Next(); });

                }
                else
                {
                    await Ask();
                }

            }
            else
            {
                // The fourth wrong click in a round plays the wrong sound with input off and waits
                // for the error dialog's callback.
                if (record_err.FindAll(e => !e).Count > 3)
                {
                    SetNavi(false);
                    await AwaitExtensions.WaitPlay(wrong);
                    Navigator.Do("error", () => { SetNavi(true); });
                }
                else
                {
                    // Fewer misses only lock the option buttons during the sound; the cursor stays
                    // enabled.
                    content.ChildrenForEach<Button>(e => e.interactable = false);
                    await AwaitExtensions.WaitPlay(wrong);
                    content.ChildrenForEach<Button>(e => e.interactable = true);
                }
            }

        }

        void SetNavi(bool enable)
        {
            content.ChildrenForEach<Button>(e => e.interactable = enable);
            rmn.enabled = enable;
        }

        async Task Replay(AudioSource au)
        {

            {
                // Locks all input, replay included, while the clip plays.
                SetNavi(false);
                Navigator.Get<Button>("replay").interactable = false;
                await AwaitExtensions.WaitPlay(au);
                Navigator.Get<Button>("replay").interactable = true;
                SetNavi(true);
            }
        }

        void afz()
        {
            SetNavi(true);
        }
    }
}
