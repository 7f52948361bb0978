/*
 * Runs a claw-grab pinyin game in which a hook swings until the confirm key drops it, and the
 * player must catch the coin that carries the answer to the shown prompt. Awake reads the lesson's
 * comma-separated lists from JSON. Start splits them, shuffles the round order, lays out the first
 * round and registers three per-frame streams (swing, descend, return), which the IsZhua and
 * IsGoBack flags switch between. DoTrue and DoFalse set isTrue, and DoGoBack reads it once the
 * hook is home to advance the round or allow a retry. After m_TarCount rounds, Navigator.Next is
 * called.
 */
using DG.Tweening;
using OTTUtils_1_0;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using FenlaBex;
using LitJson;
using System.Collections;
using System.Collections.Generic;

namespace OTTpinyin_Wajinkuang_1_0
{
    public class WJK_GameLogic : MonoBehaviour
    {
        public string m_AuPath;
        public string m_TargetAstring;
        string[] m_TargetAs;
        public string m_TargetBstring;
        string[] m_TargetBs;
        public string m_TargetPYstring;
        string[] m_TargetPYs;
        public string m_TargetAustring;
        AudioClip[] m_TargetAudioClips;
        /// <summary>
        /// One tip object per round, shown in order by NowNum, so it needs at least m_TarCount
        /// entries.
        /// </summary>
        public GameObject[] m_ZSTips;
        /// <summary>
        /// Rounds played before moving on. The prompt list needs at least this many entries,
        /// because GetNowNum indexes m_TarIndexs by round.
        /// </summary>
        public int m_TarCount = 6;
        AudioSource m_Audio;
        List<MJK_Gold> m_Golds = new List<MJK_Gold>();
        /// <summary>
        /// Shuffled order of target indexes; round n uses target m_TarIndexs[n].
        /// </summary>
        int[] m_TarIndexs;
        /// <summary>
        /// Rounds finished so far; it also indexes m_ZSTips.
        /// </summary>
        int NowNum = 0;

        /// <summary>
        /// Initials used to pad the initial pool when the lesson supplies fewer than five.
        /// </summary>
        string[] m_AddSMKu = new string[]
        {
            "b",
            "p",
            "m",
            "f",
            "d",
            "t",
            "n",
            "l",
        };
        /// <summary>
        /// Tone-marked finals used the same way to pad the final pool.
        /// </summary>
        string[] m_AddYMKu = new string[]
        {
             "ā",
            "á",
            "ǎ",
            "ō",
            "ó",
            "ǒ",
            "ò",
            "ē",
            "é",
            "ě",
            "è",
            "ī",
            "í",
            "ǐ",
            "ì",
            "ū",
            "ú",
            "ǔ",
            "ù",
            "üē",
            "üé",
            "üě",
            "üè",
            "āo",
            "áo",
            "ǎo",
        };
        /// <summary>
        /// Coin pools: the lesson's answers come first, in lesson order, and padding follows, so
        /// ShowTarget's first five reads favour the lesson's own answers.
        /// </summary>
        List<string> m_TarKU_SM = new List<string>();
        List<string> m_TarKu_YM = new List<string>();

        public GameObject m_ZhuaGouLizi;
        public GameObject m_ZhuaGouLiziKaca;

        public Animator m_AnimaZhua;

        public Animator m_AnimaNPC;
        public AudioSource m_NPCAudio;
        public AudioClip m_Au_GoodNPC;
        public AudioClip m_Au_BadNPC;
        public Transform m_RotPos;
        public Transform m_ZhuagouTar;
        public float m_RotSP = 1;
        public float m_MoveSP = 1;
        bool Rot_R = true;
        bool IsCanTouch = true;
        
        public Transform[] GoldPoss;
        public Transform m_GoldPar;
        public MJK_Zhuagou m_Zhuagou;
        public LineRenderer m_LineRen;

        public GameObject m_GoldObj;

        /// <summary>
        /// Set by DoTrue or DoFalse while the hook is out. DoGoBack reads it once the hook is home
        /// to choose the success or retry path.
        /// </summary>
        bool isTrue = false;


