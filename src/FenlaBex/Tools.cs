using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using DG.Tweening;

namespace FenlaBex
{
    /// <summary>
    /// Loads resources by path from the asset bundles named by the bundle filters, and the scene
    /// bundle of the game being launched.
    /// </summary>
    public static class Tools
    {
        public class BundleFilter
        {
            public enum StoreType
            {
                LocalFile,
            }

            public string prefix;
            public StoreType store_type;
            public string url;
        }

        public static List<BundleFilter> _bundle_filters = AppConfig.GetBundleFilters();

        private static Dictionary<string, AssetBundle> s_bundles = new Dictionary<string, AssetBundle>();
        private static AssetBundle s_scene_bundle;

        /// <summary>
        /// The filter with the longest prefix of the lower-cased path names the bundle; a path that
        /// no filter covers is loaded from Resources.
        /// </summary>
        public static T LoadResourceByPath<T>(string path) where T : Object
        {
            var lower = path.ToLower();
            var filter = _bundle_filters
                .Where(f => lower.StartsWith(f.prefix))
                .OrderByDescending(f => f.prefix.Length)
                .FirstOrDefault();
            if (filter == null)
            {
                return Resources.Load<T>(Path.ChangeExtension(path, null));
            }

            AssetBundle bundle;
            if (!s_bundles.TryGetValue(filter.url, out bundle) || bundle == null)
            {
                bundle = AssetBundle.LoadFromFile(filter.url);
                if (bundle == null)
                {
                    throw new FileNotFoundException("Bundle not loaded: " + filter.url);
                }
                s_bundles[filter.url] = bundle;
            }
            return bundle.LoadAsset<T>(path);
        }

        /// <summary>
        /// Unloads the previous game's scene bundle, then loads this one so its scene can load.
        /// </summary>
        public static void LoadSceneBundle(string path, bool unload_all_loaded_objects)
        {
            if (s_scene_bundle != null)
            {
                s_scene_bundle.Unload(unload_all_loaded_objects);
            }
            s_scene_bundle = AssetBundle.LoadFromFile(path);
        }

        /// <summary>
        /// count elements of source in random order, at least min_valid of them valid and, unless
        /// max_valid is -1, at most max_valid of them.
        /// </summary>
        public static List<T> RandomSubsetWithValidElements<T>(this IEnumerable<T> source, System.Func<T, bool> valid, int count, int min_valid = 1, int max_valid = -1)
        {
            var items = source.OrderBy(x => Random.value).ToList();
            var result = items.Where(valid).Take(min_valid).ToList();
            foreach (var x in items)
            {
                if (result.Count >= count) break;
                if (result.Contains(x)) continue;
                if (max_valid >= 0 && valid(x) && result.Count(valid) >= max_valid) continue;
                result.Add(x);
            }
            return result.OrderBy(x => Random.value).ToList();
        }

        /// <summary>
        /// Plays the clip on the source; the tween lasts the clip's length times ratio.
        /// </summary>
        public static Tween DOPlayAudio(this AudioSource source, AudioClip clip, float ratio = 1)
        {
            return DOTween.Sequence().AppendCallback(() => source.PlayOneShot(clip)).AppendInterval(clip.length * ratio);
        }

        /// <summary>
        /// Rocks the z rotation by up to strength degrees, vibrato times, fading back to where it was.
        /// </summary>
        public static Tween DOShakeRotZ(this Transform t, float duration, float strength, float vibrato)
        {
            var z0 = t.localEulerAngles.z;
            return DOTween.To(x =>
            {
                var e = t.localEulerAngles;
                t.localEulerAngles = new Vector3(e.x, e.y, z0 + strength * (1 - x) * Mathf.Sin(x * vibrato * 2 * Mathf.PI));
            }, 0, 1, duration).SetEase(Ease.Linear);
        }

        /// <summary>
        /// DOTween's DOShakeScale with the vibrato given as a float.
        /// </summary>
        public static Tweener DOShakeScale(this Transform t, float duration, float strength, float vibrato = 10, float randomness = 90)
        {
            return ShortcutExtensions.DOShakeScale(t, duration, strength, Mathf.RoundToInt(vibrato), randomness);
        }

        /// <summary>
        /// Destroys every child at the end of the frame.
        /// </summary>
        public static void RemoveAllChildren(this Transform t)
        {
            foreach (Transform c in t)
            {
                Object.Destroy(c.gameObject);
            }
        }

        public static void RemoveAllChildrenImmediate(this Transform t)
        {
            for (int i = t.childCount - 1; i >= 0; i--)
            {
                Object.DestroyImmediate(t.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// A coroutine that runs the action on the next frame.
        /// </summary>
        public static System.Collections.IEnumerator DelayOneFrame(System.Action action)
        {
            yield return null;
            action();
        }
    }
}
