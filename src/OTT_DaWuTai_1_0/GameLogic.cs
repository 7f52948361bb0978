/*
 * Runs a round of five addition questions, each answered by picking one of several equation
 * options, with a star per correct answer and a win after five. Start puts a single/double player
 * mode switch into a global registry and registers DoStart, which builds and shuffles a pool of
 * equations and asks the first question. Each question moves through Ask, Wait, Answer and
 * Feedback, and the _state field gates every input source, so clicks, mode switches and phone
 * picks are accepted only in Wait. In double mode a phone connected through the embedded web
 * server lists the unsolved questions and sends back the index of the one to answer.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using FenlaBex;
using System.Linq;
using DG.Tweening;
using OTTUtils_1_0;
using static Navigator;
using static OTTUtils_1_0.WisGlobal2_OTT;
using UnityEngine.Events;
using JsonMapper = JsonMapper_1_0.JsonMapper;

// 填空区有 5 个加法等式，每答对一题获得一颗星星，5 颗星星则获得胜利。

namespace OTT_DaWuTai_1_0 {
    public class GameLogic : MonoBehaviour {
        /// <summary>
        /// Only Wait accepts input: Answer, the mode switch's CanSwitch and the phone path through
        /// ShouldUsePhone all check for it, so taps during pop-up or feedback animations are
        /// ignored.
        /// </summary>
        enum State {
            Init, Ask, Wait, Answer, Feedback, Finish
        }
        // The grid to be filled.
        public Transform _blanks;
        // The options.
        public Transform _options;
        // Pictures.
        public Sprite[] _sprite_stages;
        // Prefab.
        public GameObject _prefab_option;

        // Embedded web server, 嵌入式 Web 服务器
        public EmbeddedWebServer _ews;
        // Navigator
        MultiInputHelper _mih;
        RowMajorNavi _rmn;
        IMObject _progress_bar;

        public GameObject _tips;
        public GameObject[] _particles;

        // Player mode 玩家模式
        enum PlayerMode {
            /// <summary>
            /// Double is the only mode in which phone picks are honoured and the tips object is
            /// shown.
            /// </summary>
            Single, Double
        }
        PlayerModeSwitch _player_mode_switch;
        State _state = State.Init;
        /// <summary>
        /// Besides counting stars, a value of zero makes Ask deal five new questions, so resetting
        /// it to zero starts a new round.
        /// </summary>
        int _progress = 0; // Out of 5.
        /// <summary>
        /// Shuffled pool of [a, b] addend pairs; its first five entries are the current round's
        /// questions, indexed 0 to 4 everywhere else.
        /// </summary>
        List<int[]> _next_quest;
        /// <summary>
        /// Entry i marks question i as solved; Ask skips solved questions and PushButtons drops
        /// them from the phone's list.
        /// </summary>
        bool[] _finished;
        PlayerMode _player_mode;

        /// <summary>
        /// 每个问题的候选加法等式（和不超过 10），每次选项中包括正确结果
        /// </summary>
        List<List<int[]>> _cands; // Of 5 problem.
        /// <summary>
        /// Wrong answers on the current question; reset by Ask and after the fourth miss.
        /// </summary>
        int _wrong_count;

        void Start () {
            WisGlobal2.WisSet("Reset", null);
            _mih = WisGlobal2.WisGet("MultiInputHelper") as MultiInputHelper;
            _rmn = WisGlobal2.WisGet("RowMajorNavi") as RowMajorNavi;
            _progress_bar = WisGlobal2.WisGet("ProgressBar") as IMObject;
            // Each mode choice resets progress to zero and calls Ask, which therefore deals a
            // fresh round of five questions.
            _player_mode_switch = new PlayerModeSwitch () {
                _ews = _ews,
                CanSwitch = delegate {
                    return _state == State.Wait;
                },
                OnCancel = delegate {//取消键
                    // After a cancel the navigator targets are rebuilt and focus returns to the
                    // first option.
                    SyncRMN ();
                    _rmn.SetPos (_options.GetChild (0));
                },
                OnSingle = delegate {

                    _player_mode = PlayerMode.Single;

                    _progress = 0;
                    _progress_bar.Do ("DoShowStar", _progress);
                    Ask ();

                },
                OnDouble = delegate {

                    _player_mode = PlayerMode.Double;

                    _progress = 0;
                    _progress_bar.Do ("DoShowStar", _progress);
                    Ask ();

                }
            };
            WisGlobal2.WisSet("PlayerModeSwitch", _player_mode_switch);
            WisGlobal2.WisSet("Start", new System.Action(DoStart));
        }

        /// <summary>
        /// Navigation back. 
        /// 给 _ews._simple_handler 添加监听函数
        /// </summary>
        void DoStart() {
            // A null message triggers a scan on the mode switch; any other message is read as a
            // question index from the phone, used only in double mode while waiting. A non-numeric
            // string throws on parse and an index outside 0 to 4 throws on the array access; both
            // are swallowed by the empty catch.
            _ews._simple_handler.AddListener (delegate (string s) {
                if (s == null) {
                    _player_mode_switch.OnScan ();
                } else {
                    if (ShouldUsePhone ()) {
                        try {                           // 双人模式下，手机发送题号（"0" ~ "4"）选择题目
                            int select = int.Parse (s);
                            if (!_finished [select])
                                Ask (select);
                        } catch (System.Exception) { }
                    }
                }
            });
            // Builds every pair with both addends at least 1 and a sum of at most 10: i runs 1 to
            // 9 and j runs 1 to 10 - i, giving 9 + 8 + ... + 1 = 45 distinct pairs.
            _next_quest = new List<int[]> ();
            for (int i = 1; i < 10; i++) {
                for (int j = 1; i + j <= 10; j++) {
                    _next_quest.Add (new int[]{ i, j });
                }
            }
            // 随机打乱所有问题
            _next_quest = _next_quest.OrderBy (x => Random.value).ToList ();
            Ask ();
        }

        /// <summary>
        /// Ask question.
        /// 
        /// 展示一道问题
        /// </summary>
        void Ask(int quest = -1) {
            _state = State.Ask;
            // On a new round the first five pairs are moved to the end, so the round uses the next
            // five; for example the first round after shuffling plays the pairs that were at
            // positions 5 to 9.
            if (_progress == 0) {

                // 刚开始游戏或重新开始，刷新问题
                // Refine next quest.
                _next_quest.AddRange (_next_quest.Take (5).ToList ());
                _next_quest.RemoveRange (0, 5);
                _finished = new bool[5] { false, false, false, false, false };
                for (int i = 0; i < 5; i++) {
                    _blanks.GetChild (i).GetComponentInChildren<Text> ().text = string.Format ("{0} + {1} = ",
                        _next_quest [i] [0], _next_quest [i] [1]);
                    var image = _blanks.GetChild (i).GetChild (0).GetComponent<Image> ();
                    image.sprite = _sprite_stages [Random.Range (0, _sprite_stages.Length)];
                    // Unsolved blanks get a background at 0.4 alpha; Feedback later fades it to
                    // opaque white once the question is solved.
                    image.color = new Color (1, 1, 1, 0.4f);
                    _finished [i] = false;
                }

                // 每个问题的可选答案
                _cands = new List<List<int[]>>();
                for(int i = 0; i < 5; i++) {
                    // Candidate indices range over the whole pool, so the other options are other
                    // equations from it, and each index is mapped back to its [a, b] pair.
                    var cand_id = FenlaBex.Tools.RandomSubsetWithValidElements(                 // 随机选出 3 个候选算式，其中必含第 i 个（正确答案）
                        Enumerable.Range(0, _next_quest.Count), x => x == i, 3, 1);
                    _cands.Add (cand_id.Select (k => _next_quest [k]).ToList ());
                }
            }
            _quest = quest;
            // With no valid request, or a request for a solved question, the first unsolved
            // question is taken; Feedback calls Ask only while progress is below 5, so one
            // remains.
            if (_quest < 0 || _quest >= 5 || _finished [_quest]) { // 取第一个还没完成的问题
                // Not valid. Try to find one.
                for (int i = 0; i < 5; i++) {
                    if (!_finished[i]) {
                        _quest = i; 
                        break;
                    }
                }
            }
            // The phone list is refreshed here so it drops any question solved since the last
            // push.
            PushButtons ();

            _wrong_count = 0;
            // State is Ask at this point, so SyncViews clears every focus frame until Wait runs.
            SyncViews ();

            // Pop up options.
            var seq = DOTween.Sequence ();
            _options.RemoveAllChildren ();
            // The zero interval gives the sequence a start so each Join below runs in parallel:
            // all options scale up from zero together over 0.3 seconds, and Wait(true) runs only
            // after they finish.
            seq.AppendInterval (0);
            for (int i = 0; i < _cands [_quest].Count; i++) {
                Transform cand = Instantiate (_prefab_option, _options, false).transform;
                var texts = cand.GetComponentsInChildren<Text> ();
                var addends = _cands [_quest] [i];
                texts [0].text = addends [0].ToString ();
                texts [1].text = addends [1].ToString ();
                texts [2].text = (addends [0] + addends [1]).ToString ();
                // Pool pairs are distinct, so only the pair taken from the current question's own
                // index matches, and its position in the option list is recorded for Answer to
                // compare against.
                if (addends [0] == _next_quest [_quest] [0] && addends [1] == _next_quest [_quest] [1]) {
                    _right_index = i;
                }
                // Copying the loop counter gives each listener its own value; capturing i directly
                // would make every button report the final loop count.
                int i0 = i;
                cand.GetComponentInChildren<Button> ().onClick.AddListener (delegate {
                    Answer (i0);                                                                // 点击选项按钮
                });
                cand.localScale = Vector3.zero;
                seq.Join (cand.DOScale (1,
                    0.3f).SetEase (Ease.OutBack));
            }
            seq.AppendCallback (delegate {
                Wait (true);
            });

        }

        void Wait(bool first_wait = false) {
            _state = State.Wait;
            SyncViews ();
            SyncRMN ();
            // Focus jumps to the first option only after a new question's pop-up, not after a
            // wrong answer, so the cursor stays where the player left it.
            if (first_wait) {
                _rmn.SetPos (_options.GetChild (0));
            }
        }

        void Answer(int index) {
            // Rejecting clicks outside Wait stops a second answer while feedback animations play.
            if (_state != State.Wait)
                return;
            _state = State.Answer;
            Feedback (index == _right_index, index);
        }

        /// <summary>
        /// Consequence of answer.
        /// </summary>
        void Feedback(bool is_right, int index) {
            _state = State.Feedback;
            var seq = DOTween.Sequence ();

            _audio_source.PlayOneShot (is_right ? _ae_right : _ae_wrong);
            if (is_right) {
                // State is already Feedback here, so these calls hide the focus frames and empty
                // and disable the navigator while the animation plays.
                SyncViews ();
                SyncRMN ();

                var src = _options.GetChild (index);
                var tgt = _blanks.GetChild (_quest);
                seq.AppendCallback (delegate {
                    src.GetChild (0).GetComponent<Button> ().interactable = false;          // button
                    src.GetChild (1).gameObject.SetActive (false);                          // kk
                    src.GetChild (2).gameObject.SetActive (false);                          // num1
                    src.GetChild (3).gameObject.SetActive (false);                          // +
                    src.GetChild (4).gameObject.SetActive (false);                          // num2

                    tgt.GetComponentInChildren<Text> ().text = "";                          // 空白处 + 选项 --> 完事
                });
                seq.AppendCallback (delegate {
                    // Switching the object off and on again restarts this question's particle
                    // effect even if it has played before.
                    _particles [_quest].SetActive (false);
                    _particles [_quest].SetActive (true);                                   // 播放第 i 个的粒子特效
                });
                seq.Append(tgt.GetChild (0).GetComponent<Image> ().DOColor (Color.white,    // 完成后，背景图片变为不透明（背景图片取自 _sprite_stages）
                    0.4f));
                seq.Join (tgt.DOShakeScale (0.4f, 0.1f, 0.5f, 1)); // 震动
                seq.AppendInterval (1f);
                // The question is marked solved only after the one second pause; the fifth star
                // runs Finish, otherwise Ask without an index moves to the first unsolved question
                // and, since progress is nonzero, keeps the current round.
                seq.AppendCallback (delegate {
                    _finished [_quest] = true;
                    _progress += 1;
                    _progress_bar.Do ("DoShowStar", _progress);
                    if (_progress >= 5) {
                        // 赢了！
                        Finish ();
                    } else {
                        Ask ();
                    }
                });
                return;
            }
            seq.Append (_options.GetChild(index).DOShakeRotZ(0.5f, 5, 2)); // 错误时旋转抖动效果
            _wrong_count += 1;
            // On the fourth miss of a question the counter goes back to zero and the global help
            // action runs, with Wait resumed only from its callback; misses one to three return to
            // Wait right after the shake.
            if (_wrong_count >= 4) {
                _wrong_count = 0;
                seq.AppendCallback (delegate {
                    // 答不出的时候，视为寻求帮助
                    WisGlobal2.WisDo ("help", null, delegate (object o) {
                        Wait (false);
                    });
                });
            } else {
                seq.AppendCallback (delegate {
                    Wait (false);
                });
            }
        }

        void Finish() {
            _state = State.Finish;
            var seq = DOTween.Sequence ();
            seq.AppendInterval (1f);
            seq.AppendCallback (delegate {
                // Slot 5 follows the per-question slots 0 to 4 and holds the win effect, so the
                // array needs at least six entries.
                _particles [5].SetActive (false);
                _particles [5].SetActive (true);
            });
            seq.Append (_audio_source.DOPlayAudio (_ae_win));

            seq.AppendCallback (delegate {
                // Runs only after the win audio tween in the sequence completes.
                WisGlobal2.WisDo ("finish");
            });
        }

        void SyncViews() {
            // Only while waiting is the current question's blank outlined; every other state hides
            // all outlines.
            if (_state == State.Wait) {
                for (int i = 0; i < 5; i++) {
                    _blanks.GetChild (i).GetComponentInChildren<FrameFocus> ().Show = i == _quest; // 当前选定做的题目描边
                }

            } else {
                for (int i = 0; i < 5; i++) {
                    _blanks.GetChild (i).GetComponentInChildren<FrameFocus> ().Show = false;
                }
            }
            // The phone tips show only in double mode while waiting, the same condition under
            // which phone picks are accepted.
            _tips.SetActive (ShouldUsePhone ());
        }

        void SyncRMN() {
            // Targets are rebuilt from scratch, mode switch buttons first and then the current
            // options, and the navigator is disabled when the list stays empty outside Wait.
            _rmn._targets.Clear ();
            if (_state == State.Wait) {                                                    // 游戏选择导航区
                foreach (Transform child in _player_mode_switch._transforms) {
                    _rmn._targets.Add (child);
                }
                foreach (Transform child in _options) {
                    _rmn._targets.Add (child);
                }
            }
            _rmn.SuperAutoNavi (10);
            _rmn.enabled = _rmn._targets.Count > 0;
        }

        bool CanUsePhone() {
            return _state == State.Wait;
        }

        bool ShouldUsePhone() {
            return _player_mode == PlayerMode.Double && CanUsePhone ();
        }

        void PushButtons() {
            EmbeddedWebServer.ButtonsConfig cfg = new EmbeddedWebServer.ButtonsConfig ();
            cfg.style = "b4x2";
            // Each button carries the question text and, in op, its index as a string, the same
            // value the DoStart listener parses back to select a question.
            cfg.buttons = Enumerable.Range (0, 5).Where (x => !_finished [x]).Select (x => new EmbeddedWebServer.ButtonInfo() {
                name = string.Format("{0} + {1} = ", _next_quest[x][0], _next_quest[x][1]),
                op = x.ToString()
            }).ToArray ();
            _ews.pushEvent (JsonMapper.ToJson (cfg));
        }

        // Data
        int _quest = -1;
        /// <summary>
        /// Position of the correct option in the current option list, set while Ask builds the
        /// options and read by Answer.
        /// </summary>
        int _right_index = -1;
        public AudioSource _audio_source;
        public AudioClip _ae_ber;
        public AudioClip _ae_kacha;
        public AudioClip _ae_win;
        public AudioClip _ae_right;
        public AudioClip _ae_wrong;
    }
}
