/*
 * Runs a pinyin listening round: nuts labelled with letters are spawned, a random letter's audio
 * is prompted, and the child picks the matching nut, which flies into the character transform xq.
 * Start reads the lesson's parallel letter and audio-name lists from a JSON table keyed by
 * Navigator.Param. InitGame then spawns the nuts, and OnStart walks xq in before OnPlayGame
 * prompts. OnClickLetter judges each pick and either repeats the prompt or prompts the next
 * letter. After the last nut it calls OnComplete, which rebuilds the board until prograss reaches
 * 3 and then moves on. Steps are timed by DOTween sequences sized to clip lengths, with
 * SetNutState gating input between them.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FenlaBex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace OTT_PICKPINENUTS_1_0
{
public class JSZ_GameLogic : MonoBehaviour
{
        /// <summary>
        /// Supplies the replay button and the navigator whose targets SetGroup refreshes.
        /// </summary>
        public JSZ_DoublePlayers doublePlayer;
        public Transform item;
        /// <summary>
        /// Slots for nuts; UseData takes letterNumber of them at random, and fewer slots mean fewer
        /// nuts.
        /// </summary>
        public Transform[] itemParents;
        public Transform xq;

        /// <summary>
        /// Live nuts; a correct pick removes and destroys its own, and ClearGame destroys the rest.
        /// </summary>
        private List<Transform> cloneNutList = new List<Transform>();

        // 当前拼音出现列表
        List<string> curLettersList = new List<string>();
        // 当前播放拼音
        string curLetter = "";
        /// <summary>
        /// The prompt clip loaded in OnPlayGame; replay, the wrong-pick repeat and the 8-second
        /// timer all reuse it and its length.
        /// </summary>
        internal AudioClip clip_Cur;

        // 小曲的3个位置
        Vector3[] xq_PosArr = { new Vector3(-11.5f, -3.8f, 0), new Vector3(-3.5f, -3.8f, 0), new Vector3(10.5f, -3.8f, 0) };
        // 当前通关数
        private GameState gameState;
        private PlayType playType;
        /// <summary>
        /// Completed rounds. OnClickLetter picks the closing clip by checking for 2, and OnComplete
        /// leaves the activity at 3.
        /// </summary>
        private int prograss;
        // 单字母列表
        private int letterNumber = 7;
        List<string> lettersList;
        List<string> lettersNameList;
        // 课文Label
        string lessonNum;
        // 序号
        public string xuhao_str = "";
        public string m_AuPath;
        private string param = "";

        private const string anim_Idle = "OTT_IP_xiaoqu_bance_bao_idle";
        private const string anim_Walk = "OTT_IP_xiaoqu_bance_bao_zou";
        private const string anim_Right = "OTT_IP_xiaoqu_bance_bao_dui";
        private const string anim_NutInto = "OTT_IP_xiaoqu_bance_bao_jin";

        // 点击时倒记时
        float time_Clip = 0;
        bool isStartAnswer = false;
        // 坚果尺寸
        private Vector2[] arr_ImageSize = { new Vector2(128f, 175), new Vector2(174, 238), new Vector2(215, 395) };

        /// <summary>
        /// ReadJson replaces this with the lesson's entry; until then its lists are null.
        /// </summary>
        private JsonData jd = new JsonData();

        public AudioSource audioSource;
        public AudioClip clip_StartPickNuts;
        public AudioClip clip_Right;
        public AudioClip clip_Wrong;
        public AudioClip clip_PickAllNuts;
        public AudioClip clip_Walk;
        public AudioClip clip_NutInto;
        public AudioClip clip_Celebrate;
        public AudioClip clip_ye;


        private void Start()
        {
            // Defaults to M3. The text after the first character must parse as an integer: "M12"
            // gives xuhao_str "12" and m_AuPath "PY12", while "M3" gives "03" and "PY03".
            param = Navigator.Param == null ? "M3" : Navigator.Param;
            xuhao_str = string.Format("{0:d2}", int.Parse(param.Substring(1)));
            m_AuPath = "PY" + xuhao_str;

            // ReadJson reads the entry of the lesson that the param names, as the audio folder.
            lessonNum = Navigator.Param;
            if (lessonNum==null)
            {
                lessonNum = "M3";
            }
            // Must run before GetData copies jd's lists; lessonNum must be a key in the table, or
            // the dictionary lookup throws.
            ReadJson();

            // Replay keeps nuts, navigator and replay disabled for exactly clip_Cur.length seconds
            // while the prompt repeats, then SetNutState(true) reopens all three.
            doublePlayer.PlayAgain += (object o, EventArgs e) =>
            {
                // 禁用再听 、播放语音、解除禁用
                var sequence = DOTween.Sequence();
                sequence.AppendCallback(() =>
                {
                    doublePlayer.rowMajorNavi.enabled = false;
                    doublePlayer.btn_AudioAgain.interactable = false;
                    PlayAudio(clip_Cur, false);
                    SetNutState(false);                    
                });
                sequence.AppendInterval(clip_Cur.length);
                sequence.AppendCallback(() =>
                {
                    doublePlayer.rowMajorNavi.enabled = true;
                    doublePlayer.btn_AudioAgain.interactable = true;
                    SetNutState(true);
                });
            };

            // InitGame needs both lists, so GetData must come first.
            GetData();
            InitGame();
        }

        private void InitGame()
        {
            UseData();
            OnStart();
        }

        /// <summary>
        /// 获取
        /// </summary>
        private void GetData()
        {
            // Stores references to jd's lists, not copies; the two lists pair display text and
            // audio name by index.
            lettersList = jd.list_Letter;
            lettersNameList = jd.list_AudioName;            
        }

        private void UseData()
        {
            // 取出指定合集
            var clone_ItemParents = itemParents.OrderBy(e => UnityEngine.Random.value).Take(letterNumber).ToList();
            // Ordering by Random.value keys shuffles, and Take then draws up to 7 distinct names
            // for this round; nut i pairs slot i with name i, so the name list needs at least as
            // many entries as slots taken.
            curLettersList = lettersNameList.OrderBy(e => UnityEngine.Random.value).Take(letterNumber).ToList();
            // 实例化
            for (int i = 0; i < clone_ItemParents.Count; i++)
            {
                var clone = Instantiate(item);
                clone.SetParent(clone_ItemParents[i]);
                clone.localPosition = Vector3.zero;
                clone.localScale = Vector3.one;
                // Finds the display text through the parallel list; a duplicated name resolves to
                // its first match.
                var textContent = lettersList[lettersNameList.IndexOf(curLettersList[i])];
                // OnClickLetter compares this _name with curLetter.
                clone.GetComponent<JSZ_Attribute>()._name = curLettersList[i];
                clone.GetChild(0).GetComponent<Text>().text = textContent;
                // Every nut shares one handler, which identifies the clicked nut through the event
                // system's selected object.
                clone.GetComponent<Button>().onClick.AddListener(OnClickLetter);

                SetNutSize(clone, textContent.Length);
                cloneNutList.Add(clone);
            }
            SetGroup();
            // Nuts stay locked until OnPlayGame's prompt has had its second.
            SetNutState(false);
        }

        private void SetNutSize(Transform clone,int letterLength)
        {
            // A 3-character label uses index 2, giving 215x395.
            clone.GetComponent<RectTransform>().sizeDelta = arr_ImageSize[letterLength - 1];
        }

        /// <summary>
        /// Start阶段
        /// </summary>
        private void OnStart()
        {
            // 播放默认动画
            XQ_SetState(anim_Idle);
            // Snaps to the start point, so each round's 3-second walk to the middle point begins
            // from the same place.
            xq.position = xq_PosArr[0];
          
            var sequence = DOTween.Sequence();
            sequence.AppendCallback(() =>
            {
                // 走动
                xq.DOMove(xq_PosArr[1], 3).SetEase(Ease.Linear);
                XQ_SetState(anim_Walk);
                // The walk sound loops until the next PlayAudio call replaces it with the start
                // prompt.
                PlayAudio(clip_Walk,true);
            });
            sequence.AppendInterval(3);
            sequence.AppendCallback(() =>
            {
                // 停
                XQ_SetState(anim_Idle);
                //语音提示
                PlayAudio(clip_StartPickNuts);
            });
            // Waits for the prompt's full length, so play begins only after it ends.
            sequence.AppendInterval(clip_StartPickNuts.length);
            sequence.AppendCallback(() =>
            {
                // 开始玩法
                OnPlayGame();
            });
        }

        /// <summary>
        /// 游戏开始 拼音获取坚果
        /// </summary>
        private void OnPlayGame()
        {
            // Only PlayType.Own starts a prompt. Any other value leaves the round idle.
            switch (playType)
            {               
                case PlayType.Own:
                    var sequence = DOTween.Sequence();
                    sequence.AppendCallback(() =>
                    {
                        // 随机取出当前播放拼音
                        var random = UnityEngine.Random.Range(0, curLettersList.Count);
                        // Drawing and removing from curLettersList prompts each spawned name once
                        // per round; the remaining count decides the round's end in OnClickLetter.
                        curLetter = curLettersList[random];
                        curLettersList.RemoveAt(random);
                        // 播放语音
                        clip_Cur = Tools.LoadResourceByPath<AudioClip>(Navigator.ResPrefix+ m_AuPath+ "/Audios/AllLetters/" + curLetter + ".mp3");
                        // clip_Cur comes from ResPrefix + m_AuPath +
                        // "/Audios/AllLetters/<name>.mp3"; input opens after a fixed 1 s, not
                        // after the clip's length.
                        PlayAudio(clip_Cur);
                    });
                    sequence.AppendInterval(1);
                    sequence.AppendCallback(() =>
                    {
                        SetNutState(true);
                        // Refreshes navigation targets, since a correct nut was destroyed since
                        // the last SetGroup.
                        SetGroup();
                        // 开启计时
                        isStartAnswer = true;
                    });
                    break;
                default:
                    break;
            }
        }

        private void OnClickLetter()
        {
            SetNutState(false);
            // Locking input and stopping the 8-second timer before judging keeps repeat clicks and
            // timed replays out of the feedback sequence.
            InitTime();

            // The clicked nut is taken from the current selection, so the nut button must be the
            // selected object when this runs.
            GameObject clickObj = EventSystem.current.currentSelectedGameObject;
            string name = clickObj.GetComponent<JSZ_Attribute>()._name;
            // PY_i matches PY_y and PY_u matches PY_w, because both the pick and curLetter are
            // mapped the same way; curLetter is reassigned on the next prompt.
            if (name == "PY_i")
            {
                name = "PY_y";
            }
            else if (name == "PY_u")
            {
                name = "PY_w";
            }
            if (curLetter == "PY_i")
            {
                curLetter = "PY_y";
            }
            else if (curLetter == "PY_u")
            {
                curLetter = "PY_w";
            }

            if (name==curLetter)
            {                
                var sequence = DOTween.Sequence();
                sequence.AppendCallback(() =>
                {
                    PlayAudio(clip_Right);
                });
                sequence.AppendInterval(clip_Right.length);
                sequence.AppendCallback(() =>
                {
                    // 手飞过去
                    var targetPos = xq.GetChild(0).GetChild(8).position;
                    // Flies the nut to 0.9 units above a fixed child of xq (child 8 of its first
                    // child) while shrinking it to 0.2 scale, both over the 0.5 s wait that
                    // follows.
                    clickObj.transform.DOMove(new Vector3(targetPos.x,targetPos.y + 0.9f,targetPos.z), .5f);
                    clickObj.transform.DOScale(Vector3.one * 0.2f, .5f);
                });
                sequence.AppendInterval(.5f);
                sequence.AppendCallback(() =>
                {
                    PlayAudio(clip_NutInto);
                    // Removed from the list before it is destroyed, so later SetNutState and
                    // SetGroup calls only see live nuts.
                    cloneNutList.Remove(clickObj.transform);
                    DestroyImmediate(clickObj);
                    XQ_SetState(anim_NutInto);
                });
                sequence.AppendInterval(1);
                sequence.AppendCallback(() =>
                {
                    XQ_SetState(anim_Idle);

                    // Remaining names decide whether another prompt follows or the round ends.
                    if (curLettersList.Count > 0)
                    {
                        OnPlayGame();
                    }
                    else if (curLettersList.Count == 0)
                    {
                        XQ_SetState(anim_Right);
                        // prograss 2 means the third round, which closes with clip_PickAllNuts
                        // instead of clip_ye; both then call OnComplete.
                        if (prograss == 2)
                        {
                            var sequence_1 = DOTween.Sequence();
                            sequence_1.AppendCallback(() =>
                            {
                                PlayAudio(clip_PickAllNuts);
                            });
                            sequence_1.AppendInterval(clip_PickAllNuts.length);
                            sequence_1.AppendCallback(() =>
                            {
                                OnComplete();
                            });
                        }
                        else
                        {
                            var sequence_2 = DOTween.Sequence();                            
                            sequence_2.AppendCallback(() =>
                            {                                
                                PlayAudio(clip_ye);
                            });
                            sequence_2.AppendInterval(clip_ye.length);
                            sequence_2.AppendCallback(() =>
                            {                                
                                OnComplete();
                            });
                        }
                        
                    }
                });
            }
            else
            {
                var sequence = DOTween.Sequence();
                sequence.AppendCallback(() =>
                {
                    PlayAudio(clip_Wrong);
                    // The nut's Animator runs only while the wrong clip plays; afterwards it is
                    // disabled and the local rotation is zeroed.
                    clickObj.GetComponent<Animator>().enabled = true;
                });
                sequence.AppendInterval(clip_Wrong.length);
                sequence.AppendCallback(() =>
                {
                    clickObj.GetComponent<Animator>().enabled = false;
                    clickObj.transform.localRotation = Quaternion.EulerAngles(Vector3.zero);
                    // Repeats the prompt, and input stays closed for its whole length.
                    PlayAudio(clip_Cur);
                });
                sequence.AppendInterval(clip_Cur.length);
                sequence.AppendCallback(() =>
                {
                    SetNutState(true);
                    //开启计时
                    isStartAnswer = true;
                });
            }
            
        }

        // 本关卡完成
        private void OnComplete()
        {
            var sequence = DOTween.Sequence();
            sequence.AppendCallback(() =>
            {
                // 走动
                xq.DOMove(xq_PosArr[2], 3).SetEase(Ease.Linear);
                XQ_SetState(anim_Walk);
                PlayAudio(clip_Walk,true);
            });
            sequence.AppendInterval(3);
            sequence.AppendCallback(() =>
            {
                // 停
                XQ_SetState(anim_Idle);
                xq.position = xq_PosArr[0];
                // Passing null with loop off ends the looping walk sound.
                PlayAudio(null);
            });
            sequence.AppendInterval(.5f);
            sequence.AppendCallback(() =>
            {
                // 开始玩法
                prograss++;
                // Rounds run at prograss 0, 1 and 2; at 3 the activity moves on after 1 s,
                // otherwise the board is rebuilt with a fresh draw.
                if (prograss == 3)
                {
                 
                    StartCoroutine(DelayNext());
                }
                else
                {
                    // ClearGame empties curLettersList and the nuts, so InitGame refills from
                    // scratch.
                    ClearGame();
                    InitGame();
                }
            });
        }

        /// <summary>
        /// 坚果激活状态
        /// </summary>
        private void SetNutState(bool isCanClick)
        {
            foreach (var item in cloneNutList)
            {
                // Only the Button component is toggled, so nuts stay visible but unclickable; the
                // navigator and replay follow the same flag.
                item.GetComponent<Button>().enabled = isCanClick;
            }
            doublePlayer.rowMajorNavi.enabled = isCanClick;
            if (isCanClick)
            {
                doublePlayer.btn_AudioAgain.interactable = true;
            }
            else
            {
                doublePlayer.btn_AudioAgain.interactable = false;
            }
        }
        private void SetGroup()
        {
            // Rebuilt from the live nuts each call. SetTargetGroup appends replay and puts the
            // cursor on the first nut, then SuperAutoNavi runs again with 10 in place of 100.
            var buttons = new List<Button>(cloneNutList.Count);
            foreach (var item in cloneNutList)
            {
                buttons.Add(item.GetComponent<Button>());
            }
            doublePlayer.SetTargetGroup(buttons, 2);
            doublePlayer.rowMajorNavi.SuperAutoNavi(10f);
        }

        private void ChangePlayType(PlayType pt)
        {
            // Changing the type restarts the round from a cleared board.
            playType = pt;
            ClearGame();
            InitGame();
        }

        /// <summary>
        /// 清理游戏数据
        /// </summary>
        private void ClearGame()
        {
            // Stops the sound first, then empties both lists, so UseData starts fresh.
            PlayAudio(null);
            curLettersList.Clear();
            foreach (var item in cloneNutList)
            {
                DestroyImmediate(item.gameObject);
            }
            cloneNutList.Clear();
        }

        /// <summary>
        /// 小曲设置状态
        /// </summary>
        private void XQ_SetState(string anim_Name)
        {
            // Switches xq's Animator straight to the named state.
            xq.GetComponent<Animator>().Play(anim_Name);
        }

        /// <summary>
        /// 读取配置表
        /// </summary>
        private void ReadJson()
        {
            // 获取本地文本资源
            string content = Tools.LoadResourceByPath<TextAsset>(Navigator.ResPrefix + "data_AllLetters.json").text;
            // 转换成字典数据
            var dic = JsonMapper.ToObject<Dictionary<string, JsonData>>(content);

            // 取出对应索引的数据           
            jd = dic[lessonNum];
        }

        /// <summary>
        /// Logs the lesson and name for each list_AudioName entry whose clip fails to load from
        /// ResPrefix + "Audios/AllLetters/".
        /// </summary>
        private void CheckAudioName(Dictionary<string, JsonData> dic)
        {
            foreach (var lesson in dic.Keys)
            {
                foreach (var audioName in dic[lesson].list_AudioName)
                {
                    var clip = Tools.LoadResourceByPath<AudioClip>(Navigator.ResPrefix + "Audios/AllLetters/" + audioName + ".mp3");
                    if (clip==null)
                    {
                        Debug.LogError(lesson + "  " + audioName);
                    }
                }
            }
        }

        // 倒记时设置
        private void InitTime()
        {
            // Resets the 8-second counter; callers set isStartAnswer again when input reopens.
            time_Clip = 0;
            isStartAnswer = false;
        }

        /// <summary>
        /// Shape of each lesson entry in data_AllLetters.json, which LitJson fills by field name.
        /// list_Letter holds display texts, and list_AudioName holds the audio names at the same
        /// indices.
        /// </summary>
        public class JsonData
        {
            public string lesson;
            public List<string> list_Letter;
            public List<string> list_AudioName;
        }

        string[] lessons = { "M3", "M6", "M9", "M12", "M20" };

        void Update()
        {
            // 计时器逻辑
            if (isStartAnswer)
            {
                // While an answer is awaited, the prompt replays every 8 s; once the frames add up
                // past 8 s, DelayPlayCur starts and the counter drops back to 0.
                time_Clip += Time.deltaTime;
                if (time_Clip >= 8)
                {
                    Debug.Log("八秒播一次");
                    StartCoroutine(DelayPlayCur());
                    time_Clip = 0;
                }
                // Pressing P while an answer is awaited calls OnComplete directly.
                if (Input.GetKeyDown(KeyCode.P))
                {
                    OnComplete();
                }
            }
        }
        IEnumerator DelayPlayCur()
        {
            // Replays whatever clip the source holds, which after OnPlayGame or a wrong pick is
            // clip_Cur. Replay stays disabled for clip_Cur's length, and after it if a pick has
            // begun meanwhile.
            audioSource.Play();
            doublePlayer.btn_AudioAgain.interactable = false;
            yield return new WaitForSeconds(clip_Cur.length);
            doublePlayer.btn_AudioAgain.interactable = isStartAnswer;
        }
        IEnumerator DelayNext()
        {
            yield return new WaitForSeconds(1f);
            Navigator.Next();
        }

        // 播放语音
        public AudioClip PlayAudio(AudioClip clip, bool isLoop = false)
        {
            // Every sound here shares this one source, so each call replaces the clip that was
            // playing.
            audioSource.clip = clip;
            audioSource.loop = isLoop;
            audioSource.Play();
            return clip;
        }
}
}
