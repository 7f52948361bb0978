/*
 * Runs a subtraction quiz with three answer options, in single mode or in double mode where a
 * second device drives the rounds. In single mode InitData picks the answer locally. In double
 * mode the embedded web server's handler calls OnScanSucceed on a null message and OnMessaged with
 * the answer otherwise. A correct pick runs DoTrue, which animates che_Image and then starts the
 * next round or, after five, hands off to the navigator. Wrong picks run DoFalse. rowMajorNavi's
 * target list is rebuilt for each screen, and its enabled flag blocks input while the feedback
 * coroutines play.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using DG.Tweening;
using UnityEngine.UI;
using OTTUtils_1_0;
using UnityEngine.Events;
using System.Linq;
namespace OTT_Yunshidazhan_1_0
{
    public class YSDZ_Controller : MonoBehaviour, PlayMode.DoubleMode
    {
        /// <summary>
        /// Selects how DoTrue starts the next round: a local InitData in Single_Model, or waiting
        /// for a web message in Double_Model.
        /// </summary>
        public Person_Model _person_model;
        EmbeddedWebServer _ews;

        public enum Can_Recive_Op
        {
            Yes,No
        }

        public enum Person_Model
        {
            Single_Model,Double_Model
        }

        RawImage _image_qrcode;
        Text _text_ip;
        /// <summary>
        /// Index into the server's IP list whose QR code is shown. It is saved under the "IP_Index"
        /// PlayerPrefs key by SwitchIpBtnClick.
        /// </summary>
        int _ip_index;

        public RowMajorNavi rowMajorNavi;
        Transform shou_image_new;

        Button single_toggle;
        Button double_toggle;

        QRCodePanel erweima_Panel;
        ParentPanel parentPanel;
        public Transform shou_model_group;
        /// <summary>
        /// Rounds completed so far. DoTrue ends the game when this reaches 5, and it is also the
        /// star count sent to the progress bar.
        /// </summary>
        public int ti_index;
        /// <summary>
        /// Wrong picks in the current round. InitView resets it, and DoFalse escalates from the
        /// fourth one on.
        /// </summary>
        public int false_click;
        /// <summary>
        /// Correct result of the current problem, from 0 to 19. XuanXiangBtnClick compares it as a
        /// string with the chosen option's text.
        /// </summary>
        public int daan_index;
        private int left_index;
        private int right_index;
        public List<int> xuanxiang_index_list_Now = new List<int>();
        public List<int> random_index_list_Now = new List<int>();
        public List<Transform> shou_pos_list = new List<Transform>();
        /// <summary>
        /// Holds the text "[0,1,...,20]", built once in Start and sent with every "PushEvent" to
        /// "playmode".
        /// </summary>
        string tigan_str = "";
        public int total_ti_index = 5;
        public AudioSource _audio;
        public AudioClip _clip_kecha, _clip_good, _clip_bad, _clip_didi, _clip_da, _clip_zaishishi, _clip_nizhenbang, _clip_ber, _clip_kache, _clip_dati;
        public Transform person_Model;
        public Transform xuanxiang_Group;
        public Transform che_Image;
        public Transform che_start_pos;
        public Transform che_end_pos;
        public GameObject texiao;
        public GameObject zhezhaoPanel;
        /// <summary>
        /// Gate for web messages: only while this is Yes does OnMessaged accept a message as the
        /// next answer, and accepting one sets it back to No.
        /// </summary>
        public Can_Recive_Op _can_revive_op;
        private void Start()
        {
            // The first three shou_pos_list entries become the navigation targets for the option
            // screen. The same rebuild appears in SingleBtnClick and the quit-dialog handlers, so
            // shou_pos_list needs at least three items.
            Navigator.Do("AttachCursorNavi", rowMajorNavi, null);
            rowMajorNavi._targets.Clear();
            for (int index = 0; index < 3; index++)
            {
                rowMajorNavi._targets.Add(shou_pos_list[index].transform);
            }
            rowMajorNavi._auto_navi_rows = 2;
            rowMajorNavi.Reload();

            Navigator.Register("progressbar").Do("DoClearAll");
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);
            tigan_str = "[";
            // Loops 21 times, so the list covers 0 through 20. The trailing comma is then removed
            // before closing the bracket.
            for (int i = 0; i < 21; i++)
            {
                tigan_str += i.ToString() + ",";
            }
            tigan_str = tigan_str.Remove(tigan_str.Length - 1);
            tigan_str = tigan_str + "]";
            _ews = Navigator.Get<EmbeddedWebServer>("playmode_ews");
            single_toggle = Navigator.Get<Button>("playmode_single");
            double_toggle = Navigator.Get<Button>("playmode_double");
            erweima_Panel = Navigator.Get<QRCodePanel>("playmode_QRCodePanel");
            parentPanel = Navigator.Get<ParentPanel>("playmode_parentPanel");
            double_toggle.onClick.AddListener(() => { DoubleBtnClick(); });


            single_toggle.onClick.AddListener(() =>
            {
                // Switching back to single mode first asks for confirmation. Navigation is limited
                // to the OK and NO buttons, and the cursor starts on NO.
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

            Navigator.Get<Button>("playmode_quitDoubleModeNO").onClick.AddListener(() =>
            {
                Navigator.Get("playmode_quitDoubleModePanel").gameObject.SetActive(false);
                // Navigation returns to whatever screen was under the dialog: the QR panel, or the
                // three options plus the single button.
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
                    for (int index = 0; index < 3; index++)
                    {
                        rowMajorNavi._targets.Add(shou_pos_list[index].transform);
                    }
                    rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_single").transform);
                    rowMajorNavi._auto_navi_rows = 2;
                    rowMajorNavi.Reload();
                    rowMajorNavi.SetPos(rowMajorNavi._targets[0].transform);
                }
            });

            _image_qrcode = erweima_Panel.transform.GetChild(0).GetChild(0).GetComponent<RawImage>();
            _text_ip = erweima_Panel.transform.GetChild(2).GetComponent<Text>();

            // Input stays off until a mode is chosen: either the "dialog_ok" action or
            // OnModeChanged starts a round and re-enables navigation.
            rowMajorNavi.enabled = false;

            Navigator.Set("dialog_ok", new Action(() =>
            {
                rowMajorNavi.enabled = false;
                SingleBtnClick();
            }));

        }

        private void Update()
        {
            // Keys T and Y invoke the navigator's "answer" and "error" actions directly, with
            // callbacks that only log.
            if (Input.GetKeyDown(KeyCode.T))
            {
                Navigator.Do("answer", new Action(() => { Debug.Log("answer au end"); }));
            }
            if (Input.GetKeyDown(KeyCode.Y))
            {
                Navigator.Do("error", new Action(() => { Debug.Log("error au end"); }));
            }
        }
        public bool OnStart()
        {
            return true;
        }

        public void InitData()
        {
            // Random.Range with ints excludes the upper bound, so the answer is 0 to 19.
            daan_index = UnityEngine.Random.Range(0, 20);
        }

        public void InitView()
        {

            // The minuend is drawn from the same ten-block as the answer, and the subtrahend is
            // the difference. For example, answer 3 with left 7 gives "7-4=?", and answer 15 with
            // left 18 gives "18-3=?". When the answer is 9 or 19, the range holds one value, so
            // left equals the answer and right is 0.
            if (daan_index < 10)
            {
                left_index = UnityEngine.Random.Range(daan_index, 10);
                right_index = left_index - daan_index;

            }
            else
            {
                left_index = UnityEngine.Random.Range(daan_index, 20);
                right_index = left_index - daan_index;
            }
            // Resets each option: its content is moved back to the centre and shown, the highlight
            // Image on the slot is hidden, and the text is cleared before the new numbers are
            // written.
            for (int i = 0; i < 3; i++)
            {

                xuanxiang_Group.GetChild(i).GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
                xuanxiang_Group.GetChild(i).GetChild(0).gameObject.SetActive(true);
                xuanxiang_Group.GetChild(i).GetComponent<Image>().enabled = false;
                xuanxiang_Group.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = "";
            }
            che_Image.GetChild(0).GetChild(0).gameObject.SetActive(true);
            che_Image.transform.position = che_start_pos.position;
            false_click = 0;

            che_Image.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = left_index.ToString() + "-" + right_index.ToString() + "=?";
            List<int> all_random_num = new List<int>();
            for (int i = 0; i < 20; i++)
            {
                all_random_num.Add(i);
            }
            // Distractors are the two first values of a random shuffle of 0 to 19 without the
            // answer. They are always distinct from each other and from the answer.
            all_random_num.Remove(daan_index);
            List<int> check_num = all_random_num.OrderBy(r => UnityEngine.Random.value).ToList();
            List<int> samll_num = new List<int>();
            for (int i = 0; i < 2; i++)
            {
                samll_num.Add(check_num[i]);
            }
            samll_num.Add(daan_index);
            // Shuffles again so the answer's slot among the three options is random.
            xuanxiang_index_list_Now = samll_num.OrderBy(r => UnityEngine.Random.value).ToList();
            for (int i = 0; i < 3; i++)
            {
                xuanxiang_Group.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = xuanxiang_index_list_Now[i].ToString();
            }
        }

        /// <summary>
        /// Clears the options and resets che_Image for the wait between double-mode rounds. Unlike
        /// InitView, it writes no problem and hides che_Image's first child image.
        /// </summary>
        public void Double_Model_Init()
        {
            for (int i = 0; i < 3; i++)
            {

                xuanxiang_Group.GetChild(i).GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
                xuanxiang_Group.GetChild(i).GetChild(0).gameObject.SetActive(true);
                xuanxiang_Group.GetChild(i).GetComponent<Image>().enabled = false;
                xuanxiang_Group.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = "";
            }
            che_Image.GetChild(0).GetComponent<Image>().enabled = false;
            che_Image.transform.position = che_start_pos.position;
        }

        /// <summary>
        /// Short pause before play resumes: the panel is hidden, input is re-enabled, and the
        /// cursor is placed on the first option.
        /// </summary>
        IEnumerator DelayAudioChuTi()
        {
            yield return new WaitForSeconds(0.3f);
            zhezhaoPanel.SetActive(false);
            rowMajorNavi.enabled = true;
            rowMajorNavi.SetPos(shou_pos_list[0]);
        }

        /// <summary>
        /// Correct-answer sequence, about 4.2 seconds long, with the panel blocking clicks. It
        /// shows the completed equation, plays the success clip with the effect, highlights the
        /// chosen slot, then moves che_Image to che_end_pos over one second while the matching clip
        /// plays.
        /// </summary>
        IEnumerator DoTrue(GameObject _obj)
        {
            zhezhaoPanel.SetActive(true);
            che_Image.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = left_index.ToString() + "-" + right_index.ToString() + "=" + daan_index.ToString();
            yield return new WaitForSeconds(0.4f);
            rowMajorNavi.enabled = false;
            _audio.clip = _clip_good;
            _audio.Play();
            texiao.SetActive(true);
            _obj.transform.parent.GetComponent<Image>().enabled = true;
            yield return new WaitForSeconds(0.3f);
            che_Image.GetChild(0).GetChild(0).gameObject.SetActive(true);
            che_Image.GetChild(0).GetComponent<Image>().enabled = false;
            yield return new WaitForSeconds(1f);
            TweenMove(che_Image.transform, che_end_pos.position, 1f);
            _audio.clip = _clip_kache;
            _audio.Play();
            yield return new WaitForSeconds(1f);
            _audio.Stop();
            texiao.SetActive(false);
            yield return new WaitForSeconds(0.5f);
            // The round counter rises only after the animation, so AgainBtnClick's
            // StopAllCoroutines during the sequence leaves it unchanged.
            ti_index++;

            // Five is the round limit here. After the fifth correct answer, the "answer" action
            // runs, and its callback waits one second before Navigator.Next.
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
                    // In double mode the next round waits for the other device: the list is pushed
                    // again, parentPanel is shown, and the gate opens for one message.
                    Navigator.Register("playmode").Do("PushEvent", tigan_str);
                    parentPanel.transform.gameObject.SetActive(true);
                    Double_Model_Init();
                    _can_revive_op =Can_Recive_Op.Yes;
                }
            }
            else
            {
                Navigator.Do("answer", new Action(() => { StartCoroutine(DelayNext()); }));
            }
        }
        IEnumerator DelayNext()
        {
            yield return new WaitForSeconds(1f);
            Navigator.Next();
        }
        /// <summary>
        /// The option's parent Animator gets the "doudong" trigger. Input returns after about 1.4
        /// seconds, either directly or, once false_click exceeds 3, through the "error" action's
        /// callback.
        /// </summary>
        IEnumerator DoFalse(GameObject _obj)
        {
            zhezhaoPanel.SetActive(true);
            false_click++;
            yield return new WaitForSeconds(0.4f);
            _audio.clip = _clip_bad;
            _audio.Play();
            _obj.transform.parent.GetComponent<Animator>().SetTrigger("doudong");
            yield return new WaitForSeconds(1f);
            if (false_click > 3)
            {
                Navigator.Do("error", new Action(() => 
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
        /// Restarts from round zero with a fresh problem. StopAllCoroutines first cancels any
        /// running DoTrue or DoFalse, so their delayed steps cannot act on the new round.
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
        /// Blocks input for about 4.4 seconds in total before re-enabling it.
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
        /// _obj is the option's content object, whose first child holds the number text. DoTrue and
        /// DoFalse work on its parent slot.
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
        /// Enters single mode from scratch: it hides parentPanel and the QR panel, restores the
        /// three option targets, resets the progress bar to 0 stars, closes the web-message gate
        /// and starts a local round. It does not reset ti_index.
        /// </summary>
        public void SingleBtnClick()
        {
            parentPanel.transform.gameObject.SetActive(false);
            rowMajorNavi.enabled = false;
            rowMajorNavi._targets.Clear();
            for (int index = 0; index < 3; index++)
            {
                rowMajorNavi._targets.Add(shou_pos_list[index].transform);
            }
            rowMajorNavi._auto_navi_rows = 2;
            rowMajorNavi.Reload();
            Navigator.Register("progressbar").Do("DoClearAll");
            erweima_Panel.transform.gameObject.SetActive(false);
            _person_model = Person_Model.Single_Model;
            _can_revive_op = Can_Recive_Op.No;
            Navigator.Register("progressbar").Do("DoShowStar", 0);
            InitData();
            InitView();
            StartCoroutine(DelayAudioChuTi());
        }

        /// <summary>
        /// Enters double mode: the QR panel is shown with only the single button and the panel's
        /// fifth child as navigation targets. The handler is then replaced so web messages go to
        /// OnScanSucceed or OnMessaged.
        /// </summary>
        public void DoubleBtnClick()
        {

            _can_revive_op =Can_Recive_Op.Yes;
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
            _ip_index = PlayerPrefs.GetInt("IP_Index");
            Debug.Log(_ip_index + "__默认ip是第几个");
            string[] ips = _ews.GetIPs();
            // A stored index outside the current IP list falls back to 0. For example, a saved 3
            // with two IPs becomes 0.
            if (_ip_index < 0 || _ip_index > ips.Length - 1)
            {
                _ip_index = 0;
            }
            _image_qrcode.texture = _ews.GetQRCode(ips[_ip_index]);
            _text_ip.text = ips[_ip_index];

            Navigator.Register("playmode").Do("PushEvent", tigan_str);
            // Removing the old listeners before adding the new one keeps repeated mode switches
            // from stacking handlers.
            _ews._simple_handler.RemoveAllListeners();
            _ews._simple_handler.AddListener(op =>
            {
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
        /// Double-mode round start: the question clip plays for 2.5 seconds, then the panel is
        /// hidden and the cursor moved, and input is enabled half a second later.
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
        /// Cycles through the server's IPs, wrapping to 0 after the last one (with three IPs: 0, 1,
        /// 2, 0), and stores the choice for the next DoubleBtnClick.
        /// </summary>
        public void SwitchIpBtnClick()
        {
            string[] ips = _ews.GetIPs();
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
        /// Moves the transform to the world position at constant speed over _time seconds, with one
        /// loop. Its empty completion callback means callers sequence by waiting, as DoTrue does.
        /// </summary>
        public void TweenMove(Transform trans, Vector3 v3, float _time)
        {
            Tweener tween = trans.DOMove(v3, _time);
            tween.SetEase(Ease.Linear);
            tween.SetLoops(1);
            tween.onComplete = () => { };
        }

        /// <summary>
        /// 0 selects single mode and any other value selects double mode. The button for the mode
        /// just entered is made non-interactable.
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
        public void OnMessaged(string v)
        {
            // Messages arriving while the gate is No are ignored, so each opening of the gate
            // starts at most one round.
            if (_can_revive_op == Can_Recive_Op.Yes)
            {
                parentPanel.transform.gameObject.SetActive(false);
                // The message text becomes the answer, and InitView builds the problem and options
                // from it. The answer must be a number for InitView's ranges.
                daan_index = int.Parse(v);
                InitView();
                StartCoroutine(Double_Model_DelayAudioChuTi());
                Navigator.Register("progressbar").Do("DoShowStar", ti_index);
                Debug.Log(v);
                _can_revive_op = Can_Recive_Op.No;
            }
        }

        /// <summary>
        /// Runs on the null message from the server: the QR panel is hidden, rounds restart at
        /// zero, the options plus the single button become the targets with input still off, and
        /// parentPanel waits for the first answer message.
        /// </summary>
        public void OnScanSucceed()
        {
            erweima_Panel.transform.gameObject.SetActive(false);
            ti_index = 0;
            Navigator.Register("progressbar").Do("DoShowStar", 0);
            rowMajorNavi._targets.Clear();
            for (int index = 0; index < 3; index++)
            {
                rowMajorNavi._targets.Add(shou_pos_list[index]);
            }
            rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_single").transform);
            rowMajorNavi._auto_navi_rows = 2;
            rowMajorNavi.Reload();
            rowMajorNavi.enabled = false;
            parentPanel.transform.gameObject.SetActive(true);
            Navigator.Register("playmode").Do("PushEvent", tigan_str);
        }
    }
}
