/*
 * Runs a five-question sum quiz using digits. InitData shuffles answers 1..9, and InitView shows
 * the current one as "a+b=" with four numbered options. Start registers "dialog_ok" to run
 * DelayQiPao, which reveals the bubble and enables input. BtnClick reads the clicked option's text
 * and starts DoTrue, which advances or after the fifth question ends through "answer", or DoFalse,
 * which gives retry feedback. zhezhaoPanel and rowMajorNavi.enabled are toggled together to block
 * input during feedback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using OTT_Bangmangzhaoshuitong_1_0;
using System.Linq;
using OTTUtils_1_0;
////////////////
//棒棒找数字1//
//////////////
namespace OTT_Bangmangzhaoshuitong_1_0 {
	public class BMZST_Controller : MonoBehaviour {
		/// <summary>
		/// Holds four option values (three distractors plus the answer) in shuffled order.
		/// </summary>
		public List<int> xuanxiang_index_list = new List<int>();//3 + 1
		public List<int> daan_index_list = new List<int>();

		public int ti_index;
		public int daan_index;

		public AudioSource _audio;
		public AudioClip _clip_good;
		public AudioClip _clip_bad;
		public AudioClip _clip_ber;
		public AudioClip _clip_da;
		public AudioClip _clip_nizhenbang;
		public AudioClip _clip_zaishishi;

		public GameObject qipao_UI;
		public Text daan_Text;
		public Transform xuanxiang_Group;
		public List<Transform> shou_pos_list = new List<Transform>();
		public Animator _gou_anim;

		public GameObject zhezhaoPanel;
		public RowMajorNavi rowMajorNavi;
		Transform shou_image_new;
		public int false_click;
		// Start is called before the first frame update
		void Start() {
			Navigator.Do("AttachCursorNavi", rowMajorNavi);
			Navigator.Register("progressbar").Do("DoClearAll");
			Navigator.Register("progressbar").Do("DoShowStar", ti_index);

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
			// Questions advance until ti_index reaches 5, so starting from 0 only the first five
			// shuffled answers are asked.
			for (int i = 1; i < 10; i++) {
				_daan_list.Add(i);
			}
			daan_index_list = _daan_list.OrderBy(r => Random.value).ToList();
		}
		public void InitView() {
			daan_Text.text = "?";
			daan_index = daan_index_list[ti_index];
			// _a ranges over 0..daan_index, so either part can be 0. For example, answer 7 can
			// show "7+0=" or "0+7=".
			int _a = Random.Range(0, daan_index + 1);
			int _b = (daan_index - _a);
			qipao_UI.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = _a.ToString() + "+" + _b.ToString() + "=";
			xuanxiang_index_list.Clear();
			List<int> _xuanxiang_zhushu_list = new List<int>();
			// Options come from 0..9 without the answer. Those nine candidates always leave three
			// distractors to take.
			for (int i = 0; i < 10; i++) {
				_xuanxiang_zhushu_list.Add(i);
			}
			_xuanxiang_zhushu_list.Remove(daan_index);
			List<int> _xuanxiang_zhushu_list_rd = _xuanxiang_zhushu_list.OrderBy(r => Random.value).ToList();

			List<int> _xuanxiang_zhushu_list_new = new List<int>();
			for (int i = 0; i < 3; i++) {
				_xuanxiang_zhushu_list_new.Add(_xuanxiang_zhushu_list_rd[i]);
			}
			_xuanxiang_zhushu_list_new.Add(daan_index);

			xuanxiang_index_list = _xuanxiang_zhushu_list_new.OrderBy(r => Random.value).ToList();
			for (int i = 0; i < 4; i++) {
				// BtnClick parses this text back to an int to check the answer.
				xuanxiang_Group.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = xuanxiang_index_list[i].ToString();
			}

			Navigator.Register("progressbar").Do("DoShowStar", ti_index);

			false_click = 0; 
		}
		IEnumerator DelayQiPao() {
			yield return new WaitForSeconds(0.3f);
			qipao_UI.SetActive(true);
			_audio.clip = _clip_ber;
			_audio.Play();
			yield return new WaitForSeconds(1f);
			zhezhaoPanel.SetActive(false);
			rowMajorNavi.enabled = true;

			rowMajorNavi.SetPos(shou_pos_list[0]);
		}

		/// <summary>
		/// Turning daan_Text off and on with its Animator enabled restarts the reveal animation.
		/// The Animator is disabled again after 1 s. After 3 s in total the next question is built,
		/// or "answer" is raised once ti_index reaches 5.
		/// </summary>
		IEnumerator DoTrue(GameObject _obj) {
			rowMajorNavi.enabled = false;
			zhezhaoPanel.SetActive(true);
			yield return new WaitForSeconds(0f);
			_audio.clip = _clip_good;
			_audio.Play();
			daan_Text.gameObject.SetActive(false);
			daan_Text.GetComponent<Animator>().enabled = true;
			daan_Text.text = daan_index.ToString();
			daan_Text.gameObject.SetActive(true);
			yield return new WaitForSeconds(1f);
			daan_Text.GetComponent<Animator>().enabled = false;
			_audio.clip = _clip_nizhenbang;
			_audio.Play();
			_gou_anim.SetTrigger("true");
			Debug.LogError(ti_index + "--前");
			yield return new WaitForSeconds(2f);
			ti_index++;
			Debug.LogError(ti_index + "--后");
			if (ti_index < 5) {
				qipao_UI.SetActive(false);
				InitView();
				StartCoroutine(DelayQiPao());
			} else {
				Navigator.Do("answer", ()=>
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
		/// Plays the wrong-answer feedback after a 0.4 s pause. From the fourth miss on, input is
		/// restored only inside the "error" callback. Otherwise it is restored directly.
		/// </summary>
		IEnumerator DoFalse(GameObject _obj) {
			false_click++;

			zhezhaoPanel.SetActive(true);
			yield return new WaitForSeconds(0.4f);
			_audio.clip = _clip_bad;
			_audio.Play();

			_obj.transform.GetComponent<Animator>().SetTrigger("doudong");
			yield return new WaitForSeconds(1f);
			_audio.clip = _clip_zaishishi;
			_audio.Play();
			_gou_anim.SetTrigger("false");

			yield return new WaitForSeconds(2f);
			if(false_click > 3) {
				Navigator.Do("error", ()=> {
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
		/// Blocks input at once, then reads the value from the option's first child Text.
		/// </summary>
		public void BtnClick(GameObject _obj) {
			zhezhaoPanel.SetActive(true);
			rowMajorNavi.enabled = false;
			int _xuanze_index = int.Parse(_obj.transform.GetChild(0).GetComponent<Text>().text);
			if(_xuanze_index == daan_index) {
				StartCoroutine(DoTrue(_obj));
			} else {
				StartCoroutine(DoFalse(_obj));
			}
		}

		/// <summary>
		/// Tweens trans to world position v3 over _time seconds with a quadratic ease-in, playing
		/// once.
		/// </summary>
		public void TweenMove(Transform trans, Vector3 v3, float _time) {
			var tweener = trans.DOMove(v3, _time).SetEase(Ease.InQuad).SetLoops(1);
			tweener.onComplete = () => {
			};
		}
	}

}
