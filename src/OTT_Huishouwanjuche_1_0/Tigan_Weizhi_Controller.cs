/*
 * Each frame, moves this element to a fixed offset chosen by its parent Image's sprite name, so it
 * sits in place on whichever of the four car sprites is shown.
 */
using UnityEngine;
using UnityEngine.UI;
namespace OTT_Huishouwanjuche_1_0
{
    public class Tigan_Weizhi_Controller : MonoBehaviour
    {
        private void Update()
        {
            switch (transform.parent.GetComponent<Image>().sprite.name)
            {
                case "wanjuche1":
                    transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(-47.1f, -83.4f);
                    break;
                case "wanjuche2":
                    transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(27.3f, -16.9f);
                    break;
                case "wanjuche3":
                    transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(-100.8f, -56.4f);
                    break;
                case "wanjuche4":
                    transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(-44.2f, -102.47f);
                    break;
                // Any other sprite name leaves the position unchanged.
                default:
                    break;
            }
        }
    }
}
