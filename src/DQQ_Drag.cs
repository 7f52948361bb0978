/*
 * Handles dragging the answer item. PointDown lifts it under the "moveParent" object. On release,
 * the item springs back as a wrong answer if it overlaps nothing; otherwise OnTriggerStay decides.
 * The trigger callbacks keep is_pengzhuang current, and OnTriggerStay reports to DQQ_Controller
 * through HaveTrue or HaveFalse by comparing the target's name with random_index. Each judged drop
 * tweens the item back toward its old parent's position and reparents it there.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
/// <summary>
/// 单题型
/// </summary>
public class DQQ_Drag : MonoBehaviour
{
    /// <summary>
    /// True between a release and the next press.
    /// </summary>
    public bool is_pointup;
    /// <summary>
    /// Whether the item currently overlaps a target.
    /// </summary>
    public bool is_pengzhuang;
    /// <summary>
    /// Set by a release over a target and cleared once that drop is judged, so each drop is judged
    /// only once.
    /// </summary>
    public bool is_youxiao;

    public bool isTagxiaoban;

    private Transform moveParent;
    private Transform oldParent;

    public DQQ_Controller bcd_controller;
    void Start()
    {
        moveParent = GameObject.Find("moveParent").transform;
    }

    /// <summary>
    /// Places moveParent on the old parent and reparents the item under it, so the item can be
    /// moved freely; it also hides qipao_UI.
    /// </summary>
    public void PointDown()
    {
        is_pointup = false;
        is_pengzhuang = false;
        oldParent = transform.parent;
        moveParent.position = oldParent.position;
        transform.parent = moveParent;
        moveParent.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 0);
        bcd_controller.qipao_UI.SetActive(false);
    }

   
    /// <summary>
    /// On a release over nothing, the bad clip plays, the item tweens back, and HaveFalse is
    /// called; a release over a target only sets is_youxiao and leaves the judgment to
    /// OnTriggerStay.
    /// </summary>
    public void PointUp()
    {
        is_pointup = true;
        if (is_pengzhuang)
        {
            Debug.Log("碰撞有效");
            is_youxiao = true;
        }
        else
        {
            Debug.Log("鼠标抬起来弹回去");
            bcd_controller._audio.clip = bcd_controller._clip_bad;
            bcd_controller._audio.Play();
            is_youxiao = false;
            TweenMove(transform, new Vector3(oldParent.position.x, oldParent.position.y,0), 0.5f);
            transform.parent = oldParent;
            bcd_controller.HaveFalse();
        }

    }
    private void OnTriggerEnter(Collider collision)
    {
        if (collision.transform.tag == "xiaoban")
        {
            is_pengzhuang = true;
            Debug.Log(is_pengzhuang + "刚进来");
        }
        else
        {
            is_pengzhuang = false;
        }
    }

    /// <summary>
    /// Here the overlap depends on the other collider having exactly one child, which replaces the
    /// tag test made in OnTriggerEnter.
    /// </summary>
    private void OnTriggerStay(Collider collision)
    {
        if(collision.transform.childCount == 1)
        {
            is_pengzhuang = true;
        }
        else
        {
            is_pengzhuang = false;
        }
        if (collision.transform.tag == "xiaoban")
        {
            isTagxiaoban = true;
        }
        else
        {
            isTagxiaoban = false;
        }

        Debug.Log(is_pengzhuang + "在里面呢");
        // A drop is judged only after release, while the flag from PointUp is still set and the
        // target is tagged "xiaoban"; the correct target is left_qiuqian when random_index is 0
        // and right_qiuqian otherwise.
        if (is_pointup && is_youxiao && (collision.transform.childCount ==1))
        {
            Debug.Log(1111111);
            if (collision.transform.tag == "xiaoban")
            {
                if(bcd_controller.random_index == 0)
                {
                    if (collision.transform.name == "left_qiuqian")
                    {
                        
                        bcd_controller.HaveTrue();
                        is_youxiao = false;
                        TweenMove(transform, new Vector3(oldParent.position.x, oldParent.position.y, 0), 0.5f);
                        transform.parent = oldParent ;
                    }
                    else
                    {
                        bcd_controller.HaveFalse();
                        is_youxiao = false;
                        TweenMove(transform, new Vector3(oldParent.position.x, oldParent.position.y, 0), 0.5f);
                        transform.parent = oldParent;
                    }
                }
                else
                {
                    if (collision.transform.name == "right_qiuqian")
                    {

                        bcd_controller.HaveTrue();
                        is_youxiao = false;
                        TweenMove(transform, new Vector3(oldParent.position.x, oldParent.position.y, 0), 0.5f);
                        transform.parent = oldParent;
                    }
                    else
                    {
                        bcd_controller.HaveFalse();
                        is_youxiao = false;
                        TweenMove(transform, new Vector3(oldParent.position.x, oldParent.position.y, 0), 0.5f);
                        transform.parent = oldParent;
                    }
                }
                
            }
        }
    }

    /// <summary>
    /// After 0.6 s, sets the anchored position of the old parent's first child and of this item to
    /// zero, if the old parent has any children.
    /// </summary>
    IEnumerator DelayGuiLing()
    {
        yield return new WaitForSeconds(0.6f);
        if (oldParent.transform.childCount != 0)
        {
            oldParent.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 0);
            transform.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 0);

        }

    }

    /// <summary>
    /// Leaving any collider clears the overlap flag.
    /// </summary>
    private void OnTriggerExit(Collider collision)
    {
        is_pengzhuang = false;
        Debug.Log(is_pengzhuang + "出去了");
    }
    /// <summary>
    /// The same world-space move as the controller's, but with OutExpo easing so the snap back is
    /// fast.
    /// </summary>
    public void TweenMove(Transform trans, Vector3 v3, float _time)
    {
        var tween = trans.DOMove(v3, _time);
        tween.SetEase(Ease.OutExpo);
        tween.SetLoops(1);
        tween.onComplete = () =>
        {
        };


    }
}
