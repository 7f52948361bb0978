/*
 * Runs a number-matching round in which a truck shows a target number from 1 to 20 and the player
 * picks the matching card out of three. In single mode, SingleBtnClick shuffles the numbers with
 * InitData and lays out each question with InitView. In double mode, the number comes from a phone
 * through the EmbeddedWebServer handler, which calls OnScanSucceed and then OnMessaged.
 * XuanXiangBtnClick sends each tap to the DoTrue or DoFalse coroutine. DoTrue advances ti_index
 * and either sets up the next question or ends the round through Navigator. Coroutines,
 * rowMajorNavi.enabled and zhezhaoPanel together decide when input is accepted.
 */
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using OTTUtils_1_0;
using PlayMode;

namespace OTT_Banyungong_1_0
{
    public class BYG_Controller : MonoBehaviour, DoubleMode
    {
        public enum Can_Recive_Op
        {
            Yes, No
        }

        /// <summary>
        /// Chooses where the answer comes from: in Single_Model, InitView takes daan_index from the
        /// shuffled list; in Double_Model, OnMessaged must set it before InitView runs.
        /// </summary>
        public enum Person_Model
        {
            Single_Model, Double_Model
        }
        public Person_Model _person_model;


        /// <summary>
        /// Gates OnMessaged. Yes accepts one phone value and then switches to No until DoTrue
        /// finishes the question. SingleBtnClick sets No, so phone values are ignored in single
        /// mode.
        /// </summary>
        public Can_Recive_Op _can_revive_op = Can_Recive_Op.Yes;

        EmbeddedWebServer _ews;
        RawImage _image_qrcode;
        public Text _text_ip;
        int _ip_index = 0;
        public RowMajorNavi rowMajorNavi;
        Transform shou_image_new;

        Button single_toggle;
        Button double_toggle;
        Button audio_again_btn;

        QRCodePanel erweima_Panel;
        ParentPanel parentPanel;

        public Transform shou_model_group;
        
        /// <summary>
        /// The three card values in display order, always two distractors plus daan_index, rebuilt
        /// by InitView.
        /// </summary>
        public List<int> xuanxiang_index_list_Now=new List<int>();

        /// <summary>
        /// A shuffled permutation of 1 to 20 from InitData; entry ti_index is the single-mode
        /// answer for that question.
        /// </summary>
        public List<int> random_index_list_Now = new List<int>();
  
        public List<AudioClip> _clip_tigan_list = new List<AudioClip>();
        /// <summary>
        /// Prompt clips for the current round, indexed by ti_index in single mode. In double mode
        /// it holds only the one clip chosen by the phone.
        /// </summary>
        public List<AudioClip> _clip_tigan_list_Now = new List<AudioClip>();


        /// <summary>
        /// Zero-based question counter; DoTrue ends the round once it reaches 5.
        /// </summary>
        public int ti_index;//现在做的题下标

        /// <summary>
        /// The correct number, compared as text against the tapped card's label.
        /// </summary>
        public int daan_index;//答案index
        /// <summary>
        /// Wrong taps on the current question, reset by InitView; the fourth wrong tap triggers the
        /// Navigator "error" action.
        /// </summary>
        public int false_click;

        public AudioSource _audio;
        public AudioSource _audioAgain;
        public AudioClip _clip_kecha;
        public AudioClip _clip_good;
        public AudioClip _clip_bad;
        public AudioClip _clip_didi;
        public AudioClip _clip_da;
        public AudioClip _clip_zaishishi;
        public AudioClip _clip_nizhenbang;
        public AudioClip _clip_ber;
        public AudioClip _clip_kache;

        public AudioClip _clip_dati;

        public Transform xuanxiang_Group;
        public Transform che_Image;
        public Transform che_start_pos;
        public Transform che_end_pos;
        public GameObject labaBtn;