        /// <summary>
        /// Hook state: both flags false means swinging, IsZhua alone means descending, and both
        /// true means returning.
        /// </summary>
        [HideInInspector]
        public bool IsZhua;

        [HideInInspector]
        public bool IsGoBack;
        public Text m_TarText;
        /// <summary>
        /// Seconds since the prompt last auto-played; the replay stream counts it only while
        /// m_CanPlayAudio is true.
        /// </summary>
        private float m_rePlayTimer = 0;
        private bool m_CanPlayAudio = false;

        public string xuhao_str = "";
        public RowMajorNavi m_RowMajorNavi;

        public string m_JsonName;
        private string param = "";
        void Awake()
        {
            m_Audio = GetComponent<AudioSource>();
            // Must run before SetTarget in Start, which splits the strings this fills.
            DoGetJson();
        }

        void Start()
        {
            // Without a lesson code "M3" is used. "M3" gives "03" and the audio folder
            // "PY03/Audios/WJK_Audio/". A non-numeric tail makes int.Parse throw.
            param= Navigator.Param == null ? "M3" : Navigator.Param;
            xuhao_str = string.Format("{0:d2}", int.Parse(param.Substring(1)));
            m_AuPath = "PY" + xuhao_str + "/Audios/WJK_Audio/";

            // ShowTarget below turns input back on once the first round is laid out.
            IsCanTouch = false;
            Navigator.Do("AttachCursorNavi", m_RowMajorNavi);
            SetTarget();
            ShowTarget();
            m_RowMajorNavi.HideCursor(0.4f);
            m_Zhuagou = m_ZhuagouTar.transform.GetComponent<MJK_Zhuagou>();
            // Each call registers a per-frame stream tied to this object's lifetime, and the hook
            // flags decide which one acts on a frame.
            DoZhua();
            DoGoBack();
            DoZhuagouRot();
            // Auto-replays the prompt after every 8 seconds of waiting. DoShot pauses this, and
            // ShowTarget or DoGoBackFalse restart it with a zeroed timer.
            Observable.Where(Observable.EveryUpdate(), _ => m_CanPlayAudio == true).Subscribe(_ =>
                {
                    m_rePlayTimer += Time.deltaTime;
                    if (m_rePlayTimer >= 8)
                    {
                        m_rePlayTimer = 0;
                        DoRePlayAudio();
                    }
                    

                }).AddTo(this);
        }


