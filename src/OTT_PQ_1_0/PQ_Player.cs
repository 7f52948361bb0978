/*
 * Handles the running character's trigger contacts and reports them as events. Touching an
 * obstacle under a parent named "obs" raises OnJump when isAnswerRight is set and OnRushObstacle
 * otherwise. A river and other obstacles produce different payloads and animations. Touching "End"
 * raises OnSucceed. SetPlayerState plays animator states by name.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace OTT_PQ_1_0
{
    public class PQ_Player : MonoBehaviour
    {
        /// <summary>
        /// 撞到障碍事件
        /// </summary>
        public event EventHandler OnRushObstacle;

        /// <summary>
        /// 释放大招
        /// </summary>
        public event EventHandler OnJump;

        /// <summary>
        /// 成功返回大门口事
        /// </summary>
        public event EventHandler OnSucceed;

        internal string anim_Idle = "OTT_IP_xiaoqu_bance_idle";
        internal string anim_Run = "OTT_IP_xiaoqu_bance_pao";
        internal string anim_Jump = "OTT_IP_xiaoqu_bance_tiao";
        internal string anim_Strike = "OTT_IP_xiaoqu_bance_shuai2";
        internal string anim_Strike2 = "OTT_IP_xiaoqu_bance_cuo2";
        internal string anim_Celebrate = "OTT_IP_xiaoqu_bance_dui";

        public GameObject effect;

        /// <summary>
        /// Set by the game logic on a correct answer and cleared when the next question starts; it
        /// decides whether an obstacle is jumped or hit.
        /// </summary>
        internal bool isAnswerRight;

        private void Start()
        {
            SetPlayerState(anim_Idle);
        }

        private void OnTriggerEnter(Collider other)
        {
            // Only children of an object named "obs" count as obstacles; the "End" check below is
            // separate and can also fire.
            if (other.transform.parent.name == "obs")
            {
                if (isAnswerRight == true)
                {
                    if (other.name== "river")
                    {
                        // The sender string carries the speed multiplier the game logic parses: 3
                        // for a river, 5 for other obstacles.
                        OnJump("3", EventArgs.Empty);
                    }
                    else
                    {
                        OnJump("5", EventArgs.Empty);
                    }
                    Sequence seq = DOTween.Sequence();
                    seq.AppendCallback(() =>
                    {
                        SetPlayerState(anim_Jump);
                    });
                    // The jump animation holds for 1.3 s before running resumes.
                    seq.AppendInterval(1.3f);
                    seq.AppendCallback(() =>
                    {
                        SetPlayerState(anim_Run);
                    });
                }
                else
                {
                    if (other.name== "river")
                    {
                        // "1" marks a river and "0" any other obstacle; only the non-river crash
                        // shows the effect object.
                        OnRushObstacle("1", EventArgs.Empty);
                        SetPlayerState(anim_Strike2);
                    }
                    else {
                        OnRushObstacle("0", EventArgs.Empty);
                        SetPlayerState(anim_Strike);
                        effect.SetActive(true);
                    }
                }
            }
            if (other.transform.name == "End")
            {
                OnSucceed(this, EventArgs.Empty);
                SetPlayerState(anim_Idle);
            }
        }

        public void SetPlayerState(string animName)
        {
            // Looks up the Animator on every call and jumps straight to the named state.
            GetComponent<Animator>().Play(animName);
        }

        private void Update()
        {

        }
    }
}
