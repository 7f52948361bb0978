/*
 * A gold nugget that holds a pinyin string, shows it on its label and takes one of five random
 * looks. MJK_Zhuagou checks m_IDName against the hook's target: on a miss it calls DoSway, and on
 * a match it reparents the nugget onto the hook. DoGoBasket then restores the parent cached in
 * Awake, tweens the nugget away and destroys it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace OTTpinyin_Wajinkuang_1_0
{
    public class MJK_Gold : MonoBehaviour
    {
        public string m_IDName;
        public Text m_ShowText;

        private Transform m_StarTrans;
        private PolygonCollider2D m_Collider;

        private void Awake()
        {
            // The starting parent is kept so DoGoBasket can detach the nugget from the hook.
            m_StarTrans = transform.parent;
            m_Collider = GetComponent<PolygonCollider2D>();
        }

        public void SetIDName(string _name)
        {
            m_IDName = _name;
            m_ShowText.text = m_IDName;
            
            // Integer Random.Range excludes its upper bound, so _rNum runs from 0 to 4. Child 0 is
            // hidden before the chosen child is shown, so a roll of 0 turns it back on.
            int _rNum= Random.Range(0, 5);
            transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            transform.GetChild(0).GetChild(_rNum).gameObject.SetActive(true);

        }

        public void DoGoBasket()
        {
            transform.parent = m_StarTrans;
            // The move and scale start 0.1 s in and last one second, so the destroy at 1.1 s lands
            // as they finish.
            Sequence mySequence = DOTween.Sequence();
            mySequence.AppendInterval(0.1f);
            mySequence.AppendCallback(() =>
            {
                transform.DOMove(new Vector3(-4.5f, 4, 0), 1f);
                transform.DOScale(0.4f, 1f);
            });
            mySequence.AppendInterval(1);
            mySequence.AppendCallback(() =>
            {
                Destroy(gameObject);
            });
        }
        public void DoSway()
        {
            Sequence mySequence = DOTween.Sequence();
            // Every step targets the position read when the sequence is built, and the last one
            // is that position, so the nugget ends where it started.
            mySequence.Append(transform.DOMove(transform.position + Vector3.left * 0.1f, 0.1f));
            mySequence.Append(transform.DOMove(transform.position + Vector3.right * 0.1f, 0.1f));
            mySequence.Append(transform.DOMove(transform.position + Vector3.left * 0.1f, 0.1f));
            mySequence.Append(transform.DOMove(transform.position, 0.1f));
        }
    }

}
