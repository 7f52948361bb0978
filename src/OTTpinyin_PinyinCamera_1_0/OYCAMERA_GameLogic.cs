/*
 * Runs a pinyin fill-in-the-blank quiz. Once the "dialog_ok" handler fires, TargetCount distinct
 * entries are drawn from m_TargetKU, and each in turn is shown with one part blanked and three
 * candidate buttons. DoButton looks up the pressed text in the name list for the blanked part and
 * compares that index to m_TrueAns, then runs either the correct or the wrong feedback path.
 * DoNext advances NowNum and the progress slider, and calls Navigator.Next after the last entry.
 * The CanTouch setter and DoPlayReTarAudio lock and unlock navigation, the replay button and the
 * answer buttons together.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DG.Tweening;

using OTTUtils_1_0;

using UnityEngine;
using UnityEngine.UI;
namespace OTTpinyin_PinyinCamera_1_0
{
    public class OYCAMERA_GameLogic : MonoBehaviour
    {
        #region 实例变量
        public RowMajorNavi m_RowMajorNavi;
        public GameObject[] ButtonsObjs;
        private Button m_ReButton;
        public Slider m_JinduSlider;
        [Serializable]
        public struct Targets
        {
            public int m_ID;
            public string m_TargetName;
            /// <summary>
            /// Filled in Awake by SetTargetKU: slot 0 is the first pinyin part's index in
            /// m_Tar1Names, slot 1 the second part's index in m_Tar2Names.
            /// </summary>
            public int[] m_TargetIndexs;
            /// <summary>
            /// Two parts separated by a comma, for example "b,a"; a space inside the first part
            /// marks where the second part is inserted.
            /// </summary>
            public string m_PinyinName;
            public AudioClip m_PinyinAudio;
        }
        public string[] m_Tar1Names, m_Tar2Names;

        private int NowNum;//当前的题
        public Targets[] m_TargetKU;
        public Text m_Text, m_HzText;
        public Text[] m_ButtonTexts;
        public int TargetCount = 3;
        private List<Targets> m_Targets = new List<Targets>();//抽出来的
        /// <summary>
        /// Holds three entries while a question is shown: the correct part plus two distractors,
        /// shuffled into button order.
        /// </summary>
        private List<string> ButtonsName = new List<string>();//随机正确错误 当前的按钮控件名字
        private Transform[] m_ButtonTrans;

        private AudioSource m_Audio;
        public AudioClip m_Au_Good, m_Au_Bad, m_Au_NpcBad;

        public GameObject m_FankuiOBJ;
        private IFankui m_Fankui;

        private bool canTouch;
        /// <summary>
        /// The setter switches the navigator, the replay button and every answer button together,
        /// so input is all on or all off.
        /// </summary>
        public bool CanTouch
        {
            get
            {
                return canTouch;
            }

            set
            {
                canTouch = value;
                if (value)
                {
                    m_RowMajorNavi.enabled = true;
                    m_ReButton.interactable = true;

                    CanButtons(true);

                }
                else
                {
                    m_RowMajorNavi.enabled = false;
                    m_ReButton.interactable = false;
                    CanButtons(false);
                }

            }
        }

        private void CanButtons(bool _Can)
        {
            for (int i = 0; i < ButtonsObjs.Length; i++)
            {
                ButtonsObjs[i].GetComponent<Button>().interactable = _Can;
            }
        }



        /// <summary>
        /// Index of the correct part within m_Tar1Names (when NowTR is 0) or m_Tar2Names (when
        /// NowTR is 1).
        /// </summary>
        private int m_TrueAns;
        /// <summary>
        /// Which part is blanked: 0 for the first comma part, 1 for the second; GetAnsIndex uses it
        /// to pick the lookup list.
        /// </summary>
        private int NowTR;
        /// <summary>
        /// Set when the first part contains a space; DoTrue then rebuilds the answer by
        /// substitution instead of concatenation.
        /// </summary>
        private bool IsJiemu;
        #endregion

        #region Unity回调
        void Awake()
        {
            m_Audio = GetComponent<AudioSource>();
            m_Fankui = m_FankuiOBJ.GetComponent<IFankui>();
            SetTargetKU();
            for (int i = 0; i < ButtonsObjs.Length; i++)
            {
                // Builds a fresh ColorBlock that keeps each button's normal, highlighted and
                // pressed colours but sets disabledColor to white, so buttons are not tinted grey
                // while input is locked.
                ColorBlock c = new ColorBlock();
                c.normalColor = ButtonsObjs[i].GetComponent<Button>().colors.normalColor;
                c.highlightedColor = ButtonsObjs[i].GetComponent<Button>().colors.highlightedColor;
                c.pressedColor = ButtonsObjs[i].GetComponent<Button>().colors.pressedColor;
                c.disabledColor = Color.white;
                c.colorMultiplier = 1;
                c.fadeDuration = 0.1f;

                ButtonsObjs[i].GetComponent<Button>().colors = c;

            }

        }
        void Start()
        {
            Navigator.Do("AttachCursorNavi", m_RowMajorNavi);
            m_ReButton = Navigator.Get<Button>("replay");
             m_ReButton.gameObject.SetActive(true);
            //准备阶段不让选 
            canTouch = false;

            m_ReButton.interactable = false;
            Navigator.Get<Button>("replay").onClick.AddListener(() =>
            {
                DoPlayReTarAudio();
            });

            // Answer buttons are added to the navigator before the replay button, so the later
            // SetPos(_targets[0]) calls land on an answer button, provided _targets started empty.
            for (int i = 0; i < ButtonsObjs.Length; i++)
            {
                m_RowMajorNavi._targets.Add(ButtonsObjs[i].transform);
            }
            m_RowMajorNavi._targets.Add(m_ReButton.transform);

            m_RowMajorNavi.SuperAutoNavi(10);
            Navigator.Set("dialog_ok", () =>
            {

                //把需要学的拿出来 准备好

                SetTarget();
                ShowTarget();

                //显示第一题
                m_RowMajorNavi.enabled = false;

                // Keeps the navigator off for 0.05 s and then places the cursor on the first
                // target. ShowTarget's DoPlayReTarAudio re-enables replay one second later.
                Sequence seq = DOTween.Sequence();
                seq.AppendInterval(0.05f);
                seq.AppendCallback(() =>
                {
                    m_RowMajorNavi.enabled = true;
                    m_ReButton.interactable = false;
                    m_RowMajorNavi.SetPos(m_RowMajorNavi._targets[0]);

                });
            });

        }
        #endregion

        #region 私有方法
        /// <summary>
        /// Assumes every m_PinyinName has at least two comma parts. A part missing from its list
        /// maps to index 0 through GetArrIndes.
        /// </summary>
        private void SetTargetKU()
        {
            for (int i = 0; i < m_TargetKU.Length; i++)
            {
                string[] s1 = m_TargetKU[i].m_PinyinName.Split(',');

                m_TargetKU[i].m_TargetIndexs = new int[s1.Length];

                m_TargetKU[i].m_TargetIndexs[0] = GetArrIndes(m_Tar1Names, s1[0]);
                m_TargetKU[i].m_TargetIndexs[1] = GetArrIndes(m_Tar2Names, s1[1]);


            }


        }



        private void SetTarget()
        {
            // Draws TargetCount distinct entries. TargetCount must not exceed m_TargetKU.Length,
            // or the retry loop never finds an unused entry.
            for (int i = 0; i < TargetCount; i++)
            {
                int r = 0;
                do
                {
                    r = UnityEngine.Random.Range(0, m_TargetKU.Length);
                } while (m_Targets.Contains(m_TargetKU[r]));
                m_Targets.Add(m_TargetKU[r]);

            }
            // Fixed size of three, so m_ButtonTexts may hold at most three texts; each text's
            // parent transform is what DoButtonFlash animates.
            m_ButtonTrans = new Transform[3];
            for (int i = 0; i < m_ButtonTexts.Length; i++)
            {
                m_ButtonTrans[i] = m_ButtonTexts[i].transform.parent;
            }



        }

        /// <summary>
        /// 显示目标
        /// </summary>
        private void ShowTarget()
        {
            ButtonsName.Clear();
            IsJiemu = false;

            Targets _Now = m_Targets[NowNum];
            m_RowMajorNavi.SetPos(m_RowMajorNavi._targets[0]);

            // Picks which part to blank at random. Example "b,a": with 0 the prompt is "_a" and
            // the correct button is "b"; with 1 it is "b_" and the button is "a".
            int _Rand = UnityEngine.Random.Range(0, _Now.m_TargetIndexs.Length);

            NowTR = _Rand;
            m_TrueAns = _Now.m_TargetIndexs[_Rand];

            string _Text = "";


            //决定显示的文字，其他显示错误                                           

            string[] s1 = _Now.m_PinyinName.Split(',');

            // A spaced first part always blanks the second part. Example "x y,z": the prompt
            // becomes "x_y" and the correct button is "z".
            if (s1[0].Contains(" "))
            {
                //[ai]
                NowTR = 1;
                m_TrueAns = _Now.m_TargetIndexs[1];
                //不会走下面
            }
            if (NowTR == 0)
            {
                //判断是否是一个拼音的，可能是[e i]
                if (s1[0].Contains(" "))
                {
                    //是一个字母的
                    IsJiemu = true;
                    _Text = s1[0].Replace(" ", "_");
                    ButtonsName.Add(s1[1]);
                }
                else
                {
                    _Text = "_" + s1[1];
                    ButtonsName.Add(s1[0]);
                }
            }
            if (NowTR == 1)

            {
                //判断是否是一个拼音的，可能是[n ai]
                if (s1[0].Contains(" "))
                {
                    //是一个字母的
                    IsJiemu = true;
                    _Text = s1[0].Replace(" ", "_");
                    ButtonsName.Add(s1[1]);

                }
                else
                {
                    _Text = s1[0] + "_";
                    ButtonsName.Add(s1[1]);
                }
            }
            m_Text.text = _Text;
            m_HzText.text = _Now.m_TargetName;


            


            if (NowTR == 0)
            {
                // Adds two distractors from the list that holds the correct answer, rejecting any
                // name already in ButtonsName, so all three button texts differ. The list needs at
                // least three distinct names.
                for (int i = 1; i < 3; i++)
                {
                    int r0 = 0;
                    do
                    {
                        r0 = UnityEngine.Random.Range(0, m_Tar1Names.Length);
                    } while (ButtonsName.Contains(m_Tar1Names[r0]));
                    ButtonsName.Add(m_Tar1Names[r0]);
                }
            }
            if (NowTR == 1)
            {
                for (int i = 1; i < 3; i++)
                {
                    int r0 = 0;
                    do
                    {
                        r0 = UnityEngine.Random.Range(0, m_Tar2Names.Length);
                    } while (ButtonsName.Contains(m_Tar2Names[r0]));
                    ButtonsName.Add(m_Tar2Names[r0]);
                }
            }




            //把按钮全打乱
            for (int i = 0; i < ButtonsName.Count; i++)
            {
                int r = UnityEngine.Random.Range(0, ButtonsName.Count);
                string s = ButtonsName[r];
                ButtonsName[r] = ButtonsName[i];
                ButtonsName[i] = s;
            }

            //按钮文字
            for (int i = 0; i < ButtonsName.Count; i++)
            {
                m_ButtonTexts[i].text = ButtonsName[i];
            }

            // Unlocks input, but the following DoPlayReTarAudio locks it again for one second
            // while the prompt audio plays.
            CanTouch = true;
            DoPlayReTarAudio();

            //设置指向器导航位置
            m_RowMajorNavi.SetPos(m_RowMajorNavi._targets[0].transform);

        }
        #endregion

        #region 公共方法
        /// <summary>
        /// _Index is a button position that indexes both ButtonsName and m_ButtonTrans. Clearing
        /// CanTouch first ignores repeat presses until a result path re-enables input.
        /// </summary>
        public void DoButton(int _Index)
        {
            if (CanTouch)
            {
                CanTouch = false;

                //点击
                if (GetAnsIndex(ButtonsName[_Index]) == m_TrueAns)
                {                 
                    DoTrue(_Index);
                }
                else
                {                 
                    DoFalse(_Index);
                }
            }

        }



        private void DoTrue(int index)
        {
            m_Fankui.DoTrue(m_Targets[NowNum].m_ID);
            m_Audio.PlayOneShot(m_Au_Good);

            // Joins the parts, so "b,a" shows "ba". For spaced entries the next block overwrites
            // this: "x y,z" shows "xzy".
            m_Text.text = m_Targets[NowNum].m_PinyinName.Replace(",", "");

            if(IsJiemu)
            {
                string[] ss = m_Targets[NowNum].m_PinyinName.Split(',');
                m_Text.text = ss[0].Replace(" ", ss[1]);
            }

            //按钮闪烁
            DoButtonFlash(index, true);

        }

        private void DoFalse(int index)
        {
            m_Fankui.DoFalse(m_Targets[NowNum].m_ID);
            //错音
            m_Audio.PlayOneShot(m_Au_Bad);

            //按钮动两下
            DoButtonFlash(index, false);

            // The second sound plays 0.5 s after the wrong-answer sound, and input returns 2 s
            // later, 2.5 s after the press in total.
            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(0.5f);
            seq.AppendCallback(() =>
            {
                m_Audio.PlayOneShot(m_Au_NpcBad);

            });
            seq.AppendInterval(2);
            seq.AppendCallback(() =>
            {
                CanTouch = true;
            });

        }


        public void DoNext()
        {
            Debug.Log("next");

            NowNum++;

            // The slider moves in steps of 0.1, so after the third entry its value is 0.3,
            // regardless of TargetCount.
            m_JinduSlider.DOValue(NowNum * 0.1f, 0.5f).SetEase(Ease.OutBack);
            if (NowNum < m_Targets.Count)
            {
                //下一个
                //间隔
                Sequence seq = DOTween.Sequence();
                // Waits 1 s, shows the next question and disables replay, then re-enables replay
                // after another second.
                seq.AppendInterval(1);
                seq.AppendCallback(() =>
                {
                    ShowTarget();
                    m_ReButton.interactable = false;
                });
                seq.AppendInterval(1);
                seq.AppendCallback(() =>
                {
                    m_ReButton.interactable = true;
                });

            }
            else
            {
                Debug.Log("结素了");


                //结素了
                Sequence seq = DOTween.Sequence();
                seq.AppendInterval(1);
                seq.AppendCallback(() =>
                {

                    Navigator.Next();
                });
            }


        }


        public void DoPlayReTarAudio()
        {

            // Replays the current entry's clip and locks all input for one second, so a press
            // cannot arrive while the prompt is still sounding.
            m_Audio.PlayOneShot(m_Targets[NowNum].m_PinyinAudio);
            m_RowMajorNavi.enabled = false;
            //准备阶段不让选 
            m_ReButton.interactable = false;
            CanTouch = false;


            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(1);
            seq.AppendCallback(() =>
            {
                m_RowMajorNavi.enabled = true;
                m_ReButton.interactable = true;
                CanTouch = true;


            });


        }

        public void playTargetAudio()
        {
            m_Audio.PlayOneShot(m_Targets[NowNum].m_PinyinAudio);
        }

        /// <summary>
        /// A correct answer scales the button to 1.1 and back over 0.2 s. A wrong answer rotates it
        /// about z to 30, -30, 30 and back to 0, each step taking 0.1 s.
        /// </summary>
        private void DoButtonFlash(int _index, bool IsTrue)
        {

            Transform t = m_ButtonTrans[_index];
            Sequence seq = DOTween.Sequence();
            if (IsTrue)
            {
                //先变后变回去 闪一下
                seq.Append(t.DOScale(1.1f, 0.1f));
                seq.Append(t.DOScale(1f, 0.1f));

            }
            else
            {
                //左右扭三下
                seq.Append(t.DORotate(Vector3.forward * 30, 0.1f));
                seq.Append(t.DORotate(Vector3.forward * -30, 0.1f));
                seq.Append(t.DORotate(Vector3.forward * 30, 0.1f));
                seq.Append(t.DORotate(Vector3.zero, 0.1f));
            }
        }
        #endregion


        #region 小工具
        /// <summary>
        /// Returns the index of the last match in _List, or 0 when Tar is absent, so a missing name
        /// cannot be told apart from the first entry.
        /// </summary>
        public int GetArrIndes(string[] _List, string Tar)
        {
            int _Index = 0;
            for (int i = 0; i < _List.Length; i++)
            {
                if (Tar == _List[i])
                {
                    _Index = i;
                }
            }
            return _Index;
        }
        /// <summary>
        /// Looks the text up in the list for the blanked part, chosen by NowTR. Like GetArrIndes,
        /// it returns the last match or 0 when there is none.
        /// </summary>
        public int GetAnsIndex(string _Ans)
        {
            int _Index = 0;
            if (NowTR == 0)
            {

                for (int i = 0; i < m_Tar1Names.Length; i++)
                {
                    if (_Ans == m_Tar1Names[i])
                    {
                        _Index = i;
                    }
                }
            }
            if (NowTR == 1)
            {

                for (int i = 0; i < m_Tar2Names.Length; i++)
                {
                    if (_Ans == m_Tar2Names[i])
                    {
                        _Index = i;
                    }
                }
            }
            return _Index;

        }
        #endregion
    }
}
