/*
 * A sound-matching quiz runs five rounds, each playing a clip and offering three sprite buttons,
 * one of which matches the clip. Start wires up the navigator and sets the dialog's ok action to
 * Ask, so no round begins until that dialog is confirmed. Ask pops the next prepared round,
 * rewires the buttons and the replay button, and plays the clip. DoResult judges a click: a right
 * pick flies the button to the mouth and then either finishes or asks again. A wrong pick plays a
 * sound, and repeated misses raise an error dialog.
 */
using System;
using System.Threading.Tasks;
using OTTUtils_1_0;
using UnityEngine;
using UnityEngine.UI;
using FenlaBex.Extension;
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using RootScene;
using UniRx;

namespace OTT_Lajifenlei_1_0
{
    public class GameLogic : MonoBehaviour
    {
        public AudioSource right;
        public AudioSource wrong;
        public Transform content;
        public Transform mouth;
        public Animator anim;
        public RowMajorNavi rmn;
        private MultiInputHelper mih;
        private List<Data> record = new();
        private List<bool> record_err = new();
        public List<AudioSource> aus;
        public List<Sprite> sps;
        private Stack<Data> random;
        private void Start()
        {
            Navigator.Do("AttachCursorNavi", rmn);
            mih = Navigator.Get<MultiInputHelper>("MultiInputHelper");
            Navigator.Register("progressbar").Do("DoClearAll");
            Navigator.Register("replay");
            Navigator.Set("dialog_ok", () => Ask().WrapErrors());

            PrepareData();
            
            rmn._targets = new()
            {
                Navigator.Get<Transform>("replay"), null,
                content.GetChild(0),
                content.GetChild(1),
                content.GetChild(2)
            };
            rmn.Reload();
            SetNavi(false);
        }

        void PrepareData()
        {
            var temp = new List<Data>();
            // Pairs aus[i] with sps[i] by index, so sps needs at least as many entries as aus.
            for (int i = 0; i < aus.Count; i++)
            {
                temp.Add(new() { audioSource = aus[i], sprite = sps[i] });
            }

            // Shuffles by giving each pair a random sort key.
            temp = temp.OrderBy(e => UnityEngine.Random.value).ToList();

            random = new();
            // Takes the first five shuffled pairs, which needs at least five clips.
            for (int i = 0; i < 5; i++)
            {
                var cache = temp[0];
                temp.RemoveAt(0);
                // The choices are the correct sprite plus the first two of the other sprites, then
                // shuffled so the answer slot varies; this needs at least three distinct sprites.
                var left = new HashSet<Sprite>(sps);
                left.ExceptWith(new[] { cache.sprite });
                random.Push(new()
                {
                    audioSource = cache.audioSource, sprite = cache.sprite,
                    list = new[] { cache.sprite }.Concat(left.Take(2)).OrderBy(e => UnityEngine.Random.value)
                        .ToList()
                });
            }
        }

        private async Task Ask()
        {
            Navigator.Register("progressbar").Do("DoAddStar");
            var pick = random.Pop();
            // Clearing here makes the miss count apply to the current round only.
            record_err.Clear();
            record.Add(pick);
            content.ChildrenForEach<Button>((b, i) =>
            {
                b.gameObject.SetActive(true);
                b.GetComponent<Image>().sprite = pick.list[i];
                b.onClick.RemoveAllListeners();
                // A click is right only when its slot holds the round's sprite; with list [B, A,
                // C] and target A, only slot 1 is right.
                b.onClick.AddListener(() => DoResult(pick.sprite == pick.list[i], b.transform).WrapErrors());
            });
            Navigator.Get<Button>("replay").onClick.RemoveAllListeners();
            Navigator.Get<Button>("replay").onClick.AddListener(() => RePlay(pick).WrapErrors());
            SetNavi(false);
            rmn.Reload();
            rmn.SetPos(1, 0);
            await RePlay(pick);
            await Observable.TimerFrame(1);
            SetNavi(true);
        }

        private async Task DoResult(bool isright, Transform tar)
        {
            // Both hits and misses are stored, but only misses are counted below.
            record_err.Add(isright);
            if (isright)
            {
                SetNavi(false);
                Navigator.Get<Button>("replay").interactable = false;
                right.Play();
                var pos = tar.position;
                anim.SetTrigger("right");
                await tar.DOMove(mouth.position, 1f);
                tar.gameObject.SetActive(false);
                // Restores the start position so the hidden button is back in its slot when a
                // later round reactivates it.
                tar.position = pos;
                // record gains one entry per asked round, so a count of 5 means the last round was
                // just answered.
                if (record.Count == 5)
                {
                    Navigator.Do("answer",  ()=> Navigator.Next());
                    return;
                }
                await Ask();
            }
            else
            {
                tar.GetComponent<Animator>().SetTrigger("wrong");
                // On the fourth miss in a round, the error dialog appears, and its callback turns
                // input back on.
                if (record_err.FindAll(e => !e).Count > 3)
                {
                    SetNavi(false);
                    await wrong.WaitPlay();
                    Navigator.Do("error",()=> SetNavi(true));
                    return;
                }
                // Buttons stay locked while the wrong sound plays, so clicks during it are
                // ignored.
                content.ChildrenForEach<Button>(e => e.interactable = false);
                await wrong.WaitPlay();
                content.ChildrenForEach<Button>(e => e.interactable = true);
            }
        }

        void SetNavi(bool enable)
        {
            content.ChildrenForEach<Button>(e => e.interactable = enable);
            rmn.enabled = enable;
        }

        async Task RePlay(Data pick)
        {
            SetNavi(false);
            Navigator.Get<Button>("replay").interactable = false;
            await pick.audioSource.WaitPlay();
            Navigator.Get<Button>("replay").interactable = true;
            SetNavi(true);
        }

        public class Data
        {
            public Sprite sprite;
            public AudioSource audioSource;
            public List<Sprite> list;
        }
    }
}
