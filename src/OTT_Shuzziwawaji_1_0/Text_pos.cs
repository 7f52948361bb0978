/*
 * Every frame, reads the sprite name of the parent's Image and sets this object's anchored
 * position to a fixed offset for each of the sprites wawa1 to wawa5. This keeps the label placed
 * on whichever picture is shown, and any other sprite name leaves the position unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
namespace OTT_Shuzziwawaji_1_0
{
    public class Text_pos : MonoBehaviour
    {
        void Update()
        {
            // The parent must have an Image with a sprite assigned, because its name is read in
            // every check.
            if (transform.parent.GetComponent<Image>().sprite.name == "wawa1")
            {
                transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(3.48f, -4.75f);
            }
            if (transform.parent.GetComponent<Image>().sprite.name == "wawa2")
            {
                transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0.49f);
            }
            if (transform.parent.GetComponent<Image>().sprite.name == "wawa3")
            {
                transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 7.61f);
            }
            if (transform.parent.GetComponent<Image>().sprite.name == "wawa4")
            {
                transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 1.07f);
            }
            if (transform.parent.GetComponent<Image>().sprite.name == "wawa5")
            {
                transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 4.64f);
            }
        }
    }
}
