/*
 * Runs a five-round picking game on four slots. Each round plays a prompt clip and shows four
 * sprites, one of which is the target. A right pick plays effects on that slot's children of
 * xiangzi_Group, xiaochou_Group, texiao_lizi and texiao_lihua, then the next round begins. In
 * single mode InitData plans all five targets in random_index_list; in double mode a phone scans a
 * QR code served by EmbeddedWebServer, gets eight image buttons from PushButtons, and OnMessaged
 * appends one target per round. InitView deals the options for random_index_list[ti_index],
 * DelayAudioPlay plays the prompt and unlocks input, and BtnClick hands the pick to DoTrue or
 * DoFalse. Input is locked by showing zhezhaoPanel and disabling rowMajorNavi while clips or
 * animations play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using OTTUtils_1_0;
using UnityEngine.UI;
using JsonMapper_1_0;
using DG.Tweening;

using PlayMode;

namespace YL_Xiaochouxiazi_1_0
{
    public class XCXZ_Controller : MonoBehaviour, DoubleMode
    {
        /// <summary>
        /// Single_Model uses the five-round plan from InitData; Double_Model builds the plan one
        /// round at a time from OnMessaged.
        /// </summary>
        public enum Person_Model { Single_Model, Double_Model };

        public enum Can_Recive_Op { Yes, No };

        /// <summary>
        /// SingleBtnClick, DoubleBtnClick and OnModeChanged switch this value, and DoTrue reads it
        /// to decide how the next round starts.
        /// </summary>
        [SerializeField] public Person_Model _person_model = Person_Model.Single_Model;

        //这个列表中存放所有 物体 
        public List<Sprite> _sprite_tigan_list = new List<Sprite>();


        //这个列表中存放所有 音频 
        public List<AudioClip> _clip_tigan_list = new List<AudioClip>();

        string tigan_str = "";

        //这个列表中存放所有 物体名称 
        public List<string> tuxing_name_list = new List<string>();

        //素材数 
        public string[] _path_blocks;

        //物体随机数列表  存放所有物体的table
        public List<int> random_index_list = new List<int>();

        /// <summary>
        /// Current round, from 0 to 4; DoTrue raises it after each correct pick and ends the game
        /// when it reaches 5. Whenever a round is dealt, random_index_list must hold an entry at
        /// this index.
        /// </summary>
        public int ti_index = 0;
        /// <summary>
        /// PushButtons reads _cands[0] to _cands[7] as indices into _path_blocks, so it needs at
        /// least eight valid entries.
        /// </summary>
        [SerializeField] public List<int> _cands = new List<int>();

        /// <summary>
        /// Set by OnMessaged to the sprite whose name matched the op received.
        /// </summary>
        public Sprite daan_sprite;

        public Image tigan_img;

        public AudioSource _audio;
        public AudioSource _audioAgain;
        public AudioClip _clip_kecha;
        public AudioClip _clip_good;
        public List<AudioClip> _clip_good_list = new List<AudioClip>();

        public AudioClip _clip_bad;

        public AudioClip _clip_zaishishi;
        public AudioClip _clip_nizhenbang;
        public AudioClip _clip_ber;
        public AudioClip _clip_tanhuang;
        public AudioClip _clip_xiaochouxiao;

        public AudioClip _clip_dati;

        /// <summary>
        /// Gets one "(target,chosen,Y)" or "(target,chosen,N)" entry per pick; reAsk_count_list
        /// gets "(target,count)" on each correct pick.
        /// </summary>
        public List<string> answer_list = new List<string>();
        public List<string> reAsk_count_list = new List<string>();


        public Transform xiangzi_Group;
        public Transform xiaochou_Group;
        public Transform tuxing_Group;
        public Transform texiao_lihua;
        public Transform texiao_lizi;
        /// <summary>
        /// Shown while picks must be blocked and hidden again when input unlocks.
        /// </summary>
        public GameObject zhezhaoPanel;

        /// <summary>
        /// Counts restarts through AgainBtnClick, including those started by SingleBtnClick.
        /// </summary>
        public int replay_count;

        /// <summary>
        /// Prompt replays since the last correct pick; it is reset only on a correct pick, so
        /// replays made during wrong attempts still count toward that round.
        /// </summary>
        public int reAsk_count;


        public RowMajorNavi rowMajorNavi;
        public List<Transform> shou_pos_list = new List<Transform>();

        public GameObject shou_audio_pos;

        public Transform shou_model_group;
        private Transform shou_image_new;

        /// <summary>
        /// Wrong picks in the current round; DelayAudioPlay and Double_Model_Init reset it.
        /// </summary>
        public int false_click;

        #region 二维码
        EmbeddedWebServer _ews;

        [SerializeField] RawImage _image_qrcode;
        [SerializeField] Text _text_ip;
        
        /// <summary>
        /// Selects which of _ews.GetIPs() the QR code encodes; it is saved under the PlayerPrefs
        /// key "IP_Index".
        /// </summary>
        int _ip_index=0;
        //亲子二维码状态
        public Can_Recive_Op _can_revive_op = Can_Recive_Op.Yes;

        QRCodePanel erweima_Panel;
        ParentPanel parentPanel;
        Button audio_again_btn;
        Button single_toggle;
        Button double_toggle;
        #endregion

        private int ceng_index;

        /// <summary>
        /// Builds the first cursor layout: the four option spots in shou_pos_list plus the replay
        /// button, in two rows. It then wires the replay, mode and quit-confirmation buttons,
        /// caches the play-mode UI and deals round 0 with input locked. The first prompt waits for
        /// the "dialog_ok" action.
        /// </summary>
        void Start()
        {
            Navigator.Do("AttachCursorNavi", rowMajorNavi, null);
            rowMajorNavi._targets.Clear();
            for (int i = 0; i < 4; i++)
            {
                rowMajorNavi._targets.Add(shou_pos_list[i].transform);
            }
            rowMajorNavi._targets.Add(Navigator.Get<Button>("replay").transform);
            rowMajorNavi._auto_navi_rows = 2;
            rowMajorNavi.Reload();

            Navigator.Register("replay");
            audio_again_btn = Navigator.Get<Button>("replay");
            Navigator.Get<Button>("replay").onClick.AddListener(() => { AudioAgainBtnClick(); });

            Navigator.Register("progressbar").Do("DoClearAll");
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);


            _ews = Navigator.Get<EmbeddedWebServer>("playmode_ews");
            single_toggle = Navigator.Get<Button>("playmode_single");
            double_toggle = Navigator.Get<Button>("playmode_double");
            erweima_Panel = Navigator.Get<QRCodePanel>("playmode_QRCodePanel");
            parentPanel = Navigator.Get<ParentPanel>("playmode_parentPanel");

            // Stops any prompt still playing before switching to double mode.
            double_toggle.onClick.AddListener(() => { _audioAgain.Stop(); DoubleBtnClick(); });

            // Leaving double mode asks for confirmation first: the cursor is limited to OK and NO
            // in one row and starts on NO, which is _targets[1].
            single_toggle.onClick.AddListener(() => {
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
            // NO restores the previous layout. While the QR panel is open that is the single-mode
            // button plus the panel's child 4; otherwise it is the four options, replay and the
            // single-mode button.
            Navigator.Get<Button>("playmode_quitDoubleModeNO").onClick.AddListener(() =>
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
                    for (int i = 0; i < 4; i++)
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


            // Replaces the serialized references with fixed child positions of the QR panel, so
            // that panel's hierarchy must keep this order.
            _image_qrcode = erweima_Panel.transform.GetChild(0).GetChild(0).GetComponent<RawImage>();
            _text_ip = erweima_Panel.transform.GetChild(2).GetComponent<Text>();


            rowMajorNavi.enabled = false;
            rowMajorNavi.HideCursor(0);
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);
            InitData();
            InitView();
            // The first round's prompt starts only when the "dialog_ok" action runs, with
            // navigation kept off until DelayAudioPlay enables it.
            Navigator.Set("dialog_ok", new System.Action(() => {
                rowMajorNavi.enabled = false;
                StartCoroutine(DelayAudioPlay());
            }));

        }

        void Update()
        {
        }

        //OnStart() 被敲击模式调用是为了截获 调试状态的偷跑！
        public bool OnStart()
        {
            // Starts the current round's prompt and reports success by returning true.
            StartCoroutine(DelayAudioPlay());

            return true;
        }
        /// <summary>
        /// 初始化数值
        /// </summary>
        public void InitData()
        {
            //初始化所有随机参数
            List<int> new_list_1 = new List<int>();


            //初始化ti

            for (int i = 2; i < _sprite_tigan_list.Count; i++)
            {
                new_list_1.Add(i);

            }

            // Ordering by Random.value shuffles the list. Three of the indices from 2 upward are
            // drawn, then 0 and 1 are added, so sprites 0 and 1 are in every single-mode game at
            // random positions. At least five sprites are needed; with six, indices 2 to 5 give
            // four candidates and three are used.
            var random_tigan_index_list = new_list_1.OrderBy(r => UnityEngine.Random.value).ToList();

            var tigan_index_list = new List<int>();
            for (int i = 0; i < 3; i++)
            {
                tigan_index_list.Add(random_tigan_index_list[i]);
            }
            tigan_index_list.Add(0);
            tigan_index_list.Add(1);

            random_index_list.Clear();
            // The list ends with exactly five entries, one per round.
            random_index_list = tigan_index_list.OrderBy(r => UnityEngine.Random.value).ToList();


        }

        /// <summary>
        /// Closes all four slots and hides and resets their four xiaochou_Group children. It then
        /// deals the options for random_index_list[ti_index]: three random other sprites plus the
        /// target, in random order.
        /// </summary>
        public void InitView()
        {
            //隐藏所有

            for (int i = 0; i < 4; i++)
            {
                xiangzi_Group.GetChild(i).GetComponent<Animator>().SetBool("kai", false);
                for (int j = 0; j < 4; j++)
                {
                    xiaochou_Group.GetChild(i).GetChild(j).gameObject.SetActive(false);

                    xiaochou_Group.GetChild(i).GetChild(j).GetComponent<Animator>().SetInteger("jump", 0);
                }
            }

            //图形初始化
            List<Sprite> new_list_1 = new List<Sprite>();


            for (int i = 0; i < _sprite_tigan_list.Count; i++)
            {
                new_list_1.Add(_sprite_tigan_list[i]);

            }

            // Removing the target's first occurrence keeps it from also being drawn as one of the
            // three others; this needs at least four sprites in all.
            new_list_1.Remove(_sprite_tigan_list[random_index_list[ti_index]]);

            List<Sprite> new_list_2 = new_list_1.OrderBy(r => UnityEngine.Random.value).ToList();


            List<Sprite> new_list_3 = new List<Sprite>();
            for (int i = 0; i < 3; i++)
            {
                new_list_3.Add(new_list_2[i]);
            }
            new_list_3.Add(_sprite_tigan_list[random_index_list[ti_index]]);


            List<Sprite> new_list_4 = new_list_3.OrderBy(r => UnityEngine.Random.value).ToList();


            for (int i = 0; i < 4; i++)
            {
                tuxing_Group.GetChild(i).GetChild(0).GetComponent<Image>().sprite = new_list_4[i];
                tuxing_Group.GetChild(i).GetChild(0).GetComponent<Image>().SetNativeSize();

                // Each option's Image child is renamed to the tuxing_name_list entry at its
                // sprite's index, so tuxing_name_list must line up with _sprite_tigan_list.
                // BtnClick logs this name as the chosen answer.
                for (int j = 0; j < _sprite_tigan_list.Count; j++)
                {
                    if (tuxing_Group.GetChild(i).GetChild(0).GetComponent<Image>().sprite == _sprite_tigan_list[j])
                    {
                        tuxing_Group.GetChild(i).GetChild(0).name = tuxing_name_list[j];
                    }
                }
            }


        }

        /// <summary>
        /// Shows progress and clears the wrong-pick count. It plays the target's clip from
        /// _clip_tigan_list, which uses the same index as the sprite, and keeps the replay button
        /// off for one second. Then it unlocks input with the cursor on the first option.
        /// </summary>
        IEnumerator DelayAudioPlay()
        {

            Navigator.Register("progressbar").Do("DoShowStar", ti_index);
            false_click = 0;


            // A zero wait still suspends until a later frame, so the rest runs after the current
            // frame ends.
            yield return new WaitForSeconds(0);
            audio_again_btn.interactable = false;
            _audioAgain.clip = _clip_tigan_list[random_index_list[ti_index]];
            _audioAgain.Play();
            yield return new WaitForSeconds(1f);
            audio_again_btn.interactable = true;
            rowMajorNavi.enabled = true;
            rowMajorNavi.SetPos(shou_pos_list[0]);
            zhezhaoPanel.SetActive(false);
        }

        /// <summary>
        /// _obj is the picked option; its first child's sprite is compared by reference with the
        /// target sprite.
        /// </summary>
        public void BtnClick(GameObject _obj)
        {
            rowMajorNavi.enabled = false;
            zhezhaoPanel.SetActive(true);
            //记录入错误选项
            if (_obj.transform.GetChild(0).GetComponent<Image>().sprite == _sprite_tigan_list[random_index_list[ti_index]])
            {
                // Only a correct pick closes the round's replay count and resets it.
                reAsk_count_list.Add("(" + tuxing_name_list[random_index_list[ti_index]] + "," + reAsk_count.ToString() + ")");
                reAsk_count = 0;
                answer_list.Add("(" + tuxing_name_list[random_index_list[ti_index]] + "," + _obj.transform.GetChild(0).name + ",Y)");
                StartCoroutine(DoTrue(_obj));
            }
            else
            {
                answer_list.Add("(" + tuxing_name_list[random_index_list[ti_index]] + "," + _obj.transform.GetChild(0).name + ",N)");
                StartCoroutine(DoFalse(_obj));
            }


        }

        /// <summary>
        /// The name of _obj must parse as an int from 0 to 3, selecting the same child in every
        /// effect group. The steps wait 1 + 0.3 + 1 + 1 + 1 = 4.3 seconds before the round
        /// advances.
        /// </summary>
        IEnumerator DoTrue(GameObject _obj)
        {
            rowMajorNavi.enabled = false;
            _audio.clip = _clip_good;
            _audio.Play();
            texiao_lizi.GetChild(int.Parse(_obj.transform.name)).gameObject.SetActive(true);

            yield return new WaitForSeconds(1f);
            texiao_lizi.GetChild(int.Parse(_obj.transform.name)).gameObject.SetActive(false);
            xiangzi_Group.GetChild(int.Parse(_obj.transform.name)).GetComponent<Animator>().SetBool("kai", true);
            yield return new WaitForSeconds(0.3f);
            // Random.Range with int bounds excludes the upper one, so one of children 0 to 3 is
            // chosen.
            int xiaochou_index = UnityEngine.Random.Range(0, 4);
            xiaochou_Group.GetChild(int.Parse(_obj.transform.name)).GetChild(xiaochou_index).gameObject.SetActive(true);
            xiaochou_Group.GetChild(int.Parse(_obj.transform.name)).GetChild(xiaochou_index).GetComponent<Animator>().SetInteger("jump", 53);
            texiao_lihua.GetChild(int.Parse(_obj.transform.name)).gameObject.SetActive(true);

            _audio.clip = _clip_tanhuang;
            _audio.Play();
            yield return new WaitForSeconds(1f);
            _audio.clip = _clip_xiaochouxiao;
            _audio.Play();
            yield return new WaitForSeconds(1f);
            texiao_lihua.GetChild(int.Parse(_obj.transform.name)).gameObject.SetActive(false);
            yield return new WaitForSeconds(1f);


            ti_index++;
            // After the fifth correct pick ti_index becomes 5 and the game ends.
            if (ti_index < 5)
            {
                // Single mode deals the next round at once from the planned list.
                if (_person_model == Person_Model.Single_Model)
                {
                    InitView();
                    StartCoroutine(DelayAudioPlay());
                }
                else
                {
                    // Double mode waits instead: the parent panel is shown, buttons are pushed
                    // again and _can_revive_op is reopened, so the next OnMessaged call supplies
                    // the next target.
                    parentPanel.transform.gameObject.SetActive(true);
                    PushButtons();
                    tuxing_Group.gameObject.SetActive(false);
                    for (int i = 0; i < 4; i++)
                    {
                        xiangzi_Group.GetChild(i).GetComponent<Animator>().SetBool("kai", false);
                        for (int j = 0; j < 4; j++)
                        {
                            xiaochou_Group.GetChild(i).GetChild(j).gameObject.SetActive(false);

                            xiaochou_Group.GetChild(i).GetChild(j).GetComponent<Animator>().SetInteger("jump", 0);
                        }
                    }
                    rowMajorNavi.enabled = false;
                    _can_revive_op = Can_Recive_Op.Yes;
                }
            }
            else
            {
                // After the last round the "answer" action runs, and its callback leads to
                // DelayNext.
                Navigator.Do("answer", new System.Action(() => {
                    StartCoroutine(DelayNext());
                }));
            }

        }

        /// <summary>
        /// Waits one second, then moves on with Navigator.Next.
        /// </summary>
        IEnumerator DelayNext()
        {

            yield return new WaitForSeconds(1f);
            Navigator.Next();
        }

        /// <summary>
        /// Plays _clip_bad and triggers "doudong" on the option's Image child. After one second it
        /// unlocks input, or from the fourth wrong pick of a round it runs the "error" action,
        /// whose callback unlocks input.
        /// </summary>
        IEnumerator DoFalse(GameObject _obj)
        {
            false_click++;
            yield return new WaitForSeconds(0);
            _audio.clip = _clip_bad;
            _audio.Play();
            _obj.transform.GetChild(0).GetComponent<Animator>().SetTrigger("doudong");
            yield return new WaitForSeconds(1f);
            // false_click is not reset in the "error" callback, so each further wrong pick in the
            // same round also takes this branch.
            if (false_click > 3)
            {

                audio_again_btn.interactable = false;


                Navigator.Do("error", new System.Action(() =>
                {
                    zhezhaoPanel.SetActive(false);
                    rowMajorNavi.enabled = true;
                    audio_again_btn.interactable = true;

                    Debug.Log("error au end");
                }));


            }
            else
            {
                rowMajorNavi.enabled = true;
                zhezhaoPanel.SetActive(false);
            }
        }

        /// <summary>
        /// StopAllCoroutines cancels any running DoTrue, DoFalse or prompt, so a restart during
        /// effects leaves no pending round advance. InitData then plans five new rounds.
        /// </summary>
        public void AgainBtnClick()
        {
            replay_count++;
            StopAllCoroutines();
            Navigator.Register("progressbar").Do("DoClearAll");
            ti_index = 0;
            InitData();
            InitView();
            StartCoroutine(DelayAudioPlay());

        }
        /// <summary>
        /// If no prompt clip has been set yet, the mask and disabled navigation set above stay in
        /// place.
        /// </summary>
        public void AudioAgainBtnClick()
        {
            rowMajorNavi.enabled = false;
            reAsk_count++;
            zhezhaoPanel.SetActive(true);
            if (_audioAgain.clip != null)
            {
                _audioAgain.Play();
                StartCoroutine(DelayAudioAgain());
            }
        }

        /// <summary>
        /// Keeps the replay button off for 1.5 seconds in all, then unlocks input.
        /// </summary>
        IEnumerator DelayAudioAgain()
        {
            audio_again_btn.interactable = false;
            yield return new WaitForSeconds(0.5f);
            rowMajorNavi.enabled = false;
            yield return new WaitForSeconds(1f);
            audio_again_btn.interactable = true;
            zhezhaoPanel.SetActive(false);
            rowMajorNavi.enabled = true;
        }

        /// <summary>
        /// Moves trans to world position v3 over _time seconds at constant speed, playing once.
        /// </summary>
        public void TweenMove(Transform trans, Vector3 v3, float _time)
        {
            Tweener _tweener = trans.DOMove(v3, _time);
            _tweener.SetEase(Ease.Linear);
            _tweener.SetLoops(1);
            _tweener.onComplete = () =>
            {
            };
        }

        /// <summary>
        /// Restores the single-mode cursor layout, closes the QR panel and stops taking phone ops.
        /// It then restarts through AgainBtnClick, which plans five fresh rounds.
        /// </summary>
        public void SingleBtnClick()
        {
            rowMajorNavi._targets.Clear();
            for (int i = 0; i < 4; i++)
            {
                rowMajorNavi._targets.Add(shou_pos_list[i].transform);
            }
            rowMajorNavi._targets.Add(Navigator.Get<Button>("replay").transform);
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
        /// Switches to double mode. random_index_list is cleared with ti_index at 0 so OnMessaged
        /// can fill it one entry per round.
        /// </summary>
        public void DoubleBtnClick()
        {
            //亲子状态改为 可接状态
            _can_revive_op = Can_Recive_Op.Yes;

            single_toggle.gameObject.SetActive(true);
            double_toggle.gameObject.SetActive(false);

            rowMajorNavi._targets.Clear();
            rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_single").transform);
            rowMajorNavi._targets.Add(erweima_Panel.transform.GetChild(4));
            rowMajorNavi._auto_navi_rows = 2;
            rowMajorNavi.Reload();



            ti_index = 0;
            random_index_list.Clear();
            Navigator.Register("progressbar").Do("DoClearAll");
            erweima_Panel.transform.gameObject.SetActive(true);


            _person_model = Person_Model.Double_Model;


            Navigator.Register("progressbar").Do("DoShowStar", 0);


            // PlayerPrefs.GetInt returns 0 when the key was never saved.
            _ip_index = PlayerPrefs.GetInt("IP_Index");
            Debug.Log(_ip_index + "__默认ip是第几个");
            PushButtons();

            // A null op means the phone has just scanned the QR code; any other op is the shape
            // the parent chose.
            _ews._simple_handler.RemoveAllListeners();
            // Listeners are removed just before this, so switching to double mode more than once
            // still leaves one handler.
            _ews._simple_handler.AddListener((op) => {
                if (op == null)
                {
                    OnScanSucceed();
                }
                else
                {
                    Debug.Log(op);
                    tuxing_Group.gameObject.SetActive(false);
                    OnMessaged(op);

                }
            });
        }

        /// <summary>
        /// Steps to the next address and wraps around. With three addresses, index 2 becomes 3,
        /// which is past the last index, so it returns to 0.
        /// </summary>
        public void SwitchIpBtnClick()
        {
            string[] ipList = _ews.GetIPs();


            _ip_index++;
            if (_ip_index > ipList.Length - 1)
            {
                _ip_index = 0;
            }

            _image_qrcode.texture = _ews.GetQRCode(ipList[_ip_index]);
            _text_ip.text = ipList[_ip_index];

            Debug.Log("switch");
            PlayerPrefs.SetInt("IP_Index", _ip_index);
        }

        /// <summary>
        /// Plays _clip_dati and waits three seconds with the options hidden. It then deals the
        /// round for the target OnMessaged just appended and starts its prompt.
        /// </summary>
        IEnumerator Double_Model_Init()
        {
            _audio.clip = _clip_dati;
            _audio.Play();
            tuxing_Group.gameObject.SetActive(false);
            Navigator.Register("progressbar").Do("DoShowStar", ti_index);

            yield return new WaitForSeconds(3f);

            zhezhaoPanel.SetActive(true);
            InitView();
            tuxing_Group.gameObject.SetActive(true);
            StartCoroutine(DelayAudioPlay());
            false_click = 0;
            yield return new WaitForSeconds(0);

        }

        /// <summary>
        /// 将按钮图片推送给家长
        /// </summary>
        private void PushButtons()
        {
            // Sends eight image buttons as one JSON event. Each url is xiaochouxiazi/ plus a file
            // name from _path_blocks, and each op is the text before its first dot, so "a.png"
            // gives "a". OnMessaged matches ops against sprite names, so sprite names must equal
            // these stems.
            EmbeddedWebServer.ButtonsConfig cfg = new EmbeddedWebServer.ButtonsConfig();
            cfg.buttons = new EmbeddedWebServer.ButtonInfo[8];

            // tell the server what resource it should ask for.
            for (int k = 0; k < 8; k++)
            {
                cfg.buttons[k] = new EmbeddedWebServer.ButtonInfo();
                cfg.buttons[k].type = "image";
                cfg.buttons[k].url = string.Format("xiaochouxiazi/{0}", _path_blocks[_cands[k]]);
                cfg.buttons[k].op = _path_blocks[_cands[k]].Split('.')[0];
            }

            _ews.pushEvent(JsonMapper.ToJson(cfg));
        }

        /// <summary>
        /// 0 selects single mode; any other value selects double mode.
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
        /// Searches for a sprite whose name equals v. The loop is bounded by tuxing_name_list.Count
        /// but indexes _sprite_tigan_list, so the two lists must be the same length. With no match,
        /// tempNumber stays 0 and sprite 0 becomes the target; with several matches, the last one
        /// wins.
        /// </summary>
        public void OnMessaged(string v)
        {
            // Only one choice is accepted per round. The flag is set to No below and back to Yes
            // when the round ends in DoTrue, when double mode starts or when the phone scans.
            if (_can_revive_op == Can_Recive_Op.Yes)
            {
                int tempNumber = 0;
                for (int i = 0; i < tuxing_name_list.Count; i++)
                {
                    if (_sprite_tigan_list[i].name == v)
                    {
                        tempNumber = i;
                        daan_sprite = _sprite_tigan_list[i];
                    }
                }
                // The new entry lands at ti_index because the list was emptied with ti_index at 0,
                // and each round adds one entry while DoTrue adds one to ti_index.
                random_index_list.Add(tempNumber);
                Debug.Log(v);
                StartCoroutine(Double_Model_Init());
                _can_revive_op = Can_Recive_Op.No;
                tuxing_Group.gameObject.SetActive(false);
                parentPanel.transform.gameObject.SetActive(false);

            }
        }

        /// <summary>
        /// Runs when the web handler gets a null op. It moves the cursor to the options, replay and
        /// single-mode button, closes the QR panel and resets to round 0 with an empty plan. It
        /// then shows the parent panel with pushed buttons and waits for the first choice.
        /// </summary>
        public void OnScanSucceed()
        {

            rowMajorNavi._targets.Clear();
            for (int i = 0; i < 4; i++)
            {
                rowMajorNavi._targets.Add(shou_pos_list[i].transform);
            }
            rowMajorNavi._targets.Add(Navigator.Get<Button>("replay").transform);
            rowMajorNavi._targets.Add(Navigator.Get<Button>("playmode_single").transform);
            rowMajorNavi._auto_navi_rows = 2;
            rowMajorNavi.Reload();


            erweima_Panel.transform.gameObject.SetActive(false);
            ti_index = 0;
            Navigator.Register("progressbar").Do("DoShowStar", 0);
            // Navigation stays off until the prompt that Double_Model_Init starts unlocks it.
            rowMajorNavi.enabled = false;
           

            //重新刷新题干
            tuxing_Group.gameObject.SetActive(false);
            PushButtons();
            parentPanel.transform.gameObject.SetActive(true);
            ti_index = 0;
            random_index_list.Clear();
            tuxing_Group.gameObject.SetActive(false);
            _can_revive_op = Can_Recive_Op.Yes;

        }


    }
}
