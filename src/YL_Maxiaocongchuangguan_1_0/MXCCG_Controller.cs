/*
 * Runs a five-question subtraction round in which each question shows "a-b=" with three number
 * choices, and the answer is picked before the operands so it is always 1 to 19. AgainBtnClick
 * resets the round and builds the first question. The "dialog_ok" handler then starts DelayLuoXia,
 * which drops the panel in and walks the horse up, and BtnClick sends a pick to GoTrue or GoFalse.
 * GoTrue opens the stone doors and walks the horse through, then builds the next question or,
 * after the fifth, calls the "answer" dialog and moves on. zhezhaoPanel and rowMajorNavi.enabled
 * are switched together so that input is blocked while a sequence runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using static Navigator;
using UnityEngine;
using UnityEngine.UI;
using FenlaBex;

namespace YL_Maxiaocongchuangguan_1_0
{
    public class MXCCG_Controller : MonoBehaviour
    {
        /// <summary>
        /// Correct difference for the current question. InitData sets it before ChuTi builds the
        /// operands from it.
        /// </summary>
        public int daan_index = default;
        /// <summary>
        /// Zero-based count of questions answered correctly in this round. The round ends when it
        /// reaches 5.
        /// </summary>
        public int ti_index = 0;
        public GameObject chutiPanel;
        public Text tigan_text;
        public Text daan_text;
        public Transform chutiPanelstartPos;
        public Transform chutiPanelendPos;
        public Transform xuanxiang_group;
        public Transform shimen1;
        public Transform shimen2;
        
        public AudioSource _audio;
        public AudioClip _clip_kecha;
        public AudioClip _clip_good;
        public AudioClip _clip_bad;
        public AudioClip _clip_shoot;
        public AudioClip _clip_kaishimen;
        public AudioClip _clip_zou;
        public AudioClip _clip_zaishishi;
        public AudioClip _clip_sou;
        public AudioClip _clip_youhou;
        /// <summary>
        /// num1 and num2 hold the minuend and subtrahend that ChuTi writes into tigan_text.
        /// </summary>
        private int num1 = -1, num2 = -1, num3 = -1, numHe = -1,numHe_temp = -1;
        
        public Transform startPos;
        public Transform endPos;
        /// <summary>
        /// Covers the screen near the end of the horse's walk between questions. ChuTi hides it
        /// again.
        /// </summary>
        public GameObject heiping;
		
		public Transform trans_ma;
		
        /// <summary>
        /// Horse world positions: start_v3 is below the view where each question begins, middle_v3
        /// is where it waits while a question is open, and end_v3 is at the doors for questions one
        /// to four.
        /// </summary>
        private Vector3 end_v3 = new Vector3(0,1.6f,0);
        private Vector3 middle_v3 = new Vector3(0,-5.29f,0);
        private Vector3 start_v3 = new Vector3(0,-13,0);
        
        public List<Transform> shou_pos_list = new List<Transform>();
        public GameObject zhezhaoPanel;
        public OTTUtils_1_0.RowMajorNavi rowMajorNavi;
        private Transform shou_image_new;

        /// <summary>
        /// Wrong picks on the current question, reset by ChuTi. From the fourth wrong pick on,
        /// GoFalse shows the "error" dialog.
        /// </summary>
        public int false_click = 0;

        // Start is called before the first frame update
        void Start()
        {
            // The cursor is attached, but navigation stays off until DelayChuTi turns it on, so
            // nothing can be picked before the panel has dropped in.
            Navigator.Do("AttachCursorNavi", rowMajorNavi, null);

            Navigator.Register("progressbar").Do("DoClearAll");
            Navigator.Register("progressbar").Do("DoShowStar",ti_index);
            
            rowMajorNavi.enabled = false;
            rowMajorNavi.HideCursor(0);

            AgainBtnClick();
            // The first drop-in sequence starts from this "dialog_ok" callback. Later questions
            // start it from GoTrue instead.
            Navigator.Set("dialog_ok", () =>
            {
                rowMajorNavi.enabled = false;
                StartCoroutine(DelayLuoXia());
            });
        }


        /// <summary>
        /// Runs 0.3 s after the horse stops: it lifts the input mask, turns navigation on and puts
        /// the cursor on the first hand position.
        /// </summary>
        IEnumerator DelayChuTi()
        {
            yield return new WaitForSeconds(0.3f);
            zhezhaoPanel.SetActive(false);
            rowMajorNavi.enabled = true;
            rowMajorNavi.SetPos(shou_pos_list[0]);
        }

        /// <summary>
        /// Restarts the round from question one and returns true.
        /// </summary>
        public bool OnStart()
        {
            AgainBtnClick();
            return true;
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Unity's integer Random.Range excludes the upper bound, so the answer is 1 to 19.
        /// </summary>
        private void InitData()
        {
            //随机获得大数 范围小于20
            daan_index = UnityEngine.Random.Range(1, 20);
            
        }

        /// <summary>
        /// Resets the scene for a new question: hides the black screen, puts the horse back at
        /// start_v3 at scale 0.8 and writes the question and options.
        /// </summary>
        public void ChuTi()
        {
        	heiping.SetActive(false);
            trans_ma.gameObject.SetActive(true);
            daan_text.gameObject.SetActive(true);
        	trans_ma.position = start_v3;
        	trans_ma.localScale = new Vector3(0.8f,0.8f,0.8f);
        	// Zero-duration tweens put both doors back at their closed positions after GoTrue slid
        	// them apart.
        	TweenMoveLiner(shimen1.transform,new Vector3(-1.8f,2.4f,0),0);
			TweenMoveLiner(shimen2.transform,new Vector3(1.8f,2.4f,0),0);
			
			
            // Example: answer 4 gives num1 in 4..9, say 7, and num2 = 3, shown as "7-3=". Answers
            // 10 to 19 use num1 in answer..19, so both operands stay below 20. num2 may be 0.
            if (daan_index<10)
            {
                num1 = UnityEngine.Random.Range(daan_index,10);
                num2 = num1 - daan_index;
            }
            else
            {
                num1 = UnityEngine.Random.Range(daan_index,20);
                num2 = num1 - daan_index;
            }

            tigan_text.text = num1 +"-"+ num2 + "=";
            daan_text.text = "?";

            //随机选项 并乱序
            List<int> numList = new List<int>();
            for (int i = 1; i < 20; i++)
            {
                numList.Add(i);
            }
            // The answer is removed before shuffling, so the two distractors differ from it and
            // from each other and the three choices are always distinct.
            numList.Remove(daan_index);

            List<int> shuffledList = numList.OrderBy(r => UnityEngine.Random.value).ToList();
            List<int> optionList = new List<int>();
            for (int i = 0; i < 2; i++)
            {
                optionList.Add(shuffledList[i]);
            }
            optionList.Add(daan_index);
            List<int> shuffledOptions = optionList.OrderBy(r => UnityEngine.Random.value).ToList();
            for (int i = 0; i < 3; i++)
            {
                // BtnClick later parses this text back to compare it with daan_index.
                xuanxiang_group.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = shuffledOptions[i].ToString();
            }
            Navigator.Register("progressbar").Do("DoShowStar",ti_index);

            // Each new question starts with a fresh wrong-pick count.
            false_click = 0;

        }

        /// <summary>
        /// Drop-in sequence: the panel overshoots into place over 1 s and the shoot clip plays.
        /// Then the horse walks from start_v3 to middle_v3 for 1 s with walk value 51 and the
        /// looping walk clip.
        /// </summary>
        IEnumerator DelayLuoXia()
        {
			TweenMoveOutBack(chutiPanel.transform,chutiPanelendPos.position,1);
            yield return new WaitForSeconds(1);
            _audio.clip = _clip_shoot;
            _audio.Play();
            
            yield return new WaitForSeconds(1);
            
            trans_ma.position = start_v3;
            TweenMoveLiner(trans_ma.transform, middle_v3, 1);

			trans_ma.GetComponent<Animator>().SetInteger("walk",51);
			_audio.clip = _clip_zou;
            _audio.loop = true;
            _audio.Play();
            
            yield return new WaitForSeconds(1);

            _audio.loop = false;
            _audio.Stop();
			trans_ma.GetComponent<Animator>().SetInteger("walk",0);
            _audio.clip = _clip_sou;
            _audio.Play();
                // The mask is lifted here, but navigation returns only 0.3 s later in DelayChuTi.
                // The options are shown without waiting for it.
                zhezhaoPanel.SetActive(false);
            
            
            StartCoroutine(DelayChuTi());

            xuanxiang_group.gameObject.SetActive(true);
        }

        /// <summary>
        /// StopAllCoroutines cancels any pending drop-in, answer or error sequence so a restart
        /// does not interleave with it. DOTween tweens that are already running are not stopped by
        /// it.
        /// </summary>
        public void AgainBtnClick()
        {
            Navigator.Register("progressbar").Do("DoClearAll");
            ti_index = 0;
            StopAllCoroutines();
            InitData();
            ChuTi();
        }

        /// <summary>
        /// Navigation is disabled and the mask is raised before feedback starts, so no second pick
        /// can be made mid-sequence.
        /// </summary>
        public void BtnClick(GameObject _obj)
        {
            rowMajorNavi.enabled = false;
            zhezhaoPanel.SetActive(true);
            if (int.Parse(_obj.transform.GetChild(0).GetComponent<Text>().text) == daan_index)
            {
                StartCoroutine(GoTrue(_obj));
            }
            else
            {
                StartCoroutine(GoFalse(_obj));
            }
        }

        /// <summary>
        /// Right-answer sequence: it reveals the answer, hides the options and plays the good clip.
        /// It then pulls the panel back up, slides the doors apart over 1.5 s and plays another
        /// clip before the horse walks.
        /// </summary>
        IEnumerator GoTrue(GameObject _obj)//答对时的动画
        {
            //显示答案
            daan_text.text = daan_index+"";
            yield return new WaitForSeconds(0.4f);
            xuanxiang_group.gameObject.SetActive(false);
            rowMajorNavi.enabled = false;
            daan_text.gameObject.SetActive(true);
            _audio.clip = _clip_good;
            _audio.Play();
            yield return new WaitForSeconds(1);

            TweenMoveOutBack(chutiPanel.transform,chutiPanelstartPos.position,0.5f);
            yield return new WaitForSeconds(0.5f);

            _audio.clip = _clip_sou;
            _audio.Play();
            yield return new WaitForSeconds(1);
            _audio.clip = _clip_kaishimen;
            _audio.Play();
            TweenMoveLiner(shimen1.transform,new Vector3(-5.22f,2.4f,0),1.5f);
			TweenMoveLiner(shimen2.transform,new Vector3(5.22f,2.4f,0),1.5f);
			yield return new WaitForSeconds(2.0f);
			_audio.clip = _clip_youhou;
            _audio.Play();
        	yield return new WaitForSeconds(2.0f);
        	
        	// Questions one to four walk the horse to end_v3 at scale 0.3 over 3 s and cover the
        	// screen at 2.3 s. The fifth walks it further, to (0,4.7) at scale 0.2 over 5 s, then
        	// hides it.
        	if(ti_index<4)
        	{
        		TweenMoveLiner(trans_ma.transform,end_v3,3);
        		TweenScale(trans_ma.transform,new Vector3(0.3f,0.3f,0.3f),3);
        	}else{
        		TweenMoveLiner(trans_ma.transform,new Vector3(0,4.7f,0),5);
        		TweenScale(trans_ma.transform,new Vector3(0.2f,0.2f,0.2f),5);
        	}
        	
        	trans_ma.GetComponent<Animator>().SetInteger("walk",51);
		    _audio.clip = _clip_zou;
            _audio.loop = true;
            _audio.Play();
            if(ti_index<4)
            {
            	yield return new WaitForSeconds(2.3f);
            	heiping.SetActive(true);
            	yield return new WaitForSeconds(0.7f);
            }
            else{
            	yield return new WaitForSeconds(5);
            	trans_ma.gameObject.SetActive(false);
            }
        	
        	
            _audio.loop = false;
            _audio.Stop();
			trans_ma.GetComponent<Animator>().SetInteger("walk",0);

            // The next question restarts the drop-in from start_v3. After the fifth, the "answer"
            // dialog's callback waits 1 s and calls Navigator.Next.
            ti_index++;
            if (ti_index < 5)
            {
            	InitData();
                ChuTi();
                StartCoroutine(DelayLuoXia());
                heiping.SetActive(false);
            }
            else
            {
				Navigator.Do("answer",()=>{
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
        /// Wrong-answer sequence: it shakes the picked option, plays the bad clip and then the
        /// try-again clip, then gives input back.
        /// </summary>
        IEnumerator GoFalse(GameObject _obj)
        {
            false_click++;
            yield return new WaitForSeconds(0.5f);
            _obj.transform.GetComponent<Animator>().SetTrigger("doudong");
            _audio.clip = _clip_bad;
            _audio.Play();
            yield return new WaitForSeconds(1);
            _audio.clip = _clip_zaishishi;
            _audio.Play();
            yield return new WaitForSeconds(1);
			//提示报错次数
        	if(false_click>3)
        	{ 
        		// false_click is reset only by ChuTi, so each wrong pick after the third on one
        		// question opens this dialog, and input comes back only in its callback.
        		Navigator.Do("error",()=>{
                    zhezhaoPanel.SetActive(false);
                    rowMajorNavi.enabled = true;
                    
                    Debug.Log("error au end");
                });
			}
        	else{
        			zhezhaoPanel.SetActive(false);
            		rowMajorNavi.enabled = true;
        	       }
        }

        //慢进快出
        public void TweenMove(Transform trans, Vector3 v3, float _time)
        {
            // Each helper starts a one-shot DOTween tween to v3 over _time seconds and returns at
            // once, so callers time what follows with WaitForSeconds. InQuad starts slow and
            // speeds up.
            Tweener tweener = trans.DOMove(v3, _time);
            tweener.SetEase(Ease.InQuad);
            tweener.SetLoops(1);
            tweener.onComplete = () =>
            {

            };
        }

        //快速达到目的地
        public void TweenMoveOutBack(Transform trans,Vector3 v3,float _time)
        {
            // OutBack passes the target slightly and settles back onto it.
            Tweener tweener = trans.DOMove(v3, _time);
            tweener.SetEase(Ease.OutBack);
            tweener.SetLoops(1);
            tweener.onComplete = () =>
            {

            };
        }

        /// <summary>
        /// Linear scale, paired with TweenMoveLiner so the horse shrinks as it walks toward the
        /// doors.
        /// </summary>
        public void TweenScale(Transform trans,Vector3 v3,float _time)
        {
            Tweener tweener = trans.DOScale(v3, _time);
            tweener.SetEase(Ease.Linear);
            tweener.SetLoops(1);
            tweener.onComplete = () =>
            {

            };
        }
        
        //匀速移动
        public void TweenMoveLiner(Transform trans,Vector3 v3,float _time)
        {
            // Constant speed. With _time 0 the object jumps to v3.
            Tweener tweener = trans.DOMove(v3, _time);
            tweener.SetEase(Ease.Linear);
            tweener.SetLoops(1);
            tweener.onComplete = () =>
            {

            };
        }
    }
}
