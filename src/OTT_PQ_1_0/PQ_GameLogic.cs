/*
 * Runs a listening quiz on a side-scroller: two ground tiles alternate under an auto-running
 * player, and each tile carries one obstacle and two answer slots labelled with letters. The
 * lesson's letters and audio names come from one JSON entry. One slot's letter is spoken, and
 * picking the matching slot by button or up/down key sets the player's isAnswerRight flag, so the
 * next obstacle trigger becomes a jump instead of a crash. PQ_Player's trigger events drive
 * jumping, crashing (which fully restarts) and finishing, while each tile's wrap event refills
 * that tile. index_Ground counts correct answers and selects the active tile.
 */
using DG.Tweening;
using JsonMapper_1_0;
using OTTUtils_1_0;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using FenlaBex;

namespace OTT_PQ_1_0
{
    public class PQ_GameLogic : MonoBehaviour
    {
        /// <summary>
        /// The two tiles that SetBGSpeedScale and BGState drive; ReStart places them at x 0 and
        /// 1920 so they sit end to end before wrapping at -1920.
        /// </summary>
        public PQ_MoveBG moveSub1;
        public PQ_MoveBG moveSub2;
        public PQ_MoveBG1[] moveBG1;

        /// <summary>
        /// Four buttons; indexes 0 and 2 answer with the current tile's first slot and 1 and 3 with
        /// its second, whatever text the button itself shows.
        /// </summary>
        public Button[] btn_Arrows;
        /// <summary>
        /// Two tiles, each with a PQ_MoveBG: child 0 holds the obstacles and child 3 the two answer
        /// slots, whose child 1's child 0 carries the letter Text.
        /// </summary>
        public Transform[] tran_Grounds;
        public PQ_Player player;
        public GameObject end;
        public GameObject end1;
        public Slider slider;

        /// <summary>
        /// Number of correct answers: index_Ground % 2 picks the active tile, 9 opens the finish
        /// line and 10 stops any further refill.
        /// </summary>
        private int index_Ground;

        private Transform tran_CurGround;
        private AudioClip clip_Cur;
        private string str_Cur;

        /// <summary>
        /// The obstacle ahead on the active tile; OnRight reaches its tile through parent.parent to
        /// hide the answer slots.
        /// </summary>
        private Transform tran_CurObs;

        private string lessonNum;
        private string param = "";
        public string xuhao_str = "";
        private JsonData jd = new JsonData();
        private string[] lessons = new string[] { "M3", "M9", "M19", "M21" };

        /// <summary>
        /// Set on a crash and cleared only by ReStart, so answers are ignored while the crash sound
        /// plays.
        /// </summary>
        private bool isOnObstacke;
        /// <summary>
        /// Gates keyboard answers in Update and follows the button state set by CurBtnsState.
        /// </summary>
        private bool isCanClickKey;

        private List<string> list_Letter;
        private List<string> list_Audio;
        public string m_AuPath;
        public Sprite up_jiantou_sprite;    //普X对应的箭头图片

        public AudioSource audioSource;
        public AudioClip clip_Right;
        public AudioClip clip_Wrong;
        public AudioClip clip_Jump;
        public AudioClip clip_Obstacle;
        public AudioClip clip_Sad;
        public AudioClip clip_Celebrate;

        /// <summary>
        /// On the YiDong target, the second-slot arrows (1 and 3) get up_jiantou_sprite.
        /// </summary>
        private void OnEnable()
        {
            if (AppConfig.target_duan==Target_Duan.YiDong)
            {
                btn_Arrows[1].GetComponent<Image>().sprite = up_jiantou_sprite;
                btn_Arrows[3].GetComponent<Image>().sprite = up_jiantou_sprite;
            }
        }

