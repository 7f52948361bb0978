/*
 * Runs a picture puzzle in rounds: two pieces of a quest picture are hidden, and the player must
 * pick the matching blocks, in order, from four options. Start registers a mode switch and a start
 * action with WisGlobal2. DoStart wires local buttons and web-server messages to Answer, then
 * calls Ask to build and animate a quest, and Wait to open input. Answer and Feedback check each
 * pick against _right_indices and either wait for the second blank or move on, and after five
 * solved quests Finish runs. In Double mode the first blank is answered from a phone and the
 * second with local buttons.
 */
using DG.Tweening;
using static Navigator;
using OTTUtils_1_0;
using static OTTUtils_1_0.WisGlobal2_OTT;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using FenlaBex;

namespace OTT_YiQiPinDa_1_0
{
    public class GameLogic : MonoBehaviour
    {
        /// <summary>
        /// Wait is the only state in which Answer accepts input and the mode switch may change
        /// modes.
        /// </summary>
        enum State { Init, Ask, Wait, Answer, Feedback, Finish };
        enum PlayerMode { Single, Double };

        // Public
        public Transform _blanks;            // Position of quest
        public Transform _ask_bubble;        // Position of ask bubble
        public Transform _options;            // Position of quest options
        public RectTransform _focus_frame;
        public GameObject _tips;
        public GameObject _particles;        // Position of success particles

        /// <summary>
        /// _sprite_blocks and _path_blocks are parallel: block index i picks the option sprite here
        /// and the image path sent to the phone in PushButtons.
        /// </summary>
        public Sprite[] _sprite_blocks;       // 角色组合
        public string[] _path_blocks;        // 角色组合

        public GameObject[] _prefab_quests;  // 图片

        public EmbeddedWebServer _ews;

        // Audio Effects
        public AudioSource _audio_source;
        public AudioClip _ae_ber;
        public AudioClip _ae_kacha;
        public AudioClip _ae_win;
        public AudioClip _ae_right;
        public AudioClip _ae_wrong;

        MultiInputHelper _mih;      // 获取功能模块; 暂按手机触控交互处理
        RowMajorNavi _rmn;          // Navigator; row major navigation for keyboard keys
        IMObject _progress_bar;

        PlayerModeSwitch _player_mode_switch;

        State _state = State.Init;
        int _progress = 0;
        PlayerMode _player_mode = PlayerMode.Single;

        /// <summary>
        /// A rotating queue of quest indices: Ask takes the head and re-appends it, so quests
        /// repeat in the same shuffled order once all have been shown.
        /// </summary>
        List<int> _next_quest;
        int _quest = -1;
        int[] _quest2;
        /// <summary>
        /// Child indices, inside the quest prefab, of the two hidden pieces, in the order they must
        /// be filled.
        /// </summary>
        int[] _blank_indices;

        List<int> _cands = new List<int>();         // 选项各块的位置下标
        /// <summary>
        /// During Ask this first holds block indices into _sprite_blocks and is then remapped to
        /// positions 0..3 within _cands, which is what Answer compares against.
        /// </summary>
        int[] _right_indices = new int[2];      // 正确答案排序(下标) 指向 cands 1,0 对应到 组合的 4 个 块的下标(index)
        List<int> _answers = new List<int>();       // 用户输入序列的下标(index)

        /// <summary>
        /// Counts wrong picks since the quest began or since help was last shown.
        /// </summary>
        int _wrong_count = 0;


        // Start is called before the first frame update
        void Start()
        {
            WisGlobal2.WisSet("Reset");
            _mih = WisGlobal2.WisGet("MultiInputHelper") as MultiInputHelper;
            _rmn = WisGlobal2.WisGet("RowMajorNavi") as RowMajorNavi;
            _progress_bar = WisGlobal2.WisGet("ProgressBar") as IMObject;
            _player_mode_switch = new PlayerModeSwitch
            {
                _ews = _ews,
                CanSwitch = () => _state == State.Wait,
                OnCancel = () =>
                {
                    SyncRMN();
                    // On cancel the cursor returns to the first option.
                    _rmn.SetPos(_options.GetChild(1).GetChild(0));
                },
                OnSingle = () =>
                {
                    _player_mode = PlayerMode.Single;
                    // Choosing a mode resets the stars to zero and starts a new quest at once.
                    _progress = 0;
                    _progress_bar.Do("DoShowStar", _progress);
                    Ask();
                },
                OnDouble = () =>
                {
                    _player_mode = PlayerMode.Double;
                    _progress = 0;
                    _progress_bar.Do("DoShowStar", _progress);
                    Ask();
                }

            };
            WisGlobal2.WisSet("PlayerModeSwitch", _player_mode_switch);
            // DoStart is not run here; it runs when another component invokes the registered
            // "Start" action.
            WisGlobal2.WisSet("Start", new Action(DoStart));
        }

