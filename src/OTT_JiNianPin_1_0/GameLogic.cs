/*
 * Runs a shopping-sum quiz: each round fills the wallet with three cash notes and shows four goods
 * with prices, and the player picks the good whose price equals the wallet total. Start publishes
 * DoStart under the global "Start" key. DoStart builds the quest list, wires the option buttons
 * and calls Ask. Ask lays out the round in a tween and ends in Wait, the only state in which
 * Answer takes input. Feedback then returns to Wait, or after a correct pick moves on to Ask, or
 * to Finish once five rounds are done.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using FenlaBex;
using OTTUtils_1_0;
using static Navigator;
using Wis = OTTUtils_1_0.WisGlobal2;

using Random = UnityEngine.Random;
using JMapper = JsonMapper_1_0.JsonMapper;
using System;
using System.Linq;
using System.Collections.Generic;

namespace OTT_JiNianPin_1_0
{
  public class GameLogic : MonoBehaviour
  {
    public Sprite[] _sprite_goods;
    public Sprite[] _sprite_cashes;
    public int[] _value_cashes;
    public Transform _options;
    public Transform _wallet;
    public Transform _target;
    public GameObject _particle;
    public AudioSource _audio_source;
    public AudioClip _ae_ber;
    public AudioClip _ae_right;
    public AudioClip _ae_wrong;

    MultiInputHelper _mih = null;
    RowMajorNavi _rmn = null;
    IMObject _progress_bar;

    State _state = State.Init;
    int _progress = 0;
    List<int[]> _next_quest;
    int[] _quest;
    int _right_index;
    int _wrong_count;

    enum PlayerMode
    {
      Single,
      Double,
    }

    enum State
    {
      Init,
      WaitAsk,
      Ask,
      Wait,
      Answer,
      Feedback,
      Finish,
    }

    void Start()
    {
      Wis.WisSet("Reset", null);
      _mih = Wis.WisGet("MultiInputHelper") as MultiInputHelper;
      _rmn = Wis.WisGet("RowMajorNavi") as RowMajorNavi;
      _progress_bar = Wis.WisGet("ProgressBar") as IMObject;
      Wis.WisSet("Start", new Action(DoStart));
    }

    void DoStart()
    {
      var n = _value_cashes.Length;
      // Each x in 0..n³-1 is read as three base-n digits, one cash index each; e.g. n=4, x=27
      // gives [1,2,3]. The list is shuffled first, and only sums under 100 are kept, which keeps
      // the total below the 99 upper bound Ask draws prices from. Take may return fewer than five
      // if few combinations pass.
      _next_quest = Enumerable.Range(0, (int)Mathf.Pow(n, 3)).OrderBy(x => Random.value).Select(x => new[] { x / (n * n), x / n % n, x % n }).Where(x => x.Sum(y => _value_cashes[y]) < 100).Take(5).ToList();
      for (int i = 0; i < _options.childCount; ++i)
      {
        // Per-iteration copy so each listener passes its own option number.
        var i0 = i;
        _options.GetChild(i).GetComponentInChildren<Button>().onClick.AddListener(() => Answer(i0));
      }
      Ask();
    }

    void Ask()
    {
      _state = State.Ask;
      _quest = _next_quest[0];
      // Moves the current quest to the back so the next call takes the following one.
      _next_quest.Add(_next_quest[0]);
      _next_quest.RemoveAt(0);
      var sum = _quest.Sum(x => _value_cashes[x]);
      // Four prices from 1–99, the wallet total among them per the predicate. Option i shows
      // goods[i] with price cands[i], so the target good is the one priced at the total.
      var cands = Tools.RandomSubsetWithValidElements(Enumerable.Range(1, 99), x => x == sum, 4);
      var goods = _sprite_goods.OrderBy(x => Random.value).Take(4).ToList();
      _right_index = cands.IndexOf(sum);
      _wrong_count = 0;
      SyncViews();
      // Options pop in one after another, each with a click; the wallet notes then pop in
      // together, joined to the sound appended after the loop.
      var sequence = DOTween.Sequence();
      for (int i = 0; i < goods.Count; ++i)
      {
        var option = _options.GetChild(i);
        option.GetChild(0).GetComponent<Image>().sprite = goods[i];
        option.GetChild(0).GetComponent<Image>().SetNativeSize();
        option.GetChild(1).GetChild(1).GetComponent<Text>().text = cands[i].ToString();
        option.GetChild(0).localScale = Vector3.zero;
        option.GetChild(1).localScale = Vector3.zero;
        sequence.Append(option.GetChild(0).DOScale(1f, 0.3f).SetEase(Ease.OutBack));
        sequence.Join(option.GetChild(1).DOScale(1f, 0.3f).SetEase(Ease.OutBack));
        sequence.Join(_audio_source.DOPlayAudio(_ae_ber, 0));
      }
      sequence.Append(_audio_source.DOPlayAudio(_ae_ber, 0));
      for (int i = 0; i < _quest.Length; ++i)
      {
        var cash = _wallet.GetChild(i);
        cash.GetChild(0).GetComponent<Image>().sprite = _sprite_cashes[_quest[i]];
        cash.GetChild(0).localScale = Vector3.zero;
        sequence.Join(cash.GetChild(0).DOScale(1f, 0.3f).SetEase(Ease.OutBack));
      }
      var target = _target.GetChild(0).GetComponent<Image>();
      target.sprite = goods[_right_index];
      target.SetNativeSize();
      // Hidden until a correct answer grows it in Feedback.
      _target.GetChild(0).localScale = Vector3.zero;
      sequence.AppendCallback(() => Wait(true));
    }

    void Wait(bool set_cursor = false)
    {
      _state = State.Wait;
      SyncViews();
      SyncRMN();
      if (set_cursor)
        _rmn.SetPos(_options.GetChild(0));
    }

    void Answer(int index)
    {
      // Drops clicks that arrive while a round animates or after it was answered.
      if (_state != State.Wait)
        return;
      _state = State.Answer;
      Feedback(_right_index == index, index);
    }

    void Feedback(bool is_right, int index)
    {
      _state = State.Feedback;
      var sequence = DOTween.Sequence();
      if (is_right)
      {
        // State is already Feedback, so SyncRMN disables navigation for the animation.
        SyncViews();
        SyncRMN();
        _audio_source.PlayOneShot(_ae_ber);
        sequence.Append(_options.GetChild(index).GetChild(0).DOScale(0f, 0.3f).SetEase(Ease.InBack));
        sequence.Join(_options.GetChild(index).GetChild(1).DOScale(0f, 0.3f).SetEase(Ease.InBack));
        sequence.Append(_target.GetChild(0).DOScale(1f, 0.3f).SetEase(Ease.OutBack));
        sequence.AppendInterval(0.5f);
        sequence.AppendCallback(() => {
          // Turning it off and on again restarts the effect each time.
          _particle.SetActive(false);
          _particle.SetActive(true);
        });
        sequence.Append(_audio_source.DOPlayAudio(_ae_right));
        sequence.AppendInterval(1f);
        sequence.AppendCallback(() => {
          _progress++;
          _progress_bar.Do("DoShowStar", _progress);
          if (_progress >= 5)
            Finish();
          else
            Ask();
        });
        return;
      }
      // wrong
      _audio_source.PlayOneShot(_ae_wrong);
      sequence.Append(_options.GetChild(index).GetChild(0).DOShakeRotZ(0.5f, 5f, 2));
      sequence.AppendInterval(0.5f);
      
      _wrong_count++;
      // After four misses the counter resets and the global help runs; its callback returns to
      // Wait without moving the cursor.
      if (_wrong_count >= 4)
      {
        _wrong_count = 0;
        sequence.AppendCallback(() => Wis.WisDo("help", null, (o) => Wait()));
        return;
      }
      sequence.AppendCallback(() => Wait());
    }

    void Finish()
    {
      _state = State.Finish;
      var sequence = DOTween.Sequence();
      sequence.AppendInterval(1);
      sequence.AppendCallback(() => Wis.WisDo("finish"));
    }

    void SyncViews()
    {
    }


    void SyncRMN()
    {
      // Targets are filled and auto-linked only on the first call; later calls only enable
      // navigation in Wait and disable it in every other state.
      if (_rmn._targets.Count == 0)
      {
        foreach (Transform o in _options)
          _rmn._targets.Add(o);
        _rmn.SuperAutoNavi(10f);
      }
      _rmn.enabled = _state == State.Wait;
    }

    Sequence Speak(AudioClip ac, float ratio = 1f)
    {
      // Hands the clip to the global speak handler; the `as` cast yields null if the result isn't
      // a Sequence.
      return Wis.WisDo("speak", ac) as Sequence;
    }
  }
}
