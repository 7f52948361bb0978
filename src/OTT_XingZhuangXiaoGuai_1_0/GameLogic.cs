/*
 * Runs a shape quiz: each round shows a placeholder actor and three shape options, plays the
 * target shape's audio, and waits for a pick by button or navigator. A right pick shrinks the
 * options and swaps the placeholder for that shape's actor with particles. A wrong pick shakes the
 * chosen option, and the fourth miss calls "help". _state lets answers through only in Wait, and
 * five right rounds trigger "finish" once the "Start" entry has run DoStart.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using DG.Tweening;
using static Navigator;

using OTTUtils_1_0;
using FenlaBex;

namespace OTT_XingZhuangXiaoGuai_1_0 {
  public class GameLogic : MonoBehaviour {

    public GameObject _prefab_actor0;
    public GameObject[] _prefab_actors;
    public Sprite[] _sprite_shapes;
    public AudioClip[] _audio_shapes;
    public Transform _actor;
    public Transform _options;
    public GameObject _particles;
    public AudioSource _audio_source;
    public AudioClip _ae_ber;
    public AudioClip _ae_change;
    public AudioClip _ae_right;
    public AudioClip _ae_wrong;

    MultiInputHelper _mih;
    RowMajorNavi _rmn;
    Navigator.IMObject _progress_bar;
    Button _button_ask_again;

    State _state = State.Init;
    int _progress;
    /// <summary>
    /// Works as a rotating queue of shape indices, so a shape repeats only after every other one
    /// has been asked.
    /// </summary>
    List<int> _next_quest;
    int _quest;
    /// <summary>
    /// These are the three option indices for the round; _right_index is the position of the target
    /// among them.
    /// </summary>
    List<int> _cands;
    int _right_index;
    int _wrong_count;

    void Start () {
      WisGlobal2.WisSet("Reset", null);

      _mih = WisGlobal2.WisGet("MultiInputHelper") as MultiInputHelper;
      _rmn = WisGlobal2.WisGet("RowMajorNavi") as RowMajorNavi;
      _progress_bar = WisGlobal2.WisGet("ProgressBar") as Navigator.IMObject;
      _button_ask_again = WisGlobal2.WisGet("ButtonAskAgain") as Button;
      WisGlobal2.WisSet("Start", new Action(DoStart));
    }

    void DoStart () {
      // This only acts in Wait and switches to Ask, so option clicks and repeat presses are
      // ignored while the audio replays.
      _button_ask_again.onClick.AddListener(() => {
        if (_state != State.Wait) {
          return;
        }
        _state = State.Ask;

        ButtonState(false);

        _button_ask_again.interactable = false;
        SyncRMN();

        var seq_q = DOTween.Sequence()
          .Append(Tools.DOPlayAudio(_audio_source, _audio_shapes[_quest], 1f))
          .AppendCallback(() => {
            Wait();
          });
      });

      for (int i = 0; i < 3; i += 1) {
        // Copying i gives each listener its own index instead of the final loop value.
        var index = i;
        _options.GetChild(i).GetComponent<Button>().onClick.AddListener(() => {
          Answer(index);
        });
      }
      // _prefab_actors, _sprite_shapes and _audio_shapes share one index space, one entry per
      // shape.
      _next_quest = Enumerable.Range(0, _prefab_actors.Length).OrderBy(x => UnityEngine.Random.value).ToList();
      _progress_bar.Do("DoShowStar", _progress);

      SyncViews();
      Ask();
    }

    void Ask () {
      _state = State.Ask;

      // For example, queue [2,0,1] gives quest 2 and leaves [0,1,2].
      _quest = _next_quest[0];
      _next_quest.RemoveAt(0);
      _next_quest.Add(_quest);

      // Picks two distractors that differ from the target; three options need at least three
      // shapes.
      var cs = new HashSet<int>(Enumerable.Range(0, _prefab_actors.Length));
      cs.Remove(_quest);
      _cands = cs.OrderBy(x => UnityEngine.Random.value).Take(2).ToList();
      _cands.Add(_quest);
      _cands = _cands.OrderBy(x => UnityEngine.Random.value).ToList();
      // For example, shuffled candidates [4,1,0] with quest 1 give _right_index 1.
      _right_index = _cands.IndexOf(_quest);
      _wrong_count = 0;

      foreach (Transform child in _actor) {
        GameObject.Destroy(child.gameObject);
      }
      var q_instance = GameObject.Instantiate(_prefab_actor0, _actor, false);
      q_instance.transform.localScale = Vector3.zero;

      var seq_q = DOTween.Sequence();

      seq_q.AppendInterval(0.5f);
      // The zero-length interval gives the following Joins a start point after the 0.5 s wait, so
      // all three options scale in together.
      seq_q.AppendInterval(0f);
      for (var i = 0; i < 3; i++) {
        var img_option_shape = _options.GetChild(i).GetChild(0).GetComponent<Image>();
        img_option_shape.sprite = _sprite_shapes[_cands[i]];
        img_option_shape.SetNativeSize();
        img_option_shape.transform.parent.localScale = Vector3.zero;
        seq_q.Join(img_option_shape.transform.parent.DOScale(1f, 0.5f).SetEase(Ease.OutBack));
      }

      seq_q.Append(Tools.DOPlayAudio(_audio_source, _ae_ber, 0f))
        .Append(q_instance.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack));

      _button_ask_again.interactable = false;

      seq_q.Append(Tools.DOPlayAudio(_audio_source, _audio_shapes[_quest], 1f))
        .AppendCallback(() => {
          Wait(true);
        });
    }

    void Wait (bool set_cursor = false) {
      _state = State.Wait;

      ButtonState(true);

      SyncViews();
      SyncRMN();
      // With set_cursor true, as at the start of a round, the navigator cursor moves to the first
      // option.
      if (set_cursor) {
        _rmn.SetPos(_options.GetChild(0));
      }
    }

    void Answer (int index) {
      if (_state != State.Wait) {
        return;
      }
      _state = State.Answer;

      ButtonState(false);

      Feedback(_right_index == index, index);
    }

    void Feedback (bool is_right, int index) {
      _state = State.Feedback;

      SyncViews();

      var seq_f = DOTween.Sequence();

      _audio_source.PlayOneShot(is_right ? _ae_right : _ae_wrong);

      if (is_right) {
        // Because the state is already Feedback, this turns navigation off during the reward
        // animation.
        SyncRMN();
        seq_f.AppendInterval(0.5f);
        foreach (Transform child in _options.transform) {
          seq_f.Join(child.DOScale(0f, 0.3f));
        }
        seq_f.AppendCallback(() => {
          _particles.SetActive(true);
          _audio_source.PlayOneShot(_ae_change);
          foreach (Transform child in _actor) {
            GameObject.Destroy(child.gameObject);
          }
          GameObject.Instantiate(_prefab_actors[_quest], _actor, false);
        })
        .AppendInterval(3f)
        .AppendCallback(() => {
          _particles.SetActive(false);
          _progress++;
          _progress_bar.Do("DoShowStar", _progress);
          if (_progress >= 5) {
            Finish();
          } else {
            Ask();
          }
        });
      } else {
        // Only the option that was picked shakes.
        seq_f.Append(Tools.DOShakeRotZ(_options.GetChild(index), 0.5f, 5f, 2f));
        _wrong_count++;
        // The fourth miss resets the count and calls "help"; Wait resumes from its callback.
        if (_wrong_count >= 4) {
          _wrong_count = 0;
          seq_f.AppendCallback(() => {
            WisGlobal2.WisDo("help", null, (o) => {
              Wait();
            });
          });
        } else {
          seq_f.AppendCallback(() => {
            Wait();
          });
        }
      }
    }

    void Finish () {
      _state = State.Finish;
      var seq_f = DOTween.Sequence()
        .AppendInterval(1f)
        .AppendCallback(() => {
          WisGlobal2.WisDo("finish", null, null);
        });
    }

    void SyncViews () {
      _button_ask_again.interactable = true;
    }

    void SyncRMN () {
      // The ask-again button and the options are registered once; later calls only enable
      // navigation in Wait.
      if (_rmn._targets.Count == 0) {
        _rmn._targets.Add(_button_ask_again.transform);
        foreach (Transform child in _options) {
          _rmn._targets.Add(child);
        }
        _rmn.SuperAutoNavi(10f);
      }
      _rmn.enabled = _state == State.Wait;
    }

    /// <summary>
    /// This switches the option Button components on or off, alongside the _state check in Answer.
    /// </summary>
    void ButtonState (bool isCanClick) {
      foreach (var btn in _options.GetComponentsInChildren<Button>()) {
        btn.enabled = isCanClick;
      }
    }
    enum State {
      Init,
      Ask,
      Wait,
      Answer,
      Feedback,
      Finish,
    }
  }

}
