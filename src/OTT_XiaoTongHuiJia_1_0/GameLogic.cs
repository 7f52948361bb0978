/*
 * Runs a maze-walking round: it builds a random grid holding a single-cell-wide path from a start
 * cell in the bottom two rows to an end cell in the top row, draws it as rotated tile sprites, and
 * lets the player steer an actor along it. Four buttons or the arrow keys move the actor relative
 * to the way it faces. The _state field gates input so only one move is handled at a time;
 * stepping off the path counts as wrong and reaching the end counts as right. DoStart is
 * registered under "Start" on WisGlobal2, so button wiring and the first map wait until that entry
 * is called, and five reached ends lead to the "finish" call.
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

namespace OTT_XiaoTongHuiJia_1_0 {
  public class GameLogic : MonoBehaviour {

    public Sprite[] _sprite_blocks;
    public Sprite[] _sprite_actor;
    public GameObject _prefab_block;
    public GridLayoutGroup _map;
    public Transform _actor;
    public Transform _tips;
    public Transform _controls;

    public AudioSource _audio_source;
    public AudioClip _ae_ber;
    public AudioClip _ae_right;
    public AudioClip _ae_wrong;

    MultiInputHelper _mih;
    RowMajorNavi _rmn;
    IMObject _progress_bar;

    /// <summary>
    /// Answer and the key handling in Update act only while this is Wait, so input arriving during
    /// a tween or feedback is dropped.
    /// </summary>
    State _state = State.Init;
    int _progress;
    int _wrong_count;

    /// <summary>
    /// Indexed [row, column]; path cells hold 0x10 plus a mask of their path neighbours (1 left, 2
    /// up, 4 right, 8 down, which is 1 shifted by the DIRS index), while every other cell stays at
    /// 16 or below.
    /// </summary>
    int[,] _map_data;
    /// <summary>
    /// Both hold {x, y}.
    /// </summary>
    int[] _map_start;
    int[] _map_end;
    /// <summary>
    /// Holds {x, y, facing}; facing indexes both DIRS and _sprite_actor.
    /// </summary>
    int[] _actor_state;

    /// <summary>
    /// Works in three passes: union-find opens random cells until start and end are connected, a
    /// breadth-first search finds a shortest route through the open cells, and that route is then
    /// rewritten as neighbour masks. Cells come out as 0 (closed), 1 (open, not reached), 2
    /// (visited) or 0x10|mask (on the path).
    /// </summary>
    int [,] GenerateMap (int w, int h, int x1, int y1, int x2, int y2) {
      int[,] block = new int[h,w];
      int index_start = y1 * w + x1;
      int index_end = y2 * w + x2;
      int[] parents = Enumerable.Range(0, w * h).ToArray();
      Func<int, int> gp = null;
      // Finds the root of a cell's set and points only the queried cell straight at it.
      gp = (i) => {
        int r = i;
        while (r != parents[r]) {
          r = parents[r];
        }
        parents[i] = r;
        return r;
      };
      Action<int, int> un = (i, j) => {
        parents[gp(i)] = parents[gp(j)];
      };

      // Start and end are opened first, so a neighbour opened before them is still joined to their
      // sets.
      block[y1,x1] = 1;
      block[y2,x2] = 1;
      // search (r, c) == is available?
      foreach (var j in Enumerable.Range(0, w * h).OrderBy(x => UnityEngine.Random.value).ToList()) {
        // Cells open in shuffled order, and each one is joined with its open neighbours; the loop
        // stops as soon as start and end share a root, which leaves only part of the grid open.
        var r = j / w;
        var c = j % w;
        block[r, c] = 1;

        if (r > 0 && block[r - 1, c] > 0) {
          un(j, j - w);
        }
        if (r < h - 1 && block[r + 1, c] > 0) {
          un(j, j + w);
        }
        if (c > 0 && block[r, c - 1] > 0) {
          un(j, j - 1);
        }
        if (c < w - 1 && block[r, c + 1] > 0) {
          un(j, j + 1);
        }

        if (gp(index_start) == gp(index_end)) {
          break;
        }
      }

      // BFS from start to end
      var queue = new LinkedList<int>();
      // Stores each reached cell's predecessor, used later to walk back from the end.
      var from_data = Enumerable.Repeat(-1, w * h).ToArray();

      queue.AddLast(index_start);
      // The BFS only enters cells equal to 1, so marking the start 3 keeps it from being queued
      // again and already counts it as path.
      block[y1, x1] = 3;
      while (queue.Count > 0) {
        var j = queue.First.Value;
        queue.RemoveFirst();
        var r = j / w;
        var c = j % w;

        if (r > 0 && block[r - 1, c] == 1) {
          block[r - 1, c] = 2;
          var k = (r - 1) * w + c;
          from_data[k] = j;
          queue.AddLast(k);
          // This break leaves the whole while loop, because the end now has a recorded
          // predecessor.
          if (k == index_end) {
            break;
          }
        }
        if (r < h - 1 && block[r + 1, c] == 1) {
          block[r + 1, c] = 2;
          var k = (r + 1) * w + c;
          from_data[k] = j;
          queue.AddLast(k);
          if (k == index_end) {
            break;
          }
        }
        if (c > 0 && block[r, c - 1] == 1) {
          block[r, c - 1] = 2;
          var k = r * w + (c - 1);
          from_data[k] = j;
          queue.AddLast(k);
          if (k == index_end) {
            break;
          }
        }
        if (c < w - 1 && block[r, c + 1] == 1) {
          block[r, c + 1] = 2;
          var k = r * w + (c + 1);
          from_data[k] = j;
          queue.AddLast(k);
          if (k == index_end) {
            break;
          }
        }
      }
      // Marks the route from the end back toward the start with 3. Because the route is a shortest
      // one, no two cells that are not consecutive on it touch, so inner cells get exactly two
      // mask bits and the two ends get one.
      var index_row = index_end;
      while (index_row != index_start) {
        var r = index_row / w;
        var c = index_row % w;
        block[r, c] = 3;
        index_row = from_data[index_row];
      }

      // generate connections
      for (var r = 0; r < h; r++) {
        for (var c = 0; c < w; c++) {
          // Example: path neighbours above and to the right give 2|4 = 6, stored as 0x16 (22).
          if (block[r, c] >= 3) {
            var cs = 0;
            if (r > 0 && block[r - 1, c] >= 3) {
              cs |= 2;
            }
            if (r < h - 1 && block[r + 1, c] >= 3) {
              cs |= 8;
            }
            if (c > 0 && block[r, c - 1] >= 3) {
              cs |= 1;
            }
            if (c < w - 1 && block[r, c + 1] >= 3) {
              cs |= 4;
            }
            block[r, c] = cs | 0x10;
          }
        }
      }
      return block;
    }

    void NewMap () {
      var mw = 10;
      var mh = 5;
      // The start row is 3 or 4 and the end row is always 0, so start and end never coincide.
      _map_start = new int[] { UnityEngine.Random.Range(0, mw), UnityEngine.Random.Range(mh - 2, mh) };
      _map_end = new int[] { UnityEngine.Random.Range(0, mw), 0 };
      _map_data = GenerateMap(mw, mh, _map_start[0], _map_start[1], _map_end[0], _map_end[1]);

      Tools.RemoveAllChildren(_map.transform);
      _map.constraint = GridLayoutGroup.Constraint.FixedRowCount;
      _map.constraintCount = mh;
      for (var r = 0; r < mh; r++) {
        for (var c = 0; c < mw; c++) {
          // Values above 16 are exactly the path cells, for example 0x15 for a straight left-right
          // piece.
          if (_map_data[r, c] > 16) {
            var cell_instance = UnityEngine.Object.Instantiate(_prefab_block, _map.transform, false);
            var img_block = cell_instance.transform.GetChild(0).GetComponent<Image>();
            // A single bit is a path end, 5 or 0xa is a straight run, and two neighbouring bits
            // form a corner.
            switch (_map_data[r, c] & 0xf) {
            case 0x1:
            case 0x2:
            case 0x4:
            case 0x8:
              img_block.sprite = _sprite_blocks[0];
              break;
            case 0x5:
            case 0xa:
              img_block.sprite = _sprite_blocks[1];
              break;
            case 0x3:
            case 0x6:
            case 0x9:
            case 0xc:
              img_block.sprite = _sprite_blocks[2];
              break;
            }
            // The rotation depends only on the mask; 1, 3 and 5 keep the sprite unrotated, and the
            // other masks turn it in 90-degree steps.
            switch (_map_data[r, c] & 0xf) {
            case 0x1:
            case 0x3:
            case 0x5:
              img_block.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
              break;
            case 0x2:
            case 0x6:
            case 0xa:
              img_block.transform.localRotation = Quaternion.Euler(0f, 0f, 270f);
              break;
            case 0x4:
            case 0xc:
              img_block.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
              break;
            case 0x8:
            case 0x9:
              img_block.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
              break;
            }

            // The end cell switches on the block's second child as its marker.
            if (c == _map_end[0] && r == _map_end[1]) {
              cell_instance.transform.GetChild(1).gameObject.SetActive(true);
            }
          } else {
            // The empty placeholder keeps child index r*mw+c valid for the actor lookups here and
            // in Answer.
            new GameObject().AddComponent<RectTransform>().SetParent(_map.transform, false);
          }
        }
      }

      // The start is a path end with a single path neighbour, so only one of these tests matches
      // and it makes the actor face along the path; for example, a path going up gives facing 1.
      var cx = _map_start[0];
      var cy = _map_start[1];
      if (cx > 0 && _map_data[cy, cx - 1] > 16) {
        _actor_state = new[] { cx, cy, 0 };
      }
      if (cx < mw - 1 && _map_data[cy, cx + 1] > 16) {
        _actor_state = new[] { cx, cy, 2 };
      }
      if (cy > 0 && _map_data[cy - 1, cx] > 16) {
        _actor_state = new[] { cx, cy, 1 };
      }
      if (cy < mh - 1 && _map_data[cy + 1, cx] > 16) {
        _actor_state = new[] { cx, cy, 3 };
      }

      _map.gameObject.SetActive(true);
      _actor.gameObject.SetActive(true);
      _actor.GetChild(0).GetComponent<Image>().sprite = _sprite_actor[_actor_state[2]];
      _actor.GetChild(0).GetComponent<Image>().SetNativeSize();
      // The position is read one frame later, after the grid layout has placed the cells that were
      // just created.
      StartCoroutine(Tools.DelayOneFrame(() => {
        _actor.position = _map.transform.GetChild(_actor_state[1] * mw + _actor_state[0]).position;
      }));
    }

    void Start () {
      WisGlobal2.WisSet("Reset", null);

      _mih = WisGlobal2.WisGet("MultiInputHelper") as MultiInputHelper;
      _rmn = WisGlobal2.WisGet("RowMajorNavi") as RowMajorNavi;
      _progress_bar = WisGlobal2.WisGet("ProgressBar") as IMObject;
      WisGlobal2.WisSet("Start", new Action(DoStart));
    }

    void DoStart () {
      // The child button order fixes the moves: forward, turn to the previous direction, turn to
      // the next direction, and back.
      var ctrls = _controls.GetComponentsInChildren<Button>();
      ctrls[0].onClick.AddListener(() => {
        Answer(0);
      });
      ctrls[1].onClick.AddListener(() => {
        Answer(-1);
      });
      ctrls[2].onClick.AddListener(() => {
        Answer(1);
      });
      ctrls[3].onClick.AddListener(() => {
        Answer(2);
      });
      // This only returns to Wait while the tips panel is showing.
      _tips.GetComponentInChildren<Button>().onClick.AddListener(() => {
        if (_state != State.Tips) {
          return;
        }
        Wait();
      });

      _progress_bar.Do("DoShowStar", _progress);

      SyncViews();
      Ask();
    }

    void Update () {
      if (_state != State.Wait) {
        return;
      }
      // On a frame where a confirm key is released, the direction keys are ignored; otherwise they
      // map to the same ops as the buttons.
      if (!MultiInputHelper.GetKeyUp(MultiInputHelper.CONFIRM_KEYS)) {
        if (MultiInputHelper.GetKeyUp(MultiInputHelper.UP_KEYS)) {
          Answer(0);
        }
        else if (MultiInputHelper.GetKeyUp(MultiInputHelper.LEFT_KEYS)) {
          Answer(-1);
        }
        else if (MultiInputHelper.GetKeyUp(MultiInputHelper.RIGHT_KEYS)) {
          Answer(1);
        }
        else if (MultiInputHelper.GetKeyUp(MultiInputHelper.DOWN_KEYS)) {
          Answer(2);
        }
      }
    }

    void Ask () {
      _state = State.Ask;

      NewMap();
      _wrong_count = 0;

      // After a 0.1 s pause, Ask moves to Wait and input is accepted.
      var seq_1 = DOTween.Sequence()
        .AppendInterval(0.1f)
        .AppendCallback(() => {
          Wait(true);
        });
    }

    void Wait (bool move_cursor = false) {
      _state = State.Wait;

      SyncViews();
      SyncRMN();
    }

    void ShowTips () {
      _state = State.Tips;

      SyncViews();
      SyncRMN();
    }

    void Answer (int op) {
      if (_state != State.Wait) {
        return;
      }
      _state = State.Answer;

      // The +4 keeps the sum non-negative before the modulo; for example, facing 0 (left) with op
      // -1 gives (0+4-1)%4 = 3, which is down.
      var dir = (_actor_state[2] + 4 + op) % 4;
      var seq_1 = DOTween.Sequence();

      var dx = DIRS[dir, 0];
      var dy = DIRS[dir, 1];
      var target_x = _actor_state[0] + dx;
      var target_y = _actor_state[1] + dy;
      // A target is movable only if it lies inside the grid and is a path cell.
      var movable = target_x >= 0 && target_x < _map_data.GetLength(1) && target_y >= 0 && target_y < _map_data.GetLength(0) && _map_data[target_y, target_x] > 16;
      var reach_end = target_x == _map_end[0] && target_y == _map_end[1];

      if (movable) {
        _actor_state[0] = target_x;
        _actor_state[1] = target_y;
        // Going back (op 2) moves the actor the opposite way but keeps its facing.
        if (op != 2) {
          _actor_state[2] = dir;
        }
        _actor.GetChild(0).GetComponent<Image>().sprite = _sprite_actor[_actor_state[2]];
        _actor.GetChild(0).GetComponent<Image>().SetNativeSize();
        // This child index matches r*width+c because of the placeholders that NewMap adds.
        var block = _map.transform.GetChild(target_y * _map_data.GetLength(1) + target_x);

        seq_1.Append(Tools.DOPlayAudio(_audio_source, _ae_ber, 0f))
          .Append(_actor.DOMove(block.position, 0.3f))
          ;
        // The state stays Answer until the move tween ends, so no second move can start in the
        // middle of one.
        if (reach_end) {
          seq_1.AppendCallback(() => {
            Feedback(true);
          });
        } else {
          seq_1.AppendCallback(() => {
            _state = State.Wait;
          });
        }
      } else {
        // A move off the path leaves the actor where it is and is scored as wrong.
        Feedback(false);
      }
    }

    void Feedback (bool is_right) {
      _state = State.Feedback;

      SyncViews();
      SyncRMN();

      var seq_1 = DOTween.Sequence();

      _audio_source.PlayOneShot(is_right ? _ae_right : _ae_wrong);

      if (is_right) {
        // On success the actor shows sprite 1, the up-facing index.
        _actor.GetChild(0).GetComponent<Image>().sprite = _sprite_actor[1];
        _actor.GetChild(0).GetComponent<Image>().SetNativeSize();
        seq_1.Append(_actor.DOScale(0.8f, 0.5f))
          .AppendCallback(() => {
            _actor.localScale = Vector3.one;
            _actor.gameObject.SetActive(false);
          })
          .AppendInterval(0.5f)
          .AppendCallback(() => {
            _progress++;
            _progress_bar.Do("DoShowStar", _progress);
            // Five solved maps finish the game; otherwise a fresh map is built.
            if (_progress >= 5) {
              Finish();
            } else {
              Ask();
            }
          });
      } else {
        seq_1.Append(Tools.DOShakeRotZ(_actor, 0.5f, 5f, 2f));
        _wrong_count++;
        // The fourth wrong move resets the count and calls "help"; Wait resumes only when that
        // call's callback fires.
        if (_wrong_count >= 4) {
          _wrong_count = 0;
          seq_1.AppendCallback(() => {
            WisGlobal2.WisDo("help", null, (o) => {
              Wait();
            });
          });
        } else {
          seq_1.AppendCallback(() => {
            Wait();
          });
        }
      }
    }

    void Finish () {
      _state = State.Finish;
      var seq_1 = DOTween.Sequence()
        .AppendInterval(1f)
        .AppendCallback(() => {
          WisGlobal2.WisDo("finish", null, null);
        });
    }

    void SyncViews () {
      _tips.gameObject.SetActive(_state == State.Tips);
    }

    void SyncRMN () {
      // The tip buttons are registered only on the first call, when the target list is empty;
      // later calls just switch navigation on while in Tips.
      if (_rmn._targets.Count == 0) {
        foreach (var btn in _tips.GetComponentsInChildren<Button>()) {
          _rmn._targets.Add(btn.transform);
        }
        _rmn.SuperAutoNavi(10f);
      }
      _rmn.enabled = _state == State.Tips;
    }

    /// <summary>
    /// Each row is {dx, dy}: 0 left, 1 up, 2 right, 3 down, with y growing toward lower rows, so
    /// adding 1 to a facing turns it clockwise on screen.
    /// </summary>
    static int[,] DIRS = new int[,] { { -1, 0 }, { 0, -1 }, { 1, 0 }, { 0, 1 } };
    enum State {
      Init,
      Ask,
      Wait,
      Tips,
      Answer,
      Feedback,
      Finish,
    }
  }

}
