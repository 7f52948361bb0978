/*
 * Runs a five-question addition quiz. InitData shuffles the answer values, and InitView splits the
 * current answer into two parts and builds three picture options. The "dialog_ok" callback set in
 * Start runs DelayQiPao, which shows the bubble and enables input. BtnClick compares the clicked
 * option's object name with daan_index and starts DoTrue or DoFalse. DoTrue advances to the next
 * question, or after the fifth hands over through "answer" and Navigator.Next. zhezhaoPanel and
 * rowMajorNavi.enabled are switched together to block input while feedback plays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using OTT_Bangmangzhaoshiwu_1_0;
using System.Linq;
using OTTUtils_1_0;
////////////////
//棒棒找数字2//
//////////////
namespace OTT_Bangmangzhaoshiwu_1_0 {
	public class BMZSW_Controller : MonoBehaviour {
		public List<Sprite> xiangjiao_sprite_list = new List<Sprite>();

		/// <summary>
		/// Holds option values (two distractors plus the answer) in shuffled order, one per child
		/// of xuanxiang_Group.
		/// </summary>
		public List<int> xuanxiang_index_list = new List<int>();//2 + 1
		/// <summary>
		/// Holds one answer per question, indexed by ti_index.
		/// </summary>
		public List<int> daan_index_list = new List<int>();

		public int ti_index;
		public int daan_index;

		public AudioSource _audio;
		public AudioClip _clip_good;
		public AudioClip _clip_bad;
		public AudioClip _clip_ber;
		public AudioClip _clip_nizhenbang;
		public AudioClip _clip_zaishishi;

		public GameObject qipao_UI, qipao_obj;
		public Text daan_Text;
		public Transform xuanxiang_Group;
		public List<Transform> shou_pos_list = new List<Transform>();
		public Animator hou_anim;

		public GameObject zhezhaoPanel;
		public RowMajorNavi rowMajorNavi;
		Transform shou_image_new;
		/// <summary>
		/// Counts wrong clicks on the current question; InitView resets it to 0.
		/// </summary>
		public int false_click;
		// Start is called before the first frame update
		void Start() {
			// InitData must run before InitView, because InitView reads daan_index_list[ti_index].
			Navigator.Do("AttachCursorNavi", rowMajorNavi);
			Navigator.Register("progressbar").Do("DoClearAll");
			Navigator.Register("progressbar").Do("DoShowStar", ti_index);

			// Input stays off until the dialog_ok callback runs DelayQiPao.
			rowMajorNavi.enabled = false;
			rowMajorNavi.HideCursor(0);
			InitData();
			InitView();
			Navigator.Set("dialog_ok", () => {
				rowMajorNavi.enabled = false;
				StartCoroutine(DelayQiPao());
			});
		}


		/// <summary>
		/// 初始化数据
		/// </summary>
		public void InitData() {
			daan_index_list.Clear();
			List<int> _daan_list = new List<int>();
			// Fills the list with 2, 3, 4, 5; the extra 5 below makes five entries, one for each
			// ti_index 0–4. The order is shuffled by sorting on random keys.
			for (int i = 2; i < 6; i++) {
				_daan_list.Add(i);
			}
			_daan_list.Add(5);
			daan_index_list = _daan_list.OrderBy(r => Random.value).ToList();
		}
		public void InitView() {
			daan_index = daan_index_list[ti_index];
			// The int Random.Range excludes its max, so _a is 1..daan_index-1 and _b is at least
			// 1. For example, daan_index 4 and _a 3 give _b 1. Each part picks sprite [part-1], so
			// the sprite at index n-1 shows n.
			int _a = Random.Range(1, daan_index);
			int _b = (daan_index - _a);
			// Child 0 of qipao_UI is the picture layout and child 1 is the digit layout. Exactly
			// one of them is active.
			if (ti_index < 5) {
				qipao_UI.transform.GetChild(0).gameObject.SetActive(true);
				qipao_UI.transform.GetChild(1).gameObject.SetActive(false);
				qipao_UI.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = xiangjiao_sprite_list[_a - 1];
				qipao_UI.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = xiangjiao_sprite_list[_b - 1];
				qipao_UI.transform.GetChild(0).GetChild(2).GetComponent<Text>().text = "?";
				qipao_UI.transform.GetChild(0).GetChild(0).GetComponent<Image>().SetNativeSize();
				qipao_UI.transform.GetChild(0).GetChild(1).GetComponent<Image>().SetNativeSize();
			} else {
				qipao_UI.transform.GetChild(0).gameObject.SetActive(false);
				qipao_UI.transform.GetChild(1).gameObject.SetActive(true);
				qipao_UI.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = _a.ToString();
				qipao_UI.transform.GetChild(1).GetChild(1).GetComponent<Text>().text = _b.ToString();
				qipao_UI.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = "?";
			}

			xuanxiang_index_list.Clear();
			List<int> _xuanxiang_zhushu_list = new List<int>();
			// Candidate option values are 1..5. With the answer removed, the rest are shuffled and
			// the first two are kept. For example, with answer 3, {1,2,4,5} might give {5,1}, and
			// the answer is then added.
			for (int i = 1; i < 6; i++) {
				_xuanxiang_zhushu_list.Add(i);
			}
			_xuanxiang_zhushu_list.Remove(daan_index);
			List<int> _xuanxiang_zhushu_list_rd = _xuanxiang_zhushu_list.OrderBy(r => Random.value).ToList();

			List<int> _xuanxiang_zhushu_list_new = new List<int>();
			for (int i = 0; i < 2; i++) {
				_xuanxiang_zhushu_list_new.Add(_xuanxiang_zhushu_list_rd[i]);
			}
			_xuanxiang_zhushu_list_new.Add(daan_index);

			// Shuffles again so the answer's button position varies.
			xuanxiang_index_list = _xuanxiang_zhushu_list_new.OrderBy(r => Random.value).ToList();
			for (int i = 0; i < 3; i++) {
				xuanxiang_Group.GetChild(i).GetChild(0).GetChild(1).GetComponent<Image>().sprite = xiangjiao_sprite_list[xuanxiang_index_list[i]-1];
				xuanxiang_Group.GetChild(i).GetChild(0).GetChild(1).GetComponent<Image>().SetNativeSize();

				// BtnClick parses this name to read the option's value.
				xuanxiang_Group.GetChild(i).GetChild(0).name = xuanxiang_index_list[i].ToString();
			}

			Navigator.Register("progressbar").Do("DoShowStar", ti_index);
			false_click = 0;
		}
		/// <summary>
		/// Shows the bubble and plays its sound. After 0.5 s it lifts the mask, enables navigation
		/// and puts the cursor on the first hand position.
		/// </summary>
		IEnumerator DelayQiPao() {
			yield return new WaitForSeconds(0f);
			qipao_obj.SetActive(true);

			_audio.clip = _clip_ber;
			_audio.Play();
			yield return new WaitForSeconds(0.5f);
			qipao_UI.SetActive(true);
			zhezhaoPanel.SetActive(false);
			rowMajorNavi.enabled = true;

			rowMajorNavi.SetPos(shou_pos_list[0]);
		}

		/// <summary>
		/// Fills the "?" in whichever layout is active. After 3 s it increments ti_index and either
		/// builds the next question or, once 5 is reached, waits for the "answer" callback before
		/// DelayNext. The mask stays on until DelayQiPao removes it.
		/// </summary>
		IEnumerator DoTrue(GameObject _obj) {
			rowMajorNavi.enabled = false;
			zhezhaoPanel.SetActive(true);
			_audio.clip = _clip_good;
			_audio.Play();

			if (ti_index < 5) {
				qipao_UI.transform.GetChild(0).GetChild(2).GetComponent<Text>().text = daan_index.ToString();
			} else {
				qipao_UI.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = daan_index.ToString();
			}
			yield return new WaitForSeconds(1f);
			_audio.clip = _clip_nizhenbang;
			_audio.Play();
			hou_anim.SetTrigger("true");
			Debug.LogError(ti_index + "--前");
			yield return new WaitForSeconds(2f);
			ti_index++;
			Debug.LogError(ti_index + "--后");
			if (ti_index < 5) {
				qipao_UI.SetActive(false);
				qipao_obj.SetActive(false);
				InitView();
				StartCoroutine(DelayQiPao());
			} else {
				Navigator.Do("answer", () =>
				{
					StartCoroutine(DelayNext());
				});
			}
		}
		IEnumerator DelayNext() {
			yield return new WaitForSeconds(1);
			Navigator.Next();
		}
		/// <summary>
		/// Plays the shake and retry feedback. After 3 s, once false_click passes 3 (the fourth
		/// miss onward), input returns only when the "error" callback fires. Otherwise input
		/// returns immediately.
		/// </summary>
		IEnumerator DoFalse(GameObject _obj) {
			false_click++;
			zhezhaoPanel.SetActive(true);
			_audio.clip = _clip_bad;
			_audio.Play();

			_obj.transform.GetComponent<Animator>().SetTrigger("doudong");
			yield return new WaitForSeconds(1f);
			_audio.clip = _clip_zaishishi;
			_audio.Play();
			hou_anim.SetTrigger("false");

			yield return new WaitForSeconds(2f);
			if (false_click > 3) {
				Navigator.Do("error", () => {
					zhezhaoPanel.SetActive(false);
					rowMajorNavi.enabled = true;

					Debug.Log("error au end");
				});
			} else {
				zhezhaoPanel.SetActive(false);
				rowMajorNavi.enabled = true;
			}
		}
		/// <summary>
		/// The option's value comes from its object name set in InitView. A name that is not an
		/// integer makes int.Parse throw.
		/// </summary>
		public void BtnClick(GameObject _obj) {
			rowMajorNavi.enabled = false;
			int _xuanze_index = int.Parse(_obj.transform.name);
			if (_xuanze_index == daan_index) {
				StartCoroutine(DoTrue(_obj));
			} else {
				StartCoroutine(DoFalse(_obj));
			}
		}
		/// <summary>
		/// Restarts at the first question with a fresh shuffle. The bubble is hidden first so
		/// DelayQiPao can show it again.
		/// </summary>
		public void AgainBtnClick() {
			ti_index = 0;
			qipao_UI.SetActive(false);
			qipao_obj.SetActive(false);
			InitData();
			InitView();
			StartCoroutine(DelayQiPao());
		}
		/// <summary>
		/// Moves trans to world position v3 over _time seconds with a quadratic ease-in, playing
		/// once.
		/// </summary>
		public void TweenMove(Transform trans, Vector3 v3, float _time) {
			var tweener = trans.DOMove(v3, _time).SetEase(Ease.InQuad).SetLoops(1);
			tweener.onComplete = () => {
			};
		}
	}

}
