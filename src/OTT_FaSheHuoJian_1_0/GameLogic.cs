/*
 * Runs an equation round in which three blanks always satisfy blank0 = blank1 + blank2. One blank
 * shows a random given number, and the player fills the other two by picking from four number
 * options. Ask builds a question, Wait opens input, and Answer animates each pick and checks the
 * equation after the second one. Feedback then either advances the star progress or repeats the
 * same question through ReAsk, and five correct questions lead to Finish. _state gates every input
 * path, and SyncViews and SyncRMN are re-run after state changes to update highlights, the phone
 * tip and navigation targets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using JsonMapper = JsonMapper_1_0.JsonMapper;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using static Navigator;
using OTTUtils_1_0;
using FenlaBex;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random=UnityEngine.Random;

namespace OTT_FaSheHuoJian_1_0 {
public class GameLogic : MonoBehaviour {

    /// <summary>
    /// Wait is the only state in which Answer accepts input; Ask and Answer cover the animations
    /// around it.
    /// </summary>
    enum State {
        Init, Ask, Wait, Answer, Feedback, Finish
    }

    enum PlayerMode {
        Single, Double
    }

    void Start() {
        WisGlobal2.WisSet("Reset", null);
        _mih = WisGlobal2.WisGet("MultiInputHelper") as MultiInputHelper;
        _rmn = WisGlobal2.WisGet("RowMajorNavi") as RowMajorNavi;
        _progress_bar = WisGlobal2.WisGet("ProgressBar") as IMObject;
        
        // Mode switching is allowed only while waiting for input. Choosing either mode resets the
        // stars to zero and starts a fresh question, and cancelling rebuilds navigation with focus
        // on the first option.
        _player_mode_switch = new WisGlobal2_OTT.PlayerModeSwitch() {
            _ews = _ews,
            CanSwitch = () => _state == State.Wait,
            OnCancel = () => {
                SyncRMN();
                _rmn.SetPos(_options.GetChild(0));
            },
            OnSingle = () => {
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
            }
        };
        WisGlobal2.WisSet("PlayerModeSwitch", _player_mode_switch);
        
        // DoStart is published under "Start" rather than called here, so the round begins only
        // when that entry is invoked.
        WisGlobal2.WisSet("Start", (Action)DoStart);
    }

    void DoStart() {
        // A null message triggers the mode switch's scan. Any other text is parsed as an integer
        // and accepted only while the phone owns the pick and the number is one of the first
        // options; unparsable text is dropped.
        _ews._simple_handler.AddListener(s => {
            if (s == null) {
                _player_mode_switch.OnScan();
            } else {
                if (ShouldUsePhone()) {
                    try {
                        int answer = int.Parse(s);
                        if (_cands1.Contains(answer)) {
                            Answer(answer);
                        }
                    } catch (Exception) {
                    }
                }
            }
        });
        _progress_bar.Do("DoShowStar", _progress);
        SyncViews();
        Ask();
    }

    /// <summary>
    /// Random.Range with ints excludes its upper bound, so _quest_type is 0 to 2. Type 0 puts a
    /// given of 2..10 in blank 0; types 1 and 2 put a given of 1..9 in blank 1 or 2.
    /// </summary>
    void Ask() {
        _state = State.Ask;
        _quest_type = Random.Range(0, 3);
        if (_quest_type == 0) {
            _quest = Random.Range(2, 11);
            // Each predicate marks first picks that leave a second number within 1..10. Type 0
            // needs x < _quest (given 7, pick 3 leaves 4), type 1 needs x > _quest (given 4, pick
            // 9 leaves 5), and type 2 needs x + _quest <= 10 (given 6, pick 3 leads to 9).
            _cands1 = Enumerable.Range(1, 10).RandomSubsetWithValidElements(
                x => x < _quest, 4);
        } else {
            _quest = Random.Range(1, 10);
            if (_quest_type == 1) {
                _cands1 = Enumerable.Range(1, 10).RandomSubsetWithValidElements(
                    x => x > _quest, 4);
            } else {
                _cands1 = Enumerable.Range(1, 10).RandomSubsetWithValidElements(
                    x => x + _quest <= 10, 4);
            }
        }

        // The first options are pushed to the web server as JSON so the phone side gets the same
        // choices.
        _ews.pushEvent(JsonMapper.ToJson(_cands1));
        _answers.Clear();
        _wrong_count = 0;

        SyncViews();
        // Blanks pop in one after another. The zero-length interval gives the options a common
        // start point, so they all scale in together after the last blank.
        Sequence s = DOTween.Sequence();
        for (int i = 0; i < 3; i++) {
            Transform blank = _blanks.GetChild(i);
            // Child 0 is the empty look and child 1 the filled look; only the blank matching
            // _quest_type shows the given number.
            blank.GetChild(0).gameObject.SetActive(!(_quest_type == i));
            blank.GetChild(1).gameObject.SetActive(_quest_type == i);
            blank.GetComponentInChildren<Text>().text =
                _quest_type == i ? $"{_quest}" : "?";
            blank.localScale = Vector3.zero;
            s.Append(blank.DOScale(1.0f, 0.3f).SetEase(Ease.OutBack));
        }
        _options.RemoveAllChildren();
        s.AppendInterval(0.0f);
        foreach (var c in _cands1) {
            Transform option = Instantiate(_prefab_option, _options, false)
                .transform;
            int v = c;
            option.GetComponentInChildren<Text>().text = $"{v}";
            // Each button is bound to its own number, and clicks are ignored while the phone is
            // supposed to supply the pick.
            option.GetComponentInChildren<Button>().onClick.AddListener(() => {
                if (!ShouldUsePhone()) {
                    Answer(v);
                }
            });
            option.localScale = Vector3.zero;
            s.Join(option.DOScale(1.0f, 0.3f).SetEase(Ease.OutBack));
        }
        // Wait(true) also moves navigation focus to the first option once the pop-in ends.
        s.AppendCallback(() => {
            Wait(true);
        });
    }

    /// <summary>
    /// Retries the same question after a wrong pair. The given number and first options stay, while
    /// the two answer blanks are reset and the options are rebuilt without animation.
    /// </summary>
    void ReAsk() {
        _state = State.Ask;
        _answers.Clear();
        for (int i = 0; i < 3; i++) {
            if (i != _quest_type) {
                var blank = _blanks.GetChild(i);
                blank.GetChild(0).gameObject.SetActive(true);
                blank.GetChild(1).gameObject.SetActive(false);
                blank.GetComponentInChildren<Text>().text = $"?";
            }
        }
        _options.RemoveAllChildren();
        foreach (var c in _cands1) {
            Transform option = Instantiate(_prefab_option, _options, false)
                .transform;
            int v = c;
            option.GetComponentInChildren<Text>().text = $"{v}";
            option.GetComponentInChildren<Button>().onClick.AddListener(() => {
                if (!ShouldUsePhone()) {
                    Answer(v);
                }
            });
        }
        // Wait runs from a tween callback instead of directly, so input reopens only when DOTween
        // processes this sequence.
        DOTween.Sequence().AppendCallback(() => {
            Wait();
        });
    }

    /// <summary>
    /// Besides setting the state, refreshes highlights and navigation targets; first_wait also
    /// places focus on the first option.
    /// </summary>
    void Wait(bool first_wait = false) {
        _state = State.Wait;
        SyncViews();
        SyncRMN();
        if (first_wait) {
            _rmn.SetPos(_options.GetChild(0));
        }
    }

    void Answer(int value) {
        // Blocks repeated input from buttons, navigation and the phone. Switching to Answer at
        // once rejects further picks, and SyncRMN in this state empties the navigation targets
        // until Wait is re-entered.
        if (_state != State.Wait) return;
        _state = State.Answer;
        _answers.Add(value);
        SyncViews();
        SyncRMN();
        Sequence s = DOTween.Sequence();
        
        // Option children are in the order of the list they were built from, so the value's index
        // finds its on-screen option. The first pick indexes _cands1 and the second indexes
        // _cands2.
        int old_option_idx =
            (_answers.Count < 2 ? _cands1 : _cands2).IndexOf(value);
        int tgt_idx = -1;
        // The target blank follows the equation layout: type 0 fills 1 then 2, type 1 fills 0 then
        // 2, and type 2 fills 1 then 0, matching the highlights in SyncViews.
        switch (_quest_type) {
        case 0:
            tgt_idx = _answers.Count < 2 ? 1 : 2;
            break;
        case 1:
            tgt_idx = _answers.Count < 2 ? 0 : 2;
            break;
        case 2:
            tgt_idx = _answers.Count < 2 ? 1 : 0;
            break;
        }
        Transform src = _options.GetChild(old_option_idx).GetChild(1);
        Transform tgt = _blanks.GetChild(tgt_idx);
        
        s.Append(Tools.DOPlayAudio(_audio_source, _ae_ber));
        // Child 1 of the option flies to the blank's position, converted into the option's local
        // space, while the blank's child 3 shrinks. The callback then destroys the flying piece,
        // shows the filled look and restores child 3.
        s.Append(src.DOLocalMove(
            src.parent.InverseTransformPoint(tgt.TransformPoint(Vector3.zero)),
            0.5f));
        s.Join(tgt.GetChild(3).DOScale(0.0f, 0.2f).SetEase(Ease.InBack));
        s.AppendCallback(() => {
            Destroy(src.gameObject);
            tgt.GetChild(0).gameObject.SetActive(false);
            tgt.GetChild(1).gameObject.SetActive(true);
            tgt.GetComponentInChildren<Text>().text = $"{value}";
            tgt.GetChild(3).localScale = Vector3.one;
            // Switching the effect off and on again restarts it for this blank.
            _particles[tgt_idx].SetActive(false);
            _particles[tgt_idx].SetActive(true);
        });
        s.Append(Tools.DOPlayAudio(_audio_source, _ae_kacha));
        
        if (_answers.Count < 2) {
            // right is the only second pick that completes the equation; for example, type 2 with
            // given 4 and first pick 5 gives 9.
            int right = -1;
            switch (_quest_type) {
            case 0:
                right = _quest - value;
                break;
            case 1:
                right = value - _quest;
                break;
            case 2:
                right = value + _quest;
                break;
            }
            // If the first pick leaves no value in 1..10, the second options are four random
            // distinct numbers, none of which can complete the equation.
            if (right >= 1 && right <= 10) {
                _cands2 = Enumerable.Range(1, 10).RandomSubsetWithValidElements(
                    x => x == right, 4);
            } else {
                _cands2 = Enumerable.Range(1, 10).OrderBy(x => Random.value)
                    .Take(4).ToList();
            }
            s.AppendCallback(() => {
                Sequence options_seq = DOTween.Sequence();
                _options.RemoveAllChildren();
                foreach (var c in _cands2) {
                    Transform option = Instantiate(_prefab_option, _options, false)
                        .transform;
                    int v = c;
                    option.GetComponentInChildren<Text>().text = $"{v}";
                    option.GetComponentInChildren<Button>().onClick.AddListener(() => {
                        if (!ShouldUsePhone()) {
                            Answer(v);
                        }
                    });
                    option.localScale = Vector3.zero;
                    options_seq.Join(option.DOScale(1.0f, 0.3f).SetEase(Ease.OutBack));
                }
                options_seq.AppendCallback(() => {
                    // Navigation focus is reset to the first new option only in Double mode.
                    Wait(_player_mode == PlayerMode.Double);
                });
            });
        } else {
            // All three checks are the same equation blank0 = blank1 + blank2, with each answer in
            // the blank it was moved to.
            bool is_right = false;
            switch (_quest_type) {
            case 0:
                is_right = _quest == _answers[0] + _answers[1];
                break;
            case 1:
                is_right = _answers[0] == _quest + _answers[1];
                break;
            case 2:
                is_right = _answers[1] == _answers[0] + _quest;
                break;
            }
            s.AppendInterval(1.0f);
            s.AppendCallback(() => {
                Feedback(is_right);
            });
        }
    }

    void Feedback(bool is_right) {
        _state = State.Feedback;
        Sequence s = DOTween.Sequence();
        s.Append(Tools.DOPlayAudio(_audio_source,
            is_right ? _ae_right : _ae_wrong, 1.0f));
        // Particle slot 3 is the correct-answer effect; a wrong pair shakes every blank instead.
        if (is_right) {
            _particles[3].SetActive(false);
            _particles[3].SetActive(true);
        } else {
            foreach (Transform blank in _blanks) {
                s.Join(Tools.DOShakeRotZ(blank, 0.5f, 5.0f, 2.0f));
            }
        }
        s.AppendCallback(() => {
            if (is_right) {
                _progress++;
                _progress_bar.Do("DoShowStar", _progress);
                // Five correct questions end the round, and a wrong pair never lowers the stars.
                if (_progress >= 5) {
                    Finish();
                } else {
                    Ask();
                }
            } else {
                _answers.Clear();
                _wrong_count++;
                // Ask resets the counter and ReAsk keeps it, so this triggers after four wrong
                // pairs on the same question. The retry then starts only in the "help" callback,
                // and the counter restarts for another four tries.
                if (_wrong_count >= 4) {
                    _wrong_count = 0;
                    WisGlobal2.WisDo("help", null, o => {
                        ReAsk();
                    });
                } else {
                    ReAsk();
                }
            }
        });
    }

    /// <summary>
    /// Hides the blank contents and options, starts the helicopter animator and plays the fly
    /// sound. It then lifts the helicopter's parent, the platform and the blanks together before
    /// signalling "finish".
    /// </summary>
    void Finish() {
        _state = State.Finish;
        Sequence s = DOTween.Sequence();
        foreach (Transform blank in _blanks) {
            s.Join(blank.GetChild(3).DOScale(0.0f, 0.3f).SetEase(Ease.InBack));
        }
        foreach (Transform option in _options) {
            s.Join(option.DOScale(0.0f, 0.3f).SetEase(Ease.InBack));
        }
        s.AppendInterval(0.5f);
        s.AppendCallback(() => {
            _helicopter.GetComponent<Animator>().enabled = true;
        });
        s.Append(Tools.DOPlayAudio(_audio_source, _ae_fly));
        s.AppendInterval(1.0f);
        s.Append(_helicopter.parent.DOLocalMoveY(
            _helicopter.parent.localPosition.y + 10.0f, 2.0f).SetEase(
            Ease.InSine));
        s.Join(_platform.DOLocalMoveY(
            _platform.localPosition.y + 1000.0f, 2.0f).SetEase(
            Ease.InSine));
        s.Join(_blanks.DOLocalMoveY(
            _blanks.localPosition.y + 1000.0f, 2.0f).SetEase(
            Ease.InSine));
        s.AppendInterval(1.0f);
        s.AppendCallback(() => {
            WisGlobal2.WisDo("finish");
        });
    }

    /// <summary>
    /// Through FrameFocus, highlights the blank that receives the next pick, only while waiting;
    /// the given blank is never highlighted.
    /// </summary>
    void SyncViews() {
        var frame_focuses = Enumerable.Range(0, 3)
            .Select(i => _blanks.GetChild(i).GetComponentInChildren<FrameFocus>()).ToList();
        if (_state == State.Wait) {
            switch (_quest_type) { 
            case 0:
                frame_focuses[0].Show = false;
                frame_focuses[1].Show = _answers.Count == 0;
                frame_focuses[2].Show = _answers.Count == 1;
                break;
            case 1:
                frame_focuses[0].Show = _answers.Count == 0;
                frame_focuses[1].Show = false;
                frame_focuses[2].Show = _answers.Count == 1;
                break;
            case 2:
                frame_focuses[0].Show = _answers.Count == 1;
                frame_focuses[1].Show = _answers.Count == 0;
                frame_focuses[2].Show = false;
                break;
            }
        } else {
            foreach (var frame_focus in frame_focuses) {
                frame_focus.Show = false;
            }
        }
        // The tip is shown exactly when the phone owns the current pick.
        _tips.SetActive(ShouldUsePhone());
    }

    /// <summary>
    /// Rebuilds the targets from scratch: the mode-switch controls, plus the options unless the
    /// phone owns the pick. Outside Wait the list stays empty and the navigator is disabled.
    /// </summary>
    void SyncRMN() {
        _rmn._targets.Clear();
        if (_state == State.Wait) {
            foreach (var transform in _player_mode_switch._transforms) {
                _rmn._targets.Add(transform);
            }
            if (!ShouldUsePhone()) {
                foreach (Transform option in _options) {
                    _rmn._targets.Add(option);
                }
            }
        }
        _rmn.SuperAutoNavi(10.0f);
        _rmn.enabled = _rmn._targets.Count > 0;
    }

    /// <summary>
    /// The phone can supply only the first pick of a question.
    /// </summary>
    bool CanUsePhone() =>
        _state == State.Wait && _answers.Count == 0;
    
    bool ShouldUsePhone() =>
        _player_mode == PlayerMode.Double && CanUsePhone();

    public Transform _helicopter;

    public Transform _platform;
    
    public Transform _blanks;
    
    public Transform _options;

    public GameObject _prefab_option;
    
    public GameObject _tips;

    /// <summary>
    /// Indexes 0 to 2 are per-blank fill effects, and index 3 is the correct-answer effect.
    /// </summary>
    public GameObject[] _particles;

    public EmbeddedWebServer _ews;
    
    public AudioSource _audio_source;
    
    public AudioClip _ae_ber;
    
    public AudioClip _ae_kacha;

    public AudioClip _ae_fly;
    
    public AudioClip _ae_right;
    
    public AudioClip _ae_wrong;

    private MultiInputHelper _mih;
    private RowMajorNavi _rmn;
    private IMObject _progress_bar;
    private WisGlobal2_OTT.PlayerModeSwitch _player_mode_switch;

    private State _state;
    /// <summary>
    /// Stays -1 until the first Ask.
    /// </summary>
    private int _quest_type = -1;
    private int _quest = -1;
    private List<int> _cands1 = new List<int>();
    private List<int> _cands2 = new List<int>();
    private List<int> _answers = new List<int>();
    private int _progress;
    private PlayerMode _player_mode;
    private int _wrong_count;
}

}
