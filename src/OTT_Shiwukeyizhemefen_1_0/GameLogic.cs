/*
 * Runs a number-splitting round: Start binds the dialog confirmation to Ask, which picks a total
 * from 1 to 9, hides every item on both sides and rebinds the two buttons. Each press goes to
 * DoResult, which reveals one more item on the pressed side. When the two counts reach the total,
 * it shows and narrates the sum l+r, then asks again or, once five questions have been asked,
 * hands off through the "answer" command.
 */
using DG.Tweening;
using OTTUtils_1_0;
using System.Collections.Generic;
using System.Threading.Tasks;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using FenlaBex.Extension;


namespace OTT_Shiwukeyizhemefen_1_0
{
	public class GameLogic:MonoBehaviour
	{
		public AudioSource right;
		public AudioSource tip;
		public AudioSource add;
		public AudioSource 小趣分给了小狗;
		public AudioSource 个桃子_分给了小猪;
		public AudioSource 个桃子_共分给小动物们;
		public AudioSource 个桃子_列成算式就是;
		public AudioSource 加;
		public AudioSource 等于;
		public List<AudioSource> number;
		public Transform contentL;
		public Transform contentR;
		public Transform btnL;
		public Transform btnR;
		public Transform result;
		public Text countL;
		public Text countR;
		public Text qusetion;
		public RowMajorNavi rmn;
		public Animator animL;
		public Animator animR;
		private void Start()
		{
			Navigator.Do("AttachCursorNavi", rmn);
			Navigator.Register("progressbar").Do("DoClearAll");
			Navigator.Set("dialog_ok", () => Ask().WrapErrors());
			rmn.enabled = false;
		}
		/// <summary>
		/// record_err gets one entry per press and is cleared by each Ask, so a count of 1 marks
		/// the first press of a question; record gains one entry per question and is never cleared,
		/// so its count drives the five-question limit.
		/// </summary>
		List<bool> record_err = new List<bool>();
		List<int> record = new List<int>();
		async Task Ask()
		{
			Navigator.Register("progressbar").Do("DoAddStar");
			record_err.Clear();
			result.gameObject.SetActive(false);
			// The integer overload excludes the upper bound, so quest is 1 to 9 and later indexes
			// number up to 9.
			var quest = UnityEngine.Random.Range(1, 10);
			record.Add(quest);
			qusetion.text = quest.ToString();
			contentL.ChildrenForEach<GameObject>(e=>e.SetActive(false));
			countL.text = "0";
			contentR.ChildrenForEach<GameObject>(e => e.SetActive(false));
			countR.text = "0";

			// Targets are replaced before Reload so the navigator picks up the two buttons;
			// SetPos(0, 0) then starts the cursor on the first one.
			rmn._targets = new List<Transform>() { btnL, btnR };

			btnL.GetComponent<Button>().onClick.RemoveAllListeners();
			btnR.GetComponent<Button>().onClick.RemoveAllListeners();
			// Each press locks only its own button for one second, so holding or repeating input
			// cannot add several items at once.
			btnL.GetComponent<Button>().onClick.AddListener(() => {
				DoResult(false).WrapErrors();

				btnL.GetComponent<Button>().interactable = false;
				Observable.Timer(System.TimeSpan.FromSeconds(1)).Subscribe(_ => {
					btnL.GetComponent<Button>().interactable = true;
				});
			});
			btnR.GetComponent<Button>().onClick.AddListener(() =>
		   {
			   DoResult(true).WrapErrors();
			   btnR.GetComponent<Button>().interactable = false;
			   Observable.Timer(System.TimeSpan.FromSeconds(1)).Subscribe(_ => {
				   btnR.GetComponent<Button>().interactable = true;
			   });
		   });

			rmn.Reload();
			rmn.SetPos(0, 0);
			// Navigation is enabled only after waiting one frame.
			await Observable.TimerFrame(1);
			SetNavi(true);
		}
		async Task DoResult(bool isright)
		{
			record_err.Add(isright);
			// Both counts are taken before this press reveals anything.
			var r = contentR.FindChildren<GameObject>(e=>e.activeSelf).Count;
			var l = contentL.FindChildren<GameObject>(e=>e.activeSelf).Count;
			Debug.Log($"r:{r},l:{l}");
			int ql = int.Parse(qusetion.text);
			// With ql = 3 and one item on each side, 1 + 1 == 2, so this press completes the
			// total; listeners are removed so no further press can count.
			if (r + l == ql-1)
			{
				SetNavi(false);

				btnL.GetComponent<Button>().onClick.RemoveAllListeners();
				btnR.GetComponent<Button>().onClick.RemoveAllListeners();
			}
			
			if (isright)
			{
				animR.SetTrigger("dui");
				var child = contentR.FindChild<GameObject>(e=>!e.activeSelf);
				if (child)
				{
					child.SetActive(true);
					add.Play();
					r++;
				}
				countR.text = r.ToString();
				
				// On the first press both buttons are locked, then after 0.5 s navigation returns
				// with the cursor placed and the tip clip played.
				if (record_err.Count == 1)
				{
					btnL.GetComponent<Button>().interactable = false;
					btnR.GetComponent<Button>().interactable = false;
					await Observable.Timer(System.TimeSpan.FromSeconds(0.5));
					rmn.SetPos(0, 0);
					SetNavi(true);
					await tip.WaitPlay();
				}
			}
			else
			{
				animL.SetTrigger("dui");
				var child = contentL.FindChild<GameObject>(e => !e.activeSelf);
				if (child)
				{
					child.SetActive(true);
					add.Play();
					l++;
				}
				countL.text = l.ToString();

				if (record_err.Count == 1)
				{
					btnL.GetComponent<Button>().interactable = false;
					btnR.GetComponent<Button>().interactable = false;
					await Observable.Timer(System.TimeSpan.FromSeconds(0.5));
					rmn.SetPos(0, 1);
					SetNavi(true);
					await tip.WaitPlay();
				}
			}			
			// r and l now include this press, so the total check runs after the reveal.
			if (r+l == ql)
			{
				result.gameObject.SetActive(true);
				result.GetChild(0).GetComponent<Text>().text = $"{l}+{r}={ql}";
				result.GetChild(1).GetComponent<Text>().text = $"小趣分给了小狗{l}个桃子，分给了小猪{r}个桃子，共分给小动物们{ql}个桃子，列成算式就是{l}+{r}={ql}。";
				await right.WaitPlay();

				await PlayResultAudio(l, r, ql);
				await Observable.Timer(System.TimeSpan.FromSeconds(5));
				// record holds the current question too, so the fifth completed question hands off
				// instead of calling Ask.
				if(record.Count == 5)
				{
					Navigator.Do("answer", () => {
						Navigator.Next();
					});
				}
				else
				{
					// Ask runs inside the finished press's task chain, setting up fresh listeners
					// for the next question.
					await Ask();
				}
				
			}
			
		}
		/// <summary>
		/// Each clip is awaited before the next, narrating left, right and total, then the
		/// equation; number must hold an entry for every value up to 9.
		/// </summary>
		async Task PlayResultAudio(int left,int right,int result)
		{
			await 小趣分给了小狗.WaitPlay();
			await number[left].WaitPlay();
			await 个桃子_分给了小猪.WaitPlay();
			await number[right].WaitPlay();
			await 个桃子_共分给小动物们.WaitPlay();
			await number[result].WaitPlay();
			await 个桃子_列成算式就是.WaitPlay();
			await number[left].WaitPlay();
			await 加.WaitPlay();
			await number[right].WaitPlay();
			await 等于.WaitPlay();
			await number[result].WaitPlay();
		}
		/// <summary>
		/// Button interactability and cursor navigation are switched together so keyboard and
		/// pointer input stay in step.
		/// </summary>
		void SetNavi(bool enable)
		{
			btnL.GetComponent<Button>().interactable = enable;
			btnR.GetComponent<Button>().interactable = enable;
			var helper = Navigator.Get<MultiInputHelper>("MultiInputHelper");
			rmn.enabled = enable;
		}
	}
}
