/*
 * Runs five subtraction questions in which the player picks one of three numbers, and the equation
 * holder moves off after a correct pick. AgainBtnClick resets the counter and calls ChuTi, which
 * builds the equation and the options, plays a clip and, through DelayAudioChuTi, lowers
 * zhezhaoPanel and enables the cursor. BtnClick compares the chosen number with daan_index and
 * runs GoTrue or GoFalse. GoTrue animates tigan_parent and either calls ChuTi again or, after the
 * fifth question, shows the answer dialog and calls Navigator.Next.
 */
using DG.Tweening;
using OTTUtils_1_0;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FKGSC_Controller : MonoBehaviour
{
    public string numName;
    public int ti_index;
    /// <summary>
    /// Correct result of the current equation, 0 to 9; it is -1 before the first question.
    /// </summary>
    public int daan_index = -1;
    /// <summary>
    /// The previous answer, kept so the same result is not asked twice in a row.
    /// </summary>
    private int daan_temp =-1;
    public List<int> xuanxiang_index_list = new List<int>();
    public List<Transform> shou_pos_list = new List<Transform>();

    public Transform cardEndPos;
    public Transform cardStartPos;
    public Transform cheStartPos;
    public Transform cheEndPos;

    public GameObject tigan_parent;
    public Transform xuanxiang_Group;

    public AudioSource _audio;
    public AudioClip _clip_kecha;
    public AudioClip _clip_good;
    public AudioClip _clip_bad;
    public AudioClip _clip_zaishishi;
    public AudioClip _clip_zhenbang;
    public AudioClip _clip_ber;
    public AudioClip _clip_guoshanche;

    public Animator _che_Anim;
    public RowMajorNavi rowMajorNavi;
    private Transform shou_image_new;
    public int false_click;
    public GameObject zhezhaoPanel;
    void Start()
    {
        Navigator.Do("AttachCursorNavi", rowMajorNavi);
        Navigator.Register("progressbar").Do("DoClearAll");
        Navigator.Register("progressbar").Do("DoShowStar", ti_index);
        rowMajorNavi.enabled = false;
        rowMajorNavi.HideCursor();
        
        // The dialog OK handler restarts the whole round.
        Navigator.Set("dialog_ok", () =>
        {
            rowMajorNavi.enabled = false;
            AgainBtnClick();
        });
    }

    public bool OnStart()
    {
        AgainBtnClick();
        return true;
    }
    private void Update()
    {
    }

    

    public void AgainBtnClick()
    {
        Navigator.Register("progressbar").Do("DoClearAll");
        ti_index = 0;
        ChuTi();
    }
    public void ChuTi()
    {
        false_click = 0;
        tigan_parent.transform.GetChild(0).gameObject.SetActive(false);
        tigan_parent.transform.GetChild(1).gameObject.SetActive(false);
        tigan_parent.transform.position = cheStartPos.position;
        _che_Anim.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = true;
        daan_index = UnityEngine.Random.Range(0, 10);
        // A repeated value is shifted by one: 0 becomes 1, 9 becomes 8, and any other value goes
        // up by one, so it stays within 0 to 9.
        if (daan_index == daan_temp)
        {
            if (daan_index == 0)
            {
                daan_index++;
            }
            else if (daan_index == 9)
            {
                daan_index--;
            }
            else
            {
                daan_index++;
            }
            daan_temp = daan_index;
        }
        else
        {
            daan_temp = daan_index;
        }
        // The subtrahend ranges from 0 to 8 - daan_index, which keeps the minuend at most 8;
        // daan_index 4 with jian_shu 3 reads "7-3=". When daan_index is 9 the range is empty,
        // Unity returns 0, and the equation reads "9-0=".
        int jian_shu = UnityEngine.Random.Range(0, 9 - daan_index);
        tigan_parent.transform.GetChild(0).GetComponent<Text>().text = (daan_index + jian_shu).ToString() + "-" + jian_shu.ToString() + "=";

        List<int> next_shu_list1 = new List<int>();
        for (int i = 1; i < 10; i++)
        {
            next_shu_list1.Add(i);
        }
        // Distractors come from 1 to 9 minus the answer, so 0 never appears as a wrong option; two
        // shuffled values join the answer, and the three are shuffled again.
        next_shu_list1.Remove(daan_index);
        List<int> next_shu_list2 = next_shu_list1.OrderBy(r => UnityEngine.Random.value).ToList();
        List<int> next_shu_list3 = new List<int>();
        for (int i = 0; i < 2; i++)
        {
            next_shu_list3.Add(next_shu_list2[i]);
        }
        next_shu_list3.Add(daan_index);
        xuanxiang_index_list.Clear();
        xuanxiang_index_list = next_shu_list3.OrderBy(r => UnityEngine.Random.value).ToList();

        // The option buttons are the first three children of xuanxiang_Group, each with its label
        // two levels down.
        for (int i = 0; i < 3; i++)
        {
            xuanxiang_Group.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = xuanxiang_index_list[i].ToString();
        }
        tigan_parent.transform.GetChild(0).gameObject.SetActive(true);
        _audio.clip = _clip_ber;
        _audio.Play();
        StartCoroutine(DelayAudioChuTi());
    }
    /// <summary>
    /// Updates the progress stars, then after one second enables the cursor at shou_pos_list[0] and
    /// hides zhezhaoPanel.
    /// </summary>
    IEnumerator DelayAudioChuTi()
    {
        Navigator.Register("progressbar").Do("DoShowStar", ti_index);
        false_click = 0;
        yield return new WaitForSeconds(1f);
        rowMajorNavi.enabled = true;
        rowMajorNavi.SetPos(shou_pos_list[0]);
        zhezhaoPanel.SetActive(false);
    }


    /// <summary>
    /// Raises zhezhaoPanel first; the number is parsed from the Text on the clicked object's first
    /// child, and int.Parse needs that text to be a plain integer.
    /// </summary>
    public void BtnClick(GameObject _obj)
    {
        zhezhaoPanel.SetActive(true);
        rowMajorNavi.enabled = false;
        if (int.Parse(_obj.transform.GetChild(0).GetComponent<Text>().text) == daan_index)
        {
            StartCoroutine(GoTrue(_obj));
        }
        else
        {
            StartCoroutine(GoFalse(_obj));
        }
    }
    /// <summary>
    /// Shows the answer, tweens tigan_parent to cheEndPos over 2 s, then runs the "dong" animation
    /// for 2 s before hiding the sprite and advancing ti_index.
    /// </summary>
    IEnumerator GoTrue(GameObject _obj)
    {
        rowMajorNavi.enabled = false;
        _audio.clip = _clip_good;
        _audio.Play();
        yield return new WaitForSeconds(1f);
        tigan_parent.transform.GetChild(1).GetComponent<Text>().text = daan_index.ToString();
        tigan_parent.transform.GetChild(1).gameObject.SetActive(true);
        _audio.clip = _clip_ber;
        _audio.Play();
        yield return new WaitForSeconds(1f);
        _audio.clip = _clip_guoshanche;
        _audio.Play();
        TweenMove(tigan_parent.transform, cheEndPos.position, 2f);
        yield return new WaitForSeconds(3f);
        _che_Anim.SetBool("dong", true);
        yield return new WaitForSeconds(2f);
        _che_Anim.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
        _che_Anim.SetBool("dong", false);
        ti_index++;
        // Questions 0 to 4 are played; the fifth correct answer leads to the answer dialog, whose
        // callback goes on to the next step after one second.
        if (ti_index < 5)
        {
            yield return new WaitForSeconds(1f);
            _audio.Stop();
            ChuTi();
        }
        else
        {
            yield return new WaitForSeconds(1f);
            _audio.Stop();
            Navigator.Do("answer", () =>
            {
                StartCoroutine(DelayNext());
            });
        }
    }
    IEnumerator DelayNext()
    {
        yield return new WaitForSeconds(1f);
        Navigator.Next();
    }
    /// <summary>
    /// The chosen option plays its "doudong" trigger; from the fourth miss on, an error dialog
    /// appears, and input comes back only in its callback.
    /// </summary>
    IEnumerator GoFalse(GameObject _obj)
    {
        false_click += 1;
        yield return new WaitForSeconds(0f);
        _audio.clip = _clip_bad;
        _audio.Play();
        _obj.GetComponent<Animator>().SetTrigger("doudong");
        yield return new WaitForSeconds(1f);
        if (false_click > 3)
        {
            Navigator.Do("error", () =>
            {
                rowMajorNavi.enabled = true;
                zhezhaoPanel.SetActive(false);
                Debug.Log("error au end");
            });
        }
        else
        {
            rowMajorNavi.enabled = true;
            zhezhaoPanel.SetActive(false);
        }
    }
    /// <summary>
    /// A world-space move with InQuad easing, played once.
    /// </summary>
    public void TweenMove(Transform trans, Vector3 v3, float _time)
    {
        var tween = trans.DOMove(v3, _time);
        tween.SetEase(Ease.InQuad);
        tween.SetLoops(1);
        tween.onComplete = () =>
        {
        };


    }

}