        string tigan_str = "";
        /// <summary>
        /// Targets for the three option cards; rowMajorNavi uses them as its first three cursor
        /// targets, and the cursor is reset to entry 0.
        /// </summary>
        public List<Transform> shou_pos_list=new List<Transform>();
        /// <summary>
        /// Number of clips InitData copies per round; it must be at least 5, because
        /// DelayAudioChuTi reads indexes up to 4.
        /// </summary>
        public int total_ti_index = 5;

        public Animator kache_Anim;
        public GameObject texiao;
        public GameObject zhezhaoPanel;

        public Transform guangbiao;
        /// <summary>
        /// Wires the shared Navigator controls and mode buttons but starts no question. Play begins
        /// only when the "dialog_ok" callback, OnModeChanged or a mode button calls SingleBtnClick
        /// or DoubleBtnClick.
        /// </summary>
        private void Start()
        {
            Navigator.Do("AttachCursorNavi", rowMajorNavi);

            Navigator.Register("replay");
            audio_again_btn = Navigator.Get<Button>("replay");
            Navigator.Get<Button>("replay").onClick.AddListener(() => { LaBaBtnClick(); });

            Navigator.Register("progressbar").Do("DoClearAll");
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);


            // Builds the list sent to the phone: the loop writes "[1,2,...,20," and the last comma
            // is then removed before "]" closes it.
            tigan_str = "[";
            for (int i = 1; i < 21; i++)
            {
                tigan_str += i + ",";
            }
            tigan_str = tigan_str.Remove(tigan_str.Length - 1);
            tigan_str += "]";

            _ews = Navigator.Get<EmbeddedWebServer>("playmode_ews");
            single_toggle = Navigator.Get<Button>("playmode_single");
            double_toggle = Navigator.Get<Button>("playmode_double");
            erweima_Panel = Navigator.Get<QRCodePanel>("playmode_QRCodePanel");
            parentPanel = Navigator.Get<ParentPanel>("playmode_parentPanel");

            double_toggle.gameObject.SetActive(true);

            //家长模式
            double_toggle.onClick.AddListener(() => {
                // Stops any prompt still playing before switching to the phone-driven mode.
                _audioAgain.Stop();
                DoubleBtnClick();
            });


            //有人和电脑
            single_toggle.onClick.AddListener(() => {

                // Asks for confirmation before leaving double mode, with the cursor on the second
                // target (NO) so an accidental press doesn't switch modes.
                Navigator.Get("playmode_quitDoubleModePanel").gameObject.SetActive(true);
                rowMajorNavi._targets.Clear();
                rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_quitDoubleModeOK").transform);
                rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_quitDoubleModeNO").transform);
                rowMajorNavi._auto_navi_rows = 1;
                rowMajorNavi.Reload();
                rowMajorNavi.SetPos(rowMajorNavi._targets[1].transform);
            });
            //有人和电脑模式
            Navigator.Get<Button>("playmode_quitDoubleModeOK").onClick.AddListener(() => {
                // On confirm, the toggles swap back so only the double button shows, and a fresh
                // single-mode round starts.
                Navigator.Get("playmode_quitDoubleModePanel").gameObject.SetActive(false);
                single_toggle.gameObject.SetActive(false);
                double_toggle.gameObject.SetActive(true);
                SingleBtnClick();
            });

            //退出切换人和电脑的模式的弹出框
            Navigator.Get<Button>("playmode_quitDoubleModeNO").onClick.AddListener(() => {
                // On cancel, the cursor targets are restored to match the screen: the QR panel's
                // controls if it is still open, otherwise the three cards, replay and the mode
                // toggle.
                Navigator.Get("playmode_quitDoubleModePanel").gameObject.SetActive(false);


                //解决出现Dialog导航问题
                if (erweima_Panel.gameObject.activeSelf == true)
                {
                    rowMajorNavi._targets.Clear();
                    rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_single").transform);
                    rowMajorNavi._targets.Add(erweima_Panel.transform.GetChild(4));
                    rowMajorNavi._auto_navi_rows = 2;
                    rowMajorNavi.Reload();
                    rowMajorNavi.SetPos(rowMajorNavi._targets[0].transform);
                }
                else
                {
                    rowMajorNavi._targets.Clear();
                    for (int i = 0; i < 3; i++)
                    {
                        rowMajorNavi._targets.Add(shou_pos_list[i].transform);
                    }
                    rowMajorNavi._targets.Add(Navigator.Get<Button>("replay").transform);
                    rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_single").transform);
                    rowMajorNavi._auto_navi_rows = 2;
                    rowMajorNavi.Reload();
                    rowMajorNavi.SetPos(rowMajorNavi._targets[0].transform);
                }

            });

