using UnityEngine;

namespace YL_PlantTheSeed_1_0
{
    public class PitAttribute : MonoBehaviour
    {
        /// <summary>
        /// Multiplied by the seed count to give the round's correct total.
        /// </summary>
        public int pitNumber;
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
