/*
 * Lets a filled slot be tapped to remove its pick, undoing its count and value in the
 * SYT_Controller found on Canvas_Main.
 */
namespace YL_Shouyintai_1_0 {
    public class SYT_QIAN_Click : UnityEngine.MonoBehaviour
    {
        private SYT_Controller syt_Controller;
        // Start is called before the first frame update
        void Start()
        {
            syt_Controller = UnityEngine.GameObject.Find("Canvas_Main").GetComponent<SYT_Controller>();
        }

        public void BtnClick()
        {
            syt_Controller._audio.clip = syt_Controller._clip_da;
            syt_Controller._audio.Play();
            syt_Controller.qian_clik--;
            // Parses the name that XuanXiangBtnClick copied onto this slot.
            syt_Controller.qian_index-=int.Parse(transform.name);
            gameObject.SetActive(false);
        }
    }
}
