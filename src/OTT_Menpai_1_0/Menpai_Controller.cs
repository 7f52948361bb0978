/*
 * Runs a neighbour-number quiz: each round picks a middle number, shows it on the centre of three
 * houses, and the player fills the two outer houses from four offered options. Start publishes the
 * player-mode switch and a "Start" action through WisGlobal2, and DoStart wires phone input before
 * the first Ask. Ask, Wait, Answer and Feedback then loop through the shared _state, _results and
 * _answers, with DOTween callbacks advancing each step. Five right rounds lead to Finish. In
 * double mode the first answer must come from the phone and the second from the on-screen buttons.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using JsonMapper_1_0;
using DG.Tweening;
using FenlaBex;
using OTTUtils_1_0;


namespace OTT_Menpai_1_0
{
    public class Menpai_Controller : MonoBehaviour
    {
        public Transform _houses;
        public GameObject[] _prefab_houses;
        public Transform _options;
        public GameObject _prefab_option;
        public GameObject _tips;

        public EmbeddedWebServer _ews;
        public AudioSource _audio_source;

        public AudioClip _ae_ber;
        public AudioClip _ae_kacha;
        public AudioClip _ae_right;
        public AudioClip _ae_wrong;

        public GameObject effect;

        MultiInputHelper _mih;
        RowMajorNavi _rmn;
        Navigator.IMObject _progress_bar;
        WisGlobal2_OTT.PlayerModeSwitch _player_mode_switch;

        /// <summary>
        /// Recent middle numbers, newest first. Ask trims the list to five before excluding them,
        /// so the next question avoids the last five picks.
        /// </summary>
        List<int> _prev_quests = new List<int>();
        /// <summary>
        /// Middle number of the current round, -1 until the first Ask.
        /// </summary>
        int _quest = -1;
        /// <summary>
        /// Four option values in display order; index i matches child i of _options.
        /// </summary>
        List<int> _answers = new List<int>();

        /// <summary>
        /// Count of correctly solved rounds, shown as stars; reaching 5 ends the game.
        /// </summary>
        int _progress;

        enum State { Init, Ask, Wait, Answer, Feedback, Finish };
        State _state = State.Init;

        enum PlayerMode { Single, Double };
        PlayerMode _player_mode;

        /// <summary>
        /// Values placed so far this attempt; count 0 targets house 0, later answers target house
        /// 2.
        /// </summary>
        List<int> _results = new List<int>();

        /// <summary>
        /// Wrong attempts on the current question; Ask resets it, and the fourth miss triggers help
        /// and resets it as well.
        /// </summary>
        int _wrong_count = 0;

        void Start()
        {
            // Scene Init
            WisGlobal2.WisSet("Reset", null);

            // Assign Handles
            _mih = WisGlobal2.WisGet("MultiInputHelper") as MultiInputHelper;
            // _rmn must be set before the mode-switch callbacks or SyncRMN run, since both
            // dereference it.
            _rmn = WisGlobal2.WisGet("RowMajorNavi") as RowMajorNavi;
            _progress_bar = WisGlobal2.WisGet("ProgressBar") as Navigator.IMObject;

            // Components

            _player_mode_switch = new WisGlobal2_OTT.PlayerModeSwitch()
            {
                _ews = _ews,
                CanSwitch = () => { return _state == State.Wait; },
                OnCancel = () => { SyncRMN(); _rmn.SetPos(_options.GetChild(0)); },
                OnSingle = () => { _player_mode = PlayerMode.Single; _progress = 0; _progress_bar.Do("DoShowStar", _progress); Ask(); },
                OnDouble = () => { _player_mode = PlayerMode.Double; _progress = 0; _progress_bar.Do("DoShowStar", _progress); Ask(); }
            };

            WisGlobal2.WisSet("PlayerModeSwitch", _player_mode_switch);

            WisGlobal2.WisSet("Start", new System.Action(DoStart));
        }

        void DoStart()
        {
            // A null message is treated as a scan request. Any other message is parsed as an
            // answer only while the phone owns the first answer; non-numeric text and values not
            // on offer are ignored.
            _ews._simple_handler.AddListener(s =>
            {
                if (s == null)
                {
                    _player_mode_switch.OnScan();
                }
                else if (ShouldUsePhone())
                {
                    try
                    {
                        int v = int.Parse(s);
                        if (_answers.Contains(v))
                            Answer(v);
                    }
                    catch (System.Exception) { }
                }
            });

            _progress_bar.Do("DoShowStar", _progress);
            SyncViews();

            Ask();
        }

        void Ask()
        {
            //Next round init
            _state = State.Ask;

            //First : Question
            _prev_quests = _prev_quests.Take(5).ToList();
            // Range(2, 8) yields 2..9, so both neighbours stay within 1..10. With at most five
            // excluded, at least three candidates remain.
            HashSet<int> cands = new HashSet<int>(Enumerable.Range(2, 8));
            cands.ExceptWith(_prev_quests);

            _quest = cands.OrderBy(x => Random.value).ElementAt(0);
            _prev_quests.Insert(0, _quest);

            //Second : Answers
            _answers.Clear();
            _answers.Add(_quest - 1);
            _answers.Add(_quest + 1);

            cands = new HashSet<int>(Enumerable.Range(1, 10));
            cands.ExceptWith(_answers);
            // The distractors exclude only the two correct neighbours, so the middle number itself
            // can appear as a wrong option. Example: quest 6 gives 5 and 7 plus two from
            // {1,2,3,4,6,8,9,10}, all shuffled.
            _answers = _answers.Concat(cands.OrderBy(x => Random.value).Take(2)).OrderBy(x => Random.value).ToList();

            _ews.pushEvent(JsonMapper.ToJson(_answers));


            //Cleanup
            _results.Clear();
            _wrong_count = 0;

            SyncViews();

            //Ask
            float start_delta = 0.15f;

            // Destroy takes effect at the end of the frame. The child indices used later are read
            // only in tween callbacks, after the old objects are gone.
            foreach (Transform h in _houses)
            {
                Destroy(h.gameObject);
            }

            foreach (Transform o in _options)
            {
                Destroy(o.gameObject);
            }

            //Houses
            int[] hs = Enumerable.Range(0, _prefab_houses.Length).OrderBy(x => Random.value).Take(3).ToArray();

            Sequence seq_home = DOTween.Sequence();
            for (int i = 0; i < 3; ++i)
            {
                // Houses use three distinct random prefabs. They are labelled quest-1, quest and
                // quest+1, but only the middle label is visible.
                GameObject inst_h = Instantiate(_prefab_houses[hs[i]], _houses);
                Text t = inst_h.GetComponentInChildren<Text>();
                t.text = (_quest - 1 + i).ToString();

                if (i != 1)
                {
                    t.transform.localScale = Vector3.zero;
                }

                inst_h.transform.localScale = Vector3.one * 0.1f;

                Sequence seq_one_home = DOTween.Sequence();
                // Items start staggered by 0.15 s, e.g. the fourth option starts at 0.45 s and
                // ends at 0.95 s. Joining them all means Wait runs after the last pop-in.
                seq_one_home.AppendInterval(start_delta * i);
                seq_one_home.Append(inst_h.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack));
                seq_one_home.Join(_audio_source.DOPlayAudio(_ae_ber, 0f));

                seq_home.Join(seq_one_home);
            }

            //Options
            for (int i = 0; i < 4; ++i)
            {
                int answer = _answers[i];

                GameObject inst_o = Instantiate(_prefab_option, _options);
                Text t = inst_o.GetComponentInChildren<Text>();
                t.text = answer.ToString();

                Button btn = inst_o.GetComponentInChildren<Button>();
                btn.onClick.AddListener(() =>
                {
                    // Buttons are ignored while the phone is expected to give the first
                    // double-mode answer.
                    if (!ShouldUsePhone())
                    {
                        Answer(answer);
                    }
                });


                inst_o.transform.localScale = Vector3.one * 0.1f;

                Sequence seq_one_option = DOTween.Sequence();
                seq_one_option.AppendInterval(start_delta * i);
                seq_one_option.Append(inst_o.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack));

                seq_home.Join(seq_one_option);
            }

            //Wait
            seq_home.AppendCallback(() =>
            {
                Wait(true);
            });
        }

        void ReAsk()
        {
            //Next round init
            _state = State.Ask;

            //Cleanup
            _results.Clear();
            // i takes only 0 and 2, hiding the two outer house labels and leaving the given middle
            // number visible.
            for (int i = 0; i < 3; i += 2)
            {
                _houses.GetChild(i).GetComponentInChildren<Text>().transform.localScale = Vector3.zero;
            }
            foreach (Transform o in _options)
            {
                // Child 1 is the moving label that Answer shrinks to zero; restoring it makes each
                // option usable again.
                o.GetChild(1).localScale = Vector3.one;
                o.GetComponentInChildren<Button>().interactable = true;
            }

            Wait(true);
        }

        void Wait(bool set_cursor = false)
        {
            _state = State.Wait;
            // Highlights the house the next answer will fill: house 0 before any answer, house 2
            // after one.
            _houses.GetChild(_results.Count == 0 ? 0 : 2).GetComponentInChildren<FrameFocus>().Show = true;

            SyncViews();
            SyncRMN();

            if (set_cursor)
            {
                _rmn.SetPos(_options.GetChild(0));
            }
        }

        void Answer(int value)
        {
            // Guards against double input: phone and button presses are both dropped unless the
            // game is waiting.
            if (_state != State.Wait)
            {
                return;
            }

            //Do Answer
            _state = State.Answer;

            //Save Result
            _results.Add(value);

            SyncViews();
            SyncRMN();

            //Move
            int index = _answers.IndexOf(value);
            // IndexOf finds the first match. The four options are distinct, so this is the clicked
            // option.
            Transform src = _options.GetChild(index).GetChild(1);
            int tgt_index = _results.Count < 2 ? 0 : 2;
            Transform tgt = _houses.GetChild(tgt_index).GetComponentInChildren<Text>().transform;
            tgt.GetComponent<Text>().text = value.ToString();

            Sequence seq_anser = DOTween.Sequence();

            _audio_source.PlayOneShot(_ae_ber);
            // Converts the target label's world position into the option's parent space, so the
            // label flies onto the house.
            seq_anser.Append(src.DOLocalMove(src.parent.InverseTransformPoint(tgt.TransformPoint(Vector3.zero)), 0.5f));
            seq_anser.AppendCallback(() =>
            {
                _houses.GetChild(tgt_index).GetComponentInChildren<FrameFocus>().Show = false;

                _options.GetChild(index).GetComponentInChildren<Button>().interactable = false;

                // Snaps the flown label back and hides it, while the house's own label is shown
                // with the chosen value.
                src.transform.localPosition = Vector3.zero;
                src.transform.localScale = Vector3.zero;
                tgt.localScale = Vector3.one;

                Sequence seq_anim = DOTween.Sequence();
                seq_anim.Append(tgt.parent.DOShakeScale(0.5f, 0.1f, 0f, 0.5f));
                seq_anim.Join(_audio_source.DOPlayAudio(_ae_kacha, 0f));

                if (_results.Count == 1)
                {
                    seq_anim.AppendCallback(() =>
                    {
                        // After the first answer the cursor is reset only in double mode, where
                        // the second player now starts on the buttons.
                        Wait(_player_mode == PlayerMode.Double);
                    });
                }
                else
                {
                    seq_anim.AppendInterval(1f);
                    seq_anim.AppendCallback(() =>
                    {
                        // Order does not matter: {5,7} is right for quest 6 whether 5 or 7 was
                        // placed first.
                        bool is_right = _results[0] == _quest - 1 && _results[1] == _quest + 1 || _results[0] == _quest + 1 && _results[1] == _quest - 1;
                        Feedback(is_right);
                    });
                }
            });
        }

        void Feedback(bool is_right)
        {
            _state = State.Feedback;
            effect.SetActive(is_right);

            Sequence seq_feedback = DOTween.Sequence();

            seq_feedback.Append(_audio_source.DOPlayAudio(is_right ? _ae_right : _ae_wrong, 1f));

            if (!is_right)
            {
                // On a miss, the inner objects of both outer houses shake around Z while the wrong
                // sound plays.
                seq_feedback.Join(_houses.GetChild(0).GetChild(0).GetChild(0).DOShakeRotZ(0.5f, 10f, 2f));
                seq_feedback.Join(_houses.GetChild(2).GetChild(0).GetChild(0).DOShakeRotZ(0.5f, 10f, 2f));
            }

            seq_feedback.AppendCallback(() =>
            {
                if (is_right)
                {
                    _progress += 1;
                    _progress_bar.Do("DoShowStar", _progress);

                    effect.SetActive(false);
                    // The fifth correct round finishes instead of asking again.
                    if (_progress >= 5)
                    {
                        Finish();
                    }
                    else
                    {
                        Ask();
                    }
                }
                else
                {
                    _wrong_count++;
                    // After four misses the help action runs, and ReAsk waits for its callback.
                    // The same question is kept.
                    if (_wrong_count >= 4)
                    {
                        _wrong_count = 0;
                        WisGlobal2.WisDo("help", null, (_) =>
                        {
                            ReAsk();
                        });
                    }
                    else
                    {
                        ReAsk();
                    }
                }
            });
        }

        void Finish()
        {
            _state = State.Finish;

            Sequence seq_finish = DOTween.Sequence();

            seq_finish.AppendInterval(1f);
            // A one-second pause lets the last star and effects settle before the finish action.
            seq_finish.AppendCallback(() =>
            {
                WisGlobal2.WisDo("finish", null, null);
            });
        }

        bool CanUsePhone()
        {
            return _state == State.Wait;
        }

        bool ShouldUsePhone()
        {
            // The phone answers only in double mode, while waiting, and only for the first value
            // of an attempt.
            return _player_mode == PlayerMode.Double && CanUsePhone() && _results.Count == 0;
        }

        void SyncViews()
        {
            _tips.SetActive(ShouldUsePhone());
        }

        void SyncRMN()
        {
            // Navigation is rebuilt from scratch each sync. Outside Wait it ends empty and the
            // navigator is disabled.
            _rmn._targets.Clear();

            if (_state == State.Wait)
            {
                foreach (Transform t in _player_mode_switch._transforms)
                {
                    _rmn._targets.Add(t);
                }

                // Option buttons become navigation targets only when local input is allowed. The
                // mode-switch controls are always included while waiting.
                if (!ShouldUsePhone())
                {
                    foreach (Transform o in _options)
                    {
                        _rmn._targets.Add(o);
                    }
                }
            }

            _rmn.SuperAutoNavi(10f);
            _rmn.enabled = _rmn._targets.Count > 0;
        }
    }
}
