/*
 * Scrolls one ground tile left while keeping its starting y and z. When it passes -1920 it jumps
 * to the right edge, hides all obstacles, shows the answer slots and raises Event_ChangeLetter so
 * the game logic can refill it.
 */
using UnityEngine;

namespace OTT_PQ_1_0
{
    public class PQ_MoveBG : MonoBehaviour
    {
        public delegate void Delegate_ChangeLetter(Transform t);
        /// <summary>
        /// Raised with no null check, so every instance needs a subscriber before it first wraps.
        /// </summary>
        public event Delegate_ChangeLetter Event_ChangeLetter;

        public float speed_Move;
        internal float speed_Scale = 1f;

        private Vector3 pos_Start;

        private void Start()
        {
            pos_Start = transform.localPosition;
        }

        private void Update()
        {
            transform.localPosition = new Vector3(transform.localPosition.x - (Time.deltaTime * speed_Move * speed_Scale), pos_Start.y, pos_Start.z);
            if (transform.localPosition.x <= -1920)
            {
                // The step here ignores speed_Scale, and y/z are reset to 0 rather than to the start
                // position.
                transform.localPosition = new Vector3(1920 - (Time.deltaTime * speed_Move), 0, 0);
                for (int i = 0; i < transform.GetChild(0).childCount; i++)
                {
                    // Obstacles named "river" get their capsule collider switched back on before
                    // they are hidden.
                    if (transform.GetChild(0).GetChild(i).name == "river")
                    {
                        transform.GetChild(0).GetChild(i).GetComponent<CapsuleCollider>().enabled = true;
                        transform.GetChild(0).GetChild(i).gameObject.SetActive(false);
                    }
                    else
                    { transform.GetChild(0).GetChild(i).gameObject.SetActive(false); }
                }
                transform.GetChild(3).gameObject.SetActive(true);
                for (int i = 0; i < transform.GetChild(3).childCount; i++)
                {
                    // The first child of each answer slot is hidden whenever the tile reappears.
                    transform.GetChild(3).GetChild(i).GetChild(0).gameObject.SetActive(false);
                }
                Event_ChangeLetter(transform);
            }
        }
    }
}
