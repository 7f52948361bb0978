/*
 * Runs a five-round quiz in which a question picture and audio clip are shown, three of the six
 * children of xuanxiang_Group are enabled as options, and the player picks the one whose sprite
 * matches daan_sprite. Single mode walks a shuffled order of question indices. Double mode shows a
 * QR code from the embedded web server, pushes image buttons to the remote side and starts each
 * round from the op string it sends back through OnMessaged. Most methods share ti_index,
 * daan_index, daan_sprite and xuanxiang_index_list_Now, and each round rebuilds the cursor targets
 * of rowMajorNavi from that list. Input is blocked while audio or feedback plays by activating
 * zhezhaoPanel and disabling rowMajorNavi, then reopened after fixed waits; InitData must run
 * before InitView, and InitView before the navigation targets are built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using JsonMapper_1_0;
using OTTUtils_1_0;
using PlayMode;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace OTT_Miludefangzi_1_0
{
    /// <summary>
    /// 必须要完成的接口
    /// 1.OnStart()
    ///
    /// 一定要完成的接口
    /// 2.OnMessaged(string v)
    ///
    /// Optionally：
    /// OnModeChanged(int v)
    /// OnScanSucceed()
    /// </summary>
    public class MLDFZ_Controller : MonoBehaviour, DoubleMode
    {
        /// <summary>
        /// Selects whether the question comes from random_index_list_Now (single) or from the op
        /// string handled in OnMessaged (double).
        /// </summary>
        public enum Person_Model
        {
            Single_Model,
            Double_Model
        }

        /// <summary>
        /// Gates OnMessaged: Yes lets exactly one incoming message start a round, which then sets
        /// No until DoTrue or DoubleBtnClick sets Yes again.
        /// </summary>
        public enum Can_Recive_Op
        {
            Yes,
            No
        }

        public Person_Model _person_model;

        private EmbeddedWebServer _ews;

        private RawImage _image_qrcode;

        private Text _text_ip;

        /// <summary>
        /// Index into _ews.GetIPs(), saved under the "IP_Index" PlayerPrefs key and reset to 0
        /// whenever it falls outside the array.
        /// </summary>
        private int _ip_index = 0;
        public RowMajorNavi rowMajorNavi;
        /// <summary>
        /// _clip_tigan_list, sprite_tigan_list, fangzi_name_list and index_tigan_list are parallel
        /// lists indexed by question number; index_tigan_list gives the xuanxiang_Group child index
        /// of that question's correct option.
        /// </summary>
        public List<AudioClip> _clip_tigan_list = new List<AudioClip>();

        public List<Sprite> sprite_tigan_list = new List<Sprite>();
        public List<string> fangzi_name_list = new List<string>();
        public List<int> index_tigan_list = new List<int>();

        /// <summary>
        /// The three xuanxiang_Group child indices enabled in the current round; the same values
        /// index shou_pos_list to build cursor targets.
        /// </summary>
        public List<int> xuanxiang_index_list_Now = new List<int>();
        /// <summary>
        /// A permutation of 0..4 giving the single-mode question order, read at position ti_index.
        /// </summary>
        public List<int> random_index_list_Now = new List<int>();
        /// <summary>
        /// qian_index_list and hou_index_list each need at least three entries; the answer's own
        /// list contributes only the answer, the other list contributes its two entries at the
        /// positions other than the answer's position.
        /// </summary>
        public List<int> qian_index_list = new List<int>();
        public List<int> hou_index_list = new List<int>();
        /// <summary>
        /// Indexed like the xuanxiang_Group children; these transforms are the cursor targets for
        /// the options.
        /// </summary>
        public List<Transform> shou_pos_list = new List<Transform>();


        private Transform shou_image_new;

        public int total_ti_index = 5;
        private Button single_toggle;
        private Button double_toggle;
        public Transform shou_model_group;
        /// <summary>
        /// Current round, 0 to 5; DoTrue finishes the game when it reaches 5.
        /// </summary>
        public int ti_index = 0;
        public int daan_index = 0;

        //假回来一次算一次 假回来3次给提示 
        public int false_click = 0;
        /// <summary>
        /// XuanXiangBtnClick compares an option's child sprite to this by reference, so the option
        /// must use the very same Sprite asset.
        /// </summary>
        public Sprite daan_sprite;

        private Button audio_again_btn;

        private QRCodePanel erweima_Panel;
        private ParentPanel parentPanel;

        //可以重听的音频播放器
        public AudioSource _audioAgain;
        public AudioClip _clip_kecha;
        public AudioClip _clip_good;
        public AudioClip _clip_bad;
        public AudioClip _clip_didi;
        public AudioClip _clip_da;
        public AudioClip _clip_zaishishi;
        public AudioClip _clip_nizhenbang;
        public AudioClip _clip_ber;
        public AudioClip _clip_dati;
        public Transform person_Model;
        public Transform xuanxiang_Group;
        public GameObject labaBtn;
        public GameObject texiao;
        public Transform tigan_image;
        /// <summary>
        /// Overlay kept active while audio or feedback plays and turned off whenever input is
        /// reopened.
        /// </summary>
        public GameObject zhezhaoPanel;
        public Transform guangbiao;

        /// <summary>
        /// Wires navigator-provided buttons and panels; navigation stays disabled with the cursor
        /// hidden until a mode is chosen, either through the double button or the "dialog_ok"
        /// action, which starts single mode.
        /// </summary>
        private void Start()
        {
            zhezhaoPanel.SetActive(true);
            Navigator.Do("AttachCursorNavi", rowMajorNavi);

            Navigator.Register("replay");
            audio_again_btn = Navigator.Get<Button>("replay");
            Navigator.Get<Button>("replay").onClick.AddListener(() => { LaBaBtnClick(); });

            // Clears the progress stars, then shows the star for ti_index, which is 0 at this
            // point.
            Navigator.Register("progressbar").Do("DoClearAll");
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);

            _ews = Navigator.Get<EmbeddedWebServer>("playmode_ews");
            single_toggle = Navigator.Get<Button>("playmode_single");
            double_toggle = Navigator.Get<Button>("playmode_double");
            erweima_Panel = Navigator.Get<QRCodePanel>("playmode_QRCodePanel");
            parentPanel = Navigator.Get<ParentPanel>("playmode_parentPanel");


            // Stops a pending DelayAudioAgain so its delayed steps do not reopen input or hide the
            // overlay after the switch to double mode.
            double_toggle.onClick.AddListener(() =>
            {
                if (_co_audio_again != null)
                    StopCoroutine(_co_audio_again);
                _audioAgain.Stop();
                audio_again_btn.interactable = true;
                rowMajorNavi.enabled = true;
                zhezhaoPanel.SetActive(false);
                DoubleBtnClick();
            });

            // Does not switch directly: opens a confirm panel and limits navigation to its OK and
            // NO buttons in one row, with the cursor on NO (index 1).
            single_toggle.onClick.AddListener(() =>
            {
                Navigator.Get("playmode_quitDoubleModePanel").gameObject.SetActive(true);
                rowMajorNavi._targets.Clear();
                rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_quitDoubleModeOK").transform);
                rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_quitDoubleModeNO").transform);
                rowMajorNavi._auto_navi_rows = 1;
                rowMajorNavi.Reload();
                rowMajorNavi.SetPos(rowMajorNavi._targets[1].transform);
            });

            Navigator.Get<Button>("playmode_quitDoubleModeOK").onClick.AddListener(() =>
            {
                Navigator.Get("playmode_quitDoubleModePanel").gameObject.SetActive(false);
                single_toggle.gameObject.SetActive(false);
                double_toggle.gameObject.SetActive(true);
                SingleBtnClick();
            });

            // NO restores navigation for whichever screen is visible: the QR panel (single toggle
            // plus panel child 4) or the three options with replay and single toggle.
            Navigator.Get<Button>("playmode_quitDoubleModeNO").onClick.AddListener(() =>
            {
                Navigator.Get("playmode_quitDoubleModePanel").gameObject.SetActive(false);

                if (erweima_Panel.gameObject.activeSelf)
                {
                    //二维码
                    rowMajorNavi._targets.Clear();
                    rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_single").transform);
                    rowMajorNavi._targets.Add(erweima_Panel.transform.GetChild(4));
                    rowMajorNavi._auto_navi_rows = 2;
                    rowMajorNavi.Reload();
                    rowMajorNavi.SetPos(rowMajorNavi._targets[0].transform);
                }
                else
                {
                    //选项
                    rowMajorNavi._targets.Clear();
                    // Relies on xuanxiang_index_list_Now already holding three entries from an
                    // earlier InitView.
                    for (int i = 0; i < 3; i++)
                    {
                        rowMajorNavi._targets.Add(shou_pos_list[xuanxiang_index_list_Now[i]]);
                    }

                    rowMajorNavi._targets.Add(Navigator.Get<Button>("replay").transform);
                    rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_single").transform);
                    rowMajorNavi._auto_navi_rows = 3;
                    rowMajorNavi.Reload();
                    rowMajorNavi.SetPos(rowMajorNavi._targets[0].transform);
                }
            });

            // Child positions inside the QR panel are fixed: child 0/0 holds the RawImage, child 2
            // the IP Text, and child 4 is the navigable element used elsewhere.
            _image_qrcode = erweima_Panel.transform.GetChild(0).GetChild(0).GetComponent<RawImage>();
            _text_ip = erweima_Panel.transform.GetChild(2).GetComponent<Text>();
        
        
            rowMajorNavi.enabled=false;
            rowMajorNavi.HideCursor(0);
        
            // The dialog's OK action disables replay and navigation first; DelayAudioChuTi,
            // started by SingleBtnClick, reopens them after its audio waits.
            Navigator.Set("dialog_ok", new Action(() =>
            {

                audio_again_btn.interactable = false;
                rowMajorNavi.enabled = false;
                SingleBtnClick();
            }));
        }

        /// <summary>
        /// Keys T and Y run the navigator's "answer" and "error" actions directly, with callbacks
        /// that only log.
        /// </summary>
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.T))
            {
                Navigator.Do("answer", () => { Debug.Log("answer au end"); });
            }

            if (Input.GetKeyDown(KeyCode.Y))
            {
                Navigator.Do("error", () => { Debug.Log("error au end"); });
            }
        }


        /// <summary>
        /// Always reports success; no set-up work happens here.
        /// </summary>
        public bool OnStart()
        {
            return true;
        }

        /// <summary>
        /// Shuffles 0..4 by ordering on a random key per element, e.g. giving [3,0,4,1,2]; the
        /// count is fixed at 5, so the parallel question lists need at least five entries.
        /// </summary>
        public void InitData()
        {
            random_index_list_Now.Clear();

            List<int> temp_index = new List<int>();
            for (int i = 0; i < 5; i++)
            {
                temp_index.Add(i);
            }

            //随机产生5道题
            random_index_list_Now = temp_index.OrderBy(r => Random.value).ToList();
        }

        /// <summary>
        /// Resets all six options to the disabled state, then picks the answer and three options
        /// for the current round; in double mode daan_index and daan_sprite must already have been
        /// set by OnMessaged.
        /// </summary>
        public void InitView()
        {
            for (int i = 0; i < 6; i++)
            {
                xuanxiang_Group.GetChild(i).GetChild(0).gameObject.SetActive(true);
                xuanxiang_Group.GetChild(i).GetComponent<Image>().enabled = false;
                xuanxiang_Group.GetChild(i).GetComponent<Button>().enabled = false;
            }

            false_click = 0;


            if (_person_model == Person_Model.Single_Model)
            {
                // Maps the round through the shuffle: with ti_index 1 and random_index_list_Now
                // [3,0,4,1,2], question 0 is used.
                daan_index = index_tigan_list[random_index_list_Now[ti_index]];
                daan_sprite = sprite_tigan_list[random_index_list_Now[ti_index]];
                tigan_image.GetChild(0).GetChild(0).GetComponent<Image>().sprite = daan_sprite;
                tigan_image.GetChild(0).GetChild(0).GetComponent<Image>().SetNativeSize();
            }


            xuanxiang_index_list_Now.Clear();
            // Example with qian [0,1,2] and hou [3,4,5]: answer 1 gives [1,3,5], answer 3 gives
            // [1,2,3], so the answer comes first when in qian and last when in hou. If daan_index
            // is in neither list, the list stays empty and the indexing below throws.
            if (qian_index_list.Contains(daan_index))
            {
                for (int i = 0; i < qian_index_list.Count; i++)
                {
                    if (qian_index_list[i] == daan_index)
                    {
                        xuanxiang_index_list_Now.Add(daan_index);
                        if (i == 0)
                        {
                            xuanxiang_index_list_Now.Add(hou_index_list[1]);
                            xuanxiang_index_list_Now.Add(hou_index_list[2]);
                        }

                        if (i == 1)
                        {
                            xuanxiang_index_list_Now.Add(hou_index_list[0]);
                            xuanxiang_index_list_Now.Add(hou_index_list[2]);
                        }

                        if (i == 2)
                        {
                            xuanxiang_index_list_Now.Add(hou_index_list[0]);
                            xuanxiang_index_list_Now.Add(hou_index_list[1]);
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < hou_index_list.Count; i++)
                {
                    if (hou_index_list[i] == daan_index)
                    {
                        if (i == 0)
                        {
                            xuanxiang_index_list_Now.Add(qian_index_list[1]);
                            xuanxiang_index_list_Now.Add(qian_index_list[2]);
                        }

                        if (i == 1)
                        {
                            xuanxiang_index_list_Now.Add(qian_index_list[0]);
                            xuanxiang_index_list_Now.Add(qian_index_list[2]);
                        }

                        if (i == 2)
                        {
                            xuanxiang_index_list_Now.Add(qian_index_list[0]);
                            xuanxiang_index_list_Now.Add(qian_index_list[1]);
                        }

                        xuanxiang_index_list_Now.Add(daan_index);
                    }
                }
            }


            //三个选项补充色彩
            for (int i = 0; i < 3; i++)
            {
                // The three chosen children get their Image and Button enabled and their first
                // child hidden; the other three keep the reset state from the loop above.
                xuanxiang_Group.GetChild(xuanxiang_index_list_Now[i]).GetChild(0).gameObject.SetActive(false);
                xuanxiang_Group.GetChild(xuanxiang_index_list_Now[i]).GetComponent<Image>().enabled = true;
                xuanxiang_Group.GetChild(xuanxiang_index_list_Now[i]).GetComponent<Button>().enabled = true;
            }
        }


        public void Double_Model_Init()
        {
        }

        /// <summary>
        /// Single-mode round start: sets three option rows plus replay as cursor targets, shows the
        /// question image, plays _clip_ber, then the question clip, and reopens input with the
        /// cursor on the first option; the waits are fixed and not tied to clip length.
        /// </summary>
        private IEnumerator DelayAudioChuTi()
        {
            //提干音频播放
            rowMajorNavi._targets.Clear();
            for (int i = 0; i < 3; i++)
            {
                rowMajorNavi._targets.Add(shou_pos_list[xuanxiang_index_list_Now[i]]);
            }

            rowMajorNavi._targets.Add(Navigator.Get<Button>("replay").transform);
            rowMajorNavi._auto_navi_rows = 3;
            rowMajorNavi.Reload();

            tigan_image.transform.GetChild(0).gameObject.SetActive(true);


            _audio.clip = _clip_ber;
            _audio.Play();
            yield return new WaitForSeconds(1f);
            audio_again_btn.interactable = false;

            // Loading the question clip into _audioAgain is what lets LaBaBtnClick replay it
            // later.
            _audioAgain.clip = _clip_tigan_list[random_index_list_Now[ti_index]];
            _audioAgain.Play();
            yield return new WaitForSeconds(4f);

            audio_again_btn.interactable = true;

            zhezhaoPanel.SetActive(false);
            rowMajorNavi.enabled = true;
            rowMajorNavi.SetPos(shou_pos_list[xuanxiang_index_list_Now[0]]);
        }

        /// <summary>
        /// The option's GameObject name must parse as an int, which selects the matching texiao
        /// child effect; a non-numeric name makes int.Parse throw.
        /// </summary>
        private IEnumerator DoTrue(GameObject _obj)
        {
            audio_again_btn.interactable = false;

            zhezhaoPanel.SetActive(true);
            rowMajorNavi.enabled = false;
            _audio.clip = _clip_good;
            _audio.Play();
            texiao.SetActive(true);
            texiao.transform.GetChild(int.Parse(_obj.name)).gameObject.SetActive(true);
            _obj.transform.GetChild(0).gameObject.SetActive(true);
            tigan_image.transform.GetChild(0).gameObject.SetActive(false);
            yield return new WaitForSeconds(1.5f);
            texiao.transform.GetChild(int.Parse(_obj.name)).gameObject.SetActive(false);
            yield return new WaitForSeconds(0.5f);


            // The round advances only after the 2 s of feedback, so five correct answers finish
            // the game.
            ti_index++;


            if (ti_index < 5)
            {
                if (_person_model == Person_Model.Single_Model)
                {
                    InitView();
                    Navigator.Register("progressbar").Do("DoShowStar", ti_index);
                    StartCoroutine(DelayAudioChuTi());
                }
                else if (_person_model == Person_Model.Double_Model)
                {
                    // Double mode waits for the next remote pick: buttons are pushed again, the
                    // panel is shown and one more message is accepted.
                    PushButtons();
                    parentPanel.transform.gameObject.SetActive(true);
                    Double_Model_Init();
                    _can_revive_op = Can_Recive_Op.Yes;
                }
            }
            else
            {
                // After the last round the "answer" action runs and its callback moves on via
                // DelayNext.
                Navigator.Do("answer", () => { StartCoroutine(DelayNext()); });
            }
        }

        /// <summary>
        /// Waits one second so the end of the answer action settles before the navigator advances
        /// to the next item.
        /// </summary>
        private IEnumerator DelayNext()
        {
            yield return new WaitForSeconds(1);
            Navigator.Next();
        }

        /// <summary>
        /// Shows wrong-answer feedback; input reopens either after 1.4 s or, from the fourth miss
        /// on, only when the "error" action calls back.
        /// </summary>
        private IEnumerator DoFalse(GameObject _obj)
        {
            zhezhaoPanel.SetActive(true);
            false_click++;
            audio_again_btn.interactable = false;
            yield return new WaitForSeconds(0.4f);
            _audio.clip = _clip_bad;
            _audio.Play();
            tigan_image.transform.GetChild(0).GetComponent<Animator>().SetTrigger("doudong");
            yield return new WaitForSeconds(1f);
            if (false_click > 3)
            {
                audio_again_btn.interactable = false;
                Navigator.Do("error", () =>
                {
                    zhezhaoPanel.SetActive(false);
                    rowMajorNavi.enabled = true;
                    audio_again_btn.interactable = true;
                    Debug.Log("error au end");
                });
            }
            else
            {
                rowMajorNavi.enabled = true;
                zhezhaoPanel.SetActive(false);
                audio_again_btn.interactable = true;
            }
        }

        /// <summary>
        /// 重试一遍的按钮
        /// </summary>
        public void AgainBtnClick()
        {
            StopAllCoroutines();
            for (int i = 0; i < texiao.transform.childCount; i++)
            {
                texiao.transform.GetChild(i).gameObject.SetActive(false);
            }
            ti_index = 0;
            InitData();
            InitView();
            StartCoroutine(DelayAudioChuTi());
        }

        /// <summary>
        /// 再听一遍按钮
        /// </summary>
        public void LaBaBtnClick()
        {
            audio_again_btn.interactable = false;
            rowMajorNavi.enabled = false;
            zhezhaoPanel.SetActive(true);
            _co_audio_again = StartCoroutine(DelayAudioAgain());
        }

        /// <summary>
        /// Replays whatever clip _audioAgain last received, then reopens input after a fixed 4 s.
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
        /// Navigation is disabled at once so a second pick cannot start another feedback coroutine
        /// while this one runs.
        /// </summary>
        public void XuanXiangBtnClick(GameObject _obj)
        {
            rowMajorNavi.enabled = false;
            if (_obj.transform.GetChild(0).GetComponent<Image>().sprite == daan_sprite)
            {
                StartCoroutine(DoTrue(_obj));
            }
            else
            {
                StartCoroutine(DoFalse(_obj));
            }
        }

        /// <summary>
        /// 单机模式下的界面显示
        /// </summary>
        public void SingleBtnClick()
        {
            _person_model = Person_Model.Single_Model;
            _can_revive_op = Can_Recive_Op.No;

            parentPanel.transform.gameObject.SetActive(false);
            rowMajorNavi.enabled = false;
            ti_index = 0;


            InitData();
            InitView();


            rowMajorNavi._targets.Clear();
            for (int i = 0; i < 3; i++)
            {
                rowMajorNavi._targets.Add(shou_pos_list[xuanxiang_index_list_Now[i]]);
            }

            rowMajorNavi._targets.Add(Navigator.Get<Button>("replay").transform);
            rowMajorNavi._auto_navi_rows = 3;
            rowMajorNavi.Reload();

            // Clears the stars before showing star 0 so progress from a previous mode is dropped.
            Navigator.Register("progressbar").Do("DoClearAll");


            erweima_Panel.transform.gameObject.SetActive(false);
            Navigator.Register("progressbar").Do("DoShowStar", 0);


            StartCoroutine(DelayAudioChuTi());
        }

        /// <summary>
        /// 双机模式下的显示
        /// </summary>
        public void DoubleBtnClick()
        {
            _can_revive_op = Can_Recive_Op.Yes;

            single_toggle.gameObject.SetActive(true);
            double_toggle.gameObject.SetActive(false);


            _person_model = Person_Model.Double_Model;
            _can_revive_op = Can_Recive_Op.Yes;

            rowMajorNavi._targets.Clear();
            rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_single").transform);
            rowMajorNavi._targets.Add(erweima_Panel.transform.GetChild(4));
            rowMajorNavi._auto_navi_rows = 2;
            rowMajorNavi.Reload();
            rowMajorNavi.SetPos(rowMajorNavi._targets[0].transform);
            Double_Model_Init();

            Navigator.Register("progressbar").Do("DoClearAll");
            erweima_Panel.transform.gameObject.SetActive(true);


            // PlayerPrefs.GetInt returns 0 when the key is absent; a saved 3 with only two
            // addresses is reset to 0 below.
            _ip_index = PlayerPrefs.GetInt("IP_Index");

            Debug.Log(_ip_index + "__默认ip是第几个");


            string[] _ips = _ews.GetIPs();
            if (_ip_index < 0 || _ip_index > _ips.Length - 1)
            {
                _ip_index = 0;
            }

            _image_qrcode.texture = _ews.GetQRCode(_ips[_ip_index]);
            _text_ip.text = _ips[_ip_index];

            PushButtons();

            // Removing old listeners first keeps repeated switches into double mode from stacking
            // handlers; a null op is treated as a scan and any other value as a pick.
            _ews._simple_handler.RemoveAllListeners();
            _ews._simple_handler.AddListener(op =>
            {
                if (op != null)
                    OnMessaged(op);
                else
                    OnScanSucceed();
            });
        }


        /// <summary>
        /// Double-mode round start: like DelayAudioChuTi but plays _clip_dati and waits 2.5 s
        /// before showing the question, uses clip_index from OnMessaged, and enables navigation 0.5
        /// s after placing the cursor.
        /// </summary>
        private IEnumerator Double_Model_DelayAudioChuTi()
        {
            //提干音频播放


            rowMajorNavi._targets.Clear();
            for (int i = 0; i < 3; i++)
            {
                rowMajorNavi._targets.Add(shou_pos_list[xuanxiang_index_list_Now[i]]);
            }

            rowMajorNavi._targets.Add(Navigator.Get<Button>("replay").transform);
            rowMajorNavi._auto_navi_rows = 3;
            rowMajorNavi.Reload();
            _audio.clip = _clip_dati;
            _audio.Play();
            yield return new WaitForSeconds(2.5f);
            tigan_image.transform.GetChild(0).gameObject.SetActive(true);


            _audio.clip = _clip_ber;
            _audio.Play();
            yield return new WaitForSeconds(1f);
            audio_again_btn.interactable = false;

            _audioAgain.clip = _clip_tigan_list[clip_index];
            _audioAgain.Play();
            yield return new WaitForSeconds(4f);
            audio_again_btn.interactable = true;


            zhezhaoPanel.SetActive(false);
            rowMajorNavi.SetPos(shou_pos_list[xuanxiang_index_list_Now[0]]);

            yield return new WaitForSeconds(0.5f);
            rowMajorNavi.enabled = true;
        }


        /// <summary>
        /// 用于双机切换ip的按钮
        /// </summary>
        public void SwitchIpBtnClick()
        {
            string[] _ips = _ews.GetIPs();
            _ip_index++;
            if (_ip_index > _ips.Length - 1)
            {
                _ip_index = 0;
            }

            _image_qrcode.texture = _ews.GetQRCode(_ips[_ip_index]);
            _text_ip.text = _ips[_ip_index];
            Debug.Log("switch");
            PlayerPrefs.SetInt("IP_Index", _ip_index);
        }


        /// <summary>
        /// 物体移动动画
        /// </summary>
        public void TweenMove(Transform trans, Vector3 v3, float _time)
        {
            Tweener tweener = trans.DOMove(v3, _time);
            tweener.SetEase(Ease.Linear); // 匀速运动
            tweener.SetLoops(1);
            tweener.onComplete = () => { }; // 完成回调
        }

        /// <summary>
        /// Sends five image buttons in the "b4x6" style, each built from _path_blocks[_cands[i]],
        /// so _cands needs at least five valid indices into _path_blocks.
        /// </summary>
        private void PushButtons()
        {
            EmbeddedWebServer.ButtonsConfig bc = new EmbeddedWebServer.ButtonsConfig();
            bc.style = "b4x6";
            bc.buttons = new EmbeddedWebServer.ButtonInfo[5];

            for (int i = 0; i < 5; i++)
            {
                bc.buttons[i] = new EmbeddedWebServer.ButtonInfo();
                bc.buttons[i].type = "image";
                // For a block "x.png" the url is "fangzi/x.png" and the op is "x", the text before
                // the first dot.
                bc.buttons[i].url = string.Format("fangzi/{0}", _path_blocks[_cands[i]]);
                bc.buttons[i].op = _path_blocks[_cands[i]].Split('.')[0];
            }

            _ews.pushEvent(JsonMapper.ToJson(bc));
        }

        /// <summary>
        /// Mode 0 means single and any other value double; the toggle for the active mode is made
        /// non-interactable.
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
        /// Set to Yes by DoubleBtnClick and by DoTrue in double mode, and to No by SingleBtnClick
        /// and after each accepted message.
        /// </summary>
        public Can_Recive_Op _can_revive_op;

        public void OnMessaged(string v)
        {
            //没有报label国标之前禁止发消息
            if (_can_revive_op == Can_Recive_Op.Yes)
            {
                parentPanel.transform.gameObject.SetActive(false);

                // Linear match on the name; with duplicate names the last match wins, and with no
                // match the previous answer and clip_index stay in use.
                for (int i = 0; i < fangzi_name_list.Count; i++)
                {
                    if (fangzi_name_list[i] == v)
                    {
                        clip_index = i;
                        daan_index = index_tigan_list[i];
                        daan_sprite = sprite_tigan_list[i];
                        tigan_image.GetChild(0).GetChild(0).GetComponent<Image>().sprite = daan_sprite;
                        tigan_image.GetChild(0).GetChild(0).GetComponent<Image>().SetNativeSize();
                    }
                }

                InitView();
                // The question image stays hidden until Double_Model_DelayAudioChuTi shows it
                // after its 2.5 s intro.
                tigan_image.transform.GetChild(0).gameObject.SetActive(false);
                StartCoroutine(Double_Model_DelayAudioChuTi());


                Navigator.Register("progressbar").Do("DoShowStar", ti_index);
                Debug.Log(v + "发回来的是啥");
                // Later messages are ignored until this round is answered correctly.
                _can_revive_op = Can_Recive_Op.No;
            }
        }

        /// <summary>
        /// Handles a successful scan: hides the QR panel, resets to round 0 and shows the panel
        /// while waiting for the first remote pick; navigation stays disabled until that round's
        /// audio finishes.
        /// </summary>
        public void OnScanSucceed()
        {
            erweima_Panel.transform.gameObject.SetActive(false);
            ti_index = 0;
            Navigator.Register("progressbar").Do("DoShowStar", 0);

            // Targets come from the xuanxiang_index_list_Now of an earlier InitView; OnMessaged
            // later rebuilds the list and the targets for the actual round.
            rowMajorNavi._targets.Clear();
            for (int i = 0; i < 3; i++)
            {
                rowMajorNavi._targets.Add(shou_pos_list[xuanxiang_index_list_Now[i]]);
            }

            rowMajorNavi._targets.Add(Navigator.Get<Button>("replay").transform);
            rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_single").transform);
            rowMajorNavi._auto_navi_rows = 2;
            rowMajorNavi.Reload();

            rowMajorNavi.enabled = false;

            parentPanel.transform.gameObject.SetActive(true);
            PushButtons();
        }

        /// <summary>
        /// Question index chosen by OnMessaged and read by Double_Model_DelayAudioChuTi to pick the
        /// question clip.
        /// </summary>
        public int clip_index = 0;
        public List<int> _cands = new List<int>();
        public string[] _path_blocks;
        public AudioSource _audio;
        private Coroutine _co_audio_again;
    }
}
