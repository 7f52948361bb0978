/*
 * Runs a balance-scale comparison game. Tray 0 holds a number of one object, and the player picks
 * which of three options, each a count of a second object, weighs the same. Each object k weighs
 * 2^k units, so Ask derives a shared total and the one matching count from sprite-index pairs
 * built in DoStart. The state moves from Ask to Wait, Answer and Feedback, then back to Ask, to
 * Wait, or to Finish, with DOTween sequences ordering the animations and Answer acting only in
 * Wait. The host supplies the input helpers through WisGlobal2 and triggers DoStart, and "help"
 * and "finish" are sent back to it.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using FenlaBex;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UniRx;
using OTTUtils_1_0;

namespace OTT_CeLiangZhongLiang_1_0
{
    public class GameLogic : MonoBehaviour
    {
        public GameObject _prefab_image;
        public Transform _lever;
        public Transform[] _tray;
        public Sprite[] _sprite_objects;
        public GameObject _particle;
        public Transform _options;

        public AudioSource _audio_source;
        public AudioClip _ae_ber;
        public AudioClip _ae_right;
        public AudioClip _ae_wrong;
        public AudioClip _audio_wrong;
        public AudioClip _audio_finish;

        enum State
        {
            Init,
            Ask,
            Wait,
            Answer,
            Feedback,
            Finish
        }

        MultiInputHelper _mih;
        RowMajorNavi _rmn;
        Navigator.IMObject _progress_bar;
        State _state;
        /// <summary>
        /// Object index and count shown on tray 0.
        /// </summary>
        int[] _quest = new int[2];
        /// <summary>
        /// Correct answers so far; the game finishes at 5.
        /// </summary>
        int _progress;
        /// <summary>
        /// Queue of (tray 0 object, option object) pairs, cycled so it never runs out.
        /// </summary>
        List<int[]> _next_quest;
        /// <summary>
        /// The three options as (object index, count).
        /// </summary>
        List<int[]> _cands;
        /// <summary>
        /// Position in _cands of the option whose weight equals the tray 0 total.
        /// </summary>
        int _right_index;
        int _wrong_count;

        void Start()
        {
            WisGlobal2.WisSet("Reset", null);
            _mih = WisGlobal2.WisGet("MultiInputHelper") as MultiInputHelper;
            _rmn = WisGlobal2.WisGet("RowMajorNavi") as RowMajorNavi;
            _progress_bar = WisGlobal2.WisGet("ProgressBar") as Navigator.IMObject;

            WisGlobal2.WisSet("Start", (Action)DoStart);
        }

        void DoStart()
        {
            for (int i = 0; i < 3; i++)
            {
                // Copying the loop variable gives each listener its own index; capturing i
                // directly would hand every button the final value 3.
                var i0 = i;
                var button = _options.GetChild(i).GetComponent<Button>();
                button.onClick.AddListener(() => { Answer(i0); });
            }

            _next_quest = new List<int[]>();
            for (int i = 0; i < _sprite_objects.Length; i++)
            {
                for (int j = i + 1; j < _sprite_objects.Length; j++)
                {
                    // Only pairs whose indices differ by 1 to 3 are kept, in both orders, so the
                    // heavier object weighs at most 8 times the lighter one. With 5 sprites this
                    // gives 9 pairs and 18 entries.
                    if(j < i + 4)
                    {
                        _next_quest.Add(new int[2] { i, j });
                        _next_quest.Add(new int[2] { j, i });
                    }
                }
            }

            _next_quest = _next_quest.OrderBy(x => UnityEngine.Random.value).ToList();

            _progress_bar.Do("DoShowStar", _progress);

            SyncViews();
            Ask();
        }

        void Ask()
        {
            _state = State.Ask;
            
            var next = _next_quest[0];
            // Moves the used pair to the back, so pairs repeat only after the whole list has been
            // used.
            _next_quest.Add(_next_quest[0]);
            _next_quest.RemoveAt(0);

            var a = new HashSet<int>();
            var b = new HashSet<int>();

            for (int i = 1; i <= 8; i++)
            {
                // a holds totals made of 1 to 8 of the first object, and b the same for the
                // second; the intersection keeps totals both can reach. For example, pair (1,3)
                // gives a = 2..16 step 2 and b = 8..64 step 8, leaving {8,16}; picking 16 puts 8
                // of object 1 on tray 0. Because the indices differ by at most 3, 2^max is always
                // in both sets, so the set is never empty.
                a.Add((1 << next[0]) * i);
                b.Add((1 << next[1]) * i);
            }

            a.IntersectWith(b);
            var total = a.OrderBy(x => UnityEngine.Random.value).First();

            _quest[0] = next[0];
            _quest[1] = total / (1 << next[0]);
            _cands = Tools.RandomSubsetWithValidElements(Enumerable.Range(1, 8).Select(x => new int[2] { next[1], x }).ToList(), x => (1 << x[0]) * x[1] == total, 3, 1, -1);
            // For a fixed object and total only one count matches, so at most one index is
            // recorded.
            for (int i = 0; i < _cands.Count; i++)
                if ((1 << _cands[i][0]) * _cands[i][1] == total)
                    _right_index = i;

            _wrong_count = 0;

            var seq = DOTween.Sequence();

            SetContainer(_tray[0].GetChild(0).GetChild(0), _sprite_objects[_quest[0]], _quest[1]);
            // tray 1
            _tray[0].GetChild(0).GetChild(0).localScale = Vector3.zero;
            seq.Append(_tray[0].GetChild(0).GetChild(0).DOScale(1, 0.3f).SetEase(Ease.OutBack));
            // tray 2
            _tray[1].GetChild(0).GetChild(0).localScale = Vector3.zero;

            // The zero interval makes the following Joins start when tray 0 finishes popping in,
            // so all options scale up together after it.
            seq.AppendInterval(0);
            for (int i = 0; i < _cands.Count; i++)
            {
                SetContainer(_options.GetChild(i).GetChild(0), _sprite_objects[_cands[i][0]], _cands[i][1]);
                _options.GetChild(i).GetChild(0).localScale = Vector3.zero;

                seq.Join(_options.GetChild(i).GetChild(0).DOScale(1, 0.3f).SetEase(Ease.OutBack));
            }

            seq.AppendCallback(() => { Wait(first_wait: true); });
        }

        void Wait(bool first_wait = false)
        {
            _state = State.Wait;

            _lever.localEulerAngles = Vector3.zero;
            _tray[0].localEulerAngles = Vector3.zero;
            _tray[1].localEulerAngles = Vector3.zero;

            // Clears tray 1 so the previous choice is hidden before the next attempt.
            _tray[1].GetChild(0).GetChild(0).localScale = Vector3.zero;
            
            SyncViews();
            SyncRMN();

            SetOptionState(isCanClick: true);

            if (first_wait)
            {
                _rmn.SetPos(_options.GetChild(0));
            }
        }

        void Answer(int index)
        {
            // Clicks during animations or after finishing are ignored.
            if (_state != State.Wait) return;

            _state = State.Answer;

            SetOptionState(isCanClick: false);

            Feedback(_right_index == index, index);
        }

        void Feedback(bool is_right, int index)
        {
            _state = State.Feedback;

            SyncViews();
            SyncRMN();

            var seq = DOTween.Sequence();

            _audio_source.PlayOneShot(_ae_ber);
            SetContainer(_tray[1].GetChild(0).GetChild(0), _sprite_objects[_cands[index][0]], _cands[index][1]);
            seq.Append(_tray[1].GetChild(0).GetChild(0).DOScale(1, 0.3f).SetEase(Ease.OutBack));

            if (is_right)
            {
                seq.Append(DOTween.To(t =>
                    {
                        // sin(3πt) runs through one and a half oscillations of ±5 degrees and ends
                        // at 0, so the lever settles level; the trays counter-rotate to stay
                        // upright.
                        var angle = Mathf.Sin(t * 3 * Mathf.PI) * 5;
                        _lever.localEulerAngles = new Vector3(0, 0, angle);
                        _tray[0].localEulerAngles = new Vector3(0, 0, -angle);
                        _tray[1].localEulerAngles = new Vector3(0, 0, -angle);
                    }, 0, 1, 2.5f));
                seq.Append(Tools.DOPlayAudio(_audio_source, _ae_right, 0));

                seq.AppendCallback(() =>
                {
                    _particle.SetActive(false);
                    _particle.SetActive(true);
                });
                seq.AppendInterval(3);

                seq.AppendCallback(() =>
                {
                    _progress++;

                    _progress_bar.Do("DoShowStar", _progress);

                    if (_progress >= 5)
                    {
                        Finish();
                    }
                    else
                    {
                        Ask();
                    }
                });
            }

            else
            {
                // The tilt direction depends on whether the chosen count is below or above the
                // right count. The lever stays tilted at 15 degrees until Wait resets it.
                var sign = _cands[index][1] < _cands[_right_index][1] ? 1 : -1;

                seq.Append(DOTween.To(t =>
                {
                    var angle = 15 * sign * t;
                    _lever.localEulerAngles = new Vector3(0, 0, angle);
                    _tray[0].localEulerAngles = new Vector3(0, 0, -angle);
                    _tray[1].localEulerAngles = new Vector3(0, 0, -angle);
                }, 0, 1, 1.5f).SetEase(Ease.OutBounce));

                seq.Append(Tools.DOPlayAudio(_audio_source, _ae_wrong, 1));

                seq.AppendInterval(0.1f);

                // Counted when the sequence is built, not when it plays.
                _wrong_count++;

                // On the fourth wrong answer the counter restarts, and play resumes only after the
                // host's "help" callback.
                if (_wrong_count >= 4)
                {
                    _wrong_count = 0;

                    seq.AppendCallback(() =>
                    {
                        WisGlobal2.WisDo("help", null, (o) =>
                        {
                            Wait(first_wait: false);
                        });
                    });
                }
                else
                {
                    seq.AppendCallback(() => { Wait(first_wait: false); });
                }
            }
        }

        void Finish()
        {
            _state = State.Finish;

            var seq = DOTween.Sequence();
            seq.AppendInterval(1);
            seq.AppendCallback(() => { WisGlobal2.WisDo("finish", null, null); });
        }

        void SyncViews()
        {

        }

        void SyncRMN()
        {
            // Targets are filled from the option children only once; later calls just switch
            // navigation, which is active only in Wait.
            if (_rmn._targets.Count == 0)
            {
                foreach (Transform t in _options)
                {
                    _rmn._targets.Add(t);
                }

                _rmn.SuperAutoNavi(10f);
            }

            _rmn.enabled = _state == State.Wait;
        }

        void SetContainer(Transform c, Sprite s, int count)
        {
            Tools.RemoveAllChildren(c);
            for (int i = 0; i < count; i++)
            {
                Instantiate(_prefab_image, parent: c).GetComponent<Image>().sprite = s;
            }

            // Layout is deferred one frame through a coroutine, so Arrange works on the children
            // present at that point.
            StartCoroutine(Tools.DelayOneFrame(() => { c.GetComponent<CustomLayoutGroup>().Arrange(); }));
        }

        void SetOptionState(bool isCanClick)
        {
            foreach (Button button in _options.GetComponentsInChildren<Button>())
            {
                // Disabling the Button component stops it reacting to clicks while the GameObject
                // stays visible.
                button.enabled = isCanClick;
            }
        }
    }
}
