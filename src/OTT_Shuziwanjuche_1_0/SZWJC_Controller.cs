/*
 * Runs an arithmetic quiz, one question per round, until ti_index reaches 5. Each round, InitData
 * builds a three-number equation whose result is between 1 and 10 and shows it on the left, middle
 * and right trucks with one plus and one minus sign. It also fills four options with the answer
 * and three distinct wrong numbers. The dialog_ok callback starts DelayQiPao, which plays the
 * prompt and hands control to rowMajorNavi. BtnClick sends a choice to DoTrue or DoFalse, and
 * these toggle zhezhaoPanel and rowMajorNavi.enabled together to block input while feedback plays.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using OTTUtils_1_0;

namespace OTT_Shuziwanjuche_1_0
{
    /// <summary>
    /// 数字玩具车主控
    /// </summary>
    public class SZWJC_Controller : MonoBehaviour
    {
        /// <summary>
        /// 题目索引
        /// </summary>
        public int ti_index;
        /// <summary>
        /// 答题索引
        /// </summary>
        public int daan_index;
        /// <summary>
        /// 随机的选项索引列表
        /// </summary>
        public List<int> xuanxiang_index_list = new List<int>();
        /// <summary>
        /// 手指可点击位置列表
        /// </summary>
        public List<Transform> shou_pos_list = new List<Transform>();
        /// <summary>
        /// 音频
        /// </summary>
        public AudioSource _audio;
        /// <summary>
        /// 正确音效
        /// </summary>
        public AudioClip _clip_good;
        /// <summary>
        /// 错误音效
        /// </summary>
        public AudioClip _clip_bad;
        /// <summary>
        /// 气泡说话
        /// </summary>
        public AudioClip _clip_ber;
        /// <summary>
        /// 左车答案说话
        /// </summary>
        public AudioClip _clip_da;
        /// <summary>
        /// 你真棒
        /// </summary>
        public AudioClip _clip_nizhenbang;
        /// <summary>
        /// 再试试
        /// </summary>
        public AudioClip _clip_zaishishi;
        /// <summary>
        /// 卡车移动音效
        /// </summary>
        public AudioClip _clip_kache;
        /// <summary>
        /// 左车数量文本
        /// </summary>
        public Text left_text;
        /// <summary>
        /// 右车数量文本
        /// </summary>
        public Text right_text;
        /// <summary>
        /// 中间车的文本
        /// </summary>
        public Text middle_text;
        /// <summary>
        /// 答案
        /// </summary>
        public Text daan_Text;
        /// <summary>
        /// 左边加号
        /// </summary>
        public Text left_hao;
        /// <summary>
        /// 右边加号
        /// </summary>
        public Text right_hao;
        /// <summary>
        ///  西瓜
        /// </summary>
        public GameObject xigua;
        /// <summary>
        /// InitData hides the xigua and puts it back at this position at the start of every round.
        /// </summary>
        public Transform xigua_start_pos;
        public Transform xigua_end_pos;
        /// <summary>
        /// 题干父物体
        /// </summary>
        public GameObject tigan_parent;
        /// <summary>
        /// 选项组
        /// </summary>
        public Transform xuanxiang_Group;

        /// <summary>
        /// 卡车开始的位置
        /// </summary>
        public Transform kache_start_pos;
        /// <summary>
        /// 卡车结束的位置
        /// </summary>
        public Transform kache_end_pos;
        /// <summary>
        /// 卡车的父物体
        /// </summary>
        public Transform kache_Parent;
        /// <summary>
        /// 遮罩页
        /// </summary>
        public GameObject zhezhaoPanel;
        /// <summary>
        /// 设置取消遮罩
        /// </summary>
        public RowMajorNavi rowMajorNavi;
        /// <summary>
        /// 计算手所在的位置
        /// </summary>
        private Transform shou_image_new;
        /// <summary>
        /// 统计错误点击次数
        /// </summary>
        public int false_click;
        /// <summary>
        /// 特效胖子
        /// </summary>
        public GameObject texiao;
        /// <summary>
        /// Registers the cursor navigator and resets the progress bar, but keeps navigation
        /// disabled and the cursor hidden until the dialog_ok callback starts the first prompt.
        /// </summary>
        private void Start()
        {
            Navigator.Do("AttachCursorNavi", rowMajorNavi);
            Navigator.Register("progressbar").Do("DoClearAll");
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);
            rowMajorNavi.enabled = false;
            rowMajorNavi.HideCursor(0);
            InitData();
            InitView();
            // InitData has already built the first question here, so the callback only has to
            // block input and start the prompt through DelayQiPao.
            Navigator.Set("dialog_ok", () =>
             {
                 rowMajorNavi.enabled = false;
                 StartCoroutine(DelayQiPao());
             });
        }
        /// <summary>
        /// 初始化数据
        /// </summary>
        public void InitData()
        {
            //初始化选项组的
            for (int i = 0; i < 4; i++)
            {
                // Reactivates each option's number object, hides the option's own Image and puts
                // the number back at its anchor for the new round.
                xuanxiang_Group.GetChild(i).GetChild(0).gameObject.SetActive(true);
                xuanxiang_Group.GetChild(i).GetComponent<Image>().enabled = false;
                xuanxiang_Group.GetChild(i).GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            }
            xigua.SetActive(false);
            xigua.transform.position = xigua_start_pos.position;
            // The truck starts every round at kache_start_pos, and DoTrue moves it to
            // kache_end_pos.
            kache_Parent.transform.position = kache_start_pos.position;
            //创建答案
            daan_index = Random.Range(1, 11);
            // daan_index is 1 to 10, since the int overload of Random.Range excludes the upper
            // bound. A coin flip then picks left + middle - right or left - middle + right, and
            // both branches keep every shown number within 0 to 10.
            if (Random.Range(0, 2) == 0)
            {
                // This branch keeps left + middle - right = daan. Example: daan 4, right drawn
                // from 0..6 gives 3, middle drawn from 0..7 gives 5, and left = 4 + 3 - 5 = 2,
                // shown as 2 + 5 - 3. Because middle is at most daan + right, left never drops
                // below 0.
                int right_index = Random.Range(0, 11 - daan_index);
                int middle_index = Random.Range(0, right_index + daan_index + 1);
                int left_index = daan_index + right_index - middle_index;
                left_text.text = left_index.ToString();
                middle_text.text = middle_index.ToString();
                right_text.text = right_index.ToString();
                left_hao.text = "+";
                right_hao.text = "-";
                daan_Text.text = "?";
                xigua.transform.GetChild(0).GetComponent<Text>().text = daan_index.ToString();
            }
            else
            {
                // This branch keeps left - middle + right = daan. Example: daan 6, right drawn
                // from 0..6 gives 2, left drawn from 4..10 gives 7, and middle = 7 - 6 + 2 = 3,
                // shown as 7 - 3 + 2. Drawing left from at least daan - right keeps middle at 0 or
                // more.
                int right_index = Random.Range(0, daan_index + 1);
                int left_index = Random.Range(daan_index - right_index, 11);
                int middle_index = left_index - daan_index + right_index;
                left_text.text = left_index.ToString();
                middle_text.text = middle_index.ToString();
                right_text.text = right_index.ToString();
                right_hao.text = "+";
                left_hao.text = "-";
                daan_Text.text = "?";
                xigua.transform.GetChild(0).GetComponent<Text>().text = daan_index.ToString();
            }
            xuanxiang_index_list.Clear();
            List<int> index_list_1 = new List<int>();
            for (int i = 1; i < 11; i++)
            {
                index_list_1.Add(i);
            }
            //选项中去掉答案
            index_list_1.Remove(daan_index);
            //选项打乱 前三个为选项
            //选项打乱
            List<int> index_temp_1 = index_list_1.OrderBy(r => Random.value).ToList();
            // Removing the answer from 1..10 leaves nine values. After the shuffle, the first
            // three become distractors, so the four options are distinct and exactly one matches
            // daan_index.
            List<int> index_temp_2 = new List<int>();
            //放入选项
            for (int i = 0; i < 3; i++)
            {
                index_temp_2.Add(index_temp_1[i]);
            }
            //把答案放进去
            index_temp_2.Add(daan_index);
            // A second shuffle puts the answer in a random one of the four slots.
            xuanxiang_index_list = index_temp_2.OrderBy(r => Random.value).ToList();
            for (int i = 0; i < 4; i++)
            {
                xuanxiang_Group.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = xuanxiang_index_list[i].ToString();
                // The number also goes into the object's name, because BtnClick parses that name,
                // not the Text, to judge the choice.
                xuanxiang_Group.GetChild(i).GetChild(0).name = xuanxiang_index_list[i].ToString();
            }
            // Refreshes the star for the current ti_index, which DoTrue has already advanced when
            // it calls InitData for the next round.
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);
        }
        public void InitView()
        {

        }
        /// <summary>
        /// 延迟出题干
        /// </summary>
        /// <returns></returns>
        IEnumerator DelayQiPao()
        {
            // Hiding tigan_parent, waiting a frame and then showing it again makes the question
            // panel appear together with the bubble prompt clip.
            tigan_parent.SetActive(false);
            yield return new WaitForSeconds(0);
            _audio.clip = _clip_ber;
            _audio.Play();
            tigan_parent.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            // After half a second the mask is lifted and navigation resumes with the cursor on the
            // first click position.
            zhezhaoPanel.SetActive(false);
            rowMajorNavi.enabled = true;
            rowMajorNavi.SetPos(shou_pos_list[0]);
            // The wrong-click count is cleared only here, so DoFalse counts mistakes per question.
            false_click = 0;
        }
        /// <summary>
        /// 正确等待的时间
        /// </summary>
        /// <returns></returns>
        IEnumerator DoTrue(GameObject _obj)
        {
            rowMajorNavi.enabled = false;
            // daan_Text is switched off and on again after its Animator is enabled, so its
            // animation plays as the answer replaces the question mark.
            daan_Text.gameObject.SetActive(false);
            daan_Text.GetComponent<Animator>().enabled = true;
            daan_Text.gameObject.SetActive(true);
            daan_Text.text = daan_index.ToString();
            zhezhaoPanel.SetActive(true);
            yield return new WaitForSeconds(0);
            _audio.clip = _clip_good;
            _audio.Play();
            texiao.SetActive(true);
            yield return new WaitForSeconds(1f);
            // The truck tween and its sound both last one second, and the next wait matches that
            // before the sound stops.
            TweenMove(kache_Parent.transform, kache_end_pos.position, 1f);
            _audio.clip = _clip_kache;
            _audio.Play();
            yield return new WaitForSeconds(1f);
            _audio.Stop();
            texiao.SetActive(false);
            // Below 5, the next question is built and prompted, which also sends the truck back to
            // its start. Otherwise Navigator's answer step runs, and its callback reaches
            // Navigator.Next after one more second.
            ti_index++;
            Debug.LogError(ti_index + "--后");
            if (ti_index < 5)
            {
                InitData();
                InitView();
                StartCoroutine(DelayQiPao());
            }
            else
            {
                Navigator.Do("answer", () =>
                 {
                     StartCoroutine(DelayNext());
                 });
            }
        }
        IEnumerator DelayNext()
        {
            yield return new WaitForSeconds(1);
            Navigator.Next();
        }
        /// <summary>
        /// 错误等待的时间
        /// </summary>
        /// <returns></returns>
        IEnumerator DoFalse(GameObject _obj)
        {
            // Each wrong choice plays the error sound and fires the doudong trigger, so the
            // clicked object needs an Animator with that trigger.
            false_click++;
            zhezhaoPanel.SetActive(true);
            _audio.clip = _clip_bad;
            _audio.Play();
            _obj.transform.GetComponent<Animator>().SetTrigger("doudong");
            yield return new WaitForSeconds(1f);
            // From the fourth wrong choice on the same question, input comes back only in the
            // callback of Navigator's error step. Earlier mistakes restore it right after the
            // one-second wait.
            if (false_click > 3)
            {
                Navigator.Do("error", () =>
                 {
                     zhezhaoPanel.SetActive(false);
                     rowMajorNavi.enabled = true;
                     Debug.Log("error au end");
                 });
            }
            else
            {
                zhezhaoPanel.SetActive(false);
                rowMajorNavi.enabled = true;
            }

        }
        /// <summary>
        /// 点击质疑函方块
        /// </summary>
        /// <param name="_obj"></param>
        public void BtnClick(GameObject _obj)
        {
            // Input is switched off and the mask shown before either coroutine starts. DoFalse
            // restores them, while DoTrue leaves that to the next DelayQiPao. _obj's name must
            // parse as an int, as InitData sets it.
            rowMajorNavi.enabled = false;
            zhezhaoPanel.SetActive(true);
            if (int.Parse(_obj.transform.name) == daan_index)
            {
                StartCoroutine(DoTrue(_obj));
            }
            else
            {
                StartCoroutine(DoFalse(_obj));
            }
        }

        /// <summary>
        /// 平移函数
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="v3"></param>
        public void TweenMove(Transform trans, Vector3 v3, float _time)
        {
            // Moves trans in world space to v3 over _time seconds with InQuad easing, which starts
            // slowly and speeds up, and plays once.
            Tweener tMove = trans.DOMove(v3, _time);
            tMove.SetEase(Ease.InQuad);
            tMove.SetLoops(1);
            tMove.onComplete = () =>
            {
            };
        }
    }

}
