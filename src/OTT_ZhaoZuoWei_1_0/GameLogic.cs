/*
 * Runs a seat-finding game with six seats laid out as two rows of three. Each round picks a seat
 * that was not among the last three asked, prints its row and seat number on a ticket and pops in
 * a waiting actor. A correct tap hides the ticket, seats a second actor in that seat, marks the
 * seat as taken, then adds a star and asks again, finishing after five correct answers. A wrong
 * tap shakes the seat, and every fourth wrong tap on one question calls "help" before waiting
 * again. Input is accepted only in the `Wait` state.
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



namespace OTT_ZhaoZuoWei_1_0

{
	public class GameLogic : MonoBehaviour {
	    public Transform _actor1;
	    public Transform _actor2;
	    public Transform _ticket;

	    public Transform _options;
	    /// <summary>
	    /// Index 0 is put on every seat at the start of each round, and index 1 goes on the seat
	    /// that was answered correctly.
	    /// </summary>
	    public Sprite[] _sprite_tables;
	    public AudioSource _audio_source;
	    public AudioClip _ae_right;
	    public AudioClip _ae_wrong;
	    RowMajorNavi _rmn;
	    MultiInputHelper _mih;
	    IMObject _progress_bar;



	    enum State { Init, Ask, Wait, Answer, Feedback, Finish } State _state;



	    int _progress;

	    int _quest;
	    int _wrong_count;
	    /// <summary>
	    /// Recent question ids, newest first; it is trimmed to three in `Ask` before the new one is
	    /// added.
	    /// </summary>
	    List<int> _prev_quests = new List<int>();



	    void Start () {
	        Wis.WisSet("Reset", null);
	        _mih = Wis.WisGet("MultiInputHelper") as MultiInputHelper;
	        _rmn = Wis.WisGet("RowMajorNavi") as RowMajorNavi;
	        _progress_bar = Wis.WisGet("ProgressBar") as IMObject;



	        Wis.WisSet("Start", new System.Action(WisStart));
	    }



	    void WisStart() {
	        // Option child i is seat i, so the tap index can be compared directly with `_quest`.
	        for(int i = 0; i < 6; ++i) {
	            int i0 = i;

	            _options.GetChild(i).GetComponent<Button>().onClick.AddListener(
	                () => {
	                    Answer(i0);
	                }
	            );
	        }



	        // Shows the starting star count, which is zero.
	        _progress_bar.Do("DoShowStar", _progress);

	        SyncViews();
	        Ask();
	    }

	    void Ask() {
	        _state = State.Ask;



	        // With at most three ids excluded from six, at least three candidates remain, so
	        // `First` always has one; e.g. [5,2,0] leaves {1,3,4}.
	        _prev_quests = _prev_quests.Take(3).ToList();

	        var set = new HashSet<int>(Enumerable.Range(0, 6));
	        set.ExceptWith(_prev_quests);

	        _quest = set.OrderBy(x => Random.value).First();

	        _prev_quests.Insert(0, _quest);



	        _wrong_count = 0;



	        foreach(Transform o in _options) {
	            o.GetComponentInChildren<SpriteRenderer>().sprite = _sprite_tables[0];
	        }



	        // Seat id 0..5 maps to row `id / 3 + 1` and seat `id % 3 + 1`, so id 4 gives row 2,
	        // seat 2.
	        _ticket.GetComponentInChildren<Text>().text = string.Format("{0} 排 {1} 座", _quest / 3 + 1, _quest % 3 + 1);

	        _actor2.gameObject.SetActive(false);

	        _actor1.gameObject.SetActive(true);
	        _ticket.gameObject.SetActive(true);

	        _actor1.localScale = Vector3.zero;
	        _ticket.localScale = Vector3.zero;



	        // After half a second the actor and then the ticket pop in, and only then does input
	        // open with the cursor on the first seat.
	        DOTween.Sequence()
	            .AppendInterval(0.5f)
	            .Append(_actor1.DOScale(1, 0.5f).SetEase(Ease.OutBack))
	            .Append(_ticket.DOScale(1, 0.5f).SetEase(Ease.OutBack))
	            .AppendCallback(
	                () => {
	                    Wait(true);
	                }
	            )
	        ;
	    }

	    void Wait(bool set_pos = false) {
	        _state = State.Wait;

	        SyncViews();

	        SyncRMN();

	        if(set_pos) {
	            _rmn.SetPos(_options.GetChild(0));
	        }
	    }

	    void Answer(int index) {
	        if(_state != State.Wait) {
	            return;
	        }



	        _state = State.Answer;

	        Feedback(_quest == index, index);
	    }

	    void Feedback(bool is_right, int index) {
	        _state = State.Feedback;

	        // The wrong branch does not call `SyncRMN`, so navigation stays on, but `Answer`
	        // ignores taps until `Wait` is set again.
	        SyncViews();



	        var seq = DOTween.Sequence();

	        _audio_source.PlayOneShot(is_right ? _ae_right : _ae_wrong);



	        if(is_right) {
	            SyncRMN();

	            seq.AppendCallback(
	                () => {
	                    _actor1.gameObject.SetActive(false);
	                    _ticket.gameObject.SetActive(false);

	                    _actor2.gameObject.SetActive(true);

	                    // Passing `false` keeps the actor's local transform, so it lands at the
	                    // same spot within whichever seat it is parented to.
	                    _actor2.SetParent(_options.GetChild(_quest).GetChild(0), false);

	                    _actor2.GetComponent<Animator>().SetTrigger("sit");



	                    _options.GetChild(_quest).GetComponentInChildren<SpriteRenderer>().sprite = _sprite_tables[1];
	                }
	            );

	            // Leaves four seconds for the sit animation before progress updates.
	            seq.AppendInterval(4);

	            seq.AppendCallback(
	                () => {
	                    _progress++;



	                    _progress_bar.Do("DoShowStar", _progress);



	                    if(_progress >= 5) {
	                        Finish();
	                    }
	                    else {
	                        Ask();
	                    }
	                }
	            );
	        }
	        else {
	            seq.Append(_options.GetChild(index).DOShakeRotZ(0.5f, 5, 2));



	            ++_wrong_count;

	            // Counted per question and reset by `Ask`; the fourth wrong tap resets it and runs
	            // "help", whose callback returns to `Wait`.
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

	    }

	    void SyncRMN() {
	        // The target list is built only on the first call and is never cleared, giving
	        // [null,0,1,2,null,3,4,5] with a null before each row of three; later calls only
	        // toggle `enabled` by state.
	        if(_rmn._targets.Count == 0) {
	            for(int i = 0; i < 6; ++i) {
	                if(i % 3 == 0) {
	                    _rmn._targets.Add(null);
	                }

	                _rmn._targets.Add(_options.GetChild(i));
	            }

	            _rmn.SuperAutoNavi();
	        }

	        _rmn.enabled = _state == State.Wait;
	    }
	}
}
