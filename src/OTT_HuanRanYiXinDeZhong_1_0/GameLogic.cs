/*
 * Runs a five-round clock-reading quiz: each round sets the clock hands to a time, plays a spoken
 * question and offers three time strings to choose from. DoStart, registered under "Start", wires
 * the three fixed option buttons and the ask-again button once, shuffles the question indices and
 * calls Ask. Ask fills in the options, plays the question audio and ends in Wait. Answer passes
 * clicks to Feedback, which returns to Wait after a wrong pick or moves on to the next Ask after a
 * right one; five right answers lead to Finish. _state and SetOptionsState together decide which
 * buttons respond.
 */
using DG.Tweening;
using static Navigator;
using OTTUtils_1_0;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using FenlaBex;

namespace OTT_HuanRanYiXinDeZhong_1_0
{
    public class GameLogic : MonoBehaviour
    {
        /// <summary>
        /// Spoken questions; index i pairs with _text_quests[i], the correct time for that question
        /// written as hours:minutes.
        /// </summary>
        public AudioClip[] _audio_quests;
        public string[] _text_quests;

        public Animator _actor;
        public Transform _clock;
        public Transform _options;
        public AudioSource _audio_source;
        public AudioClip _ae_owl;
        public AudioClip _ae_right;
        public AudioClip _ae_wrong;

        public GameObject effect;

        MultiInputHelper _mih;
        RowMajorNavi _rmn;
        IMObject _progress_bar;
        Button _button_ask_again;

        enum State
        {
            Init,
            Ask,
            Wait,
            Answer,
            Feedback,
            Finish
        }
        State _state;

        int _progress = 0;
        /// <summary>
        /// Shuffled question indices; Ask moves the front one to the back, so questions cycle.
        /// </summary>
        List<int> _next_quest;
        int _quest;
        List<string> _cands;
        int _right_index;
        int _wrong_count;

        void Start()
        {
            WisGlobal2.WisSet("Reset", null);

            _mih = WisGlobal2.WisGet("MultiInputHelper") as MultiInputHelper;
            _rmn = WisGlobal2.WisGet("RowMajorNavi") as RowMajorNavi;
            _progress_bar = WisGlobal2.WisGet("ProgressBar") as IMObject;
            _button_ask_again = WisGlobal2.WisGet("ButtonAskAgain") as Button;

            WisGlobal2.WisSet("Start", (System.Action)DoStart);
        }

        void DoStart()
        {
            // The ask-again listener acts only in Wait: it blocks the options and itself, replays
            // the current question audio, then returns to Wait, which enables them again.
            _button_ask_again.onClick.AddListener(() =>
            {
                if (_state != State.Wait)
                    return;

                _state = State.Ask;
                _button_ask_again.interactable = false;
                SyncRMN();
                SetOptionsState(false);

                var be_ask = DOTween.Sequence();
                be_ask.Append(_audio_source.DOPlayAudio(_audio_quests[_quest], 1));
                be_ask.AppendCallback(() =>
                {
                    Wait();
                });
            });

            // The three option buttons are reused every round, so their listeners are added only
            // once here; ii gives each listener its own index.
            for (var i = 0; i < 3; i++)
            {
                var ii = i;
                _options.GetChild(i).GetComponent<Button>().onClick.AddListener(() =>
                {
                    Answer(ii);
                });
            }

            _next_quest = Enumerable.Range(0, _audio_quests.Length).OrderBy(x => Random.value).ToList();

            SyncViews();
            Ask();
        }

