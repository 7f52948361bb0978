/*
 * Runs a five-round toy-car arithmetic game. Each round builds a sum that needs a carry or a
 * difference that needs a borrow, shows the answer among three numbered options, and on a correct
 * pick drives the car off before the next round. Single mode starts a round straight away. Double
 * mode goes through an embedded web server whose QR code is scanned: a null op from the server
 * counts as the scan, and any other op is a car choice that starts the round. InitData must run
 * before InitView, because the options are built around daan_index. Every mode switch rebuilds the
 * cursor navigator's target list before reloading it.
 */
using DG.Tweening;
using JsonMapper_1_0;
using OTTUtils_1_0;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


namespace OTT_Huishouwanjuche_1_0
{
    public class HSWJC_Controller : MonoBehaviour, PlayMode.DoubleMode
    {
        /// <summary>
        /// Gate for server messages: Yes only while a double-mode round is waiting for a car
        /// choice, so OnMessaged ignores repeated or late messages.
        /// </summary>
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

        /// <summary>
        /// Set by SingleBtnClick or DoubleBtnClick; DoTrue reads it to decide whether the next
        /// round starts at once or waits for a remote car choice.
        /// </summary>
        public Person_Model _person_model;
        //玩具车图片
        public List<int> xuanxiang_index_list_Now = new List<int>();
        public List<int> random_index_list_Now = new List<int>();
        /// <summary>
        /// Cars the remote side can pick; OnMessaged uses the entry whose sprite name equals the
        /// received op string.
        /// </summary>
        public List<Sprite> wanjuche_sprite_list = new List<Sprite>();

        /// <summary>
        /// Indices into _path_blocks for the four buttons PushButtons sends; it needs at least four
        /// entries, each a valid index.
        /// </summary>
        public List<int> _cands = new List<int>();

        /// <summary>
        /// File names served under the wanjuche folder; the part before the first dot is the op a
        /// remote button sends back.
        /// </summary>
        public string[] _path_blocks;

        EmbeddedWebServer _ews;
        RawImage _image_qrcode;
        Text _text_ip;
        /// <summary>
        /// Which server address the QR code shows; it is kept between sessions under the IP_Index
        /// preference.
        /// </summary>
        int _ip_index;
        //通用axn_navi
        public RowMajorNavi rowMajorNavi;
        Transform shou_image_new;
        Button single_toggle, double_toggle, audio_again_btn;
        /// <summary>
        /// Cursor targets for the three answer options; every navigation setup reads entries 0 to
        /// 2, so the list needs at least three.
        /// </summary>
        public List<Transform> shou_pos_list = new List<Transform>();
        //二维码界面，玩家操作界面
        QRCodePanel erweima_Panel;
        ParentPanel parentPanel;
        //手模型合集
        public Transform shou_model_group;
        //C.传入参数 int ti_index   传出参数 int false_click,int daan_index 
        public int ti_index = 0;
        /// <summary>
        /// Wrong picks in the current round, reset by InitView; DoFalse plays the error feedback
        /// once this passes 3.
        /// </summary>
        public int false_click = 0;
        //供B使用的答案
        public int daan_index;

        string tigan_str = "";
        private int left_index, right_index;
        private int random_index;
       
        //题干音频clip
        public AudioSource _audio;
        public AudioClip _clip_kecha, _clip_good, _clip_bad, _clip_didi, _clip_da, _clip_zaishishi, _clip_nizhenbang, _clip_ber, _clip_kache, _clip_dati;
        //Single_Person_Model
        public Transform person_Model, xuanxiang_Group, che_Image, che_start_pos, che_end_pos;
        //答案特效
        public GameObject texiao, zhezhaoPanel;
        public Text daan_text;
        public int total_ti_index = 5;

        /// <summary>
        /// Looks up the shared play-mode widgets by name and wires the mode buttons and the
        /// quit-double-mode confirmation. It leaves the cursor disabled and hidden until a mode is
        /// chosen.
        /// </summary>
        private void Start()
        {

            Navigator.Do("AttachCursorNavi", rowMajorNavi, null);
            //星星胖子初始化
            Navigator.Register("progressbar").Do("DoClearAll");
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);
            //获取进入DoubleMode模式下的组件
            _ews = Navigator.Get<EmbeddedWebServer>("playmode_ews");
            single_toggle = Navigator.Get<Button>("playmode_single");
            double_toggle = Navigator.Get<Button>("playmode_double");
            erweima_Panel = Navigator.Get<QRCodePanel>("playmode_QRCodePanel");
            parentPanel = Navigator.Get<ParentPanel>("playmode_parentPanel");

