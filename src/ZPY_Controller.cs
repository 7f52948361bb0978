/*
 * Runs a five-round number-sequence exercise. Each round takes three consecutive numbers, shows
 * the middle one, and asks the player to fill the two missing ends from four shuffled option
 * cards. InitData picks the numbers and options, InitView spawns digit prefabs that follow the
 * given slot and the option cards, and DelayChuTi hands control to the cursor navigator. BtnClick
 * places picked cards into the left blank and then the right one. Once both are filled,
 * EnsureBtnClick checks the card names, logs an entry in answer_list and runs DoTrue or DoFalse.
 * DoTrue moves on through NextBtnClick, which also logs the round time into sequence_list.
 */
using DG.Tweening;
using OTTUtils_1_0;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using FenlaBex;

public class ZPY_Controller : MonoBehaviour
{
    /// <summary>
    /// Question mode: 0 hides the middle number and 1 hides both ends. InitData sets it to 1.
    /// </summary>
    public int shuangOrdan_index = 0;

    /// <summary>
    /// Round counter. The game ends once DoTrue raises it to 5.
    /// </summary>
    public int ti_index = 0;
    /// <summary>
    /// 0 until the left blank is filled, then 1. It decides which blank BtnClick fills.
    /// </summary>
    public int click_index = 0;

    /// <summary>
    /// Digit prefabs indexed by number minus one, so numbers 1 to 10 need ten entries.
    /// </summary>
    public List<GameObject> _shuzi_obj_list = new List<GameObject>();
    /// <summary>
    /// The three consecutive numbers of the current question.
    /// </summary>
    public List<int> tigan_index_list = new List<int>();
    /// <summary>
    /// The four option numbers in shuffled order. Index i matches option holder i and the i-th
    /// spawned option digit.
    /// </summary>
    public List<int> xuanxiang_index_list = new List<int>();
    public List<int> random_index_list_Now = new List<int>();

    public AudioSource _audio;
    public AudioClip _clip_kecha;
    public AudioClip _clip_good;
    public AudioClip _clip_bad;
    public AudioClip _clip_didi;
    public AudioClip _clip_zaishishi;
    public AudioClip _clip_nizhenbang;
    public AudioClip _clip_ber;
    public AudioClip _clip_da;


    public List<AudioClip> _clip_bad_list = new List<AudioClip>();
    /// <summary>
    /// One record per checked answer, in the format built by EnsureBtnClick.
    /// </summary>
    public List<string> answer_list = new List<string>();
    /// <summary>
    /// Per-round play times as strings with two decimals, added by NextBtnClick.
    /// </summary>
    public List<string> sequence_list = new List<string>();
    public List<Transform> shou_pos_list = new List<Transform>();

    public Transform yinying_Group;
    public Transform xuanxiang_Group;
    public GameObject ensureBtn;
    public GameObject nextBtn;

    public GameObject texiao;

    public Transform shuzi_yinying_Parent;
    public Transform shuzi_xuanxiang_Parent;

    public Transform guangbiao_Group;

    public JinDuTiao_Controller jindulanController;
    // Start is called before the first frame update
    private void Start()
    {
        // Builds the first question at once. The dialog_ok callback later starts DelayChuTi to
        // open input.
        Navigator.Do("AttachCursorNavi", rowMajorNavi);

        InitData();
        InitView();

        Navigator.Set("dialog_ok", new System.Action(() => StartCoroutine(DelayChuTi())));
    }

    public GameObject zhezhaoPanel;

    public int replay_count = 0;

    public bool isPlayTime = false;
    public float play_time;

    public MultiInputHelper multiInputHelper;
    public RowMajorNavi rowMajorNavi;

    public Transform shou_image_new;


    // Update is called once per frame
    private void Update()
    {
        // Accumulates round time only while isPlayTime is set. NextBtnClick reads and resets it.
        if (isPlayTime)
        {
            play_time += Time.deltaTime;
        }
    }

    public bool OnStart()
    {
        return true;
    }

