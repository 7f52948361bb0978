/*
 * Runs a five-round matching game: each round plays a spoken question, puts the matching actor on
 * the platform and waits for the player to pick that actor's option slot, by clicking or through
 * the row-major navigator. Start publishes DoStart under the shared "Start" key, and DoStart wires
 * the buttons and calls Ask. Ask then leads through Wait, Answer and Feedback back to Ask until
 * five answers are right, and Finish drives the bus off. _state gates every input handler, and
 * _finished both removes solved slots from navigation and decides which questions may come next.
 */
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

namespace OTT_ShangChe_1_0 {
    public class GameLogic : MonoBehaviour {
        public Transform _objpool_actors;
        public AudioClip[] _audio_quests;
        public Transform _options;
        public Transform _platform;
        public Transform _bus;
        public AudioSource _audio_source;
        public AudioClip _ae_ber;
        public AudioClip _ae_car;

        public AudioClip _ae_right;
        public AudioClip _ae_wrong;

        private MultiInputHelper _mih;
        private RowMajorNavi _rmn;

        private IMObject _progress_bar;
        private Button _button_ask_again;

        private State _state = State.Init;

        private int _progress = 0;
        /// <summary>
        /// One flag per option slot; slot 4 starts solved, so it is never navigable or answerable.
        /// </summary>
        private bool[] _finished;
        /// <summary>
        /// Each row is {answer slot, slot that must already be solved}, and the row index also
        /// picks the question audio. With only slot 4 solved, rows 0, 1 and 4 qualify; row 2 waits
        /// for slot 5 (row 0) and row 3 for slot 3 (row 1), so some row qualifies until all five
        /// are done.
        /// </summary>
        private int[,] _quests = new int[,] {
            { 5, 4 },
            { 3, 4 },
            { 2, 5 },
            { 0, 3 },
            { 1, 4 }
        };
        private int _quest;
        private int _right_index;
        /// <summary>
        /// Misses in the current round; reset by Ask and again after help is shown.
        /// </summary>
        private int _wrong_count = 0;

        private Animator _current_actor;

        private enum State {
            Init,
            WaitAsk,
            Ask,
            Wait,
            Answer,
            Feedback,
            Finish
        }

        // Use this for initialization
        void Start() {
            WisGlobal2.WisSet("Reset", null);

            _mih = WisGlobal2.WisGet("MultiInputHelper") as MultiInputHelper;
            _rmn = WisGlobal2.WisGet("RowMajorNavi") as RowMajorNavi;
            _progress_bar = WisGlobal2.WisGet("ProgressBar") as IMObject;
            _button_ask_again = WisGlobal2.WisGet("ButtonAskAgain") as Button;

            // Game setup waits until the host invokes the shared "Start" action.
            WisGlobal2.WisSet("Start", new System.Action(DoStart));
        }

        void DoStart() {
            _finished = new bool[6];
            _finished[4] = true;

            // Slot 4 is pre-solved, so its actor goes straight into that slot instead of being
            // asked.
            _objpool_actors.GetChild(4).GetChild(0).SetParent(_options.GetChild(4).GetChild(0), false);

            // Replays the current question. Setting Ask first makes answers and further replays
            // ignored until the audio ends, and SyncRMN in that state empties the navigator; Wait
            // then runs without moving the cursor.
            _button_ask_again.onClick.AddListener(() => {
                if (_state != State.Wait)
                    return;
                _state = State.Ask;

                _button_ask_again.interactable = false;

                SyncRMN();

                Sequence seq = DOTween.Sequence();
                seq.Append(_audio_source.DOPlayAudio(_audio_quests[_quest], ratio: 1));
                seq.AppendCallback(() => Wait());
            });

            for (int i = 0; i < _options.childCount; i++) {
                // Copy so each listener captures its own slot index rather than the shared loop
                // variable.
                var i0 = i;
                _options.GetChild(i).GetComponentInChildren<Button>().onClick.AddListener(() => {
                    Answer(i0);
                });
            }
            Ask();
        }

