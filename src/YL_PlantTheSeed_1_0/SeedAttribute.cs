using UnityEngine;

namespace YL_PlantTheSeed_1_0
{
    public class SeedAttribute : MonoBehaviour
    {
        /// <summary>
        /// Seeds per pit; the round's total is this times pitNumber.
        /// </summary>
        public int seedNumber;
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