        private void Start()
        {

            // Without a navigator parameter the lesson defaults to "M9"; the digits after the
            // first character become the two-digit audio folder, e.g. "M9" gives xuhao_str "09"
            // and m_AuPath "PY09".
            param = (Navigator.Param == null ? "M9" : Navigator.Param);
            xuhao_str = string.Format("{0:d2}", int.Parse(param.Substring(1)));
            m_AuPath = "PY" + xuhao_str;

            btn_Arrows[0].GetComponent<Button>().onClick.AddListener(() =>
            {
                OnClickArrow(tran_CurGround.GetChild(3).GetChild(0));
            });

            btn_Arrows[1].GetComponent<Button>().onClick.AddListener(() =>
            {
                OnClickArrow(tran_CurGround.GetChild(3).GetChild(1));
            });

            btn_Arrows[2].GetComponent<Button>().onClick.AddListener(() =>
            {
                OnClickArrow(tran_CurGround.GetChild(3).GetChild(0));
            });

            btn_Arrows[3].GetComponent<Button>().onClick.AddListener(() =>
            {
                OnClickArrow(tran_CurGround.GetChild(3).GetChild(1));
            });

            // lessonNum must be set before ReadJson, which uses it as the key into the JSON
            // dictionary.
            lessonNum = param;


            ReadJson();

            // The player raises these from its trigger callbacks; each tile's wrap event refills
            // that tile through ChangeLetter.
            player.OnRushObstacle += OnRushObstacle;
            player.OnSucceed += OnSucceed;
            player.OnJump += OnJump;
            for (int i = 0; i < tran_Grounds.Length; i++)
            {
                tran_Grounds[i].GetComponent<PQ_MoveBG>().Event_ChangeLetter += ChangeLetter;
            }

            // GetData has to follow ReadJson, because it copies the lists out of the selected
            // entry.
            GetData();
            InitGame();
        }

       

        private void GetData()
        {
            list_Letter = jd.list_Letter;
            list_Audio = jd.list_AudioName;
        }



        /// <summary>
        /// Shared by Start and ReStart: sets the tile from index_Ground, restarts scrolling, shows
        /// one random obstacle among the first three on each tile, labels the arrows, then asks the
        /// first question.
        /// </summary>
        private void InitGame()
        {
            tran_CurGround = tran_Grounds[index_Ground];
            BGState(true);

            tran_CurObs = tran_Grounds[0].GetChild(0).GetChild(UnityEngine.Random.Range(0, 3));
            tran_CurObs.gameObject.SetActive(true);
            tran_Grounds[1].GetChild(0).GetChild(UnityEngine.Random.Range(0, 3)).gameObject.SetActive(true);

            // Shuffles by random keys and takes four distinct entries, so the lesson needs at
            // least four letters, or temp[i] fails for the later buttons.
            var temp = list_Letter.OrderBy(e => UnityEngine.Random.value).Take(4).ToList();
            for (int i = 0; i < btn_Arrows.Length; i++)
            {
                btn_Arrows[i].transform.GetChild(1).GetChild(0).GetComponent<Text>().text = temp[i];
                btn_Arrows[i].transform.GetChild(1).GetChild(0).GetComponent<Text>().fontSize = jd.fontSize;
                btn_Arrows[i].gameObject.SetActive(true);
                // Only the Button component is disabled here; PlayLetterClip re-enables input once
                // the letter has played.
                btn_Arrows[i].enabled = false;
            }

            OnSubject();

            player.SetPlayerState(player.anim_Run);
        }

        /// <summary>
        /// Picks one of the active tile's two slots at random; its label becomes str_Cur, and its
        /// audio is played.
        /// </summary>
        private void OnSubject()          //出题
        {
            str_Cur = tran_CurGround.GetChild(3).GetChild(UnityEngine.Random.Range(0, 2)).GetChild(1).GetChild(0).GetComponent<Text>().text;
            clip_Cur = GetAudioClip(str_Cur);
            PlayLetterClip(clip_Cur);
        }

