/*
 * Runs five subtraction questions in which one of left_qiuqian and right_qiuqian shows an equation
 * whose result matches the number on the draggable item, and the other shows a different result.
 * InitData builds both equations and resets the visuals, InitView copies the answer into the
 * labels, and DelayQiPao plays the prompt and hands control to rowMajorNavi. A choice arrives
 * through BtnClick or from DQQ_Drag via HaveTrue and HaveFalse, which log the attempt and run
 * DoTrue or DoFalse while coroutine_lock is held. DoTrue advances ti_index and either starts the
 * next question or, after the fifth, shows the answer dialog and calls Navigator.Next.
 */
using DG.Tweening;
using OTTUtils_1_0;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DQQ_Controller : MonoBehaviour
{
    /// <summary>
    /// Zero-based question number; it is shown as progress stars, and the round ends once it
    /// reaches 5.
    /// </summary>
    public int ti_index;

    /// <summary>
    /// 0 means left_qiuqian holds the correct equation, and 1 means right_qiuqian does.
    /// </summary>
    public int random_index;
    /// <summary>
    /// Result of the correct equation, from 0 to 5.
    /// </summary>
    public int daan_index;

    /// <summary>
    /// Gets one entry per judged attempt, such as "{(5-2=,4-3=),3,Y}", with Y for correct and N for
    /// wrong.
    /// </summary>
    public List<String> answer_list = new List<string>();

    public AudioSource _audio;
    public AudioClip _clip_kecha;
    public AudioClip _clip_good;
    public AudioClip _clip_bad;
    public AudioClip _clip_didi;
    public AudioClip _clip_ber;
    public AudioClip _clip_nizhenbang;
    public AudioClip _clip_zaishishi;
    public AudioClip _clip_zuo;
    public List<Transform> shou_pos_list = new List<Transform>();

    public GameObject qipao_UI;
    public GameObject drag_Ma;
    public GameObject left_Ma;
    public GameObject right_Ma;
    public Text daan_Text;
    public Transform ma_ui_Drag;
    public Transform left_qiuqian;
    public Transform right_qiuqian;
    public GameObject prefabWin;
    public GameObject zhezhaoPanel;

    /// <summary>
    /// Counts restarts made through AgainBtnClick.
    /// </summary>
    public int replay_count;

    public RowMajorNavi rowMajorNavi;
    private Transform shou_image_new;
    /// <summary>
    /// Wrong answers on the current question; InitData resets it to 0.
    /// </summary>
    public int false_click;
    /// <summary>
    /// Set while DoTrue or DoFalse runs, so a second choice is ignored until the feedback ends.
    /// </summary>
    bool coroutine_lock;
    void Start()
    {
        Navigator.Do("AttachCursorNavi", rowMajorNavi);
        Navigator.Register("progressbar").Do("DoClearAll");
        Navigator.Register("progressbar").Do("DoShowStar", ti_index);
        rowMajorNavi.enabled = false;
        rowMajorNavi.HideCursor();
        InitData();
        InitView();

        // The dialog OK handler disables navigation and replays the prompt for the current
        // question.
        Navigator.Set("dialog_ok", () =>
        {
            rowMajorNavi.enabled = false;
            StartCoroutine(DelayQiPao());
        });
    }


    private void Update()
    {
    }
    public bool OnStart()
    {
        StartCoroutine(DelayQiPao());
        return true;
    }
    public void InitData()
    {
        // Random.Range with int arguments excludes the upper bound, so this gives 0 or 1, and
        // daan_index below gives 0 to 5.
        random_index = UnityEngine.Random.Range(0, 2);
        if (random_index == 0)//左边
        {
            daan_index = UnityEngine.Random.Range(0, 6);
            // Picking the minuend i from daan_index up to 5 keeps j non-negative and makes i - j
            // equal the answer; daan_index 3 with i 5 gives "5-2=".
            int i = UnityEngine.Random.Range(daan_index, 6);
            int j = i - daan_index;
            left_qiuqian.GetChild(0).GetComponent<Text>().text = i.ToString() + "-" + j.ToString() + "=";
            List<int> other_values = new List<int>();
            for (int i1 = 0; i1 < 6; i1++)
            {
                other_values.Add(i1);
            }
            // Removing the answer and taking the first shuffled value gives the other side an
            // equation with a different result, built the same way.
            other_values.Remove(daan_index);
            List<int> shuffled_values = other_values.OrderBy(r => UnityEngine.Random.value).ToList();
            int other_i = UnityEngine.Random.Range(shuffled_values[0], 6);
            int other_j = other_i - shuffled_values[0];
            right_qiuqian.GetChild(0).GetComponent<Text>().text = other_i.ToString() + "-" + other_j.ToString() + "=";

        }
        else//右边
        {
            daan_index = UnityEngine.Random.Range(0, 6);
            int i = UnityEngine.Random.Range(daan_index, 6);
            int j = i - daan_index;
            right_qiuqian.GetChild(0).GetComponent<Text>().text = i.ToString() + "-" + j.ToString() + "=";
            List<int> other_values = new List<int>();
            for (int i1 = 0; i1 < 6; i1++)
            {
                other_values.Add(i1);
            }
            other_values.Remove(daan_index);
            List<int> shuffled_values = other_values.OrderBy(r => UnityEngine.Random.value).ToList();
            int other_i = UnityEngine.Random.Range(shuffled_values[0], 6);
            int other_j = other_i - shuffled_values[0];
            left_qiuqian.GetChild(0).GetComponent<Text>().text = other_i.ToString() + "-" + other_j.ToString() + "=";
        }
        // Resets the scene for a new question: left_Ma and right_Ma hidden, drag_Ma and the labels
        // shown, and both "seat" animator values back to 0.
        left_Ma.SetActive(false);
        right_Ma.SetActive(false);
        drag_Ma.SetActive(true);
        daan_Text.gameObject.SetActive(true);
        left_qiuqian.GetChild(0).gameObject.SetActive(true);
        right_qiuqian.GetChild(0).gameObject.SetActive(true);
        left_Ma.transform.GetChild(0).GetComponent<Animator>().SetInteger("seat", 0);
        right_Ma.transform.GetChild(0).GetComponent<Animator>().SetInteger("seat", 0);
        false_click = 0;

    }
    public void InitView()
    {
        zhezhaoPanel.SetActive(true);
        ma_ui_Drag.GetChild(0).GetComponent<Text>().text = daan_index.ToString();
        daan_Text.text = daan_index.ToString();
        qipao_UI.transform.GetChild(0).GetComponent<Text>().text = daan_index.ToString();
        Navigator.Register("progressbar").Do("DoShowStar", ti_index);
    }
    /// <summary>
    /// WaitForSeconds(0) defers the rest to a later frame; the 1 s wait lets the clip start before
    /// zhezhaoPanel hides and the cursor is enabled at shou_pos_list[0].
    /// </summary>
    IEnumerator DelayQiPao()
    {
        yield return new WaitForSeconds(0);
        qipao_UI.SetActive(true);
        _audio.clip = _clip_ber;
        _audio.Play();
        yield return new WaitForSeconds(1f);
        zhezhaoPanel.SetActive(false);
        rowMajorNavi.enabled = true;
        rowMajorNavi.SetPos(shou_pos_list[0]);
    }

    /// <summary>
    /// Ignored while a feedback coroutine runs; otherwise it records both equations and the answer
    /// with Y, then starts DoTrue.
    /// </summary>
    public void HaveTrue()
    {
        if (coroutine_lock)
        {
            return;
        }
        answer_list.Add("{(" + left_qiuqian.GetChild(0).GetComponent<Text>().text + "," + right_qiuqian.GetChild(0).GetComponent<Text>().text + ")," + daan_index.ToString() + ",Y}");
        StartCoroutine(DoTrue());
    }
    public void HaveFalse()
    {
        if (coroutine_lock)
        {
            return;
        }
        answer_list.Add("{(" + left_qiuqian.GetChild(0).GetComponent<Text>().text + "," + right_qiuqian.GetChild(0).GetComponent<Text>().text + ")," + daan_index.ToString() + ",N}");
        StartCoroutine(DoFalse());
    }

    /// <summary>
    /// zhezhaoPanel is raised first; after 0.4 s the item and labels are hidden, and the Ma object
    /// on the correct side is shown with "seat" set to 56.
    /// </summary>
    IEnumerator DoTrue()
    {
        coroutine_lock = true;
        zhezhaoPanel.SetActive(true);
        yield return new WaitForSeconds(0.4f);
        rowMajorNavi.enabled = false;
        _audio.clip = _clip_good;
        _audio.Play();
        drag_Ma.SetActive(false);
        daan_Text.gameObject.SetActive(false);
        left_qiuqian.GetChild(0).gameObject.SetActive(false);
        right_qiuqian.GetChild(0).gameObject.SetActive(false);
        qipao_UI.SetActive(false);
        if (random_index == 0)//左边
        {
            left_Ma.SetActive(true);
            left_Ma.transform.GetChild(0).GetComponent<Animator>().SetInteger("seat", 56);
        }
        else
        {
            right_Ma.SetActive(true);
            right_Ma.transform.GetChild(0).GetComponent<Animator>().SetInteger("seat", 56);
        }
        yield return new WaitForSeconds(1f);
        _audio.clip = _clip_zuo;
        _audio.Play();
        drag_Ma.transform.GetChild(0).GetComponent<Animator>().SetTrigger("true");
        Debug.LogError(ti_index + "--前");
        yield return new WaitForSeconds(3f);
        ti_index++;

        Debug.LogError(ti_index + "--后");
        // Questions 0 to 4 are played; once ti_index reaches 5 the answer dialog runs, and its
        // callback goes on to the next step after one second.
        if (ti_index < 5)
        {
            InitData();
            InitView();
            StartCoroutine(DelayQiPao());
        }
        else
        {
            Navigator.Do("answer", () =>
            {
                StartCoroutine(DelayNext());
            });
        }
        // The lock is released only after the next question has started, so choices made during
        // the 4.4 s of feedback are dropped.
        coroutine_lock = false;
    }
    IEnumerator DelayNext()
    {
        yield return new WaitForSeconds(1f);
        Navigator.Next();
    }
    /// <summary>
    /// Counts the miss, plays the bad clip and then the retry clip with drag_Ma's "false" trigger,
    /// and after 3 s in all lowers zhezhaoPanel and re-enables navigation.
    /// </summary>
    IEnumerator DoFalse()
    {
        coroutine_lock = true;
        false_click++;
        zhezhaoPanel.SetActive(true);
        yield return new WaitForSeconds(0f);
        _audio.clip = _clip_bad;
        _audio.Play();
        yield return new WaitForSeconds(1f);
        _audio.clip = _clip_zaishishi;
        _audio.Play();
        drag_Ma.transform.GetChild(0).GetComponent<Animator>().SetTrigger("false");
        yield return new WaitForSeconds(2f);
        // From the fourth wrong answer on, an error dialog is shown first, and the controls come
        // back only in its callback.
        if (false_click > 3)
        {
            Navigator.Do("error", () =>
            {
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
        coroutine_lock = false;
    }
    /// <summary>
    /// StopAllCoroutines can abort DoTrue or DoFalse before they clear coroutine_lock, so the lock
    /// is cleared here before the round restarts from question 0.
    /// </summary>
    public void AgainBtnClick()
    {
        replay_count += 1;
        Navigator.Register("progressbar").Do("DoClearAll");
        StopAllCoroutines();
        coroutine_lock = false;
        ti_index = 0;
        InitData();
        InitView();
        StartCoroutine(DelayQiPao());
    }
    /// <summary>
    /// Waits 2 s, then hides zhezhaoPanel.
    /// </summary>
    IEnumerator DelayAudioAgain()
    {
        yield return new WaitForSeconds(2f);
        zhezhaoPanel.SetActive(false);
    }
    /// <summary>
    /// Disables navigation before judging, then compares the clicked object's name with the side
    /// chosen by random_index.
    /// </summary>
    public void BtnClick(GameObject _obj)
    {
        rowMajorNavi.enabled = false;
        if (random_index == 0)
        {
            if (_obj.name == "left_qiuqian")
            {
                HaveTrue();
            }
            else
            {
                HaveFalse();
            }
        }
        else
        {
            if (_obj.name == "right_qiuqian")
            {
                HaveTrue();
            }
            else
            {
                HaveFalse();
            }
        }
    }
    /// <summary>
    /// Moves in world space with InQuad easing over _time seconds, played once.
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
