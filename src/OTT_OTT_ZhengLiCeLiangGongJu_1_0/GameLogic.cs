/*
 * Runs a three-choice quiz in which each round asks about one of three categories and shows one
 * random sprite from each category in shuffled slots. Question ids come from a shuffled queue that
 * rotates after every round, so the three questions repeat in a fixed cycle. A `State` field gates
 * all input: option taps and the ask-again button act only in `Wait`, and `SyncRMN` rebuilds the
 * navigation targets for the current state. A right answer moves the picked image into `_target`,
 * animates `_box`, adds one star and either asks again or finishes after five correct answers. A
 * wrong answer shakes the image, and every fourth wrong pick on one question calls "help" before
 * waiting again.
 */
using System.Collections;using System.Collections.Generic;

using UnityEngine;

using UnityEngine.UI;

using DG.Tweening;

using static Navigator;

using FenlaBex;

using OTTUtils_1_0;

using Wis = OTTUtils_1_0.WisGlobal2;

using System.Linq;



namespace OTT_OTT_ZhengLiCeLiangGongJu_1_0

{
	public class GameLogic : MonoBehaviour {
	    /// <summary>
	    /// Unity does not serialize arrays of arrays, so each category's sprites are wrapped in
	    /// this struct.
	    /// </summary>
	    [System.Serializable]
	    public struct SpriteList {
	        public Sprite[] list;
	    }

	    /// <summary>
	    /// Indexed by category id, which is also the question id and the index into
	    /// `_audio_quests`; `Ask` reads entries 0 to 2.
	    /// </summary>
	    public SpriteList[] _sprite_objects;
	    public AudioClip[] _audio_quests;
	    public Transform _options;
	    public Transform _target;
	    public Animator _box;
	    public AudioSource _audio_source;
	    public AudioClip _ae_ber;
	    public AudioClip _ae_close;
	    public AudioClip _ae_right;
	    public AudioClip _ae_wrong;
	    MultiInputHelper _mih;
	    RowMajorNavi _rmn;
	    IMObject _progress_bar;
	    Button _button_ask_again;



	    enum State { Init, Ask, Wait, Answer, Feedback, Finish } State _state;



	    int _progress;
	    /// <summary>
	    /// Queue of the three question ids; `Ask` takes the head and moves it to the back, so
	    /// [2,0,1] asks 2 and becomes [0,1,2].
	    /// </summary>
	    List<int> _next_quest;

	    int _quest;
	    /// <summary>
	    /// Each entry is {category, sprite index}, and its position in the list is the option slot
	    /// it fills.
	    /// </summary>
	    List<int[]> _cands;
	    /// <summary>
	    /// Slot whose category equals `_quest`, so a tap on this slot is the right answer.
	    /// </summary>
	    int _right_index;
	    int _wrong_count;



	    /// <summary>
	    /// Only looks up the shared objects and registers `WisStart` under "Start"; the game itself
	    /// begins when that callback runs.
	    /// </summary>
	    void Start() {
	        Wis.WisSet("Reset", null);
	        _mih = Wis.WisGet("MultiInputHelper") as MultiInputHelper;
	        _rmn = Wis.WisGet("RowMajorNavi") as RowMajorNavi;
	        _progress_bar = Wis.WisGet("ProgressBar") as IMObject;
	        _button_ask_again = Wis.WisGet("ButtonAskAgain") as Button;



	        Wis.WisSet("Start", new System.Action(WisStart));
	    }



	    void WisStart() {
	        _button_ask_again.onClick.AddListener(
	            () => {
	                // Replays are allowed only while waiting for an answer, so clicks during
	                // animations or during a replay are ignored.
	                if(_state != State.Wait) {
	                    return;
	                }



	                // Leaving `Wait` makes `SyncRMN` clear the targets, which turns navigation off
	                // while the question replays.
	                _state = State.Ask;

	                _button_ask_again.interactable = false;

	                SyncRMN();



	                var seq = DOTween.Sequence();

	                seq.Append(_audio_source.DOPlayAudio(_audio_quests[_quest]));

	                seq.AppendCallback(
	                    () => {
	                        // Called without `first_wait`, so the cursor stays where it was before
	                        // the replay.
	                        Wait();
	                    }
	                );
	            }
	        );

	        for(int i = 0; i < 3; ++i) {
	            // Copies the loop variable so each listener keeps its own slot index.
	            int i0 = i;

	            _options.GetChild(i).GetComponent<Button>().onClick.AddListener(
	                () => {
	                    Answer(i0);
	                }
	            );
	        }



	        // Orders 0..2 by random keys, which shuffles them.
	        _next_quest = Enumerable.Range(0, 3).OrderBy(x => Random.value).ToList();

	        SyncViews();
	        Ask();
	    }

