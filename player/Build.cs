// The player's scene-building helpers: what the Unity editor's scene files would hold, made in
// code. UI positions are screen pixels from the middle of the screen; art is blank.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

static class Build
{
    /// A screen-space canvas whose children are placed in pixels from the middle of the screen.
    public static Transform Canvas(string name, int order, Transform parent = null)
    {
        var go = new GameObject(name, typeof(RectTransform));
        var rt = (RectTransform)go.transform;
        if (parent != null) rt.SetParent(parent, false);
        rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        rt.sizeDelta = new Vector2(Screen.width, Screen.height);
        go.AddComponent<Canvas>().sortingOrder = order;
        return rt;
    }

    public static Transform Node(Transform parent, string name, float x = 0, float y = 0, float w = 100, float h = 100, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        var rt = (RectTransform)go.transform;
        if (parent != null) rt.SetParent(parent, false);
        rt.anchoredPosition = new Vector2(x, y);
        rt.sizeDelta = new Vector2(w, h);
        go.SetActive(active);
        return rt;
    }

    public static T Add<T>(Transform t) where T : Component => t.gameObject.AddComponent<T>();

    public static Image Image(Transform parent, string name, float x = 0, float y = 0, float w = 100, float h = 100, bool active = true)
    {
        var img = Add<Image>(Node(parent, name, x, y, w, h, active));
        img.sprite = new Sprite(name);
        return img;
    }

    public static Text Text(Transform parent, string name, string text = "", float x = 0, float y = 0, float w = 400, float h = 60, bool active = true)
    {
        var t = Add<Text>(Node(parent, name, x, y, w, h, active));
        t.text = text;
        t.raycastTarget = false;
        return t;
    }

    public static Button Button(Transform parent, string name, float x = 0, float y = 0, float w = 200, float h = 100, bool active = true)
    {
        var img = Image(parent, name, x, y, w, h, active);
        var b = Add<Button>(img.transform);
        b.targetGraphic = img;
        return b;
    }

    public static AudioSource Audio(Transform t, AudioClip clip = null, bool play_on_awake = false)
    {
        var a = Add<AudioSource>(t);
        a.clip = clip;
        a.playOnAwake = play_on_awake;
        return a;
    }

    public static AudioClip Clip(string name, float length) => new AudioClip(name, length);

    public static Camera Camera(Transform parent = null, string name = "Camera")
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(0, 0, -10);
        return go.AddComponent<Camera>();
    }

    /// A progress bar of five stars, each with its done and current marks.
    public static JinDuTiao_Controller Stars(Transform canvas, string name = "JinDuTiao")
    {
        var bar = Add<JinDuTiao_Controller>(Node(canvas, name, 0, 480, 600, 80));
        bar.jindu_dian = Node(bar.transform, "jindu_dian", 0, 0, 600, 80);
        for (int i = 0; i < 5; i++)
        {
            var star = Node(bar.jindu_dian, "star" + i, -200 + 100 * i, 0, 80, 80);
            Image(star, "done", active: false);
            Image(star, "current", active: false);
        }
        return bar;
    }

    /// The full-screen mask (zhezhaoPanel) that a game shows while it takes no input.
    public static GameObject Mask(Transform canvas) => Image(canvas, "zhezhaoPanel", 0, 0, 1920, 1080).gameObject;

    /// Every AudioClip field of c whose name starts with prefix: a clip of that length named after the rest.
    public static void Clips(object c, string prefix = "_clip_", float seconds = 1)
    {
        foreach (var f in c.GetType().GetFields().Where(f => f.FieldType == typeof(AudioClip) && f.Name.StartsWith(prefix)))
            f.SetValue(c, Clip(f.Name.Substring(prefix.Length), seconds));
    }

    /// A prefab asset: made outside the scene, copied by Instantiate.
    public static GameObject Prefab(Func<GameObject> make) => Engine.MakeAsset(make);
}
