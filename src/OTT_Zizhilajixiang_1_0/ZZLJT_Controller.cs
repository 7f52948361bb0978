/*
 * Runs an arithmetic choice game. A text under che_Image shows an equation such as 2+5-3=?, three
 * option slots in xuanxiang_Group show candidate numbers, and choosing the slot with the result
 * plays feedback and moves on, for five rounds tracked on the "progressbar" navigator. Single mode
 * picks a random sprite pair and starts each round itself. Double mode shows a QR code for the
 * EmbeddedWebServer, waits for a scan, pushes three image buttons to the phone, and starts a round
 * when a button op arrives. Shared fields (daan_index, random_index, ti_index, false_click,
 * _can_revive_op) link the round builders InitData/InitView to the handlers DoTrue/DoFalse.
 * rowMajorNavi's target list is rebuilt at every screen change, and the navigator is disabled
 * while feedback coroutines run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Linq;
using OTTUtils_1_0;
using JsonMapper_1_0;
namespace OTT_Zizhilajixiang_1_0
{
    public class ZZLJT_Controller : MonoBehaviour,PlayMode.DoubleMode
    {
        /// <summary>
        /// Decides what DoTrue does after a correct answer below the last round: single mode builds
        /// the next round at once, double mode waits for a phone op.
        /// </summary>
        public Person_Model _person_model;
        /// <summary>
        /// File names of the images offered to the phone, indexed through _cands in PushButtons.
        /// </summary>
        public string[] _path_blocks;
        EmbeddedWebServer _ews;
        RawImage _image_qrcode;
        Text _text_ip;
        /// <summary>
        /// Index into the server's IP list, restored from and saved to the "IP_Index" PlayerPrefs
        /// key.
        /// </summary>
        int _ip_index;
        public RowMajorNavi rowMajorNavi;

        /// <summary>
        /// The three distinct option values, in display order, written into the slot texts by
        /// InitView.
        /// </summary>
        public List<int> xuanxiang_index_list_Now = new List<int>();
        public List<int> random_index_list_Now = new List<int>();
        Transform shou_image_new;
        Button single_toggle;
        Button double_toggle;
        QRCodePanel erweima_Panel;
        ParentPanel parentPanel;
        /// <summary>
        /// Index-paired with gaizi_sprite_list: entry i of each list is used together. InitData
        /// needs at least three entries in each list.
        /// </summary>
        public List<Sprite> lajitong_sprite_list = new List<Sprite>();
        public List<Sprite> gaizi_sprite_list = new List<Sprite>();
        public Transform shou_model_group;

        public int total_ti_index = 5;
        /// <summary>
        /// Count of rounds answered correctly in the current run. DoTrue ends the run when it
        /// reaches 5.
        /// </summary>
        public int ti_index = 0;
        /// <summary>
        /// Wrong picks in the current round. InitView resets it, and DoFalse raises the "error"
        /// action on the fourth.
        /// </summary>
        public int false_click = 0;
        /// <summary>
        /// Correct result of the current equation, 0 to 10. The lid texts are compared against its
        /// string form.
        /// </summary>
        public int daan_index = 0;
        /// <summary>
        /// Operands shown in the equation. Their meaning depends on random_index (see InitView).
        /// </summary>
        int left_index, middle_index, right_index;
        public AudioSource _audio;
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
        public List<int> _cands = new List<int>();
        public Transform person_Model;
        public Transform xuanxiang_Group;
        public Transform che_Image;
        public Transform che_start_pos;
        public Transform che_end_pos;
        public GameObject texiao;
        public GameObject zhezhaoPanel;
        /// <summary>
        /// Navigation targets for the three option slots. Entry 0 is where the cursor lands when a
        /// round opens.
        /// </summary>
        public List<Transform> shou_pos_list = new List<Transform>();
        /// <summary>
        /// Chooses the equation form (0: a+b-c, 1: a-b+c). DoTrue reads it again to rewrite the
        /// same equation with its result.
        /// </summary>
        int random_index;
        /// <summary>
        /// World position a correctly chosen lid is tweened to.
        /// </summary>
        public Transform gaizi_pos;

        /// <summary>
        /// Gate for phone ops in double mode. OnMessaged acts only while this is Yes, so one op
        /// starts at most one round.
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
        public Can_Recive_Op _can_revive_op;

        void Start()
        {
            // The navigator starts disabled with a hidden cursor (see the end of Start). Input
            // arrives only after a mode start enables it.
            Navigator.Do("AttachCursorNavi", rowMajorNavi, null);
            Navigator.Register("progressbar").Do("DoClearAll");
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);

            _ews = Navigator.Get<EmbeddedWebServer>("playmode_ews");
            single_toggle = Navigator.Get<Button>("playmode_single");
            double_toggle = Navigator.Get<Button>("playmode_double");
            erweima_Panel = Navigator.Get<OTTUtils_1_0.QRCodePanel>("playmode_QRCodePanel");
            parentPanel = Navigator.Get<OTTUtils_1_0.ParentPanel>("playmode_parentPanel");
            double_toggle.onClick.AddListener(() => {
                DoubleBtnClick();
            });

            single_toggle.onClick.AddListener(() => {
                // The single toggle is visible only in double mode and asks for confirmation
                // first. The dialog's two buttons become the only targets, in one row, with the
                // cursor on the "NO" button so an accidental confirm does not leave double mode.
                Navigator.Get("playmode_quitDoubleModePanel").gameObject.SetActive(true);
                rowMajorNavi._targets.Clear();
                rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_quitDoubleModeOK").transform);
                rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_quitDoubleModeNO").transform);
                rowMajorNavi._auto_navi_rows = 1;
                rowMajorNavi.Reload();
                rowMajorNavi.SetPos(rowMajorNavi._targets[1].transform);
            });
            // Confirming swaps the toggles back and restarts in single mode from round 0.
            Navigator.Get<Button>("playmode_quitDoubleModeOK").onClick.AddListener(() => {
                Navigator.Get("playmode_quitDoubleModePanel").gameObject.SetActive(false);
                single_toggle.gameObject.SetActive(false);
                double_toggle.gameObject.SetActive(true);
                SingleBtnClick();
            });
            Navigator.Get<Button>("playmode_quitDoubleModeNO").onClick.AddListener(() => {
                Navigator.Get("playmode_quitDoubleModePanel").gameObject.SetActive(false);
                // Restores the navigation set that was active before the quit dialog opened. That
                // is the QR screen if it is showing, otherwise the three lids plus the single-mode
                // button.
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
            // The panel's layout is read by child index: child 0/0 holds the QR image, child 2 the
            // IP text, and child 4 is used as a navigation target in double mode.
            _image_qrcode = erweima_Panel.transform.GetChild(0).GetChild(0).GetComponent<RawImage>();
            _text_ip = erweima_Panel.transform.GetChild(2).GetComponent<Text>();
            rowMajorNavi.enabled = false;
            rowMajorNavi.HideCursor(0);
            // Registers a handler under "dialog_ok" that starts single mode. It is the path into
            // play from the disabled state left at the end of Start.
            Navigator.Set("dialog_ok", delegate ()
            {
                rowMajorNavi.enabled = false;
                SingleBtnClick();
            });
        }
        void Update()
        {
            // Keys T and Y fire the navigator's "answer" and "error" actions directly, outside the
            // round flow. Their callbacks only log.
            if (Input.GetKeyDown(KeyCode.T))
            {
                Navigator.Do("answer", () =>
                {
                    Debug.Log("answer au end");
                });
            }
            if (Input.GetKeyDown(KeyCode.Y))
            {
                Navigator.Do("error", () =>
                {
                    Debug.Log("error au end");
                });
            }
        }
        public bool OnStart()
        {
            return true;
        }

        /// <summary>
        /// Picks one of the first three sprite pairs and applies it to che_Image and to all three
        /// lids, so the truck and lids always match.
        /// </summary>
        public void InitData()
        {
            int lajitong_index = UnityEngine.Random.Range(0, 3);
            che_Image.GetComponent<Image>().sprite = lajitong_sprite_list[lajitong_index];
            for (int i = 0; i < 3; i++)
            {
                xuanxiang_Group.GetChild(i).GetChild(0).GetComponent<Image>().sprite = gaizi_sprite_list[lajitong_index];
                xuanxiang_Group.GetChild(i).GetChild(0).GetComponent<Image>().SetNativeSize();
            }
        }

        public void InitView()
        {
            // Random.Range with ints excludes the upper bound, so the result is 0..10.
            daan_index = UnityEngine.Random.Range(0, 11);
            random_index = UnityEngine.Random.Range(0, 2);
            if (random_index == 0)
            {
                // Form a+b-c: k is 0..10-daan and p is 0..k+daan, so t=daan+k-p stays in 0..10 and
                // the partial sum t+p=daan+k never exceeds 10. Example: daan 4, k 3, p 5 gives t 2
                // and "2+5-3=?", which is 4.
                int k = UnityEngine.Random.Range(0, 11 - daan_index);
                int p = UnityEngine.Random.Range(0, k + daan_index + 1);
                int t = daan_index + k - p;
                left_index = t;
                middle_index = p;
                right_index = k;
                che_Image.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = left_index + "+" + middle_index + "-" + right_index + "=?";
            }
            else
            {
                // Form a-b+c: k_ is 0..daan and p_ is daan-k_..10, so t_=p_-daan+k_ is 0..p_ and
                // p_-t_ never goes negative. Example: daan 4, k_ 1, p_ 7 gives t_ 4 and "7-4+1=?",
                // which is 4.
                int k_ = UnityEngine.Random.Range(0, daan_index + 1);
                int p_ = UnityEngine.Random.Range(daan_index - k_, 11);
                int t_ = p_ - daan_index + k_;
                left_index = p_;
                middle_index = t_;
                right_index = k_;
                che_Image.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = left_index + "-" + middle_index + "+" + right_index + "=?";
            }
            che_Image.GetChild(0).gameObject.SetActive(true);

            for (int i = 0; i < 3; i++)
            {
                xuanxiang_Group.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(true);
                xuanxiang_Group.GetChild(i).GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            }

            // Resets each slot for a new round: the lid goes back to its origin and is shown, the
            // slot's own image is hidden, and the text is cleared before the values below are
            // written.
            for (int i = 0; i < 3; i++)
            {
                xuanxiang_Group.GetChild(i).GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                xuanxiang_Group.GetChild(i).GetChild(0).gameObject.SetActive(true);
                xuanxiang_Group.GetChild(i).GetComponent<Image>().enabled = false;
                xuanxiang_Group.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = "";
            }
            che_Image.GetChild(0).GetChild(0).gameObject.SetActive(true);
            che_Image.transform.position = che_start_pos.position;
            // The wrong-pick count is per round, so DoFalse's limit restarts here.
            false_click = 0;
            List<int> no_Daan_index_list;
            no_Daan_index_list = new List<int>();
            // Distractors come from 0..10 without the answer. Shuffling and taking the first two
            // makes them distinct from each other and from the answer, and a second shuffle places
            // the answer at a random slot.
            for (int i = 0; i < 11; i++)
            {
                no_Daan_index_list.Add(i);
            }
            no_Daan_index_list.Remove(daan_index);
            List<int> xuanxiang_index_list;
            xuanxiang_index_list = no_Daan_index_list.OrderBy(r => UnityEngine.Random.value).ToList();
            List<int> xuanxiang_segment;
            xuanxiang_segment = new List<int>();
            for (int i = 0; i < 2; i++)
            {
                xuanxiang_segment.Add(xuanxiang_index_list[i]);
            }
            xuanxiang_segment.Add(daan_index);
            xuanxiang_index_list_Now = xuanxiang_segment.OrderBy(r => UnityEngine.Random.value).ToList();
            for (int i = 0; i < 3; i++)
            {
                xuanxiang_Group.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = xuanxiang_index_list_Now[i].ToString();
            }
        }
        /// <summary>
        /// Resets the slots for the waiting state in double mode without drawing an equation.
        /// OnMessaged calls InitView later.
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
            che_Image.transform.position = che_start_pos.position;
        }

        /// <summary>
        /// After 0.3 s removes the input mask, enables the navigator and puts the cursor on the
        /// first slot.
        /// </summary>
        IEnumerator DelayAudioChuTi()
        {
            yield return new WaitForSeconds(0.3f);
            zhezhaoPanel.SetActive(false);
            rowMajorNavi.enabled = true;
            rowMajorNavi.SetPos(shou_pos_list[0]);
        }
        /// <summary>
        /// _obj is the clicked lid, and its child 0 is the number text. The lid is tweened to
        /// gaizi_pos while the solved equation and effect show. After 3 s in total the round
        /// counter advances.
        /// </summary>
        IEnumerator DoTrue(GameObject _obj)
        {
            rowMajorNavi.enabled = false;
            zhezhaoPanel.SetActive(true);
            if (random_index == 0)
            {
                che_Image.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = left_index + "+" + middle_index + "-" + right_index + "=" + daan_index;
            }
            else
            {
                che_Image.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = left_index + "-" + middle_index + "+" + right_index + "=" + daan_index;
            }
            _obj.transform.GetChild(0).gameObject.SetActive(false);
            _audio.clip = _clip_good;
            _audio.Play();
            texiao.SetActive(true);
            TweenMove(_obj.transform, gaizi_pos.position, 0.5f);
            yield return new WaitForSeconds(1);
            che_Image.GetChild(0).gameObject.SetActive(false);
            texiao.SetActive(false);
            yield return new WaitForSeconds(2);
            ti_index++;
            // Five correct rounds end the run. The navigator's "answer" action runs first, and its
            // callback moves on to the next navigator step after another second.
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
                    // In double mode the next round waits for a phone op: the buttons are pushed
                    // again and the gate is reopened.
                    PushButtons();
                    parentPanel.transform.gameObject.SetActive(true);
                    Double_Model_Init();
                    _can_revive_op = Can_Recive_Op.Yes;
                }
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
        /// The navigator was already disabled by XuanXiangBtnClick. The Animator on the lid's
        /// parent slot gets the "doudong" trigger.
        /// </summary>
        IEnumerator DoFalse(GameObject _obj)
        {
            zhezhaoPanel.SetActive(true);
            false_click++;
            _audio.clip = _clip_bad;
            _audio.Play();
            _obj.transform.parent.GetComponent<Animator>().SetTrigger("doudong");
            yield return new WaitForSeconds(1);
            // The fourth and later wrong picks in a round play the "error" action, and input
            // returns only in its callback. Earlier misses return input after 1 s.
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

        public void AgainBtnClick()
        {
            // Stopping all coroutines first keeps a pending DoTrue from advancing ti_index, or
            // DoFalse from re-enabling input, after the restart.
            StopAllCoroutines();
            texiao.SetActive(false);
            ti_index = 0;
            InitData();
            InitView();
            StartCoroutine(DelayAudioChuTi());
        }
        /// <summary>
        /// Blocks navigation for about 4.4 s: the 0.4 s wait, a second disable, then 4 s more
        /// before input returns.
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
        /// The choice is judged by comparing the lid's displayed text with daan_index as a string.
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
        /// Starts a single-mode run. Targets are the three slots only, in two rows, and the phone
        /// gate is closed so late server messages are ignored.
        /// </summary>
        public void SingleBtnClick()
        {
            parentPanel.transform.gameObject.SetActive(false);
            rowMajorNavi.enabled = false;
            rowMajorNavi._targets.Clear();
            for (int i = 0; i < 3; i++)
            {
                rowMajorNavi._targets.Add(shou_pos_list[i].transform);
            }
            rowMajorNavi._auto_navi_rows = 2;
            rowMajorNavi.Reload();
            Navigator.Register("progressbar").Do("DoClearAll");
            erweima_Panel.transform.gameObject.SetActive(false);
            _person_model = Person_Model.Single_Model;
            _can_revive_op = Can_Recive_Op.No;
            Navigator.Register("progressbar").Do("DoShowStar", 0);
            ti_index = 0;
            InitData();
            InitView();
            StartCoroutine(DelayAudioChuTi());
        }
        public void DoubleBtnClick()
        {
            // Entering double mode opens the gate and moves focus to the single toggle and the QR
            // panel. No equation is drawn until a phone op arrives.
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
            // PlayerPrefs.GetInt returns 0 when the key is absent. A stored index outside the
            // current IP list also falls back to 0.
            _ip_index = PlayerPrefs.GetInt("IP_Index");
            Debug.Log(_ip_index + "__默认ip是第几个");
            string[] _ips = _ews.GetIPs();
            if (_ip_index < 0 || _ip_index > _ips.Length - 1) { _ip_index = 0; }
            _image_qrcode.texture = _ews.GetQRCode(_ips[_ip_index]);
            _text_ip.text = _ips[_ip_index];
            PushButtons();
            // Replaces any earlier listener so repeated entries into double mode don't stack
            // handlers. A null op signals a completed scan, and any other string is a button op.
            _ews._simple_handler.RemoveAllListeners();
            _ews._simple_handler.AddListener((string op) => {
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
        /// Plays _clip_dati, lifts the mask after 2.5 s with the cursor on the first slot, and
        /// enables input 0.5 s later.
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
        /// Cycles to the next server IP, wrapping to 0 past the end, refreshes the QR code and
        /// text, and saves the index so DoubleBtnClick restores it.
        /// </summary>
        public void SwitchIpBtnClick() {
            string[] _ips = _ews.GetIPs();
            _ip_index++;
            if(_ip_index > _ips.Length - 1) { _ip_index = 0; }
            _image_qrcode.texture = _ews.GetQRCode(_ips[_ip_index]);
            _text_ip.text = _ips[_ip_index];
            Debug.Log("switch");
            PlayerPrefs.SetInt("IP_Index", _ip_index);
        }
        /// <summary>
        /// Moves trans in world space to v3 at constant speed over _time seconds, once.
        /// </summary>
        public void TweenMove(Transform trans, Vector3 v3, float _time)
        {
            Tweener _shou_tweener = trans.DOMove(v3, _time)
                .SetEase(Ease.Linear)
                .SetLoops(1);
            _shou_tweener.onComplete = delegate ()
            {
            };
        }

        void PushButtons()
        {
            // Sends the phone a three-button layout of style "b4x6". Each button shows
            // _path_blocks[_cands[i]] under "lajitong/", and its op is that name up to the first
            // '.', so "x.png" gives op "x". _cands needs at least three valid indices into
            // _path_blocks.
            EmbeddedWebServer.ButtonsConfig _bconfig = new EmbeddedWebServer.ButtonsConfig();
            _bconfig.style = "b4x6";
            _bconfig.buttons = new EmbeddedWebServer.ButtonInfo[3];
            for (int i = 0; i < 3; i++)
            {
                _bconfig.buttons[i] = new EmbeddedWebServer.ButtonInfo();
                _bconfig.buttons[i].type = "image";
                _bconfig.buttons[i].url = string.Format("lajitong/{0}", _path_blocks[_cands[i]]);
                _bconfig.buttons[i].op = _path_blocks[_cands[i]].Split('.')[0];
            }
            _ews.pushEvent(JsonMapper.ToJson(_bconfig));
        }
        /// <summary>
        /// 0 selects single mode and any other value double mode. The active mode's toggle is made
        /// non-interactable.
        /// </summary>
        public void OnModeChanged(int v)
        {
            if(v == 0)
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
        public void OnMessaged(string v)
        {
            
                // Only one phone choice is accepted per round. It is closed below and reopened in
                // DoTrue after a correct answer, on entering double mode, or on a scan.
                if (_can_revive_op == Can_Recive_Op.Yes)
                {
                    // The op is matched against sprite names in lajitong_sprite_list, and the lids
                    // take the gaizi sprite at the same index. If nothing matches, the previous
                    // sprites stay but the round still starts.
                    for (int i = 0; i < lajitong_sprite_list.Count; i++)
                    {
                        if (lajitong_sprite_list[i].name == v)
                        {
                            che_Image.GetComponent<Image>().sprite = lajitong_sprite_list[i];
                            che_Image.GetComponent<Image>().SetNativeSize();
                            for (int j = 0; j < 3; j++)
                            {
                                xuanxiang_Group.GetChild(j).GetChild(0).GetComponent<Image>().sprite = gaizi_sprite_list[i];
                                xuanxiang_Group.GetChild(j).GetChild(0).GetComponent<Image>().SetNativeSize();
                            }
                        }
                    }
                    parentPanel.transform.gameObject.SetActive(false);
                    InitView();
                    StartCoroutine(Double_Model_DelayAudioChuTi());
                    Navigator.Register("progressbar").Do("DoShowStar", ti_index);
                    _can_revive_op = Can_Recive_Op.No;
                }           
        }
        /// <summary>
        /// After a scan the QR panel closes and the run restarts at round 0. The slots and the
        /// single toggle become targets, but the navigator stays disabled until a phone op starts
        /// the round through OnMessaged.
        /// </summary>
        public void OnScanSucceed()
        {
            erweima_Panel.transform.gameObject.SetActive(false);
            ti_index = 0;
            Navigator.Register("progressbar").Do("DoShowStar", 0);
            rowMajorNavi._targets.Clear();
            for (int i = 0; i < 3; i++)
            {
                rowMajorNavi._targets.Add(shou_pos_list[i].transform);
            }
            rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_single").transform);
            rowMajorNavi._auto_navi_rows = 2;
            rowMajorNavi.Reload();
            rowMajorNavi.enabled = false;
            parentPanel.transform.gameObject.SetActive(true);
            PushButtons();
            _can_revive_op = Can_Recive_Op.Yes;
        }
    }
}
