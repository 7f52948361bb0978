/*
 * Each frame, hides this object's Image while its first child is active and shows it otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
public class Enable_Controller : MonoBehaviour
{

    void Update()
    {
        if (transform.GetChild(0).gameObject.activeSelf)
        {
            transform.GetComponent<Image>().enabled = false;
        }
        else
        {
            transform.GetComponent<Image>().enabled = true;
        }
    }
}
