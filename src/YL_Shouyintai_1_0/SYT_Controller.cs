/*
 * Runs a round-based pick-and-sum game. Each round shows a shuffled product image and price, and
 * the player taps option buttons to fill up to three slots under qianParent, adding each option's
 * numeric name to qian_index. The third pick submits the sum against daan_index. A match plays
 * sounds, slides the drawer to chouti_end_pos and advances ti_index through five rounds before
 * handing off through Navigator; a miss clears the slots for another try. InitData must run before
 * InitView because InitView reads the shuffled lists at ti_index, and SYT_QIAN_Click also changes
 * qian_index and qian_clik when a slot is tapped.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using OTTUtils_1_0;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace YL_Shouyintai_1_0 {
    public class SYT_Controller : MonoBehaviour
    {
        /// <summary>
        /// Current round, 0 to 4; it indexes the shuffled lists, and reaching 5 ends the run in
        /// GoTrue.
        /// </summary>
        public int ti_index;
        /// <summary>
        /// Target sum for the round, copied by InitView from shangpin_qian_list_Now[ti_index].
        /// </summary>
        public int daan_index;
        /// <summary>
        /// Running sum of the picked option values; XuanXiangBtnClick adds to it and SYT_QIAN_Click
        /// subtracts from it.
        /// </summary>
        public int qian_index;
        /// <summary>
        /// Number of filled slots; XuanXiangBtnClick submits when it reaches 3.
        /// </summary>
        public int qian_clik;

        public AudioSource _audio;
        public AudioClip _clip_kecha;
        public AudioClip _clip_good;
        public AudioClip _clip_bad;
        public AudioClip _clip_zaishishi;
        public AudioClip _clip_zhenbang;
        public AudioClip _clip_ber;
        public AudioClip _clip_da;
        public AudioClip _clip_guanchouti;
        public AudioClip _clip_ding;
        
        public Text showqian_text;
        public Text showyuan_text;
        
        public Transform tiganPanel_trans;
        public Transform xuanxiang_Parent;
        public Transform qianParent;
        public GameObject qian_Prefab;
        
        public List<Sprite> shangpin_sprite_list = new List<Sprite>();
        public List<Sprite> qian_sprite_list = new List<Sprite>();
        /// <summary>
        /// Parallel to qian_sprite_list: entry j is the value given to any option whose sprite
        /// equals qian_sprite_list[j].
        /// </summary>
        public List<int> qian_index_list = new List<int>();
        public List<Sprite> xuanxiang_sprite_list = new List<Sprite>();
        /// <summary>
        /// Shuffled separately from shangpin_sprite_list, so which price goes with which image
        /// changes on each run.
        /// </summary>
        public List<int> shangpin_qian_list = new List<int>();

        public List<int> shangpin_qian_list_Now = new List<int>();
        public List<Sprite> shangpin_sprite_list_Now = new List<Sprite>();
        public List<int> ti_qian_list_Now = new List<int>();
        
        public List<Transform> shou_pos_list = new List<Transform>();
        public GameObject zhezhaoPanel;
        public GameObject texiao;

        public Transform chouti_start_pos;
        public Transform chouti_end_pos;
        public RowMajorNavi rowMajorNavi;
        private Transform shou_image_new;

        /// <summary>
        /// Wrong submissions in the current round; InitView resets it to 0.
        /// </summary>
        public int false_click;
        
        // Start is called before the first frame update
        void Start()
        {
            Navigator.Do("AttachCursorNavi",rowMajorNavi);
            Navigator.Register("progressbar").Do("DoClearAll");
            Navigator.Register("progressbar").Do("DoShowStar",ti_index);
            // Navigation stays off until the "dialog_ok" callback starts the first round.
            rowMajorNavi.enabled = false;
            rowMajorNavi.HideCursor(0);
            InitData();
            InitView();
            // When the dialog is confirmed, the round's input is enabled after the DelayChuTi
            // delays.
            Navigator.Set("dialog_ok", ()=> {
                rowMajorNavi.enabled = false;
                StartCoroutine(DelayChuTi());
            });
        }

        public bool OnStart()
        {
            AgainBtnClick();
            return true;
        }

        public void AgainBtnClick()
        {
            ti_index = 0;
            qian_index = 0;
            qian_clik = 0;
            daan_index = 0;
            InitData();
            InitView();
        }

        public void ResetBtnClick()
        {
            qian_index = 0;
            qian_clik = 0;
            for (int i = 0; i < qianParent.childCount; i++)
            {
                qianParent.GetChild(i).GetChild(0).gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The tapped option's name must parse as an int (InitView sets it); int.Parse throws
        /// otherwise.
        /// </summary>
        public void XuanXiangBtnClick(GameObject _obj)
        {
            if (qian_clik <3)
            {
                _audio.clip = _clip_da;
                _audio.Play();
                qian_clik++;
                qian_index += int.Parse(_obj.name);
                // Fills the first empty slot (a note taken back leaves its slot empty);
                // qianParent needs three children, each with one child.
                var slot = qianParent.Cast<Transform>().First(t => !t.GetChild(0).gameObject.activeSelf);
                slot.GetChild(0).gameObject.SetActive(true);
                slot.GetChild(0).name = _obj.name;
                slot.GetChild(0).GetComponent<Image>().sprite = _obj.GetComponent<Image>().sprite;
                slot.GetChild(0).GetComponent<Image>().SetNativeSize();
                // The third pick submits automatically. For example, a price of 12 with picks
                // named 5, 5 and 2 gives qian_index 12, which takes the correct path.
                if (qian_clik ==3 )
                {
                    EnsureBtnClick();
                }
            }
            else
            {
                _audio.clip = _clip_bad;
                _audio.Play();
            }
        }

        public void EnsureBtnClick()
        {
            rowMajorNavi.enabled = false;
            // The overlay blocks further taps until GoTrue or GoFalse finishes.
            zhezhaoPanel.SetActive(true);
            if (daan_index == qian_index)
            {
                showqian_text.text = qian_index.ToString();
                showqian_text.color = new Color(0,0.68235296f,0);
                showyuan_text.text = "元";
                showyuan_text.color = new Color(0,0.68235296f,0);
                StartCoroutine(GoTrue());
            }
            else
            {
                showqian_text.text = qian_index.ToString();
                showqian_text.color = Color.red;
                showyuan_text.text = "元";
                showyuan_text.color = Color.red;
                StartCoroutine(GoFalse());
            }
        }

        private void InitData()
        {
            shangpin_sprite_list_Now.Clear();
            shangpin_qian_list_Now.Clear();
            
            // Ordering by Random.value shuffles the list; the two lists get independent orders.
            shangpin_sprite_list_Now = shangpin_sprite_list.OrderBy(r => Random.value).ToList();
            shangpin_qian_list_Now = shangpin_qian_list.OrderBy(r => Random.value).ToList();
        }

        private void InitView()
        {
            qian_index = 0;
            qian_clik = 0;
            daan_index = 0;
            showqian_text.text = "";
            showyuan_text.text = "";
            zhezhaoPanel.SetActive(false);
            texiao.SetActive(false);
            
            // Moves the drawer (qianParent's parent) back to its start position, undoing the slide
            // from the previous correct answer.
            qianParent.parent.position = chouti_start_pos.position;
            for (int i = 0; i <qianParent.childCount ; i++)
            {
                qianParent.GetChild(i).GetChild(0).gameObject.SetActive(false);
            }
            tiganPanel_trans.GetChild(1).GetChild(0).GetChild(0).gameObject.SetActive(true);

            // ti_index reaches 4, so both shuffled lists need at least five entries.
            daan_index = shangpin_qian_list_Now[ti_index];
            tiganPanel_trans.GetChild(1).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = shangpin_sprite_list_Now[ti_index];
            tiganPanel_trans.GetChild(1).GetChild(0).GetChild(0).GetChild(1).GetChild(1).GetComponent<Text>().text = shangpin_qian_list_Now[ti_index].ToString();
            
            // Exactly five option buttons are filled, so xuanxiang_Parent needs five children and
            // xuanxiang_sprite_list at least five sprites.
            for (int i = 0; i < 5; i++)
            {
                xuanxiang_Parent.GetChild(i).GetChild(0).GetComponent<Image>().sprite = xuanxiang_sprite_list[i];
                // An option whose sprite matches no entry keeps its old name; if several entries
                // match, the last match wins.
                for (int j = 0; j < qian_sprite_list.Count; j++)
                {
                    if (xuanxiang_sprite_list[i] == qian_sprite_list[j])
                    {
                        xuanxiang_Parent.GetChild(i).GetChild(0).name = qian_index_list[j].ToString();
                    }
                }
            }

            false_click = 0;
            Navigator.Register("progressbar").Do("DoShowStar",ti_index);
        }
        
        /// <summary>
        /// Hides the overlay and puts the cursor on the first position, then turns navigation on
        /// only after another 0.3 s.
        /// </summary>
        IEnumerator DelayChuTi()
        {
            yield return new WaitForSeconds(0.3f);
            zhezhaoPanel.SetActive(false);
            rowMajorNavi.SetPos(shou_pos_list[0]);
            
            yield return new WaitForSeconds(0.3f);
            rowMajorNavi.enabled = true;
        }

        /// <summary>
        /// Timeline: 1 s for the effect, a 0.5 s drawer slide with the close sound, 1 s after the
        /// chime, then the next round.
        /// </summary>
        IEnumerator GoTrue()
        {
            rowMajorNavi.enabled = false;
            
            _audio.clip = _clip_good;
            _audio.Play();
            texiao.SetActive(true);
            yield return new WaitForSeconds(1);
            // The tween is not awaited; the following 0.5 s wait matches its duration.
            TweenMove(qianParent.parent,chouti_end_pos.position,0.5f);
            _audio.clip = _clip_guanchouti;
            _audio.Play();
            yield return new WaitForSeconds(0.5f);
            _audio.clip = _clip_ding;
            _audio.Play();
            yield return new WaitForSeconds(1);
            ti_index++;
            // Rounds 0 to 3 lead to a fresh round; after the fifth correct answer the "answer"
            // callback moves on via DelayNext.
            if (ti_index < 5)
            {
                InitView();
                StartCoroutine(DelayChuTi());
            }
            else
            {
                Navigator.Do("answer",()=>{StartCoroutine(DelayNext());});
            }
        }

        IEnumerator DelayNext()
        {
            yield return new WaitForSeconds(1f);
            Navigator.Next();
        }

        IEnumerator GoFalse()
        {
            
            _audio.clip = _clip_bad;
            _audio.Play();
            false_click++;
            yield return new WaitForSeconds(1);
            
            // The first three misses of a round clear the slots at once; from the fourth miss on,
            // clearing waits for the "error" callback.
            if (false_click>3)
            {
                Navigator.Do("error",()=>{
                    qian_index = 0;
                    qian_clik = 0;
                    for (int i = 0; i < qianParent.childCount; i++)
                    {
                        qianParent.GetChild(i).GetChild(0).gameObject.SetActive(false);
                    }
                    zhezhaoPanel.SetActive(false);
                    showqian_text.text = "";
                    showyuan_text.text = "";
                    zhezhaoPanel.SetActive(false);
                    rowMajorNavi.enabled = true;
                    Debug.Log("error au end");
                });
            }
            else
            {
                qian_index = 0;
                qian_clik = 0;
                for (int i = 0; i < qianParent.childCount; i++)
                {
                    qianParent.GetChild(i).GetChild(0).gameObject.SetActive(false);
                }
                zhezhaoPanel.SetActive(false);
                showqian_text.text = "";
                showyuan_text.text = "";
                zhezhaoPanel.SetActive(false);
                rowMajorNavi.enabled = true;
            }
            
        }
        
        /// <summary>
        /// Moves trans to v3 over _time seconds with an InQuad ease.
        /// </summary>
        public void TweenMove(Transform trans, Vector3 v3 , float _time)
        {
            var tweenA = trans.DOMove(v3, _time).SetEase(Ease.InQuad).SetLoops(1);
            tweenA.onComplete = () =>
            {
            };
        }
    }
}
