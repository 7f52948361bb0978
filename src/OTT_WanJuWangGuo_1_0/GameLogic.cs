/*
 * Runs a placement game of five rounds: a middle object and an object to place are shown with two
 * answer slots on either side, and the child picks the correct side. A shared registry supplies
 * the input helpers, progress bar and ask-again button, and the round starts only when the
 * registry's "Start" callback calls DoStart. Each round goes Ask, Wait, Answer, Feedback, and then
 * either Ask again or Finish. Every step sets _state first, and click handlers and navigation
 * enablement check it. DOTween sequences chain the animations and audio so each step begins when
 * the previous one ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using static Navigator;
using OTTUtils_1_0;
using UnityEngine;
using UnityEngine.UI;
using FenlaBex;

namespace OTT_WanJuWangGuo_1_0
{
    public class GameLogic: MonoBehaviour
    {
        /// <summary>
        /// Answer and the ask-again button act only in Wait, and the navigator is enabled only in
        /// Wait, so every other state blocks input.
        /// </summary>
        enum State
        {
            Init,
            Ask,
            Wait,
            Answer,
            Feedback,
            Finish,
        }
        
        public GameObject[] _prefab_objects = default;
        public AudioClip[]  _audio_questions = default;
        public Transform _options = default;
        public Transform _option = default;
        public AudioSource _audio_source = default;
        public AudioClip _ae_ber = default;
        public AudioClip _ae_right = default;
        public AudioClip _ae_wrong = default;

        private MultiInputHelper _mih;
        private RowMajorNavi     _rmn;
        private IMObject _progress_bar;
        private Button _button_ask_again;

        private State _state;
        /// <summary>
        /// Number of correct answers; the fifth one ends the game.
        /// </summary>
        private int _progress;

        void Start()
        {
            WisGlobal2.WisSet("Reset", null);
            _mih          = WisGlobal2.WisGet("MultiInputHelper") as MultiInputHelper;
            _rmn          = WisGlobal2.WisGet("RowMajorNavi") as RowMajorNavi;
            _progress_bar = WisGlobal2.WisGet("ProgressBar") as IMObject;
            _button_ask_again = WisGlobal2.WisGet("ButtonAskAgain") as Button;
            WisGlobal2.WisSet("Start", (Action)DoStart);
        }

        void DoStart()
        {
            
            // A shuffled order of all twelve rows of _look_table.
            _next_quest = Enumerable.Range(0, 12).OrderBy(x => UnityEngine.Random.value).ToList();
            var opts = _options.GetChild(1);
            opts.GetChild(0).gameObject.SetActive(false);
            // Only children 0 and 2 of _options are answer slots; child 1 holds the middle object.
            for (var child_index = 0; child_index < 3; child_index += 2)
            {
                // A per-iteration copy, because the lambda would otherwise capture the shared loop
                // variable and see its final value.
                var                child_index0 = child_index;
                var child            = _options.GetChild(child_index);
                var btn              = child.GetComponentInChildren<Button>();
                btn.onClick.AddListener(() => { Answer(child_index0); });
                var parent = child.GetChild(0);
                parent.gameObject.SetActive(false);
            }

            _button_ask_again.onClick.AddListener(() =>
            {
                // Replays the question only while waiting for an answer; the state switches to Ask
                // so navigation and answer clicks stay off until the audio ends.
                if(_state!=State.Wait)    return;
                _state                       = State.Ask;
                _button_ask_again.interactable = false;
                SyncRMN();
                DOTween.Sequence()
                    .Append(_audio_source.DOPlayAudio(_audio_questions[_quest]))
                    .AppendCallback(() =>
                    {
                        Wait(false);
                    });
            });
            _progress_bar.Do("DoShowStar",_progress);
            SyncViews();
            Ask();
        }

        private int _quest;
        private int _right_index;

        void Ask()
        {
            _state = State.Ask;
            // Takes the front entry and moves it to the back, so questions do not repeat until all
            // twelve have been used.
            _quest = _next_quest[0];
            _next_quest.RemoveAt(0);
            _next_quest.Add(_quest);
            _wrong_count = 0;
            var seq = DOTween.Sequence();
            {
                var left = _options.GetChild(1).GetChild(1);
                left.RemoveAllChildren();
                var go = Instantiate(_prefab_objects[_look_table[_quest, 0]],left,false);
                go.transform.localScale = Vector3.zero;
                seq.Append(go.transform.DOScale(1f, .4f));
            }

            {
                var right = _option.GetChild(1);
                right.RemoveAllChildren();
                var go=Instantiate(_prefab_objects[_look_table[_quest, 1]], right, false);
                go.transform.localScale = Vector3.zero;
                seq.Append(go.transform.DOScale(1f, .4f));
            }

            // A zero-length step after the two scale-ins, so both option fades joined below start
            // together once the objects have appeared.
            seq.AppendInterval(0);
            for (var i = 0; i < 3; i+=2)
            {
                var opt = _options.GetChild(i);
                var bg = opt.GetChild(0);
                var childBtn = bg.GetComponent<Button>();
                var image = childBtn.GetComponent<Image>();
                image.color = new Color(1, 1, 1, 0);
                opt.GetChild(1).RemoveAllChildren();
                seq.Join(image.DOFade(1, .4f));
            }

            // Stays off during the question audio; Wait turns it back on through SyncViews.
            _button_ask_again.interactable = false;
            seq.Append(_audio_source.DOPlayAudio(_audio_questions[_quest]))
            .AppendCallback(() =>
            {
                Wait(true);
            });
        }

        void Wait(bool first_wait = false)
        {
            _state = State.Wait;
            SyncViews();
            SyncRMN();
            // Only the first wait of a round moves the cursor to the left slot and shows the slot
            // backgrounds hidden in DoStart; a wait after a replay or a wrong answer keeps the
            // cursor where it was.
            if (first_wait)
            {
                _rmn.SetPos(_options.GetChild(0));
                for (var i = 0; i < 3; i += 2)
                {
                    var opt = _options.GetChild(i);
                    var parent = opt.GetChild(0);
                    parent.gameObject.SetActive(true);
                }
            }
        }
        
        void Answer(int index)
        {
            if(_state!=State.Wait) return;
            _state = State.Answer;
            // Column 2 of the table holds the child index (0 or 2) of the correct slot, which is
            // the same index the buttons pass in.
            Feedback(index == _look_table[_quest,2], index);
        }

        private int _wrong_count;
        
        /// <summary>
        /// On a right answer, moves the placed object into the chosen slot, fades both slot
        /// backgrounds, and then either asks again or finishes. On a wrong answer, shakes the slot
        /// and waits again, calling "help" first on every fourth wrong try.
        /// </summary>
        void Feedback(bool is_right,int index)
        {
            _state = State.Feedback;
            SyncViews();
            var seq = DOTween.Sequence();
            _audio_source.PlayOneShot(is_right ? _ae_right : _ae_wrong);
            if (is_right)
            {
                SyncRMN();
                var parent = _options.GetChild(index).GetChild(1);
                seq.AppendCallback(() =>
                {
                    var asker = _option.GetChild(1).GetChild(0);
                    // The object keeps its world position when reparented, then slides to the slot
                    // centre over one second.
                    asker.SetParent(parent, true);
                    asker.DOLocalMove(Vector3.zero, 1);
                });
                seq.AppendInterval(1);
                var seq2 = DOTween.Sequence();
                seq2.AppendInterval(.9f);
                seq2.AppendInterval(0);
                seq2.Join(_options.GetChild(0).GetChild(0).GetComponent<Image>().DOFade(0,.1f));
                seq2.Join(_options.GetChild(2).GetChild(0).GetComponent<Image>().DOFade(0,.1f));
                // Joined to the one-second interval, so the backgrounds start fading at 0.9 s and
                // are gone just as the slide ends.
                seq.Join(seq2);
                seq.Append(parent.DOShakeScale(.5f,.1f,0,.5f));
                seq.AppendInterval(1);
                seq.AppendCallback((() =>
                {
                    _progress++;
                    _progress_bar.Do("DoShowStar",_progress);
                    if (_progress >= 5)
                    {
                        Finish();
                        return;
                    }
                    Ask();
                }));
                return;
            }
            else
            {
                seq.Append(_options.GetChild(index).DOShakeRotZ(.5f, 5, 2));
                _wrong_count++;
                // The counter resets here as well as in Ask, so "help" shows again after four more
                // wrong tries on the same question.
                if (_wrong_count >= 4)
                {
                    _wrong_count = 0;
                    seq.AppendCallback(() =>
                    {
                        WisGlobal2.WisDo("help", null, (o) =>
                        {
                            Wait();
                        });
                    });
                    return;
                }
            }
            seq.AppendCallback(() =>
            {
                Wait();
            });
        }

        void Finish()
        {
            _state = State.Finish;
            var seq = DOTween.Sequence();
            seq.AppendInterval(1);
            seq.AppendCallback(() => { WisGlobal2.WisDo("finish",null,null); });
        }
        
        void SyncViews()
        {
            _button_ask_again.interactable = true;
        }
        /// <summary>
        /// Each row is one question: column 0 and column 1 index _prefab_objects, and column 2 is
        /// the correct slot. For example, row {2, 0, 2} shows prefab 2 in the middle, places prefab
        /// 0, and expects the right slot. Rows come in pairs that differ only in the answer side.
        /// </summary>
        private int[,] _look_table = new [,]
        {
            //middle object, object to place, answer option index
            { 0, 2, 0 },
            { 0, 2, 2 },
            { 1, 2, 0 },
            { 1, 2, 2 },
            { 2, 0, 0 },
            { 2, 0, 2 },
            { 1, 0, 0 },
            { 1, 0, 2 },
            { 2, 1, 0 },
            { 2, 1, 2 },
            { 0, 1, 0 },
            { 0, 1, 2 },
        };

        private List<int> _next_quest;

        void SyncRMN()
        {
            // The target list is built only on the first call, with the ask-again button and both
            // answer slots, and automatic navigation is then set up from it.
            if (_rmn._targets.Count == 0)
            {
                
                _rmn._targets.Add(_button_ask_again.transform);
                _rmn._targets.Add(_options.GetChild(0));
                _rmn._targets.Add(_options.GetChild(2));
                _rmn.SuperAutoNavi(10);
            }
            // Navigation is on only while waiting for an answer.
            _rmn.enabled      = _state == State.Wait;
        }
    }
}
