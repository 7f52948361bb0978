/*
 * Sets up a popup for PopupManager: its priority, whether the back key may close it, and events
 * raised on show and hide. On show, when _defaultButton is set, it also reloads the navigator on
 * the same object and puts the cursor on that button. A RowMajorNavi is used if present, otherwise
 * a DynamicNavi.
 */
using UnityEngine;
using UnityEngine.Events;

namespace OTTUtils_1_0
{
    public class Popup : MonoBehaviour, IPopup
    {
        [System.Serializable]
        public class UnityEvent_string : UnityEvent<string>
        {
        }

        public int _priority = 0;
        public bool _preventBack = false;
        public Transform _defaultButton = null;
        public UnityEvent _onShow;
        public UnityEvent_string _onHide;

        public void OnShow()
        {
            _onShow.Invoke();

            if (_defaultButton != null)
            {
                var navi0 = GetComponent<RowMajorNavi>();
                if (navi0 != null)
                {
                    // Reloading before SetPos makes the navigator see the popup's current buttons.
                    navi0.Reload();
                    navi0.SetPos(_defaultButton);
                    return;
                }
                var navi1 = GetComponent<DynamicNavi>();
                if (navi1 != null)
                {
                    navi1.Reload();
                    navi1.SetPos(_defaultButton);
                    return;
                }
            }
        }

        public void OnHide(string reason)
        {
            _onHide.Invoke(reason);
        }

        public int GetPriority()
        {
            return _priority;
        }

        /// <summary>
        /// Checked by PopupManager only for back-key closes; explicit hides ignore it.
        /// </summary>
        public bool PreventBack()
        {
            return _preventBack;
        }
    }
}
