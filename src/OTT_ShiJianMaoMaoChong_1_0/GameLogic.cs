/*
 * Runs a five-round clock-reading game: each round shows a clock and asks first for the hour, then
 * for the minute, each picked from four two-digit options. In double-player mode the hour is
 * answered on a phone through the embedded web server, which gets the hour options as JSON
 * buttons, and the minute on screen; in single mode both are answered on screen. Ask, Wait, Answer
 * and Feedback cycle through _state, and _answers.Count tells which half of the time is being
 * asked. Choosing a mode through PlayerModeSwitch resets progress and starts a new round.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using JsonMapper_1_0;
using static Navigator;
using OTTUtils_1_0;
using static OTTUtils_1_0.WisGlobal2_OTT;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using FenlaBex;

namespace OTT_ShiJianMaoMaoChong_1_0 {
    public class GameLogic : MonoBehaviour {
        public Transform _clock;
        public Transform _blanks;
        public Transform _options;
        public RectTransform _focus_frame;
        public GameObject _tips;
        public Transform _train;
        public EmbeddedWebServer _ews;

        public AudioSource _audio_source;

        public AudioClip _ae_huoche;
        public AudioClip _ae_right;
        public AudioClip _ae_wrong;

        private MultiInputHelper _mih;
        private RowMajorNavi _rmn;

        private IMObject _progress_bar;
        private PlayerModeSwitch _player_mode_switch;

        private State _state = State.Init;

        private int _progress = 0;

        private PlayerMode _player_mode;

        /// <summary>
        /// Shuffled queues of hours 1 to 12 and minutes 0 to 55 in steps of five; Ask takes the
        /// front value and rotates it to the back, so no value repeats until all twelve have been
        /// used.
        /// </summary>
        private List<int> _next_hour;
        private List<int> _next_minute;
        private int[] _quest;
        private List<int> _cands1 = new List<int>();
        private List<int> _cands2;
        /// <summary>
        /// Right option index for the hour and for the minute, picked by _answers.Count.
        /// </summary>
        private int[] _right_indices = new int[2];
        /// <summary>
        /// Options answered right this round; the count is the phase, 0 for the hour and 1 for the
        /// minute.
        /// </summary>
        private List<int> _answers = new List<int>();
        private int _wrong_count = 0;

        /// <summary>
        /// Train start position, restored by every Ask after the previous round drove the train
        /// away.
        /// </summary>
        private Vector3 _train_pos_bak;

        private enum State {
            Init,
            Ask,
            Wait,
            Answer,
            Feedback,
            Finish
        }

        private enum PlayerMode {
            Single,
            Double
        }

        // Use this for initialization
        void Start() {
            WisGlobal2.WisSet("Reset", null);

            _mih = WisGlobal2.WisGet("MultiInputHelper") as MultiInputHelper;
            _rmn = WisGlobal2.WisGet("RowMajorNavi") as RowMajorNavi;
			_progress_bar = WisGlobal2.WisGet("ProgressBar") as IMObject;

            _player_mode_switch = new PlayerModeSwitch() {
                _ews = _ews,
                CanSwitch = () => _state == State.Wait,
                OnCancel = () => {
                    SyncRMN();
                    _rmn.SetPos(_options.GetChild(0));
                },
                OnSingle = () => {
                    // Either mode restarts scoring from zero and begins a new round at once.
                    _player_mode = PlayerMode.Single;
                    _progress = 0;
                    _progress_bar.Do("DoShowStar", _progress);

                    Ask();
                },
                OnDouble = () => {
                    _player_mode = PlayerMode.Double;
                    _progress = 0;
                    _progress_bar.Do("DoShowStar", _progress);

                    Ask();
                },
            };
            WisGlobal2.WisSet("PlayerModeSwitch", _player_mode_switch);

            WisGlobal2.WisSet("Start", new System.Action(DoStart));
        }

        void DoStart() {
            // Phone messages: null is the scan event, and anything else is an option index sent
            // back by a pushed button. It counts only while the phone is expected to answer, and
            // text that does not parse as an integer is dropped.
            _ews._simple_handler.AddListener((string s) => {
                if (s == null) // as event_scan.
                {
                    _player_mode_switch.OnScan();
                } else {
                    if (ShouldUsePhone()) {
                        try {
                            int answer = int.Parse(s);
                            Answer(answer);
                        } catch (System.Exception) {
                        }
                    }
                }
            });
            for (int i = 0; i < 4; i++) {
                var i0 = i;
                _options.GetChild(i).GetComponent<Button>().onClick.AddListener(() => {
                    // In double mode the hour must come from the phone, so on-screen clicks are
                    // ignored until the minute phase.
                    if (!ShouldUsePhone()) {
                        Answer(i0);
                    }
                });
            }

            _next_hour = Enumerable.Range(1, 12).OrderBy(x => Random.value).ToList();
            _next_minute = Enumerable.Range(0, 12).Select(x => x * 5).OrderBy(x => Random.value).ToList();

            _train_pos_bak = _train.localPosition;

            SyncViews();
            SyncRMN();
            Ask();
        }

        private void Ask() {
            _state = State.Ask;

            // Example: queues [3, 7, ...] and [20, 45, ...] give the time 3:20 and become [7, ...,
            // 3] and [45, ..., 20].
            _quest = new int[] { _next_hour[0], _next_minute[0] };
            _next_hour.Add(_next_hour[0]);
            _next_hour.RemoveAt(0);
            _next_minute.Add(_next_minute[0]);
            _next_minute.RemoveAt(0);

            // The predicate marks the right value; its position in each candidate list becomes the
            // right option index.
            _cands1 = _next_hour.RandomSubsetWithValidElements(x => x == _quest[0], 4);
            _cands2 = _next_minute.RandomSubsetWithValidElements(x => x == _quest[1], 4);
            _right_indices[0] = _cands1.IndexOf(_quest[0]);
            _right_indices[1] = _cands2.IndexOf(_quest[1]);

            _answers.Clear();
            _wrong_count = 0;
            PushButtons();

            SyncViews();

            _train.localPosition = _train_pos_bak;
            foreach (var an in _train.GetComponentsInChildren<Animator>())
                an.enabled = false;

            var seq = DOTween.Sequence();

            // The hour hand turns 30 degrees per hour plus the minute's share and the minute hand
            // 6 degrees per minute, negative so the hands run clockwise; 3:20 gives -100 and -120
            // degrees.
            _clock.GetChild(0).localEulerAngles = new Vector3(0, 0, -30 * (_quest[0] + _quest[1] / 60f));
            _clock.GetChild(1).localEulerAngles = new Vector3(0, 0, -6 * _quest[1]);
            _clock.localScale = Vector3.zero;
            seq.Append(_clock.DOScale(1, 0.4f).SetEase(Ease.OutBack));

            for (int i = 0; i < 2; i++) {
                Transform blank = _blanks.GetChild(i).GetChild(0);
                blank.localScale = Vector3.zero;
            }

            // Join attaches to the last appended step, so this empty interval makes the four
            // option pops play together after the clock pop instead of alongside it.
            seq.AppendInterval(0);

            for (int i = 0; i < 4; i++) {
                var text = _options.GetChild(i).GetChild(0).GetComponent<Text>();
                // The hour phase shows zero-padded hour candidates, e.g. 3 as "03".
                text.text = "" + _cands1[i].ToString("d2");
                text.transform.parent.localScale = Vector3.zero;
                seq.Join(text.transform.parent.DOScale(1, 0.4f).SetEase(Ease.OutBack));
            }

            // Single mode puts the cursor on the first option for the hour; in double mode the
            // hour comes from the phone.
            seq.AppendCallback(() => Wait(_player_mode == PlayerMode.Single));
        }

        private void Wait(bool set_cursor = false) {
            _state = State.Wait;

            SyncViews();
            SyncRMN();

            SetOptionsState(true);

            if (set_cursor) {
                _rmn.SetPos(_options.GetChild(0));
            }
        }

        private void Answer(int index) {
            if (_state != State.Wait)
                return;
            _state = State.Answer;

            // Buttons stay disabled until Wait re-enables them, so no further click lands during
            // feedback.
            SetOptionsState(false);

            Feedback(index == _right_indices[_answers.Count], index);
        }

        private void Feedback(bool is_right, int index) {
            _state = State.Feedback;
            Sequence seq = DOTween.Sequence();

            _audio_source.PlayOneShot(is_right ? _ae_right : _ae_wrong);

            if (is_right) {
                // In Feedback state these hide the focus frame and empty the navigator.
                SyncViews();
                SyncRMN();

                // The blank of the current phase gets the true value, so 3:20 shows "03" and then
                // "20".
                var trans = _blanks.GetChild(_answers.Count).GetChild(0);
                trans.GetComponent<Text>().text = _quest[_answers.Count].ToString("d2");
                trans.localScale = Vector3.zero;
                seq.Append(trans.DOScale(1, 0.4f).SetEase(Ease.OutBack));
                seq.AppendInterval(1);

                // Added after the blank lookup, which needed the count of the phase just answered.
                _answers.Add(index);

                if (_answers.Count == 2) {
                    seq.AppendCallback(() => {
                        foreach (var an in _train.GetComponentsInChildren<Animator>())
                            an.enabled = true;
                    });
                    // The train moves 30 units left over three seconds while its clip plays; the
                    // next Ask puts it back.
                    seq.Append(_train.DOLocalMoveX(_train.localPosition.x - 30, 3).SetEase(Ease.Linear));
                    seq.Join(_audio_source.DOPlayAudio(_ae_huoche));

                    seq.AppendCallback(() => {
                        _progress += 1;
                        _progress_bar.Do("DoShowStar", _progress);

                        if (_progress >= 5) {
                            Finish();
                        } else {
                            Ask();
                        }
                    });
                } else {
                    // These minute-option pops join the one-second interval, so they start as soon
                    // as the blank has appeared.
                    for (int i = 0; i < 4; i++) {
                        var text = _options.GetChild(i).GetChild(0).GetComponent<Text>();
                        text.text = "" + _cands2[i].ToString("d2");
                        text.transform.parent.localScale = Vector3.zero;
                        seq.Join(text.transform.parent.DOScale(1, 0.4f).SetEase(Ease.OutBack));
                    }

                    // In double mode the minute is the first on-screen answer, so the cursor is
                    // placed now.
                    seq.AppendCallback(() => Wait(_player_mode == PlayerMode.Double));
                }
            } else {
                seq.Append(_options.GetChild(index).DOShakeRotZ(0.5f, 5, 2));
                _wrong_count += 1;
                // On the fourth miss the counter resets and the shared "help" action runs,
                // resuming play through its callback.
                if (_wrong_count >= 4) {
                    _wrong_count = 0;
                    seq.AppendCallback(() => {
                        WisGlobal2.WisDo("help", null, (o) => Wait(false));
                    });
                } else {
                    seq.AppendCallback(() => Wait(false));
                }
            }
        }

		private void Finish() {
            _state = State.Finish;
            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(1);
            seq.AppendCallback(() => WisGlobal2.WisDo("finish", null, null));
        }

        private void SyncViews() {
            if (_state == State.Wait) {
                // The focus frame takes the position and size of the blank being asked.
                var sz = _blanks.GetChild(_answers.Count) as RectTransform;
                _focus_frame.position = sz.position;
                _focus_frame.sizeDelta = sz.sizeDelta;
                _focus_frame.GetComponent<FrameFocus>().Show = true;
            } else {
                _focus_frame.GetComponent<FrameFocus>().Show = false;
            }
            _tips.SetActive(ShouldUsePhone());
        }

        private void SyncRMN() {
            _rmn._targets.Clear();
            if (_state == State.Wait) {
                // While waiting, the mode-switch controls are always navigable; the options join
                // them only when the answer is given on screen.
                foreach (var t in _player_mode_switch._transforms)
					_rmn._targets.Add(t);
                if (!ShouldUsePhone())
                    foreach (var t in _options)
                        _rmn._targets.Add(t as Transform);

            }
            _rmn.SuperAutoNavi();
            _rmn.enabled = _rmn._targets.Count > 0;
        }

        private bool CanUsePhone() {
            // True only while waiting for the hour, the one part the phone can answer.
            return _state == State.Wait && _answers.Count < 1;
        }

        private bool ShouldUsePhone() {
            return (
                _player_mode == PlayerMode.Double
                && CanUsePhone()
            );
        }

        private void PushButtons() {
            EmbeddedWebServer.ButtonsConfig bc = new EmbeddedWebServer.ButtonsConfig();

            // Each button labels an hour candidate and carries its option index as text, which the
            // phone sends back to the handler in DoStart.
            bc.buttons = Enumerable.Range(0, _cands1.Count).Select(i => {
                var bi = new EmbeddedWebServer.ButtonInfo();
                bi.name = _cands1[i].ToString("d2");
                bi.op = i.ToString();
                return bi;
            }).ToArray();
            _ews.pushEvent(JsonMapper.ToJson(bc));
        }

        private void SetOptionsState(bool isCanClick) {
            // Only the Button components are toggled, so the options stay visible while clicks are
            // blocked.
            foreach (Button button in _options.GetComponentsInChildren<Button>()) {
                button.enabled = isCanClick;
            }
        }
    }
}