    /// <summary>
    /// Opens input for a question after 0.3 seconds. It clears the miss count and click position,
    /// highlights the left blank, unmasks input and places the cursor at the first hand position.
    /// </summary>
    IEnumerator DelayChuTi()
    {
        false_click = 0;
        click_index = 0;
        yield return new WaitForSeconds(0.3f);
        GuangbiaoShow(0);

        zhezhaoPanel.SetActive(false);

        rowMajorNavi.enabled = true;
        rowMajorNavi.SetPos(shou_pos_list[0]);
    }

    public void InitData()
    {
        tigan_index_list.Clear();
        xuanxiang_index_list.Clear();

        // The int overload of Random.Range excludes 9, so the start is 1 to 8 and all three
        // numbers stay within 1 to 10. For example, 4 gives 4, 5, 6.
        int begin_shu = UnityEngine.Random.Range(1, 9);

        for (int i = begin_shu; i < begin_shu + 3; i++)
        {
            tigan_index_list.Add(i);
        }

        // The mode is fixed to 1 here, so InitData always builds the missing-ends options.
        shuangOrdan_index = 1;

        if (shuangOrdan_index == 0)
        {
            // Middle-missing options: three distractors from 1 to 10 without the middle number,
            // plus the middle number itself, shuffled.
            List<int> shuzi_list = new List<int>();
            for (int i = 1; i < 11; i++)
            {
                shuzi_list.Add(i);
            }
            shuzi_list.Remove(tigan_index_list[1]);
            List<int> _list_Random = shuzi_list.OrderBy(r => UnityEngine.Random.value).ToList();

            List<int> _list_Random_Add = new List<int>();

            for (int i = 0; i < 3; i++)
            {
                _list_Random_Add.Add(_list_Random[i]);
            }
            _list_Random_Add.Add(tigan_index_list[1]);

            xuanxiang_index_list = _list_Random_Add.OrderBy(r => UnityEngine.Random.value).ToList();
        }
        else
        {
            // Missing-ends options: drop the first and last numbers from 1 to 10, take two random
            // distractors, add both answers and shuffle. With 4, 5, 6 this could give [9, 4, 2,
            // 6]. The shown middle number 5 can itself be a distractor.
            List<int> shuzi_list = new List<int>();
            for (int i = 1; i < 11; i++)
            {
                shuzi_list.Add(i);
            }
            shuzi_list.Remove(tigan_index_list[0]);
            shuzi_list.Remove(tigan_index_list[2]);
            List<int> _list_Random = shuzi_list.OrderBy(r => UnityEngine.Random.value).ToList();

            List<int> _list_Random_Add = new List<int>();

            for (int i = 0; i < 2; i++)
            {
                _list_Random_Add.Add(_list_Random[i]);
            }
            _list_Random_Add.Add(tigan_index_list[0]);
            _list_Random_Add.Add(tigan_index_list[2]);

            xuanxiang_index_list = _list_Random_Add.OrderBy(r => UnityEngine.Random.value).ToList();
        }
    }

