/*
 * Keeps an object tracking a target. Each LateUpdate reads the target's world position, then
 * places the follower at that point plus the x and y of offset. A RectTransform follower is
 * converted into its parent's local space and placed by anchored position, while any other object
 * has its world position set directly. Running in LateUpdate lets the target finish moving during
 * Update first, and setting canFollow false leaves the follower where it is.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FenlaBex 
{
    [System.Obsolete("warning Follower must be replaced by Position Constraint in unity 2018")]
    public class Follower : MonoBehaviour 
    {
        private bool                      isUI;
        private bool                      isTargetUI;

        public  bool                      canFollow = true;
        private RectTransform             imageRect;
        private RectTransform             targetRect;
        public  GameObject                target;
        public  Vector3                   offset;
        public  Vector2                   targetWorldVector;
          
        void                            Start()
        {        
            SelfChecking();
        }
    
        private void                    SelfChecking()
        {
            imageRect = this.GetComponent<RectTransform>();

            if(imageRect != null)
            {
                isUI = true;
                return;
            }

            isUI = false;
        }

        /// <summary>
        /// Called every frame so a moving target is tracked; a null target leaves targetWorldVector
        /// unchanged, and LateUpdate then returns.
        /// </summary>
        private void                    TargetChecking()
        {
            if(target == null)return;

            targetRect = target.GetComponent<RectTransform>();

            if(targetRect != null)
            {
                isTargetUI        = true;
                targetWorldVector = targetRect.position;
                return;
            }

            isTargetUI        = false;
            targetWorldVector = target.transform.position;
        }

        private void                    UIFllow()
        {
            Vector2 dir = Vector2.zero;

            var canvas = this.GetComponentInParent<Canvas>();

            // In ScreenSpaceCamera mode neither branch runs, so dir stays zero and the element
            // sits at offset from the parent's origin.
            if(canvas.renderMode == RenderMode.WorldSpace)
            {
                dir = this.transform.parent.GetComponent<RectTransform>().InverseTransformPoint(targetWorldVector);
            }
            else if(canvas.renderMode == RenderMode.ScreenSpaceOverlay)
            {
                // Overlay canvases project the world point through Camera.main, then convert it
                // with a null camera.
                Vector3 screenpt = Camera.main.WorldToScreenPoint(targetWorldVector);
                RectTransformUtility.ScreenPointToLocalPointInRectangle(this.transform.parent as RectTransform, screenpt, null, out dir);
            }

            imageRect.anchoredPosition = dir + new Vector2(offset.x, offset.y);
        }

        private void                    GoFllow()
        {
            // targetWorldVector is a Vector2, so the resulting world z is always 0 and offset.z is
            // not used.
            this.transform.position = targetWorldVector + new Vector2(offset.x, offset.y);
        }

        private void                    LateUpdate()
        {   
            if(!canFollow) return;         

            TargetChecking();

            if(!target)return;

            if(isUI)
            {
                UIFllow();
                return;
            }

            GoFllow();
        }

        private void                    Update()
        {
            
        }
    }
}
