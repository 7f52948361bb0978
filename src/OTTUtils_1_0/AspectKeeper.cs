using UnityEngine;

namespace OTTUtils_1_0
{
    /// <summary>
    /// Keeps a RectTransform at a given aspect (width / height), as large as fits in the box it
    /// was given in the scene.
    /// </summary>
    public class AspectKeeper : MonoBehaviour
    {
        Vector2 _box = Vector2.zero;

        public void Fit(float aspect)
        {
            var rt = transform as RectTransform;
            if (_box == Vector2.zero)
            {
                _box = rt.sizeDelta;
            }
            rt.sizeDelta = _box.x / _box.y > aspect
                ? new Vector2(_box.y * aspect, _box.y)
                : new Vector2(_box.x, _box.x / aspect);
        }
    }
}
