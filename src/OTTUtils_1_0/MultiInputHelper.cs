/*
 * Lets keyboard navigation and the mouse drive the same UI pointer. Static key tables and helpers
 * read Unity's Input for confirm, back and arrow-style keys. An instance keeps a stack of
 * navigators ordered by priority and activates only the top one. It installs a private BaseInput
 * as the input module's override, so the UI sees a virtual mouse whose position navigators set
 * through SetPos and whose button 0 confirm keys also press. The pointer stays idle, meaning
 * keyboard-driven and drawn with _cursor, until the real mouse moves; SyncCursor keeps cursor
 * visibility and button use in step with the top navigator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

namespace OTTUtils_1_0
{
    public class MultiInputHelper : MonoBehaviour
    {
        /// <summary>
        /// Holding any of these also presses the virtual mouse button 0 in MultiInput.Update.
        /// </summary>
        public static KeyCode[] CONFIRM_KEYS = new KeyCode[]
        {
            KeyCode.Return,
            KeyCode.KeypadEnter,
            KeyCode.JoystickButton0,
            (KeyCode)10,
        };

        public static KeyCode[] CANCEL_KEYS = new KeyCode[]
        {
            // 'esc' & 'backspace'
            KeyCode.Escape,
            KeyCode.Backspace,
        };

        public static KeyCode[] BACK_KEYS = new KeyCode[]
        {
            // 'esc' & 'backspace'
            KeyCode.Escape,
            KeyCode.Backspace,
        };

        /// <summary>
        /// The previous and next sets merge both axes plus the paging keys; GetArrayKeyDown and
        /// GetAnyKeyDown use them to detect any navigation press.
        /// </summary>
        public static KeyCode[] PREV_KEYS = new KeyCode[]
        {
            KeyCode.UpArrow,
            KeyCode.LeftArrow,
            KeyCode.W,
            KeyCode.A,
            KeyCode.PageUp,
        };

        public static KeyCode[] NEXT_KEYS = new KeyCode[]
        {
            KeyCode.DownArrow,
            KeyCode.RightArrow,
            KeyCode.S,
            KeyCode.D,
            KeyCode.PageDown,
        };

        public static KeyCode[] UP_KEYS = new KeyCode[]
        {
            KeyCode.UpArrow,
            KeyCode.W,
        };

        public static KeyCode[] DOWN_KEYS = new KeyCode[]
        {
            KeyCode.DownArrow,
            KeyCode.S,
        };

        public static KeyCode[] LEFT_KEYS = new KeyCode[]
        {
            KeyCode.LeftArrow,
            KeyCode.A,
        };

        public static KeyCode[] RIGHT_KEYS = new KeyCode[]
        {
            KeyCode.RightArrow,
            KeyCode.D,
        };

        /// <summary>
        /// Returns true if any code went down this frame, stopping at the first hit; an empty
        /// sequence returns false.
        /// </summary>
        public static bool GetKeyDown(IEnumerable<KeyCode> codes)
        {
            foreach (var c in codes)
            {
                if (Input.GetKeyDown(c))
                    return true;
            }
            return false;
        }

        public static bool GetKeyUp(IEnumerable<KeyCode> codes)
        {
            foreach (var c in codes)
            {
                if (Input.GetKeyUp(c))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when any previous or next key, on either axis, went down this frame.
        /// </summary>
        public static bool GetArrayKeyDown()
        {
            foreach (var c in PREV_KEYS.Concat(NEXT_KEYS))
            {
                if (Input.GetKeyDown(c))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Same as GetArrayKeyDown, but confirm keys also count.
        /// </summary>
        public static bool GetAnyKeyDown()
        {
            foreach (var c in PREV_KEYS.Concat(NEXT_KEYS).Concat(CONFIRM_KEYS))
            {
                if (Input.GetKeyDown(c))
                    return true;
            }
            return false;
        }

        public static bool GetBackKeyDown()
        {
            return GetKeyDown(BACK_KEYS);
        }

        /// <summary>
        /// Both must be assigned before the component is enabled, since OnEnable reads and changes
        /// them.
        /// </summary>
        public EventSystem _event_system = null;
        public BaseInputModule _base_input_module = null;
        /// <summary>
        /// Optional on-screen cursor. While it is active, Update moves it to the virtual pointer
        /// each frame, and SyncCursor hides it once the real mouse is in use.
        /// </summary>
        public Transform _cursor = null;

        void UpdateActiveNavi()
        {
            Debug.Log("UpdateActiveNavi: " + _navi_stack.Count);
            // Stamps each entry with its current position so the sort below breaks priority ties
            // by that order; List.Sort alone is not stable.
            for (int i = 0; i < _navi_stack.Count; ++i)
            {
                _navi_stack[i].index = i;
            }

            // Ascending priority puts the highest priority last, and among equal priorities the
            // later entry stays later. So the most recently placed navigator of the top priority
            // becomes the active one.
            _navi_stack.Sort((a, b) => 
            {
                if (a.priority == b.priority)
                    return a.index.CompareTo(b.index);
                return a.priority.CompareTo(b.priority);
            });

            for (int i = 0; i < _navi_stack.Count; ++i)
            {
                // Only the last navigator is set active; every other one is deactivated.
                _navi_stack[i].navi.SetActive(i == _navi_stack.Count - 1);
            }

            SyncCursor();
        }

        public void AttachNavi(ICursorNavi navi, int priority = 0, int index = -1)
        {
            // A navigator already in the stack is adjusted rather than added twice, and OnAttach
            // is called only on the first attach.
            int idx = _navi_stack.FindIndex((item) => item.navi == navi);
            if (idx < 0)
            {
                // index is a position in the list before sorting, so it only decides order among
                // navigators of equal priority; an out-of-range or negative index appends.
                if (index >= 0 && index < _navi_stack.Count)
                {
                    _navi_stack.Insert(index, new NaviItem
                    {
                        navi = navi,
                        priority = priority,
                    });
                    Debug.Log("AttachNavi(" + index + "): " + navi);
                }
                else
                {
                    _navi_stack.Add(new NaviItem
                    {
                        navi = navi,
                        priority = priority,
                    });
                    Debug.Log("AttachNavi(Append): " + navi);
                }

                navi.OnAttach(this);
                UpdateActiveNavi();
            }
            else
            {
                Debug.Log("AttachNavi(Adjust): " + navi);
                var item = _navi_stack[idx];
                item.priority = priority;

                // The entry is removed first so that index refers to the list without it.
                _navi_stack.RemoveAt(idx);
                if (index >= 0 && index < _navi_stack.Count)
                    _navi_stack.Insert(index, item);
                else
                    _navi_stack.Add(item);

                UpdateActiveNavi();
            }
        }

        public void DetachNavi(ICursorNavi navi)
        {
            // Unknown navigators are ignored, and OnDetach is not called for them.
            int idx = _navi_stack.FindIndex((item) => item.navi == navi);
            if (idx >= 0)
            {
                Debug.Log("DetachNavi(" + idx + "): " + _navi_stack[idx]);
                _navi_stack.RemoveAt(idx);
                navi.OnDetach();
                UpdateActiveNavi();
            }
        }

        System.Collections.IEnumerator Delayed(Action cb, float time)
        {
            yield return new WaitForSeconds(time);

            cb();
        }

        /// <summary>
        /// delay is in seconds. A nonzero value reruns the whole sync after that wait, through a
        /// coroutine on this component, and uses the stack as it is at that time.
        /// </summary>
        internal void SyncCursor(float delay = 0)
        {
            if (_navi_stack.Count == 0)
            {
                // With nothing to navigate, the virtual mouse button 0 is switched off, so clicks
                // and confirm keys do nothing.
                _multi_input._mouse_btn0_enabled = false;
                if (_cursor)
                    _cursor.gameObject.SetActive(false);
                return;
            }

            var navi = _navi_stack[_navi_stack.Count - 1].navi;
            // Button 0 works only when the top navigator shows a cursor.
            _multi_input._mouse_btn0_enabled = navi.IsCursorVisible();
            
            if (delay == 0)
            {
                if (_cursor)
                {
                    // The cursor object is shown only in idle (keyboard) mode and only when the
                    // top navigator wants a cursor; once the real mouse moves it is hidden.
                    if (_multi_input._mouse_idle && _navi_stack.Count > 0)
                        _cursor.gameObject.SetActive(navi.IsCursorVisible());
                    else
                        _cursor.gameObject.SetActive(false);
                }
            }
            else
            {
                StartCoroutine(Delayed(() => 
                {
                    SyncCursor();
                }, delay));
            }
        }

        List<NaviItem> _navi_stack = new List<NaviItem>();

        class NaviItem
        {
            public ICursorNavi navi;
            public int priority;
            public int index;
        }

        void Awake()
        {
            // MultiInput is created here, so it exists before OnEnable installs it as the input
            // override and before any SetPos call.
            _multi_input = gameObject.AddComponent<MultiInput>();
            // This event fires on both transitions: when the mouse moves out of idle and when a
            // by_user SetPos enters it. Cursor visibility is resynced either way.
            _multi_input.OnMouseIdle += () =>
            {
                SyncCursor();
            };
            // Plays a click effect on the cursor when button 0 or a confirm key is released while
            // the cursor is visible.
            _multi_input.OnMouseBtn0Up += () =>
            {
                if (_cursor && _cursor.gameObject.activeSelf)
                {
                    var c = _cursor.GetComponent<Cursor>();
                    if (c != null)
                        c.ShowClick();
                }
            };
        }

        bool _bak_sendNavigationEvents;
        BaseInput _bak_inputOverride;
        MultiInput _multi_input;

        void OnEnable()
        {
            // Saves the current values so OnDisable can put them back. Unity's own navigation
            // events are then switched off, so only the navigators move the selection.
            _bak_sendNavigationEvents = _event_system.sendNavigationEvents;
            _bak_inputOverride = _base_input_module.inputOverride;
            _event_system.sendNavigationEvents = false;
            _base_input_module.inputOverride = _multi_input;
            // Reapplies the active navigator and cursor state each time the component is enabled.
            UpdateActiveNavi();
        }

        void OnDisable()
        {
            _event_system.sendNavigationEvents = _bak_sendNavigationEvents;
            _base_input_module.inputOverride = _bak_inputOverride;
        }

        void Update()
        {
            if (_cursor && _cursor.gameObject.activeSelf)
            {
                Vector2 pos = _multi_input.mousePosition;
                // Keeps the cursor object over the virtual pointer by converting the screen
                // position into the cursor parent's local space.
                _cursor.localPosition = _cursor.parent.InverseTransformPoint(pos.x, pos.y, 0);
            }
        }

        class MultiInput : BaseInput
        {
            /// <summary>
            /// True while the keyboard owns the pointer; false once the real mouse has moved.
            /// </summary>
            internal bool _mouse_idle = true;
            internal bool _mouse_btn0_enabled = true;
            /// <summary>
            /// The real mouse position last seen, used as the reference point for the idle movement
            /// threshold.
            /// </summary>
            internal Vector2 _mouse_last = Vector2.zero;
            Vector2 _mouse_pos = Vector2.zero;
            /// <summary>
            /// Button 0 phases: 0 up, 2 pressed this frame, 3 held, 1 released this frame.
            /// </summary>
            int _mouse_btn0_state = 0;

            internal event Action OnMouseIdle;
            internal event Action OnMouseBtn0Up;

            void Start()
            {
                _mouse_last = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            }
           
            void Update()
            {
                var mousePos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                // In idle mode the real mouse must move more than 20 pixels from where it was last
                // seen before the pointer hands over to it, so small jitter is ignored.
                if (_mouse_idle)
                {
                    float dist = (mousePos - _mouse_last).magnitude;
                    // A NaN or infinite distance resets the reference point and counts as no
                    // movement.
                    if (float.IsNaN(dist) || float.IsInfinity(dist))
                    {
                        _mouse_last = mousePos;
                        dist = 0;
                    }

                    if (dist > 20)
                    {
                        _mouse_last = mousePos;
                        _mouse_idle = false;
                        if (OnMouseIdle != null)
                            OnMouseIdle();
                    }
                }
                else
                {
                    // Outside idle mode the virtual pointer simply follows the real mouse.
                    _mouse_last = mousePos;
                    _mouse_pos = mousePos;
                }

                bool btn = Input.GetMouseButton(0);
                foreach (var key in CONFIRM_KEYS)
                {
                    btn |= Input.GetKey(key);
                }

                // A single press runs like this: the frame the button is down moves 0 to 2 (down
                // reported), and the next frame moves 2 to 3 (held). The release frame moves 3 to
                // 1 (up reported, OnMouseBtn0Up fires), and the frame after moves 1 to 0. Only the
                // start of a press checks _mouse_btn0_enabled; a press already in progress always
                // runs to its release.
                switch (_mouse_btn0_state)
                {
                    case 0:
                        if (_mouse_btn0_enabled && btn)
                        {
                            _mouse_btn0_state = 2;
                        }
                        break;

                    case 1:
                        _mouse_btn0_state = 0;
                        break;

                    case 2:
                        _mouse_btn0_state = 3;
                        break;

                    case 3:
                        if (!btn)
                        {
                            _mouse_btn0_state = 1;
                            if (OnMouseBtn0Up != null)
                                OnMouseBtn0Up();
                        }
                        break;
                }
            }

            public void SetPos(Vector2 pos, bool by_user)
            {
                // A user-driven move takes the pointer back into idle (keyboard) mode and notifies
                // listeners; other moves only set the position.
                if (by_user && !_mouse_idle)
                {
                    _mouse_idle = true;
                    if (OnMouseIdle != null)
                        OnMouseIdle();
                }
                _mouse_pos = pos;
            }

            public override bool mousePresent
            {
                get
                {
                    // Always reports a mouse as present, so the input module treats the virtual
                    // pointer as a mouse.
                    return true;
                }
            }

            public override Vector2 mousePosition
            {
                get
                {
                    return _mouse_pos;
                }
            }

            public override bool GetMouseButton(int button)
            {
                if (button == 0)
                {
                    // Reported as pressed both in the down frame and in held frames.
                    return _mouse_btn0_state >= 2;
                }
                // Other buttons fall through to the real input.
                return base.GetMouseButton(button);
            }

            public override bool GetMouseButtonDown(int button)
            {
                if (button == 0)
                {
                    return _mouse_btn0_state == 2;
                }
                return base.GetMouseButtonDown(button);
            }

            public override bool GetMouseButtonUp(int button)
            {
                if (button == 0)
                {
                    return _mouse_btn0_state == 1;
                }
                return base.GetMouseButtonUp(button);
            }
        }

        public static Vector3 GetScreenPos(Transform t)
        {
            // World position of the transform's origin.
            var pos = t.TransformPoint(Vector3.zero);
            var c = t.GetComponentInParent<Canvas>();
            // Without a canvas, or on a world-space canvas, the main camera projects the point,
            // while a screen-space-camera canvas uses its own camera. An overlay canvas already
            // has positions in screen pixels, so they are returned as they are.
            if (c == null || c.renderMode == RenderMode.WorldSpace)
            {
                pos = Camera.main.WorldToScreenPoint(pos);
            }
            else if (c.renderMode == RenderMode.ScreenSpaceCamera)
            {
                pos = c.worldCamera.WorldToScreenPoint(pos);
            }
            return pos;
        }

        public void SetPos(Vector2 pos, bool by_user = false)
        {
            // Updates the virtual pointer first, then moves the cursor object to match.
            _multi_input.SetPos(pos, by_user);
            if (_cursor)
            {
                _cursor.localPosition = _cursor.parent.InverseTransformPoint(pos.x, pos.y, 0);

                if (by_user && _cursor.gameObject.activeSelf)
                {
                    // A user-driven move plays the cursor's AudioSource, if it has one, but only
                    // while the cursor is visible.
                    var a = _cursor.GetComponent<AudioSource>();
                    if (a)
                        a.Play();
                }
            }
        }

        public void SetPos(Transform t, bool by_user = false)
        {
            var pos = GetScreenPos(t);
            // The z value, the depth from the camera, is dropped.
            SetPos(new Vector2(pos.x, pos.y), by_user);
        }

        public Vector2 GetPos()
        {
            // Returns the virtual pointer, not the real mouse, so in idle mode this is the last
            // position a navigator set.
            var pos = _multi_input.mousePosition;
            return new Vector2(pos.x, pos.y);
        }

        public bool IsMouseIdle()
        {
            return _multi_input._mouse_idle;
        }

        public void CancelMouseIdle()
        {
            // Moves the reference point 1000 pixels away on both axes, about 1414 pixels in all.
            // The next MultiInput.Update in idle mode then exceeds the 20 pixel threshold and
            // hands the pointer to the real mouse.
            _multi_input._mouse_last = new Vector2(Input.mousePosition.x - 1000, Input.mousePosition.y - 1000);
        }
    }
}
