/*
 * Does the same per-frame placement as Text_pos, but from the parent side. The sprite name of
 * child 1's Image picks the anchored position of that child's first child, using the same five
 * offsets for wawa1 to wawa5, and any other name leaves it unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
namespace OTT_Shuzziwawaji_1_0
{
    public class Text_pos_2 : MonoBehaviour
    {
        void Update()
        {
            // This object needs at least two children. Child 1 needs an Image with a sprite and a
            // child of its own.
            if (transform.GetChild(1).GetComponent<Image>().sprite.name == "wawa1")
            {
                transform.GetChild(1).GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(3.48f, -4.75f);
            }
            if (transform.GetChild(1).GetComponent<Image>().sprite.name == "wawa2")
            {
                transform.GetChild(1).GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0.49f);
            }
            if (transform.GetChild(1).GetComponent<Image>().sprite.name == "wawa3")
            {
                transform.GetChild(1).GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 7.61f);
            }
            if (transform.GetChild(1).GetComponent<Image>().sprite.name == "wawa4")
            {
                transform.GetChild(1).GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 1.07f);
            }
            if (transform.GetChild(1).GetComponent<Image>().sprite.name == "wawa5")
            {
                transform.GetChild(1).GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 4.64f);
            }
        }
    }
}
