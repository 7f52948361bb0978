/*
 * Shows progress on five slots under jindu_dian, each with two children: slots before index show
 * their first child, and the slot at index shows its second.
 */
using UnityEngine;

public class JinDuTiao_Controller : MonoBehaviour
{
    public Transform jindu_dian;
    public AudioSource _audio;
    public AudioClip _clip_tan;

    public int index;

    public void DoShowStar(int _index)
    {
        index = _index;

        // Index -1 hides every child; index 5 shows the first child of all five slots.
        for (int i = 0; i < 5; i++)
        {
            jindu_dian.GetChild(i).GetChild(0).gameObject.SetActive(i < _index);
            jindu_dian.GetChild(i).GetChild(1).gameObject.SetActive(i == _index);
        }
    }

    public void DoAddStar()
    {
        index = index+1;
        DoShowStar(index);
    }

    public void DoClearAll()
    {
        DoShowStar(-1);
    }
}