        void Update()
        {
            if (MultiInputHelper.GetKeyDown(MultiInputHelper.CONFIRM_KEYS))
            {
                DoShot();
            }
            
        }
        /// <summary>
        /// Clearing IsCanTouch at once ignores repeat presses until a new round or a retry. Setting
        /// IsZhua stops the swing stream and starts the descent stream.
        /// </summary>
        public void DoShot()
        {
            if (IsCanTouch)
            {
                IsCanTouch = false;
                m_LineRen.positionCount = 2;
                IsZhua = true;
                m_CanPlayAudio = false;
                m_AnimaZhua.Play("OTT_kuangchejiazi_kai");
            }
        }
        void SetTarget()
        {
            // Entry i of the answers, prompts and audio names belongs to the same target.
            m_TargetBs = m_TargetBstring.Split(',');         
            if (m_TargetAstring == "")
            {
                // With no prompts, an array of nulls as long as the answers is used. EstIsShengmu
                // counts null as an initial, so every round then offers finals.
                m_TargetAs = new string[m_TargetBs.Length];
            }
            else
            {
                m_TargetAs = m_TargetAstring.Split(',');
            }
            m_TargetPYs= m_TargetPYstring.Split(',');
            string[] auStrs = m_TargetAustring.Split(',');
            m_TargetAudioClips = new AudioClip[auStrs.Length];
            for(int i = 0; i < m_TargetAudioClips.Length; i++)
            {
                // One clip per audio name, loaded from the lesson folder set in Start and indexed
                // like the targets.
                m_TargetAudioClips[i] = Tools.LoadResourceByPath<AudioClip>(Navigator.ResPrefix + m_AuPath + auStrs[i] + ".mp3");
            }
            for (int i=0;i<m_TargetBs.Length;i++)
            {
                // Empty or blank answers count as initials too, so they land in the initial pool.
                bool isShengmu = EstIsShengmu(m_TargetBs[i]);
                if (isShengmu == true)
                {
                    m_TarKU_SM.Add(m_TargetBs[i]);
                }
                if (isShengmu == false)
                {
                    m_TarKu_YM.Add(m_TargetBs[i]);
                }
            }
            // Padding adds every default not already present, so a padded pool holds at least
            // eight entries and ShowTarget's five reads stay in range. Example: answers "b,p" give
            // b, p, m, f, d, t, n, l.
            if(m_TarKU_SM.Count<5)
            {
                for(int i=0;i< m_AddSMKu.Length;i++)
                {
                    if(!m_TarKU_SM.Contains(m_AddSMKu[i]))
                        m_TarKU_SM.Add(m_AddSMKu[i]);
                }
            }
            // Example: answers "a,o" give a, o, ā, á, ǎ, … and ShowTarget takes a, o, ā, á, ǎ.
            if(m_TarKu_YM.Count<5)
            {
                for (int i = 0; i < m_AddYMKu.Length; i++)
                {
                    if (!m_TarKu_YM.Contains(m_AddYMKu[i]))
                        m_TarKu_YM.Add(m_AddYMKu[i]);
                }
            }

            // The prompt count sets how many targets exist. Each index is swapped with a random
            // one, so three prompts might be visited as 2, 0, 1.
            m_TarIndexs = new int[m_TargetAs.Length];
            for(int i =0;i< m_TarIndexs.Length; i++)
            {
                m_TarIndexs[i] = i;
            }
            for(int i = 0; i < m_TarIndexs.Length; i++)
            {
                int index = Random.Range(0, m_TarIndexs.Length);
                int tem = m_TarIndexs[index];
                m_TarIndexs[index] = m_TarIndexs[i];
                m_TarIndexs[i] = tem;
            }
        }

        /// <summary>
        /// Lays out one round: it resets the flags and replay timer, plays the prompt, replaces the
        /// coins and labels them.
        /// </summary>
        void ShowTarget()
        {
            isTrue = false;
            IsCanTouch = true;
            m_CanPlayAudio = true;
            m_rePlayTimer = 0;
            DoRePlayAudio();
            m_Golds.Clear();
            DoNPCIdle();
            for (int i = 0; i < m_GoldPar.childCount; i++)
            {
                // Destroy takes effect at the end of the frame, so childCount and GetChild stay
                // stable in this loop.
                Destroy(m_GoldPar.GetChild(i).gameObject);
            }
            Transform[] ts = new Transform[5];
            // Picks one layout, and every layout needs at least five child points.
            int layoutIndex = Random.Range(0, GoldPoss.Length);
            for (int i = 0; i < 5; i++)
            {
                ts[i] = GoldPoss[layoutIndex].GetChild(i).transform;
            }
            for (int i = 0; i < 5; i++)
            {
                m_Golds.Add(Instantiate(m_GoldObj, ts[i].position, ts[i].rotation, m_GoldPar).GetComponent<MJK_Gold>());
                m_Golds[i].transform.localScale = Vector3.one * 0.1f;
                // Coins pop in from a tenth of their size over half a second.
                m_Golds[i].transform.DOScale(1, 0.5f).SetEase(Ease.OutBack);
            }
            List<string> goldNames = new List<string>();
            // Coins offer the other kind of sound from the prompt. An initial or blank prompt gets
            // five finals, and any other prompt gets five initials. If the answer is missing, it
            // replaces a random coin, so at least one coin always carries it.
            if(EstIsShengmu(m_TargetAs[GetNowNum()]))
            {
                for(int i=0;i<5;i++)
                {
                    goldNames.Add(m_TarKu_YM[i]);
                }
                if (!goldNames.Contains(m_TargetBs[GetNowNum()]))
                    goldNames[Random.Range(0, 5)] = m_TargetBs[GetNowNum()];
            }
            else
            {
                for (int i = 0; i < 5; i++)
                {
                    goldNames.Add(m_TarKU_SM[i]);
                }
                if (!goldNames.Contains(m_TargetBs[GetNowNum()]))
                    goldNames[Random.Range(0, 5)] = m_TargetBs[GetNowNum()];
            }
            for (int i=0;i<5;i++)
            {
                m_Golds[i].SetIDName(goldNames[i]);
            }
            m_TarText.text = m_TargetAs[GetNowNum()];
            // The hook component receives the current answer string.
            m_Zhuagou.m_NeedStr = m_TargetBs[GetNowNum()];
        }

