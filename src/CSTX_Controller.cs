/*
 * Runs a five-round route quiz: each round loads one of five preset routes, plays a spoken prompt
 * per step, and moves a car one waypoint each time the player picks the right one of four buttons.
 * In single mode InitData shuffles the route order up front. In double mode a phone connected
 * through the embedded web server picks each round's route, and OnMessaged appends that choice to
 * the same order list. InitView copies the chosen route into the Now lists, which BtnClick, DoTrue
 * and the prompt coroutines read through ti_index (round) and true_index_click (step). Input is
 * held off with zhezhaoPanel and by disabling rowMajorNavi while feedback and audio run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using OTTUtils_1_0;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class CSTX_Controller : MonoBehaviour,PlayMode.DoubleMode
{
    public enum Person_Model
    {
        Single_Model,
        Double_Model
    }

    /// <summary>
    /// Decides what DoTrue does after a route is finished: Single_Model starts the next round at
    /// once, Double_Model waits for the phone to choose the next route.
    /// </summary>
    public Person_Model _person_model;

    /// <summary>
    /// Current round, 0 to 4; DoTrue ends the game once it reaches 5. It also picks the progress
    /// star and the entry of random_index_list_Now that InitView reads.
    /// </summary>
    public int ti_index;
    /// <summary>
    /// Current step within the route; it indexes index_list_Now and tigan_clip_list_Now, and
    /// true_index_click + 1 indexes luxian_list_Now as the car's next waypoint.
    /// </summary>
    public int true_index_click;

    /// <summary>
    /// File names offered to the phone as route images; PushButtons picks five of them through
    /// _cands and sends the part before the first dot as each button's op.
    /// </summary>
    public string[] _path_blocks;

    /// <summary>
    /// Route sprites whose names must equal the ops the phone sends back; OnMessaged turns a
    /// matching name's position in this list into the route index 0 to 4.
    /// </summary>
    public List<Sprite> xianlu_sprite_list=new List<Sprite>();

    public List<int> _cands=new List<int>();
    
    public List<GameObject> fangzi_obj_list=new List<GameObject>();

    /// <summary>
    /// Waypoints of the five routes. A route with n steps needs n + 1 points, since the car starts
    /// on point 0 and each correct answer moves it one point on; for example 3 answers need 4
    /// points.
    /// </summary>
    public List<Transform> luxian_list1 = new List<Transform>();
    public List<Transform> luxian_list2 = new List<Transform>();
    public List<Transform> luxian_list3 = new List<Transform>();
    public List<Transform> luxian_list4 = new List<Transform>();
    public List<Transform> luxian_list5 = new List<Transform>();

    public List<Transform> luxian_list_Now = new List<Transform>();
    
    /// <summary>
    /// Correct button per step of each route, stored 1-based to match the _index BtnClick receives,
    /// so values run 1 to 4.
    /// </summary>
    public List<int> index_list1 = new List<int>();
    public List<int> index_list2 = new List<int>();
    public List<int> index_list3 = new List<int>();
    public List<int> index_list4 = new List<int>();
    public List<int> index_list5 = new List<int>();
    public List<int> index_list_Now = new List<int>();

    /// <summary>
    /// Spoken prompt per step of each route; the prompt coroutines play the clip at
    /// true_index_click, so each list needs one clip per step.
    /// </summary>
    public List<AudioClip> tigan_clip_list1 = new List<AudioClip>();
    public List<AudioClip> tigan_clip_list2 = new List<AudioClip>();
    public List<AudioClip> tigan_clip_list3 = new List<AudioClip>();
    public List<AudioClip> tigan_clip_list4 = new List<AudioClip>();
    public List<AudioClip> tigan_clip_list5 = new List<AudioClip>();
    public List<AudioClip> tigan_clip_list_Now = new List<AudioClip>();

    /// <summary>
    /// Route order: entry ti_index names the route InitView loads. InitData fills it all at once in
    /// single mode; OnMessaged adds one entry per round in double mode.
    /// </summary>
    public List<int> random_index_list_Now = new List<int>();

    /// <summary>
    /// The first four are the cursor positions of the answer buttons; every navigation layout here
    /// puts them first.
    /// </summary>
    public List<Transform> shou_pos_list = new List<Transform>();


    public AudioSource _audio;
    /// <summary>
    /// Holds the current step's prompt; LaBaBtnClick replays whatever clip is left on it, while
    /// _audio carries feedback sounds.
    /// </summary>
    public AudioSource _audioAgain;

    /// <summary>
    /// Four answer buttons; child i's first grandchild is the marker BtnClick shows on the chosen
    /// button and later steps hide again.
    /// </summary>
    public Transform anniu_Group;
    public Transform qiche;

    //音效
    public AudioClip _clip_kecha;
    public AudioClip _clip_good;
    public AudioClip _clip_bad;
    public AudioClip _clip_didi;
    public AudioClip _clip_ber;
    public AudioClip _clip_da;
    public AudioClip _clip_nizhenbang;
    public AudioClip _clip_zaishishi;
    public AudioClip _clip_success;
    public AudioClip _clip_dati;
    public AudioClip _clip_yidong;

    public GameObject texiao;
    public GameObject audioAgainBtn;
    /// <summary>
    /// Blocking overlay shown while feedback plays and hidden once the next answer can be given.
    /// </summary>
    public GameObject zhezhaoPanel;

    private bool isShibie;

    private EmbeddedWebServer _ews;
    private RawImage _image_qrcode;
    private Text _text_ip;
    /// <summary>
    /// Position in the web server's IP list shown as QR code; saved under IP_Index so double mode
    /// starts on the last chosen address.
    /// </summary>
    private int _ip_index;

    public RowMajorNavi rowMajorNavi;

    private Transform shou_image_new;

    /// <summary>
    /// Counts wrong answers across rounds; DoFalse hands control to the error dialog once it passes
    /// 3, and no method here resets it.
    /// </summary>
    public int false_click;

    private Button audio_again_btn;
    public Transform shou_model_group;
    
    void Start()
    {
        // Buttons and panels are fetched from Navigator by name, and every layout change here
        // rebuilds rowMajorNavi._targets, sets the row count and calls Reload in that order.
        Navigator.Do("AttachCursorNavi", rowMajorNavi);
        
        Navigator.Register("replay"); 
        audio_again_btn = Navigator.Get<UnityEngine.UI.Button>("replay");
        Navigator.Get<UnityEngine.UI.Button>("replay").onClick.AddListener(()=> { LaBaBtnClick(); });
        Navigator.Register("progressbar").Do("DoClearAll");
        Navigator.Register("progressbar").Do("DoShowStar", ti_index);

        _ews = Navigator.Get<EmbeddedWebServer>("playmode_ews");
        single_toggle = Navigator.Get<UnityEngine.UI.Button>("playmode_single");
        double_toggle = Navigator.Get<UnityEngine.UI.Button>("playmode_double");
        erweima_Panel = Navigator.Get<QRCodePanel>("playmode_QRCodePanel");
        parentPanel = Navigator.Get<ParentPanel>("playmode_parentPanel");
        double_toggle.onClick.AddListener(() =>
        {
            _audioAgain.Stop();
            DoubleBtnClick();
        });
        // Leaving double mode first asks for confirmation; the cursor is confined to the OK and NO
        // buttons and starts on NO (target 1).
        single_toggle.onClick.AddListener(() =>
        {
            //切换到单机版, 搞个弹窗
            Navigator.Get("playmode_quitDoubleModePanel").gameObject.SetActive(true);
            rowMajorNavi._targets.Clear();
            rowMajorNavi._targets.Add(Navigator.Get<UnityEngine.UI.Button>("playmode_quitDoubleModeOK").transform);
            rowMajorNavi._targets.Add(Navigator.Get<UnityEngine.UI.Button>("playmode_quitDoubleModeNO").transform);
            rowMajorNavi._auto_navi_rows = 1;
            rowMajorNavi.Reload();
            rowMajorNavi.SetPos(rowMajorNavi._targets[1].transform);
        });
        Navigator.Get<UnityEngine.UI.Button>("playmode_quitDoubleModeOK").onClick.AddListener(() =>
        {
            Navigator.Get("playmode_quitDoubleModePanel").gameObject.SetActive(false);
            single_toggle.gameObject.SetActive(false);
            double_toggle.gameObject.SetActive(true);
            SingleBtnClick();
        });
        // Cancel restores the layout of whatever was showing: the QR panel with its child 4, or
        // the answer buttons with replay and the single-mode button.
        Navigator.Get<UnityEngine.UI.Button>("playmode_quitDoubleModeNO").onClick.AddListener(() =>
        {
            Navigator.Get("playmode_quitDoubleModePanel").gameObject.SetActive(false);

            if (erweima_Panel.gameObject.activeSelf) //在扫描区
            {
                rowMajorNavi._targets.Clear();
                rowMajorNavi._targets.Add(Navigator.Get<UnityEngine.UI.Button>("playmode_single").transform);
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
                rowMajorNavi._targets.Add(Navigator.Get<UnityEngine.UI.Button>("replay").transform);
                rowMajorNavi._targets.Add(Navigator.Get<UnityEngine.UI.Button>("playmode_single").transform);
                rowMajorNavi._auto_navi_rows = 2;
                rowMajorNavi.Reload();
                rowMajorNavi.SetPos(rowMajorNavi._targets[0].transform);
            }
        });
        // The QR image and IP text are found by child position inside the QR panel, so its
        // hierarchy order must stay as is.
        _image_qrcode = erweima_Panel.transform.GetChild(0).GetChild(0).GetComponent<RawImage>();
        _text_ip = erweima_Panel.transform.GetChild(2).GetComponent<Text>();
        

        // Navigation stays off until the intro dialog confirms; the dialog_ok callback then starts
        // the first prompt, which turns navigation back on.
        rowMajorNavi.enabled = false;
        rowMajorNavi.HideCursor(0);
        InitData();
        InitView();
        Navigator.Set("dialog_ok",()=>{
            rowMajorNavi.enabled = false;
            StartCoroutine(DelayAudioChuTi());
        });
        
        rowMajorNavi._targets.Clear();
        for (int i = 0; i < 4; i++)
        {
            rowMajorNavi._targets.Add(shou_pos_list[i].transform);
        }
        rowMajorNavi._targets.Add(Navigator.Get<UnityEngine.UI.Button>("replay").transform);
        rowMajorNavi._auto_navi_rows = 2;
        rowMajorNavi.Reload();

    }
    

    private void Update()
    {
        // Space rebuilds the full layout with both mode buttons added after the answer buttons and
        // replay.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            rowMajorNavi._targets.Clear();
            for (int i = 0; i < 4; i++)
            {
                rowMajorNavi._targets.Add(shou_pos_list[i].transform);
            }
            rowMajorNavi._targets.Add(Navigator.Get<UnityEngine.UI.Button>("replay").transform);
            rowMajorNavi._targets.Add(Navigator.Get<UnityEngine.UI.Button>("playmode_single").transform);
            rowMajorNavi._targets.Add(Navigator.Get<UnityEngine.UI.Button>("playmode_double").transform);
            rowMajorNavi._auto_navi_rows = 2;
            rowMajorNavi.Reload();
        }
    }

    /// <summary>
    /// Plays the current step's prompt after 1 s, keeping replay disabled for the next second so
    /// the two cannot overlap, then hides the overlay, enables navigation and puts the cursor on
    /// the first answer button.
    /// </summary>
    IEnumerator DelayAudioChuTi()
    {
        yield return new WaitForSeconds(1f);
        audio_again_btn.interactable = false;
        _audioAgain.clip = tigan_clip_list_Now[true_index_click];
        _audioAgain.Play();
        yield return new WaitForSeconds(1f);
        audio_again_btn.interactable = true;
        zhezhaoPanel.SetActive(false);
        rowMajorNavi.enabled = true;
        rowMajorNavi.SetPos(shou_pos_list[0]);
    }

    /// <summary>
    /// Shuffles 0 to 4 by sorting on a random key; for example [3, 0, 4, 1, 2] makes round 0 read
    /// 3, which selects luxian_list4.
    /// </summary>
    public void InitData()
    {
        random_index_list_Now.Clear();

        var list=new List<int>();
        for (int i = 0; i < 5; i++)
        {
            list.Add(i);
        }

        random_index_list_Now = list.OrderBy(r => Random.value).ToList(); //将列表乱序
    }

    /// <summary>
    /// Loads the route for round ti_index into the Now lists, resets the step to 0 and places the
    /// car on the route's first point. The Now lists are cleared first so two routes never mix.
    /// </summary>
    public void InitView()
    {
        luxian_list_Now.Clear();
        index_list_Now.Clear();
        tigan_clip_list_Now.Clear();

        // luxian_index must be 0 to 4. Any other value falls to default and leaves the Now lists
        // empty, and the position read below needs at least one route point.
        var luxian_index = random_index_list_Now[ti_index];
        switch (luxian_index)
        {
            case 0:
                for (int i = 0; i < luxian_list1.Count; i++)
                {
                    luxian_list_Now.Add(luxian_list1[i]);
                }

                for (int i = 0; i < index_list1.Count; i++)
                {
                    index_list_Now.Add(index_list1[i]);
                }

                for (int i = 0; i < tigan_clip_list1.Count; i++)
                {
                    tigan_clip_list_Now.Add(tigan_clip_list1[i]);
                }

                break;

            case 1:
                for (int i = 0; i < luxian_list2.Count; i++)
                {
                    luxian_list_Now.Add(luxian_list2[i]);
                }

                for (int i = 0; i < index_list2.Count; i++)
                {
                    index_list_Now.Add(index_list2[i]);
                }

                for (int i = 0; i < tigan_clip_list2.Count; i++)
                {
                    tigan_clip_list_Now.Add(tigan_clip_list2[i]);
                }

                break;

            case 2:
                for (int i = 0; i < luxian_list3.Count; i++)
                {
                    luxian_list_Now.Add(luxian_list3[i]);
                }

                for (int i = 0; i < index_list3.Count; i++)
                {
                    index_list_Now.Add(index_list3[i]);
                }

                for (int i = 0; i < tigan_clip_list3.Count; i++)
                {
                    tigan_clip_list_Now.Add(tigan_clip_list3[i]);
                }

                break;

            case 3:
                for (int i = 0; i < luxian_list4.Count; i++)
                {
                    luxian_list_Now.Add(luxian_list4[i]);
                }

                for (int i = 0; i < index_list4.Count; i++)
                {
                    index_list_Now.Add(index_list4[i]);
                }

                for (int i = 0; i < tigan_clip_list4.Count; i++)
                {
                    tigan_clip_list_Now.Add(tigan_clip_list4[i]);
                }

                break;

            case 4:
                for (int i = 0; i < luxian_list5.Count; i++)
                {
                    luxian_list_Now.Add(luxian_list5[i]);
                }

                for (int i = 0; i < index_list5.Count; i++)
                {
                    index_list_Now.Add(index_list5[i]);
                }

                for (int i = 0; i < tigan_clip_list5.Count; i++)
                {
                    tigan_clip_list_Now.Add(tigan_clip_list5[i]);
                }

                break;

            default:

                break;
        }


        true_index_click = 0;
        texiao.SetActive(false);

        // Placed directly, without a tween, so a new round never animates from the previous
        // route's end.
        qiche.transform.position = luxian_list_Now[0].transform.position;

        var o = index_list_Now[true_index_click];

        zhezhaoPanel.SetActive(false);
        Navigator.Register("progressbar").Do("DoShowStar", ti_index);
    }



    public void HaveTrue()
    {
        StartCoroutine(DoTrue());
    }

    public void HaveFalse()
    {
        StartCoroutine(DoFalse());
    }

    /// <summary>
    /// Plays the correct-answer sequence with the overlay up, then either prompts the next step or
    /// closes the route and moves to the next round.
    /// </summary>
    private IEnumerator DoTrue()
    {
        zhezhaoPanel.SetActive(true);
        _audio.clip = _clip_good;
        _audio.Play();
        var o = index_list_Now[true_index_click];
        
        yield return new WaitForSeconds(1.0f);
        // The car moves toward the next waypoint over 0.5 s; the 1 s wait after it covers the
        // tween before markers clear and the step advances.
        TweenMove(qiche.transform,luxian_list_Now[true_index_click+1].transform.position,0.5f);
        _audio.clip = _clip_yidong;
        _audio.Play();
        yield return new WaitForSeconds(1.0f);

        for (int i = 0; i < 4; i++)
        {
            anniu_Group.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(false);
        }

        true_index_click++;
        // The route is done once the step count equals the number of answers; with 3 answers that
        // is after the third correct pick, when the car sits on point 3.
        if (true_index_click == index_list_Now.Count)
        {
            texiao.SetActive(true);
            _audio.clip = _clip_success;
            _audio.Play();
            rowMajorNavi.enabled = false;
            yield return new WaitForSeconds(2.0f);

            // Rounds 0 to 4 make five routes; after the fifth the answer dialog runs and its
            // callback starts DelayNext.
            ti_index++;
            if (ti_index < 5)
            {
                if (_person_model==Person_Model.Single_Model)
                {
                    InitView();
                    StartCoroutine(DelayAudioChuTi());
                }
                else
                {
                    // Double mode hands the route choice to the phone: buttons are pushed, the
                    // choice panel shows and the gate reopens so OnMessaged accepts one reply.
                    PushButtons();
                    parentPanel.transform.gameObject.SetActive(true);
                    Double_Model_Init();
                    _can_revive_op = Can_Recive_Op.Yes;
                    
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
        else
        {
            StartCoroutine(DelayAudioChuTi());
        }
        
    }

    IEnumerator DelayNext()
    {
        yield return new WaitForSeconds(1f);
        Navigator.Next();
    }

    /// <summary>
    /// Wrong pick: bad sound and shake animation, step unchanged so the same answer is asked again.
    /// The first three wrong picks return input directly; from the fourth on (false_click &gt; 3)
    /// the error dialog runs first and its callback clears markers, hides the overlay and
    /// re-enables navigation.
    /// </summary>
    private IEnumerator DoFalse()
    {
        false_click++;
        zhezhaoPanel.SetActive(true);
        yield return new WaitForSeconds(0f);
        _audio.clip = _clip_bad;
        _audio.Play();

        qiche.GetComponent<Animator>().SetTrigger("doudong");
        yield return new WaitForSeconds(1.0f);

        if (false_click > 3)
        {
            Navigator.Do("error", new Action(() =>
            {
                for (int i = 0; i < 4; i++)
                {
                    anniu_Group.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(false);
                }

                zhezhaoPanel.SetActive(false);

                rowMajorNavi.enabled = true;      
                Debug.Log("error au end");
            }));
        }
        else
        {
            for (int i = 0; i < 4; i++)
            {
                anniu_Group.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(false);
            }

            zhezhaoPanel.SetActive(false);

            
            rowMajorNavi.enabled = true; 
        }
        
    }

    /// <summary>
    /// Restarts from round 0 with a new order. StopAllCoroutines cancels pending feedback or prompt
    /// coroutines of this component so none can advance the old round after the reset.
    /// </summary>
    public void AgainBtnClick()
    {
        Navigator.Register("progressbar").Do("DoClearAll");
        StopAllCoroutines();
        ti_index = 0;
        true_index_click = 0;
        InitData();
        InitView();
        StartCoroutine(DelayAudioChuTi());
    }

    /// <summary>
    /// _index is 1-based (1 to 4), hence child _index - 1. Navigation goes off at once so a second
    /// pick cannot arrive before DoTrue or DoFalse runs; picking button 2 when
    /// index_list_Now[true_index_click] is 2 counts as correct.
    /// </summary>
    public void BtnClick(int _index)
    {
        rowMajorNavi.enabled = false;
        for (int i = 0; i < 4; i++)
        {
            anniu_Group.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(false);
        }

        anniu_Group.GetChild(_index - 1).GetChild(0).GetChild(0).gameObject.SetActive(true);

        //判断对错逻辑
        if (_index == index_list_Now[true_index_click])
        {
            HaveTrue();
        }
        else
        {
            HaveFalse();
        }
    }

    /// <summary>
    /// Replays the prompt; replay and navigation stay disabled through the 0.4 s lead-in and one
    /// second of playback.
    /// </summary>
    public void LaBaBtnClick()
    {
        audio_again_btn.interactable = false;
        rowMajorNavi.enabled = false;
        StartCoroutine(DelayAudioAgain());
    }

    private IEnumerator DelayAudioAgain()
    {
        yield return new WaitForSeconds(.4f);
        _audioAgain.Play();
        rowMajorNavi.enabled = false;
        yield return new WaitForSeconds(1.0f);
        audio_again_btn.interactable = true;
        rowMajorNavi.enabled = true;
    }

    /// <summary>
    /// Switches to single mode and starts over: closes the route-choice gate so later phone
    /// messages are ignored, reshuffles all five routes and plays the first prompt, which enables
    /// navigation.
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
        rowMajorNavi._targets.Add(Navigator.Get<UnityEngine.UI.Button>("replay").transform);
        rowMajorNavi._auto_navi_rows = 2;
        rowMajorNavi.Reload();
        rowMajorNavi.enabled = false;


        
 
        ti_index = 0;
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
    /// Switches to double mode: shows the QR code for the saved address, pushes the route buttons
    /// to the phone and replaces the server handler. Until the phone scans, the cursor moves only
    /// between the single-mode button and the QR panel's child 4.
    /// </summary>
    public void DoubleBtnClick()
    {
        _can_revive_op = Can_Recive_Op.Yes;
        single_toggle.gameObject.SetActive(true);
        double_toggle.gameObject.SetActive(false);
        
        rowMajorNavi._targets.Clear();
        rowMajorNavi._targets.Add(Navigator.Get<UnityEngine.UI.Button>("playmode_single").transform);
        rowMajorNavi._targets.Add(erweima_Panel.transform.GetChild(4));
        rowMajorNavi._auto_navi_rows = 2;
        rowMajorNavi.Reload();
        rowMajorNavi.SetPos(rowMajorNavi._targets[0].transform);

        Double_Model_Init();
        Navigator.Register("progressbar").Do("DoClearAll");
        erweima_Panel.transform.gameObject.SetActive(true);
        _person_model = Person_Model.Double_Model;
        
        

        // PlayerPrefs returns 0 when the key is missing; a saved index past the current IP list,
        // for example 5 with 2 addresses, falls back to 0.
        _ip_index = PlayerPrefs.GetInt("IP_Index");
        Debug.Log(_ip_index+"__默认ip是第几个");
        
        string[] ipArray = _ews.GetIPs();
        if (_ip_index < 0 || _ip_index > ipArray.Length - 1)
        {
            _ip_index = 0;
        }
        _image_qrcode.texture=_ews.GetQRCode(ipArray[_ip_index]);
        _text_ip.text = ipArray[_ip_index];
       
        
        PushButtons();
        // Removing old listeners keeps repeated entries into double mode from handling each
        // message more than once. A null op means the phone has connected; any other value is the
        // op of a pushed button.
        _ews._simple_handler.RemoveAllListeners();
        _ews._simple_handler.AddListener((op) =>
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

    public enum Can_Recive_Op
    {
        Yes,No
    }
    
    public void Double_Model_Init()
    {
       
        audio_again_btn.interactable = true;
        
    }
    
    /// <summary>
    /// Double-mode prompt: a 2.5 s answer cue on _audio, then the step prompt as in
    /// DelayAudioChuTi. The cursor is placed first and navigation enabled 0.5 s later.
    /// </summary>
    IEnumerator Double_Model_DelayAudioChuTi()
    {
        this._audio.clip = this._clip_dati;
        this._audio.Play();

        yield return new WaitForSeconds(2.5f);
        audio_again_btn.interactable = false;
        _audioAgain.clip = tigan_clip_list_Now[true_index_click];
        _audioAgain.Play();
        yield return new WaitForSeconds(1f);
        audio_again_btn.interactable = true;
        zhezhaoPanel.SetActive(false);
        rowMajorNavi.SetPos(shou_pos_list[0]);
        yield return new WaitForSeconds(0.5f);
        rowMajorNavi.enabled = true;

    }
    
           
        private Button single_toggle;
        private Button double_toggle;
        private QRCodePanel erweima_Panel;
        private ParentPanel parentPanel;

        /// <summary>
        /// Gate for phone route choices; Yes lets one OnMessaged call load a route.
        /// </summary>
        public Can_Recive_Op _can_revive_op;
        

        /// <summary>
        /// Cycles to the next address and wraps around; with 3 addresses index 2 goes to 0. The
        /// choice is saved so DoubleBtnClick shows it first next time.
        /// </summary>
        public void SwitchIpBtnClick()
        {
            string[] ipArray = _ews.GetIPs();
            _ip_index++;
            if (_ip_index > ipArray.Length - 1)
            {
                _ip_index = 0;
            }

            _image_qrcode.texture = _ews.GetQRCode(ipArray[_ip_index]);
            _text_ip.text = ipArray[_ip_index];
            Debug.Log("switch");
            PlayerPrefs.SetInt("IP_Index",_ip_index);
        }
        
        /// <summary>
        /// Moves trans linearly to v3 in _time seconds; callers wait on their own timers rather
        /// than on completion.
        /// </summary>
        public void TweenMove(Transform trans, Vector3 v3,float _time)
        {
            //设置补间
            var tween =trans.DOMove(v3, _time).SetEase(DG.Tweening.Ease.Linear).SetLoops(1);
            tween.onComplete = () => { return; };
            
        }
        
        /// <summary>
        /// Sends the phone five image buttons for _cands[0] to _cands[4]: url is the file under
        /// chengshitanxian/, op is the file name before its first dot, so "x.png" gives op "x".
        /// _cands needs at least five valid indexes into _path_blocks.
        /// </summary>
        private void PushButtons()
        {
            var buttonConfig = new EmbeddedWebServer.ButtonsConfig();
            buttonConfig.style = "b9x4";
            buttonConfig.buttons = new EmbeddedWebServer.ButtonInfo[5];
            for (int i = 0; i < 5; i++)
            {
                buttonConfig.buttons[i] = new EmbeddedWebServer.ButtonInfo();
                buttonConfig.buttons[i].type = "image";
                buttonConfig.buttons[i].url = string.Format("chengshitanxian/{0}",_path_blocks[_cands[i]]);
                buttonConfig.buttons[i].op = _path_blocks[_cands[i]].Split('.')[0];
            }
            _ews.pushEvent(JsonMapper_1_0.JsonMapper.ToJson(buttonConfig));
        }
        
        /// <summary>
        /// 0 selects single mode, any other value double; the toggle for the active mode is made
        /// non-interactive.
        /// </summary>
        public void OnModeChanged(int v)
        {
            //激活单机模式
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
        /// Appends the route whose sprite name equals the op, then loads it for round ti_index.
        /// OnScanSucceed clears the list and sets ti_index to 0, so with unique sprite names the
        /// first accepted choice is entry 0 for round 0, the second entry 1 for round 1.
        /// </summary>
        public void OnMessaged(string v)
        {
            // Only one route choice is taken per round. The gate closes below and reopens only
            // when DoTrue finishes a route, double mode is entered again or the phone scans.
            if (_can_revive_op==Can_Recive_Op.Yes)
            {
                for (int i = 0; i < xianlu_sprite_list.Count; i++)
                {
                    if (xianlu_sprite_list[i].name == v)
                    {
                        random_index_list_Now.Add(i);
                    }
                }
                parentPanel.transform.gameObject.SetActive(false);
                
                InitView();
                 StartCoroutine(Double_Model_DelayAudioChuTi());
                Navigator.Register("progressbar").Do("DoShowStar", ti_index);

                _can_revive_op=Can_Recive_Op.No;
            }


        }

        /// <summary>
        /// Runs when the phone connects: hides the QR panel, sets the answer layout plus the
        /// single-mode button, keeps navigation off until a route is chosen, shows the route-choice
        /// panel and resets round and route order before opening the gate.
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
            rowMajorNavi._targets.Add(Navigator.Get<UnityEngine.UI.Button>("replay").transform);
            rowMajorNavi._targets.Add(Navigator.Get<UnityEngine.UI.Button>("playmode_single").transform);
            rowMajorNavi._auto_navi_rows = 2;
            rowMajorNavi.Reload();
            
            
            rowMajorNavi.enabled = false;
            rowMajorNavi.enabled = false;

            parentPanel.transform.gameObject.SetActive(true);
            //弹出题的框

            PushButtons();
            random_index_list_Now.Clear();
            ti_index = 0;
            _can_revive_op = Can_Recive_Op.Yes;
        }
}
