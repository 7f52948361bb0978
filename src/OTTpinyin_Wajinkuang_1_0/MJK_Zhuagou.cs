/*
 * A hook trigger that checks each gold nugget it touches against m_NeedStr and reports the result
 * to the scene's WJK_GameLogic.
 */
using UnityEngine;

namespace OTTpinyin_Wajinkuang_1_0
{
    public class MJK_Zhuagou : MonoBehaviour
    {
        private WJK_GameLogic m_Controller;
        [HideInInspector]
        public string m_NeedStr;
        private void Awake()
        {
            m_Controller=FindObjectOfType<WJK_GameLogic>();
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            // The first gold hit sets IsGoBack, so later contacts are ignored while it stays true.
            if (m_Controller.IsGoBack==false)
            {
                if(collision.name.Contains("Gold"))
                {
                    MJK_Gold gold=collision.GetComponent<MJK_Gold> ();
                    m_Controller.IsGoBack = true;
                    if (gold.m_IDName == m_NeedStr)
                    {
                        m_Controller.DoTrue();
                        collision.enabled=false;
                        // Disabling the collider stops the caught nugget from firing this trigger
                        // again, and reparenting makes it ride along with the hook.
                        collision.transform.parent=this.transform;
                    }
                    else
                    {
                        m_Controller.DoFalse();
                        gold.DoSway();
                    }
                }   
            }
        }
    }
}
