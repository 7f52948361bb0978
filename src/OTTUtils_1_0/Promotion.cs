/*
 * Shows one of five promotional popup pages, chosen from the `_type` setting and the cached
 * account info. It plays the page's audio clip and sends show and hide trace events for it. Awake
 * pairs each page transform with its clip under a fixed key and wires each popup's close button
 * and tracing. AutoShow and Click both set `_from` and then call DoShow(), which picks a key.
 * DoShow(string) opens that page and starts its follow-up: a QR-code login, applying a promotion
 * code, or a timed auto-hide. A successful login runs the page choice again, and a successful
 * promotion chains on to "ad2".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace OTTUtils_1_0
{
	public class Promotion : MonoBehaviour
	{
		/// <summary>
		/// Static, so it is shared by every Promotion instance: only the first AutoShow call among
		/// all of them can show a page.
		/// </summary>
		static bool s_is_first = true;

		public enum Type
		{
			NoPromotion,
			ShowAdOther,
			ShowAdSelf,
		}

		public Type _type;

		struct Page
		{
			public Transform trans;
			public AudioClip audio;
		}

		[Serializable]
		public struct Pages
		{
			public Transform ad1;
			public Transform pr1;
			public Transform pr2;
			public Transform ad2;
			public Transform ad0;
		}

		public Pages _pages;

		[Serializable]
		public struct Audios
		{
			public AudioClip ad1;
			public AudioClip pr1;
			public AudioClip pr2;
			public AudioClip ad2;
			public AudioClip ad0;
		}

		public Audios _audios;

		/// <summary>
		/// Built in Awake from the five inspector slots, so DoShow(string) only accepts "ad1",
		/// "pr1", "pr2", "ad2" or "ad0". Every page transform must be assigned, because Awake calls
		/// GetComponent on each one.
		/// </summary>
		Dictionary<string, Page> _page_dic;

		void Awake()
		{
			_page_dic = new Dictionary<string, Page>
			{
				{ "ad1", new Page { trans=_pages.ad1, audio=_audios.ad1 } },
				{ "pr1", new Page { trans=_pages.pr1, audio=_audios.pr1 } },
				{ "pr2", new Page { trans=_pages.pr2, audio=_audios.pr2 } },
				{ "ad2", new Page { trans=_pages.ad2, audio=_audios.ad2 } },
				{ "ad0", new Page { trans=_pages.ad0, audio=_audios.ad0 } },
			};

			foreach (var kv in _page_dic)
			{
				var name = kv.Key;
				var popup_transform = kv.Value.trans;

				// Captured by the close button's select listener and cast to CursorNaviBase, so
				// the page's ICursorNavi component must derive from it.
				var cn = popup_transform.GetComponent<ICursorNavi>();

				popup_transform.Find("close").GetComponent<CursorEvent>().eventOnSelect.AddListener(() =>
				{
					(cn as CursorNaviBase).ShowCursor();
				});

				popup_transform.Find("close").GetComponent<Button>().onClick.AddListener(OnClose);

				var popup = popup_transform.GetComponent<Popup>();

				// One variable per page, shared by that page's show and hide closures. The hide
				// trace's "duration" is therefore the audio DSP time in seconds since that page
				// was last shown.
				var dspTime = 0.0;

				popup._onShow.AddListener(() =>
				{
					dspTime = AudioSettings.dspTime;

					// `_from` is read when the event fires, so "button" or "auto" reflects the
					// most recent AutoShow or Click call.
					TraceHelper.Trace($"show_promotion_{name}", new Dictionary<string, object> {
						{ "from", _from != null ? "button" : "auto" },
					});
				});

				popup._onHide.AddListener(reason =>
				{
					// A null reason is reported as "back". Hides issued in this file pass "close",
					// "login", "error" or "timeout".
					TraceHelper.Trace($"hide_promotion_{name}", new Dictionary<string, object> {
						{ "from", _from != null ? "button" : "auto" },
						{ "info", reason != null ? reason : "back" },
						{ "duration", AudioSettings.dspTime - dspTime },
					});
				});
			}
		}

		/// <summary>
		/// Returns false without showing anything on every call after the first. The first call
		/// clears `_from`, so traces report "auto", and a NoPromotion type shows nothing.
		/// </summary>
		public bool AutoShow()
		{
			if (s_is_first)
			{
				s_is_first = false;
			}
			else
			{
				return false;
			}
			_from = null;
			return DoShow();
		}

		/// <summary>
		/// The result of DoShow() is ignored here. A non-null `from` makes even the NoPromotion
		/// type show "ad0".
		/// </summary>
		public void Click(string from)
		{
			_from = from;
			DoShow();
		}

		string _from;

		/// <summary>
		/// Returns true whenever a page is shown. Example: ShowAdSelf with cached account info,
		/// is_paid false, show_promotion true, and Double11HuoDongAorB() returning 1 shows "pr1".
		/// With no cached account info it shows the login page "ad1"; a paid account gets "ad0".
		/// </summary>
		bool DoShow()
		{
			switch (_type)
			{
				case Type.ShowAdSelf:
				{
					if (CacheHelper.s_account_info == null)
					{
						DoShow("ad1");
					}
					else if (!CacheHelper.s_account_info.is_paid
						 && CacheHelper.s_account_info.show_promotion)
					{
						if (CacheHelper.Double11HuoDongAorB() == 1)
						{
							DoShow("pr1");
						}
						else
						{
							DoShow("pr2");
						}
					}
					else
					{
						DoShow("ad0");
					}
					return true;
				}
				case Type.ShowAdOther:
				{
					DoShow("ad0");
					return true;
				}
				case Type.NoPromotion:
				{
					if (_from != null)
					{
						DoShow("ad0");
						return true;
					}
					return false;
				}
				default:
				{
					return false;
				}
			}
		}

		/// <summary>
		/// An idx outside the five dictionary keys throws KeyNotFoundException.
		/// </summary>
		void DoShow(string idx)
		{
			var popup_transform = _page_dic[idx].trans;
			PopupManager.ShowPopup(popup_transform);

			(WisGlobal3.WisGet("MultiInputHelper") as MultiInputHelper).CancelMouseIdle();

			PlayAudio(_page_dic[idx].audio);

			if (idx == "ad1")
			{
				var qrcode =
					popup_transform.Find("qrcode").GetComponent<RawImage>();

				// A blank 2x2 texture holds the slot until the callback given to Login supplies
				// the QR texture.
				qrcode.texture = new Texture2D(2, 2);

				// On login success it records "promotion_ad1" as the login source and fetches
				// account info on the main thread. It then resyncs units, hides this page with
				// "login" and calls DoShow() again to pick the next page. Failures only log a
				// message and leave the page open.
				CacheHelper.Login(
					(Texture2D tex) =>
						qrcode.texture = tex)
					.Subscribe(_ =>
				 	{
						Debug.Log("登录成功，即将获取用户数据");

						TraceHelper.s_last_login_from = "promotion_ad1";
						TraceHelper.Login();

						CacheHelper.GetAccountInfo(2)
							.ObserveOnMainThread()
							.Subscribe(
								ai =>
								{
									Debug.Log("获取用户数据成功");
									GetComponentInParent<RootScene.RootScene>().SyncUnits();
									PopupManager.HidePopup(popup_transform, "login");
									DoShow();
								},
								e =>
								{
									Debug.Log("网络不好，获取用户数据失败，稍后再试");
								});
					},
						e =>
						{
					 		Debug.Log("网络不好，登录失败，稍后再试");
						})
					.AddTo(DestroyOnDisable.Create(popup_transform));
			}
			else if (idx == "pr1" || idx == "pr2")
			{
				var code = popup_transform.Find("code").GetComponent<Text>();

				// The old code is cleared so the page stays blank until ApplyPromotion's callback
				// writes the new one.
				code.text = "";
				CacheHelper
					.ApplyPromotion((string theCode) => code.text = theCode)
					.Subscribe(_ =>
				 	{
					 	Debug.Log("参加活动成功");
						GetComponentInParent<RootScene.RootScene>().SyncUnits();
						PopupManager.HidePopup(popup_transform, "login");
						// After success the pr page closes with "login" and the "ad2" page
						// follows. On error the page closes with "error" instead.
						DoShow("ad2");
					},
						ex =>
						{
							Debug.LogError("网络不好，登录失败，稍后再试");
							PopupManager.HidePopup(popup_transform, "error");
						}
					).AddTo(DestroyOnDisable.Create(popup_transform));
			}
			else if (idx == "ad2")
			{
				// Auto-hides "ad2" after its clip length plus 0.5 s, or after 3 s if no clip is
				// set. For example, a 4.2 s clip gives 4.7 s.
				Observable.Timer(TimeSpan.FromSeconds(
					_audios.ad2 != null ? _audios.ad2.length + 0.5f : 3.0f)).Subscribe(_ =>
						PopupManager.HidePopup(popup_transform, "timeout"));
			}
		}

		/// <summary>
		/// Any page's close button hides every page that is currently active, each with the reason
		/// "close".
		/// </summary>
		void OnClose()
		{
			foreach (var kv in _page_dic)
			{
				var popup_transform = kv.Value.trans;
				if (popup_transform.gameObject.activeSelf)
				{
					PopupManager.HidePopup(popup_transform, "close");
				}
			}
		}

		/// <summary>
		/// Needs an AudioSource on this same GameObject; the clip is replaced and playback restarts
		/// from the beginning.
		/// </summary>
		void PlayAudio(AudioClip ac)
		{
			var audio_source = GetComponent<AudioSource>();
			audio_source.clip = ac;
			audio_source.Play();
		}
	}
}
