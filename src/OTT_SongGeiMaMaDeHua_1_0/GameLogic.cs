/*
 * Runs a five-step shopping quiz in which the player rebuilds a gift model by buying its bottle
 * first and then four flowers, each priced as the sum of three coins. Start registers the player
 * mode switch and a start action. DoStart listens for phone messages and calls WaitAsk, which
 * either waits for a phone pick in two-player mode or asks a random model at once. Ask builds
 * three priced options and the coin display, then Wait turns on cursor navigation. Answer and
 * Feedback either reveal one model part and advance _progress or return to Wait, and Finish runs
 * after the fifth correct answer. The _state field decides when clicks, phone input, mode
 * switching and navigation targets are accepted.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using static Navigator;
using OTTUtils_1_0;
using UnityEngine;
using UnityEngine.UI;
using FenlaBex;
using UnityEngine.Events;

namespace OTT_SongGeiMaMaDeHua_1_0
{
    public class GameLogic : MonoBehaviour
    {
        public GameObject[] _prefab_models;
        public Sprite[] _sprite_bottles;
        public Sprite[] _sprite_flowers;
        public Sprite[] _sprite_cashes;
        public int[] _value_cashes;
        public GameObject _particle;
        public GameObject _prefab_option;
        public Transform _options;
        public Transform _cashes;
        public Transform _target;
        public Transform _center;
        public EmbeddedWebServer _ews;
        public AudioSource _audio_source;
        public AudioClip _ae_ber;
        public AudioClip _ae_right;
        public AudioClip _ae_wrong;
        public AudioClip _audio_bonus;
        MultiInputHelper _mih;
        RowMajorNavi _rmn;
        IMObject _progress_bar;
        WisGlobal2_OTT.PlayerModeSwitch _player_mode_switch;
        ParentPanel _player_parent_panel;
        /// <summary>
        /// Rows 0 to 2 belong to bottle sprites by their position in _sprite_bottles, and rows from
        /// 3 up belong to flower sprites by their position plus 3. Each row holds three coin values
        /// whose sum is the correct price, e.g. row 0 gives 10+20+20 = 50.
        /// </summary>
        static int[,] PRICES = new int[,]
        {
            { 10, 20, 20 }, { 5, 10, 20 }, { 5, 5, 10 },
            { 1, 5, 10 }, { 1, 1, 5 }, { 1, 1, 10 }, { 1, 5, 5 }
        };
        State _state = State.Init;
        PlayerMode _player_mode = PlayerMode.Single;
        /// <summary>
        /// Counts correct answers on the current model: 0 means the bottle is being asked, 1 to 4
        /// mean flowers, and 5 ends the game.
        /// </summary>
        int _progress;
        int _quest;
        List<int> _next_quest;
        List<int> _cands;
        /// <summary>
        /// Index among the three options that holds both the correct sprite and the correct total.
        /// </summary>
        int _right_blank;
        int _wrong_count;

        void Start()
        {
            WisGlobal2.WisSet("Reset", null);
            //// singletons ////
            _mih = WisGlobal2.WisGet("MultiInputHelper") as MultiInputHelper;
            _rmn = WisGlobal2.WisGet("RowMajorNavi") as RowMajorNavi;
            _progress_bar = WisGlobal2.WisGet("ProgressBar") as IMObject;
            //// player mode switch ////
            _player_mode_switch = new WisGlobal2_OTT.PlayerModeSwitch
            {
                _ews = this._ews,
                CanSwitch = () => _state == State.WaitAsk || _state == State.Wait,
                OnCancel = () =>
                {
                    // Rebuilds the navigation targets after the switch closes, and while answering
                    // puts the cursor back on the first option.
                    SyncRMN();
                    if (_state == State.Wait)
                        _rmn.SetPos(_options.GetChild(0));
                },
                OnSingle = () =>
                {
                    _player_mode = PlayerMode.Single;
                    // Changing mode restarts the current model from its first step.
                    _progress = 0;
                    _progress_bar.Do("DoShowStar", _progress);
                    WaitAsk();
                },
                OnDouble = () =>
                {
                    _player_mode = PlayerMode.Double;
                    _progress = 0;
                    _progress_bar.Do("DoShowStar", _progress);
                    WaitAsk();
                }
            };
            WisGlobal2.WisSet("PlayerModeSwitch", _player_mode_switch);
            _player_parent_panel = WisGlobal2.WisGet("PlayerParentPanel") as ParentPanel;
            _player_parent_panel._ews = _ews;
            //// register the start action ////
            WisGlobal2.WisSet("Start", (System.Action)DoStart);
        }

        void DoStart()
        {
            //// start listening from phone ////
            _ews._simple_handler.AddListener((string s) =>
            {
                // A null message re-sends the picture buttons and forwards to the mode switch's
                // OnScan.
                if (s == null)
                {
                    PushButtons();
                    _player_mode_switch.OnScan();
                    return;
                }
                // Other messages are accepted only in two-player mode during WaitAsk. The text is
                // parsed as a model index matching the op set in PushButtons, and non-numeric text
                // throws and is dropped in the catch, leaving the state unchanged.
                if (ShouldUsePhone())
                {
                    try
                    {
                        var n = int.Parse(s);
                        Ask(n);
                    }
                    catch (System.Exception)
                    {

                    }
                }
            });
            WaitAsk();
        }

        void WaitAsk()
        {
            _state = State.WaitAsk;
            //// ui ////
            SyncViews();
            Tools.RemoveAllChildren(_target);
            Tools.RemoveAllChildren(_options);
            foreach (Transform x in _cashes)
            {
                // Child 0 of _cashes stays visible; children 1 to 3 are the coin slots that Ask
                // fills and pops in.
                if (x.GetSiblingIndex() > 0)
                {
                    x.localScale = Vector3.zero;
                }
            }
            //// 双人模式, 那么得让守护工具人开始自动导航 ////
            if (_player_mode == PlayerMode.Double)
            {
                SyncRMN();
                _rmn.SetPos(0, 0);
                _progress = 0;
                _progress_bar.Do("DoShowStar", -1);
                PushButtons();
            }
            else
            {
                Ask(-1); //// 传入 -1, 意味着 ask 模块会随机选择一个题目 ////
            }
        }


        void Ask(int quest = -1)
        {
            // Leaving WaitAsk makes ShouldUsePhone false, so later phone picks are ignored until
            // the next WaitAsk.
            _state = State.Ask;

            if (_progress == 0)
            {
                this._quest = quest;
                // Only the first step uses the requested model. With five prefabs, for example,
                // both 7 and -1 fall back to a random model.
                if (this._quest < 0 || this._quest >= _prefab_models.Length)
                {
                    this._quest = Random.Range(0, _prefab_models.Length);
                }
                Tools.RemoveAllChildren(_target);
                var model = GameObject.Instantiate(_prefab_models[this._quest], _target);
                // All model parts start hidden; Feedback reveals one part per correct answer.
                foreach (Transform x in model.transform)
                {
                    x.gameObject.SetActive(false);
                }
            }
            int price_index = -1;
            List<Sprite> blanks;
            if (_progress == 0)
            {
                // Child 4 holds the bottle. The first step shuffles every bottle sprite, and the
                // options use the first three entries.
                var sp = _prefab_models[this._quest].transform.GetChild(4).GetComponent<Image>().sprite;
                blanks = _sprite_bottles
                    .OrderBy(x => Random.value)
                    .ToList();
                _right_blank = blanks.IndexOf(sp);
                price_index = _sprite_bottles.ToList().IndexOf(sp);
            }
            else
            {
                // Step n asks for the flower held in child n-1 of the model prefab.
                var sp = _prefab_models[this._quest].transform.GetChild(_progress - 1).GetComponent<Image>().sprite;
                blanks = Tools.RandomSubsetWithValidElements(_sprite_flowers, x => x == sp, 3, 1, -1);
                _right_blank = blanks.IndexOf(sp);
                // The offset of 3 skips the bottle rows of PRICES.
                price_index = _sprite_flowers.ToList().IndexOf(sp) + 3;
            }
            int[] cashes = Enumerable.Range(0, 3).Select(x => PRICES[price_index, x]).ToArray();
            // Each coin value is looked up in _value_cashes to find the sprite drawn for it.
            var cashes_indices = cashes.Select(x => _value_cashes.ToList().IndexOf(x)).ToArray();
            // Decoy totals come from 1 to 99 with the correct sum excluded, so no decoy can equal
            // it. The correct sum then overwrites slot _right_blank: with sum 50 and right blank
            // 1, draws [37, 12, 82] become [37, 50, 82].
            var values = Enumerable.Range(1, 99)
                .Where(x => x != cashes.Sum())
                .OrderBy(x => Random.value)
                .Take(3)
                .ToList();
            values[_right_blank] = cashes.Sum();

            // The wrong-answer count restarts for every new question.
            _wrong_count = 0;

            //// ui ////
            SyncViews();
            Tools.RemoveAllChildren(_options);
            foreach (Transform x in _cashes)
            {
                if (x.GetSiblingIndex() > 0)
                {
                    x.localScale = Vector3.zero;
                }
            }
            var seq = DOTween.Sequence();
            for (int i = 0; i < 3; i++)
            {
                var option = GameObject.Instantiate(_prefab_option, _options).transform;
                // Each listener captures its own copy of the index; capturing i directly would
                // give every button the final value 3.
                int ii = i;
                option.GetComponentInChildren<Button>().onClick.AddListener(() => { Answer(ii); });
                option.GetChild(0).GetComponent<Image>().sprite = blanks[i];
                option.GetChild(0).GetComponent<Image>().SetNativeSize();
                option.GetChild(1).GetChild(1).GetComponent<Text>().text = values[i].ToString();
                option.GetChild(0).localScale = Vector3.zero;
                option.GetChild(1).localScale = Vector3.zero;
                // Append followed by Join makes each option's sprite and price pop in together,
                // and the next option starts only after the previous one.
                seq.Append(option.GetChild(0).DOScale(1, 0.3f).SetEase(Ease.OutBack));
                seq.Join(option.GetChild(1).DOScale(1, 0.3f).SetEase(Ease.OutBack));
                seq.Join(Tools.DOPlayAudio(_audio_source, _ae_ber, 0));
            }
            // The three coins pop in together after all options have appeared.
            seq.Append(Tools.DOPlayAudio(_audio_source, _ae_ber, 0));
            for (int i = 0; i < 3; i++)
            {
                var cash = _cashes.GetChild(i + 1);
                cash.GetChild(0).GetComponent<Image>().sprite = _sprite_cashes[cashes_indices[i]];
                seq.Join(cash.DOScale(1, 0.3f).SetEase(Ease.OutBack));
            }
            seq.AppendCallback(() =>
            {
                // Wait runs only after every animation ends, so Answer ignores clicks made during
                // the pop-in.
                Wait(true);
            });
        }

        void Wait(bool set_cursor = false)
        {
            _state = State.Wait;
            SyncViews();
            SyncRMN();
            //// set the rmn's current pos ////
            if (set_cursor)
            {
                // The cursor is reset only for a new question; after a wrong answer Wait() leaves
                // it where it was.
                _rmn.SetPos(_options.GetChild(0));
            }
        }

        void Answer(int index)
        {
            // Drops clicks outside Wait, such as a second click during a feedback animation.
            if (_state != State.Wait) return;
            _state = State.Answer;
            Feedback(_right_blank == index, index);
        }

        void Feedback(bool is_right, int index)
        {
            _state = State.Feedback;
            var seq = DOTween.Sequence();
            if (is_right)
            {
                SyncViews();
                // In the Feedback state SyncRMN empties the targets, so navigation stays off while
                // the animation runs.
                SyncRMN();
                _audio_source.PlayOneShot(_ae_right);
                seq.Append(_options.GetChild(index).DOScale(0, 0.3f).SetEase(Ease.InBack));
                seq.Join(_options.GetChild(index).GetChild(0).DOScale(0, 0.3f).SetEase(Ease.InBack));
                seq.Join(_options.GetChild(index).GetChild(1).DOScale(0, 0.3f).SetEase(Ease.InBack));
                seq.AppendCallback(() =>
                {
                    // (_progress + 4) % 5 maps step 0 to child 4, the bottle, and steps 1 to 4 to
                    // children 0 to 3. These are the same children Ask read its sprites from.
                    _target.GetChild(0).GetChild((_progress + 4) % 5).gameObject.SetActive(true);
                });
                seq.Append(Tools.DOShakeScale(_target.GetChild(0).GetChild((_progress + 4) % 5), 0.4f, 0.1f, 0f, 0.5f));
                seq.AppendCallback(() =>
                {
                    //// progress ++ ////
                    _progress += 1;
                    _progress_bar.Do("DoShowStar", _progress);
                    // The fifth correct answer completes the model.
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
                _audio_source.PlayOneShot(_ae_wrong);
                seq.Append(Tools.DOShakeRotZ(_options.GetChild(index), 0.5f, 5f, 2f));
                seq.AppendInterval(0.1f);
                _wrong_count += 1;
                // On the fourth wrong answer to the same question, the counter resets and the
                // global help action runs. Wait resumes only when that action calls back.
                if (_wrong_count >= 4)
                {
                    _wrong_count = 0;
                    seq.AppendCallback(() =>
                    {
                        WisGlobal2.WisDo("help", null, o => { Wait(); });
                    });
                }
                else
                {
                    //// back to Wait ////
                    seq.AppendCallback(() =>
                    {
                        Wait();
                    });
                }
            }
        }

        void Finish()
        {
            _state = State.Finish;
            var seq = DOTween.Sequence();
            foreach (Transform option in _options)
            {
                // Joining into an empty sequence makes all options shrink at the same time.
                seq.Join(option.GetChild(0).DOScale(0, 0.3f).SetEase(Ease.InBack));
                seq.Join(option.GetChild(1).DOScale(0, 0.3f).SetEase(Ease.InBack));
            }
            seq.Append(_cashes.DOScale(0, 0.3f).SetEase(Ease.InBack));
            seq.AppendCallback(() =>
            {
                // Turning the particle object off and then on restarts it even if it is already
                // active.
                _particle.SetActive(false);
                _particle.SetActive(true);
            });
            seq.Append(_target.GetChild(0)
                .DOMove(_center.position, 1).SetEase(Ease.InOutSine));
            seq.Join(_target.GetChild(0)
                .DOScale(1.4f, 1));
            seq.Join(Tools.DOPlayAudio(_audio_source, _audio_bonus, 0));
            seq.AppendInterval(2);
            // After a two-second pause, control passes to the global finish action.
            seq.AppendCallback(() => { WisGlobal2.WisDo("finish", null, null); });
        }

        /// <summary>
        /// The parent panel is shown only when the phone may choose a model, that is, in two-player
        /// mode during WaitAsk.
        /// </summary>
        void SyncViews()
        {
            //// could use phone ////
            _player_parent_panel.gameObject.SetActive(ShouldUsePhone());
        }

        void SyncRMN()
        {
            // Navigation targets exist only in Wait, and the mode switch also while waiting for the
            // parent's choice; in any other state the list stays empty and navigation is switched
            // off.
            _rmn._targets.Clear();
            if (_state == State.Wait || _state == State.WaitAsk)
            {
                //// setting ////
                foreach (Transform x in _player_mode_switch._transforms)
                {
                    _rmn._targets.Add(x);
                }
                //// ans ////
                if (_state == State.Wait)
                {
                    foreach (Transform x in _options)
                    {
                        _rmn._targets.Add(x);
                    }
                }
            }
            _rmn.SuperAutoNavi(10f);
            // With no targets, the navigation component is disabled.
            _rmn.enabled = _rmn._targets.Count > 0;
        }

        //// check if could allow phone to answer a question ////
        bool CanUsePhone()
        {
            // A phone pick is allowed only during WaitAsk.
            return _state == State.WaitAsk;
        }

        bool ShouldUsePhone()
        {
            return _player_mode == PlayerMode.Double && CanUsePhone();
        }


        void PushButtons()
        {
            var cfg = new EmbeddedWebServer.ButtonsConfig();
            cfg.style = "b4x6";
            // One button is made per model. Its op is the 0-based index that comes back through
            // the listener as Ask's quest, while the image file names count from 1.
            cfg.buttons = Enumerable.Range(0, _prefab_models.Length).Select(i =>
                new EmbeddedWebServer.ButtonInfo
                {
                    type = "image",
                    url = $"maihua/model{i + 1}.png",
                    op = i.ToString()
                })
                .ToArray();
            _ews.pushEvent(JsonMapper_1_0.JsonMapper.ToJson(cfg));
        }

        enum PlayerMode
        {
            Single,
            Double
        }

        enum State
        {
            Init, WaitAsk, Ask, Wait, Answer, Feedback, Finish
        }
    }
}
