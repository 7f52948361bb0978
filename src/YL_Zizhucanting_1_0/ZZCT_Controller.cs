/*
 * Runs a five-question round in which a row of five plates slides in on a conveyor, an instruction
 * clip chosen by the answer slot plays, and the player picks a plate. Start shuffles which table
 * slot (random_int_list) and which dish (int_sprite_list) each question uses. StartGameBtnClick
 * fills and moves the row, then DelayAudioNum and DelayAudioZuHeNum play the conveyor sound and
 * instruction before unlocking navigation. CanZhuoBtnClick checks the pick, records a result
 * string and starts ClickTrue or ClickFalse; ClickTrue carries the dish to the tray, slides the
 * row out and advances ti_index. The zhezhaoPanel blocker, mirrored by is_zhezhao, gates input
 * between these steps, and the reset methods rebuild all round state before restarting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;
using OTTUtils_1_0;
using YL_Zizhucanting_1_0;
using Random = UnityEngine.Random;
namespace YL_Zizhucanting_1_0
{
    public class ZZCT_Controller : MonoBehaviour
    {
        public AudioSource _audio_again, _audio_xiaoma,_audio_fankui;
        /// <summary>
        /// Runs from 0 to 5 and indexes random_int_list, int_sprite_list and the tray children;
        /// reaching 5 ends the round in ClickTrue.
        /// </summary>
        public int ti_index;//判断第几道题
        /// <summary>
        /// Values above 3 are clamped back to 3 in Start and in both reset methods, so repeated
        /// AnotherNanDu calls stay at mode 3.
        /// </summary>
        public int nandu = 1;//难度1是左-右，2是右-左，3是随机
        /// <summary>
        /// Set only in StartGameBtnClick's mode 3, to 1 or 2; later steps reuse it to pick the same
        /// direction for audio, answer records and the exit tween.
        /// </summary>
        private int ran_in;//随机难度另一种模式
        /// <summary>
        /// Seconds for the table tween and for the conveyor sound that plays alongside it.
        /// </summary>
        private float _time = 2;
        public int jidaoti_index=5;//先激活几道题
        public Transform canzhuoParent,canpanParent;//餐桌的总父物体,餐盘的总父物体
        /// <summary>
        /// Index 1 is where the row stops; indices 0 and 2 are the two ends, used as entry or exit
        /// depending on direction.
        /// </summary>
        public List<Transform> points_list = new List<Transform>();
        public AudioClip _clip_good,_clip_bad,_clip_kecha, _clip_chuansongdai;
        public List<AudioClip> _clip_lefttoright = new List<AudioClip>();
        public List<AudioClip> _clip_righttoleft = new List<AudioClip>();
        /// <summary>
        /// Per question, the table slot (0 to 4) holding the correct dish; each value is drawn
        /// independently, so slots may repeat across questions.
        /// </summary>
        public List<int> random_int_list = new List<int>();
        /// <summary>
        /// Paired by index: the big sprite sits on the table plate, and the small one is shown and
        /// carried to the tray after a correct pick.
        /// </summary>
        public List<Sprite> big_panzi_sprite_list = new List<Sprite>(), small_panzi_sprite_list = new List<Sprite>();
        /// <summary>
        /// Five distinct indices into the plate sprite lists, one per question, so no dish is the
        /// answer twice in a round.
        /// </summary>
        public List<int> int_sprite_list=new List<int>();
        /// <summary>
        /// Index 0 is played after a wrong pick and index 1 after a correct one.
        /// </summary>
        public List<AudioClip> _clip_list = new List<AudioClip>();
        public List<string> answer_list = new List<string>(), replayCount_list = new List<string>(), reAsk_count_list = new List<string>();
        public Animator maxiaocong_anim;
        public List<Transform> shou_pos_list = new List<Transform>();
        public Transform canpanEndPos, canpanStartPos;
        public GameObject zhezhaoPanel;
        /// <summary>
        /// Kept equal to zhezhaoPanel's active state; NanDunXuanZeBtn reads it to refuse a mode
        /// change while input is blocked.
        /// </summary>
        private bool is_zhezhao;
        public GameObject chuansongdai;
        public Transform moveParent;
        /// <summary>
        /// Incremented on each replay request, written into reAsk_count_list and zeroed when the
        /// question is answered correctly.
        /// </summary>
        public int reAsk_count;//询问次数
        public int replay_count;//重玩次数
        public int next_count;
        public RowMajorNavi rowMajorNavi;
        private Transform shou_image_new;
        /// <summary>
        /// Wrong picks since the last instruction; DelayAudioZuHeNum zeroes it, and a fourth wrong
        /// pick opens the "error" dialog.
        /// </summary>
        public int false_click;
        private Button audio_again_btn;
        
        
        private void Start()
        {
            Navigator.Do("AttachCursorNavi", rowMajorNavi);
            
            // Navigation targets are the five plate positions followed by the replay button, laid
            // out as two rows.
            rowMajorNavi._targets.Clear();
            for (int i = 0; i < 5; i++)
            {
                rowMajorNavi._targets.Add(shou_pos_list[i].transform);
            }
            rowMajorNavi._targets.Add(Navigator.Get<Button>("replay").transform);
            rowMajorNavi._auto_navi_rows = 2;
            rowMajorNavi.Reload();
            Navigator.Register("replay");
            audio_again_btn = Navigator.Get<Button>("replay");
            Navigator.Get<Button>("replay").onClick.AddListener(()=>
            {
                AudioAgainBtnClick();
            });
            
            
            
            Navigator.Register("progressbar").Do("DoClearAll");
            Navigator.Register("progressbar").Do("DoShowStar",ti_index);
            // Navigation stays off until DelayAudioZuHeNum finishes the first instruction.
            rowMajorNavi.enabled = false;
            Navigator.Register("progressbar").Do("DoShowStar",ti_index);
            if (nandu>3)
            {
                nandu = 3;
            }

    // Five independent draws in 0..4; the shuffle afterwards only reorders them.
    List<int> temp_list = new List<int>();
            random_int_list.Clear();
            for (int i = 0; i < 5; i++)
            {
                temp_list.Add(Random.Range(0, 5));
            }
            random_int_list = temp_list.OrderBy(r => Random.value).ToList();
            for (int i = 0; i < canpanParent.childCount; i++)
            {
                canpanParent.GetChild(i).GetComponent<Image>().enabled = false;

            }
            for (int i = 0; i < jidaoti_index; i++)
            {
                canpanParent.GetChild(i).GetComponent<Image>().enabled = false;
            }
            List<int> int_list = new List<int>();
            // Indices 0..Count-1 are shuffled and the first five kept, so at least five big plate
            // sprites are required.
            for (int i = 0; i < big_panzi_sprite_list.Count; i++)
            {
                int_sprite_list.Add(i);
            }

            int_list = int_sprite_list.OrderBy(r => Random.value).ToList();
            int_sprite_list.Clear();
            for (int i = 0; i < 5; i++)
            {
                int_sprite_list.Add(int_list[i]);
            }

            
            // Confirming the start dialog begins the first question.
            Navigator.Set("dialog_ok",(() =>
            {
                rowMajorNavi.enabled = false;
                StartGameBtnClick();

            }));
        }
        /// <summary>
        /// 开始游戏按钮
        /// </summary>
        public void StartGameBtnClick()
        {
            // Sprites are assigned before the row is placed at its entry point, so the plates are
            // already filled as the row slides in.
            RandomSprite();
            // Mode 1 enters from points_list[2] and mode 2 from points_list[0], and both stop at
            // points_list[1]; setting anchoredPosition first makes the row jump back to the entry
            // end each question.
            switch (nandu)
            {
                case 1:
                    canzhuoParent.GetComponent<RectTransform>().anchoredPosition = points_list[2].GetComponent<RectTransform>().anchoredPosition;
                    TweenMove(canzhuoParent, points_list[1].position, _time);//餐桌移动
                    StartCoroutine(DelayAudioNum());//延时一段时间播放音效
                    break;
                    
                case 2:
                    canzhuoParent.GetComponent<RectTransform>().anchoredPosition = points_list[0].GetComponent<RectTransform>().anchoredPosition;
                    TweenMove(canzhuoParent, points_list[1].position, _time);//餐桌移动
                    StartCoroutine(DelayAudioNum());//延时一段时间播放音效
                    break;
                case 3:
                    // The integer overload excludes the upper bound, so this yields 1 or 2.
                    ran_in = Random.Range(1, 3);
                    if (ran_in == 1)
                    {
                        canzhuoParent.GetComponent<RectTransform>().anchoredPosition = points_list[2].GetComponent<RectTransform>().anchoredPosition;
                        TweenMove(canzhuoParent, points_list[1].position, _time);//餐桌移动
                    }
                    if (ran_in == 2)
                    {
                        canzhuoParent.GetComponent<RectTransform>().anchoredPosition = points_list[0].GetComponent<RectTransform>().anchoredPosition;
                        TweenMove(canzhuoParent, points_list[1].position, _time);//餐桌移动
                    }

                    StartCoroutine(DelayAudioNum());//延时一段时间播放音效
                    break;
                    
            }
            Navigator.Register("progressbar").Do("DoShowStar",ti_index);
        }

        /// <summary>
        /// 一开始的传送带音效
        /// </summary>
        /// <returns></returns>
        IEnumerator DelayAudioNum()
        {
            // The conveyor sound lasts exactly as long as the table tween, then the instruction
            // chain continues.
            _audio_fankui.clip = _clip_chuansongdai;
            _audio_fankui.Play();
            yield return new WaitForSeconds(_time);
            _audio_fankui.Stop();
            StartCoroutine(DelayAudioZuHeNum());
        }
        
        /// <summary>
        /// 根据难度不同延时播放不同音效,播放相应的指令音效
        /// </summary>
        /// <returns></returns>
        IEnumerator DelayAudioZuHeNum()
        {
            // Waits one second after the row stops; replay stays disabled for the 3.5 seconds the
            // clip is given, and input is unblocked half a second later.
            yield return new WaitForSeconds(1);
            audio_again_btn.interactable = false;
            //一开始的难度
            if (nandu == 1)
            {
                // The clip is chosen by the answer slot; for example slot 2 in mode 1 plays
                // _clip_lefttoright[2].
                _audio_again.clip = _clip_lefttoright[random_int_list[ti_index]];
                _audio_again.Play();
            }
            if (nandu == 2)
            {
                _audio_again.clip = _clip_righttoleft[random_int_list[ti_index]];
                _audio_again.Play();
            }
            if (nandu == 3)
            {
                if (ran_in == 1)
                {
                    _audio_again.clip = _clip_lefttoright[random_int_list[ti_index]];
                    _audio_again.Play();
                }

                if (ran_in == 2)
                {
                    _audio_again.clip = _clip_righttoleft[random_int_list[ti_index]];
                    _audio_again.Play();
                }
            }
            yield return new WaitForSeconds(3.5f);
            audio_again_btn.interactable = true;
            yield return new WaitForSeconds(0.5f);
            zhezhaoPanel.SetActive(false);
            is_zhezhao = false;
            rowMajorNavi.enabled = true;
            // The cursor returns to the first plate and the wrong-pick count restarts for each new
            // instruction.
            rowMajorNavi.SetPos(shou_pos_list[0]);
            false_click = 0;
        }
        /// <summary>
        /// DoTween移动自定义方法
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="v3"></param>
        /// <param name="_time"></param>
        public void TweenMove(Transform trans, Vector3 v3, float _time)
        {
            // World-space linear move played once; nothing is returned, so callers wait the same
            // duration with WaitForSeconds before the next step.
            var tweener = trans.DOMove(v3, _time);
            tweener.SetEase(Ease.Linear);
            tweener.SetLoops(1);
            tweener.onComplete = (() =>
            {
            });
        }
        
        /// <summary>
        /// 点击小圆圈询问
        /// </summary>
        public void CanZhuoBtnClick(int _index)
        {
            // Input is blocked before anything else; if the round is already over (ti_index of 5
            // or more), the method returns and leaves the blocker up.
            rowMajorNavi.enabled = false;
            zhezhaoPanel.SetActive(true);
            is_zhezhao = true;
            if (ti_index>=5)
            {
                
                return;
            }
   
            if (nandu == 1)
            {
                // Records read "(mode,direction,correct position,chosen position,Y/N)" with
                // 1-based positions, so left-to-right adds 1 to the slot.
                if (_index == random_int_list[ti_index])
                {
                    answer_list.Add("(1,0,"+(random_int_list[ti_index]+1).ToString()+","+(_index+1).ToString()+",Y)");
                    // The re-ask count is recorded only for a correct answer and then restarts for
                    // the next question.
                    reAsk_count_list.Add("(1,0,"+(random_int_list[ti_index]+1).ToString()+","+reAsk_count.ToString()+")");
                    reAsk_count = 0;
                    StartCoroutine(ClickTrue());
                    Debug.Log("答对了" );
                }
                else
                {
                    answer_list.Add("(1,0,"+(random_int_list[ti_index]+1).ToString()+","+(_index+1).ToString()+",N)");
                    StartCoroutine(ClickFalse());
                    Debug.Log("答错了" );
                }
            }

            if (nandu == 2)
            {
                if (_index == random_int_list[ti_index])
                {
                    // Right-to-left positions count from the other end as 5 minus the slot; for
                    // example correct slot 1 and pick 3 in mode 2 give "(2,1,4,2,N)".
                    answer_list.Add("(2,1,"+(5-random_int_list[ti_index]).ToString()+","+(5-_index).ToString()+",Y)");
                    reAsk_count_list.Add("(2,1,"+(5-random_int_list[ti_index]).ToString()+","+reAsk_count.ToString()+")");
                    reAsk_count = 0;
                    StartCoroutine(ClickTrue());
                    Debug.Log("答对了" );
                }
                else
                {
                    answer_list.Add("(2,1,"+(5-random_int_list[ti_index]).ToString()+","+(5-_index).ToString()+",N)");
                    StartCoroutine(ClickFalse());
                    Debug.Log("答错了" );
                }
            }
            // Mode 3 uses the same formats with first field 3, and ran_in picks the direction
            // field and position counting.
            if (nandu == 3)
            {
                if (ran_in == 1)
                {
                    if (_index == random_int_list[ti_index])
                    {
                        answer_list.Add("(3,0,"+(random_int_list[ti_index]+1).ToString()+","+(_index+1).ToString()+",Y)");
                        reAsk_count_list.Add("(3,0,"+(random_int_list[ti_index]+1).ToString()+","+reAsk_count.ToString()+")");
                        reAsk_count = 0;
                        StartCoroutine(ClickTrue());
                        Debug.Log("答对了" );
                    }
                    else
                    {
                        answer_list.Add("(3,0,"+(random_int_list[ti_index]+1).ToString()+","+(_index+1).ToString()+",N)");
                        StartCoroutine(ClickFalse());
                        Debug.Log("答错了" );
                    }
                }
                if (ran_in == 2)
                {
                    if (_index == random_int_list[ti_index])
                    {
                        answer_list.Add("(3,1,"+(5-random_int_list[ti_index]).ToString()+","+(5-_index).ToString()+",Y)");
                        reAsk_count_list.Add("(3,1,"+(5-random_int_list[ti_index]).ToString()+","+reAsk_count.ToString()+")");
                        reAsk_count = 0;
                        StartCoroutine(ClickTrue());
                        Debug.Log("答对了" );
                    }
                    else
                    {                        
                        answer_list.Add("(3,1,"+(5-random_int_list[ti_index]).ToString()+","+(5-_index).ToString()+",N)");
                        StartCoroutine(ClickFalse());
                        Debug.Log("答错了" );
                    }
                }
            }
        }

        /// <summary>
        /// 再说一遍按钮
        /// </summary>
        public void AudioAgainBtnClick()
        {
            // Counted even when no clip is set; after a reset the clip is null until the next
            // instruction assigns one, so the request does nothing else.
            reAsk_count++;
   
                if (_audio_again.clip != null)
                {
                    zhezhaoPanel.SetActive(true);
                    is_zhezhao = true;
                    // Stops every coroutine started by this component, so the restarted
                    // DelayAudioAgain is the one that later lifts the blocker.
                    StopAllCoroutines();
                    _audio_again.Stop();
                    StartCoroutine(DelayAudioAgain());
                }

        }
     
        /// <summary>
        /// 按钮再说一遍按钮延时
        /// </summary>
        /// <returns></returns>
        IEnumerator DelayAudioAgain()
        {
            // Uses the same timings as DelayAudioZuHeNum but leaves the cursor position and
            // false_click unchanged.
            yield return new WaitForSeconds(0.4f);
            rowMajorNavi.enabled = false;
            audio_again_btn.interactable = false;
            if (nandu == 1)
            {
                _audio_again.clip = _clip_lefttoright[random_int_list[ti_index]];
                _audio_again.Play();
            }
            if (nandu == 2)
            {
                _audio_again.clip = _clip_righttoleft[random_int_list[ti_index]];
                _audio_again.Play();
            }
            if (nandu == 3)
            {
                if (ran_in == 1)
                {
                    _audio_again.clip = _clip_lefttoright[random_int_list[ti_index]];
                    _audio_again.Play();
                }

                if (ran_in == 2)
                {
                    _audio_again.clip = _clip_righttoleft[random_int_list[ti_index]];
                    _audio_again.Play();
                }
            }
            yield return new WaitForSeconds(3.5f);
            audio_again_btn.interactable = true;
            yield return new WaitForSeconds(0.5f);
            zhezhaoPanel.SetActive(false);
            is_zhezhao = false;

            rowMajorNavi.enabled = true;
        }
        
        /// <summary>
        /// 随机图片
        /// </summary>
        public void RandomSprite()
        {
            
            // Removes the correct dish from a copy, shuffles the rest, takes four distractors and
            // inserts the correct dish at its slot; for example slot 3 gives
            // [d0,d1,d2,correct,d3].
            List<Sprite> temp_sprite_random_list = new List<Sprite>();
            for (int i = 0; i < big_panzi_sprite_list.Count; i++)
            {
                temp_sprite_random_list.Add(big_panzi_sprite_list[i]);
            }

            temp_sprite_random_list.Remove(temp_sprite_random_list[int_sprite_list[ti_index]]);
            List<Sprite> sprite_list_all=temp_sprite_random_list.OrderBy(r => Random.value).ToList();
            List<Sprite> temp_sprite_list = new List<Sprite>();
            
            for (int i = 0; i < 4; i++)
            {
                temp_sprite_list.Add(sprite_list_all[i]);
            }
            
            List<Sprite> sprite_end_list = new List<Sprite>();
            for (int i = 0; i < 4; i++)
            {
                sprite_end_list.Add(temp_sprite_list[i]);
            }

            sprite_end_list.Insert(random_int_list[ti_index],big_panzi_sprite_list[int_sprite_list[ti_index]]);
            
            for (int i = 0; i < 5; i++)
            {
                // Each table child's GetChild(0).GetChild(0) holds the big plate image; its own
                // first child is the small dish object used in ClickTrue.
                canzhuoParent.transform.GetChild(i).GetChild(0).GetChild(0).GetComponent<Image>().enabled = true;
                canzhuoParent.transform.GetChild(i).GetChild(0).GetChild(0).GetComponent<Image>().sprite = sprite_end_list[i];
                canzhuoParent.transform.GetChild(i).GetChild(0).GetChild(0).GetComponent<Image>().SetNativeSize();
            }
        }

        IEnumerator ClickTrue()
        {
            audio_again_btn.interactable = false;
            // The small dish for this question is set on the correct plate before it is revealed.
            canzhuoParent.transform.GetChild(random_int_list[ti_index]).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = small_panzi_sprite_list[int_sprite_list[ti_index]];
            canzhuoParent.transform.GetChild(random_int_list[ti_index]).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().SetNativeSize();
            
            
            yield return new WaitForSeconds(0.4f);
            rowMajorNavi.enabled = false;
            canzhuoParent.transform.GetChild(random_int_list[ti_index]).GetChild(0).GetChild(0).GetChild(0).gameObject.SetActive(true) ;
            canzhuoParent.transform.GetChild(random_int_list[ti_index]).GetChild(0).GetChild(0).GetComponent<Image>().enabled = false;
            _audio_fankui.clip = _clip_good;
            _audio_fankui.Play();
            // Reparenting to moveParent lets the dish tween independently of the table; later
            // steps take moveParent.GetChild(0), so it must be its only child.
            canzhuoParent.transform.GetChild(random_int_list[ti_index]).GetChild(0).GetChild(0).GetChild(0).parent = moveParent;
            yield return new WaitForSeconds(0.2f);
            // The 0.5-second wait matches this tween's duration before the tray slot is updated.
            TweenMove(moveParent.GetChild(0), canpanParent.transform.GetChild(ti_index).position, 0.5f);
            yield return new WaitForSeconds(0.5f);
            _audio_fankui.clip = _clip_kecha;
            _audio_fankui.Play();
            canpanParent.transform.GetChild(ti_index).GetComponent<Image>().enabled = false;
            yield return new WaitForSeconds(1f);
            maxiaocong_anim.SetTrigger("true");
            _audio_fankui.clip = _clip_list[1];
            _audio_fankui.Play();
            yield return new WaitForSeconds(2);
            // The tray slot shows the carried sprite, and the dish object is hidden, returned to
            // its plate and re-centred so the next question can reuse it.
            canpanParent.transform.GetChild(ti_index).GetComponent<Image>().sprite = moveParent.GetChild(0).GetComponent<Image>().sprite;
            canpanParent.transform.GetChild(ti_index).GetComponent<Image>().SetNativeSize();
            canpanParent.transform.GetChild(ti_index).GetComponent<Image>().enabled = true;
            moveParent.GetChild(0).gameObject.SetActive(false);
            moveParent.GetChild(0).GetComponent<Animator>().enabled = false;
            moveParent.GetChild(0).parent = canzhuoParent.transform.GetChild(random_int_list[ti_index]).GetChild(0).GetChild(0);
            canzhuoParent.transform.GetChild(random_int_list[ti_index]).GetChild(0).GetChild(0).GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
         
            // The row leaves by the end opposite its entry; mode 1 enters from points_list[2] and
            // exits to points_list[0].
            if (nandu == 1)
            {
                TweenMove(canzhuoParent.transform, points_list[0].transform.position, _time);//菜盘移动 
            }

            if (nandu == 2)
            {
                TweenMove(canzhuoParent.transform, points_list[2].transform.position, _time);//菜盘移动   
            }

            if (nandu == 3)
            {
                if (ran_in == 1)
                {
                    TweenMove(canzhuoParent.transform, points_list[0].transform.position, _time);//菜盘移动 
                }
                if (ran_in == 2)
                {
                    TweenMove(canzhuoParent.transform, points_list[2].transform.position, _time);//菜盘移动   
                }
            }
            
            _audio_fankui.clip = _clip_chuansongdai;
            _audio_fankui.Play();
            yield return new WaitForSeconds(_time);
            _audio_fankui.Stop();
            // The next question starts after the exit tween; after the fifth, the tray and
            // character are hidden and the "answer" dialog leads to DelayNext.
            ti_index++;
            if (ti_index<5)
            {
                RandomSprite();
                StartGameBtnClick();
            }
            else
            {
                canpanParent.gameObject.SetActive(false);
                maxiaocong_anim.gameObject.SetActive(false);
                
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
        /// 点击错误
        /// </summary>
        /// <returns></returns>
        IEnumerator ClickFalse()
        {
            // After two seconds of feedback, a count above 3 waits for the "error" dialog, whose
            // callback unblocks input; otherwise input unblocks at once.
            false_click++;
            yield return new WaitForSeconds(0f);
            _audio_fankui.clip = _clip_bad;
            _audio_fankui.Play();
            yield return new WaitForSeconds(0.5f);
            _audio_fankui.clip = _clip_list[0];
            _audio_fankui.Play();
            maxiaocong_anim.SetTrigger("false");
            yield return new WaitForSeconds(2);
            if (false_click>3)
            {
                audio_again_btn.interactable = false;
                Navigator.Do("error", () =>
                {
                    zhezhaoPanel.SetActive(false);
                    is_zhezhao = false;
                    rowMajorNavi.enabled = true;
                    audio_again_btn.interactable = true;
                    Debug.Log("error au end");
                } );
            }
            else
            {
                zhezhaoPanel.SetActive(false);
                is_zhezhao = false;
                rowMajorNavi.enabled = true;
                
            }
        }
        /// <summary>
        /// 再来一次按钮
        /// </summary>
        public void AgainBtnClick()
        {
            // Tray child i belongs to question i, so any dish under it goes back to the plate at
            // random_int_list[i], placed with worldPositionStays false and hidden.
            replay_count++;
            Navigator.Register("progressbar").Do("DoClearAll");
            for (int i = 0; i < 5; i++)
            {
                if (canpanParent.transform.GetChild(i).childCount>0)
                {
                    canpanParent.transform.GetChild(i).GetChild(0).GetComponent<Animator>().enabled = false;
   
                    canpanParent.transform.GetChild(i).GetChild(0).SetParent(canzhuoParent.transform.GetChild(random_int_list[i]).GetChild(0).GetChild(0),false);
                    canzhuoParent.transform.GetChild(random_int_list[i]).GetChild(0).GetChild(0).GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                    canzhuoParent.transform.GetChild(random_int_list[i]).GetChild(0).GetChild(0).GetChild(0).gameObject.SetActive(false);
                }
                // Each plate's second child is hidden as part of resetting the row.
                canzhuoParent.transform.GetChild(i).GetChild(0).GetChild(1).gameObject.SetActive(false);
                canpanParent.transform.GetChild(i).GetComponent<Image>().enabled = false;
            }

            // Round state is rebuilt the same way as in Start, and the cleared clip stops replay
            // requests until the first instruction plays.
            ti_index = 0;
            _audio_again.clip = null;
            if (nandu>3)
            {
                nandu = 3;
            }

            List<int> temp_list = new List<int>();
            random_int_list.Clear();
            for (int i = 0; i < 5; i++)
            {
                temp_list.Add(Random.Range(0, 5));

            }
            random_int_list = temp_list.OrderBy(r => Random.value).ToList();
            for (int i = 0; i < canpanParent.childCount; i++)
            {
                canpanParent.GetChild(i).GetComponent<Image>().enabled = false;

            }
            for (int i = 0; i < jidaoti_index; i++)
            {
                canpanParent.GetChild(i).GetComponent<Image>().enabled = false;
            }
            List<int> temp_list_2 = new List<int>();
            int_sprite_list.Clear();
            for (int i = 0; i < big_panzi_sprite_list.Count; i++)
            {
                int_sprite_list.Add(i);
            }

            
            temp_list_2 = int_sprite_list.OrderBy(r => Random.value).ToList();
            int_sprite_list.Clear();
            for (int i = 0; i < 5; i++)
            {
                int_sprite_list.Add(temp_list_2[i]);
            }



            // The tray and character are shown again because ClickTrue hides them at the end of a
            // round.
            canpanParent.transform.position = canpanStartPos.position;
            canpanParent.gameObject.SetActive(true);
            maxiaocong_anim.gameObject.SetActive(true);
            RandomSprite();
            StartGameBtnClick();
        }
        /// <summary>
        /// 再来一次按钮无记录
        /// </summary>
        public void AgainBtnClickWuJiBie()
        {
           // Logs "(mode, replay count, next count)" before both counters are zeroed; for example
           // replay_count 2 becomes 3 and logs as 2.
           replay_count++;
           replayCount_list.Add("("+nandu.ToString()+","+(replay_count-1).ToString()+","+next_count.ToString()+")");
           replay_count = 0;
           next_count = 0;
           //爱心回退
           Navigator.Register("progressbar").Do("DoClearAll");
            for (int i = 0; i < 5; i++)
            {
                if (canpanParent.transform.GetChild(i).childCount>0)
                {
                    canpanParent.transform.GetChild(i).GetChild(0).GetComponent<Animator>().enabled = false;
   
                    canpanParent.transform.GetChild(i).GetChild(0).SetParent(canzhuoParent.transform.GetChild(random_int_list[i]).GetChild(0).GetChild(0),false);
                    canzhuoParent.transform.GetChild(random_int_list[i]).GetChild(0).GetChild(0).GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                    canzhuoParent.transform.GetChild(random_int_list[i]).GetChild(0).GetChild(0).GetChild(0).gameObject.SetActive(false);
                }
                canzhuoParent.transform.GetChild(i).GetChild(0).GetChild(1).gameObject.SetActive(false);
                canpanParent.transform.GetChild(i).GetComponent<Image>().enabled = false;
            }

            ti_index = 0;
            _audio_again.clip = null;
            if (nandu>3)
            {
                nandu = 3;
            }

            List<int> temp_list = new List<int>();
            random_int_list.Clear();
            for (int i = 0; i < 5; i++)
            {
                temp_list.Add(Random.Range(0, 5));

            }
            random_int_list = temp_list.OrderBy(r => Random.value).ToList();
            for (int i = 0; i < canpanParent.childCount; i++)
            {
                canpanParent.GetChild(i).GetComponent<Image>().enabled = false;

            }
            for (int i = 0; i < jidaoti_index; i++)
            {
                canpanParent.GetChild(i).GetComponent<Image>().enabled = false;
            }
            List<int> temp_list_2 = new List<int>();
            int_sprite_list.Clear();
            for (int i = 0; i < big_panzi_sprite_list.Count; i++)
            {
                int_sprite_list.Add(i);
            }

            
            temp_list_2 = int_sprite_list.OrderBy(r => Random.value).ToList();
            int_sprite_list.Clear();
            for (int i = 0; i < 5; i++)
            {
                int_sprite_list.Add(temp_list_2[i]);
            }



            canpanParent.transform.position = canpanStartPos.position;
            canpanParent.gameObject.SetActive(true);
            maxiaocong_anim.gameObject.SetActive(true);
            
            RandomSprite();
            StartGameBtnClick();
        }
        /// <summary>
        /// 另一个难度按钮
        /// </summary>
        public void AnotherNanDu()
        {
            // Logs the current mode before moving to the next one; AgainBtnClick clamps the mode
            // and bumps replay_count, and both counters are then zeroed.
            next_count++;
            replayCount_list.Add("("+nandu.ToString()+","+(replay_count-1).ToString()+","+next_count.ToString()+")");
            nandu++;
 
            
            AgainBtnClick();
            replay_count = 0;
            next_count = 0;
        }

        /// <summary>
        /// Always reports true, with no restore work.
        /// </summary>
        public bool OnRestore()
        {
            return true;
        }
        /// <summary>
        /// 难度选择按钮
        /// </summary>
        /// <param name="_index"></param>
        public bool NanDunXuanZeBtn(int _index)
        {
            // A mode change only happens while input is unblocked; it stops all audio and
            // coroutines, and index 0 maps to mode 1. While blocked, only the counters are zeroed,
            // and true is returned either way.
            if (!is_zhezhao)
            {
                zhezhaoPanel.SetActive(true);
                is_zhezhao = true;
                StopAllCoroutines();
                _audio_again.Stop();
                _audio_fankui.Stop();
                _audio_xiaoma.Stop();
                nandu = _index + 1;
                AgainBtnClick();
                return true;
            }
            replay_count = 0;
            next_count = 0;
            return true;
        }
    }
}