            // Takes the QR image and IP label by child position, so the QRCodePanel child order
            // must stay fixed.
            _image_qrcode = erweima_Panel.transform.GetChild(0).GetChild(0).GetComponent<RawImage>();
            _text_ip = erweima_Panel.transform.GetChild(2).GetComponent<Text>();
            // Navigation stays off, with its cursor hidden, until a mode starts a question.
            rowMajorNavi.enabled = false;
            rowMajorNavi.HideCursor(0);

            // The dialog confirmation starts single mode with input blocked; DelayAudioChuTi
            // unblocks it after the prompt.
            Navigator.Set("dialog_ok",(System.Action)(()=>
            {
                zhezhaoPanel.SetActive(true);
                rowMajorNavi.enabled = false;
                SingleBtnClick();
            }));
          

        }

        // Update is called once per frame
        void Update()
        {
            // Keyboard shortcuts fire the Navigator "answer" and "error" actions directly, outside
            // the normal round flow.
            if (Input.GetKeyDown(KeyCode.T))
            {
                Navigator.Do("answer", (System.Action)(() => {
                    Debug.Log("answer au end");
                }));
            }
            if (Input.GetKeyDown(KeyCode.Y))
            {
                Navigator.Do("error", (System.Action)(() => {
                    Debug.Log("error au end");
                }));
            }
        }

        /// <summary>
        /// 切换到本游戏调用
        /// </summary>
        public bool OnStart()
        {
            // Always accepts the switch; setup happens in Start and the mode handlers instead.
            return true;
        }

        /// <summary>
        /// 顺序随机函数
        /// </summary>
        public void InitData()
        {
            // Ordering by a fresh random key per element shuffles 1 to 20. _clip_tigan_list needs
            // at least 20 clips, because value n maps to index n-1.
            _clip_tigan_list_Now.Clear();
            random_index_list_Now.Clear();
            List<int> orginList = new List<int>();
            for (int i = 1; i < 21; i++)
            {
                orginList.Add(i);
            }

            random_index_list_Now = orginList.OrderBy(r => UnityEngine.Random.value).ToList();

            for (int i = 0; i < total_ti_index; i++)
            {
                // Example: if the shuffle begins 7, 15, …, question 0 uses clip 6 and question 1
                // uses clip 14.
                _clip_tigan_list_Now.Add(_clip_tigan_list[random_index_list_Now[i]-1]);
            }
        }

