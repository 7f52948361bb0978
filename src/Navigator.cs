/*
 * Switches game scenes through an intermediate EmptyScene and reports loading progress and results
 * as WisGlobal3 commands. JumpToAsync saves the previous game and location, loads EmptyScene, and
 * sends Reset. Then it either downloads the scene and resource bundles (id > 0) or waits one
 * frame. Finally it loads the target scene and blends download and scene progress into one value.
 * The static Param, ResPrefix and _cur_game fields expose the current game to other code. The
 * remaining helpers wrap WisGlobal3 lookups and commands and handle a few keys locally.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;

using FenlaBex;
using OTTUtils_1_0;

//闯关切换场景用
public static class Navigator
{
    /// <summary>
    /// Describes one game: an id above 0 selects the bundle-download path, and aud_error names the
    /// clip that Do("error") plays.
    /// </summary>
    public class GameInfo
    {
        public int id;
        public string scene;

        public string name;
        public string pic;
        public string aud;
        public string aud_error;

        public string param;
        public string res_prefix;
    }

    public static string Param;
    public static string ResPrefix;

    public static List<int> Location = null;
    public static List<int> PrevLocation = null;

    public static GameInfo _cur_game;
    public static GameInfo _prev_game;

    /// <summary>
    /// A plain scene jump: id -1 skips the downloads and the class trace.
    /// </summary>
    public static void JumpTo(string scene)
    {
        JumpTo(new GameInfo(){ id = -1, scene = scene });
    }

    public static void JumpTo(GameInfo game_info)
    {
        // Subscribing starts the load; the progress values and the outcome are not observed here.
        JumpToAsync(game_info).Subscribe();
    }

	public static IObservable<float> JumpToAsync(GameInfo game_info)
	{
        // Captured before the new game is set, so the previous fields describe the game being
        // left; Location itself is not changed here.
        PrevLocation = Location;
        _prev_game = _cur_game;

        return Observable.NextFrame().SelectMany( _ => {
            WisGlobal3.WisDo("Loading", 0f);
            return SceneManager.LoadSceneAsync("EmptyScene").ToObservable().ContinueWith(Observable.ReturnUnit());
        }).SelectMany( _ => {
            WisGlobal3.WisDo("Reset");
            WisGlobal3.WisDo("Loading", 0f);
            _cur_game = game_info;

            Param = game_info.param;
            ResPrefix = game_info.res_prefix;

            // buf[0] holds scene-load progress and buf[1] holds download progress, each from 0 to
            // 1, shared by the closures below.
            float[] buf = new float[2];
            IObservable<float> scene_loader;
            if(game_info.id > 0)
            {
                List<string> downloads = new List<string>{
					"OTT4/v1.0.1/scene/" + game_info.scene + ".scene"
                };
                if(!String.IsNullOrEmpty(game_info.res_prefix))
                {
                    // The prefix is lower-cased and a trailing slash is dropped; e.g. "Animals/"
                    // becomes the bundle OTT4/v1.0.1/res/animals.ab.
                    var _prefix = game_info.res_prefix.ToLower();
                    if (_prefix.EndsWith("/"))
                    {
                        _prefix = _prefix.Substring(0, _prefix.Length - 1);
                    }
					downloads.Add("OTT4/v1.0.1/res/" + _prefix + ".ab");
                }

                Debug.Log(LitJson.JsonMapper.ToJson(downloads));
                scene_loader = DownloadManager.DownloadMulti(downloads).Select(dme => {
                    if(dme.progress != null)
                    {
                        // Summed downloaded fraction of all files; the final paths event has null
                        // progress and repeats the last value.
                        buf[1] = (float)dme.progress[0] / dme.progress[1];
                    }
                    return buf[1];
                }).DoOnCompleted(() => {
                    // Once every download is done, the scene bundle (downloads[0]) is loaded from
                    // its temporaryCachePath copy, before the scene itself is loaded.
                    Tools.LoadSceneBundle(Application.temporaryCachePath + "/" + downloads[0], false);
                });
            }
            else
            {
                // With nothing to download, download progress counts as complete one frame later.
                scene_loader = Observable.NextFrame().Select(__ => {
                    buf[1] = 1;
                    return buf[1];
                });
            }
            // Defer builds the scene load only after the download stream ends. The blend weights
            // download 3 to 1 over the scene load: e.g. download 0.5 and scene 0 give (0 + 1.5) /
            // 4 = 0.375.
            return scene_loader.Concat(Observable.Defer(() => {
                return SceneManager.LoadSceneAsync(game_info.scene).ToObservable()
                .Do(p => buf[0] = p);
            })).Select(__ => (buf[0] * 1 + buf[1] * 3) / 4);
        }).Delay(TimeSpan.FromSeconds(0.5)).Concat(Observable.Return(1f)).Do(progress => WisGlobal3.WisDo("Loading", progress)).DoOnError(ex => {
            // On failure, WisGlobal3 gets an Error command whose callback loads RootScene, then
            // the same AfterSceneLoaded and Loading -1 as on success.
            Debug.Log("LoadScene \"" + game_info.scene + "\" failed: " + ex);

            WisGlobal3.WisDo("Error", null, o => UnityEngine.SceneManagement.SceneManager.LoadScene("RootScene"));
            WisGlobal3.WisDo("AfterSceneLoaded");
            WisGlobal3.WisDo("Loading", -1f);
        }).DoOnCompleted(() => {
            // This runs after the 0.5 s delay and the final 1f value, so Loading 1 is sent before
            // Loading -1.
            Debug.Log("LoadScene \"" + game_info.scene + "\" finished");

            WisGlobal3.WisDo("AfterSceneLoaded");
            WisGlobal3.WisDo("Loading", -1f);

			// Only downloaded games open a class trace, named game_<id>.
			if (game_info.id > 0)
				TraceHelper.ClassIn("game_"+game_info.id);
        });
	}

    public static void Next()
    {
        WisGlobal3.WisDo("GameFinished");
    }

    /// <summary>
    /// Wraps the object that a Show command returned. Only Do works: it calls a public method by
    /// name through reflection, ignores unknown names or a null object, and returns itself for
    /// chaining. The other members throw NotSupportedException.
    /// </summary>
    public class BaseMObject : IMObject
    {
        private object _obj;
        public BaseMObject(object obj)
        {
            _obj = obj;
        }
        public IMObject Inject(string key, object param = null)
        {
            throw new System.NotSupportedException();
        }
        public GameObject Get(string name = null)
        {
            throw new System.NotSupportedException();
        }
        public void Set(string key, object value)
        {
            throw new System.NotSupportedException();
        }
        public IMObject Do(string name, params object[] args)
        {
            if(_obj != null)
            {
                var mi = _obj.GetType().GetMethod(name);
                if(mi != null)
                {
                    mi.Invoke(_obj, args);
                }
            }
            return this;
        }
    }

    public interface IMObject
    {
        IMObject Inject(string key, object param = null);
        GameObject Get(string name = null);
        void Set(string key, object value);
        IMObject Do(string name, params object[] args);
    }
    /// <summary>
    /// Sends Show:&lt;key&gt; and wraps whatever the command returns.
    /// </summary>
    public static IMObject Register(string key)
    {
        return new BaseMObject(WisGlobal3.WisDo("Show:" + key));
    }

    /// <summary>
    /// Accepts either a GameObject or a Component from WisGet; a null result throws
    /// NullReferenceException.
    /// </summary>
    public static GameObject Get(string key){
        var go_or_comp = WisGlobal3.WisGet(key);
        if(go_or_comp is GameObject) return go_or_comp as GameObject;
        else return (go_or_comp as Component).gameObject;
    }
    /// <summary>
    /// Returns the object itself when it already is a T, otherwise looks up a T component on its
    /// GameObject.
    /// </summary>
    public static T Get<T>(string key){
        var go_or_comp = WisGlobal3.WisGet(key);
        if(go_or_comp is T) return (T)go_or_comp;
        else if(go_or_comp is GameObject) return (go_or_comp as GameObject).GetComponent<T>();
        else return (go_or_comp as Component).gameObject.GetComponent<T>();
    }
    public static void Set(string key, object value)
    {
        // dialog_ok is not forwarded; the value, which must be an Action, is just invoked on the
        // next frame.
        if(key == "dialog_ok")
        {
            Debug.LogError("FIXME: No dialog_ok");
            Observable.NextFrame().Subscribe(_ => (value as Action).Invoke());
        }
        else
            WisGlobal3.WisSet(key, value);
    }
    public static void Set(string key, Action value)
    {
        Set(key, (object)value);
    }
    /// <summary>
    /// For "error", plays the current game's error clip and calls cb when playback completes or
    /// fails, or when the clip cannot load. For "answer", calls cb on the next frame. Any other key
    /// goes to WisDo with cb as its callback.
    /// </summary>
    public static void Do(string key, Action cb)
    {
        if(key == "error"){
            try
            {
                // Clip path example: aud_error "wrong1" gives Common/ErrorAudios/wrong1.mp3; this
                // reads _cur_game, so a game must have been set.
                AudioClip audio = Tools.LoadResourceByPath<AudioClip>("Common/ErrorAudios/" + _cur_game.aud_error + ".mp3");
                (WisGlobal3.WisDo("PlayAudio", audio) as IObservable<Unit>).Subscribe(_ => {}, ex => {
                    Debug.LogError("Play error audio failed: " + ex);
                    cb();
                }, () => cb());
            }catch(Exception ex){
                Debug.LogError("Load error audio failed: " + ex);
                cb();
            }
        }else if(key == "answer")
        {
            Debug.LogError("FIXME: No answer");
            Observable.NextFrame().Subscribe(_ => cb());
        }
        else
            WisGlobal3.WisDo(key, null, o => cb());
    }
    /// <summary>
    /// The callback's argument is ignored and cb may be null; WisDo's return value is passed back.
    /// </summary>
    public static object Do(string key, object args = null, Action cb = null)
    {
        return WisGlobal3.WisDo(key, args, o => {if(cb != null) cb();});
    }
}