        void DoStart()
        {
            // Fetched again because these entries may be registered only after Start has run.
            _mih = WisGlobal2.WisGet("MultiInputHelper") as MultiInputHelper;
            _rmn = WisGlobal2.WisGet("RowMajorNavi") as RowMajorNavi;
            _ews._simple_handler.AddListener((string s) =>
             {
                 // A null message is treated as a scan and handed to the mode switch instead of an
                 // answer.
                 if (s == null)
                 {
                     _player_mode_switch.OnScan();
                     return;
                 }
                 if (ShouldUsePhone())
                 {
                     try
                     {
                         // The phone sends the option index as text (the op value from
                         // PushButtons); text that does not parse as an int is dropped by the
                         // empty catch.
                         int i = int.Parse(s);
                         Answer(i);
                     }
                     catch (System.Exception)
                     {

                     }
                 }
             });
            for (int i = 0; i < 4; ++i)
            {
                // The copy gives each listener its own index; the shared loop variable would be 4
                // by the time any button is clicked.
                int j = i;
                _options.GetChild(1).GetChild(i).GetComponent<Button>().onClick.AddListener(() =>
                 {
                     if (!ShouldUsePhone())
                     {
                         Answer(j);
                     }
                 });
            }
            // Shuffles the quest indices by sorting them on random keys.
            _next_quest = Enumerable.Range(0, _prefab_quests.Length).OrderBy(x => UnityEngine.Random.value).ToList();
            _progress_bar.Do("DoShowStar", _progress);
            SyncViews();
            SyncRMN();
            Ask();
        }

