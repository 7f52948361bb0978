/*
 * Keeps a stack of open popups and ties each one to a cursor navigator in the MultiInputHelper.
 * Both the manager and the helper are looked up by name through WisGlobal3, and the static methods
 * forward to that instance. Showing a popup attaches its navigator, adding a DummyNavi when it has
 * none, with the popup's priority, then stacks and sorts the popup the same way the helper sorts
 * navigators. Hiding removes the entry, deactivates its object and detaches its navigator.
 * Releasing a back key runs a custom callback if one is set, or otherwise closes the top popup
 * unless that popup forbids it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace OTTUtils_1_0
{
    public class PopupManager : MonoBehaviour
    {
        public static PopupManager GetInstance()
        {
            return WisGlobal3.WisGet("PopupManager") as PopupManager;
        }

        #region API
        public static int GetCount()
        {
            return GetInstance()._GetCount();
        }

        public static List<Transform> GetPopups()
        {
            return GetInstance()._GetPopups();
        }

        public static void ShowPopup(Transform trans)
        {
            GetInstance()._ShowPopup(trans);
        }

        public static void HidePopup(string reason = null)
        {
            GetInstance()._HidePopup(reason);
        }

        public static void HidePopup(Transform trans, string reason = null)
        {
            GetInstance()._HidePopup(trans, reason);
        }

        public static bool CanHide(bool is_back)
        {
            return GetInstance()._CanHide(is_back);
        }
        #endregion

        #region IMPL API
        int _GetCount()
        {
            return _popup_stack.Count;
        }

        List<Transform> _GetPopups()
        {
            return _popup_stack
                .Select(pi => pi.trans)
                .ToList();
        }

        void _ShowPopup(Transform trans)
        {
            // A popup already in the stack is not shown again and keeps its place.
            int idx = _popup_stack.FindIndex((p) => { return p.trans == trans; });
            if (idx >= 0)
            {
                Debug.LogWarning("Popup already shown");
                return;
            }

            var pi = new PopupItem
            {
                trans = trans,
            };
            pi.navi = trans.GetComponent<ICursorNavi>();
            pi.popup = trans.GetComponent<IPopup>();

            // Every popup gets a navigator, so the helper's active navigator changes along with
            // the popups.
            if (pi.navi == null)
                pi.navi = trans.gameObject.AddComponent<DummyNavi>();

            var mih = WisGlobal3.WisGet("MultiInputHelper") as MultiInputHelper;

            if (pi.popup != null)
            {
                // The navigator is attached before OnShow so it is already on the helper's stack
                // when Popup.OnShow places the cursor.
                mih.AttachNavi(pi.navi, pi.popup.GetPriority());
                pi.priority = pi.popup.GetPriority();

                pi.popup.OnShow();
            }
            else
            {
                // Popups without IPopup attach with priority 0 and keep priority 0 here.
                mih.AttachNavi(pi.navi);
            }

            _popup_stack.Add(pi);
            Debug.Log("PopupStack(Add): " + _popup_stack.Count);
            trans.gameObject.SetActive(true);

            // Uses the same stable priority sort as the helper: highest priority last and ties in
            // show order, so the last entry is the one _HidePopup(string) closes.
            for (int i = 0; i < _popup_stack.Count; ++i)
            {
                _popup_stack[i].index = i;
            }
            _popup_stack.Sort((a, b) =>
            {
                if (a.priority == b.priority)
                    return a.index.CompareTo(b.index);
                return a.priority.CompareTo(b.priority);
            });
        }

        void _HidePopup(string reason)
        {
            if (_popup_stack.Count > 0)
            {
                // The top entry is the highest-priority popup shown most recently, not necessarily
                // the last one shown.
                int idx = _popup_stack.Count - 1;
                var pi = _popup_stack[idx];
                _popup_stack.RemoveAt(idx);
                Debug.Log("PopupStack(Remove): " + _popup_stack.Count);
                pi.trans.gameObject.SetActive(false);

                var mih = WisGlobal3.WisGet("MultiInputHelper") as MultiInputHelper;
                mih.DetachNavi(pi.navi);

                // OnHide runs after the navigator is detached and the object is inactive.
                if (pi.popup != null)
                    pi.popup.OnHide(reason);
            }
            else
            {
                Debug.LogWarning("Popup stack empty");
            }
        }

        void _HidePopup(Transform trans, string reason)
        {
            // Searches from the top, so the most recent match is removed.
            for (int i = _popup_stack.Count - 1; i >= 0; --i)
            {
                var p = _popup_stack[i];
                if (p.trans == trans)
                {
                    _popup_stack.RemoveAt(i);
                    Debug.Log("PopupStack(Remove): " + _popup_stack.Count);
                    p.trans.gameObject.SetActive(false);

                    var mih = WisGlobal3.WisGet("MultiInputHelper") as MultiInputHelper;
                    mih.DetachNavi(p.navi);

                    if (p.popup != null)
                        p.popup.OnHide(reason);
                    return;
                }
            }
            Debug.LogWarning("Popup not found");
        }

        bool _CanHide(bool is_back)
        {
            if (_popup_stack.Count == 0)
                return false;

            var p = _popup_stack[_popup_stack.Count - 1];
            if (is_back && p.popup != null && p.popup.PreventBack())
                return false;
            return true;
        }

        public void DefaultBack()
        {
            // When nothing can be closed, because the stack is empty or the top popup blocks back,
            // the default popup is shown instead; if it is already open, _ShowPopup only logs a
            // warning.
            if (_CanHide(true)) _HidePopup(null);
            else _ShowPopup(_default_popup);
        }
        #endregion IMPL API

        public Transform _default_popup = null;
        /// <summary>
        /// When set, this replaces DefaultBack as the back-key action.
        /// </summary>
        internal Action _cb_back = null;
        List<PopupItem> _popup_stack = new List<PopupItem>();

        class PopupItem
        {
            public Transform trans;
            public ICursorNavi navi;
            public IPopup popup;
            public int priority;
            public int index;
        }

        void OnBackKey()
        {
            if (_cb_back != null)
                _cb_back();
            else
                DefaultBack();
        }

        void Update()
        {
            // Fires on key release, once per press of Escape or Backspace.
            if (MultiInputHelper.GetKeyUp(MultiInputHelper.BACK_KEYS))
                OnBackKey();
        }
    }
}