        void Ask()
        {
            _state = State.Ask;

            _quest = _next_quest[0];
            _next_quest.RemoveAt(0);
            _next_quest.Add(_quest);

            // Splits the correct time text into hour and minute; for example, "3:30" gives {3,
            // 30}.
            var time = _text_quests[_quest].Split(':').Select(x => int.Parse(x)).ToArray();

            // Wrong hours come from 1..12 and wrong minutes from 0, 10..50, each excluding the
            // correct value. Pairing them gives two distractors whose hours both differ from the
            // answer's, so neither can equal the correct string.
            var times0 = System.Linq.Enumerable.Range(1, 12).Where(x => x != time[0]).OrderBy(x => Random.value).Take(2).ToArray();
            var times1 = System.Linq.Enumerable.Range(0, 6).Select(x => x * 10).Where(x => x != time[1]).OrderBy(x => Random.value).Take(2).ToArray();

            _cands = new List<string>();
            _cands.Add(_text_quests[_quest]);
            for (var i = 0; i < 2; i++)
            {
                // The d02 format pads each number to two digits, so hour 4 and minute 0 become
                // "04:00".
                _cands.Add(string.Format("{0:d02}:{1:d02}", times0[i], times1[i]));
            }
            _cands = _cands.OrderBy(x => Random.value).ToList();
            // The correct text is added unchanged and then found again after the shuffle, so this
            // index is wherever it landed.
            _right_index = _cands.IndexOf(_text_quests[_quest]);
            _wrong_count = 0;

            _actor.SetInteger("state", 0);
            // The hour hand turns 30 degrees per hour plus the minute fraction, and the value is
            // negative for clockwise. For 3:30, child 0 gets -30 × 3.5 = -105 and child 1 gets -6
            // × 30 = -180.
            _clock.GetChild(0).localEulerAngles = new Vector3(0, 0, -30 * (time[0] + time[1] / 60.0f));
            _clock.GetChild(1).localEulerAngles = new Vector3(0, 0, -6 * (time[1]));

            var bs = DOTween.Sequence();
            bs.AppendInterval(0.5f);

            // The zero-length interval anchors the following Join calls at the 0.5 s mark, so the
            // three options grow together after the pause rather than during it.
            bs.AppendInterval(0);

            for (var i = 0; i < 3; i++)
            {
                _options.GetChild(i).GetComponentInChildren<Text>().text = _cands[i];
                _options.GetChild(i).transform.localScale = Vector3.zero;
                bs.Join(_options.GetChild(i).transform.DOScale(1, 0.5f).SetEase(Ease.OutBack));
            }

            // The button is disabled while the question plays; SyncViews in Wait enables it again.
            _button_ask_again.interactable = false;
            bs.Append(_audio_source.DOPlayAudio(_audio_quests[_quest], 1));
            bs.AppendCallback(() =>
            {
                Wait(true);
            });
        }

        void Wait(bool first_wait = false)
        {
            _state = State.Wait;
            SyncViews();
            SyncRMN();
            // Options accept clicks from here until Answer or the ask-again button disables them.
            SetOptionsState(true);

            if (first_wait)
            {
                _rmn.SetPos(_options.GetChild(0));
            }
        }

        void Answer(int index)
        {
            if (_state != State.Wait)
                return;

            _state = State.Answer;

            SetOptionsState(false);

            Feedback(_right_index == index, index);
        }

        void Feedback(bool is_right, int index)
        {
            _state = State.Feedback;

            var bf = DOTween.Sequence();
            // A right answer replays the question audio; a wrong one plays the wrong sound.
            _audio_source.PlayOneShot(is_right ? _audio_quests[_quest] : _ae_wrong);

            if (is_right)
            {
                SyncViews();
                SyncRMN();
                _actor.SetInteger("state", 1);
                // Timeline of a right answer: actor state 1 at once, then the effect and owl sound
                // after 1.5 s, then the effect is hidden and the star updated 3.5 s later. The
                // fifth right answer calls Finish instead of Ask.
                bf.AppendInterval(1.5f);
                bf.AppendCallback(() =>
                {
                    effect.SetActive(true);
                    _audio_source.PlayOneShot(_ae_owl);
                });
                bf.AppendInterval(3.5f);

                bf.AppendCallback(() =>
                {
                    effect.SetActive(false);
                    _progress++;
                    _progress_bar.Do("DoShowStar", _progress);
                    if (_progress >= 5)
                    {
                        Finish();
                        return;
                    }

                    Ask();
                });
            }
            else
            {
                bf.Append(_options.GetChild(index).DOShakeRotZ(0.5f, 5, 2));
                _wrong_count++;
                // On the fourth wrong pick the counter resets and the help call runs; only its
                // completion callback returns to Wait.
                if (_wrong_count >= 4)
                {
                    _wrong_count = 0;
                    bf.AppendCallback(() =>
                    {
                        WisGlobal2.WisDo("help", null, (object o) => {
                            Wait();
                        });
                    });
                }
                else
                {
                    bf.AppendCallback(() =>
                    {
                        Wait();
                    });
                }
            }
        }

        void Finish()
        {
            _state = State.Finish;

            var bf = DOTween.Sequence();
            bf.AppendInterval(1);
            bf.AppendCallback(() =>
            {
                WisGlobal2.WisDo("finish");
            });
        }

        void SyncViews()
        {
            // Also runs on a right answer; outside Wait, the listener's state check means clicks
            // on the button do nothing.
            _button_ask_again.interactable = true;
        }

        void SyncRMN()
        {
            // Targets are built only once, because the ask-again button and the three options stay
            // the same objects all game; the ask-again button goes first, ahead of the options.
            if (_rmn._targets.Count == 0)
            {
                _rmn._targets.Add(_button_ask_again.transform);
                foreach (Transform c in _options)
                {
                    _rmn._targets.Add(c);
                }

                _rmn.SuperAutoNavi(10);
            }
            // Navigation is on only while waiting for an answer.
            _rmn.enabled = _state == State.Wait;
        }

        void SetOptionsState(bool isCanClick)
        {
            // Disabling the Button components stops the options from reacting to clicks while the
            // question audio or feedback plays.
            var buttons = _options.GetComponentsInChildren<Button>();
            foreach (var b in buttons)
            {
                b.enabled = isCanClick;
            }
        }
    }
}