        /// <summary>
        /// Maps the current round to its shuffled target; NowNum must stay below
        /// m_TarIndexs.Length.
        /// </summary>
        int GetNowNum()
        {
            return m_TarIndexs[NowNum];
        }

        void DoZhuagouRot()
        {
            
            // eulerAngles.z reads back in [0, 360), so going below 0 reads near 360. The hook
            // reverses once the angle enters 180–290 (past −70°) and again in 70–180, sweeping
            // about ±70°. Example: at 289.9 Rot_R turns false, and the angle climbs through 360→0
            // to just over 70.
            Observable.Where(Observable.EveryUpdate(), _ => IsZhua == false).Subscribe(_ =>
            {
                float rot = m_RotPos.rotation.eulerAngles.z;
                if (Rot_R)
                {
                    rot += -m_RotSP * Time.deltaTime;

                }
                else
                {
                    rot += m_RotSP * Time.deltaTime;

                }
                if (rot > 180 && rot < 290)
                {
                    Rot_R = false;
                }
                if (rot > 70 && rot < 180)
                {
                    Rot_R = true;
                }
                m_RotPos.rotation = Quaternion.Euler(0, 0, rot);
            }
                ).AddTo(this);
        }

        void DoZhua()
        {
            Observable.Where(Observable.EveryUpdate(), _ => IsZhua == true && IsGoBack ==false).Subscribe(_ =>
            {
                m_LineRen.SetPosition(0,m_RotPos.transform.position);
                m_LineRen.SetPosition(1,m_ZhuagouTar.transform.position);
                // Translate uses the hook's own axes, so it descends along the swing direction at
                // m_MoveSP units per second.
                m_ZhuagouTar.transform.Translate(Vector3.down * Time.deltaTime * m_MoveSP);
                // Reaching −10 locally counts as a miss: the NPC is sad, the claw closes, and the
                // hook returns with isTrue false unless DoTrue ran during this drop.
                if (m_ZhuagouTar.transform.localPosition.y < -10)
                {
                    DoNPCShangxin();
                    IsGoBack = true;
                    m_AnimaZhua.Play("OTT_kuangchejiazi_jia");
                }
            }
                ).AddTo(this);

        }
        void DoGoBack()
        {
            Observable.Where(Observable.EveryUpdate(), _ => IsZhua == true && IsGoBack == true).Subscribe(_ =>
            {
                m_ZhuagouTar.transform.Translate(Vector3.up * Time.deltaTime * m_MoveSP);
                m_LineRen.SetPosition(0, m_RotPos.transform.position);
                m_LineRen.SetPosition(1, m_ZhuagouTar.transform.position);
                // At rest height the hook snaps to zero, the line clears and the flags return to
                // swinging, all before the result path runs.
                if (m_ZhuagouTar.transform.localPosition.y >= 0)
                {
                    IsZhua = false;
                    IsGoBack = false;
                    m_ZhuagouTar.localPosition = Vector3.zero;
                    m_LineRen.positionCount = 0;
                    if (isTrue)
                    {
                        DoGoBackTrue();
                    }
                    else
                    {
                        DoGoBackFalse();
                    }

                }
            }
                ).AddTo(this);
        }