	    void Ask() {
	        _state = State.Ask;



	        _quest = _next_quest[0];
	        _next_quest.Add(_next_quest[0]);
	        _next_quest.RemoveAt(0);

	        // Picks a random sprite for each category 0..2 and then shuffles the slots; e.g.
	        // [[1,4],[0,2],[2,0]] with `_quest` 0 puts the right answer in slot 1.
	        _cands = Enumerable.Range(0, 3).Select(i => new int[] { i, Random.Range(0, _sprite_objects[i].list.Length) }).OrderBy(x => Random.value).ToList();

	        // Each category appears exactly once, so this always finds the slot.
	        for(int i = 0; i < _cands.Count; ++i) {
	            if(_cands[i][0] == _quest) {
	                _right_index = i;

	                break;
	            }
	        }

	        _wrong_count = 0;



	        var seq = DOTween.Sequence();
	        // Gives the `Join` calls below a starting point, so all three images scale up together
	        // at the start of the sequence.
	        seq.AppendInterval(0);

	        for(int i = 0; i < _cands.Count; ++i) {
	            var image = _options.GetChild(i).GetChild(0).GetComponent<Image>();



	            // The last correct image was moved into the target and reparented back in place,
	            // so its position is reset here and its scale starts at zero for the pop-in.
	            image.sprite = _sprite_objects[_cands[i][0]].list[_cands[i][1]];

	            image.SetNativeSize();

	            image.transform.localPosition = Vector3.zero;
	            image.transform.localScale = Vector3.zero;



	            seq.Join(_options.GetChild(i).GetChild(0).DOScale(1, 0.3f).SetEase(Ease.OutBack));
	        }



	        // Returns the box animator to state 0 after a correct answer set it to 1.
	        _box.SetInteger("state", 0);

	        _button_ask_again.interactable = false;



	        // The question audio plays after the images appear, then `Wait(true)` puts the cursor
	        // on the first option.
	        seq.Append(_audio_source.DOPlayAudio(_audio_quests[_quest]));

	        seq.AppendCallback(
	            () => {
	                Wait(true);
	            }
	        );
	    }



	    /// <summary>
	    /// `SyncViews` enables the ask-again button, and `SyncRMN` rebuilds the targets now that
	    /// the state is `Wait`.
	    /// </summary>
	    void Wait(bool first_wait = false) {
	        _state = State.Wait;

	        SyncViews();

	        SyncRMN();

	        if(first_wait) {
	            _rmn.SetPos(_options.GetChild(0));
	        }
	    }

	    void Answer(int index) {
	        if(_state != State.Wait) {
	            return;
	        }



	        // Moving out of `Wait` at once blocks a second tap while feedback plays.
	        _state = State.Answer;

	        Feedback(_right_index == index, index);
	    }

	    void Feedback(bool is_right, int index) {
	        _state = State.Feedback;

	        if(is_right) {
	            // The state is now `Feedback`, so `SyncRMN` clears the targets; the ask-again
	            // button becomes interactable, but its handler ignores clicks outside `Wait`.
	            SyncViews();

	            SyncRMN();

	            _audio_source.PlayOneShot(_ae_ber);

	            var target = _options.GetChild(index).GetChild(0);

	            DOTween.Sequence()
	                .AppendCallback(() => {
	                    // After reparenting under `_target`, tweening the local position to zero
	                    // moves the image to the target's origin over one second.
	                    target.SetParent(_target);
	                })
	                .Append(target.DOLocalMove(Vector3.zero, 1))

	                .AppendCallback(() => {
	                    _box.SetInteger("state", 1);
	                })

	                .AppendInterval(0.6f)
	                .Append(_audio_source.DOPlayAudio(_ae_close))

	                .AppendInterval(1)
	                .AppendCallback(() => {
	                    // Puts the image back under its option slot; `Ask` resets its position and
	                    // scale next round.
	                    target.SetParent(_options.GetChild(index));

	                    _progress++;



	                    _progress_bar.Do("DoShowStar", _progress);



	                    // Only correct answers count toward the five rounds.
	                    if(_progress >= 5) {
	                        Finish();
	                    }
	                    else {
	                        Ask();
	                    }
	                })
	            ;
	        }
	        else {
	            var seq = DOTween.Sequence()
	                .Append(_audio_source.DOPlayAudio(_ae_wrong, 0))
	                .Append(_options.GetChild(index).GetChild(0).DOShakeRotZ(0.5f, 5, 2))
	                .AppendInterval(0.1f)
	            ;



	            // Counted per question and reset by `Ask`; on the fourth wrong pick the counter
	            // returns to zero and "help" runs, and its callback resumes waiting.
	            ++_wrong_count;

	            if(_wrong_count >= 4) {
	                _wrong_count = 0;

	                seq.AppendCallback(
	                    () => {
	                        Wis.WisDo("help", null, (object o) => {
	                            Wait();
	                        });
	                    }
	                );
	            }
	            else {
	                seq.AppendCallback(
	                    () => {
	                        Wait();
	                    }
	                );
	            }
	        }
	    }



	    /// <summary>
	    /// Waits one second before signalling "finish".
	    /// </summary>
	    void Finish() {
	        _state = State.Finish;

	        DOTween.Sequence()
	            .AppendInterval(1)
	            .AppendCallback(
	                () => {
	                    Wis.WisDo("finish", null, null);
	                }
	            );
	    }



	    void SyncViews() {
	        _button_ask_again.interactable = true;
	    }

	    /// <summary>
	    /// In `Wait` the list holds the ask-again button, a null entry, then the three option
	    /// images; in any other state it stays empty and navigation is disabled.
	    /// </summary>
	    void SyncRMN() {
	        _rmn._targets.Clear();

	        if(_state == State.Wait) {
	            _rmn._targets.Add(_button_ask_again.transform);
	            _rmn._targets.Add(null);

	            foreach(Transform option in _options) {
	                _rmn._targets.Add(option.GetChild(0));
	            }
	        }

	        _rmn.ManualNavi();
	        _rmn.enabled = _rmn._targets.Count > 0;
	    }
	}
}
