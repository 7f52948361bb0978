/*
 * Implements IWisGlobal3 for a game shell whose UI lives under this object: WisSet, WisGet and
 * WisDo dispatch on string keys to the progress bar, replay button, play-mode adaptors, popups
 * under _popups, audio and the stored eye-care interval. Start wires a back-key force-quit
 * watcher, a minute-based eye-care reminder and the fixed panels' buttons, then resets the UI.
 * Reset and AfterSceneLoaded are also reachable through WisDo, so scene code can rerun them
 * between games.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;
using UniRx;
using DG.Tweening;
using EventSystem = UnityEngine.EventSystems.EventSystem;

namespace OTTUtils_1_0 {
	public class WisGlobal3_OTT : MonoBehaviour, IWisGlobal3 {
		/// <summary>
		/// Captions for the loading popup, picked by progress so the shown one advances through the
		/// list as loading goes from 0 to 1.
		/// </summary>
		static private string[] s_loading_texts = {
			"正在加载场景资源……",
			"正在加载图片资源……",
			"正在加载音频资源……",
			"正在加载字体资源……",
		};


		public MultiInputHelper _mih;
		public PopupManager _pm;
		public Transform _popups;
		public GameObject _prefab_gamewin;
		bool _is_eyecare_showing;

		public object WisSet(string key, object value) {
			if (key == "GameProgress") {
				var pb_parent = transform.Find("Canvas1/Jindutiao_Parent");
				var pb = pb_parent.GetComponent<JinDuTiao_Controller>();
				pb.DoShowStar((int)value);
				return pb;

			} else if (key == "EyeCareTime") {
				TraceHelper.Trace("set_eyecare", new Dictionary<string, object> {
					{ "time", value },
				});

				// The value must be a boxed int; WisGet reads it back with a default of 30 when
				// nothing was stored.
				PlayerPrefs.SetInt("EyeCareTime", (int)value);
				PlayerPrefs.Save();
			}
			return null;
		}
		public object WisGet(string key) {
			if (key == "views") {
				return _popups;

			} else if (key == "MultiInputHelper") {
				return _mih;

			} else if (key == "PopupManager") {
				return _pm;

			} else if (key == "Cursor") {
				return _mih._cursor;

			} else if (key == "ProgressBar" || key == "progressbar") {
				var pb_parent = transform.Find("Canvas1/Jindutiao_Parent");
				var pb = pb_parent.GetComponent<JinDuTiao_Controller>();
				return pb;

			} else if (key == "ButtonAskAgain" || key == "replay") {
				var button = transform.Find("Canvas1/playagain");
				return button.GetComponent<Button>();

			} else if (key.StartsWith("playmode_")) {
				// Any key with this prefix, whatever follows, resolves to the Adaptors transform.
				return transform.Find("Canvas1/Adaptors");

			} else if (key == "PlayerParentPanel") {
				var parent_panel = transform.Find("Canvas1/Adaptors");
				return parent_panel.GetComponent<ParentPanel>();

			} else if (key == "playmode") {
				var playmode = transform.Find("Canvas1/Adaptors");
				return playmode.GetComponent<PlayMode>();
			} else if (key == "EyeCareTime")
            {
				return PlayerPrefs.GetInt("EyeCareTime",30);
            }
			// Any other key is taken as a name or path under the popups root, and that object's
			// GameObject is returned.
			return _popups.Find(key).gameObject;
		}
		public object WisDo(string key, object arg, Action<object> cb) {
			if (key == "Reset") {
				Reset();

			} else if (key == "AfterSceneLoaded") {
				AfterSceneLoaded();

			} else if (key == "AttachCursorNavi") {
				_mih.AttachNavi(arg as ICursorNavi, 0, -1);

			} else if (key == "DetachCursorNavi") {
				_mih.DetachNavi(arg as ICursorNavi);

			} else if (key == "Error") {
				Transform trans = _popups.Find("Error");
				PopupManager.ShowPopup(trans);
				// The error popup stays up for three seconds, then hides and invokes cb with null;
				// AddTo ends the timer if this component is destroyed first.
				Observable.Timer(TimeSpan.FromSeconds(3))
					.ObserveOnMainThread()
					.Subscribe(_ => {
						PopupManager.HidePopup(trans);
						cb(null);
					})
					.AddTo(this);

			} else if (key == "Loading") {
				Transform trans = _popups.Find("Loading");
				// arg must be a boxed float: negative hides the popup, anything else shows and
				// updates it. Example: 0.6 gives floor(2.4)=2, the third caption; 1.0 gives 4,
				// clamped to index 3.
				float progress = (float)arg;
				if (progress >= 0) {
					if (!trans.gameObject.activeSelf)
						PopupManager.ShowPopup(trans);
					trans.Find("ProgressBar/progress").GetComponent<Image>().fillAmount = progress;
					trans.Find("Text").GetComponent<Text>().text = s_loading_texts[Mathf.Min(Mathf.FloorToInt(progress * s_loading_texts.Length), s_loading_texts.Length - 1)];
				} else {
					PopupManager.HidePopup(trans);
				}

			} else if (key == "PlayAudio") {
				AudioSource audio_source = GetComponent<AudioSource>();
				AudioClip ac = arg as AudioClip;
				// Nothing plays until the returned observable is subscribed; then the clip starts
				// at once and the single value arrives after the clip's length.
				return Observable.ReturnUnit()
					.Do(_ => {
						audio_source.clip = ac;
						audio_source.Play();
					})
					.Delay(TimeSpan.FromSeconds(ac.length));

			} else if (key == "GameFinished") {
				Transform mask = _popups.Find("Mask");
				Transform panel = _popups.Find("GameReplayPanel");

				// The win prefab is placed at local point (0, 0, 50) of the camera, with the
				// camera's rotation.
				var go_gamewin = Instantiate(_prefab_gamewin);
				go_gamewin.transform.position =
					transform.Find("Camera").transform.TransformPoint(0, 0, 50);
				go_gamewin.transform.rotation =
					transform.Find("Camera").transform.rotation;

				// Replaces the manager's back callback with a no-op until Reset restores
				// DefaultBack.
				PopupManager.GetInstance()._cb_back = () => {
				};
				PopupManager.ShowPopup(mask);
				// The mask is shown for two seconds, then hidden with reason next and the replay
				// panel opened.
				Observable.Timer(TimeSpan.FromSeconds(2))
					.Subscribe(_ => {
						PopupManager.HidePopup(mask, "next");
						PopupManager.ShowPopup(panel);
					});

			} else if (key.StartsWith("Show:")) {
				// The five-character prefix is stripped and the rest looked up through WisGet; a
				// GameObject is toggled directly, a component through its GameObject.
				object go_or_comp = WisGet(key.Substring(5));
				if (go_or_comp != null) {
					if (go_or_comp is GameObject) {
						(go_or_comp as GameObject).SetActive(true);
					} else {
						(go_or_comp as Component).gameObject.SetActive(true);
					}
				}
				return go_or_comp;

			} else if (key.StartsWith("Hide:")) {
				object go_or_comp = WisGet(key.Substring(5));
				if (go_or_comp != null) {
					if (go_or_comp is GameObject) {
						(go_or_comp as GameObject).SetActive(false);
					} else {
						(go_or_comp as Component).gameObject.SetActive(false);
					}
				}
				return go_or_comp;
			}

			return null;
		}


		void Start() {
			EnableForceQuit();
			EnableEyeCare();
			InitHandlers();

			Reset();
			AfterSceneLoaded();
		}

		void EnableForceQuit() {
			// Back-key presses are gathered into consecutive three-second windows; five or more in
			// one window log and flush a trace, and the app quits one second later.
			Observable.EveryUpdate()
				.Where(_ => MultiInputHelper.GetBackKeyDown())
				.Buffer(TimeSpan.FromSeconds(3))
				.Where(xs => xs.Count >= 5)
				.Do(_ => {
					TraceHelper.Trace("force_quit", null);
					TraceHelper.Flush();
				})
				.Delay(TimeSpan.FromSeconds(1))
				.Subscribe(_ => {
					Debug.LogWarning("ForceQuit");
					Application.Quit();
				})
				.AddTo(this);
		}
		void EnableEyeCare() {
			TraceHelper.Trace("load_eyecare", new Dictionary<string, object> {
				{ "time", WisGlobal3.WisGet("EyeCareTime") },
			});
			// tick counts elapsed minutes, skipping those while the popup shows; with the default
			// of 30 the popup opens after 30 counted minutes and the count restarts. The limit is
			// reread each minute, so a new EyeCareTime applies without restart.
			int tick = 0;

			Observable.Interval(TimeSpan.FromSeconds(60))
				.Where(_=> !_is_eyecare_showing)
				.Subscribe(_ => {
					Debug.LogWarning("eyecare tick: " + (++tick));
					if (tick >= (int)WisGlobal3.WisGet("EyeCareTime")) {
						PopupManager.ShowPopup(_popups.Find("EyeCare"));
						tick = 0;
					}
				})
				.AddTo(this);
		}

		void InitHandlers() {
			{
				var popup = _popups.Find("GamePanel");
				popup.Find("ButtonLeft").GetComponent<Button>().onClick.AddListener(() => {
					PopupManager.HidePopup(popup, "no");
				});
				popup.Find("ButtonRight").GetComponent<Button>().onClick.AddListener(() => {
					TraceHelper.ClassOut(3);
					Navigator.JumpTo("RootScene");
					PopupManager.HidePopup(popup, "yes");
				});
			}
			{
				var popup = _popups.Find("GameReplayPanel");
				popup.Find("ButtonLeft").GetComponent<Button>().onClick.AddListener(() => {
					TraceHelper.Trace("click_playagain", new Dictionary<string, object> {
						{ "game_id", string.Format("game_{0}", Navigator._cur_game.id) },
					});
					TraceHelper.ClassOut(2);
					Navigator.JumpTo(Navigator._cur_game);
					PopupManager.HidePopup(popup, "yes");
				});
				popup.Find("ButtonRight").GetComponent<Button>().onClick.AddListener(() => {
					TraceHelper.ClassOut(1);
					Navigator.JumpTo("RootScene");
					PopupManager.HidePopup(popup, "no");
				});
			}
			{
				var popup = _popups.Find("EyeCare").GetComponent<Popup>();
				// Shared by the show and hide handlers, so the hide trace reports how long the
				// popup was visible in dspTime seconds; a null reason is reported as back.
				double time = 0;
				popup._onShow.AddListener(() => {
					_is_eyecare_showing = true;
					time = AudioSettings.dspTime;
					TraceHelper.Trace("show_eyecare", null);
				});
				popup._onHide.AddListener(reason => {
					_is_eyecare_showing = false;
					TraceHelper.Trace("hide_eyecare", new Dictionary<string, object> {
						{ "info", reason ?? "back" },
						{ "duration", AudioSettings.dspTime-time },
					});
				});
				popup.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() => {
					PopupManager.HidePopup(popup.transform, "yes");
				});
			}
		}

		public void AfterSceneLoaded() {
			// put control of event system to scene object
			foreach (var es in FindObjectsOfType<EventSystem>()) {
				// Every other EventSystem, including any a newly loaded scene brings, is disabled,
				// leaving only the helper's one untouched.
				if (es != _mih._event_system) {
					es.enabled = false;
				}
			}
		}


		public void Reset() {
			{ // reset jdt
				Transform trans = transform.Find("Canvas1/Jindutiao_Parent");
				var pb = trans.GetComponent<JinDuTiao_Controller>();
				pb.DoClearAll();
				trans.gameObject.SetActive(false);
			}
			{ // hide game presents
				Transform trans = transform.Find("Canvas1/playagain");
				var button = trans.GetComponent<Button>();
				// Listeners added during the previous game are dropped so they do not stack on the
				// next one.
				button.onClick.RemoveAllListeners();
				trans.gameObject.SetActive(false);
			}
			{ // hide all popups
				// A reversed copy of the popup list is walked, so the last listed popup is hidden
				// first, each with reason reset.
				foreach (var popup in Enumerable.Reverse(PopupManager.GetPopups())) {
					PopupManager.HidePopup(popup, "reset");
				}
				var pm = PopupManager.GetInstance();
				pm._cb_back = pm.DefaultBack;
			}
		}
	}
}