    public void InitView()
    {
        // Turns every blank's collider back on before the mode decides which one to disable again.
        for (int i = 0; i < 3; i++)
        {
            yinying_Group.GetChild(i).GetChild(0).GetComponent<BoxCollider>().enabled = true;
        }
        // Removes the previous question's digits. Destroy is deferred to the end of the frame, so
        // childCount stays fixed during this loop and every index is valid.
        for (int i = 0; i < shuzi_yinying_Parent.childCount; i++)
        {
            Destroy(shuzi_yinying_Parent.GetChild(i).gameObject);
        }

        for (int i = 0; i < shuzi_xuanxiang_Parent.childCount; i++)
        {
            Destroy(shuzi_xuanxiang_Parent.GetChild(i).gameObject);
        }

        // Each empty option holder takes back a card still sitting in a blank, meaning a blank
        // whose card holder has one child. This fills all four holders again before they are
        // relabeled.
        for (int i = 0; i < 4; i++)
        {
            if (xuanxiang_Group.GetChild(i).childCount == 0)
            {
                for (int j = 0; j < 3; j++)
                {
                    if (yinying_Group.GetChild(j).GetChild(0).childCount == 1)
                    {
                        yinying_Group.GetChild(j).GetChild(0).GetChild(0).SetParent(xuanxiang_Group.GetChild(i), false);
                        break;
                    }
                }
            }
        }

        if (shuangOrdan_index == 0)
        {
            // Given digits follow their shown slots 1.33 units below them, and the prefab index is
            // the number minus one.
            GameObject _shuzi1 = Instantiate(_shuzi_obj_list[tigan_index_list[0] - 1]);
            _shuzi1.transform.SetParent(shuzi_yinying_Parent, false);
            _shuzi1.GetComponent<Follower>().target = yinying_Group.GetChild(0).GetChild(0).gameObject;
            _shuzi1.GetComponent<Follower>().offset = new Vector3(0, -1.33f, 0);

            GameObject _shuzi2 = Instantiate(_shuzi_obj_list[tigan_index_list[2] - 1]);
            _shuzi2.transform.SetParent(shuzi_yinying_Parent, false);
            _shuzi2.GetComponent<Follower>().target = yinying_Group.GetChild(2).GetChild(0).gameObject;
            _shuzi2.GetComponent<Follower>().offset = new Vector3(0, -1.33f, 0);

            yinying_Group.GetChild(0).GetChild(0).GetComponent<BoxCollider>().enabled = false;
            yinying_Group.GetChild(2).GetChild(0).GetComponent<BoxCollider>().enabled = false;
        }
        else
        {
            GameObject _shuzi1 = Instantiate(_shuzi_obj_list[tigan_index_list[1] - 1]);
            _shuzi1.transform.SetParent(shuzi_yinying_Parent, false);
            _shuzi1.GetComponent<Follower>().target = yinying_Group.GetChild(1).GetChild(0).gameObject;
            _shuzi1.GetComponent<Follower>().offset = new Vector3(0, -1.33f, 0);

            // Turns off the collider of the shown middle slot so it cannot be picked as a target.
            yinying_Group.GetChild(1).GetChild(0).GetComponent<BoxCollider>().enabled = false;
        }

        // Spawns one digit per option and renames the option card to its number. EnsureBtnClick
        // and DoTrue read these names as the chosen numbers.
        for (int i = 0; i < 4; i++)
        {
            GameObject _shuzi0 = Instantiate(_shuzi_obj_list[xuanxiang_index_list[i] - 1]);
            _shuzi0.transform.SetParent(shuzi_xuanxiang_Parent, false);
            _shuzi0.transform.GetComponent<Follower>().target = xuanxiang_Group.GetChild(i).GetChild(0).gameObject;
            _shuzi0.GetComponent<Follower>().offset = new Vector3(0, -1.33f, 0);

            xuanxiang_Group.GetChild(i).GetChild(0).name = xuanxiang_index_list[i].ToString();
        }

        jindulanController.DoShowStar(ti_index);
    }


    /// <summary>
    /// Highlights one of the two blank markers: 0 for the left blank, 1 for the right.
    /// </summary>
    public void GuangbiaoShow(int _index)
    {
        for (int i = 0; i < 2; i++)
        {
            guangbiao_Group.GetChild(i).GetChild(0).gameObject.SetActive(false);
        }
        guangbiao_Group.GetChild(_index).GetChild(0).gameObject.SetActive(true);
    }