        /// <summary>
        /// Marks this drop as a catch for DoGoBack, cheers the NPC, shows a 0.5 s burst at the hook
        /// and sets the claw to idle.
        /// </summary>
        public void DoTrue()
        {
            isTrue = true;
            m_ZhuaGouLiziKaca.transform.position = m_ZhuagouTar.position;
            DoNPCKaixin();
            var seq = DOTween.Sequence();
            seq.AppendCallback(() =>
            {
                m_ZhuaGouLiziKaca.SetActive(true);
                m_AnimaZhua.Play("OTT_kuangchejiazi_idle");
            });
            seq.AppendInterval(0.5f);
            seq.AppendCallback(() =>
            {
                m_ZhuaGouLiziKaca.SetActive(false);
            });
        }
        /// <summary>
        /// Failure counterpart of DoTrue, with the other burst and the sad NPC.
        /// </summary>
        public void DoFalse()
        {
            isTrue = false;
            m_ZhuaGouLizi.transform.position = m_ZhuagouTar.position;
            DoNPCShangxin();
            var seq = DOTween.Sequence();
            seq.AppendCallback(() =>
            {
                m_ZhuaGouLizi.SetActive(true);
                m_AnimaZhua.Play("OTT_kuangchejiazi_idle");
            });
            seq.AppendInterval(0.5f);
            seq.AppendCallback(() =>
            {
                m_ZhuaGouLizi.SetActive(false);
            });
        }


        /// <summary>
        /// Expects the caught coin to be the hook's first child. The tip pops to 1.2 and back a
        /// second later. After 2 s more NowNum advances, and the scene ends one second after the
        /// last round. Auto-replay stays off because DoShot cleared it.
        /// </summary>
        public void DoGoBackTrue()
        {
            DoRePlayAudio();
            m_ZhuagouTar.transform.GetChild(0).GetComponent<MJK_Gold>().DoGoBasket();
            var seq = DOTween.Sequence();
            seq.AppendInterval(1);
            seq.AppendCallback(() =>
            {
                m_ZSTips[NowNum].SetActive(true);
            });
            seq.Append(m_ZSTips[NowNum].transform.DOScale(1.2f, 0.2f));
            seq.Append(m_ZSTips[NowNum].transform.DOScale(1, 0.2f));
            seq.AppendInterval(2f);
            seq.AppendCallback(() =>
            {
                NowNum++;
                if (NowNum >= m_TarCount)
                {
                    StartCoroutine(DelayNext());
                    Debug.Log("胜利");
                }
                else
                {
                    ShowTarget();
                }
            });

        }

        IEnumerator DelayNext()
        {
            yield return new WaitForSeconds(1);
            Navigator.Next();
        }

        /// <summary>
        /// Retry path: input and the cursor navigator return, the prompt plays now and the 8-second
        /// auto-replay restarts from zero; the coins stay as they are.
        /// </summary>
        public void DoGoBackFalse()
        {
            IsCanTouch = true;
            m_RowMajorNavi.enabled=true;
            m_CanPlayAudio = false;
            DoRePlayAudio();
            m_CanPlayAudio = true;
            m_rePlayTimer = 0;
        }
        /// <summary>
        /// Stop is called first so a replay does not stack on the clip already playing.
        /// </summary>
        public void DoRePlayAudio()
        {
            m_Audio.Stop();
            m_Audio.PlayOneShot(m_TargetAudioClips[GetNowNum()]);
        }
        private void replay()
        {
            m_Audio.Stop();
            m_Audio.PlayOneShot(m_TargetAudioClips[GetNowNum()]);
        }
        public void DoNPCIdle()
        {
            m_AnimaNPC.Play("OTT_IP_xiaoqu_bance_idle");
        }
        /// <summary>
        /// Happy reaction for 1.5 s, then idle.
        /// </summary>
        public void DoNPCKaixin()
        {
            var seq = DOTween.Sequence();
            seq.AppendCallback(() =>
            {
                m_AnimaNPC.Play("OTT_IP_xiaoqu_bance_dui");
                m_NPCAudio.PlayOneShot(m_Au_GoodNPC);
            });
            seq.AppendInterval(1.5f);
            seq.AppendCallback(() =>
            {
                m_AnimaNPC.Play("OTT_IP_xiaoqu_bance_idle");
            });
        }
        /// <summary>
        /// Sad reaction for 2 s, used both for a bottom-out miss and by DoFalse.
        /// </summary>
        public void DoNPCShangxin()
        {
            var seq = DOTween.Sequence();
            seq.AppendCallback(() =>
            {
                m_AnimaNPC.Play("OTT_IP_xiaoqu_bance_cuo2");
                m_NPCAudio.PlayOneShot(m_Au_BadNPC);
            });           
            seq.AppendInterval(2f);
            seq.AppendCallback(() =>
            {
                m_AnimaNPC.Play("OTT_IP_xiaoqu_bance_idle");
            });
        }
        
