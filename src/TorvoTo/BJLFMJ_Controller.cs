/*
 * Runs a five-card listening game: each question plays a clip from one of two clip lists, and the
 * player picks one of five cards whose images are shuffled once at start. Start wires up the
 * navigator, the replay button and the two-device controls, then builds the card order.
 * AgainBtnClick fills random_int_list with target indices, and DelayAudioNum then
 * DelayAudioZuHeNum play the clip for random_int_list[ti_index] and unlock input. BiJiLinBtnClick
 * records each pick as an answer string and hands off to ClickTrue or ClickFalse, which either
 * advance the question or repeat it. In two-device mode an embedded web server receives a button
 * set, and each message accepted by OnMessaged appends one target and runs Double_Model_Init. The
 * mask panel, rowMajorNavi.enabled and the replay button's interactable flag act as shared input
 * locks, switched on and off by these coroutines around clips and feedback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using OTTUtils_1_0;
using PlayMode;
using JsonMapper_1_0;

namespace TorvoTo
{
    /// <summary>
    /// Implements DoubleMode through OnModeChanged, which routes to SingleBtnClick or
    /// DoubleBtnClick.
    /// </summary>
    public class BJLFMJ_Controller : MonoBehaviour, DoubleMode
    {
        /// <summary>
        /// In Double_Model, a nandu 3 round does not play the next question locally after a correct
        /// pick; it waits for a remote message instead (see ClickTrue and OnMessaged).
        /// </summary>
        public enum Person_Model
        {
            Single_Model,
            Double_Model
        }
        /// <summary>
        /// Set only by SingleBtnClick and DoubleBtnClick. The nandu field below picks the clip
        /// direction: 1, 2 and 3 are handled, and any other value plays no question clip.
        /// </summary>
        public Person_Model _person_model;
        //题干种类
        public int nandu = 1;

        //题干
        public List<Sprite> sprite_list = new List<Sprite>();
        /// <summary>
        /// Reward pictures. They share indices with sprite_list, so entry k goes with card image k.
        /// </summary>
        public List<Sprite> sprite_buy_list = new List<Sprite>();
        /// <summary>
        /// sprite_buy_list reordered in Start by int_sprite_list, so entry i is the reward for the
        /// card at position i.
        /// </summary>
        private List<Sprite> sprite_buy_list_Now = new List<Sprite>();
        //语音
        public List<AudioClip> _clip_toptolow = new List<AudioClip>();
        /// <summary>
        /// Both clip lists are indexed by a target from 0 to 4. Low-to-top answers are recorded as
        /// 5 minus the index, top-to-low answers as the index plus 1.
        /// </summary>
        public List<AudioClip> _clip_lowtotop = new List<AudioClip>();

        //关键list
        public List<int> int_sprite_list = new List<int>();
        /// <summary>
        /// Target card per question. In single mode AgainBtnClick fills it with five values from 0
        /// to 4, and values may repeat. In two-device mode it is cleared and then grows by one
        /// entry per accepted message.
        /// </summary>
        public List<int> random_int_list = new List<int>();
        public List<GameObject> mayi_obj_list = new List<GameObject>();
        public List<Transform> trans_list = new List<Transform>();
        /// <summary>
        /// Entries look like "(nandu, direction, target, pick, Y/N)". The direction field is 0 for
        /// low-to-top and 1 for top-to-low.
        /// </summary>
        public List<string> answer_list = new List<string>();
        /// <summary>
        /// Filled only by AgainBtnClickWuJiBie as "(nandu, replay_count - 2, next_count)".
        /// </summary>
        public List<string> replayCount_list = new List<string>();
        /// <summary>
        /// Written only on correct picks, as "(nandu, direction, target, re-asks)".
        /// </summary>
        public List<string> reAsk_count_list = new List<string>();

        /// <summary>
        /// Zero-based position of the current question in the round. Only ClickTrue advances it,
        /// and several methods reset it to 0.
        /// </summary>
        public int ti_index = 0;
        public Transform bingjilin_panel;
        public GameObject bingjilin;
        public AudioSource _audio_again;
        public AudioSource _audio_dongwu;
        /// <summary>
        /// Plays feedback sounds (good, bad, prompts). This keeps the question clip in _audio_again
        /// available for replay.
        /// </summary>
        public AudioSource _audio_fankui;

        public AudioClip _clip_bad;
        public AudioClip _clip_good;
        public AudioClip _clip_zou;
        //点击正确语音
        public AudioClip _clip_ber;

        public AudioClip _clip_dati;
        public AudioClip _clip_xuanduile;
        public AudioClip _clip_zaishishi;

        //随机种子
        public int ran_in;
        //遮罩
        public GameObject zhezhaoPanel;
        //滑的候选索引
        private int mayi_index;
        //重问次数
        public int reAsk_count = 0;
        //重玩次数
        public int replay_count = 0;
        public int next_count = 0;
        //手波标注list
        public List<string> toptolow_tigan_list = new List<string>();
        public List<string> lowtotpop_tigan_list = new List<string>();
        //导航组件
        public RowMajorNavi rowMajorNavi;
        public GameObject shou_audio_pos;
        public Transform shou_model_group;
        /// <summary>
        /// The first five entries are the card navigation targets, so the list needs at least five.
        /// </summary>
        public List<Transform> shou_pos_list = new List<Transform>();
        //粒子手
        private Transform shou_image_new;
        /// <summary>
        /// Wrong picks since the question started. DelayAudioNum and Double_Model_Init reset it,
        /// and a value above 3 brings up the error dialog.
        /// </summary>
        public int false_click = 0;
        private Button audio_again_btn;
        private string tigan_str = "";
        public List<int> _cands = new List<int>();

        private ParentPanel parentPanel;
        public Animator xiaoqu_bance_Anim;

        //可输入扫码许可
        public enum Can_Recive_Op
        {
            Yes,
            No
        }
        /// <summary>
        /// Gate for OnMessaged. While it is No, incoming button messages are ignored.
        /// </summary>
        public Can_Recive_Op _can_revive_op;

        private EmbeddedWebServer _ews;

        //双端模式
        private RawImage _image_qrcode;
        private Text _text_ip;
        private int _ip_index;
        private QRCodePanel erweima_Panel;

        private Button single_toggle;
        private Button double_toggle;

        /// <summary>
        /// Labels for the ten remote buttons built by PushButtons. It needs at least ten entries.
        /// </summary>
        public string[] _path_blocks;

        /// <summary>
        /// Target index taken from the last matched remote message. Double_Model_Init consumes it.
        /// </summary>
        private int ceng_index;

        /// <summary>
        /// Handle of the running DelayAudioAgain, kept so switching to double mode can cancel its
        /// delayed unlock.
        /// </summary>
        private Coroutine audio_again_coroutine;


        private void Start()
        {
            #region 绑定导航组件
            // The cursor navigator is attached first because every later step edits
            // rowMajorNavi._targets.
            Navigator.Do("AttachCursorNavi", rowMajorNavi, null);
            #endregion
            #region 绑定复听指令
            Navigator.Register("replay");
            audio_again_btn = Navigator.Get<Button>("replay");//绑定复听按钮
            // The replay handler counts a re-ask and replays whatever clip _audio_again holds at
            // that moment.
            Navigator.Get<Button>("replay").onClick.AddListener(() => { AudioAgainBtnClick(); });

            //星星清空  第一个参数是ti_index最开始的值，从0开始计数
            Navigator.Register("progressbar").Do("DoClearAll");
            // Clears the stars and then shows the star for ti_index, which is still 0 here.
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);
            #endregion

            #region 绑定关于双端模式的元素
            _ews = Navigator.Get<EmbeddedWebServer>("playmode_ews");
            single_toggle = Navigator.Get<Button>("playmode_single");
            double_toggle = Navigator.Get<Button>("playmode_double");
            erweima_Panel = Navigator.Get<QRCodePanel>("playmode_QRCodePanel");
            parentPanel = Navigator.Get<ParentPanel>("playmode_parentPanel");
            #endregion

            #region 绑定双端的按钮事件
            //开启家长模式
            double_toggle.onClick.AddListener(() =>
            {
                //关闭语音复听的循环，关闭复听的音频播放，复听button可点击，家长界面关闭，动物音频可点击
                if (audio_again_coroutine != null)
                {
                    // Stopping it keeps DelayAudioAgain from reopening input and hiding the mask
                    // after the mode has switched.
                    this.StopCoroutine(audio_again_coroutine);
                    audio_again_coroutine = null;
                }
                _audio_again.Stop();
                audio_again_btn.interactable = true;
                zhezhaoPanel.SetActive(false);
                rowMajorNavi.enabled = true;
                //进入双端模式

                DoubleBtnClick();
            });
            //关闭家长模式
            single_toggle.onClick.AddListener(() =>
            {
                Navigator.Get("playmode_quitDoubleModePanel").gameObject.SetActive(true);

                // Navigation is narrowed to the two confirm buttons, one per row, with the cursor
                // starting on the second one (NO).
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
                // Cancelling restores the earlier navigation. While the QR panel is open, that is
                // the single toggle and the panel's fifth child; otherwise it is the five cards,
                // replay and the toggle.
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
                    for (int i = 0; i < 5; i++)
                    {
                        rowMajorNavi._targets.Add(shou_pos_list[i].transform);
                    }
                    rowMajorNavi._targets.Add(Navigator.Get<Button>("replay").transform);
                    rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_single").transform);
                    rowMajorNavi._auto_navi_rows = 6;
                    rowMajorNavi.Reload();
                    rowMajorNavi.SetPos(rowMajorNavi._targets[0].transform);
                }


            });




            // The QR image and the IP label are found by fixed child positions inside the QR
            // panel, so reordering its children breaks these lookups.
            _image_qrcode = erweima_Panel.transform.GetChild(0).GetChild(0).GetComponent<RawImage>();
            _text_ip = erweima_Panel.transform.GetChild(2).GetComponent<Text>();
            #endregion


            // Navigation stays off until a question clip has played. DelayAudioZuHeNum turns it
            // back on.
            rowMajorNavi.enabled = false;
            //关闭导航
            rowMajorNavi.HideCursor(0f);
            //打开进度条
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);



            //声用list里int随机负值进去，然后封装到Sprite list里
            List<int> Scramble_index_list = new List<int>();
            
            //按顺序赋种子int字段(用作刮刮乐。封装图片的字段)
            for (int i = 0; i < 5; i++)
            {
                // Builds 0..4 and then shuffles it by sorting on a random key, which gives a
                // permutation such as 3,0,4,1,2. That permutation decides which picture each card
                // shows.
                int_sprite_list.Add(i);
            }
            //开始乱序,变为乱序字段(用作刮刮乐。封装图片的字段)
            Scramble_index_list = int_sprite_list.OrderBy(r => UnityEngine.Random.value).ToList();
            //赋值主字段
            int_sprite_list.Clear();
            for (int i = 0; i < 5; i++)
            {
                // The list is cleared and refilled from the shuffled copy, so int_sprite_list
                // itself keeps its identity for the inspector.
                int_sprite_list.Add(Scramble_index_list[i]);
            }

            //刮刮乐赋值
            for (int i = 0; i < 5; i++)
            {
                // Card i shows sprite_list[int_sprite_list[i]]. With the permutation 3,0,4,1,2,
                // card 0 shows picture 3. The image sits at a fixed depth under the card, five
                // levels down.
                bingjilin_panel.GetChild(0).GetChild(i).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = sprite_list[int_sprite_list[i]];
            }

            //出现的动物图片赋值
            sprite_buy_list_Now.Clear();
            for (int i = 0; i < 5; i++)
            {
                // Keeps the reward pictures in card order, so index i here matches card i.
                sprite_buy_list_Now.Add(sprite_buy_list[int_sprite_list[i]]);
            }

            //进入程序后，立即复听第一题。
            AgainBtnClick();
            //对话框回调
            Navigator.Set("dialog_ok", new Action(() => {
                // Confirming the opening dialog starts the first clip. The AgainBtnClick call
                // above only prepares the targets and plays no audio.
                rowMajorNavi.enabled = false;
                StartCoroutine(DelayAudioNum());
            }));

            //导航点设置
            rowMajorNavi._targets.Clear();
            // Five cards plus replay gives six targets, laid out in six rows.
            for (int i = 0; i < 5; i++)
            {
                rowMajorNavi._targets.Add(shou_pos_list[i].transform);
            }
            rowMajorNavi._targets.Add(Navigator.Get<Button>("replay").transform);
            rowMajorNavi._auto_navi_rows = 6;
            rowMajorNavi.Reload();

        }
        //随机排序0-5 然后将种子字段封装到random字段里(用作随机出种子。答案是random_int_list[0] first到[5]fifth)
        public void AgainBtnClick()
        {
            // Counts every call, including the ones from Start and from SingleBtnClick.
            replay_count++;
            List<int> Scramble_int_list = new List<int>();
            random_int_list.Clear();
            for (int i = 0; i < 5; i++)
            {
                // Range(0, 5) on ints excludes 5, so each target is 0 to 4. The values are drawn
                // independently and can repeat, for example 2,2,0,4,1, and the shuffle afterwards
                // only changes their order.
                Scramble_int_list.Add(UnityEngine.Random.Range(0, 5));
            }
            
            //开始乱序
            random_int_list = Scramble_int_list.OrderBy(r => UnityEngine.Random.value).ToList();

            //遮罩显示
            zhezhaoPanel.SetActive(true);
            //星星清空
            Navigator.Register("progressbar").Do("DoClearAll");
            //重置进度条
            ti_index = 0;
            // Resets the round to its first question. The caller still has to start DelayAudioNum
            // to play it.
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);
        }
        public void AgainBtnClickWuJiBie()
        {
            replay_count++;
            // Example: with nandu 1, replay_count 3 before the call and next_count 0, the count
            // becomes 4 and "(1,2,0)" is stored.
            replayCount_list.Add("(" + nandu.ToString() + ","  + (replay_count-1-1).ToString() + "," + next_count.ToString() + ")");
            // Both counters start over for the new round.
            replay_count = 0;
            next_count = 0;
            List<int> Scramble_int_list = new List<int>();
            random_int_list.Clear();
            for (int i = 0; i < 5; i++)
            {
                Scramble_int_list.Add(UnityEngine.Random.Range(0, 5));
            }
            random_int_list = Scramble_int_list.OrderBy(r => UnityEngine.Random.value).ToList();
            zhezhaoPanel.SetActive(true);
            Navigator.Register("progressbar").Do("DoClearAll");
            ti_index = 0;
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);
            // Unlike AgainBtnClick, this variant starts the first clip itself.
            StartCoroutine(DelayAudioNum());
        }
        IEnumerator DelayAudioNum()
        {
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);
            // A new question starts with no wrong picks counted.
            false_click = 0;
            yield return new WaitForSeconds(1f);
            StartCoroutine(DelayAudioZuHeNum());
        }
        IEnumerator DelayAudioZuHeNum()
        {
            // Chooses the clip list by difficulty: 1 uses low-to-top, 2 uses top-to-low, and 3
            // picks one at random and stores the choice in ran_in for BiJiLinBtnClick.
            switch(nandu)
            {
                case 1:
                    _audio_again.clip = _clip_lowtotop[random_int_list[ti_index]];
                    _audio_again.Play();
                    break;
                case 2:
                    _audio_again.clip = _clip_toptolow[random_int_list[ti_index]];
                    _audio_again.Play();
                    break;
                case 3:
                    // Range(1, 3) on ints yields 1 or 2.
                    ran_in = UnityEngine.Random.Range(1, 3);
                    switch(ran_in)
                    {
                        case 1:
                            _audio_again.clip = _clip_lowtotop[random_int_list[ti_index]];
                            _audio_again.Play();
                            break;
                        case 2:
                            _audio_again.clip = _clip_toptolow[random_int_list[ti_index]];
                            _audio_again.Play();
                            break;
                    }
                    break;
            }
            // Replay stays locked for 4.5 s while the clip plays. After that, input opens with the
            // cursor on the first card and the mask is hidden.
            audio_again_btn.interactable = false;
            yield return new WaitForSeconds(4.5f);
            audio_again_btn.interactable = true;
            rowMajorNavi.enabled = true;
            rowMajorNavi.SetPos(shou_pos_list[0]);
            zhezhaoPanel.SetActive(false);
        }




        //刮刮乐的点击
        public void BiJiLinBtnClick(int _index)
        {        
            // Navigation is switched off at once so a second pick cannot arrive. ClickTrue or
            // ClickFalse turns it back on.
            rowMajorNavi.enabled = false;
            // After the fifth question a click is ignored, and navigation stays off.
            if (ti_index >= 5)
            {
                return;
            }
            // Each branch compares the picked card with random_int_list[ti_index] and only changes
            // how the record is written.
            switch (nandu)
            {
                case 1:
                    if (_index == random_int_list[ti_index])
                    {
                        // Low-to-top records count from the far end: target 0 is written as 5 and
                        // target 4 as 1. For example, target 1 picked correctly gives
                        // "(1,0,4,4,Y)".
                        answer_list.Add("(1,0," + (5-random_int_list[ti_index]).ToString() + "," + (5-_index).ToString() + ",Y)");
                        // The re-ask count is logged only when the pick is correct, and then the
                        // counter starts over.
                        reAsk_count_list.Add("(1,0," + (5 - random_int_list[ti_index]).ToString() + "," + reAsk_count.ToString() +  ")");
                        reAsk_count = 0;
                        StartCoroutine(ClickTrue());
                        Debug.Log("答对了");
                    }
                    else
                    {
                        answer_list.Add("(1,0," + (5 - random_int_list[ti_index]).ToString() + "," + (5 - _index).ToString() + ",N)");
                        StartCoroutine(ClickFalse());
                        Debug.Log("答错了");
                    }
                    break;
                case 2:
                    if (_index == random_int_list[ti_index])
                    {
                        // Top-to-low records are 1-based. For example, target 2 picked as card 3
                        // gives "(2,1,3,4,N)" in the wrong branch.
                        answer_list.Add("(2,1," + (random_int_list[ti_index] + 1).ToString() + "," + (_index + 1).ToString() + ",Y)");
                        reAsk_count_list.Add("(2,1," + (random_int_list[ti_index] + 1).ToString() + "," + reAsk_count.ToString() + ")");
                        reAsk_count = 0;
                        StartCoroutine(ClickTrue());
                        Debug.Log("答对了");
                    }
                    else
                    {
                        answer_list.Add("(2,1," + (random_int_list[ti_index] + 1).ToString() + "," + (_index + 1).ToString() + ",N)");
                        StartCoroutine(ClickFalse());
                        Debug.Log("答错了");
                    }
                    break;
                case 3:
                    // ran_in comes from DelayAudioZuHeNum in single mode or from OnMessaged in
                    // two-device mode, so the record matches the clip that was actually played.
                    switch (ran_in)
                    {
                        case 1:
                            if (_index == random_int_list[ti_index])
                            {
                                answer_list.Add("(3,0," + (5 - random_int_list[ti_index]).ToString() + "," + (5 - _index).ToString() + ",Y)");
                                reAsk_count_list.Add("(3,0," + (5 - random_int_list[ti_index]).ToString() + "," + reAsk_count.ToString() + ")");
                                reAsk_count = 0;
                                StartCoroutine(ClickTrue());
                                Debug.Log("答对了");
                            }
                            else
                            {
                                answer_list.Add("(3,0," + (5 - random_int_list[ti_index]).ToString() + "," + (5 - _index).ToString() + ",N)");
                                StartCoroutine(ClickFalse());
                                Debug.Log("答错了");
                            }
                            break;
                        case 2:
                            if (_index== random_int_list[ti_index])
                            {
                                answer_list.Add("(3,1," + (random_int_list[ti_index] + 1).ToString() + "," + (_index + 1).ToString() + ",Y)");
                                reAsk_count_list.Add("(3,1," + (random_int_list[ti_index] + 1).ToString() + "," + reAsk_count.ToString() + ")");
                                reAsk_count = 0;
                                StartCoroutine(ClickTrue());
                                Debug.Log("答对了");
                            }
                            else
                            {
                                answer_list.Add("(3,1," + (random_int_list[ti_index] + 1).ToString() + "," + (_index + 1).ToString() + ",N)");
                                StartCoroutine(ClickFalse());
                                Debug.Log("答错了");
                            }
                            break;
                    }
                    break;
            }
        }

        IEnumerator ClickTrue()
        {
            // The full sequence takes about 4.8 s (1 + 2 + 1.5 + 0.3), and input stays locked
            // throughout.
            rowMajorNavi.enabled = false;
            zhezhaoPanel.SetActive(true);
            _audio_fankui.clip = _clip_good;
            _audio_fankui.Play();
            yield return new WaitForSeconds(1f);
            _audio_fankui.clip = _clip_xuanduile;
            _audio_fankui.Play();
            xiaoqu_bance_Anim.SetTrigger("true");
            yield return new WaitForSeconds(2f);
            //显示正确图片
            bingjilin.transform.GetComponent<Image>().sprite = sprite_buy_list_Now[random_int_list[ti_index]];
            bingjilin.SetActive(true);
            _audio_fankui.clip = _clip_ber;
            _audio_fankui.Play();
            yield return new WaitForSeconds(1.5f);
            //关闭正确正确动物
            bingjilin.SetActive(false);
            yield return new WaitForSeconds(0.3f);
            // ti_index advances only here. A wrong pick leaves it unchanged, so the same target is
            // asked again.
            ti_index++;
            //萌新模式下触发复听按钮
            switch(nandu)
            {
                // nandu 1 and 2 ask 3 questions and nandu 3 asks 5; after the last one the answer
                // dialog is raised.
                case 1:
                    if (ti_index < 3)
                    {
                        StartCoroutine(DelayAudioNum());
                    }
                    else
                    {
                        // The answer dialog's callback moves on through DelayNext.
                        Navigator.Do("answer", new Action(() => StartCoroutine(DelayNext())));
                    }
                    break;
                case 2:
                    if (ti_index < 3)
                    {
                        StartCoroutine(DelayAudioNum());
                    }
                    else
                    {
                        Navigator.Do("answer", new Action(() => StartCoroutine(DelayNext())));
                    }
                    break;
                case 3:
                    if (ti_index < 5)
                    {
                        // In two-device mode the next question is not played here. The buttons are
                        // pushed again, the parent panel is shown, and the gate reopens so the
                        // next remote message starts the question.
                        if(_person_model == Person_Model.Single_Model)
                        {
                            StartCoroutine(DelayAudioNum());
                        }
                        else
                        {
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
                    break;

            }

        }
        IEnumerator DelayNext()
        {
            yield return new WaitForSeconds(1f);
            // Advances after a 1 s pause once the answer dialog has been confirmed.
            Navigator.Next();
        }
        IEnumerator ClickFalse()
        {
            // The whole sequence takes 3 s before input reopens, and ti_index does not change.
            false_click++;
            zhezhaoPanel.SetActive(true);
            _audio_fankui.clip = _clip_bad;
            _audio_fankui.Play();
            yield return new WaitForSeconds(1f);
            _audio_fankui.clip = _clip_zaishishi;
            _audio_fankui.Play();
            xiaoqu_bance_Anim.SetTrigger("false");
            yield return new WaitForSeconds(2f);
            //根据点击计数开启复听按钮
            if (false_click > 3)
            {
                // From the fourth wrong pick on the same question, the error dialog appears and
                // input reopens only from its callback. Replay stays locked until then.
                audio_again_btn.interactable = false;
                Navigator.Do("error", new Action(() => {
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

        public void AudioAgainBtnClick()
        {
            // reAsk_count keeps growing until a correct pick writes it into reAsk_count_list.
            reAsk_count++;
            rowMajorNavi.enabled = false;
            audio_again_btn.interactable = false;
            zhezhaoPanel.SetActive(true);
            // Plays the clip already loaded for the current question; no new clip is chosen.
            _audio_again.Play();
            // The handle is kept so the double-mode toggle can cancel the unlock.
            audio_again_coroutine = StartCoroutine(DelayAudioAgain());
        }
        IEnumerator DelayAudioAgain()
        {
            yield return new WaitForSeconds(0.5f);
            // Navigation is switched off again after 0.5 s, and the lock lasts 5 s in total.
            rowMajorNavi.enabled = false;
            yield return new WaitForSeconds(4.5f);
            audio_again_btn.interactable = true;
            zhezhaoPanel.SetActive(false);
            rowMajorNavi.enabled = true;
        }



        public void TweenMove(Transform trans, Vector3 v3, float _time)
        {
            // Moves the transform in world space at constant speed, in one pass. The completion
            // callback does nothing.
            Tweener _tween = trans.DOMove(v3, _time);
            _tween.SetEase(Ease.Linear);
            _tween.SetLoops(1);
            _tween.onComplete = () => { return; };
        }

        public void TweenLocalMove(Transform trans, Vector3 v3, float _time)
        {
            // Local-space version with a cubic ease-in, so the motion starts slowly.
            Tweener _tween = trans.DOLocalMove(v3, _time);
            _tween.SetEase(Ease.InCubic);
            _tween.SetLoops(1);
            _tween.onComplete = () => { return; };
        }

        //切换单端
        public void SingleBtnClick()
        {
            // Navigation goes back to the five cards plus replay, without the mode toggle.
            rowMajorNavi._targets.Clear();
            for (int i = 0; i < 5; i++)
            {
                rowMajorNavi._targets.Add(shou_pos_list[i].transform);
            }
            rowMajorNavi._targets.Add(Navigator.Get<Button>("replay").transform);
            rowMajorNavi._auto_navi_rows = 6;
            rowMajorNavi.Reload();


            Navigator.Register("progressbar").Do("DoClearAll");//进度条初始化
            // Hides the QR panel and shuts out remote messages by setting the gate to No.
            erweima_Panel.transform.gameObject.SetActive(false);
            _person_model = Person_Model.Single_Model;
            _can_revive_op = Can_Recive_Op.No;
            Navigator.Register("progressbar").Do("DoShowStar", 0);
            // Draws a new set of targets and starts the first clip. The navigation switched off
            // below stays off until DelayAudioZuHeNum reopens it.
            AgainBtnClick();
            StartCoroutine(DelayAudioNum());

            rowMajorNavi.enabled = false;
        }

        //切换双端
        public void DoubleBtnClick()
        {
            // The gate opens right away, but OnScanSucceed also reopens it after clearing the
            // round.
            _can_revive_op = Can_Recive_Op.Yes;
            single_toggle.gameObject.SetActive(true);
            double_toggle.gameObject.SetActive(false);

            // Only the single toggle and the QR panel's fifth child can be navigated while the
            // code is shown.
            rowMajorNavi._targets.Clear();
            rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_single").transform);
            rowMajorNavi._targets.Add(erweima_Panel.transform.GetChild(4));
            rowMajorNavi._auto_navi_rows = 2;
            rowMajorNavi.Reload();


            // The round restarts with no targets. In this mode random_int_list is filled one entry
            // per remote message.
            ti_index = 0;
            random_int_list.Clear();
            Navigator.Register("progressbar").Do("DoClearAll");//进度条初始化
            erweima_Panel.transform.gameObject.SetActive(true);
            _person_model = Person_Model.Double_Model;
            Navigator.Register("progressbar").Do("DoShowStar", 0);

            // PlayerPrefs.GetInt returns 0 when the key is missing, so the first IP is the
            // default.
            _ip_index = PlayerPrefs.GetInt("IP_Index");

            Debug.Log(_ip_index + "__默认ip是第几个");

            PushButtons();//先读题目按钮

            // Listeners are cleared first so that switching modes repeatedly does not stack
            // handlers. A null op means a client scanned the code; any other op is a button
            // message.
            _ews._simple_handler.RemoveAllListeners();
            _ews._simple_handler.AddListener(op => {
                if (op == null)
                {
                    OnScanSucceed();
                    return;
                }
                Debug.Log(op);
                OnMessaged(op);
            });
        }

        private void PushButtons()
        {
            // Builds ten text buttons in the "b9x2" style, each using _path_blocks[i] as both its
            // name and its op. The JSON is logged and then sent through pushEvent.
            var config = new EmbeddedWebServer.ButtonsConfig();
            config.style = "b9x2";
            config.buttons = new EmbeddedWebServer.ButtonInfo[10];
            for (int i = 0; i < 10; i++)
            {
                config.buttons[i] = new EmbeddedWebServer.ButtonInfo();
                config.buttons[i].type = "text";
                config.buttons[i].name = _path_blocks[i];
                config.buttons[i].op = _path_blocks[i];
            }
            Debug.Log(JsonMapper.ToJson(config));
            _ews.pushEvent(JsonMapper.ToJson(config));
        }
        public void SwitchIpBtnClick()
        {
            var ips = _ews.GetIPs();
            // Cycles through the server's IPs and wraps at the end. With three IPs, index 2
            // becomes 3, which is past the last index, so it resets to 0.
            _ip_index += 1;
            if (_ip_index > ips.Length - 1)
            {
                _ip_index = 0;
            }
            _image_qrcode.texture = _ews.GetQRCode(ips[_ip_index]);
            _text_ip.text = ips[_ip_index];
            Debug.Log("switch");
            // The chosen index is saved so DoubleBtnClick reads it next time.
            PlayerPrefs.SetInt("IP_Index", _ip_index);
        }

        IEnumerator Double_Model_Init()
        {


            // Appends the target from the last message. Because the list is cleared at scan time
            // and ti_index rises once per correct pick, the new entry sits at ti_index. For
            // example, on the second question the list is [1,3], ti_index is 1 and the target is
            // 3.
            random_int_list.Add(ceng_index);
            //遮罩显示
            zhezhaoPanel.SetActive(true);
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);
            // The question's wrong-pick count starts over, as it does in DelayAudioNum.
            false_click = 0;
            _audio_fankui.clip = _clip_dati;
            _audio_fankui.Play();
            // The prompt plays first, and the question clip follows after 2.5 s.
            yield return new WaitForSeconds(2.5f);
            //增加停止逻辑
            audio_again_btn.interactable = false;



            Debug.Log(ti_index + "第几题");
            // Only nandu 3 plays a question clip here, and its direction comes from ran_in as set
            // by OnMessaged.
            if (nandu == 3)
            {
                switch (ran_in)
                {
                    case 1:
                        _audio_again.clip = _clip_lowtotop[random_int_list[ti_index]];
                        _audio_again.Play();
                        break;
                    case 2:
                        _audio_again.clip = _clip_toptolow[random_int_list[ti_index]];
                        _audio_again.Play();
                        break;
                }
            }
            yield return new WaitForSeconds(4.5f);

            audio_again_btn.interactable = true;
            // After the clip, the cursor moves to the first card. The mask lifts 0.5 s later, and
            // then navigation resumes.
            rowMajorNavi.SetPos(shou_pos_list[0]);
            yield return new WaitForSeconds(0.5f);
            zhezhaoPanel.SetActive(false);
            rowMajorNavi.enabled = true;
        }

        public void OnModeChanged(int v)
        {
            // 0 selects single mode, and any other value selects two-device mode.
            if (v == 0)
            {
                SingleBtnClick();
            }
            else
            {
                DoubleBtnClick();
            }
        }
       
        public void OnMessaged(string v)
        {
            // Only one message is accepted per question: the gate closes after starting
            // Double_Model_Init and reopens in OnScanSucceed or after a correct pick.
            if (_can_revive_op == Can_Recive_Op.Yes)
            {
                parentPanel.transform.gameObject.SetActive(false);
                for(int i = 0; i < 5; i++)
                {
                    // A match in the top-to-low list sets ran_in to 2, and a match in the
                    // low-to-top list sets it to 1. The second loop runs last, so a string in both
                    // lists ends up low-to-top. An unmatched string keeps the previous ceng_index
                    // and ran_in. Both lists need at least five entries.
                    if (v == toptolow_tigan_list[i])
                    {
                        ceng_index = i;
                        ran_in = 2;
                    }
                }
                for (int i = 0; i < 5; i++)
                {
                    if (v == lowtotpop_tigan_list[i])
                    {
                        ceng_index = i;
                        ran_in = 1;
                    }
                }
                Debug.Log(v);
                // Starts the question even if nothing matched, reusing the previous values.
                StartCoroutine(Double_Model_Init());
                _can_revive_op = Can_Recive_Op.No;
            }
        }
        public void OnScanSucceed()
        {
            // After a scan, navigation covers the five cards, replay and the single toggle, seven
            // targets in total.
            rowMajorNavi._targets.Clear();
            for (int i = 0; i < 5; i++)
            {
                rowMajorNavi._targets.Add(shou_pos_list[i].transform);
            }
            rowMajorNavi._targets.Add(Navigator.Get<Button>("replay").transform);
            rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_single").transform);
            rowMajorNavi._auto_navi_rows = 6;
            rowMajorNavi.Reload();

            Debug.Log("变回去了没");
            erweima_Panel.transform.gameObject.SetActive(false);//关闭二维码
            parentPanel.transform.gameObject.SetActive(true);//打开家长界面，关闭按钮标记

            // Resets the round: there are no targets yet, and the gate is open so the first button
            // message starts question 0.
            ti_index = 0;
            random_int_list.Clear();
            _can_revive_op = Can_Recive_Op.Yes;
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);
            // Navigation stays off until Double_Model_Init finishes playing the first question.
            rowMajorNavi.enabled = false;
            PushButtons();
        }
    }
}
