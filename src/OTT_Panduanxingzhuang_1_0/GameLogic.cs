/*
 * Runs a five-round listening quiz in which each round plays one of three clips, shows a sprite
 * from one of three groups, and the player answers yes or no to whether they match. PrepareData
 * builds nine clip/group pairs and stacks five random draws. The dialog_ok callback sets the state
 * to ASK, and the subscription then runs Ask, which pops a pair, plays the clip and binds the
 * buttons. DoResult either starts the next round or, after repeated misses, raises the error
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OTTUtils_1_0;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;
using FenlaBex.Extension;

namespace OTT_Panduanxingzhuang_1_0 {
	public class GameLogic : MonoBehaviour {
		public AudioSource cfx;
		public List<GameObject> cfxsps;
		public AudioSource zfx;
		public List<GameObject> zfxsps;
		public AudioSource qt;
		public List<GameObject> qtsps;
		public GameObject sfx;
		public GameObject sfx_right;
		public Transform content;
		List<Data> dic;
		private Stack<Data> random;
		public RowMajorNavi rmn;
		private MultiInputHelper mih;
		public Button yes;
		public Button no;
		public AudioSource right;
		public AudioSource wrong;
		private List<bool> record = new List<bool>();
		private ReactiveProperty<State> state = new ReactiveProperty<State>(State.PREPARE);

		void Start() {
			Navigator.Do("AttachCursorNavi", rmn);
			mih = Navigator.Get<MultiInputHelper>("MultiInputHelper");
			PrepareData();
			Navigator.Set("dialog_ok", () => state.Value = State.ASK);
			Navigator.Register("progressbar").Do("DoClearAll");
			Navigator.Register("replay");
			state.Subscribe(DoState);
			rmn._targets = new List<Transform> { Navigator.Get<Transform>("replay"), null, yes.transform, no.transform };
			rmn.Reload();
			SetNavi(false);
		}

		void DoState(State _stats) {
			switch (_stats) {
				case State.PREPARE:
					break;
				case State.ASK:
					Ask().WrapErrors(); ;
					break;
				case State.ANSWER:
					break;
			}
		}

		void PrepareData() {
			dic = new List<Data>();
			dic.Add(new Data(cfx, cfxsps, true));
			dic.Add(new Data(cfx, zfxsps, false));
			dic.Add(new Data(cfx, qtsps, false));
			dic.Add(new Data(zfx, zfxsps, true));
			dic.Add(new Data(zfx, cfxsps, false));
			dic.Add(new Data(zfx, qtsps, false));
			dic.Add(new Data(qt, cfxsps, false));
			dic.Add(new Data(qt, zfxsps, false));
			dic.Add(new Data(qt, qtsps, true));
			random = new Stack<Data>();
			// Each draw shuffles the whole list and takes the first item, so the same pair can be
			// pushed more than once. With three matching pairs out of nine, each round has a
			// one-in-three chance of being a match.
			for (int i = 0; i < 5; i++) {
				random.Push(dic.OrderBy(r => UnityEngine.Random.value).ToList()[0]);
			}
		}

		async Task Ask() {
			SetNavi(false);
			// The record is cleared at the start of every round, so the wrong-answer count that
			// DoResult checks applies to the current round only.
			record.Clear();
			Navigator.Register("progressbar").Do("DoAddStar");
			content.ChildrenForEach(e => e.gameObject.SetActive(false));
			var pick = random.Pop();
			pick.sp.SetActive(false);
			sfx.SetActive(true);
			// The effect object stays up for one second before the picked sprite appears and its
			// clip plays.
			await Observable.Timer(TimeSpan.FromSeconds(1f));
			sfx.SetActive(false);
			pick.sp.SetActive(true);
			await RePlay(pick);
			rmn.SetPos(1, 0);
			await Observable.TimerFrame(1);
			state.Value = State.ANSWER;
			// Listeners are removed before new ones are added so the buttons act only on the
			// current pick; otherwise handlers from earlier rounds would also fire.
			Navigator.Get<Button>("replay").onClick.RemoveAllListeners();
			Navigator.Get<Button>("replay").onClick.AddListener(() => RePlay(pick).WrapErrors());
			yes.onClick.RemoveAllListeners();
			yes.onClick.AddListener(() => DoResult(pick.isright).WrapErrors());
			no.onClick.RemoveAllListeners();
			// Answering no is correct exactly when the pair does not match. For example, a zfx
			// clip with a qtsps sprite has isright false, so no passes true.
			no.onClick.AddListener(() => DoResult(!pick.isright).WrapErrors());
			SetNavi(true);
		}

		void SetNavi(bool enable) {
			yes.interactable = enable;
			no.interactable = enable;
			rmn.enabled = enable;
			Navigator.Get<Button>("replay").interactable = enable;
		}

		async Task DoResult(bool isright) {
			record.Add(isright);
			if (isright == true) {
				SetNavi(false);
				state.Value = State.PREPARE;
				sfx_right.SetActive(true);
				await right.WaitPlay();
				sfx_right.SetActive(false);
				// An empty stack means all five rounds are done, and the answer dialog's callback
				// moves on through Navigator.Next.
				if (random.Count == 0) {
					Navigator.Do("answer", () => Navigator.Next());
				}
				else {
					await Observable.Timer(TimeSpan.FromSeconds(1f));
					state.Value = State.ASK;
				}
			}
			else {
				// The fourth miss in a round disables all input until the error dialog's callback
				// re-enables it. Fewer misses lock only the two answer buttons while the wrong
				// sound plays.
				if (record.FindAll(e => e == false).Count > 3) {
					SetNavi(false);
					await wrong.WaitPlay();
					await Observable.Timer(TimeSpan.FromSeconds(.5f));
					Navigator.Do("error", () => { SetNavi(true); });
				}
				else {
					yes.interactable = false;
					no.interactable = false;
					await wrong.WaitPlay();
					yes.interactable = true;
					no.interactable = true;
				}
			}
		}

		async Task RePlay(Data pick) {
			// Input stays disabled while the clip plays, so no replay or answer can start during
			// playback.
			SetNavi(false);
			Navigator.Get<Button>("replay").interactable = false;
			await pick.au.WaitPlay();
			Navigator.Get<Button>("replay").interactable = true;
			SetNavi(true);
		}

		class Data {
			public AudioSource au;
			public GameObject sp;
			public bool isright;
			public Data(AudioSource _au, List<GameObject> _sps, bool _isright) {
				au = _au;
				// One random sprite is fixed per Data when PrepareData builds the list, so every
				// round that draws the same pair shows the same picture.
				sp = _sps.OrderBy(e => UnityEngine.Random.value).ToList()[0];
				isright = _isright;
			}
		}

		enum State {
			PREPARE,
			ASK,
			ANSWER
		}
	}
}
