/*
 * Scrolls a background layer left forever. When x drops below -1920 it adds 1920, e.g. -1925
 * becomes -5, which keeps the leftover step.
 */
using UnityEngine;

namespace OTT_PQ_1_0
{
    public class PQ_MoveBG1 : MonoBehaviour
    {
        public float speed_Move;
        internal float speed_Scale = 1f;

        private void Update()
        {
            var pos = this.transform.localPosition;
             
            pos.x -= Time.deltaTime * speed_Move * speed_Scale;
            if (pos.x < -1920)
            {
               
               
                pos.x += 1920f;
            }
            this.transform.localPosition = pos;

        }
    }
}
