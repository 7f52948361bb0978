/*
 * Runs a five-question "which number is larger/smaller" game in which each right pick seats an
 * animal on a bus. Start fetches shared helpers from WisGlobal2 and stores DoStart, which wires
 * the buttons and calls Ask. _state gates all input: Ask plays the spoken prompt and moves to
 * Wait, and Answer accepts a pick only in Wait. Feedback either returns to Wait after a wrong pick
 * or advances _progress and calls Ask, or Finish after the fifth. SyncRMN rebuilds the cursor
 * targets from _state, so navigation is live only while waiting.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

using FenlaBex;
using static Navigator;
using OTTUtils_1_0;

namespace YL_Quchunyou_1_0
{
    public class QCY_Controller_OTT : MonoBehaviour
    {
        enum State
        {
            Init,
            Ask,
            Wait,
            Answer,
            Feedback,
            Finish
        }

       
        public Transform qiche_UI;
        public Transform xuanxiang_Group;
        public Transform xiaodongwu_Parent;
        public Transform gongjiaoche_Parent;
        public Transform start_pos;
        public Transform end_pos;

        public AudioSource _audio_source;
        public AudioClip _audio_larger;    // "哪一个数大"
        public AudioClip _audio_smaller;  // "哪一个数小"
        public AudioClip _ae_right;
        public AudioClip _ae_wrong;

        private MultiInputHelper _mih;
        private RowMajorNavi _rmn;

        private IMObject _progress_bar;
        private Button _button_ask_again;

        private State _state = State.Init;

        /// <summary>
        /// Number of correct answers so far, 0 to 5. It also picks the bus seat for the next
        /// animal.
        /// </summary>
        private int _progress = 0;

        // controller progress
        private bool _ask_larger = false;
        /// <summary>
        /// Indices of animals not yet seated. They index both _obj_dongwu_list and
        /// dongwu_sprite_list, so the two lists must line up.
        /// </summary>
        private HashSet<int> _actors_left;
        private int _wrong_count = 0;
        List<int> _nums = new List<int>();
        List<int> _actors = new List<int>();
        /// <summary>
        /// 0 or 1: which slot holds the correct number.
        /// </summary>
        private int _right_index = -1;

        public List<GameObject> _obj_dongwu_list = new List<GameObject>();
        public List<Sprite>  dongwu_sprite_list = new List<Sprite>();
        public AudioClip _clip_che;


        void Start()
        {
            WisGlobal2.WisSet("Reset", null);
            this._mih = WisGlobal2.WisGet("MultiInputHelper") as MultiInputHelper;
            this._rmn = WisGlobal2.WisGet("RowMajorNavi") as RowMajorNavi;

            this._progress_bar = WisGlobal2.WisGet("ProgressBar") as IMObject;
            this._button_ask_again = WisGlobal2.WisGet("ButtonAskAgain") as Button;

            // Game setup is deferred to DoStart, stored in WisGlobal2 under "Start". Start itself
            // builds no question.
            WisGlobal2.WisSet("Start", (Action)DoStart);
        }

        private void DoStart()
        {
            // The replay is accepted only while waiting. Switching to Ask makes SyncRMN clear the
            // targets, so input is ignored until Wait(false) runs after the audio, and the cursor
            // stays where it was.
            this._button_ask_again.onClick.AddListener(() =>
            {
                if (this._state != State.Wait) return;

                this._state = State.Ask;
                this._button_ask_again.interactable = false;

                SyncRMN();


                DOTween.Sequence()
                       .Append(Tools.DOPlayAudio(this._audio_source, this._ask_larger ? _audio_larger : _audio_smaller, 1f))
                       .AppendCallback(() => Wait(false));
            });

            for (int i = 0; i < 2; i++)
            {
                var btn_choice = xiaodongwu_Parent.GetChild(i).GetChild(0).GetComponent<Button>();
                // The copy keeps each listener bound to its own slot instead of the shared loop
                // variable's final value.
                int _i = i;
                btn_choice.onClick.AddListener(() => Answer(_i));
            }

            _progress_bar.Do("DoShowStar", _progress);
            // Every animal starts out available.
            _actors_left = new HashSet<int>(Enumerable.Range(0, this._obj_dongwu_list.Count));

            Ask();
        }

        // 出题
        private void Ask()
        {
            _state = State.Ask;
            _ask_larger = Random.value > 0.5f;

            // Two distinct numbers from 1 to 20. Example: [7,12] with "larger" gives _right_index
            // 1, and with "smaller" it gives 0.
            _nums = Enumerable.Range(1, 20).OrderBy(x => Random.value).Take(2).ToList();
            if (_ask_larger) _right_index = _nums[0] > _nums[1] ? 0 : 1;
            else _right_index = _nums[0] < _nums[1] ? 0 : 1;

            _actors = _actors_left.OrderBy(x => Random.value).Take(2).ToList();
            // From the fifth question on (progress 4), if animal 0 has not boarded yet it is
            // forced into the correct slot, with another remaining animal beside it.
            if (_progress > 3 && _actors_left.Contains(0))
            {
                _actors[_right_index] = 0;
                _actors[(_right_index + 1) % 2] = _actors_left.OrderBy(x => Random.value).Where(x => x != 0).First();
            }
            // Only the correct animal leaves the pool, so each question needs two remaining
            // animals. Five questions therefore need at least six entries in _obj_dongwu_list.
            _actors_left.Remove(_actors[_right_index]);
            _wrong_count = 0;

            for (int i = 0; i < 2; ++i)
            {
                var img_xdw = xiaodongwu_Parent.GetChild(i).GetChild(0).GetComponent<Image>();
                img_xdw.sprite = this.dongwu_sprite_list[_actors[i]];
                img_xdw.SetNativeSize();
                img_xdw.enabled = true;

                xuanxiang_Group.GetChild(i).GetComponentInChildren<Text>().text = _nums[i].ToString();
            }

            this._button_ask_again.interactable = false;

            DOTween.Sequence()
                   .Append(Tools.DOPlayAudio(_audio_source, _ask_larger ? _audio_larger : _audio_smaller, 1f))
                   .AppendCallback(() => Wait(true));
        }

        // 等待操作
        private void Wait(bool set_pos = false)
        {
            _state = State.Wait;
            SyncViews();
            SyncRMN();

            // Only a fresh question moves the cursor to the first animal. Replays and retries
            // leave it in place.
            if (set_pos) _rmn.SetPos(xiaodongwu_Parent.GetChild(0));
        }


        // 选择
        private void Answer(int index)
        {
            // Drops clicks outside Wait, such as those made while feedback plays.
            if (_state != State.Wait) return;
            _state = State.Answer;

            Feedback(index == _right_index, index);
        }

        // 反馈
        private void Feedback(bool is_right, int index)
        {
            _state = State.Feedback;
            Sequence tween = DOTween.Sequence();
            if (is_right)
            {
                // Re-enables the replay button, but its listener still ignores clicks because
                // _state is Feedback. SyncRMN empties the targets here and disables navigation.
                SyncViews();
                SyncRMN();

               
                tween.AppendCallback(() =>
                {

                    xiaodongwu_Parent.GetChild(index).GetChild(0).GetComponent<Image>().enabled = false;
                    xuanxiang_Group.GetChild(index).GetComponentInChildren<Text>().text = "";

                    // The prefab goes under the seat numbered _progress in the bus's first child,
                    // so that child needs five seats.
                    GameObject obj_dongwu = MonoBehaviour.Instantiate(_obj_dongwu_list[_actors[index]], gongjiaoche_Parent.GetChild(0).GetChild(_progress)); 
                })
                .Append(Tools.DOPlayAudio(this._audio_source, _ae_right, 1f))
                .AppendCallback(() =>
                {
                	// The star advances after the right-answer clip. The fifth correct answer goes
                	// to Finish instead of Ask.
                	_progress++;
                	_progress_bar.Do("DoShowStar", _progress);

                	// 本题完成
                	if (_progress < 5) Ask();
                    else Finish();
                });
            }
            else
            {
                tween.Append(Tools.DOPlayAudio(this._audio_source, _ae_wrong, 0f))
                .Append(Tools.DOShakeRotZ(xiaodongwu_Parent.GetChild(index), 0.5f, 5, 2));

                // The count rises while the sequence is built, before the shake plays. _state
                // stays Feedback until Wait, so clicks are ignored. The fourth wrong pick resets
                // the count and opens "help", which returns to Wait in its callback.
                _wrong_count++;
            	if (_wrong_count >= 4)
            	{
            		_wrong_count = 0;
            		tween.AppendCallback(() => WisGlobal2.WisDo("help", null, o => Wait()));
            	}
            	else
            	{
            		tween.AppendCallback(() => Wait());
            	}
            }
            
        }

        // 完成本轮接题
        private void Finish()
        {
            
            _state = State.Finish;
            Sequence tween = DOTween.Sequence();

            for (int i = 0; i < 2; ++i)
            {
                xiaodongwu_Parent.GetChild(i).GetChild(0).GetComponent<Image>().enabled = false;
                 xuanxiang_Group.GetChild(i).GetComponentInChildren<Text>().text = "";
            }


             tween.AppendInterval(1f);
            // After a 1 s pause the bus slides to end_pos's x over 1.5 s while its clip plays, and
            // "finish" fires 0.5 s later.
            tween.Append(gongjiaoche_Parent.DOMoveX(end_pos.position.x, 1.5f).SetEase(Ease.InSine));
            tween.Join(Tools.DOPlayAudio(_audio_source, _clip_che, 1f));
            tween.AppendInterval(0.5f).AppendCallback(() =>
            {
                WisGlobal2.WisDo("finish", null, null);
            });

            
        }


        // 同步场景状态
        private void SyncViews()
        {
            // Only makes the replay button clickable. Whether a click does anything is decided by
            // _state in its listener.
            this._button_ask_again.interactable = true;
        }

        // 同步二维导航
        private void SyncRMN()
        {
            // Targets exist only in Wait: the replay button plus child 1 of each animal slot. In
            // any other state the list stays empty and the navigator is disabled.
            _rmn._targets.Clear();

            if (_state == State.Wait)
            {
                _rmn._targets.Add(this._button_ask_again.transform);
                foreach (Transform trans in xiaodongwu_Parent)
                    _rmn._targets.Add(trans.GetChild(1));
            }

            _rmn.SuperAutoNavi(10f);
            _rmn.enabled = _rmn._targets.Count > 0;
        }

    }

}
