/*
 * Runs a home screen with a grid of game tiles read from bundled JSON, a toolbar, a settings popup
 * and popups for login, shop and quit. Static fields cache the parsed game data, the tile order,
 * the last selected tile and a promotion asset bundle, so they outlive this component and are
 * parsed only once. Start calls LoadData, then InitView, which builds the tiles and page dots,
 * then SyncUnits, which sets each tile's lock look, its click action and the row-major navigation
 * from the current account. Login and logout call SyncUnits again, and popup show and hide hooks
 * time each popup for tracing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.U2D;
using UnityEngine.Networking;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;
using JsonMapper_1_0;
using ZXing;
using ZXing.QrCode;

using FenlaBex;
using OTTUtils_1_0;

namespace RootScene
{
public class RootScene : MonoBehaviour
{
	/// <summary>
	/// Clips assigned in the inspector and played through PlayAudio, which uses the single
	/// AudioSource on this GameObject.
	/// </summary>
	[System.Serializable]
	public struct AudioClips
	{
		public AudioClip need_login;
		public AudioClip need_buy;
		public AudioClip quit_confirm;
		public AudioClip bye;
		public AudioClip login;
		public AudioClip login_first;
		public AudioClip go_buy;
		public AudioClip wait_more;
	}

	/// <summary>
	/// The login button and the account display are shown one at a time, depending on whether
	/// account info exists.
	/// </summary>
	[System.Serializable]
	public struct Toolbar
	{
		public Button login;
		public Transform account;
		public Button settings;
		public Button promotion;
		public Button shop;
		public Animator promotion_anim;
	}

	/// <summary>
	/// ClickSettings writes the product and expiry text into renew_ui[1], so that entry must carry
	/// a Text component.
	/// </summary>
	[System.Serializable]
	public struct Settings
	{
		public Text app_version;
		public Text account_id;

		public Button logout;
		public Button eyecare;
		public Button help;

		public Button renew;

		public List<GameObject> renew_ui;

		public Transform eyecare_options;
	}

	public Transform _unit_container;
	public Toolbar _toolbar;
	public Settings _settings;

	public ApplyOrder ao;
	public ApplyOrderSpecific aoMI;
	
	public GameObject _prefab_unit;
	public GameObject _prefab_dot;

	public AudioClips _audios;

	public SpriteAtlas _rootscene_atlas;
	#region
	public GameObject _default_promotion;
	/// <summary>
	/// Keyed by the integer id parsed from each JSON key, which overwrites the id inside the entry.
	/// </summary>
	private static Dictionary<int, Navigator.GameInfo> s_game_info;
	/// <summary>
	/// Index into s_game_list of the tile to restore. It is set just before jumping to a game, so
	/// returning to this scene reselects that tile.
	/// </summary>
	private static int s_last_sel = 0;
	private static List<int> s_game_list_orig;
	/// <summary>
	/// Tile order; child index i of _unit_container always shows s_game_list[i].
	/// </summary>
	private static List<int> s_game_list;

	/// <summary>
	/// The SpriteAtlasManager events are static, so this flag makes the handlers subscribe only
	/// once per process rather than once per scene load.
	/// </summary>
	private static bool s_register_atlas = true;
	private static AssetBundle s_promotion_bundle;
	#endregion
	private Promotion _promotion;
	public GameObject yonghuxieyi_ui;

	/// <summary>
	/// GetUnitType returns only NeedLogin, NeedPay or Play.
	/// </summary>
	private enum UnitType
	{
		NeedLogin, NeedPay, ShowLogin, ShowPay, Play,
	}
	/// <summary>
	/// Grid width. Each run of five tiles gets one page dot and one navigation row.
	/// </summary>
	private const int c_columns = 5;
    /// <summary>
    /// Game info and the original list are parsed once. The display order is rebuilt on every call
    /// because the paid state can change between scene loads.
    /// </summary>
    private void LoadData()
    {
		#region
        if (s_game_info == null)
        {
            var l = JsonMapper.ToObject<Dictionary<string, Navigator.GameInfo>>(Tools.LoadResourceByPath<TextAsset>("Common/contents.json").text);
			s_game_info = new Dictionary<int, Navigator.GameInfo>();
            // The filter list is replaced from AppConfig, then one local-file filter is appended
            // for each game that has a resource prefix.
            Tools._bundle_filters = AppConfig.GetBundleFilters();
            foreach (var p in l)
            {
				p.Value.id = int.Parse(p.Key);
				// Dictionary.Add throws if two JSON keys parse to the same number, for example "1"
				// and "01".
				s_game_info.Add(p.Value.id, p.Value);
                if (!string.IsNullOrEmpty(p.Value.res_prefix))
				{
					// The prefix is lowercased and one trailing slash is removed so both forms
					// give the same filter: "Math/" and "math" both give prefix "math/" and file
					// "math.ab".
					var prefix = p.Value.res_prefix.ToLower();
					if (prefix.EndsWith("/"))
					{
						prefix = prefix.Substring(0, prefix.Length - 1);
					}
					Tools._bundle_filters.Add(new Tools.BundleFilter()
					{
						prefix = prefix + "/",
						store_type = Tools.BundleFilter.StoreType.LocalFile,
						url = Application.temporaryCachePath + "/OTT4/v1.0.1/res//" + prefix + ".ab",
					});
				}
            }
        }
        if (s_game_list_orig == null)
        {
			s_game_list_orig = JsonMapper.ToObject<List<int>>(Tools.LoadResourceByPath<TextAsset>("Common/game_list.json").text);
        }
		if (CacheHelper.s_account_info != null && CacheHelper.s_account_info.is_paid)
		{
			s_game_list = s_game_list_orig.ToList();
		}
		else
		{
			// Unpaid users see trial units first, then login units, then the rest, keeping the
			// original order inside each group: original [3,1,2] with trial {2} and login {1}
			// becomes [2,1,3].
			var trial_units = new List<int>();
			var login_units = new List<int>();
			var pay_units = new List<int>();
			foreach (var u in s_game_list_orig)
			{
				if (CacheHelper.s_trial_units.Contains(u))
				{
					trial_units.Add(u);
				}
				else if (CacheHelper.s_login_units.Contains(u))
				{
					login_units.Add(u);
				}
				else
				{
					pay_units.Add(u);
				}
			}
			s_game_list = trial_units.Concat(login_units).Concat(pay_units).ToList();
		}
		#endregion

		// The bundle is loaded once. After an exception it stays null, so the next LoadData tries
		// again.
		if (s_promotion_bundle == null && CacheHelper.s_promotion != null)
		{
			try
			{
				s_promotion_bundle = AssetBundle.LoadFromFile(CacheHelper.s_promotion);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				s_promotion_bundle = null;
			}
		}
    }

    private void Awake()
    {
        if (s_register_atlas)
        {
            // Serves late-bound atlas requests: "RootScene" from the inspector atlas,
            // "TitleImages" from resources. Any other name gets no callback.
            SpriteAtlasManager.atlasRequested += (name, cb) =>
            {
                Debug.Log("SpriteAtlasManager.atlasRequested: " + name);
                if (name == "RootScene")
                {
                    cb(_rootscene_atlas);
                }
                else if (name == "TitleImages")
				{
					cb(Tools.LoadResourceByPath<SpriteAtlas>("Common/TitleImages.spriteatlas"));
				}
            };
            SpriteAtlasManager.atlasRegistered += (name) =>
            {
                Debug.Log("SpriteAtlasManager.atlasRegistered: " + name);
            };
            s_register_atlas = false;
        }
    }

    void Start()
    {
        Debug.Log("start");
		WisGlobal3.WisDo("AttachCursorNavi", transform.Find("subviews/selection").GetComponent<ICursorNavi>(), null);
		#region
		PopupManager.GetInstance()._cb_back = NaviBack;
        // The order matters: InitView reads s_game_list from LoadData, and SyncUnits looks up the
        // tile children that InitView creates.
        LoadData();
        InitView();

        SyncUnits();

        // Deferred a frame so the tiles exist and are laid out. Firing the select event plays the
        // tile's title audio, scrolls to it and lights its dot.
        Observable.NextFrame().Subscribe((_) =>
        {
            _unit_container.GetChild(s_last_sel).GetComponent<CursorEvent>().eventOnSelect.Invoke();
        });
		#endregion

		// When the launcher names a unit that is in the list, its tile is clicked two frames
		// later, after the select above, so the usual lock or login routing still applies. The
		// trace uses pos -1 to mark this entry path.
		var jump_to_game = CommunicationUnityToAndroid.GetUnit();
		if (s_game_list.Contains(jump_to_game))
		{
			var game_id = $"game_{jump_to_game}";
			const string event_id = "click_game";
			TraceHelper.Trace(event_id, new Dictionary<string, object>
			{
				{"game_id", game_id},
				{"pos", -1},
			});
			Observable.TimerFrame(2).Subscribe((_) =>
			{
				// Sets the clip to null and calls Play, cutting off the title audio that the
				// deferred selection started.
				PlayAudio(null);
				_unit_container.GetChild(s_game_list.IndexOf(jump_to_game)).Find("Button").GetComponent<Button>().onClick.Invoke();
			});
		}
		else if (_promotion.AutoShow())
        {
            Observable.TimerFrame(2).Subscribe((_) =>
            {
				PlayAudio(null);
            });
        }
    }

    private void InitView()
    {
		#region
		// Shop is hidden here for no-shop configs, but SyncUnits sets shop active again for every
		// case except DangBei paid.
		if (AppConfig.NoShop())
		{
			_toolbar.shop.gameObject.SetActive(false);
		}

		_toolbar.promotion.GetComponent<CursorEvent>().eventOnSelect.AddListener(() =>
		{
            _toolbar.promotion_anim.SetTrigger("kai");
		});
		_settings.app_version.text = AppConfig.Version;

		// Eye-care minute choices. The first child of eyecare_options is the template whose
		// children become one button per value.
		var opts = new int[] {10, 15, 20, 30, 45, 60};
		var tpl = _settings.eyecare_options.GetChild(0);
		// Clones the first button or destroys trailing ones until there are exactly six children.
		while (tpl.childCount < opts.Length)
		{
			UnityEngine.Object.Instantiate(tpl.GetChild(0), tpl, false);
		}
		while (tpl.childCount > opts.Length)
		{
			UnityEngine.Object.DestroyImmediate(tpl.GetChild(tpl.childCount - 1).gameObject);
		}
		var dynavi = _settings.eyecare_options.GetComponent<DynamicNavi>();
		dynavi._targets.Clear();
		// Stays 0 when the stored EyeCareTime is not in opts. A stored 30 selects index 3.
		int curr_sel = 0;
		int cur = (int)WisGlobal3.WisGet("EyeCareTime");
		int target_idx;
		for (target_idx = 0; target_idx < opts.Length; target_idx++)
		{
			var v = opts[target_idx];
			var o = tpl.GetChild(target_idx).GetComponent<Button>();
			o.GetComponentInChildren<Text>().text = v.ToString();
			o.onClick.RemoveAllListeners();
			o.onClick.AddListener(() =>
			{
				WisGlobal3.WisSet("EyeCareTime", v);
				PopupManager.HidePopup(_settings.eyecare_options);
				_settings.eyecare.GetComponentInChildren<Text>().text = $"{(int)WisGlobal3.WisGet("EyeCareTime")} 分钟";
			});
			dynavi._targets.Add(o.transform);
			if (v == cur)
			{
				curr_sel = target_idx;
			}
		}
		dynavi.Reload();
		dynavi.SetPos(curr_sel);

		// Each popup reports under a trace name. shop and shop_mi both use "buy", so they share a
		// timer slot.
		var p1 = transform.Find("subviews/确认退出程序").GetComponent<Popup>();
		p1._onShow.AddListener(() =>
		{
			OnShowPopup("quit");
		});
		p1._onHide.AddListener((s) =>
		{
			OnHidePopup("quit", s);
		});

		var p2 = transform.Find("subviews/确认退出账号").GetComponent<Popup>();
		p2._onShow.AddListener(() =>
		{
			OnShowPopup("logout");
		});
		p2._onHide.AddListener((s) =>
		{
			OnHidePopup("logout", s);
		});

		var p3 = transform.Find("subviews/扫码登录").GetComponent<Popup>();
		p3._onShow.AddListener(() =>
		{
			OnShowPopup("login");
		});
		p3._onHide.AddListener((s) =>
		{
			OnHidePopup("login", s);
		});

		var p4 = transform.Find("subviews/shop").GetComponent<Popup>();
		p4._onShow.AddListener(() =>
		{
			OnShowPopup("buy");
		});
		p4._onHide.AddListener((s) =>
		{
			OnHidePopup("buy", s);
		});

		var p5 = transform.Find("subviews/shop_mi").GetComponent<Popup>();
		p5._onShow.AddListener(() =>
		{
			OnShowPopup("buy");
		});
		p5._onHide.AddListener((s) =>
		{
			OnHidePopup("buy", s);
		});

		// DestroyImmediate lowers childCount at once. With deferred Destroy this loop would never
		// end.
		while (_unit_container.childCount > 0)
		{
			UnityEngine.Object.DestroyImmediate(_unit_container.GetChild(0).gameObject);
		}

		var sts = transform.Find("subviews/selection/Scroll View").GetComponent<ScrollToSelection>();
		var dots = transform.Find("subviews/selection/dots");
		while (dots.childCount > 0)
		{
			UnityEngine.Object.DestroyImmediate(dots.GetChild(0).gameObject);
		}
		// One tile per game plus a dot for every fifth tile: 12 games give 3 dots.
		for (int i = 0; i < s_game_list.Count; i++)
		{
			var game_info = s_game_info[s_game_list[i]];
			var o = GameObject.Instantiate(_prefab_unit, _unit_container);
			o.transform.Find("Button/icon").GetComponent<Image>().sprite = Tools.LoadResourceByPath<Sprite>("Common/TitleImages/" + game_info.pic + ".png");
			o.transform.Find("Button/title").GetComponent<Text>().text = game_info.name;
			if (i % c_columns == 0)
			{
				GameObject.Instantiate(_prefab_dot, dots);
			}
			// Copied so each listener keeps its own index instead of sharing the loop variable.
			var idx = i;
			o.GetComponent<CursorEvent>().eventOnSelect.AddListener(() =>
			{
                PlayAudio(Tools.LoadResourceByPath<AudioClip>("Common/TitleAudios/" + game_info.aud + ".mp3"));
				sts.cur_sel = idx;
				sts.moving = true;
				for (int k = 0; k < dots.childCount; k++)
				{
					// Lights only the dot for this tile's row: tile 7 lights dot 1.
					dots.GetChild(k).GetComponent<Animator>().SetBool("Highlighted", k == idx / c_columns);
				}
			});
		}

		// Falls back to the built-in promotion when the bundle has no promotion.prefab or loading
		// it throws, and drops the bundle after a failure.
		GameObject promotion_prefab = _default_promotion;
		if (s_promotion_bundle != null)
		{
			try
			{
				promotion_prefab = s_promotion_bundle.LoadAsset<GameObject>("promotion.prefab");
				if (promotion_prefab == null) throw new Exception("No promotion.prefab in the promotion bundle");
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				s_promotion_bundle = null;
				promotion_prefab = _default_promotion;
			}
		}

		var promotion_go = GameObject.Instantiate(promotion_prefab, transform.Find("subviews"), false);
		_promotion = promotion_go.GetComponent<Promotion>();
		#endregion
    }

	/// <summary>
	/// Logged-in users can play anything if paid, and otherwise trial, login or permitted units.
	/// Everything else needs payment. Logged-out users can play trial units, must log in for login
	/// units, and must pay for the rest.
	/// </summary>
	private UnitType GetUnitType(int unit_id)
	{
		if (CacheHelper.s_account_info != null)
		{
			var perms = CacheHelper.s_account_info.perms;
			if (CacheHelper.s_account_info.is_paid)
			{
				return UnitType.Play;
			}
			if (CacheHelper.s_trial_units.Contains(unit_id))
			{
				return UnitType.Play;
			}
			if (CacheHelper.s_login_units.Contains(unit_id))
			{
				return UnitType.Play;
			}
			if (perms != null && perms.Contains(unit_id))
			{
				return UnitType.Play;
			}
			return UnitType.NeedPay;
		}
		if (CacheHelper.s_trial_units.Contains(unit_id))
		{
			return UnitType.Play;
		}
		if (CacheHelper.s_login_units.Contains(unit_id))
		{
			return UnitType.NeedLogin;
		}
		return UnitType.NeedPay;
	}

	public void YongHuXieYi()
	{
		PopupManager.ShowPopup(transform.Find("subviews/用户协议"));
	}

    /// <summary>
    /// Safe to call again after login or logout: listeners are cleared and the navigation targets
    /// are rebuilt from scratch.
    /// </summary>
    public void SyncUnits()
    {
		#region
        for (int u = 0; u < s_game_list.Count; u++)
		{
            var idx = u;
			var game_info = s_game_info[s_game_list[u]];
			var unit_type = GetUnitType(game_info.id);
            var btn = _unit_container.GetChild(u).Find("Button").GetComponent<Button>();
            // Without this, each re-sync would stack another click action on the button.
            btn.onClick.RemoveAllListeners();
			// Stays a no-op for any unit type with no branch below.
			UnityEngine.Events.UnityAction on_click = () =>
			{};
			System.Action cb_ok = () =>
			{};
			// Playable tiles are drawn at full color, login-locked tiles are greyed, and
			// pay-locked tiles are dimmed and show the "suo" overlay.
			if (unit_type == UnitType.Play)
			{
                btn.transform.Find("icon").GetComponent<Image>().color = UnityEngine.Color.white;
                btn.transform.Find("frame1").GetComponent<Image>().color = UnityEngine.Color.white;
                btn.transform.Find("frame2").GetComponent<Image>().color = UnityEngine.Color.white;
                btn.transform.Find("suo").gameObject.SetActive(false);
			}
			else if (unit_type == UnitType.NeedLogin)
			{
                btn.transform.Find("icon").GetComponent<Image>().color = UnityEngine.Color.gray;
                btn.transform.Find("frame1").GetComponent<Image>().color = new Color(0.8f, 0.8f, 0.8f, 1f);
                btn.transform.Find("frame2").GetComponent<Image>().color = new Color(0.8f, 0.8f, 0.8f, 1f);
                btn.transform.Find("suo").gameObject.SetActive(false);
			}
			else
			{
                btn.transform.Find("icon").GetComponent<Image>().color = new UnityEngine.Color(0.5f, 0.5f, 0.5f, 0.5f);
                btn.transform.Find("frame1").GetComponent<Image>().color = UnityEngine.Color.gray;
                btn.transform.Find("frame2").GetComponent<Image>().color = UnityEngine.Color.gray;
                btn.transform.Find("suo").gameObject.SetActive(true);
			}
			var unit_name = $"game_{game_info.id}";
			// Saves the tile index before leaving, so Start can reselect it on return.
			cb_ok = () =>
			{
				s_last_sel = idx;
				Navigator.JumpTo(game_info);
			};
            if (unit_type == UnitType.Play)
			{
				on_click = () =>
                {
                    // The last ClickUnit argument records the outcome: 1 play, 2 login prompt, 3
                    // purchase prompt.
                    TraceHelper.ClickUnit(unit_name, idx, 1);
					cb_ok();
				};
			}
			else if (unit_type == UnitType.NeedLogin)
			{
				on_click = () =>
				{
					TraceHelper.ClickUnit(unit_name, idx, 2);
					ShowPanel("登录解锁更多课程");
					PlayAudio(_audios.need_login);
				};
			}
			else if (unit_type == UnitType.NeedPay)
			{
				on_click = () =>
				{
					TraceHelper.ClickUnit(unit_name, idx, 3);
					ShowPanel("购买解锁更多课程");
					PlayAudio(_audios.need_buy);
				};
			}
			btn.onClick.AddListener(on_click);
		}
		// Row 0 is the toolbar. Each null added below starts a new row of tiles.
		var navi = transform.Find("subviews/selection").GetComponent<RowMajorNavi>();
		navi._targets.Clear();
		if (CacheHelper.s_account_info == null)
		{
			_toolbar.login.gameObject.SetActive(true);
			_toolbar.account.gameObject.SetActive(false);

			// When logged out, the account transform's parent is the first toolbar target.
			navi._targets.Add(_toolbar.account.parent);
		}
		else
		{
			_toolbar.login.gameObject.SetActive(false);
			_toolbar.account.gameObject.SetActive(true);

			_toolbar.account.Find("Text").GetComponent<Text>().text = $"{CacheHelper.s_account_info.account_id}";
		}
		navi._targets.Add(_toolbar.settings.transform);
		navi._targets.Add(_toolbar.promotion.transform);

		// Paid DangBei accounts get no shop button, so shop is also left out of navigation.
		if (AppConfig.targetPlatform == TargetPlatform.DangBei && CacheHelper.s_account_info != null && CacheHelper.s_account_info.is_paid)
		{
			_toolbar.shop.gameObject.SetActive(false);
		}
		else
		{
			_toolbar.shop.gameObject.SetActive(true);
			navi._targets.Add(_toolbar.shop.transform);
		}
		for (int i = 0; i < _unit_container.childCount; i++)
		{
			if (i % c_columns == 0)
			{
				navi._targets.Add(null);
			}
			navi._targets.Add(_unit_container.GetChild(i));
		}
		navi.Reload();
		// Adds 1 to the row to skip the toolbar row: s_last_sel 7 gives row 2, column 2.
		navi.SetPos(s_last_sel / c_columns + 1, s_last_sel % c_columns);
		#endregion
    }

    /// <summary>
    /// When CanHide(false) is true, the top popup closes only if CanHide(true) also holds.
    /// Otherwise back opens the quit confirmation.
    /// </summary>
    public void NaviBack()
    {
		if (PopupManager.CanHide(false))
		{
			if (PopupManager.CanHide(true))
			{
				PopupManager.HidePopup();
			}
		}
		else
		{
			ClickQuit();
		}
    }

	public void ClickLogin(string from)
	{
		// Closes every hideable popup with "yes" before opening the QR login popup.
		while (PopupManager.CanHide(true))
		{
			PopupManager.HidePopup("yes");
		}
		TraceHelper.ClickLogin(from);
        DoLogin(false);
        PlayAudio(_audios.login);
	}

    /// <summary>
    /// Only the OTT target does anything here. jump_to_buy opens the shop after login, but only
    /// when the account is on trial.
    /// </summary>
    private void DoLogin(bool jump_to_buy)
    {
        if (AppConfig.target_duan == Target_Duan.OTT)
        {
            var transfrom = transform.Find("subviews/扫码登录");
            PopupManager.ShowPopup(transfrom);
            var qr = transfrom.Find("RawImage").GetComponent<RawImage>();
            // Clears any earlier QR code until Login supplies a new texture through the callback.
            qr.texture = null;
            CacheHelper.Login((tex) =>
            {
                qr.texture = tex;
            })
            .Subscribe((_) =>
            {
                Debug.Log("登录成功，即将获取用户数据");
                TraceHelper.Login();
                CacheHelper.GetAccountInfo(2)
                .ObserveOnMainThread()
                .Subscribe((ai) =>
                {
                    Debug.Log("获取用户数据成功");
                    SyncUnits();
                    PopupManager.HidePopup("yes");
                    if (jump_to_buy)
                    {
                        if (ai.is_trial)
                        {
                            DoShop();
                        }
                    }
                    else
                    {
                        PlayAudio(_audios.go_buy);
                    }
                }, (e) =>
                {
                    Debug.Log("网络不好，获取用户数据失败，稍后再试");
                });
            }, (e) =>
            {
                Debug.Log("网络不好，登录失败，稍后再试");
            })
            .AddTo(DestroyOnDisable.Create(transfrom));
        }
    }

    public void ClickShop(string from)
    {
		while (PopupManager.CanHide(true))
		{
			PopupManager.HidePopup("yes");
		}
		TraceHelper.ClickBuy(from);
        PlayAudio(null);
        DoShop();
    }

    private void DoShop()
    {
        // Without a session token, login comes first. The buy source is copied so the login trace
        // reports where the purchase began.
        if (CacheHelper.s_session_token == null)
        {
			TraceHelper.s_last_login_from = TraceHelper.s_last_buy_from;
            DoLogin(true);
            PlayAudio(_audios.login_first);
            return;
        }
        switch (AppConfig.targetPlatform)
        {
            case TargetPlatform.Mi:
            case TargetPlatform.DangBei:
            case TargetPlatform.Apple:
            case TargetPlatform.TMall:
            case TargetPlatform.FengXing:
                ShowPanel("shop_mi");
                break;
            default:
            {
                ShowPanel("shop");
            }
            break;
        }
    }

	public void ClickSettings()
	{
        TraceHelper.Trace("click_settings", null);
		var popup = transform.Find("subviews/setting");
		var navi = popup.GetComponent<RowMajorNavi>();
		// Navigation is rebuilt on every open because the renew row depends on the account state.
		navi._targets.Clear();
		if (CacheHelper.s_account_info != null)
		{
			_settings.account_id.text = $"{CacheHelper.s_account_info.account_id}";
			// The same button reads as logout or login. ClickLogout routes logged-out users to
			// login.
			_settings.logout.GetComponentInChildren<Text>().text = "退出登录";
		}
		else
		{
			_settings.account_id.text = "未登录";
			_settings.logout.GetComponentInChildren<Text>().text = "立即登录";
		}
		navi._targets.Add(_settings.logout.transform);
		_settings.eyecare.GetComponentInChildren<Text>().text = $"{(int)WisGlobal3.WisGet("EyeCareTime")} 分钟";
		navi._targets.Add(_settings.eyecare.transform);
		navi._targets.Add(_settings.help.transform);

		#region 续费有关
        if (CacheHelper.s_account_info != null && CacheHelper.s_account_info.is_paid)
        {
            foreach (var u in _settings.renew_ui)
            {
                u.SetActive(true);
            }
            _settings.renew_ui[1].GetComponent<Text>().text = "您购买的" + CacheHelper.s_account_info.product + ",\n有效期至" + CacheHelper.s_account_info.expire;
            if (AppConfig.targetPlatform == TargetPlatform.DangBei)
            {
                _settings.renew.gameObject.SetActive(false);
            }
            else
            {
                navi._targets.Add(_settings.renew.transform);
            }
        }
        else
        {
            foreach (var u in _settings.renew_ui)
            {
                u.SetActive(false);
            }
        }
		#endregion

		navi._targets.Add(yonghuxieyi_ui.transform);

		navi.Reload();
		PlayAudio(null);
		PopupManager.ShowPopup(popup);
	}

	public void ClickPromotion()
	{
		_promotion.Click("promotion_button");
	}

	public void ClickEyeCare()
	{
        TraceHelper.Trace("click_eyecare", null);
		if (CacheHelper.s_account_info == null)
		{
			var popup = transform.Find("subviews/Tip");
			var tip = popup.GetComponent<Popup>();
			// The Tip popup is shared, so earlier listeners are removed before this one is added.
			// Only an "ok" hide, sent by ClickTipOK, starts login.
			tip._onShow.RemoveAllListeners();
			tip._onHide.RemoveAllListeners();
			tip._onHide.AddListener((reason) =>
			{
				if (reason == "ok")
				{
					ClickLogin("eyecare_button");
				}
			});
			popup.Find("Text").GetComponent<Text>().text = "登录后即可设置护眼模式的时间";
			popup.Find("Button/Text").GetComponent<Text>().text = "去登录";
			PopupManager.ShowPopup(popup);
		}
		else
		{
			ShowPanel("setting/EyeCareOptions");
		}
	}

	public void ClickTipOK()
	{
		PopupManager.HidePopup(transform.Find("subviews/Tip"), "ok");
	}

    public void ClickHelp()
    {
        TraceHelper.Trace("click_help", null);
        ShowPanel("帮助");
    }

    public void ClickLogout()
    {
		if (CacheHelper.s_account_info == null)
		{
			ClickLogin("click_settings_login");
			return;
		}
        TraceHelper.Trace("click_logout", null);
        ShowPanel("确认退出账号");
    }

    public void DoLogout()
    {
        CacheHelper.Logout();
        // Tiles are relocked before popups close, so the grid shows the logged-out state at once.
        SyncUnits();
		while (PopupManager.CanHide(true))
		{
			PopupManager.HidePopup("yes");
		}
        TraceHelper.Logout();
    }

    public void ClickQuit()
    {
        TraceHelper.Trace("click_quit", null);
        ShowPanel("确认退出程序");
        PlayAudio(_audios.quit_confirm);
    }

    public void DoQuit()
    {
        // The bye clip restarts on each close, so only the last close is heard.
        while (PopupManager.CanHide(true))
        {
            PopupManager.HidePopup("yes");
            PlayAudio(_audios.bye);
        }
        // Flushes the quit trace, then quits after one second. AddTo(this) ends the wait if this
        // component is destroyed first.
        Observable.ReturnUnit().Do((_) =>
        {
            TraceHelper.Trace("quit", null);
            TraceHelper.Flush();
        }).Delay(TimeSpan.FromSeconds(1)).Subscribe((_) =>
        {
            Debug.LogWarning("Quit");
            Application.Quit();
        })
        .AddTo(this);
    }

    public void ShowPanel(string _name)
    {
        PopupManager.ShowPopup(transform.Find("subviews/" + _name));
    }

    private void PlayAudio(AudioClip ac)
    {
        var asrc = GetComponent<AudioSource>();
        asrc.clip = ac;
        asrc.Play();
    }

    public void HidePopup(string reason)
    {
        PopupManager.HidePopup(reason);
    }

	/// <summary>
	/// Show time in dspTime seconds, keyed by the popup trace name.
	/// </summary>
	private Dictionary<string, double> _popup_timer = new Dictionary<string, double>();

	public void OnShowPopup(string name)
	{
		_popup_timer[name] = AudioSettings.dspTime;
	}

	public void OnHidePopup(string name, string reason)
	{
		PlayAudio(null);

		// Stays -1 when no show was recorded under this name. A null reason is reported as "back".
		var duration = -1.0;
		if (_popup_timer.ContainsKey(name))
		{
			duration = AudioSettings.dspTime - _popup_timer[name];
		}
		else
		{
			Debug.LogWarning("    Trace Warning: OnHidePopup no timer");
		}
		var data = new Dictionary<string, object>
		{
			{"info", reason == null ? "back" : reason},
			{"duration", duration},
		};

		if (name == "login")
		{
			data["from"] = TraceHelper.s_last_login_from;
		}
		else if (name == "buy")
		{
			data["from"] = TraceHelper.s_last_buy_from;
		}
		TraceHelper.Trace("page_" + name, data);
	}
}

}
