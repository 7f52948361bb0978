/*
 * Runs a five-round card-matching game. Six cards carry three clock images, two of each, and the
 * player flips two at a time looking for pairs. InitData draws three random images and builds the
 * shuffled pairs, InitView lays them onto the card slots, and DelayChuTi hands input to
 * rowMajorNavi after the dialog's OK action. GuiLvFanPaiBtnClick records each flip and, on every
 * second flip, masks input and runs GoTrue or GoFalse. When all six cards are matched the next
 * round is built; after the fifth round Navigator is asked for the answer feedback and then moves
 * on.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using OTTUtils_1_0;
using UnityEngine.Events;

namespace YL_Yuzhoushijianzhan_1_0
{
    public class YZSJZ_Controller : MonoBehaviour
    {
        public int ti_index = 0;

        /// <summary>
        /// Flips in the current attempt, from 0 to 2; at 2 the pair is judged.
        /// </summary>
        private int fanpai_index = 0;

        /// <summary>
        /// Total flips this round, minus two for every mismatch, so it reaches num_pai only when
        /// every card is matched.
        /// </summary>
        private int fanpai_all_index = 0;//翻牌次数
        private int num_pai = 0;//牌的数量

        public AudioSource _audio;
        public AudioClip _clip_ber;
        public AudioClip _clip_kecha;
        public AudioClip _clip_good;

        public AudioClip _clip_bad;
        public AudioClip _clip_da;
        public AudioClip _clip_zhenbang;
        public AudioClip _clip_zaishishi;

        public List<Sprite> naozhong_sprite_list = new List<Sprite>();

        public List<Sprite> naozhong_sprite_list_Now = new List<Sprite>();

        public List<Sprite> tigan_sprite_list = new List<Sprite>();
        public List<Sprite> tigan_sprite_list_Now = new List<Sprite>();
        public Transform kapianParent;
        /// <summary>
        /// Names and objects of the cards flipped in the current attempt, in click order.
        /// </summary>
        public List<string> fanpai_name_list = new List<string>();

        public List<GameObject> click_obj_list = new List<GameObject>();

        public GameObject zhezhaoPanel;
        public JinDuTiao_Controller jindulanController;

        public MultiInputHelper multiInputHelper;
        public RowMajorNavi rowMajorNavi;
        public Transform shou_image_new;
        public List<Transform> shou_pos_list = new List<Transform>();
        public int false_click = 0;
        void Start()
        {
            Navigator.Do("AttachCursorNavi", rowMajorNavi, null);

            rowMajorNavi.enabled = false;
            rowMajorNavi.HideCursor(0f);
            InitData();
            InitView();

            Navigator.Set("dialog_ok", new System.Action(() =>
            {


                StartCoroutine(DelayChuTi());
            }));

        }

        //初始化数据
        private void InitData()
        {
            // Shuffles a copy of all clock images and takes the first three, so
            // naozhong_sprite_list needs at least three. Each image is added twice and the six are
            // shuffled, for example A, B, C becomes B, A, C, C, B, A.
            List<Sprite> Copy_list = new List<Sprite>();
            for (int i = 0; i < naozhong_sprite_list.Count; i++)
            {
                Copy_list.Add(naozhong_sprite_list[i]);
            }
            naozhong_sprite_list_Now.Clear();
            naozhong_sprite_list_Now = Copy_list.OrderBy(r => UnityEngine.Random.value).ToList();

            num_pai = 6;
            //3种闹钟
            tigan_sprite_list.Clear();
            for (int m = 0; m < 3; m++)
            {
                tigan_sprite_list.Add(naozhong_sprite_list_Now[m]);
            }
            List<Sprite> dup_list = new List<Sprite>();
            for (int m = 0; m < tigan_sprite_list.Count; m++)
            {
                dup_list.Add(tigan_sprite_list[m]);
            }
            for (int m = 0; m < tigan_sprite_list.Count; m++)
            {
                dup_list.Add(tigan_sprite_list[m]);
            }
            tigan_sprite_list_Now.Clear();
            tigan_sprite_list_Now = dup_list.OrderBy(r => UnityEngine.Random.value).ToList();
        }

        private void InitView()
        {
            // Returns the first six cards to rotation zero with the card shown, its button enabled
            // and child 1 hidden, undoing the state left by the previous round.
            for (int i = 0; i < 6; i++)
            {
                kapianParent.GetChild(i).GetChild(0).GetComponent<Button>().enabled = true;
                {
                    kapianParent.GetChild(i).GetChild(0).rotation = Quaternion.Euler(0, 0, 0);
                    kapianParent.GetChild(i).GetChild(0).gameObject.SetActive(true);
                    kapianParent.GetChild(i).GetChild(1).gameObject.SetActive(false);
                }
            }
            for (int i = 0; i < kapianParent.childCount; i++)
            {
                kapianParent.GetChild(i).gameObject.SetActive(false);
            }
            for (int i = 0; i < num_pai; i++)
            {
                kapianParent.GetChild(i).gameObject.SetActive(true);
                kapianParent.GetChild(i).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = tigan_sprite_list_Now[i];

                // The card is renamed to its image's name. Matching compares these names, so two
                // cards match exactly when they carry the same image.
                kapianParent.GetChild(i).GetChild(0).name = tigan_sprite_list_Now[i].name;

            }
            zhezhaoPanel.SetActive(false);

            // Clears any pair in progress and both flip counters, so a new round starts with no
            // flips.
            fanpai_name_list.Clear();
            click_obj_list.Clear();
            fanpai_index = 0;
            fanpai_all_index = 0;

            jindulanController.DoShowStar(ti_index);
        }

        /// <summary>
        /// Resets the wrong-pair count. After 0.3 seconds it unmasks and enables navigation at the
        /// first cursor position.
        /// </summary>
        IEnumerator DelayChuTi()
        {
            false_click = 0;
            yield return new WaitForSeconds(0.3f);

            zhezhaoPanel.SetActive(false);
            rowMajorNavi.enabled = true;
            rowMajorNavi.SetPos(shou_pos_list[0]);

        }
        public void AgainBtnClick()
        {
            jindulanController.DoClearAll();
            ti_index = 0;
            fanpai_index = 0;
            fanpai_all_index = 0;
            InitData();
            InitView();
        }
        /// <summary>
        /// Counts the flip and remembers the card; on the second flip, navigation is disabled and
        /// the mask shown before the names are compared. The started coroutine runs only up to its
        /// first wait here, so the flip tween below still starts in the same frame.
        /// </summary>
        public void GuiLvFanPaiBtnClick(GameObject _obj)
        {
            _audio.clip = _clip_da;
            _audio.Play();
            fanpai_all_index++;
            fanpai_name_list.Add(_obj.name);
            click_obj_list.Add(_obj);
            fanpai_index++;

            if (fanpai_index == 2)
            {
                rowMajorNavi.enabled = false;
                zhezhaoPanel.SetActive(true);
                if (fanpai_name_list[0] == fanpai_name_list[1])
                {
                    StartCoroutine(GoTrue());
                }
                else
                {
                    StartCoroutine(GoFalse());
                }
            }
            _obj.transform.DOLocalRotate(new Vector3(0, 180, 0), 0.2f, RotateMode.Fast);
            // Disabling the card's button keeps the same card from being flipped twice in one
            // attempt.
            _obj.GetComponent<Button>().enabled = false;
        }
        /// <summary>
        /// Rotates trans to world Euler angles v3 over _time seconds at constant speed, played
        /// once, with an empty completion handler.
        /// </summary>
        public void TweenRotation(Transform trans, Vector3 v3, float _time)
        {
            var tweener = trans.DORotate(v3, _time);
            tweener.SetEase(Ease.Linear).SetLoops(1);
            tweener.onComplete = () =>
            {

            };
        }
        //答对了
        IEnumerator GoTrue()
        {
            // After the flip finishes, shows each matched card's sibling child 1 and hides the
            // cards themselves.
            yield return new WaitForSeconds(0.4f);
            for (int i = 0; i < 2; i++)
            {
                click_obj_list[i].transform.parent.GetChild(1).gameObject.SetActive(true);
            }
            for (int i = 0; i < 2; i++)
            {
                click_obj_list[i].SetActive(false);
            }
            yield return new WaitForSeconds(1.0f);
            false_click = 0;
            // Six counted flips means all three pairs are found. For example, three correct pairs
            // give 6, while any miss along the way is subtracted in GoFalse.
            if (fanpai_all_index == num_pai)
            {
                rowMajorNavi.enabled = false;
                zhezhaoPanel.SetActive(true);
                yield return new WaitForSeconds(1.5f);
                ti_index++;
                // Five rounds are played. The fifth success hands over to Navigator's answer
                // action, whose callback moves on after one second.
                if (ti_index < 5)
                {
                    InitData();
                    InitView();
                    StartCoroutine(DelayChuTi());

                }
                else
                {
                    Navigator.Do("answer", new System.Action(() =>
                    {
                        StartCoroutine(DelayNext());

                    }));


                }

            }
            else
            {
                // Pairs remain, so the pair state is cleared and input returned for the next
                // attempt.
                rowMajorNavi.enabled = true;
                fanpai_name_list.Clear();
                click_obj_list.Clear();
                fanpai_index = 0;
                zhezhaoPanel.SetActive(false);
            }
        }

        IEnumerator DelayNext()
        {
            yield return new WaitForSeconds(1.0f);
            Navigator.Next();

        }
        //答错了
        IEnumerator GoFalse()
        {
            // Shakes both cards and plays the retry voice. After two seconds it turns them back
            // and re-enables the buttons on all six slots.
            false_click++;
            zhezhaoPanel.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            _audio.clip = _clip_bad;
            _audio.Play();
            for (int i = 0; i < click_obj_list.Count; i++)
            {
                click_obj_list[i].transform.GetChild(0).GetChild(0).GetComponent<Animator>().SetTrigger("doudong");
            }
            yield return new WaitForSeconds(1.0f);
            _audio.clip = _clip_zaishishi;
            _audio.Play();
            yield return new WaitForSeconds(1.0f);
            for (int i = 0; i < click_obj_list.Count; i++)
            {
                click_obj_list[i].transform.DOLocalRotate(new Vector3(0, 0, 0), 0.2f, RotateMode.Fast);
            }
            click_obj_list.Clear();
            for (int i = 0; i < 6; i++)
            {
                kapianParent.GetChild(i).GetChild(0).GetComponent<Button>().enabled = true;
            }
            fanpai_name_list.Clear();

            click_obj_list.Clear();


            fanpai_index = 0;

            // Takes back the two flips of the failed pair; for example, two matched pairs plus
            // this miss go from 6 back to 4.
            fanpai_all_index -= 2;

            zhezhaoPanel.SetActive(false);
            zhezhaoPanel.SetActive(false);

            rowMajorNavi.enabled = true;

        }
    }

}
