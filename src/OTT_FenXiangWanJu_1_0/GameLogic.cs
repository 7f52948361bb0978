/*
 * Runs a five-round number-splitting quiz: each round shows a total and some blocks on the left,
 * and the player picks how many blocks make up the rest. Start registers DoStart under "Start".
 * DoStart builds and shuffles the question deck and calls Ask. Ask lays out the round in one tween
 * sequence that ends in Wait. Option clicks go through Answer to Feedback, which returns to Wait
 * after a wrong pick or moves on to Ask after a right one. _state gates clicks and navigation, and
 * five right answers lead to Finish.
 */
using DG.Tweening;
using OTTUtils_1_0;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using FenlaBex;

namespace OTT_FenXiangWanJu_1_0
{
    public class GameLogic : MonoBehaviour
    {
        public Sprite[] _sprite_blocks;
        public GameObject _prefab_option;

        public Text _total;
        public Transform _left;
        public Transform _right;
        public Transform _options;
        public AudioSource _audio_source;
        public AudioClip _ae_ber;
        public AudioClip _ae_right;
        public AudioClip _ae_wrong;

        MultiInputHelper _mih;
        RowMajorNavi _rmn;
        Navigator.IMObject _progress_bar;

        enum State
        {
            Init,
            Ask,
            Wait,
            Answer,
            Feedback,
            Finish
        }
        /// <summary>
        /// Current step of the round; Answer accepts clicks only in Wait, and SyncRMN enables
        /// navigation only in Wait.
        /// </summary>
        State _state;

        /// <summary>
        /// Number of correctly answered rounds; reaching 5 ends the game.
        /// </summary>
        int _progress = 0;
        /// <summary>
        /// Deck of {total, shown} pairs; Ask takes from the front and puts the pair back at the
        /// end, so questions cycle and never run out.
        /// </summary>
        List<int[]> _next_quest;
        int[] _quest;
        List<int> _cands;
        /// <summary>
        /// Position of the correct difference inside _cands, compared with the clicked option's
        /// index.
        /// </summary>
        int _right_index;
        /// <summary>
        /// Wrong picks in the current round; the fourth one triggers the help call and resets this
        /// to zero.
        /// </summary>
        int _wrong_count;

        void Start()
        {
            WisGlobal2.WisSet("Reset", null);

            _mih = WisGlobal2.WisGet("MultiInputHelper") as MultiInputHelper;
            _rmn = WisGlobal2.WisGet("RowMajorNavi") as RowMajorNavi;
            _progress_bar = WisGlobal2.WisGet("ProgressBar") as Navigator.IMObject;

            WisGlobal2.WisSet("Start", (System.Action)DoStart);
        }

        void DoStart()
        {
            _next_quest = new List<int[]>();
            // Every pair with total 2..10 and shown part 1..total-1, 45 pairs in all, so each
            // answer i-j lies between 1 and 9, matching the candidate range in Ask and the sprite
            // indices.
            for (var i = 2; i <= 10; i++)
            {
                for (var j = 1; j < i; j++)
                {
                    _next_quest.Add(new int[] { i, j });
                }
            }
            // Sorting by a fresh random key for each element shuffles the deck.
            _next_quest = _next_quest.OrderBy(x => Random.value).ToList();

            _progress_bar.Do("DoShowStar", _progress);

            SyncViews();
            Ask();
        }

