namespace YL_Shouyintai_1_0 {
    /// <summary>
    /// Removes one chosen note by taking its value, parsed from this object's name, off the
    /// controller's sum.
    /// </summary>
    public class SYT_QIAN_Click : UnityEngine.MonoBehaviour
    {
        private SYT_Controller sqrmb_Controller;
        // Start is called before the first frame update
        void Start()
        {
            sqrmb_Controller = UnityEngine.GameObject.Find("Canvas_Main").GetComponent<SYT_Controller>();
        }

        public void BtnClick()
        {
            sqrmb_Controller._audio.clip = sqrmb_Controller._clip_da;
            sqrmb_Controller._audio.Play();
            sqrmb_Controller.qian_clik--;
            sqrmb_Controller.qian_index-=int.Parse(transform.name);
            gameObject.SetActive(false);
        }
    }
}
