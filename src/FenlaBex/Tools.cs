using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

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
    }
}
