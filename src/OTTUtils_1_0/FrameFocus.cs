/*
 * Creates a hidden instance of _prefab under this object at Start and lets Show toggle it; before
 * Start, Show reads false and ignores any value set.
 */
using UnityEngine;

namespace OTTUtils_1_0
{
    public class FrameFocus : MonoBehaviour
    {
        public GameObject _prefab = null;
        GameObject _go = null;

        public bool Show
        {
            get { return _go != null && _go.activeSelf; }
            set
            {
                if (_go != null)
                    _go.SetActive(value);
            }
        }

        void Start()
        {
            _go = Instantiate(_prefab, this.transform, false);
            _go.SetActive(false);
        }
    }
}