    /// <summary>
    /// Checks the filled blanks by comparing card names with the hidden numbers, and appends a
    /// record to answer_list. Example: with numbers 4, 5, 6 and cards 4 and 7 placed, it logs
    /// {(?,5,?),(4,7),N)} and runs DoFalse.
    /// </summary>
    public void EnsureBtnClick()
    {
        zhezhaoPanel.SetActive(true);
        ensureBtn.SetActive(false);

        if (shuangOrdan_index == 0)
        {
            if (yinying_Group.GetChild(1).GetChild(0).GetChild(0).name == tigan_index_list[1].ToString())
            {
                answer_list.Add("{(" + tigan_index_list[0].ToString() + ",?," + tigan_index_list[2].ToString()
                    + "),(" + yinying_Group.GetChild(1).GetChild(0).GetChild(0).name + "),Y)}");
                StartCoroutine(DoTrue());
            }
            else
            {
                answer_list.Add("{(" + tigan_index_list[0].ToString() + ",?," + tigan_index_list[2].ToString()
                    + "),(" + yinying_Group.GetChild(1).GetChild(0).GetChild(0).name + "),N)}");
                StartCoroutine(DoFalse());
            }
        }
        else
        {
            // Both ends must match. Any other outcome falls through to the N record below.
            if (yinying_Group.GetChild(0).GetChild(0).GetChild(0).name == tigan_index_list[0].ToString())
            {
                if (yinying_Group.GetChild(2).GetChild(0).GetChild(0).name == tigan_index_list[2].ToString())
                {
                    answer_list.Add("{(?," + tigan_index_list[1].ToString() + ",?),(" +
                        yinying_Group.GetChild(0).GetChild(0).GetChild(0).name +
                         "," + yinying_Group.GetChild(2).GetChild(0).GetChild(0).name +
                       "),Y)}");
                    StartCoroutine(DoTrue());
                    return;
                }
            }
            answer_list.Add("{(?," + tigan_index_list[1].ToString() + ",?),(" +
                    yinying_Group.GetChild(0).GetChild(0).GetChild(0).name +
                     "," + yinying_Group.GetChild(2).GetChild(0).GetChild(0).name +
                   "),N)}");
            StartCoroutine(DoFalse());
        }
    }

    /// <summary>
    /// Success sequence: plays the praise clip with the effect shown, and sets the dui flag on
    /// every given digit and on each option digit whose number was placed. It resets those flags
    /// after two seconds, then starts the next round, or after the fifth hands DelayNext to the
    /// answer step of Navigator.
    /// </summary>
    IEnumerator DoTrue()
    {
        yield return new WaitForSeconds(0.4f);

        rowMajorNavi.enabled = false;

        zhezhaoPanel.SetActive(true);

        _audio.clip = _clip_good;
        _audio.Play();
        texiao.SetActive(true);

        yield return new WaitForSeconds(1f);
        for (int i = 0; i < shuzi_yinying_Parent.childCount; i++)
        {
            shuzi_yinying_Parent.GetChild(i).GetComponent<Animator>().SetBool("dui", true);
        }

        if (shuangOrdan_index == 0)
        {
            for (int i = 0; i < xuanxiang_index_list.Count; i++)
            {
                // Option digits are found by list position. This relies on shuzi_xuanxiang_Parent
                // holding them in the same order as xuanxiang_index_list.
                if (xuanxiang_index_list[i] == int.Parse(yinying_Group.GetChild(1).GetChild(0).GetChild(0).name))
                {
                    shuzi_xuanxiang_Parent.GetChild(i).GetComponent<Animator>().SetBool("dui", true);
                }
            }
        }
        else
        {
            for (int i = 0; i < xuanxiang_index_list.Count; i++)
            {
                if (xuanxiang_index_list[i] == int.Parse(yinying_Group.GetChild(0).GetChild(0).GetChild(0).name))
                {
                    shuzi_xuanxiang_Parent.GetChild(i).GetComponent<Animator>().SetBool("dui", true);
                }
                if (xuanxiang_index_list[i] == int.Parse(yinying_Group.GetChild(2).GetChild(0).GetChild(0).name))
                {
                    shuzi_xuanxiang_Parent.GetChild(i).GetComponent<Animator>().SetBool("dui", true);
                }
            }
        }

        _audio.clip = _clip_nizhenbang;
        _audio.Play();

        yield return new WaitForSeconds(2f);

        for (int i = 0; i < shuzi_yinying_Parent.childCount; i++)
        {
            shuzi_yinying_Parent.GetChild(i).GetComponent<Animator>().SetBool("dui", false);
        }

        if (shuangOrdan_index == 0)
        {
            for (int i = 0; i < xuanxiang_index_list.Count; i++)
            {
                if (xuanxiang_index_list[i] == int.Parse(yinying_Group.GetChild(1).GetChild(0).GetChild(0).name))
                {
                    shuzi_xuanxiang_Parent.GetChild(i).GetComponent<Animator>().SetBool("dui", false);
                }
            }
        }
        else
        {
            for (int i = 0; i < xuanxiang_index_list.Count; i++)
            {
                if (xuanxiang_index_list[i] == int.Parse(yinying_Group.GetChild(0).GetChild(0).GetChild(0).name))
                {
                    shuzi_xuanxiang_Parent.GetChild(i).GetComponent<Animator>().SetBool("dui", false);
                }
                if (xuanxiang_index_list[i] == int.Parse(yinying_Group.GetChild(2).GetChild(0).GetChild(0).name))
                {
                    shuzi_xuanxiang_Parent.GetChild(i).GetComponent<Animator>().SetBool("dui", false);
                }
            }
        }


        yield return new WaitForSeconds(1f);

        texiao.SetActive(false);

        // ti_index runs from 0 to 4, so five questions are played.
        ti_index++;
        if (ti_index < 5)
        {
            NextBtnClick();
            // NextBtnClick stops the timer while logging the round, so the timer is restarted
            // here.
            isPlayTime = true;
        }
        else
        {
            Navigator.Do("answer", new Action(() => StartCoroutine(DelayNext())));
        }
    }
    IEnumerator DelayNext()
    {
        yield return new WaitForSeconds(1f);
        Navigator.Next();
    }