        void Ask()
        {
            _state = State.Ask;

            // Moving the question to the back keeps the deck at 45 entries; once every pair has
            // been asked, the same order repeats.
            _quest = _next_quest[0];
            _next_quest.RemoveAt(0);
            _next_quest.Add(_quest);

            // Candidates come from 1..9, with the predicate marking the true difference; the right
            // value's index is looked up afterwards. For example, quest {7,3} makes 4 the right
            // answer.
            _cands = Tools.RandomSubsetWithValidElements(System.Linq.Enumerable.Range(1, 9), x => x == _quest[0] - _quest[1], 3, 1);
            _right_index = _cands.IndexOf(_quest[0] - _quest[1]);
            _wrong_count = 0;

            var bs = DOTween.Sequence();

            // Picks _quest[1] distinct slots out of the 9 block children, so the number of visible
            // blocks equals the shown part; for {7,3}, three random blocks appear.
            var blocks_count = System.Linq.Enumerable.Range(0, 9).OrderBy(x => Random.value).Take(_quest[1]);
            // All blocks are hidden first, because the previous round's blocks are still scaled
            // up.
            foreach (var t in _left)
            {
                ((Transform)t).localScale = Vector3.zero;
            }
            // Append followed by Join makes the blocks pop in one after another, each with its own
            // sound.
            foreach (var bc in blocks_count)
            {
                bs.Append(_left.GetChild(bc).DOScale(1, 0.1f).SetEase(Ease.OutBack));
                bs.Join(_audio_source.DOPlayAudio(_ae_ber, 0));
            }
            bs.AppendInterval(0.2f);

            _total.text = _quest[0].ToString();
            _total.transform.localScale = Vector3.zero;
            bs.Append(_total.transform.DOScale(1, 0.3f).SetEase(Ease.OutBack));
            bs.Join(_audio_source.DOPlayAudio(_ae_ber, 0));

            bs.AppendInterval(0.3f);

            // Last round's options are destroyed before new ones are made, so _options holds only
            // this round's buttons when SyncRMN collects them.
            _options.RemoveAllChildrenImmediate();

            // The answer image is prepared now but kept at scale zero; child 1 is shown in its
            // place until Feedback reveals it on a right answer.
            _right.GetChild(0).GetComponent<Image>().sprite = _sprite_blocks[_quest[0] - _quest[1]];
            _right.GetChild(0).GetComponent<Image>().SetNativeSize();
            _right.GetChild(0).localScale = Vector3.zero;
            _right.GetChild(1).localScale = Vector3.zero;
            bs.Append(_right.GetChild(1).DOScale(1, 0.3f).SetEase(Ease.OutBack));

            for (var i = 0; i < _cands.Count; i++)
            {
                var option = Object.Instantiate(_prefab_option, _options).transform;
                // Copying i gives each listener its own index; without the copy, every listener
                // would see the loop's final value of i.
                var ii = i;
                option.GetComponent<Button>().onClick.AddListener(() =>
                {
                    Answer(ii);
                });
                var img = option.GetChild(0).GetComponent<Image>();
                // The sprite index equals the candidate value, so _sprite_blocks needs entries up
                // to index 9.
                img.sprite = _sprite_blocks[_cands[i]];
                img.SetNativeSize();

                option.localScale = Vector3.zero;

                // Join makes the options grow at the same time as the right-hand child 1.
                bs.Join(option.DOScale(1, 0.5f).SetEase(Ease.OutBack));
            }

            bs.Join(_audio_source.DOPlayAudio(_ae_ber, 0));

            // _state stays Ask during the animation, so clicks are ignored until this callback
            // runs Wait.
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

            // Only the first wait of a round moves the navigation cursor to the first option;
            // waits after a wrong pick leave it where it was.
            if (first_wait)
            {
                _rmn.SetPos(_options.GetChild(0));
            }
        }

        void Answer(int index)
        {
            // Drops clicks made during animations, during feedback, after finishing, and repeated
            // clicks within one wait.
            if (_state != State.Wait)
                return;

            _state = State.Answer;

            Feedback(_right_index == index, index);
        }

        void Feedback(bool is_right, int index)
        {
            _state = State.Feedback;
            SyncViews();

            var bf = DOTween.Sequence();
            _audio_source.PlayOneShot(is_right ? _ae_right : _ae_wrong);

            if (is_right)
            {
                // _state is Feedback at this point, so this call disables navigation during the
                // reveal.
                SyncRMN();
                // These shrink tweens run on their own, outside bf, while bf hides child 1 and
                // enlarges the answer image.
                foreach (var op in _options)
                {
                    ((Transform)op).DOScale(0, 0.5f).SetEase(Ease.InBack);
                }
                bf.Append(_right.GetChild(1).DOScale(0, 0.2f).SetEase(Ease.InBack));
                bf.Append(_right.GetChild(0).DOScale(1.5f, 0.5f).SetEase(Ease.OutBack));
                // After a 3 s pause the star count updates; the fifth right answer calls Finish
                // instead of Ask.
                bf.AppendInterval(3);
                bf.AppendCallback(() =>
                {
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
                // completion callback returns to Wait, so clicks stay blocked until help ends.
                if (_wrong_count >= 4)
                {
                    _wrong_count = 0;
                    bf.AppendCallback(() =>
                    {
                        WisGlobal2.WisDo("help", null, (object o) =>
                        {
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
            // A 1 s delay comes before the finish call.
            bf.AppendInterval(1);
            bf.AppendCallback(() =>
            {
                WisGlobal2.WisDo("finish");
            });
        }

        void SyncViews()
        {
        }

        void SyncRMN()
        {
            // Targets are collected again each time, since Ask destroys and remakes the options.
            _rmn._targets.Clear();
            {
                foreach (Transform c in _options)
                {
                    _rmn._targets.Add(c);
                }

                _rmn.Reload();
            }
            _rmn.enabled = _state == State.Wait;
        }
    }
}