        /// <summary>
        /// Compares against the active tile's slot text, not the pressed button's label. Input is
        /// disabled first, so a second press can't score while feedback plays.
        /// </summary>
        private void OnClickArrow(Transform click)
        {
            if (isOnObstacke) return;
            CurBtnsState(false);

            if (click.GetChild(1).GetChild(0).GetComponent<Text>().text == str_Cur)
            {
                OnRight();
            }
            else
            {
                OnWrong();
            }
        }

        /// <summary>
        /// Raising isAnswerRight makes the player jump at the next obstacle; index_Ground advances
        /// immediately, so the next wrap selects the other tile.
        /// </summary>
        private void OnRight()
        {
            PlayClip(clip_Right);
            player.isAnswerRight = true;
            tran_CurObs.parent.parent.GetChild(3).gameObject.SetActive(false);
            index_Ground++;
        }

        /// <summary>
        /// A wrong answer only costs time: after the wrong sound's length, input is re-enabled on
        /// the same question.
        /// </summary>
        private void OnWrong()
        {
            Sequence seq = DOTween.Sequence();
            seq.AppendCallback(() =>
            {
                PlayClip(clip_Wrong);
            });
            seq.AppendInterval(clip_Wrong.length);
            seq.AppendCallback(() =>
            {
                CurBtnsState(true);
            });
        }

