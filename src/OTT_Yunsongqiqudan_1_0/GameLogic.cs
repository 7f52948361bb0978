/*
 * Runs a fill-in-the-gap number game on a train. Five number sequences are made up front. Each
 * round shows five carriages with three of them hidden, and the hidden values sit on shuffled
 * answer buttons. Start prepares the data and binds the "dialog_ok" navigator action to Ask, which
 * lays out a round and puts the cursor marker on the first hidden carriage. Each click goes to
 * DoResult, which fills the carriage on a match; once every button is used, the train drives out
 * and the next round is asked. After the fifth train, the "answer" action runs and Navigator.Next
 * follows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DG.Tweening;
using LitJson;
using RootScene;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using FenlaBex.Extension;

namespace OTT_Yunsongqiqudan_1_0
{
    public class GameLogic : MonoBehaviour
    {
        public AudioSource right;

        public AudioSource wrong;

        public AudioSource huoche_au;

        public Transform huoche;

        public Transform content_huoche;

        public Transform content_btn;

        public Transform cur_huoche;

        /// <summary>
        /// Holds the trains made by PrepareData. Ask pops one per round, and the game ends at five
        /// completed trains.
        /// </summary>
        private Stack<Data> random;

        public OTTUtils_1_0.RowMajorNavi rmn;

        public List<Sprite> sprites;

        public Animator anim;

        public GameObject sfx;

        private List<Data> record = new List<Data>();

        /// <summary>
        /// Holds results since the last correct pick or new round. DoResult clears it after every
        /// correct answer, so its false entries count consecutive misses.
        /// </summary>
        private List<bool> record_err = new List<bool>();


        /// <summary>
        /// Counts the trains fully completed; reaching 5 ends the game.
        /// </summary>
        public int ti_index;

        void Start()
        {
            Navigator.Do("AttachCursorNavi", rmn);

            Navigator.Register("progressbar").Do("DoClearAll");


            // The first round starts only when the dialog_ok action fires, not in Start.
            Navigator.Set("dialog_ok", () => Ask().WrapErrors());
            PrepareData();
        }

        async Task Ask()
        {
            Navigator.Register("progressbar").Do("DoAddStar");

            record_err.Clear();

            var pick = random.Pop();
            record.Add(pick);

            // Picks three distinct slots from 0..4 to hide by shuffling the indices and taking the
            // first three.
            var down_index = Enumerable.Range(0, 5).OrderBy(e => UnityEngine.Random.value).ToList().Take(3).ToList();
            var down_cores = new Stack<Button>
                (content_btn.FindChildren<Button>().OrderBy((e) => UnityEngine.Random.value));
            Image index_core = null;
            Stack<Image> questions = null;
            // Child position i indexes the five-value lists, and each hidden slot pops one button,
            // so three buttons must be available.
            content_huoche.ChildrenForEach<Image>((e, i) =>
            {
                e.gameObject.SetActive(true);
                e.sprite = pick.up_sp[i];
                e.GetComponentInChildren<Text>().text = pick.up_v[i].ToString();
                if (down_index.FindIndex(ee => ee == i) != -1)
                {
                    e.gameObject.SetActive(false);
                    var core = down_cores.Pop();
                    core.gameObject.SetActive(true);
                    core.GetComponent<Image>().sprite = pick.up_sp[i];
                    core.GetComponentInChildren<Text>().text = pick.up_v[i].ToString();
                    core.onClick.RemoveAllListeners();
                    // Listeners are removed first because the buttons are reused across rounds. A
                    // click counts as right only when its carriage is the one the cursor currently
                    // marks. On a match, the cursor moves to the next hidden slot. questions is
                    // assigned below, before any click can arrive.
                    core.onClick.AddListener(() =>
                    {
                        DoResult(index_core == e, e, core).WrapErrors();
                        if (index_core == e && questions.Count > 0)
                        {
                            index_core = questions.Pop();
                            cur_huoche.position = index_core.transform.position;
                            ResetNavi();
                        }
                    });
                }
            });
            // Reversing before stacking makes Pop follow child order, so hidden slots 1, 3 and 4
            // are asked in the order 1, 3, 4.
            questions = new Stack<Image>(content_huoche.FindChildren<Image>((e) => !e.gameObject.activeSelf).ToArray()
                .Reverse());
            index_core = questions.Pop();
            cur_huoche.position = index_core.transform.position;
            ResetNavi();

            // The cursor and input come on one frame after the positions are set.
            await Observable.TimerFrame(1);
            cur_huoche.gameObject.SetActive(true);
            SetNavi(true);
        }

        async Task DoResult(bool isright, Image up, Button down)
        {
            // Input stays off during feedback, and each branch turns it back on.
            SetNavi(false);
            record_err.Add(isright);
            if (isright)
            {
                cur_huoche.gameObject.SetActive(false);
                up.gameObject.SetActive(true);
                down.gameObject.SetActive(false);
                right.Play();
                
                await up.transform.DOPunchScale(Vector3.one * 1.1f, 0.8f, 2, 0.5f);

                cur_huoche.gameObject.SetActive(true);

                await Observable.Timer(TimeSpan.FromSeconds(1));


                // All buttons inactive means all three gaps are filled.
                if (content_btn.FindChildren<GameObject>().All(e => e.gameObject.activeSelf == false))
                {
                    this.ti_index += 1;
                    // Toggling the object off and then on restarts the effect.
                    sfx.SetActive(false);
                    sfx.SetActive(true);
                    cur_huoche.gameObject.SetActive(false);
                    await Observable.Timer(TimeSpan.FromSeconds(2));

                    huoche_au.Play();
                    anim.Play("126_huoche1_kai");
                    await huoche.GetComponent<RectTransform>().DOAnchorPosX(-1958, 5.0f);
                    huoche.gameObject.SetActive(false);
                    // After driving out to the left, the train jumps off-screen to the right so
                    // the next one can drive in to x = 0.
                    huoche.GetComponent<RectTransform>().anchoredPosition = new Vector2(1958, -63.9f);
                    huoche.gameObject.SetActive(true);
                    // PrepareData pushes exactly five trains.
                    if (ti_index < 5)
                    {
                        // Ask enables navigation before the drive-in ends.
                        await Ask();

                        huoche_au.Play();
                        anim.Play("126_huoche1_kai");
                        await huoche.GetComponent<RectTransform>().DOAnchorPosX(0f, 5.0f);
                        huoche_au.Stop();
                        anim.Play("126_huoche1_idle");
                    }
                }
                else
                {
                    // Rebuilds the navigation targets from the buttons that are still active.
                    ResetNavi();
                    SetNavi(true);
                    record_err.Clear();
                }


                if (this.ti_index >= 5)
                {
                    await Observable.Timer(TimeSpan.FromSeconds(1));
                    Navigator.Do("answer", () => StartCoroutine(DelayNext()));
                }
            }
            else
            {
                down.GetComponent<Animator>().SetTrigger("wrong");

                await wrong.WaitPlay();

                // More than three misses since the last correct answer, meaning the fourth
                // consecutive wrong click, opens the "error" dialog. Navigation resumes from its
                // callback.
                if (record_err.FindAll(e => !e).Count > 3)
                {
                    await Observable.Timer(TimeSpan.FromSeconds(1));
                    Navigator.Do("error", () => { SetNavi(true); });
                }
                else
                {
                    SetNavi(true);
                }
            }
        }

        private IEnumerator DelayNext()
        {
            yield return new WaitForSeconds(1);
            Navigator.Next();
        }

        void SetNavi(bool enable)
        {
            rmn.enabled = enable;
        }

        void ResetNavi()
        {
            // Only active buttons become targets, and the cursor resets to the first one.
            rmn._targets = content_btn.FindChildren<Transform>((e) => e.gameObject.activeSelf);
            rmn.Reload();
            rmn.SetPos(0, 0);
        }

        private void PrepareData()
        {
            random = new Stack<Data>();
            for (int i = 0; i < 5; i++)
            {
                int symbel = UnityEngine.Random.Range(0, 2);
                // Sign 0 builds an ascending run and sign 1 a descending one. Enumerable.Range
                // takes a start and a count, so the list holds v+5 items and only the first five
                // are shown. For example, v=2 ascending shows 2..6, and v=3 descending shows 10,
                // 9, 8, 7, 6.
                int v = symbel == 0 ? UnityEngine.Random.Range(1, 36) : UnityEngine.Random.Range(1, 6);
                var up = symbel == 0
                    ? Enumerable.Range(v, v + 5).ToList()
                    : Enumerable.Reverse(Enumerable.Range(v, v + 5)).ToList();

                // Each train gets its own shuffled sprite order, read by the same index as up_v.
                List<Sprite> sp = sprites.OrderBy(e => UnityEngine.Random.value).ToList();
                random.Push(new Data { up_v = up, up_sp = sp });
            }
        }

        public class Data
        {
            public List<int> up_v;

            public List<Sprite> up_sp;
        }
    }
}