        private void Ask() {
            _state = State.Ask;

            // Keeps rows whose answer slot is unsolved and whose prerequisite slot is solved, in
            // random order; the prerequisite chain leaves at least one such row before the fifth
            // right answer.
            var qs = Enumerable.Range(0, _quests.GetLength(0))
                .Where(i => !_finished[_quests[i, 0]] && _finished[_quests[i, 1]])
                .OrderBy(x => Random.value);
            _quest = qs.First();
            _right_index = _quests[_quest, 0];
            _wrong_count = 0;

            _platform.RemoveAllChildren();

            Sequence seq = DOTween.Sequence();
            // The actor at the answer's pool index moves, with its parent, onto the platform; a
            // right answer later moves it into the chosen slot.
            _current_actor = _objpool_actors.GetChild(_right_index).GetComponentInChildren<Animator>();
            _current_actor.transform.parent.SetParent(_platform, false);

            _button_ask_again.interactable = false;

            seq.Append(_audio_source.DOPlayAudio(_audio_quests[_quest], ratio: 1));
            seq.AppendCallback(() => Wait(true));
        }

        private void Wait(bool set_cursor = false) {
            _state = State.Wait;

            SyncViews();
            SyncRMN();

            if (set_cursor) {
                // Only the first Wait of a round puts the cursor on slot 0; replays and retries
                // leave it where it was.
                _rmn.SetPos(_options.GetChild(0));
            }
        }

        private void Answer(int index) {
            if (_state != State.Wait)
                return;
            // Solved slots already hold their actor, so they cannot be answered again.
            if (_finished[index])
                return;
            _state = State.Answer;

            Feedback(_right_index == index, index);
        }

        private void Feedback(bool is_right, int index) {
            _state = State.Feedback;

            Sequence seq = DOTween.Sequence();

            if (is_right) {
                // State is Feedback here, so SyncRMN empties and disables the navigator while the
                // animation runs.
                SyncViews();
                SyncRMN();

                _audio_source.PlayOneShot(_ae_ber);
                seq.AppendCallback(() => {
                    _current_actor.SetTrigger("right");
                });
                seq.AppendCallback(() => {
                    _platform.GetChild(0).SetParent(_options.GetChild(index).GetChild(0), false);
                });
                seq.AppendInterval(1);
                seq.AppendCallback(() => {
                    // Solving the slot drops its row from Ask and can unlock the row that depends
                    // on it; the fifth solved round ends the game.
                    _finished[index] = true;

                    _progress += 1;
                    _progress_bar.Do("DoShowStar", _progress);

                    if (_progress >= 5) {
                        Finish();
                    } else {
                        Ask();
                    }
                });
            } else {
                _audio_source.PlayOneShot(_ae_wrong);
                seq.AppendCallback(() => {
                    _current_actor.SetTrigger("wrong");
                });
                seq.AppendInterval(0.5f);

                // Counted at once rather than inside the sequence; on the fourth miss the counter
                // resets and the shared "help" action runs, resuming play through its callback.
                _wrong_count += 1;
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
            seq.Append(_audio_source.DOPlayAudio(_ae_car));
            // The bus slides to local x 3000 at constant speed before the finish is reported.
            seq.Append(_bus.DOLocalMoveX(3000, 1.5f).SetEase(Ease.Linear));
            seq.AppendInterval(1);
            seq.AppendCallback(() => WisGlobal2.WisDo("finish", null, null));
        }

        private void SyncViews() {
            _button_ask_again.interactable = true;
        }

        private void SyncRMN() {
            // Targets exist only while waiting: every unsolved slot plus the replay button. In any
            // other state the list stays empty and the navigator is turned off.
            _rmn._targets.Clear();
            if (_state == State.Wait) {
                for (int i = 0; i < 6; i++)
                    if (!_finished[i])
                        _rmn._targets.Add(_options.GetChild(i));
                _rmn._targets.Add(_button_ask_again.transform);
            }
            _rmn.SuperAutoNavi();
            _rmn.enabled = _rmn._targets.Count > 0;
        }
    }
}