        /// <summary>
        /// Runs when tile t wraps to the right edge: gives it a random obstacle and two new
        /// distinct letters, then moves the question to tile index_Ground % 2.
        /// </summary>
        private void ChangeLetter(Transform t)
        {
            // After ten correct answers nothing is refilled or asked.
            if (index_Ground == 10)
            {
                return;
            }

            t.GetChild(0).GetChild(UnityEngine.Random.Range(0, 3)).gameObject.SetActive(true);

            // Two shuffled letters for the wrapped tile's slots; this assumes child 3 has no more
            // than two slots.
            var temp = list_Letter.OrderBy(e => UnityEngine.Random.value).Take(2).ToList();
            for (int i = 0; i < t.GetChild(3).childCount; i++)
            {
                t.GetChild(3).GetChild(i).GetChild(1).GetChild(0).GetComponent<Text>().text = temp[i];
            }

            // E.g. after the first correct answer index_Ground is 1, so tile 1 becomes active
            // while tile 0 is the one refilled.
            tran_CurGround = tran_Grounds[index_Ground % 2];
            // GetComponentInChildren skips inactive objects, so this finds the single obstacle
            // that was activated.
            tran_CurObs = tran_CurGround.GetChild(0).GetComponentInChildren<Image>().transform;
            player.isAnswerRight = false;
            OnSubject();

            // On the ninth correct answer the end markers appear, and the wrapped tile carries
            // neither slots nor obstacles.
            if (index_Ground == 9)
            {
                end.SetActive(true);
                end1.SetActive(true);
                t.GetChild(3).gameObject.SetActive(false);
                for (int i = 0; i < t.GetChild(0).childCount; i++)
                {
                    t.GetChild(0).GetChild(i).gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 通过Letter获取对应的MP3
        /// </summary>
        /// <param name="letter"></param>
        /// <returns></returns>
        private AudioClip GetAudioClip(string letter)
        {
            // list_Letter and list_Audio are parallel, so the letter's position picks its audio
            // name, loaded from ResPrefix + m_AuPath + "/Audios/PQ/".
            int index = list_Letter.IndexOf(letter);

            AudioClip audio = Tools.LoadResourceByPath<AudioClip>(Navigator.ResPrefix + m_AuPath + "/Audios/PQ/" + list_Audio[index] + ".mp3");

            if (audio == null)
            {
                Debug.LogError("letter:" + letter);
                Debug.LogError("音频为空，检查音频名称是否正确:" + list_Audio[index]);
            }
            return audio;
        }

        /// <summary>
        /// 释放大招
        /// </summary>
        private void OnJump(object o, EventArgs e)
        {
            // o is "3" for a river and "5" otherwise; the scroll pauses 0.2 s, the jump sound
            // plays, then scrolling runs at that multiple for 0.65 s, pauses 0.22 s and returns to
            // normal speed.
            Sequence seq = DOTween.Sequence();
            seq.AppendCallback(() =>
            {
                SetBGSpeedScale(0);
            });
            seq.AppendInterval(0.2f);

            seq.AppendCallback(() =>
            {
                PlayClip(clip_Jump);
            });
            seq.AppendInterval(0.25f);
            seq.AppendCallback(() =>
            {
                SetBGSpeedScale(int.Parse(o.ToString()));
            });
            seq.AppendInterval(0.65f);
            seq.AppendCallback(() =>
            {
                SetBGSpeedScale(0f);
                // Each cleared obstacle adds 0.1 to the progress slider.
                slider.value += 0.1f;
            });
            seq.AppendInterval(0.22f);
            seq.AppendCallback(() =>
            {
                SetBGSpeedScale(1f);
            });
        }

        /// <summary>
        /// The player sends "1" for a river and "0" for other obstacles; scrolling stops and, after
        /// the chosen sound's length, the round restarts from the first question.
        /// </summary>
        private void OnRushObstacle(object o, EventArgs e)
        {
            isOnObstacke = true;
            AudioClip audio = null;
            if (o.ToString() == "1")    //踢水坑
            {
                audio = PlayClip(clip_Sad);
            }
            else if (o.ToString() == "0")   //屋舍
            {
                audio = PlayClip(clip_Obstacle);
            }

            Sequence seq = DOTween.Sequence();
            seq.AppendCallback(() =>
            {
                BGState(false);
            });
            seq.AppendInterval(audio.length);
            seq.AppendCallback(() =>
            {
                ReStart();
            });
        }

        /// <summary>
        /// Stops scrolling, celebrates for the length of the clip, then waits one more second in
        /// DelayNext before moving on through Navigator.Next.
        /// </summary>
        private void OnSucceed(object o, EventArgs e)
        {
            Sequence seq = DOTween.Sequence();
            seq.AppendCallback(() =>
            {
                BGState(false);
                player.SetPlayerState(player.anim_Celebrate);
                PlayClip(clip_Celebrate);
            });
            seq.AppendInterval(clip_Celebrate.length);
            seq.AppendCallback(() =>
            {
                StartCoroutine(DelayNext());
            });
        }

        private IEnumerator DelayNext()
        {
            yield return new WaitForSeconds(1f);
            Navigator.Next();
        }




        /// <summary>
        /// Multiplies every layer's scroll step; 0 pauses the movement without disabling the
        /// components.
        /// </summary>
        private void SetBGSpeedScale(float num)
        {
            moveSub1.speed_Scale = num;

            moveSub2.speed_Scale = num;
            for (int i = 0; i < moveBG1.Length; i++)
            {
                moveBG1[i].speed_Scale = num;
            }

        }

        /// <summary>
        /// Disabling the components stops their Update, which freezes both scrolling and tile
        /// wrapping.
        /// </summary>
        private void BGState(bool isMove)
        {
            moveSub1.enabled = isMove;
            moveSub2.enabled = isMove;
            foreach (var item in moveBG1)
            {
                item.enabled = isMove;
            }

        }


        /// <summary>
        /// Puts the scene back to its first layout: tiles, layers and obstacles reset, arrows
        /// hidden until InitGame shows them, counters and slider cleared.
        /// </summary>
        private void ReStart()
        {
            player.effect.SetActive(false);
            moveSub1.transform.localPosition = Vector3.zero;
            // 1920 matches the wrap distance in PQ_MoveBG, so the second tile starts directly
            // behind the first.
            moveSub2.transform.localPosition = new Vector3(1920, 0, 0);
            for (int i = 0; i < moveBG1.Length; i++)
            {
                moveBG1[i].transform.position = Vector3.zero;
            }

            for (int i = 0; i < tran_Grounds.Length; i++)
            {
                for (int j = 0; j < tran_Grounds[i].GetChild(0).childCount; j++)
                {
                    tran_Grounds[i].GetChild(0).GetChild(j).gameObject.SetActive(false);
                }
            }

            foreach (var item in btn_Arrows)
            {
                item.gameObject.SetActive(false);
            }
            end.SetActive(false);
            end1.SetActive(false);
            index_Ground = 0;
            isOnObstacke = false;
            slider.value = 0;
            InitGame();
        }













        /// <summary>
        /// Up answers with the active tile's first slot and Down with its second, the same mapping
        /// as the arrow buttons.
        /// </summary>
        private void Update()
        {
            if (isCanClickKey == false) return;

            if (MultiInputHelper.GetKeyDown(MultiInputHelper.UP_KEYS))
            {
                OnClickArrow(tran_CurGround.GetChild(3).GetChild(0));
            }
            else if (MultiInputHelper.GetKeyDown(MultiInputHelper.DOWN_KEYS))
            {
                OnClickArrow(tran_CurGround.GetChild(3).GetChild(1));
            }
        }




        /// <summary>
        /// 当前Ground的按钮是否可以点击
        /// </summary>
        public void CurBtnsState(bool isCanClick)
        {
            // Toggles only the active tile's slot buttons; the other tile's slots are left as they
            // are.
            for (int i = 0; i < tran_CurGround.GetChild(3).childCount; i++)
            {
                tran_CurGround.GetChild(3).GetChild(i).GetComponent<Button>().enabled = isCanClick;
            }
            isCanClickKey = isCanClick;
        }

        /// <summary>
        /// 播放音频片段
        /// </summary>
        /// <param name="clip"></param>
        public AudioClip PlayClip(AudioClip clip, bool isLoop = false)
        {
            audioSource.clip = clip;
            audioSource.loop = isLoop;
            audioSource.Play();
            // Returns the clip so callers can time a sequence by its length.
            return clip;
        }

        /// <summary>
        /// 播放字母音频
        /// </summary>
        /// <param name="clip"></param>
        public void PlayLetterClip(AudioClip clip, bool isLoop = false)
        {
            audioSource.clip = clip;
            audioSource.loop = isLoop;

            // Plays the letter, waits for its length, plays it again and only then enables
            // answering, so each question is heard twice before input is accepted.
            Sequence seq = DOTween.Sequence();
            seq.AppendCallback(() =>
            {
                audioSource.Play();
            });
            seq.AppendInterval(clip.length);
            seq.AppendCallback(() =>
            {
                audioSource.Play();
                CurBtnsState(true);
            });
        }

        /// <summary>
        /// 读取Json数据
        /// </summary>
        private void ReadJson()
        {
            // The file maps lesson codes to entries, and lessonNum must be one of its keys.
            TextAsset ta =  Tools.LoadResourceByPath<TextAsset>(Navigator.ResPrefix + "data_XQ_PQ.json");

            Dictionary<string, JsonData> dic = JsonMapper.ToObject<Dictionary<string, JsonData>>(ta.text);
            jd = dic[lessonNum];
        }

        /// <summary>
        /// Logs each lesson and audio name whose clip under ResPrefix + "Audios/PQ/" does not load.
        /// </summary>
        private void CheckAudioName(Dictionary<string, JsonData> dic)
        {
            foreach (var lesson in dic.Keys)
            {
                foreach (var audioName in dic[lesson].list_AudioName)
                {
                    if (Tools.LoadResourceByPath<AudioClip>(Navigator.ResPrefix + "Audios/PQ/" + audioName + ".mp3") == null)
                    {
                        Debug.LogError(lesson + "  " + audioName);
                    }
                }
            }
        }

        /// <summary>
        /// One lesson's entry: list_Letter and list_AudioName are parallel lists, and fontSize is
        /// applied to the arrow labels.
        /// </summary>
        public class JsonData { public string lesson; public List<string> list_Letter; public List<string> list_AudioName; public int fontSize; }
    }
}