        void Ask()
        {
            _state = State.Ask;
            // Example: queue [2,0,1] gives quest 2 and becomes [0,1,2].
            _quest = _next_quest.First();
            _next_quest.RemoveAt(0);
            _next_quest.Add(_quest);
            {
                List<int> ci = Enumerable.Range(0, _prefab_quests[_quest].transform.childCount)
                    .OrderBy(x => UnityEngine.Random.value).ToList();
                // 前两个作为题目使用，需要确保不是同一个图片
                Sprite s0 = _prefab_quests[_quest].transform.GetChild(ci[0]).GetComponent<Image>().sprite;
                // Drops candidates whose sprite equals the first piece's, so both blanks show
                // different sprites and map to different blocks.
                while (_prefab_quests[_quest].transform.GetChild(ci[1]).GetComponent<Image>().sprite == s0)
                {
                    ci.RemoveAt(1);
                }
                _blank_indices = ci.Take(2).ToArray();
                // 前两个作为题目使用
                List<Sprite> ss = _blank_indices.Select(i =>
                    _prefab_quests[_quest].transform.GetChild(i).GetComponent<Image>().sprite).ToList();
                // 告知前两个图片(答案)对应的几个 block 的[下标]
                for (int i = 0; i < _sprite_blocks.Length; ++i)
                {
                    // If a sprite appears more than once in _sprite_blocks, the last matching
                    // block index is kept.
                    int j = ss.IndexOf(_sprite_blocks[i]);
                    if (j >= 0)
                    {
                        _right_indices[j] = i;
                    }
                }
                // 生成选项组合，确保前两个块被包含
                _cands = Tools.RandomSubsetWithValidElements(Enumerable.Range(0, _sprite_blocks.Length),
                    (i) => _right_indices.Contains(i), 4, 2);

                // 告知答案在选项组合中的位置(下标), 这个很重要！！！
                _right_indices[0] = _cands.IndexOf(_right_indices[0]);
                _right_indices[1] = _cands.IndexOf(_right_indices[1]);
            }
            _answers.Clear();
            // Called after _cands is rebuilt so the phone shows the current four options.
            PushButtons();
            _wrong_count = 0;
            SyncViews();

            Sequence group = DOTween.Sequence();
            // The board copy has its two blank pieces hidden; the bubble gets an unaltered copy at
            // 0.8 scale.
            Tools.RemoveAllChildren(_blanks);
            Transform q = Instantiate(_prefab_quests[_quest], _blanks, false).transform;
            q.GetChild(_blank_indices[0]).gameObject.SetActive(false);
            q.GetChild(_blank_indices[1]).gameObject.SetActive(false);
            // The bubble keeps its first child and replaces the earlier quest copy at index 1.
            if (_ask_bubble.childCount > 1)
            {
                Destroy(_ask_bubble.GetChild(1).gameObject);
            }
            Instantiate(_prefab_quests[_quest], _ask_bubble, false).transform.localScale *= 0.8f;
            // Starting from scale zero lets the tweens grow the board, then the bubble, then each
            // option in turn.
            q.localScale = Vector3.zero;
            _ask_bubble.localScale = Vector3.zero;
            // 出题
            group.Append(q.DOScale(1, 0.4f).SetEase(Ease.OutBack));
            group.Append(_ask_bubble.DOScale(1, 0.4f).SetEase(Ease.OutBack));

            // Each option has a background image (child 0) and the pickable piece (child 1); both
            // are reset because correct picks hide the piece and disable the button.
            for (int i = 0; i < 4; ++i)
            {
                // 选项
                Image img = _options.GetChild(1).GetChild(i).GetChild(1).GetComponent<Image>();
                img.sprite = _sprite_blocks[_cands[i]];
                img.SetNativeSize();
                img.gameObject.SetActive(true);
                img.transform.parent.GetComponent<Button>().interactable = true;
                _options.GetChild(1).GetChild(i).localScale = Vector3.zero;
                group.Append(_options.GetChild(1).GetChild(i).DOScale(1, 0.2f).SetEase(Ease.OutBack));
                // 魔性动画用图片
                Image bg = _options.GetChild(1).GetChild(i).GetChild(0).GetComponent<Image>();
                bg.sprite = _sprite_blocks[_cands[i]];
                bg.SetNativeSize();
            }
            // Input opens only here, once every option has appeared; until then the state stays
            // Ask and Answer ignores clicks.
            group.AppendInterval(0);
            group.AppendCallback(() =>
            {
                Wait(true);
            });
        }

        void Wait(bool move_cursor = false)
        {
            _state = State.Wait;
            SyncViews();
            SyncRMN();
            if (move_cursor)
            {
                _rmn.SetPos(_options.GetChild(1).GetChild(0));
            }
        }

        void Answer(int index)
        {
            // Picks that arrive during animations or outside a quest are ignored.
            if (_state != State.Wait)
            {
                return;
            }
            _state = State.Answer;
            // _answers.Count selects the blank: with _right_indices [3,1], the first pick must be
            // option 3 and the second option 1.
            Feedback(index == _right_indices[_answers.Count], index);
        }

