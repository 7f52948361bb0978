/*
 * Runs a five-round arithmetic quiz in which each round shows a target number from 1 to 10 and
 * four expression buttons. Exactly one button's expression evaluates to the target. InitData
 * builds that expression and three distractors for other distinct numbers and shuffles them onto
 * the buttons, and InitView shuffles pictures onto them. BtnClick compares the clicked text with
 * daan_str and starts DoTrue, which advances the round, or DoFalse. rowMajorNavi.enabled and
 * zhezhaoPanel block input while feedback plays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;
using OTTUtils_1_0;

public class ZZJJ_Controller : MonoBehaviour
{
    public int ti_index;
    public List<string> xuanxiang_index_list = new List<string>();
    public List<Sprite> sprite_tu_list = new List<Sprite>();
    public int daan_index;
    public string daan_str = "";
    public AudioSource _audio;
    public AudioClip _clip_good;
    public AudioClip _clip_bad;
    public AudioClip _clip_ber;
    public AudioClip _clip_da;
    public AudioClip _clip_nizhenbang;
    public AudioClip _clip_zaishishi;
    public Text daan_Text;
    public Transform xuanxiang_Group;

    public Animator xiaoqu_anim;

    public GameObject zhezhaoPanel;

    public RowMajorNavi rowMajorNavi;

    public List<Transform> shou_pos_list = new List<Transform>();
    Transform shou_image_new;

    /// <summary>
    /// Wrong clicks in the current round; reset whenever DelayQiPao unlocks input.
    /// </summary>
    public int false_click;

    void Start()
    {
        // The progress bar is cleared and then set to ti_index, so it starts from the current
        // round.
        Navigator.Do("AttachCursorNavi", rowMajorNavi, null);
        Navigator.Register("progressbar").Do("DoClearAll");
        Navigator.Register("progressbar").Do("DoShowStar", ti_index);

        rowMajorNavi.enabled = false;
        rowMajorNavi.HideCursor(0);
        InitData();
        InitView();

        // The first round's input is unlocked only when the delegate registered as dialog_ok is
        // invoked.
        Navigator.Set("dialog_ok", delegate {
            rowMajorNavi.enabled = false;
            StartCoroutine(DelayQiPao());
        });
    }

    public void InitData()
    {
        xuanxiang_index_list.Clear();

        // Hides the second child next to the answer label; DoTrue shows it again after a correct
        // pick.
        daan_Text.transform.parent.GetChild(1).gameObject.SetActive(false);

        for (int i = 0; i < 4; i++)
        {
            xuanxiang_Group.GetChild(i).GetChild(0).gameObject.SetActive(true);
        }
        // Random.Range with ints excludes the upper bound, so the target is 1..10.
        daan_index = UnityEngine.Random.Range(1, 11);

        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            // Builds l + k - j equal to daan_index with every operand in 0..10; for example,
            // target 4, j 3 and k 5 give l 2 and "2+5-3=".
            int j = UnityEngine.Random.Range(0, 11 - daan_index);
            int k = UnityEngine.Random.Range(0, j + daan_index + 1);
            int l = daan_index + j - k;

            daan_str = l.ToString() + "+" + k.ToString() + "-" + j.ToString() + "=";
            daan_Text.text = daan_index.ToString();

            xuanxiang_index_list.Add(daan_str);
        }
        else
        {
            // Builds n - o + m equal to daan_index with operands in 0..10; for example, target 6,
            // m 2 and n 7 give o 3 and "7-3+2=".
            int m = UnityEngine.Random.Range(0, daan_index + 1);
            int n = UnityEngine.Random.Range(daan_index - m, 11);
            int o = n - daan_index + m;

            daan_str = n.ToString() + "-" + o.ToString() + "+" + m.ToString() + "=";
            daan_Text.text = daan_index.ToString();

            xuanxiang_index_list.Add(daan_str);
        }

        List<int> tiaoshu_index_list1 = new List<int>();                                                          //取于daan_index的不同的数数组
        for (int p = 1; p < 11; p++)
        {
            tiaoshu_index_list1.Add(p);
        }
        // Removing the target first keeps each distractor's value different from the answer, so no
        // distractor string can equal daan_str.
        tiaoshu_index_list1.Remove(daan_index);

        // Shuffled by random sort keys; the first three values become the distractors, and they
        // are all distinct.
        List<int> tiaoshu_index_list2 = tiaoshu_index_list1.OrderBy(r => UnityEngine.Random.value).ToList();

        List<int> tiaoshu_index_list3 = new List<int>();                                                           //取中奖数组(打乱后)的全部数数组
        for (int m = 0; m < 3; m++)
        {
            tiaoshu_index_list3.Add(tiaoshu_index_list2[m]);
        }

        for (int k = 0; k < 3; k++)
        {
            int ganrao_index = tiaoshu_index_list3[k];

            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                int j = UnityEngine.Random.Range(0, 11 - ganrao_index);
                int jiashu = UnityEngine.Random.Range(0, j + ganrao_index + 1);
                int l = ganrao_index + j - jiashu;

                xuanxiang_index_list.Add(l.ToString() + "+" + jiashu.ToString() + "-" + j.ToString() + "=");
            }
            else
            {
                int m = UnityEngine.Random.Range(0, ganrao_index + 1);
                int n = UnityEngine.Random.Range(ganrao_index - m, 11);
                int o = n - ganrao_index + m;

                xuanxiang_index_list.Add(n.ToString() + "-" + o.ToString() + "+" + m.ToString() + "=");
            }
        }

        List<string> xuanxiang_index_list1 = new List<string>();                                                          //取全部的选项数组
        for (int i = 0; i < 4; i++)
        {
            xuanxiang_index_list1.Add(xuanxiang_index_list[i]);
        }
        xuanxiang_index_list.Clear();

        // Shuffles the four expressions so the answer lands on a random button.
        xuanxiang_index_list = xuanxiang_index_list1.OrderBy(r => UnityEngine.Random.value).ToList();

        for (int i = 0; i < 4; i++)
        {
            // BtnClick compares this Text by string, so a button counts as correct only if its
            // text matches daan_str exactly.
            xuanxiang_Group.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = (xuanxiang_index_list[i]).ToString();
        }

        Navigator.Register("progressbar").Do("DoShowStar", ti_index);
    }

    public void InitView()
    {
        List<Sprite> sprite_tu_list1 = sprite_tu_list.OrderBy(r => UnityEngine.Random.value).ToList();

        for (int i = 0; i < 4; i++)
        {
            xuanxiang_Group.GetChild(i).GetChild(0).GetChild(1).GetComponent<Image>().sprite = sprite_tu_list1[i];
        }
    }

    IEnumerator DelayQiPao()
    {
        yield return new WaitForSeconds(0);

        {
            // Turning the label off and on reruns its enable handlers for the new round.
            daan_Text.gameObject.SetActive(false);
            daan_Text.gameObject.SetActive(true);
        }

        _audio.clip = _clip_ber;
        _audio.Play();

        yield return new WaitForSeconds(0.5f);

        zhezhaoPanel.SetActive(false);

        rowMajorNavi.enabled = true;
        // Puts the cursor on the first hand position at every round start.
        rowMajorNavi.SetPos(shou_pos_list[0]);
        false_click = 0;
    }

    IEnumerator DoTrue(GameObject _obj)
    {
        rowMajorNavi.enabled = false;

        zhezhaoPanel.SetActive(true);

        yield return new WaitForSeconds(0);

        _audio.clip = _clip_good;
        _audio.Play();

        yield return new WaitForSeconds(0.5f);

        daan_Text.transform.parent.GetChild(1).gameObject.SetActive(true);

        yield return new WaitForSeconds(1);

        _audio.Stop();
        _audio.clip = _clip_nizhenbang;
        _audio.Play();
        xiaoqu_anim.SetTrigger("true");
        Debug.LogError(ti_index + "--前");
        yield return new WaitForSeconds(2);
        ti_index = ti_index + 1;
        Debug.LogError(ti_index + "--后");

        // Rounds continue while ti_index is below 5. The fifth correct answer opens the answer
        // dialog, and its callback calls Navigator.Next after one second.
        if (ti_index < 5)
        {
            InitData();
            InitView();
            StartCoroutine(DelayQiPao());
        }
        else
        {
            Navigator.Do("answer", delegate {
                StartCoroutine(DelayNext());
            });
        }
    }

    IEnumerator DelayNext()
    {
        yield return new WaitForSeconds(1);
        Navigator.Next();
    }

    IEnumerator DoFalse(GameObject _obj)
    {
        // Shaking the clicked button needs an Animator on it with a doudong trigger.
        ++false_click;
        zhezhaoPanel.SetActive(true);

        _audio.clip = _clip_bad;
        _audio.Play();
        _obj.transform.GetComponent<Animator>().SetTrigger("doudong");
        yield return new WaitForSeconds(1);
        _audio.clip = _clip_zaishishi;
        _audio.Play();
        xiaoqu_anim.SetTrigger("false");
        yield return new WaitForSeconds(1);
        // From the fourth wrong click in a round, input is re-enabled only by the error dialog's
        // callback.
        if (false_click > 3)
        {
            Navigator.Do("error", delegate {
                zhezhaoPanel.SetActive(false);
                rowMajorNavi.enabled = true;
                Debug.Log("error au end");
            });
        }
        else
        {
            zhezhaoPanel.SetActive(false);
            rowMajorNavi.enabled = true;
        }
    }

    public void BtnClick(GameObject _obj)
    {
        // Disabled at once so no second click lands while the feedback coroutine runs.
        rowMajorNavi.enabled = false;

        if (_obj.transform.GetChild(0).GetComponent<Text>().text == daan_str)
        {
            StartCoroutine(DoTrue(_obj));
            return;
        }
        StartCoroutine(DoFalse(_obj));
    }

    /// <summary>
    /// Moves trans in world space to v3 over _time seconds with InQuad easing, playing once.
    /// </summary>
    public void TweenMove(Transform trans, Vector3 v3, float _time)
    {
        Tweener tweener = trans.DOMove(v3, _time);
        tweener.SetEase(Ease.InQuad);
        tweener.SetLoops(1);
        tweener.onComplete = delegate
        {

        };
    }
}
