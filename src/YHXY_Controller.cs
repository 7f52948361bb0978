/*
 * Pages the xieyi_text RectTransform by 720 units per up or down key press and keeps
 * anchoredPosition.y within 0..16939. When this component is disabled, the text returns to the
 * top.
 */
using UnityEngine;

public class YHXY_Controller : MonoBehaviour
{
    public Transform xieyi_text;

    // Update is called once per frame
    public void Update()
    {
        if (OTTUtils_1_0.MultiInputHelper.GetKeyDown(OTTUtils_1_0.MultiInputHelper.UP_KEYS))
        {
            xieyi_text.GetComponent<RectTransform>().anchoredPosition -= new Vector2(0, 720);
            // Clamping after the step keeps the ends exact: from y 500, up lands at -220 and is
            // reset to 0.
            if (xieyi_text.GetComponent<RectTransform>().anchoredPosition.y < 0)
            {
                xieyi_text.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            }
        }
        if (OTTUtils_1_0.MultiInputHelper.GetKeyDown(OTTUtils_1_0.MultiInputHelper.DOWN_KEYS))
        {
            xieyi_text.GetComponent<RectTransform>().anchoredPosition += new Vector2(0, 720);
            if (xieyi_text.GetComponent<RectTransform>().anchoredPosition.y > 16939)
            {
                xieyi_text.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 16939);
            }
        }
    }

    public void OnDisable()
    {
        xieyi_text.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
    }
}