        void Feedback(bool is_right, int index)
        {
            _state = State.Feedback;
            SyncViews();
            Sequence group = DOTween.Sequence();
            _audio_source.PlayOneShot(is_right ? _ae_right : _ae_wrong);
            if (is_right)
            {
                SyncRMN();
                // A correct piece flies to its blank, then the option is disabled and the real
                // piece in the board is shown.
                Transform src = _options.GetChild(1).GetChild(index);
                Transform tgt = _blanks.GetChild(0).GetChild(_blank_indices[_answers.Count]);
                group.Append(src.GetChild(1).DOMove(tgt.position, 0.5f));
                group.AppendCallback(() =>
                {
                    src.GetComponent<Button>().interactable = false;
                    src.GetChild(1).gameObject.SetActive(false);
                    src.GetChild(1).localPosition = Vector3.zero;
                    tgt.gameObject.SetActive(true);
                });
                group.Append(Tools.DOShakeScale(tgt, 0.4f, 0.1f));
                group.AppendInterval(1);
                // 第二块答案需等动画
                if (_answers.Count > 0)
                {
                    group.Append(_audio_source.DOPlayAudio(_ae_win));
                    group.AppendCallback(() =>
                    {
                        _particles.SetActive(false);
                        _particles.SetActive(true);
                    });
                    group.AppendInterval(2);
                }
                group.AppendCallback(() =>
                {
                    // The answer is recorded only after the animations, so _answers.Count still
                    // points at the current blank while the tweens run.
                    _answers.Add(index);
                    if (_answers.Count == 2)
                    {
                        _progress++;
                        _progress_bar.Do("DoShowStar", _progress);
                        // Five solved quests end the game; otherwise a new quest is asked.
                        if (_progress >= 5)
                        {
                            // 完成
                            Finish();
                        }
                        else
                        {
                            // 下一个问题
                            Ask();
                        }
                    }
                    else
                    {
                        // In Double mode the cursor jumps to the first option for the player using
                        // local buttons; in Single mode it stays where it was.
                        Wait(_player_mode == PlayerMode.Double);
                    }
                });
            }
            else
            {
                group.Append(_options.GetChild(1).GetChild(index).DOShakeRotZ(0.5f, 5, 2));
                _wrong_count++;
                // On the fourth wrong pick the counter resets and the "help" action runs; input
                // reopens only in its callback.
                if (_wrong_count >= 4)
                {
                    _wrong_count = 0;
                    group.AppendCallback(() =>
                    {
                        WisGlobal2.WisDo("help", null, (object o) =>
                         {
                             Wait(false);
                         });
                    });
                }
                else
                {
                    group.AppendCallback(() =>
                    {
                        Wait(false);
                    });
                }
            }
        }

        void Finish()
        {
            _state = State.Finish;
            Sequence group = DOTween.Sequence();
            // A one-second pause before the host's "finish" action is invoked.
            group.AppendInterval(1);
            group.AppendCallback(() =>
            {
                WisGlobal2.WisDo("finish");
            });
        }

        void SyncViews()
        {
            if (_state == State.Wait)
            {
                // In Wait the focus frame takes the position and size of the blank to fill next.
                RectTransform rt = _blanks.GetChild(0).GetChild(_blank_indices[_answers.Count]) as RectTransform;
                _focus_frame.transform.position = rt.position;
                _focus_frame.sizeDelta = rt.sizeDelta;
                _focus_frame.GetComponent<FrameFocus>().Show = true;
            }
            else
            {
                _focus_frame.GetComponent<FrameFocus>().Show = false;
            }
            // The tips show only while the phone is the one expected to answer.
            _tips.SetActive(ShouldUsePhone());
        }

        void SyncRMN()
        {
            // Navigation targets are rebuilt from scratch on every call, and outside Wait they
            // stay empty.
            _rmn._targets.Clear();
            if (_state == State.Wait)
            {
                // 默认填入手机无法使用时的 navi 内容，手机可以工作时清空
                foreach (Transform t in _player_mode_switch._transforms)
                {
                    _rmn._targets.Add(t);
                }
                // Local options are navigable only when the phone is not the one answering.
                if (!ShouldUsePhone())
                {
                    foreach (Transform t in _options.GetChild(1))
                    {
                        _rmn._targets.Add(t);
                    }
                }
            }
            _rmn.SuperAutoNavi();
            // The navigator is disabled when it has no targets.
            _rmn.enabled = _rmn._targets.Count > 0;
        }

        bool CanUsePhone()
        {
            // Only the first blank can be answered from the phone.
            return _state == State.Wait && _answers.Count < 1;
        }

        bool ShouldUsePhone()
        {
            return _player_mode == PlayerMode.Double && CanUsePhone();
        }

        void PushButtons()
        {
            // Each option becomes an image button whose op is its position in _cands, the text the
            // web-server handler parses back into an Answer index.
            EmbeddedWebServer.ButtonsConfig bc = new EmbeddedWebServer.ButtonsConfig
            {
                buttons = Enumerable.Range(0, _cands.Count).Select(i => new EmbeddedWebServer.ButtonInfo
                {
                    type = "image",
                    url = string.Format("jimu/{0}", _path_blocks[_cands[i]]),
                    op = i.ToString()
                }).ToArray()
            };
            _ews.pushEvent(JsonMapper_1_0.JsonMapper.ToJson(bc));
        }

    }
}
