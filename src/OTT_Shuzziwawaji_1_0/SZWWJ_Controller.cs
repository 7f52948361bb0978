/*
 * Runs a subtraction round on screen and lets the player pick the answer from three labelled items
 * with the cursor navigator or with buttons pushed to a phone through the embedded web server.
 * InitData and InitView build a question and label the items. BtnClick starts GoTrue or GoFalse,
 * which move jiazi_yin to the picked item in timed steps. In single mode a correct pick starts the
 * next round at once. In double mode it waits for a phone message before Double_Model_Init builds
 * the next one. After five correct picks control passes to Navigator.Next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using JsonMapper_1_0;
using OTTUtils_1_0;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = System.Random;
using Rect = UnityEngine.Rect;

namespace OTT_Shuzziwawaji_1_0
{
    /// <summary>
    /// Holds the current question, the play mode and the cursor targets, and sets up its listeners
    /// in Start.
    /// </summary>
    public class SZWWJ_Controller : MonoBehaviour,PlayMode.DoubleMode
    {

      /// <summary>
      /// Single_Model starts the next round right after a correct pick; Double_Model waits for a
      /// pick from the phone (see OnMessaged).
      /// </summary>
      public  Person_Model _person_model;

        public enum Person_Model
        {
            Single_Model,
            Double_Model,
        }

        /// <summary>
        /// Gates OnMessaged: a message is acted on only while this is Yes, and it is set back to No
        /// once one has been handled.
        /// </summary>
        public enum Can_Recive_Op
        {
            Yes,
            No,
        }
        
      public string load_scene = "";

        /// <summary>
        /// Number of correct picks in the current run; GoTrue stops building new rounds when it
        /// reaches 5.
        /// </summary>
        public int ti_index;

        /// <summary>
        /// File names indexed through _cands by PushButtons; the text before the first '.' becomes
        /// the button op.
        /// </summary>
        public string [] _path_blocks;
        
        /// <summary>
        /// InitData reads its first five entries and OnMessaged searches it by sprite name, so it
        /// needs at least five sprites.
        /// </summary>
        public List<Sprite> wawa_sprite_list = new List<Sprite>();
        /// <summary>
        /// The first three entries are the sprites of the three pick items; in double mode all
        /// three are the sprite chosen on the phone.
        /// </summary>
        public List<Sprite> wawa_sprite_list_Now = new List<Sprite>();

        public List<string> tuxing_name_list = new List<string>();
        /// <summary>
        /// Indexes into _path_blocks; PushButtons reads its first five entries.
        /// </summary>
        public List<int> _cands = new List<int>();

        public Text jiashu_text;
        public Text beijiashu_text;
        public Text he_text;
        
        /// <summary>
        /// num1 is the minuend, num2 the subtrahend, and numHe their difference, the one correct
        /// label.
        /// </summary>
        private int num1 = -1;
        private int num2 = -1;
        private int numHe = -1;

        /// <summary>
        /// Last difference used, kept so InitView never asks the same difference twice in a row; -1
        /// lets the first roll through.
        /// </summary>
        private int numHe_temp = -1;
     
        public AudioSource _audio;

        public AudioClip _clip_kecha;
        public AudioClip _clip_good;
        public AudioClip _clip_bad;
        public AudioClip _clip_nizhenbang;
        public AudioClip _clip_zaishishi;
        public AudioClip _clip_ber;
        public AudioClip _clip_da;
        public AudioClip _clip_chuansongdai;
        public AudioClip _clip_dati;

        public Transform wawaParent;

        /// <summary>
        /// Its child 1 carries a copy of the picked item's sprite and label while it moves.
        /// </summary>
        public Transform jiazi_yin;

        public Animator wawajia_Anim;

        public Transform start_jiazi_trans;
        public Transform end_jiazi_trans;

        public GameObject wawa_down;

        /// <summary>
        /// Shown while a pick is being animated and hidden again by DelayQiPao or at the end of
        /// GoFalse.
        /// </summary>
        public GameObject zhezhaoPanel;

        public Transform true_wawa_start_pos;
        public Transform true_wawa_end_pos;
        public Transform true_wawa;

        public Animator _ma_anim;

        /// <summary>
        /// Its first three entries are the cursor targets for the three pick items.
        /// </summary>
        public List<Transform> shou_pos_list = new List<Transform>();

       public RowMajorNavi rowMajorNavi;
       private Transform shou_image_new;

        /// <summary>
        /// The three labels in display order: two distinct wrong values and numHe, shuffled.
        /// </summary>
        public List<int> ti_random_index_list = new List<int>();

        /// <summary>
        /// Counts wrong picks; only Double_Model_Init sets it back to 0.
        /// </summary>
        public int false_click;
        
        private EmbeddedWebServer _ews;

        private RawImage _image_qrcode;

        private Text _text_ip;

        /// <summary>
        /// Index into the server's IP list for the QR code, saved in PlayerPrefs under "IP_Index".
        /// </summary>
        private int _ip_index;

        public Transform shou_model_group;

        public Can_Recive_Op _can_revive_op;
        
        private Button single_toggle;
        private Button double_toggle;

        private Button audio_again_btn;

        private QRCodePanel erweima_Panel;

        private ParentPanel parentPanel;

        /// <summary>
        /// Points the navigator at the three pick items and leaves it disabled with its cursor
        /// hidden until a round starts.
        /// </summary>
        private void Start()
        {
           Navigator.Do("AttachCursorNavi", rowMajorNavi);
           rowMajorNavi._targets.Clear();
           for (int i = 0; i < 3; i++)
           {
               rowMajorNavi._targets.Add(shou_pos_list[i].transform);
           }

           rowMajorNavi._auto_navi_rows = 2;
           rowMajorNavi.Reload();
           Navigator.Register("progressbar").Do("DoClearAll");
           
           Navigator.Register("progressbar").Do("DoShowStar", ti_index);

           _ews = Navigator.Get<EmbeddedWebServer>("playmode_ews");
           single_toggle = Navigator.Get<Button>("playmode_single");
           double_toggle = Navigator.Get<Button>("playmode_double");
           erweima_Panel = Navigator.Get<QRCodePanel>("playmode_QRCodePanel");
           parentPanel = Navigator.Get<ParentPanel>("playmode_parentPanel");

           double_toggle.onClick.AddListener((() =>
           {
               DoubleBtnClick();
           }));

           // Going back to single mode first asks for confirmation, with the cursor put on the NO
           // button.
           single_toggle.onClick.AddListener((() =>
           {
               Navigator.Get("playmode_quitDoubleModePanel").gameObject.SetActive(true);
               rowMajorNavi._targets.Clear();
               rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_quitDoubleModeOK").transform);
               rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_quitDoubleModeNO").transform);
               rowMajorNavi._auto_navi_rows = 1;
               rowMajorNavi.Reload();
               rowMajorNavi.SetPos(rowMajorNavi._targets[1].transform);
           }));

           Navigator.Get<Button>("playmode_quitDoubleModeOK").onClick.AddListener((() =>
           {
               Navigator.Get("playmode_quitDoubleModePanel").gameObject.SetActive(false);
               single_toggle.gameObject.SetActive(false);
               double_toggle.gameObject.SetActive(true);
               SingleBtnClick();
           }));
           // NO puts back the cursor targets of the screen under the dialog: the QR panel if it is
           // still shown, otherwise the three items plus replay and single.
           Navigator.Get<Button>("playmode_quitDoubleModeNO").onClick.AddListener((() =>
           {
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
              
           }));
           

         
          // Depends on the QR panel's child order: child 0's child 0 shows the QR image and child
          // 2 the IP text.
          _image_qrcode = erweima_Panel.transform.GetChild(0).GetChild(0).GetComponent<RawImage>();
          _text_ip =  erweima_Panel.transform.GetChild(2).GetComponent<Text>();
         
         rowMajorNavi.enabled = false;
         
         rowMajorNavi.HideCursor();
         
         // A "dialog_ok" callback restarts the run from its first round.
         Navigator.Set("dialog_ok", (Action) (() =>
         {
             rowMajorNavi.enabled = false; 
             AgainBtnClick();
         }));
        }

        /// <summary>
        /// Starts a fresh run and reports success to the caller.
        /// </summary>
        public bool OnStart()
        {
            AgainBtnClick();
            return true;
        }
        private void Update()
        {
        }

        /// <summary>
        /// Resets the run to round 0, builds a new question and turns on input through DelayQiPao.
        /// </summary>
        public void AgainBtnClick()
        {
            Navigator.Register("progressbar").Do("DoClearAll");
            
            ti_index= 0;
            he_text.text = "?";
            InitData();
            InitView();

            
            StartCoroutine(DelayQiPao());

            Navigator.Register("progressbar").Do("DoShowStar", 0);

        }

        /// <summary>
        /// Picks a random order of the first five sprites, so InitView's first three items get
        /// different, shuffled sprites each round.
        /// </summary>
        public void InitData()
        {
            List<Sprite> _list = new List<Sprite>();
            for (int i = 0; i <5; i++)
            {
                _list.Add(wawa_sprite_list[i]);
            }
               
            wawa_sprite_list_Now.Clear();
            wawa_sprite_list_Now = _list.OrderBy((r) => UnityEngine.Random.value).ToList();
        }

        /// <summary>
        /// Builds one question. Example: num1 = 7, num2 = 3 gives numHe = 4; 0..10 without 4 is
        /// shuffled, its first two (say 9 and 1) join 4, and [9, 1, 4] is shuffled again onto the
        /// three items.
        /// </summary>
        public void InitView()
        {
            for (int i = 0; i < 3; i++)
            {
                wawaParent.GetChild(i).GetChild(0).gameObject.SetActive(true);
            }

            wawa_down.SetActive(false);

            wawa_down.transform.position = true_wawa_start_pos.position;

            // num1 is 1..10 and num2 is 0..num1, so the difference is always 0..10 and never
            // negative.
            num1 = UnityEngine.Random.Range(1, 11);
            num2 = UnityEngine.Random.Range(0, num1+1);
            numHe = num1 - num2;

            // A repeated difference rerolls by calling InitView again until it differs; the views
            // are reset before each retry.
            if (numHe != numHe_temp)
            {
                numHe_temp = numHe;
            }
            else
            {
                InitView();
                return;
            }

            jiashu_text.text = num1.ToString();
            beijiashu_text.text = num2.ToString();
            he_text.text = "?";
            List<int> temp_list =new List<int>();
            
            for (int i = 0; i < 11; i++)
            {
                temp_list.Add(i);
            }
            
            // Removing the answer first keeps the two wrong labels distinct from it and from each
            // other.
            temp_list.Remove(numHe);
            
            List<int> _list = temp_list.OrderBy((r) => UnityEngine.Random.value).ToList();

            ti_random_index_list.Clear();
            for (int i = 0; i < 2; i++)
            {
                ti_random_index_list.Add(_list[i]);
            }
            
            ti_random_index_list.Add(numHe);
            
            List<int> _list_new2 = new List<int>();

            for (int i = 0; i < ti_random_index_list.Count; i++)
            {
                _list_new2.Add(ti_random_index_list[i]);
            }

            ti_random_index_list.Clear();
            ti_random_index_list  = _list_new2.OrderBy((r) => UnityEngine.Random.value).ToList();
            
            for (int i = 0; i < 3; i++)
            {
                wawaParent.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(true);
                
                // The sprite and label are set on child 0 of each of wawaParent's first three
                // children; BtnClick later reads that label back.
                wawaParent.GetChild(i).GetChild(0).GetComponent<Image>().sprite = wawa_sprite_list_Now[i];
                wawaParent.GetChild(i).GetChild(0).GetComponent<Image>().SetNativeSize();
              
                wawaParent.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = ti_random_index_list[i].ToString();
            }

            jiashu_text.color = Color.black;
            beijiashu_text.color = Color.black;
            he_text.color = Color.black;
            
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);

            // Animators stay off until GoFalse turns one on for a wrong pick.
            for (int i = 0; i < 3; i++)
            {
                wawaParent.GetChild(i).GetChild(0).GetComponent<Animator>().enabled = false;
            }
        }

        /// <summary>
        /// Lets input back in a frame later: hides zhezhaoPanel, turns on the navigator and puts
        /// the cursor on the first item.
        /// </summary>
        private IEnumerator DelayQiPao()
        {
            yield return new WaitForSeconds(0);
            zhezhaoPanel.SetActive(false);
            rowMajorNavi.enabled = true;
            rowMajorNavi.SetPos(shou_pos_list[0]);
        }

        /// <summary>
        /// Blocks input, then checks the picked item's label against numHe and runs the matching
        /// sequence.
        /// </summary>
        public void BtnClick(GameObject _obj)
        {
            rowMajorNavi.enabled = false;
            zhezhaoPanel.SetActive(true);
            jiazi_yin.GetChild(1).GetComponent<Image>().sprite = _obj.GetComponent<Image>().sprite;
            jiazi_yin.GetChild(1).GetComponent<Image>().SetNativeSize();

            // int.Parse reads the label text; OnScanSucceed and GoTrue set these labels to "", so
            // a pick before a new question is built would not parse.
            if (int.Parse(_obj.transform.GetChild(0).GetComponent<Text>().text) == this.numHe)
            {
                StartCoroutine(GoTrue(_obj));
            }
            else
            {
                StartCoroutine(GoFalse(_obj));
            }
        }

        /// <summary>
        /// Each wait equals the length of the tween before it, so every move ends before the next
        /// begins.
        /// </summary>
        private IEnumerator GoTrue(GameObject _obj)
        {
            
            rowMajorNavi.enabled = false;
            
            // Moves jiazi_yin sideways over the item first, then down onto the spot at child 1 of
            // the item's parent.
            TweenMove(jiazi_yin.transform,
                new Vector3(_obj.transform.position.x, jiazi_yin.position.y, 0), 1);
            _audio.clip = _clip_chuansongdai;
            _audio.Play();
            yield return new WaitForSeconds(1);
                _audio.Stop();
            TweenMove(jiazi_yin.transform, _obj.transform.parent.GetChild(1).position, 1);
            yield return new WaitForSeconds(1);
            jiazi_yin.GetChild(1).GetComponent<Image>().sprite = _obj.GetComponent<Image>().sprite;
            jiazi_yin.GetChild(1).GetComponent<Image>().SetNativeSize();
            jiazi_yin.GetChild(1).GetChild(0).GetComponent<Text>().text =
                _obj.transform.GetChild(0).GetComponent<Text>().text;
            jiazi_yin.GetChild(1).gameObject.SetActive(true);
            // The item is hidden and its sprite and label now ride on jiazi_yin's child 1.
            _obj.gameObject.SetActive(false);

            wawa_down.GetComponent<Image>().sprite = _obj.GetComponent<Image>().sprite;
            wawa_down.GetComponent<Image>().SetNativeSize();
            wawa_down.transform.GetChild(0).GetComponent<Text>().text = _obj.transform.GetChild(0).GetComponent<Text>().text;
            
            // Moves the label to fit each known sprite; a sprite with any other name keeps the
            // earlier label position.
            if (wawa_down.GetComponent<Image>().sprite.name == "wawa1")
            {
                wawa_down.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition =
                    new Vector2(3.48f, -4.75f);
            }
            if (wawa_down.GetComponent<Image>().sprite.name == "wawa2")
            {
                wawa_down.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition =
                    new Vector2(0, 0.49f);
            }
            if (wawa_down.GetComponent<Image>().sprite.name == "wawa3")
            {
                wawa_down.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition =
                    new Vector2(0, 7.61f);
            }
            if (wawa_down.GetComponent<Image>().sprite.name == "wawa4")
            {
                wawa_down.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition =
                    new Vector2(0, 1.07f);
            }
            if (wawa_down.GetComponent<Image>().sprite.name == "wawa5")
            {
                wawa_down.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition =
                    new Vector2(0, 4.64f);
            }

            yield return new WaitForSeconds(.5f);
            
            Debug.Log(start_jiazi_trans+"111");
            Debug.Log(jiazi_yin.position+"222");
            
            // Lifts jiazi_yin straight up to start_jiazi_trans's height, then slides it to
            // start_jiazi_trans itself.
            TweenMove(jiazi_yin.transform,
                new Vector3(jiazi_yin.position.x, start_jiazi_trans.position.y, 0), 1);
         
            yield return new WaitForSeconds(1);
            _audio.clip = _clip_chuansongdai;
            _audio.Play();
            TweenMove(jiazi_yin.transform,
                start_jiazi_trans.position, 1);
         
            yield return new WaitForSeconds(1);
              _audio.Stop();
            // wawa_down takes the place of the carried copy, then drops to end_jiazi_trans.
            wawa_down.transform.position = jiazi_yin.transform.GetChild(1).position;
            wawa_down.gameObject.SetActive(true);
         
            jiazi_yin.transform.GetChild(1).gameObject.SetActive(false);

            yield return new WaitForSeconds(.3f);

            TweenMove(wawa_down.transform, end_jiazi_trans.position, .3f);
            
            yield return new WaitForSeconds(.3f);
            wawa_down.gameObject.SetActive(false);
            he_text.text = numHe.ToString();

            _audio.clip = _clip_good;
            _audio.Play();
            
            yield return new WaitForSeconds(1);

            _audio.clip = _clip_nizhenbang;
            _audio.Play();
            _ma_anim.SetTrigger("true");
            // Counted only after the answer is shown and the sounds are started.
            ti_index++;

            yield return new WaitForSeconds(2f);
            // Rounds 1 to 4 lead to another question; the fifth correct pick calls "answer" and
            // moves on through DelayNext.
            if (ti_index < 5)
            {
                if (_person_model == Person_Model.Single_Model)
                {
                    InitData();
                    InitView();
            
                    StartCoroutine(DelayQiPao());
                }
                else
                {
                    //推送消息
                    for (int i = 0; i < 3; i++)
                    {
                        // Clears the labels so the old question is not shown while waiting for the
                        // phone.
                        wawaParent.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = "";
                    }
                    rowMajorNavi.enabled = false;
                    _can_revive_op = Can_Recive_Op.Yes;
                    PushButtons();
                    parentPanel.gameObject.SetActive(true);
                }
            }
            else
            {
                Navigator.Do("answer", new Action(() =>
                {
                    StartCoroutine(DelayNext());
                }));
            }
        }

        /// <summary>
        /// Waits one second after the "answer" callback, then moves to the next step.
        /// </summary>
        private IEnumerator DelayNext()
        {
            yield return new WaitForSeconds(1);
            Navigator.Next();
        }

        /// <summary>
        /// Same grab and lift as GoTrue, but the item goes back to its place, plays its Animator
        /// and the round stays open for another try.
        /// </summary>
        private IEnumerator GoFalse(GameObject _obj)
        {
            // Counted before any waiting, so the count includes picks whose animation is still
            // running.
            false_click++;

            yield return new WaitForSeconds(0);
            
            TweenMove(jiazi_yin.transform,
                new Vector3(_obj.transform.position.x, jiazi_yin.position.y, 0), 1);
            _audio.clip = _clip_chuansongdai;
            _audio.Play();
            yield return new WaitForSeconds(1);
                _audio.Stop();
            TweenMove(jiazi_yin.transform,
                _obj.transform.parent.GetChild(1).position, 1);
            yield return new WaitForSeconds(1);
            jiazi_yin.GetChild(1).GetComponent<Image>().sprite = _obj.GetComponent<Image>().sprite;
            jiazi_yin.GetChild(1).GetComponent<Image>().SetNativeSize();
            jiazi_yin.GetChild(1).GetChild(0).GetComponent<Text>().text =
                _obj.transform.GetChild(0).GetComponent<Text>().text;
            jiazi_yin.GetChild(1).gameObject.SetActive(true);
            _obj.gameObject.SetActive(false);

            yield return new WaitForSeconds(.5f);
            
            Debug.Log(start_jiazi_trans+"111");
            Debug.Log(jiazi_yin.position+"222");
            
            TweenMove(jiazi_yin.transform,
                new Vector3(jiazi_yin.position.x, start_jiazi_trans.position.y, 0), 1);
         
            yield return new WaitForSeconds(1);
            yield return new WaitForSeconds(.3f);
            // Puts the item where jiazi_yin's copy is, then moves it back to its parent's
            // position.
            _obj.transform.position = jiazi_yin.transform.GetChild(1).position;
            _obj.gameObject.SetActive(true);
            jiazi_yin.transform.GetChild(1).gameObject.SetActive(false);

            TweenMove(_obj.transform, _obj.transform.parent.position, .5f);

            yield return new WaitForSeconds(.5f);
            
            // Turned on for one and a half seconds, then turned off again.
            _obj.GetComponent<Animator>().enabled = true;
            yield return new WaitForSeconds(.5f);

            _audio.clip = _clip_bad;
            _audio.Play();

            yield return new WaitForSeconds(1f);

            _obj.GetComponent<Animator>().enabled = false;
            _audio.clip = _clip_zaishishi;
            _audio.Play();
            _ma_anim.SetTrigger("false");

             yield return new WaitForSeconds(2f);
            
            // The fourth wrong pick and any after it pass the reset through the "error" callback
            // instead of running it at once.
            if (false_click > 3)
            {
                Navigator.Do("error", new Action(() =>
                {
                    jiashu_text.color = Color.black;
                    beijiashu_text.color = Color.black;
                    he_text.color = Color.black;
                    zhezhaoPanel.SetActive(false);
                    rowMajorNavi.enabled = true;
                    Debug.Log("error au end");
                }));
            }
            else
            {
                jiashu_text.color = Color.black;
                beijiashu_text.color = Color.black;
                he_text.color = Color.black;
                zhezhaoPanel.SetActive(false);
                rowMajorNavi.enabled = true;
            }
        }
        
       

        /// <summary>
        /// Goes back to three item targets, hides the QR panel, sets single mode and restarts the
        /// run.
        /// </summary>
        public void SingleBtnClick()
        {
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
            AgainBtnClick();
        }

        /// <summary>
        /// Shows the QR panel and pushes five buttons to the phone; rounds wait for its messages
        /// instead of starting themselves.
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
            ti_index = 0;
            Navigator.Register("progressbar").Do("DoClearAll");
            erweima_Panel.transform.gameObject.SetActive(true);
            
            _person_model = Person_Model.Double_Model;
            Navigator.Register("progressbar").Do("DoShowStar", 0);
            // Read here so SwitchIpBtnClick steps on from the saved index.
            _ip_index = PlayerPrefs.GetInt("IP_Index");
            Debug.Log(_ip_index+"__默认ip是第几个");
            PushButtons();
            // A null op means the phone has scanned the QR code. Any other op is the name of a
            // picked button.
            _ews._simple_handler.RemoveAllListeners();
            _ews._simple_handler.AddListener((op) =>
            {
                if (op == null)
                {
                    OnScanSucceed();
                }
                else
                {
                    Debug.Log(op);
                    OnMessaged(op);
                }
            });
        }

        /// <summary>
        /// Steps to the next server IP with wraparound (with 3 IPs, index 2 becomes 0), shows its
        /// QR code and saves the index.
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
            PlayerPrefs.SetInt("IP_Index",_ip_index);
        }

        /// <summary>
        /// Builds the next double-mode question after a phone pick: plays a sound, waits three
        /// seconds, then shows new numbers.
        /// </summary>
        private IEnumerator Double_Model_Init()
        {
            _audio.clip = _clip_dati;
            _audio.Play();
            yield return new WaitForSeconds(3);
            zhezhaoPanel.SetActive(true);
            Navigator.Register("progressbar").Do("DoClearAll");
            InitView();

            StartCoroutine(DelayQiPao());

            Navigator.Register("progressbar").Do("DoShowStar", ti_index);

            // Reset here so the "error" threshold in GoFalse counts within this question.
            false_click = 0;
            yield return new WaitForSeconds(0);
        }

        /// <summary>
        /// Linear DOTween move; callers wait for _time seconds themselves because the completion
        /// callback is empty.
        /// </summary>
        public void TweenMove(Transform trans, Vector3 v3,float _time)
        {
            Tweener _tween = trans.DOMove(v3, _time);
            _tween.SetEase(Ease.Linear);
            _tween.SetLoops(1);
            _tween.onComplete = delegate ()
            {
            };
        }


        /// <summary>
        /// Sends five image buttons to the phone as JSON in the "b4x6" layout, taken from
        /// _path_blocks through _cands.
        /// </summary>
        private void PushButtons()
        {
            EmbeddedWebServer.ButtonsConfig _conf = new EmbeddedWebServer.ButtonsConfig();
            _conf.style = "b4x6";
            _conf.buttons = new EmbeddedWebServer.ButtonInfo[5];
            for (int i = 0; i < 5; i++)
            {
                _conf.buttons[i] = new EmbeddedWebServer.ButtonInfo();
                _conf.buttons[i].type = "image";
                _conf.buttons[i].url = string.Format("wawaji/{0}", _path_blocks[_cands[i]]);
                // The op is the file name before its first '.', and OnMessaged looks it up among
                // the sprite names.
                _conf.buttons[i].op = _path_blocks[_cands[i]].Split('.')[0];
            }
            
            _ews.pushEvent(JsonMapper.ToJson(_conf));
        }

        //手机端切换模式
        public void OnModeChanged(int v)
        {
            // 0 selects single mode; any other value selects double mode.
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
        /// Handles a button op from the phone by using the sprite with that name for all three
        /// items and starting the next question.
        /// </summary>
        public void OnMessaged(string v)
        {
            int _index = 0;
            
            if (_can_revive_op == Can_Recive_Op.Yes)
            {
                // The last sprite with a matching name wins; if none matches, _index stays 0 and
                // the first sprite is used.
                for (int i = 0; i < wawa_sprite_list.Count; i++)
                {
                    if (wawa_sprite_list[i].name == v)
                    {
                        _index = i;
                    }
                }
            
                wawa_sprite_list_Now.Clear();
                for (int i = 0; i < 3; i++)
                {
                    wawa_sprite_list_Now.Add(wawa_sprite_list[_index]);
                }

                Debug.Log(v);
                StartCoroutine(Double_Model_Init());
                _can_revive_op = Can_Recive_Op.No;
                parentPanel.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Runs when the phone scans the QR code: hides the panel, restarts at round 0, clears the
        /// numbers and waits for a button pick.
        /// </summary>
        public void OnScanSucceed()
        {
            rowMajorNavi._targets.Clear();
            for (int i = 0; i < 3; i++)
            {
                rowMajorNavi._targets.Add(shou_pos_list[i].transform);
            }
            // The single-mode button is a target too, so double mode can be left from here.
            rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_single").transform);
            rowMajorNavi._auto_navi_rows = 2;
            rowMajorNavi.Reload();
            erweima_Panel.transform.gameObject.SetActive(false);
            ti_index = 0;

            Navigator.Register("progressbar").Do("DoShowStar", 0);
            rowMajorNavi.enabled = false;

            jiashu_text.text = "";
                        
            beijiashu_text.text = "";
            
            he_text.text = "";

            for (int i = 0; i < 3; i++)
            {
                wawaParent.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = "";
            }
           
            // Opening the gate lets the next phone pick start the first question.
            PushButtons();
            parentPanel.gameObject.SetActive(true);
        }
    }
}