        /// <summary>
        ///恢复 新的题目对应下标的 数值和音频，
        /// </summary>
        public void InitView()
        {
            // Clears the cards' positions, visibility and labels, which DoTrue moves and hides,
            // before new numbers are written.
            for (int i = 0; i < 3; i++)
            {
                xuanxiang_Group.GetChild(i).GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                xuanxiang_Group.GetChild(i).GetChild(0).gameObject.SetActive(true);
                xuanxiang_Group.GetChild(i).GetComponent<Image>().enabled = false;
                xuanxiang_Group.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = "";
            }

            // Hides the truck's filled slot and shows the empty placeholder image until a correct
            // card lands.
            che_Image.GetChild(0).GetChild(0).gameObject.SetActive(false);
            che_Image.GetChild(0).GetComponent<Image>().enabled = true;
            che_Image.transform.position = che_start_pos.position;

            

            audio_again_btn.interactable = true;
            // Wrong-tap counting is per question.
            false_click = 0;
            // 获得答案下标
            if (_person_model==Person_Model.Single_Model)
            {
                // In double mode this is skipped, so OnMessaged must set daan_index first.
                daan_index = random_index_list_Now[ti_index];
            }
            

            che_Image.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = (daan_index).ToString();


            List<int> orginList_suyuan = new List<int>();

            for (int i = 1; i < 21; i++)
            {
                orginList_suyuan.Add(i);
            }

            // Removing the answer keeps distractors distinct from it; with 19 candidates left, the
            // first two after a shuffle are unique.
            orginList_suyuan.Remove(daan_index);

            List<int> suyuan_list = orginList_suyuan.OrderBy(r => UnityEngine.Random.value).ToList();

            List<int> _xuanxiang = new List<int>();
            for (int i = 0; i < 2; i++)
            {
                _xuanxiang.Add(suyuan_list[i]);
            }
            // Example: for daan_index 7 with distractors 13 and 2, the list [13,2,7] is shuffled
            // to something like [2,7,13], and those labels go to cards 0 to 2.
            _xuanxiang.Add(daan_index);

            xuanxiang_index_list_Now = _xuanxiang.OrderBy(r => UnityEngine.Random.value).ToList();
            for (int i = 0; i < 3; i++)
            {
                xuanxiang_Group.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = (xuanxiang_index_list_Now[i]).ToString();
            }

            // Progress stars show how many questions are finished, which equals ti_index.
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);


        }

        /// <summary>
        /// Resets the same card and truck visuals as InitView but leaves every card label empty and
        /// the placeholder hidden, because no number exists until the phone sends one.
        /// </summary>
        public void Double_Model_Init()
        {
            for (int i = 0; i < 3; i++)
            {
                xuanxiang_Group.GetChild(i).GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                xuanxiang_Group.GetChild(i).GetChild(0).gameObject.SetActive(true);
                xuanxiang_Group.GetChild(i).GetComponent<Image>().enabled = false;
                xuanxiang_Group.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = "";
            }

            che_Image.GetChild(0).GetChild(0).gameObject.SetActive(false);
            che_Image.GetChild(0).GetComponent<Image>().enabled = false;
            che_Image.transform.position = che_start_pos.position;

            audio_again_btn.interactable = true;
        }


        /// <summary>
        /// Waits 1s and then plays the current prompt. The replay button stays disabled for the 4s
        /// the clip is given, and then input resumes with the cursor on the first card.
        /// </summary>
        IEnumerator DelayAudioChuTi()
        {
            yield return new WaitForSeconds(1);
            audio_again_btn.interactable = false;
            _audioAgain.clip = _clip_tigan_list_Now[ti_index];
            _audioAgain.Play();
            yield return new WaitForSeconds(4);

            audio_again_btn.interactable = true;
            zhezhaoPanel.SetActive(false);
            rowMajorNavi.enabled = true;
            rowMajorNavi.SetPos(shou_pos_list[0]);


        }



        /// <summary>
        /// Correct-answer sequence, with all input blocked: the card flies into the truck in 0.3s,
        /// then after 1s the truck drives to che_end_pos while the animation and sound run for
        /// 1.5s. After a 0.5s pause the next question begins.
        /// </summary>
        IEnumerator DoTrue(GameObject _obj)
        {
            zhezhaoPanel.SetActive(true);
            rowMajorNavi.enabled = false;
            _audio.clip = _clip_good;
            _audio.Play();
            texiao.SetActive(true);
            // The waits below match the tween durations, because TweenMove gives no completion
            // signal.
            TweenMove(_obj.transform, che_Image.GetChild(0).GetChild(0).position, 0.3f);
            _obj.transform.parent.GetComponent<Image>().enabled = true;
            yield return new WaitForSeconds(0.3f);
        
            _obj.gameObject.SetActive(false);
            che_Image.GetChild(0).GetChild(0).gameObject.SetActive(true);
            che_Image.GetChild(0).GetComponent<Image>().enabled = false;

            yield return new WaitForSeconds(1f);
            TweenMove(che_Image.transform, che_end_pos.position, 2f);
            kache_Anim.SetBool("kaiche", true);
            _audio.clip = _clip_kache;
            _audio.Play();
            yield return new WaitForSeconds(1.5f);
            _audio.Stop();
            kache_Anim.SetBool("kaiche", false);

            texiao.SetActive(false);

            yield return new WaitForSeconds(0.5f);

            ti_index++;

            // Five questions per round. Before the fifth, single mode lays out the next question,
            // and double mode resends the number list and waits for the phone again.
            if (ti_index < 5)
            {
                if (_person_model==Person_Model.Single_Model)
                {
                    InitView();
                    StartCoroutine(DelayAudioChuTi());
                }
                else
                {
                    Navigator.Register("playmode").Do("PushEvent", tigan_str);
                    parentPanel.transform.gameObject.SetActive(true);
                    //变量初始化
                    Double_Model_Init();
                    // Re-opens OnMessaged for exactly one new value.
                    _can_revive_op = Can_Recive_Op.Yes;
                }
            }
            else
            {
                // After the fifth question, the Navigator "answer" action runs and its callback
                // moves to the next game after DelayNext's 1s delay.
                Navigator.Do("answer", (System.Action)(() =>
                {
                    StartCoroutine(DelayNext());
                }));
            }
        }

        IEnumerator DelayNext()
        {
            yield return new WaitForSeconds(1);
            Navigator.Next();
        }
        

        /// <summary>
        /// Plays the failure sound and shake and blocks input for 1s. On the fourth wrong tap
        /// (false_click becomes 4), input stays blocked until the Navigator "error" action's
        /// callback returns control.
        /// </summary>
        IEnumerator DoFalse(GameObject _obj)
        {
            zhezhaoPanel.SetActive(true);
            false_click++;
            _audio.clip = _clip_bad;
            _audio.Play();
            _obj.transform.parent.GetComponent<Animator>().SetTrigger("doudong");

            yield return new WaitForSeconds(1);

            if (false_click > 3)
            {
                audio_again_btn.interactable = false;
                Navigator.Do("error", (System.Action)(() =>
                {
                    zhezhaoPanel.SetActive(false);
                    rowMajorNavi.enabled = true;
                    audio_again_btn.interactable = true;  
                    Debug.Log("error au end");
                })); 
            }
            else
            {
                zhezhaoPanel.SetActive(false);
                rowMajorNavi.enabled = true; 
            }
          
        }

        /// <summary>
        /// 点击喇叭
        /// </summary>
        public void LaBaBtnClick()
        {
            // Blocks input first, so a tap during the replay can't start a second overlapping one.
            audio_again_btn.interactable = false;
            rowMajorNavi.enabled = false;
            zhezhaoPanel.SetActive(true);
            StartCoroutine(DelayAudioAgain());
        }

        /// <summary>
        /// Replays whatever clip _audioAgain last had, which is the current question's prompt, and
        /// restores input after the same 4s window DelayAudioChuTi uses.
        /// </summary>
        IEnumerator DelayAudioAgain()
        {
            yield return new WaitForSeconds(0.4f);
            _audioAgain.Play();
            rowMajorNavi.enabled = false;
            yield return new WaitForSeconds(4f);
            audio_again_btn.interactable = true;
            rowMajorNavi.enabled = true;
            zhezhaoPanel.SetActive(false);
        }

        /// <summary>
        /// 点击每个选项按钮
        /// </summary>
        /// <param name="_obj"></param>
        public void XuanXiangBtnClick(GameObject _obj)
        {
            rowMajorNavi.enabled = false;
            // The card label was written from the same int, so a string match means the numbers
            // are equal.
            if (_obj.transform.GetChild(0).GetComponent<Text>().text == daan_index.ToString())
            {
                StartCoroutine(DoTrue(_obj));
            }
            else
            {
                StartCoroutine(DoFalse(_obj));
            }
        }

        /// <summary>
        ///再来一次
        /// </summary>
        public void AgainBtnClick()
        {
            // Cancels any running DoTrue, DoFalse or prompt coroutine so it can't change ti_index
            // or input state after the reset.
            StopAllCoroutines();
            texiao.SetActive(false);

            ti_index = 0;
            InitData();
            InitView();
            StartCoroutine(DelayAudioChuTi());
        }

        /// <summary>
        /// 人 和 电脑
        /// </summary>
        public void SingleBtnClick()
        {
           
            // Sets up the cursor for single play: three cards in the first row and replay after
            // them, in two rows, with navigation off until the prompt finishes.
            parentPanel.transform.gameObject.SetActive(false);
            rowMajorNavi.enabled = false;
            rowMajorNavi._targets.Clear();
            for (int i = 0; i < 3; i++)
            {
                rowMajorNavi._targets.Add(shou_pos_list[i].transform);
            }
            rowMajorNavi._targets.Add(Navigator.Get<Button>("replay").transform);
            rowMajorNavi._auto_navi_rows = 2;
            rowMajorNavi.Reload();

            erweima_Panel.transform.gameObject.SetActive(false);
            _person_model = Person_Model.Single_Model;
            // Single mode ignores phone messages; the round restarts from question 0 with a new
            // shuffle.
            _can_revive_op = Can_Recive_Op.No;
            ti_index = 0;
            Navigator.Register("progressbar").Do("DoClearAll");
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);

            InitData();
            InitView();
            StartCoroutine(DelayAudioChuTi());
        }

        /// <summary>
        /// 家长 和 孩子
        /// </summary>
        public void DoubleBtnClick()
        {
            // Enters double mode: it shows the QR code for the saved server address and waits for
            // the phone to scan it and send numbers.
            _can_revive_op = Can_Recive_Op.Yes;
            single_toggle.gameObject.SetActive(true);
            double_toggle.gameObject.SetActive(false);


            rowMajorNavi._targets.Clear();
            rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_single").transform);
            rowMajorNavi._targets.Add(erweima_Panel.transform.GetChild(4));
            rowMajorNavi._auto_navi_rows = 2;
            rowMajorNavi.Reload();
            rowMajorNavi.SetPos(rowMajorNavi._targets[0].transform);

            Double_Model_Init();

            Navigator.Register("progressbar").Do("DoClearAll");

            erweima_Panel.transform.gameObject.SetActive(true);
            _person_model = Person_Model.Double_Model;
            // The saved index is clamped to 0 when the number of addresses has changed since it
            // was stored; for example, an index of 3 with 2 addresses becomes 0.
            _ip_index = PlayerPrefs.GetInt("IP_Index");
            Debug.Log(_ip_index + "__默认ip是第几个");
            string[] ips = _ews.GetIPs();
            if (_ip_index < 0 || _ip_index > ips.Length - 1)
            {
                _ip_index = 0;
            }
            _image_qrcode.texture = _ews.GetQRCode(ips[_ip_index]);
            _text_ip.text = ips[_ip_index];


            Navigator.Register("playmode").Do("PushEvent", tigan_str);
            Debug.Log(tigan_str);

            // Clears old listeners so re-entering double mode does not handle each message more
            // than once. A null op means a phone connected; any other value is a chosen number.
            _ews._simple_handler.RemoveAllListeners();
            _ews._simple_handler.AddListener(op =>
            {
                if (op == null)
                {
                    OnScanSucceed();
                    return;
                }

                OnMessaged(op);
            });


        }


        /// <summary>
        /// Double-mode prompt: it first plays the _clip_dati cue for 2.5s, then the single chosen
        /// clip, and turns navigation on only 0.5s after the cursor is placed.
        /// </summary>
        IEnumerator Double_Model_DelayAudioChuTi()
        {
            _audio.clip = _clip_dati;
            _audio.Play();
            yield return new WaitForSeconds(2.5f);

            audio_again_btn.interactable = false;
            
            _audioAgain.clip = _clip_tigan_list_Now[0];
            _audioAgain.Play();
            yield return new WaitForSeconds(4);

            audio_again_btn.interactable = true;
            zhezhaoPanel.SetActive(false);
            rowMajorNavi.SetPos(shou_pos_list[0]);
            yield return new WaitForSeconds(0.5f);
            rowMajorNavi.enabled = true;
        }


        /// <summary>
        /// 切换其他ip 二维码
        /// </summary>
        public void SwitchIpBtnClick()
        {
            string[] ips = _ews.GetIPs();

            // Cycles through the server's addresses and wraps to 0; with 3 addresses, index 2 goes
            // to 0. The choice is saved for the next DoubleBtnClick.
            _ip_index++;
            if (_ip_index > ips.Length - 1)
            {
                _ip_index = 0;
            }
            _image_qrcode.texture = _ews.GetQRCode(ips[_ip_index]);
            _text_ip.text = ips[_ip_index];
            Debug.Log("switch");
            PlayerPrefs.SetInt("IP_Index", _ip_index);

        }

        /// <summary>
        /// 移动
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="v3"></param>
        /// <param name="_time"></param>
        public void TweenMove(Transform trans, Vector3 v3, float _time)
        {
            // Linear move played once in world space; callers wait for _time themselves instead of
            // using onComplete, which is empty.
            Tweener _tw = (trans.DOMove(v3, _time));
            _tw.SetEase(Ease.Linear);
            _tw.SetLoops(1);
            _tw.onComplete = delegate
            {


            };
        }
        /// <summary>
        /// Mode value 0 starts single play; any other value starts double mode.
        /// </summary>
        public void OnModeChanged(int v)
        {
            if (v == 0)
            {
                SingleBtnClick();
            }
            else
            {

                DoubleBtnClick();
            }
        }

        /// <summary>
        /// 双人模式进出接受消息
        /// </summary>
        /// <param name="v"></param>
        public void OnMessaged(string v)//接收手机发来数值
        {
            // Ignores values while a question is in progress or in single mode.
            if (_can_revive_op == Can_Recive_Op.Yes)
            {
                int received;
                // Accepts only whole numbers from 1 to the clip count; other input is dropped
                // without changing state.
                if (!int.TryParse(v, out received) || received < 1 || received > _clip_tigan_list.Count)
                {
                    return;
                }

                parentPanel.transform.gameObject.SetActive(false);

                // The phone's number becomes both the answer and the only prompt clip. InitView
                // then builds the distractors around it.
                daan_index = received;
                _clip_tigan_list_Now.Clear();
                _clip_tigan_list_Now.Add(_clip_tigan_list[daan_index-1]);
                InitView();
                StartCoroutine(Double_Model_DelayAudioChuTi());

                Navigator.Register("progressbar").Do("DoShowStar", ti_index);





                Debug.Log(v);
                // Closes the gate until DoTrue finishes this question.
                _can_revive_op = Can_Recive_Op.No;

            }
        }




        /// <summary>
        ///子女端扫描成功后隐藏二维码相关画面
        /// </summary>
        public void OnScanSucceed()
        {
            // After the phone connects, the QR panel closes and the round restarts at question 0.
            // Navigation stays off while parentPanel is shown, until a number arrives and the
            // prompt finishes.
            erweima_Panel.transform.gameObject.SetActive(false);
            ti_index = 0;
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);
            rowMajorNavi._targets.Clear();
            for (int i = 0; i < 3; i++)
            {
                rowMajorNavi._targets.Add(shou_pos_list[i].transform);
            }
            rowMajorNavi._targets.Add(Navigator.Get<Button>("replay").transform);
            rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_single").transform);
            rowMajorNavi._auto_navi_rows = 2;
            rowMajorNavi.Reload();
            rowMajorNavi.enabled = false;
            parentPanel.transform.gameObject.SetActive(true);
            // Sends the selectable numbers to the phone so it can pick the first answer.
            Navigator.Register("playmode").Do("PushEvent", tigan_str);
        }

    }
}