    public int false_click=0;
    /// <summary>
    /// Failure sequence: counts the miss, plays two clips a second apart, then reopens input and
    /// rebuilds the view of the same question. InitData is not called, so the numbers and options
    /// stay the same while placed cards go back to their holders.
    /// </summary>
    IEnumerator DoFalse()
    {
        false_click++;
        yield return new WaitForSeconds(0.4f);

        _audio.clip = _clip_bad;
        _audio.Play();

        yield return new WaitForSeconds(1f);

        _audio.clip = _clip_zaishishi;
        _audio.Play();

        yield return new WaitForSeconds(1f);

        zhezhaoPanel.SetActive(false);
        rowMajorNavi.enabled = true;

        InitView();
        click_index = 0;
        GuangbiaoShow(0);
    }

    /// <summary>
    /// Restarts from the first question with a fresh one. It stops any running sequence and clears
    /// the progress stars first.
    /// </summary>
    public void AgainBtnClick()
    {
        replay_count++;
        StopAllCoroutines();
        jindulanController.DoClearAll();
        ti_index = 0;
        InitData();
        InitView();
        StartCoroutine(DelayChuTi());
    }
    /// <summary>
    /// Ends timing for the current round. It stores play_time with two decimals, for example
    /// 12.3456 seconds as 12.35, resets it, then builds and opens a new question.
    /// </summary>
    public void NextBtnClick()
    {
        isPlayTime = false;
        sequence_list.Add(play_time.ToString("0.00"));
        play_time = 0f;
        click_index = 0;
        nextBtn.SetActive(false);

        InitData();
        InitView();
        StartCoroutine(DelayChuTi());
    }
    /// <summary>
    /// Handles a picked option card. The first pick goes to the left blank and moves the highlight
    /// to the right one. The next pick goes to the right blank, clears the highlights and stops
    /// cursor navigation.
    /// </summary>
    public void BtnClick(GameObject _obj)
    {
        _audio.clip = _clip_kecha;
        _audio.Play();

        if (click_index == 0)
        {
            _obj.transform.SetParent(yinying_Group.GetChild(0).GetChild(0), false);
            click_index++;
            GuangbiaoShow(1);
        }
        else
        {
            _obj.transform.SetParent(yinying_Group.GetChild(2).GetChild(0), false);
            for (int i = 0; i < 2; i++)
            {
                guangbiao_Group.GetChild(i).GetChild(0).gameObject.SetActive(false);
            }
            rowMajorNavi.enabled = false;
        }

        // Both blank holders carry a card only after two picks, and that triggers the check.
        if (yinying_Group.GetChild(0).GetChild(0).childCount == 1 && yinying_Group.GetChild(2).GetChild(0).childCount == 1)
        {
            EnsureBtnClick();
        }
    }
}
