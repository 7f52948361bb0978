/*
 * Moves a navigation cursor among a list of targets set in the inspector. For each up, down, left
 * or right key press, it picks the target that lies best in that screen direction. Reload turns
 * _targets into items, the SetPos overloads clamp an index or pick the nearest item and pass the
 * position to _mih, and Update scores every item against the current one. _items and _cur_index
 * are shared by enabling, key input and LateUpdate tracking. _is_active and _mih come from the
 * base class and decide whether a cursor move is passed on at all.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Object = UnityEngine.Object;

namespace OTTUtils_1_0
{
    public class DynamicNavi : CursorNaviBase
    {
        /// <summary>
        /// When true, LateUpdate puts the cursor back on the current item every frame while the
        /// mouse is idle, so the cursor follows targets that move.
        /// </summary>
        public bool _tracking = true;
        /// <summary>
        /// When true, a key press with no item ahead wraps to the item furthest behind instead of
        /// staying put.
        /// </summary>
        public bool _looping = true;
        /// <summary>
        /// Sets the width of the accepted cone: an item counts as ahead only if its sideways offset
        /// is under dot / _ratio, so 0.8 allows 1.25 pixels sideways per pixel forward. It also
        /// weighs sideways offset in the ranking.
        /// </summary>
        public float _ratio = 0.8f;

        public List<Transform> _targets = null;

        List<Item> _items = new List<Item>();
        int _cur_index = 0;

        public void SetPos(int index)
        {
            if (_items.Count == 0)
                return;
            // Clamps the index into range, e.g. 7 with 3 items becomes 2 and -1 becomes 0. It is
            // stored even when inactive, so a later activation restores it.
            _cur_index = Mathf.Min(Mathf.Max(index, 0), _items.Count - 1);

            if (!_is_active)
                return;
            if (_mih)
                _mih.SetPos(_items[_cur_index].target, false);
        }

        public void SetPos(Vector2 pos)
        {
            int idx = 0;
            // -1 marks that no distance has been seen yet; with no items idx stays 0 and
            // SetPos(int) returns at once.
            float pivot = -1;
            for (int i = 0; i < _items.Count; ++i)
            {
                Vector3 sp = MultiInputHelper.GetScreenPos(_items[i].target);
                float dist = (pos - new Vector2(sp.x, sp.y)).magnitude;

                if (pivot < 0 || pivot > dist)
                {
                    pivot = dist;
                    idx = i;
                }
            }

            SetPos(idx);
        }

        public void SetPos(Transform t)
        {
            SetPos(MultiInputHelper.GetScreenPos(t));
        }

        public void Reload()
        {
            _items.Clear();
            foreach (var t0 in _targets.Where(t => t != null))
            {
                // A child named "cursorposition" overrides where the cursor lands, while the
                // select event is still read from the listed object itself.
                var t1 = t0.Find("cursorposition");
                var item = new Item()
                {
                    target = t1 == null ? t0 : t1,
                    evt = t0.GetComponent<CursorEvent>(),
                };
                _items.Add(item);
            }

            // Snaps to whichever new item is nearest the pointer's current position.
            if (_mih)
                SetPos(_mih.GetPos());
        }

        /// <summary>
        /// Unit screen direction per move, indexed by the dir value that Update derives from the
        /// key sets.
        /// </summary>
        static float[,] c_vec = new float[,]
        {
            // up
            { 0, 1 },
            // down
            { 0, -1 },
            // left
            { -1, 0 },
            // right
            { 1, 0 },
        };

        class Item
        {
            public Transform target;
            public CursorEvent evt;
        }

        void OnEnable()
        {
            // Items are built only once; later changes to _targets need an explicit Reload.
            if (_items.Count == 0)
                Reload();
            SetPos(_cur_index);
            ShowCursor();
        }

        void OnDisable()
        {
            HideCursor(0.4f);
        }

        void Update()
        {
            if (!_is_active)
                return;

            if (_items.Count > 0)
            {
                int dir = -1;
                // The order decides dir. UP_KEYS and DOWN_KEYS are checked first, so Up arrow and
                // W resolve to up even though PREV_KEYS also lists them. That leaves Left, A and
                // PageUp for left, and likewise Right, D and PageDown for right.
                KeyCode[][] key_sets = new KeyCode[][]
                {
                    MultiInputHelper.UP_KEYS,
                    MultiInputHelper.DOWN_KEYS,
                    MultiInputHelper.PREV_KEYS,
                    MultiInputHelper.NEXT_KEYS,
                };
                for (int i = 0; i < 4; ++i)
                {
                    foreach (var key in key_sets[i])
                    {
                        if (Input.GetKeyDown(key))
                        {
                            dir = i;
                            break;
                        }
                    }
                    if (dir != -1)
                        break;
                }

                if (dir != -1)
                {
                    // Clamps in case _items shrank after _cur_index was set.
                    _cur_index = Mathf.Min(Mathf.Max(_cur_index, 0), _items.Count - 1);
                    var pos0 = MultiInputHelper.GetScreenPos(_items[_cur_index].target);

                    var scores1 = _items
                        .Select(t =>
                        {
                            var pos1 = MultiInputHelper.GetScreenPos(t.target);

                            // dotprod is the forward distance along the move direction and
                            // crossprod the absolute sideways distance. E.g. moving right from
                            // (100,100) to (200,150) gives dot 100 and cross 50, so with ratio 0.8
                            // the score is (60, 162.5).
                            float dotprod = c_vec[dir, 0] * (pos1.x - pos0.x) + c_vec[dir, 1] * (pos1.y - pos0.y);
                            float crossprod = c_vec[dir, 1] * (pos1.x - pos0.x) - c_vec[dir, 0] * (pos1.y - pos0.y);
                            crossprod = Mathf.Abs(crossprod);
                            return new Vector2(dotprod - crossprod * _ratio, dotprod + crossprod / _ratio);
                        })
                        .ToArray();
                    int p_idx = -1, n_idx = -1;
                    float p_score = 0, n_score = 0;
                    for (int i = 0; i < scores1.Length; ++i)
                    {
                        // A positive first component means the item lies inside the forward cone,
                        // and among those the smallest second component wins, which favours near,
                        // well-aligned items. The current item scores (0,0) and always falls in
                        // the other group, so n_idx is set whenever items exist.
                        if (scores1[i][0] > 0)
                        {
                            if (p_idx < 0 || p_score > scores1[i][1])
                            {
                                p_idx = i;
                                p_score = scores1[i][1];
                            }
                        }
                        else
                        {
                            if (n_idx < 0 || n_score > scores1[i][1])
                            {
                                n_idx = i;
                                n_score = scores1[i][1];
                            }
                        }
                    }

                    // An item ahead wins. Otherwise, with _looping, the lowest score among the
                    // rest wins, which favours the item furthest back along the direction; with
                    // neither, the index stays as it was.
                    if (p_idx >= 0)
                        _cur_index = p_idx;
                    else if (_looping)
                        _cur_index = n_idx;
                    _cur_index = Mathf.Min(Mathf.Max(_cur_index, 0), _items.Count - 1);

                    var target1 = _items[_cur_index];
                    // The cursor is placed with by_user true and the select event fires even when
                    // the index did not change, as happens with no item ahead and looping off.
                    if (_mih)
                        _mih.SetPos(target1.target, true);
                    if (target1.evt != null)
                        target1.evt.eventOnSelect.Invoke();
                }
            }
        }

        void LateUpdate()
        {
            if (!_is_active)
                return;
            // Runs after every Update, so tracking uses the index chosen this frame.
            if (_tracking && _items.Count > 0 && _mih && _mih.IsMouseIdle())
                SetPos(_cur_index);
        }

        void OnDestroy()
        {
            // Removes this navigator from the helper's stack so a destroyed navigator is not left
            // there.
            if (_mih)
                _mih.DetachNavi(this);
        }
    }
}