            double_toggle.onClick.AddListener(() =>
            {
                DoubleBtnClick();
            });
            // Leaving double mode asks for confirmation first: the navigator is narrowed to OK and
            // NO in one row, with the cursor on NO.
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
            // NO restores the cursor targets. If the QR screen is still showing, its targets come
            // back; otherwise the targets are the three choices plus the single-mode button.
            Navigator.Get<Button>("playmode_quitDoubleModeNO").onClick.AddListener(() =>
            {
                Navigator.Get("playmode_quitDoubleModePanel").gameObject.SetActive(false);
                if (erweima_Panel.gameObject.activeSelf == true)
                {
                    rowMajorNavi._targets.Clear();
                    rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_single").transform);
                    rowMajorNavi._targets.Add(erweima_Panel.transform.GetChild(4).transform);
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
                    rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_single").transform);
                    rowMajorNavi._auto_navi_rows = 2;
                    rowMajorNavi.Reload();
                    rowMajorNavi.SetPos(rowMajorNavi._targets[0].transform);
                }
            });

            // The QR image and address text are found by child position inside the QR panel, so
            // reordering its children breaks these lookups.
            _image_qrcode = erweima_Panel.transform.GetChild(0).GetChild(0).GetComponent<RawImage>();
            _text_ip = erweima_Panel.transform.GetChild(2).GetComponent<Text>();
            //答题前禁止扫描器移动，等答题
            rowMajorNavi.enabled = false;
            rowMajorNavi.HideCursor();

            // When the shared dialog_ok action fires, the game starts in single mode.
            Navigator.Set("dialog_ok", new System.Action(() => {
                rowMajorNavi.enabled = false;
                SingleBtnClick();
            }));
        }