        public void DoGetJson()
        {
            // The entry is read under the lesson that Navigator.Param names, "M3" without one, as
            // in Start. A missing key throws KeyNotFoundException.
            string jsonkey = Navigator.Param ?? "M3";
            TextAsset datajson = Tools.LoadResourceByPath<TextAsset>(Navigator.ResPrefix + "Data_OTTPY_WJK.json");

            // The file is one JSON object keyed by lesson code; LitJson maps each value onto
            // Data_WJK by field name.
            Dictionary<string, Data_WJK> data_MJKs = JsonMapper.ToObject<Dictionary<string, Data_WJK>>(datajson.text);
            // A single space marks a lesson without prompts and becomes an empty string.
            if (data_MJKs[jsonkey].QuaArray != " ")
            {
                m_TargetAstring = data_MJKs[jsonkey].QuaArray;
            }
            else
            {
                m_TargetAstring = "";
            }
            
            m_TargetBstring = data_MJKs[jsonkey].AnsArray;
            m_TargetAustring = data_MJKs[jsonkey].AudioArray;
            m_TargetPYstring = data_MJKs[jsonkey].NameArray;

        }
        /// <summary>
        /// True for the 23 initials listed here and for empty, single-space and null input;
        /// everything else is false. Matching is exact, so "B" is false.
        /// </summary>
        bool EstIsShengmu(string _Zimu)
        {
            bool isShengmu=false;
            if (_Zimu == "b")
            {
                isShengmu = true;
            }
            else if (_Zimu == "p")
            {
                isShengmu = true;
            }
            else if (_Zimu == "m")
            {
                isShengmu = true;
            }
            else if (_Zimu == "f")
            {
                isShengmu = true;
            }
            else if (_Zimu == "d")
            {
                isShengmu = true;
            }
            else if (_Zimu == "t")
            {
                isShengmu = true;
            }
            else if (_Zimu == "n")
            {
                isShengmu = true;
            }
            else if (_Zimu == "l")
            {
                isShengmu = true;
            }
            else if (_Zimu == "g")
            {
                isShengmu = true;
            }
            else if (_Zimu == "k")
            {
                isShengmu = true;
            }
            else if (_Zimu == "h")
            {
                isShengmu = true;
            }
            else if (_Zimu == "j")
            {
                isShengmu = true;
            }
            else if (_Zimu == "q")
            {
                isShengmu = true;
            }
            else if (_Zimu == "x")
            {
                isShengmu = true;
            }
            else if (_Zimu == "zh")
            {
                isShengmu = true;
            }
            else if (_Zimu == "ch")
            {
                isShengmu = true;
            }
            else if (_Zimu == "sh")
            {
                isShengmu = true;
            }
            else if (_Zimu == "r")
            {
                isShengmu = true;
            }
            else if (_Zimu == "z")
            {
                isShengmu = true;
            }
            else if (_Zimu == "c")
            {
                isShengmu = true;
            }

            else if (_Zimu == "s")
            {
                isShengmu = true;
            }
            else if (_Zimu == "y")
            {
                isShengmu = true;
            }
            else if (_Zimu == "w")
            {
                isShengmu = true;
            }
            else if (_Zimu == "")
            {
                isShengmu = true;
            }
            else if (_Zimu == " ")
            {
                isShengmu = true;
            }
            else if (_Zimu == null)
            {
                isShengmu = true;
            }
            else
            {
                isShengmu = false;
            }

            return isShengmu;
        }
    }

    /// <summary>
    /// One lesson's data; the list fields are comma-separated strings that SetTarget splits and
    /// matches by position.
    /// </summary>
    public class Data_WJK
    {
        public string ID;
        public string NameArray;
        public string AudioArray;
        public string QuaArray;
        public string AnsArray;
        public int Count;
        public string AudioPath;
    }
}
