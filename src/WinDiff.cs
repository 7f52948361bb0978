/*
 * Shows one of two panels according to a difficulty value, and hides itself when any button inside
 * either panel is clicked.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WinDiff : MonoBehaviour
{
    public GameObject p1;
    public GameObject p2;

    // Start is called before the first frame update
    void Start()
    {
        // Listeners are added once, in Start, so every button under p1 or p2, nested ones
        // included, closes this object.
        foreach (var item in p1.GetComponentsInChildren<Button>())
        {
            item.onClick.AddListener(() => gameObject.SetActive(false));
        }
        foreach (var item in p2.GetComponentsInChildren<Button>())
        {
            item.onClick.AddListener(() => gameObject.SetActive(false));
        }
    }

    public void SetDiff(int diff)
    {
        gameObject.SetActive(true);
        // Values 0 and 1 pick p1. Any other value, negatives included, picks p2.
        if (diff == 0 || diff == 1)
        {
            p1.SetActive(true);
            p2.SetActive(false);
        }
        else
        {
            p1.SetActive(false);
            p2.SetActive(true);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