        /// <summary>
        /// T and Y play the shared correct and wrong feedback directly and only log when it ends;
        /// no game state changes.
        /// </summary>
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.T))
            {
                Navigator.Do("answer", new System.Action(() => {
                    Debug.Log("answer au end");
                }));
            }
            if (Input.GetKeyDown(KeyCode.Y))
            {
                Navigator.Do("error", new System.Action(() => {
                    Debug.Log("error au end");
                }));
            }

        }

        public bool OnStart()
        {

            return true;
        }

        /// <summary>
        /// Picks addition or subtraction with equal chance. Every operand stays a single digit
        /// except the minuend, so each sum needs a carry and each difference a borrow.
        /// </summary>
        public void InitData()
        {
            //初始化topBanner的选项
            random_index = UnityEngine.Random.Range(0, 2);

            if (random_index == 0)
            {
                // The answer is 11 to 18. Choosing a above the answer's units digit keeps b below
                // 10: for 13, a is 4 to 9, so a=7 gives b=6 and the text 6+7=.
                daan_index = UnityEngine.Random.Range(11, 19);
                int a = UnityEngine.Random.Range(daan_index % 10 + 1, 10);
                int b = daan_index - a;
                left_index = b;
                right_index = a;
                che_Image.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = left_index.ToString() + "+" + right_index.ToString() + "=";
            }
            else
            {
                // The minuend is 10 to 18, and b above its units digit forces a borrow and keeps
                // the answer between 1 and 9: 14 allows b from 5 to 9, so b=8 gives 14-8= with
                // answer 6.
                int a = UnityEngine.Random.Range(10, 19);
                int b = UnityEngine.Random.Range(a % 10 + 1, 10);
 
                daan_index = a - b;
                left_index = a;
                right_index = b;
                che_Image.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = left_index.ToString() + "-" + right_index.ToString() + "=";

            }
        }

        /// <summary>
        /// Resets the options, car and wrong-pick count for a new round, then fills the three
        /// option labels from daan_index, so it must follow InitData.
        /// </summary>
        public void InitView()
        {
            //题干初始化
            daan_text.text = "?";
            daan_text.gameObject.SetActive(false);
            //玩具车选项初始化
            for (int i = 0; i < 3; i++)
            {
                xuanxiang_Group.GetChild(i).GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                xuanxiang_Group.GetChild(i).GetChild(0).gameObject.SetActive(true);
                // The option's own Image is the highlight that DoTrue turns on, so it starts
                // hidden.
                xuanxiang_Group.GetChild(i).GetComponent<Image>().enabled = false;
                xuanxiang_Group.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = "";
            }
            che_Image.GetChild(0).GetChild(0).gameObject.SetActive(true);
            //车restart到起点
            che_Image.transform.position = che_start_pos.position;
            //清空记录答错的数量
            false_click = 0;
            //选项规则
            List<int> _index_List = new List<int> { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20 };
            // Distractors come from 0 to 20 with the answer removed, so the three options are
            // always distinct; the second shuffle hides the answer's position.
            _index_List.Remove(daan_index);
            List<int> _random_List = _index_List.OrderBy(r => Random.value).ToList();
            List<int> end_list = new List<int>();
            for (int i = 0; i < 2; i++)
            {
                end_list.Add(_random_List[i]);
            }

            end_list.Add(daan_index);
            xuanxiang_index_list_Now =  end_list.OrderBy(r => Random.value).ToList();
            for (int i = 0; i < 3; i++)
            {
                xuanxiang_Group.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = xuanxiang_index_list_Now[i].ToString();
            }
        }

        /// <summary>
        /// Does the same option and car reset as InitView, but leaves the labels empty and draws no
        /// question, for the wait between double-mode rounds.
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
            //车restart到起点
            che_Image.transform.position = che_start_pos.position;
        }


        /// <summary>
        /// Single-mode round intro: shows the '?' placeholder and plays the prompt clip, then after
        /// half a second lifts the cover panel and puts the cursor on the first option.
        /// </summary>
        IEnumerator DelayAudioChuTi()
        {
            daan_text.text = "?";
            daan_text.gameObject.SetActive(true);
            //播放题目的音频
            _audio.clip = _clip_ber;
            _audio.Play();
            yield return new WaitForSeconds(0.5f);
            zhezhaoPanel.SetActive(false);
            rowMajorNavi.enabled = true;
            rowMajorNavi.SetPos(shou_pos_list[0]);
        }

        /// <summary>
        /// Correct-answer sequence of about 4.5 seconds: highlight the option, reveal the answer,
        /// drive the car to the end point. Then it either starts the next round or, after the
        /// fifth, plays the shared answer feedback and moves on.
        /// </summary>
        IEnumerator DoTrue(GameObject _obj)
        {

            zhezhaoPanel.SetActive(true);
            rowMajorNavi.enabled = false;
            _audio.clip = _clip_good;
            _audio.Play();
            texiao.SetActive(true);
            _obj.transform.parent.GetComponent<Image>().enabled = true;
            yield return new WaitForSeconds(1.5f);
            daan_text.text = daan_index.ToString();
            // Turning the label off and on again makes Unity rerun its enable callbacks on that
            // object.
            daan_text.gameObject.SetActive(false);
            daan_text.gameObject.SetActive(true);
            _audio.clip = _clip_ber;
            _audio.Play();
            yield return new WaitForSeconds(0.5f);
            che_Image.GetChild(0).GetChild(0).gameObject.SetActive(true);
            yield return new WaitForSeconds(1f);
            TweenMove(che_Image.transform, che_end_pos.position, 1);//开车
            _audio.clip = _clip_kache;
            _audio.Play();
            yield return new WaitForSeconds(1);
            _audio.Stop();
            texiao.SetActive(false);
            yield return new WaitForSeconds(0.5f);
            ti_index++;
            // The round count is fixed here: ti_index runs from 0 to 4.
            if (ti_index < 5)
            {
                if (_person_model == Person_Model.Single_Model)
                {
                    InitData();
                    InitView();
                    Navigator.Register("progressbar").Do("DoShowStar", ti_index);
                    StartCoroutine(DelayAudioChuTi());
                }
                else
                {
                    // Double mode resends the car buttons, shows the waiting panel and reopens the
                    // gate, so the next round starts only when OnMessaged receives a choice.
                    PushButtons();
                    parentPanel.transform.gameObject.SetActive(true);
                    Double_Model_Init();
                    _can_revive_op = Can_Recive_Op.Yes;
                }
            }
            else
            {
                // Navigator.Next runs one second after the shared answer feedback reports that it
                // has ended.
                Navigator.Do("answer", new System.Action(() => {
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
        /// Blocks input for a second while the option shakes. false_click is reset only by
        /// InitView, so from the fourth wrong pick in a round onward, input comes back only after
        /// the shared error feedback finishes.
        /// </summary>
        IEnumerator DoFalse(GameObject _obj)
        {

            zhezhaoPanel.SetActive(true);
            false_click++;
            _audio.clip = _clip_bad;
            _audio.Play();
            _obj.transform.parent.GetComponent<Animator>().SetTrigger("doudong");
            yield return new WaitForSeconds(1f);
            if (false_click > 3)
            {
                Navigator.Do("error", new System.Action(() =>
                {
                    zhezhaoPanel.SetActive(false);
                    rowMajorNavi.enabled = true;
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
        /// Stopping all coroutines first cancels any pending DoTrue, DoFalse or intro sequence
        /// before the game restarts at round 0.
        /// </summary>
        public void AgainBtnClick()
        {
            StopAllCoroutines();
            texiao.SetActive(false);
            ti_index = 0;
            InitData();
            InitView();
            StartCoroutine(DelayAudioChuTi());
        }

        /// <summary>
        /// Keeps the cursor disabled for about 4.4 seconds in total, then enables it again.
        /// </summary>
        public void LaBaBtnClick()
        {
            rowMajorNavi.enabled = false;
            StartCoroutine(DelayAudioAgain());
        }
        IEnumerator DelayAudioAgain()
        {
            yield return new WaitForSeconds(0.4f);
            rowMajorNavi.enabled = false;
            yield return new WaitForSeconds(4f);
            rowMajorNavi.enabled = true;
        }


        /// <summary>
        /// A pick is right when the text of _obj's first child equals daan_index as a string.
        /// Navigation stays off until the follow-up sequence turns it back on.
        /// </summary>
        public void XuanXiangBtnClick(GameObject _obj)
        {

            rowMajorNavi.enabled = false;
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
        /// Closes the double-mode panel and the message gate, limits the cursor to the three
        /// options, clears the stars, then draws and presents a question.
        /// </summary>
        public void SingleBtnClick()
        {
            _person_model = Person_Model.Single_Model;
            _can_revive_op = Can_Recive_Op.No;
            parentPanel.transform.gameObject.SetActive(false);
            rowMajorNavi.enabled = false;
            rowMajorNavi._targets.Clear();
            for (int i = 0; i < 3; i++)
            {
                rowMajorNavi._targets.Add(shou_pos_list[i].transform);
            }
            rowMajorNavi._auto_navi_rows = 2;
            rowMajorNavi.Reload();
            //清除星星
            Navigator.Register("progressbar").Do("DoClearAll");
            //关闭二维码选择界面
            erweima_Panel.transform.gameObject.SetActive(false);
            //星星胖子初始化
            Navigator.Register("progressbar").Do("DoShowStar", 0);
            //赋值
            InitData();
            InitView();
            StartCoroutine(DelayAudioChuTi());
        }

        /// <summary>
        /// Shows the QR code for the saved address and pushes the car buttons. It also replaces the
        /// server handler, so a null op means the scan succeeded and any other op is a car choice.
        /// </summary>
        public void DoubleBtnClick()
        {
            _can_revive_op = Can_Recive_Op.Yes;
            single_toggle.gameObject.SetActive(true);
            double_toggle.gameObject.SetActive(false);
            _person_model = Person_Model.Double_Model;
            rowMajorNavi._targets.Clear();
            rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_single").transform);
            rowMajorNavi._targets.Add(erweima_Panel.transform.GetChild(4).transform);
            rowMajorNavi._auto_navi_rows = 2;
            rowMajorNavi.Reload();
            rowMajorNavi.SetPos(rowMajorNavi._targets[0].transform);
            //背景初始化
            Double_Model_Init();
            //清除星星
            Navigator.Register("progressbar").Do("DoClearAll");
            //开启二维码选择界面
            erweima_Panel.transform.gameObject.SetActive(true);

            //切换IP
            _ip_index = PlayerPrefs.GetInt("IP_Index");
            Debug.Log(_ip_index + "__默认ip是第几个");

            string[] ips = _ews.GetIPs();
            // A saved index outside the current address list falls back to the first address; for
            // example, 3 with two addresses becomes 0.
            if (_ip_index < 0 || _ip_index > (ips.Length - 1))
            {
                _ip_index = 0;
            }
            _image_qrcode.texture = _ews.GetQRCode(ips[_ip_index]);
            _text_ip.text = ips[_ip_index];
            PushButtons();

            // Clearing the listeners first means repeated switches into double mode leave only
            // this one handler.
            _ews._simple_handler.RemoveAllListeners();
            _ews._simple_handler.AddListener((string op) =>
            {
                if (op == null)
                    OnScanSucceed();
                else
                    OnMessaged(op);
            });
        }


        /// <summary>
        /// Double-mode intro: plays the start clip for 2.5 seconds, then follows DelayAudioChuTi's
        /// steps. The cursor is enabled half a second after it is positioned.
        /// </summary>
        IEnumerator Double_Model_DelayAudioChuTi()
        {
            //播放开始答题语音
            _audio.clip = _clip_dati;
            _audio.Play();
            yield return new WaitForSeconds(2.5f);
            daan_text.text = "?";
            daan_text.gameObject.SetActive(true);
            //播放题目的音频
            _audio.clip = _clip_ber;
            _audio.Play();
            yield return new WaitForSeconds(0.5f);
            zhezhaoPanel.SetActive(false);
            rowMajorNavi.SetPos(shou_pos_list[0]);
            yield return new WaitForSeconds(0.5f);
            rowMajorNavi.enabled = true;
        }

        /// <summary>
        /// Moves to the next server address, wrapping to 0 after the last, and saves the choice for
        /// the next DoubleBtnClick.
        /// </summary>
        public void SwitchIpBtnClick()
        {
            string[] ips = _ews.GetIPs();

            _ip_index++;
            if (_ip_index > (ips.Length - 1))
            {
                _ip_index = 0;
            }
            _image_qrcode.texture = _ews.GetQRCode(ips[_ip_index]);
            _text_ip.text = ips[_ip_index];
            Debug.Log("switch");
            //将_ip_index赋值给ip_index
            PlayerPrefs.SetInt("IP_Index", _ip_index);
        }

        /// <summary>
        /// Linear, single-run DOTween move to v3 over _time seconds; the completion callback does
        /// nothing.
        /// </summary>
        public void TweenMove(Transform trans, Vector3 v3, float _time)
        {
            Tweener temp = trans.DOMove(v3, _time);
            temp.SetEase(Ease.Linear);
            temp.SetLoops(1);
            temp.onComplete = () =>
            {
            };
        }

        /// <summary>
        /// Sends four image buttons in the b4x6 style. For an entry named x.png, the button loads
        /// wanjuche/x.png and sends back op x, which OnMessaged matches against sprite names.
        /// </summary>
        void PushButtons()
        {
            var config = new EmbeddedWebServer.ButtonsConfig();
            config.style = "b4x6";
            config.buttons = new EmbeddedWebServer.ButtonInfo[4];
            for (int i = 0; i < 4; i++)
            {
                config.buttons[i] = new EmbeddedWebServer.ButtonInfo();
                config.buttons[i].type = "image";
                config.buttons[i].url = string.Format("wanjuche/{0}", _path_blocks[_cands[i]]);
                config.buttons[i].op = _path_blocks[_cands[i]].Split('.')[0];
            }
            _ews.pushEvent(JsonMapper.ToJson(config));
        }

        /// <summary>
        /// 0 selects single mode and anything else double mode; the button for the active mode is
        /// made non-interactable.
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
        /// Opened by DoubleBtnClick and after each double-mode correct answer; closed by
        /// SingleBtnClick and by the first accepted message.
        /// </summary>
        public Can_Recive_Op _can_revive_op;

        /// <summary>
        /// If no sprite name matches, the car keeps its current sprite and the round still starts.
        /// </summary>
        public void OnMessaged(string v)
        {
            if (_can_revive_op == Can_Recive_Op.Yes)
            {
                for (int i = 0; i < wanjuche_sprite_list.Count; i++)
                {
                    if (wanjuche_sprite_list[i].name == v)
                    {
                        // SetNativeSize resizes the car to the chosen sprite's own pixel size.
                        che_Image.GetComponent<Image>().sprite = wanjuche_sprite_list[i];
                        che_Image.GetComponent<Image>().SetNativeSize();
                    }
                }
                parentPanel.transform.gameObject.SetActive(false);
                InitData();
                InitView();
                StartCoroutine(Double_Model_DelayAudioChuTi());

                Navigator.Register("progressbar").Do("DoShowStar", ti_index);
                _can_revive_op = Can_Recive_Op.No;
            }
        }

        /// <summary>
        /// After the scan, the game restarts at round 0 and waits, with the cursor disabled, for
        /// the remote car choice; the targets are the three options plus the single-mode button.
        /// </summary>
        public void OnScanSucceed()
        {
            erweima_Panel.transform.gameObject.SetActive(false);
            ti_index = 0;
            //星星清零瞬间重置
            Navigator.Register("progressbar").Do("DoShowStar", 0);
            //扫码结束后，光标移动到答案区域
            rowMajorNavi._targets.Clear();
            for (int i = 0; i < 3; i++)
            {
                rowMajorNavi._targets.Add(shou_pos_list[i].transform);
            }
            rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_single").transform);
            rowMajorNavi._auto_navi_rows = 2;
            rowMajorNavi.Reload();
            rowMajorNavi.enabled = false;
            //开启控制面板
            parentPanel.transform.gameObject.SetActive(true);
            PushButtons();
        }
    }
}
