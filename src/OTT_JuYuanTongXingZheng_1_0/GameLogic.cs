/*
 * Runs a picture quiz: a voiced prompt asks for one of three boxed objects, and the correct box is
 * loaded onto a car that drives away. In single mode, WaitAsk goes straight to Ask with the next
 * shuffled quest. In double mode, it pushes a button list to a phone through the embedded web
 * server, and the phone's reply picks the quest. Ask builds the options and plays the prompt, Wait
 * opens input and navigation, and Answer and Feedback score the pick, returning to WaitAsk after a
 * correct one until five rounds finish.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using FenlaBex;
using OTTUtils_1_0;
using static Navigator;
using Wis = OTTUtils_1_0.WisGlobal2;
using JsonUtility = UnityEngine.JsonUtility;
using Random = UnityEngine.Random;
using JMapper = JsonMapper_1_0.JsonMapper;
using System;
using System.Linq;
using System.Collections.Generic;

namespace OTT_JuYuanTongXingZheng_1_0
{
  public class GameLogic : MonoBehaviour
  {
    public Sprite _sprite_box;
    public Sprite[] _sprite_objects;
    public AudioClip[] _audio_quests;
    public string[] _text_quests;
    public GameObject _prefab_option;
    public Transform _options;
    public Transform _blank;
    public Transform _car;
    public EmbeddedWebServer _ews;
    public AudioSource _audio_source;
    public AudioClip _ae_ber;
    public AudioClip _ae_car;
    public AudioClip _ae_right;
    public AudioClip _ae_wrong;

    MultiInputHelper _mih = null;
    RowMajorNavi _rmn = null;
    IMObject _progress_bar;
    Button _button_ask_again;
    OTTUtils_1_0.WisGlobal2_OTT.PlayerModeSwitch _player_mode_switch;
    ParentPanel _player_parent_panel;

    State _state = State.Init;
    PlayerMode _player_mode = PlayerMode.Single;
    int _progress = 0;
    List<int> _next_quest;
    int _quest;
    List<int> _cands;
    int _right_index;
    int _wrong_count;
    
    /// <summary>
    /// Per quest: the first column picks a group of three object sprites (group g is sprites
    /// 3g..3g+2), the second the right object's offset inside group quest/2. E.g. quest 3, row
    /// {1,1}: candidates 3,4,5, right object 3/2*3+1 = 4.
    /// </summary>
    int[,] QUESTS = new int[,] {
      { 0, 1 },
      { 0, 2 },
      { 1, 2 },
      { 1, 1 },
      { 2, 2 },
      { 2, 0 },
    };

    /// <summary>
    /// Car start position, restored at each Ask after the previous drive-off.
    /// </summary>
    Vector3 _car_pos_bak;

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
      _button_ask_again = Wis.WisGet("ButtonAskAgain") as Button;
      // Mode changes are allowed only in WaitAsk or Wait. Either choice resets progress and stars
      // and restarts the round. Cancelling rebuilds navigation and, if answers are open, puts the
      // cursor back on the first option.
      _player_mode_switch = new OTTUtils_1_0.WisGlobal2_OTT.PlayerModeSwitch {
        _ews = _ews,
        CanSwitch = () => _state == State.WaitAsk || _state == State.Wait,
        OnCancel = () => {
          SyncRMN();
          if (_state == State.Wait)
            _rmn.SetPos(_options.GetChild(0));
        },
        OnSingle = () => {
          _player_mode = PlayerMode.Single;
          _progress = 0;
          _progress_bar.Do("DoShowStar", _progress);
          WaitAsk();
        },
        OnDouble = () => {
          _player_mode = PlayerMode.Double;
          _progress = 0;
          _progress_bar.Do("DoShowStar", _progress);
          WaitAsk();
        },
      };
      Wis.WisSet("PlayerModeSwitch", _player_mode_switch);
      _player_parent_panel = Wis.WisGet("PlayerParentPanel") as ParentPanel;
      _player_parent_panel._ews = _ews;
      Wis.WisSet("Start", new Action(DoStart));
    }

    void DoStart()
    {
      _button_ask_again.onClick.AddListener(() => {
        // Replays the prompt only while answers are open. Switching to Ask empties the navigation
        // targets until Wait restores them and re-enables the button.
        if (_state != State.Wait)
          return;
        _state = State.Ask;
        _button_ask_again.interactable = false;
        SyncRMN();
        var sequence = DOTween.Sequence();
        sequence.Append(_audio_source.DOPlayAudio(_audio_quests[_quest]));
        sequence.AppendCallback(() => Wait());
      });
      _ews._simple_handler.AddListener((s) => {
        // A null message re-sends the button layout and notifies the mode switch.
        if (s == null)
        {
          PushButtons();
          _player_mode_switch.OnScan();
          return;
        }
        // Phone choices count only in double mode while a quest is awaited. The string is the op
        // index sent by PushButtons; a non-numeric one is silently ignored.
        if (ShouldUsePhone())
        {
          try
          {
            var index = int.Parse(s);
            Ask(index);
          }
          catch (Exception) { }
        }
      });
      // Shuffled order of all quests; Ask keeps rotating it.
      _next_quest = Enumerable.Range(0, _audio_quests.Length).OrderBy(x => Random.value).ToList();
      _car_pos_bak = _car.localPosition;
      WaitAsk();
    }

    void WaitAsk()
    {
      _state = State.WaitAsk;
      SyncViews();
      SyncRMN();
      // Child 0 of the blank stays; boxes placed there by earlier correct answers are destroyed.
      for (int i = 1; i < _blank.childCount; i++)
        Destroy(_blank.GetChild(i).gameObject);
      _options.RemoveAllChildren();
      if (_player_mode == PlayerMode.Double)
        PushButtons();
      else
        Ask();
    }

    void Ask(int quest = -1)
    {
      _state = State.Ask;
      _quest = quest;
      // The default -1, or any out-of-range index, falls back to the front of the queue.
      if (_quest < 0 || _quest >= _audio_quests.Length)
        _quest = _next_quest[0];
      // Remove then Add moves the quest to the back whether it came from the queue or the phone;
      // e.g. [3,0,5] with phone choice 0 becomes [3,5,0].
      _next_quest.Remove(_quest);
      _next_quest.Add(_quest);
      // options
      _cands = Enumerable.Range(QUESTS[_quest, 0] * 3, 3).OrderBy(x => Random.value).ToList();
      // The table keeps the right object among the three candidates, so IndexOf gives its shuffled
      // position.
      _right_index = _cands.IndexOf(_quest / 2 * 3 + QUESTS[_quest, 1]);
      _wrong_count = 0;
      SyncViews();
      SyncRMN();
      _car.localPosition = _car_pos_bak;
      var sequence = DOTween.Sequence();
      for (int i = 0; i < _cands.Count; ++i)
      {
        // Per-iteration copy so each listener passes its own option number.
        var i0 = i;
        var option = Instantiate(_prefab_option, _options).transform;
        option.GetChild(0).GetComponent<Image>().sprite = _sprite_box;
        option.GetChild(0).GetComponent<Image>().SetNativeSize();
        option.GetChild(0).GetChild(0).GetComponent<Image>().sprite = _sprite_objects[_cands[i]];
        option.GetChild(0).GetChild(0).GetComponent<Image>().SetNativeSize();
        option.GetComponentInChildren<Button>().onClick.AddListener(() => Answer(i0));
        option.GetChild(0).localScale = Vector3.zero;
        sequence.Append(option.GetChild(0).DOScale(1f, 0.3f));
        sequence.Join(_audio_source.DOPlayAudio(_ae_ber, 0));
      }
      // SyncViews just enabled the button; it stays off while the prompt plays, until Wait's
      // SyncViews turns it back on.
      _button_ask_again.interactable = false;
      sequence.Append(_audio_source.DOPlayAudio(_audio_quests[_quest]));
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
        SyncViews();
        SyncRMN();
        _audio_source.PlayOneShot(_ae_ber);
        var item = (RectTransform)_options.GetChild(index).GetChild(0);
        // Reparenting keeps the box's world position; it then slides to the blank's centre, raised
        // by half its own height.
        item.SetParent(_blank, true);
        sequence.Append(item.DOLocalMove(new Vector3(0, item.sizeDelta.y / 2, 0), 1));
        sequence.Append(_audio_source.DOPlayAudio(_ae_right, 1));
        sequence.AppendInterval(0.1f);
        sequence.Append(_audio_source.DOPlayAudio(_ae_car, 0));
        // The other options shrink while the car sound plays.
        foreach (Transform o in _options)
          sequence.Join(o.DOScale(0f, 0.5f));
        // The target x is read when the sequence is built, from the position Ask reset, so the car
        // ends 2000 units left of its start.
        sequence.Append(_car.DOLocalMoveX(_car.localPosition.x - 2000, 2f));
        sequence.AppendCallback(() => {
          _progress++;
          _progress_bar.Do("DoShowStar", _progress);
          if (_progress >= 5)
            Finish();
          else
            WaitAsk();
        });
        return;
      }
      // wrong
      _audio_source.PlayOneShot(_ae_wrong);
      sequence.Append(_options.GetChild(index).GetChild(0).DOShakeRotZ(0.5f, 5f, 2));
      sequence.AppendInterval(0.1f);

      _wrong_count++;
      // After four misses the counter resets and the global help runs; its callback reopens Wait
      // without moving the cursor.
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
      // Runs on every state change, so the button is enabled by default. The phone panel shows
      // only in double mode while a quest is awaited.
      _button_ask_again.interactable = true;
      _player_parent_panel.gameObject.SetActive(ShouldUsePhone());
    }

    void SyncRMN()
    {
      {
        // Targets are rebuilt on every call and filled only in Wait, with the mode-switch
        // controls, the ask-again button and then the options. Navigation is disabled whenever the
        // list ends up empty.
        _rmn._targets.Clear();
        if (_state == State.Wait)
        {
          foreach (var o in _player_mode_switch._transforms)
            _rmn._targets.Add(o);
          _rmn._targets.Add(_button_ask_again.transform);
          foreach (Transform o in _options)
            _rmn._targets.Add(o);
        }
        _rmn.SuperAutoNavi(50f);
        _rmn.enabled = _rmn._targets.Count > 0;
      }
    }

    Sequence Speak(AudioClip ac, float ratio = 1f)
    {
      return Wis.WisDo("speak", ac) as Sequence;
    }

    bool CanUsePhone()
    {
      return _state == State.WaitAsk;
    }

    bool ShouldUsePhone()
    {
      // Phone input is taken only in double mode and only in WaitAsk; after that the quest is
      // fixed.
      return _player_mode == PlayerMode.Double && CanUsePhone();
    }

    void PushButtons()
    {
      // One phone button per quest text, with op holding its index as a string; the DoStart
      // handler parses that op back into Ask.
      var json = JMapper.ToJson(new EmbeddedWebServer.ButtonsConfig {
        style = "b9x2",
        buttons = Enumerable.Range(0, _text_quests.Length).Select(i =>
          new EmbeddedWebServer.ButtonInfo { name = _text_quests[i], op = i.ToString() }).ToArray(),
      });
      _ews.pushEvent(json);
    }
  }
}
