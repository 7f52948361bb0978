// Stand-in for Unity's media and scene components (UnityEngine): audio that "plays" for its
// clip's length and is printed, an Animator that keeps what it was given, cameras and canvases
// for screen positions, blank sprites and textures, text assets, and asset bundles (zip files
// whose entries are the assets; prefabs come from the resources the player registers).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        float _length;
        public AudioClip(string name, float length) { this.name = name; _length = length; }
        public float length => _length;
        public int frequency => 44100;
        public int channels => 1;
        public int samples => (int)(_length * frequency);
        /// <summary>
        /// Only the length is kept: the clip still reports 44100 Hz and one channel, whatever
        /// frequency and channels were given. Unity's created clip keeps the frequency and channels
        /// it was given.
        /// </summary>
        public static AudioClip Create(string name, int samples, int channels, int frequency, bool stream) => new AudioClip(name, samples / (float)frequency);
    }

    public class AudioSource : MonoBehaviour
    {
        internal static readonly List<string> s_played = new List<string>();
        /// Names of the clips played since the last Engine.Reset, in order.
        public static IReadOnlyList<string> Played => s_played;
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float volume = 1, pitch = 1;
        float _start = -1, _paused_at = -1;
        bool _playing;
        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        public void Play()
        {
            if (clip == null) return;
            _start = Time.time; _playing = true; _paused_at = -1;
            s_played.Add(clip.name);
            Engine.Output("sound: " + clip.name);
        }
        public void PlayDelayed(float d) => Engine.After(d, Play);
        public void PlayOneShot(AudioClip c, float volumeScale = 1)
        {
            if (c == null) return;
            s_played.Add(c.name);
            Engine.Output("sound: " + c.name);
        }
        public void Stop() { _playing = false; }
        public void Pause() { if (isPlaying) { _paused_at = Time.time - _start; _playing = false; } }
        public bool isPlaying => _playing && clip != null && (loop || Time.time < _start + clip.length - 1e-4f);
        public float time { get => isPlaying ? (Time.time - _start) % Math.Max(clip.length, 1e-4f) : 0; set => _start = Time.time - value; }
    }

    public static class AudioSettings
    {
        /// <summary>
        /// Follows Time.time in this stub. Unity's dspTime is the audio system's own clock, not
        /// tied to Time.time.
        /// </summary>
        public static double dspTime => Time.time;
    }

    public class Animator : MonoBehaviour
    {
        readonly Dictionary<string, object> _params = new Dictionary<string, object>();
        /// The last trigger set and the last state played.
        public string LastTrigger { get; private set; }
        public string State { get; private set; }
        public float speed { get; set; } = 1;
        /// <summary>
        /// The trigger stays set here, since no state machine consumes it. In Unity, a transition
        /// that uses a trigger resets it.
        /// </summary>
        public void SetTrigger(string n) { LastTrigger = n; _params[n] = true; }
        public void SetBool(string n, bool v) => _params[n] = v;
        public bool GetBool(string n) => _params.TryGetValue(n, out var v) && v is bool b && b;
        public void SetInteger(string n, int v) => _params[n] = v;
        public void SetFloat(string n, float v) => _params[n] = v;
        public float GetFloat(string n) => _params.TryGetValue(n, out var v) && v is float f ? f : 0;
        public void Play(string state, int layer = -1, float t = 0) => State = state;
        public void Play(string state) => State = state;
    }

    /// An orthographic camera looking down +z.
    public class Camera : MonoBehaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5.4f;
        public float depth;
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera") && c.isActiveAndEnabled);
        /// <summary>
        /// Every conversion uses orthographicSize even when orthographic is false. Unity projects
        /// through the perspective frustum in that case.
        /// </summary>
        float Unit => 2 * orthographicSize / Screen.height;
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var l = transform.InverseTransformPoint(p);
            return new Vector3(l.x / Unit + Screen.width / 2f, l.y / Unit + Screen.height / 2f, l.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) => transform.TransformPoint(new Vector3((s.x - Screen.width / 2f) * Unit, (s.y - Screen.height / 2f) * Unit, s.z));
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public class Canvas : MonoBehaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera;
        public int sortingOrder;
    }
    public class CanvasGroup : MonoBehaviour
    {
        public float alpha = 1;
        public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public class Texture2D : Texture
    {
        Color32[] _pixels;
        public Texture2D(int w, int h) { width = w; height = h; _pixels = new Color32[w * h]; }
        public Texture2D(int w, int h, TextureFormat f, bool mip) : this(w, h) { }
        public void SetPixels32(Color32[] c) => _pixels = (Color32[])c.Clone();
        public void SetPixels(Color[] c) => _pixels = c.Select(x => (Color32)x).ToArray();
        public Color[] GetPixels() => _pixels.Select(x => (Color)x).ToArray();
        public Color[] GetPixels(int x, int y, int w, int h)
        {
            var c = new Color[w * h];
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) c[j * w + i] = _pixels[(y + j) * width + x + i];
            return c;
        }
        public void Apply() { }
        /// Takes a PNG's size from its header (the pixels stay blank).
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            if (data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
                height = System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
                _pixels = new Color32[width * height];
            }
            // Any non-empty data gives true, and data that is not a PNG leaves the size unchanged.
            // Unity decodes the pixels and returns false for data it cannot read.
            return true;
        }
    }
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D t, Rect r, Vector2 pivot) => new Sprite("sprite") { texture = t, rect = r };
        public static Sprite Create(Texture2D t, Rect r, Vector2 pivot, float ppu) => Create(t, r, pivot);
    }
    public class TextAsset : Object
    {
        readonly byte[] _bytes;
        public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(string name, byte[] bytes) { this.name = name; _bytes = bytes; }
        public string text => Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF');
        public byte[] bytes => _bytes;
    }

    /// A zip file of assets; an asset is found by its path or by its file name. What the zip
    /// lacks is looked up in the resources the player registered under the asset's name.
    public class AssetBundle : Object
    {
        static readonly Dictionary<string, AssetBundle> s_loaded = new Dictionary<string, AssetBundle>();
        readonly Dictionary<string, byte[]> _entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        string _path;

        public static AssetBundle LoadFromFile(string path)
        {
            var full = Path.GetFullPath(path);
            if (s_loaded.ContainsKey(full))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            if (!File.Exists(full)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            var b = new AssetBundle { _path = full, name = Path.GetFileName(path) };
            try
            {
                using (var zip = ZipFile.OpenRead(full))
                    foreach (var e in zip.Entries.Where(e => e.Length > 0 || !e.FullName.EndsWith("/")))
                        using (var s = e.Open()) { var ms = new MemoryStream(); s.CopyTo(ms); b._entries[e.FullName] = ms.ToArray(); }
            }
            catch (InvalidDataException) { Debug.LogError("Failed to read data for the AssetBundle '" + path + "'."); return null; }
            s_loaded[full] = b;
            return b;
        }
        public static void UnloadAllAssetBundles(bool unloadAllObjects) { foreach (var b in s_loaded.Values) b._destroyed = true; s_loaded.Clear(); }
        /// <summary>
        /// The argument is ignored here and in UnloadAllAssetBundles, and only the bundle is marked
        /// destroyed. With true, Unity also destroys the assets loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { s_loaded.Remove(_path); _destroyed = true; }
        public bool Contains(string name) => Key(name) != null;
        string Key(string name) => _entries.ContainsKey(name) ? name
            : _entries.Keys.FirstOrDefault(k => k.EndsWith("/" + name, StringComparison.OrdinalIgnoreCase) || Path.GetFileNameWithoutExtension(k).Equals(name, StringComparison.OrdinalIgnoreCase));
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public Object LoadAsset(string name, Type type)
        {
            var key = Key(name);
            if (key == null)
            {
                // A name missing from the zip falls back to the registered resources. Unity's
                // LoadAsset returns null for an asset the bundle does not contain.
                var o = Engine.LoadResource(name);
                if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
                return type.IsInstanceOfType(o) ? o : null;
            }
            if (_assets.TryGetValue(key + "|" + type.Name, out var a)) return a;
            return _assets[key + "|" + type.Name] = MakeAsset(key, _entries[key], type);
        }
        static Object MakeAsset(string key, byte[] bytes, Type type)
        {
            string n = Path.GetFileNameWithoutExtension(key);
            string ext = Path.GetExtension(key).ToLowerInvariant();
            if (type == typeof(AudioClip) || (type == typeof(Object) && (ext == ".mp3" || ext == ".wav" || ext == ".ogg")))
            {
                // A placeholder clip holds its length in seconds as text; an empty one lasts 1 s.
                float len = float.TryParse(Encoding.UTF8.GetString(bytes), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var l) ? l : 1;
                return new AudioClip(n, len);
            }
            if (type == typeof(Sprite)) return new Sprite(n);
            if (type == typeof(Texture2D) || type == typeof(Texture)) { var t = new Texture2D(1, 1); t.name = n; return t; }
            if (type == typeof(TextAsset) || type == typeof(Object)) return new TextAsset(n, bytes);
            return null;
        }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();
        public SpriteAtlas() { }
        public SpriteAtlas(string name, IEnumerable<string> sprites) { this.name = name; foreach (var s in sprites) _sprites[s] = new Sprite(s); }
    }
    public static class SpriteAtlasManager
    {
        public static event Action<string, Action<SpriteAtlas>> atlasRequested;
        public static event Action<SpriteAtlas> atlasRegistered;
        /// The engine's request for a late-bound atlas (the player calls it).
        public static void Request(string tag, Action<SpriteAtlas> cb) => atlasRequested?.Invoke(tag, cb);
    }
}

namespace UnityEngine.Video
{
    /// WisGlobal3 imports this namespace and calls nothing in it.
    public class VideoPlayer : MonoBehaviour { }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
