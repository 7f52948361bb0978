/*
 * Runs a five-round addition quiz in Unity. Each round has a target total, and the four options
 * are labelled with sums: one reaches the total and three reach other totals from 10 to 19. The
 * player picks one through the rowMajorNavi cursor. In single mode InitData draws the total at
 * random. In double mode a number from the embedded web server handler replaces it through
 * OnMessaged, and the _can_revive_op gate lets it accept one number per round. A correct pick runs
 * DoTrue, which animates liandao to the matching option and then starts the next round, or after
 * five rounds hands off to the navigator's "answer" step. A wrong pick runs DoFalse. While a
 * coroutine runs, zhezhaoPanel and rowMajorNavi.enabled block input, and InitView must run after
 * daan_index is set because it builds every option label from it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using System;
using OTTUtils_1_0;

namespace YL_Shougemaizi_1_0
{
    /// <summary>
    /// Unity calls Start once; after that the UI buttons, the web server handler and the navigator
    /// callbacks drive everything.
    /// </summary>
    public class SGMZ_Controller : MonoBehaviour, PlayMode.DoubleMode
    {
        /// <summary>
        /// Chooses how DoTrue continues after a correct round: Single_Model builds the next round
        /// at once, while Double_Model waits for a number through OnMessaged.
        /// </summary>
        public Person_Model _person_model;
        public List<int> random_index_list_Now = new List<int>();
        /// <summary>
        /// Holds the one correct sum string; EnsureBtnClick and DoTrue compare the displayed option
        /// text with it, so it must match the label text exactly.
        /// </summary>
        public List<string> true_str_list_Now = new List<string>();
        public List<string> false_str_list_Now = new List<string>();
        /// <summary>
        /// Shuffled union of the true and false strings; entry i is written to option i of
        /// maidi_Group.
        /// </summary>
        public List<string> xuanxiang_str_list_Now = new List<string>();
        public List<string> click_str_list_Now = new List<string>();
        /// <summary>
        /// Target total of the current round; InitData sets it to 10..19, and OnMessaged sets it to
        /// the received number.
        /// </summary>
        public int daan_index;
        public List<int> daan_index_list_Now = new List<int>();
        /// <summary>
        /// Rounds completed so far; DoTrue ends the sequence when this reaches 5.
        /// </summary>
        public int ti_index;
        public AudioSource _audio;
        public AudioClip _clip_kecha;
        public AudioClip _clip_good;
        public AudioClip _clip_bad;
        public List<AudioClip> _clip_bad_list = new List<AudioClip>();
        public AudioClip _clip_didi;
        public AudioClip _clip_zaishishi;
        public AudioClip _clip_nizhenbang;
        public AudioClip _clip_ber;
        public AudioClip _clip_da;
        public AudioClip _clip_shoot;
        public AudioClip _clip_shuashua;
        public AudioClip _clip_dati;
        private string tigan_str = "";


        public GameObject liandao_daan;
        public GameObject liandao;
        public Transform maidi_Group;
        public GameObject texiao;
        public GameObject zhezhaoPanel;
        public RowMajorNavi rowMajorNavi;
        /// <summary>
        /// Option anchors for the cursor; Start, SingleBtnClick and OnScanSucceed load the first
        /// four entries as targets.
        /// </summary>
        public List<Transform> shou_pos_list = new List<Transform>();
        private Transform shou_image_new;

        /// <summary>
        /// Wrong picks in the current round; InitView resets it to 0, so the count does not carry
        /// across rounds.
        /// </summary>
        public int false_click;
        public Transform shou_model_group;

        public List<string> answer_list = new List<string>();


        EmbeddedWebServer _ews;
        RawImage _image_qrcode;
        Text _text_ip;
        int _ip_index;
        Button single_toggle;
        Button double_toggle;

        Button audio_again_btn;

        QRCodePanel erweima_Panel;
        ParentPanel parentPanel;

        public enum Can_Recive_Op
        {
            Yes,
            No
        }

        public enum Person_Model
        {
            Single_Model,
            Double_Model
        }

        private void Start()
        {
            Navigator.Do("AttachCursorNavi", rowMajorNavi, null);
            rowMajorNavi._targets.Clear();
            for (int i = 0; i < 4; i++)
            {
                rowMajorNavi._targets.Add(shou_pos_list[i].transform);
            }
            rowMajorNavi._auto_navi_rows = 2;
            rowMajorNavi.Reload();



            // Clears the progress bar stars, then shows the star for the current ti_index.
            Navigator.Register("progressbar").Do("DoClearAll");
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);



            string str = "[";
            for (int i = 10; i < 20; i++)
            {
                str += i.ToString() + ",";
            }
            str = str.Remove(str.Length - 1);
            str += "]";

            _ews = Navigator.Get<EmbeddedWebServer>("playmode_ews");
            single_toggle = Navigator.Get<Button>("playmode_single");
            double_toggle = Navigator.Get<Button>("playmode_double");
            erweima_Panel = Navigator.Get<QRCodePanel>("playmode_QRCodePanel");
            parentPanel = Navigator.Get<ParentPanel>("playmode_parentPanel");
            // The double toggle enters double mode directly, while the single toggle only opens a
            // confirmation panel first.
            double_toggle.onClick.AddListener(() => {
                DoubleBtnClick();
            });
            single_toggle.onClick.AddListener(() => {
                Navigator.Get("playmode_quitDoubleModePanel").gameObject.SetActive(true);
                rowMajorNavi._targets.Clear();
                rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_quitDoubleModeOK").transform);
                rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_quitDoubleModeNO").transform);
                rowMajorNavi._auto_navi_rows = 1;
                rowMajorNavi.Reload();
                // The targets are added OK then NO, so index 1 puts the cursor on NO.
                rowMajorNavi.SetPos(rowMajorNavi._targets[1].transform);
            });

            // Confirming swaps which toggle is visible before SingleBtnClick resets the game to
            // single mode.
            Navigator.Get<Button>("playmode_quitDoubleModeOK").onClick.AddListener(() => {
                Navigator.Get("playmode_quitDoubleModePanel").gameObject.SetActive(false);
                single_toggle.gameObject.SetActive(false);
                double_toggle.gameObject.SetActive(true);                

                SingleBtnClick();

            });
            // Cancelling returns the cursor to the visible screen: the single button and the QR
            // panel's child 4 while that panel is shown, otherwise the four options.
            Navigator.Get<Button>("playmode_quitDoubleModeNO").onClick.AddListener(() => {
                Navigator.Get("playmode_quitDoubleModePanel").gameObject.SetActive(false);
                if (erweima_Panel.gameObject.activeSelf)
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
                    for (int i = 0; i < 4; i++)
                    {
                        rowMajorNavi._targets.Add(shou_pos_list[i].transform);
                    }
                    rowMajorNavi._auto_navi_rows = 2;
                    rowMajorNavi.Reload();
                    rowMajorNavi.SetPos(rowMajorNavi._targets[0].transform);
                }
            });           

            // These child indices tie the code to the QR panel's hierarchy order: child 0's child
            // 0 holds the code image, child 2 holds the address text, and child 4 is used as a
            // cursor target elsewhere.
            _image_qrcode = erweima_Panel.transform.GetChild(0).GetChild(0).GetComponent<RawImage>();
            _text_ip = erweima_Panel.transform.GetChild(2).GetComponent<Text>();


            // Input stays off until the dialog_ok callback registered below starts DelayChuTi.
            rowMajorNavi.enabled = false;
            //关闭光标
            rowMajorNavi.HideCursor(0);

            InitData();
            InitView();
            Navigator.Set("dialog_ok", (Action)(() => {
                rowMajorNavi.enabled = false;
                StartCoroutine(DelayChuTi());
            }));           
        }
        // Update is called once per frame
        void Update()
        {
           
        }


        public bool OnStart()
        {
            return true;
        }
        public void InitData()
        {
            // Unity's int Random.Range excludes its max, so the total is 10 to 19.
            daan_index = UnityEngine.Random.Range(10, 20);
        }

        public void InitView()
        {
            liandao_daan.SetActive(true);
            liandao.SetActive(false);
            for (int i = 0; i < 4; i++)
            {
                maidi_Group.GetChild(i).GetChild(0).gameObject.SetActive(false);
                maidi_Group.GetChild(i).GetChild(1).GetComponent<Image>().enabled = true;
                maidi_Group.GetChild(i).GetChild(2).gameObject.SetActive(false);
            }

            true_str_list_Now.Clear();
            false_str_list_Now.Clear();
            xuanxiang_str_list_Now.Clear();
            click_str_list_Now.Clear();

            // Puts liandao's parent back at the origin, because DoTrue moves it onto an option.
            liandao.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);


            liandao_daan.transform.GetChild(0).GetComponent<Text>().text = daan_index.ToString();
            liandao.transform.GetChild(0).GetComponent<Text>().text = daan_index.ToString();

            // Splits the total into c + b. For totals of 10 or more, c is drawn from 10..total-1,
            // so b is 1..total-10: total 14 can give 12+2. For total 10, Random.Range(10, 10)
            // returns 10, which gives 10+0.
            int c_N_Now, b_N_Now;
            // This branch is reached only with a total from OnMessaged; it draws c from
            // 1..total-1.
            if (daan_index < 10)
            {
                c_N_Now = UnityEngine.Random.Range(1, daan_index);
                b_N_Now = daan_index - c_N_Now;
            }
            else
            {
                c_N_Now = UnityEngine.Random.Range(10, daan_index);
                b_N_Now = daan_index - c_N_Now;
            }


            true_str_list_Now.Add(c_N_Now.ToString() + "+" + b_N_Now.ToString());

            // Distractor totals come from 10..19 with the correct total removed and are shuffled
            // by random sort keys. The first three are used, so they differ from each other and,
            // when the total is in 10..19, from the correct total. Each is split the same way as
            // the correct one.
            List<int> random_int_list = new List<int>();
            for (int i = 10; i < 20; i++)
            {
                random_int_list.Add(i);
            }
            random_int_list.Remove(daan_index);

            List<int> false_random_int_list = random_int_list.OrderBy(r => UnityEngine.Random.value).ToList();
            for (int i = 0; i < 3; i++)
            {
                int temp_int = false_random_int_list[i];
                int c_N_Now_1, b_N_Now_1;
                if (temp_int < 10)
                {
                    c_N_Now_1 = UnityEngine.Random.Range(1, temp_int);
                    b_N_Now_1 = temp_int - c_N_Now_1;
                }
                else
                {
                    c_N_Now_1 = UnityEngine.Random.Range(10, temp_int);
                    b_N_Now_1 = temp_int - c_N_Now_1;
                }

                false_str_list_Now.Add(c_N_Now_1.ToString() + "+" + b_N_Now_1.ToString());

            }

            List<string> temp_list = new List<string>();
            for (int i = 0; i < true_str_list_Now.Count; i++)
            {
                temp_list.Add(true_str_list_Now[i]);
            }
            for (int i = 0; i < false_str_list_Now.Count; i++)
            {
                temp_list.Add(false_str_list_Now[i]);
            }
            // Random sort keys shuffle the four strings, so the correct sum can land at any option
            // index.
            xuanxiang_str_list_Now = temp_list.OrderBy(r => UnityEngine.Random.value).ToList();
            for (int i = 0; i < 4; i++)
            {
                maidi_Group.transform.GetChild(i).GetChild(3).GetChild(0).GetComponent<Text>().text = xuanxiang_str_list_Now[i];
            }
            zhezhaoPanel.SetActive(false);
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);
            false_click = 0;
        }

        /// <summary>
        /// Hands control back after 0.3 s: it hides the overlay, enables the cursor and places it
        /// on the first option.
        /// </summary>
        IEnumerator DelayChuTi()
        {
            yield return new WaitForSeconds(0.3f);
            zhezhaoPanel.SetActive(false);
            rowMajorNavi.enabled = true;
            rowMajorNavi.SetPos(shou_pos_list[0]);
        }

        /// <summary>
        /// Receives a button inside an option, reads that option's label at parent child 3, child
        /// 0, and compares it with the correct string. Input is blocked first, so nothing else can
        /// be picked while DoTrue or DoFalse runs.
        /// </summary>
        public void EnsureBtnClick(GameObject _obj)
        {
            rowMajorNavi.enabled = false;
            zhezhaoPanel.SetActive(true);
            if ((true_str_list_Now[0] == _obj.transform.parent.GetChild(3).GetChild(0).GetComponent<Text>().text))
            {
                StartCoroutine(DoTrue());

            }
            else
            { 
                StartCoroutine(DoFalse());
            }
        }

        /// <summary>
        /// After 0.4 s plays the good clip, then swaps liandao_daan for liandao and visits only the
        /// option whose label matches the correct string.
        /// </summary>
        IEnumerator DoTrue()
        {
            yield return new WaitForSeconds(0.4f);
            rowMajorNavi.enabled = false;
            _audio.clip = _clip_good;
            _audio.Play();
            yield return new WaitForSeconds(1.0f);
            liandao_daan.SetActive(false);
            liandao.SetActive(true);
            for (int i = 0; i < 4; i++)
            {
                maidi_Group.GetChild(i).GetChild(0).gameObject.SetActive(false);
            }
            for (int i = 0; i < 4; i++)
            {
                if (true_str_list_Now.Contains(maidi_Group.transform.GetChild(i).GetChild(3).GetChild(0).GetComponent<Text>().text))
                {
                    // TweenMove runs for 0.5 s and the coroutine waits the same 0.5 s, so the
                    // effect starts as the move ends.
                    TweenMove(liandao.transform.parent , maidi_Group.transform.GetChild(i).position , 0.5f);
                    yield return new WaitForSeconds(0.5f);
                    for (int j = 0; j < 4; j++)
                    {
                        texiao.transform.GetChild(j).gameObject.SetActive(false);
                    }
                    // texiao children line up with option indices, so only the effect at index i
                    // is shown.
                    texiao.transform.GetChild(i).gameObject.SetActive(true);
                    liandao.GetComponent<Animator>().SetBool("ge", true);
                    _audio.clip = _clip_shuashua;
                    _audio.Play();
                    yield return new WaitForSeconds(1.0f);
                    liandao.GetComponent<Animator>().SetBool("ge", false);
                    for (int j = 0; j < 4; j++)
                    {
                        texiao.transform.GetChild(j).gameObject.SetActive(false);
                    }
                    maidi_Group.transform.GetChild(i).GetChild(2).gameObject.SetActive(true);
                    maidi_Group.transform.GetChild(i).GetChild(1).GetComponent<Image>().enabled = false;



                }
            }

            yield return new WaitForSeconds(1.0f);


            // Example: after the fifth correct round ti_index goes from 4 to 5, the check fails
            // and the answer flow runs.
            ti_index++;
            if (ti_index < 5)
            {
                //下一题

                switch (_person_model)
                {                    
                    case Person_Model.Single_Model:
                        InitData();
                        InitView();
                        StartCoroutine(DelayChuTi());
                        break;
                    case Person_Model.Double_Model:
                        //单双开关                                                       
                        Navigator.Register("playmode").Do("PushEvent", tigan_str);
                        // Shows parentPanel and reopens the gate, so the next number that reaches
                        // OnMessaged starts the next round.
                        parentPanel.transform.gameObject.SetActive(true);
                        _can_revive_op = Can_Recive_Op.Yes;
                        //以上单双开关
                        break;
                }
            }
            else
            {
                // The callback given to "answer" waits 1 s and then calls Navigator.Next.
                Navigator.Do("answer", (Action)(() => {
                     StartCoroutine(DelayNext());
                 }));
            }
        }
        IEnumerator DelayNext()
        {
            yield return new WaitForSeconds(1.0f);
            Navigator.Next();
        }
        IEnumerator DoFalse()
        {
            // The miss is counted before any delay, so the check later in this coroutine already
            // includes it.
            false_click++;
            yield return new WaitForSeconds(0.0f);
            _audio.clip = _clip_bad;
            _audio.Play();
            yield return new WaitForSeconds(1.0f);

            // Restores every option to its starting look, the same way InitView does.
            for (int i = 0; i < 4; i++)
            {
                maidi_Group.GetChild(i).GetChild(0).gameObject.SetActive(false);
                maidi_Group.GetChild(i).GetChild(1).GetComponent<Image>().enabled = true;
                maidi_Group.GetChild(i).GetChild(2).gameObject.SetActive(false);
            }



            // Example: the first three misses in a round restore input at once. The fourth and
            // later ones go through "error", and input comes back only when that callback runs.
            if (false_click > 3)
            {
                Navigator.Do("error" , (Action)(() => {
                    zhezhaoPanel.SetActive(false);
                    click_str_list_Now.Clear();
                    rowMajorNavi.enabled = true;
                    Debug.Log("error au end");
                }));
            }
            else
            {
                zhezhaoPanel.SetActive(false);
                click_str_list_Now.Clear();
                rowMajorNavi.enabled = true;
            }

        }
        /// <summary>
        /// StopAllCoroutines cancels any pending DoTrue, DoFalse or delay so they cannot act on the
        /// new round; the game then restarts at round 0.
        /// </summary>
        public void AgainBtnClick()
        {
            replay_count++;
            StopAllCoroutines();
            Navigator.Register("progressbar").Do("DoClearAll");

            ti_index = 0;
            InitData();
            InitView();
            StartCoroutine(DelayChuTi());
        }
        /// <summary>
        /// Builds a new round without changing ti_index and without starting DelayChuTi, so the
        /// cursor's enabled state is left as it was.
        /// </summary>
        public void NextBtnClick()
        {
            InitData();
            InitView();
        }
        /// <summary>
        /// Resets to round 0 in single mode. It hides the parent and QR panels, restores the four
        /// option targets, closes the gate so incoming messages are ignored, and starts the first
        /// round.
        /// </summary>
        public void SingleBtnClick()
        {
            parentPanel.transform.gameObject.SetActive(false);
            rowMajorNavi.enabled = false;
            rowMajorNavi._targets.Clear();
            for (int i = 0; i < 4; i++)
            {
                rowMajorNavi._targets.Add(shou_pos_list[i].transform);
            }
            rowMajorNavi._auto_navi_rows = 2;
            rowMajorNavi.Reload();
            ti_index = 0;
            Navigator.Register("progressbar").Do("DoClearAll");
            erweima_Panel.transform.gameObject.SetActive(false);
            _person_model = Person_Model.Single_Model;
            _can_revive_op = Can_Recive_Op.No;

            Navigator.Register("progressbar").Do("DoShowStar", 0);
            InitData();
            InitView();
            StartCoroutine(DelayChuTi());
        }
        /// <summary>
        /// Shows the QR panel with the cursor on the single button, builds the code for the stored
        /// address index and replaces the server handler. RemoveAllListeners keeps repeated calls
        /// from stacking handlers.
        /// </summary>
        public void DoubleBtnClick()
        {
            _can_revive_op = Can_Recive_Op.Yes;
            single_toggle.gameObject.SetActive(true);
            double_toggle.gameObject.SetActive(false);
            rowMajorNavi._targets.Clear();
            rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_single").transform);
            rowMajorNavi._targets.Add(erweima_Panel.transform.GetChild(4));
            rowMajorNavi._auto_navi_rows = 2;
            rowMajorNavi.Reload();
            rowMajorNavi.SetPos(rowMajorNavi._targets[0].transform);
            Navigator.Register("progressbar").Do("DoClearAll");
            erweima_Panel.transform.gameObject.SetActive(true);
            _person_model = Person_Model.Double_Model;

            // PlayerPrefs.GetInt returns 0 when the key is missing; an index outside the current
            // address list also falls back to 0.
            _ip_index = PlayerPrefs.GetInt("IP_Index");
            Debug.Log(_ip_index + "__默认ip是第几个");
            var ipAddrs = _ews.GetIPs();
            if (_ip_index < 0 || _ip_index > ipAddrs.Length - 1) _ip_index = 0;
            _image_qrcode.texture = _ews.GetQRCode(ipAddrs[_ip_index]);
            _text_ip.text = ipAddrs[_ip_index];
            Navigator.Register("playmode").Do("PushEvent",tigan_str);
            Debug.Log(tigan_str);
            _ews._simple_handler.RemoveAllListeners();
            // A null op is treated as a successful scan; any other string goes to OnMessaged.
            _ews._simple_handler.AddListener((op) => {

                if (op == null)
                {
                    OnScanSucceed();
                }
                else
                {
                    OnMessaged(op);
                }
            });
        }


        /// <summary>
        /// Plays the dati clip and waits 2.5 s, then hides the overlay and moves the cursor to the
        /// first option; the cursor is enabled 0.5 s later.
        /// </summary>
        IEnumerator Double_Model_DelayAudioChuTi()
        {
           
            _audio.clip = _clip_dati;
            _audio.Play();
            yield return new WaitForSeconds(2.5f);
            zhezhaoPanel.SetActive(false);
            rowMajorNavi.SetPos(shou_pos_list[0]);
            yield return new WaitForSeconds(0.5f);
            rowMajorNavi.enabled = true;
        }

        /// <summary>
        /// Cycles to the next address and wraps to 0: with 3 addresses, index 2 becomes 0. The
        /// choice is saved for DoubleBtnClick to read.
        /// </summary>
        public void SwitchIpBtnClick()
        {
            var ipAddrs = _ews.GetIPs();
            _ip_index++;
            if (_ip_index > ipAddrs.Length - 1) _ip_index = 0;

            _image_qrcode.texture = _ews.GetQRCode(ipAddrs[_ip_index]);
            _text_ip.text = ipAddrs[_ip_index];
            Debug.Log("switch");
            PlayerPrefs.SetInt("IP_Index" , _ip_index);
        }


        /// <summary>
        /// Moves trans in world space to v3 with an InQuad ease. The completion callback does
        /// nothing, so callers wait the duration themselves.
        /// </summary>
        public void TweenMove(Transform trans, Vector3 v3, float _time)
        {
            var t = trans.DOMove(v3, _time);
            t.SetEase(Ease.InQuad);
            t.SetLoops(1);
            t.onComplete = () =>
            {

            };
        }
        #region 播放模式 三题目
        /// <summary>
        /// A v of 0 selects single mode and any other value double mode; the toggle of the active
        /// mode is made non-interactable.
        /// </summary>
        public void OnModeChanged(int v)
        {
            if (v == 0)
            {
                SingleBtnClick();                
                single_toggle.interactable = false;
                double_toggle.interactable = true;              
            }
            else
            {
                DoubleBtnClick();               
                single_toggle.interactable = true;
                double_toggle.interactable = false;
            }
        }


        /// <summary>
        /// v must parse as an int; int.Parse throws otherwise and the gate stays Yes. A valid
        /// number becomes the round total, the round is rebuilt, the cursor returns after
        /// Double_Model_DelayAudioChuTi, and the gate closes.
        /// </summary>
        public void OnMessaged(string v)
        {
            // The gate accepts one number per round. It is reopened when DoTrue finishes a round
            // in double mode, or by DoubleBtnClick or OnScanSucceed.
            if (_can_revive_op == Can_Recive_Op.Yes)
            {
                parentPanel.transform.gameObject.SetActive(false);
                daan_index = int.Parse(v);
                InitView();
                StartCoroutine(Double_Model_DelayAudioChuTi());
                Navigator.Register("progressbar").Do("DoShowStar", ti_index);
                Debug.Log(v);
                _can_revive_op = Can_Recive_Op.No;
            }
        }
        #endregion
        #region 扫码模式 一题目
        /// <summary>
        /// Hides the QR panel and resets to round 0. It loads the four options plus the single
        /// button as targets in three rows but leaves the cursor disabled, then opens the gate for
        /// the first number.
        /// </summary>
        public void OnScanSucceed()
        {
            erweima_Panel.transform.gameObject.SetActive(false);
            ti_index = 0;
            Navigator.Register("progressbar").Do("DoShowStar", 0);
            rowMajorNavi._targets.Clear();
            for (int i = 0; i < 4; i++)
            {
                rowMajorNavi._targets.Add(shou_pos_list[i].transform);
            }
            rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_single").transform);
            rowMajorNavi._auto_navi_rows = 3;
            rowMajorNavi.Reload();
            rowMajorNavi.enabled = false;
            parentPanel.transform.gameObject.SetActive(true);
            Navigator.Register("playmode").Do("PushEvent", tigan_str);
            _can_revive_op = Can_Recive_Op.Yes;
        }

        /// <summary>
        /// Gate checked by OnMessaged; as an enum field it starts at Yes, the zero value, until a
        /// mode method sets it.
        /// </summary>
        public Can_Recive_Op _can_revive_op;
        #endregion

        /// <summary>
        /// Incremented each time AgainBtnClick runs.
        /// </summary>
        public int replay_count;
    }
}
