/*
 * Runs a five-round fill-in game on a six-slot wheel. Each round shows six consecutive sprites
 * from _sprite_list, blanks three slots at random, and offers those three sprites in shuffled
 * order as drag items. InitData and InitView build a round, and DelayChuTi highlights the first
 * blank and hands control to the row-major cursor. BtnClick then moves each picked item into the
 * blanks in a fixed random order. Once all three holders are empty the sprites are compared:
 * DoTrue spins the wheel and advances ti_index, while DoFalse returns the items for a retry.
 * lun_index, random_keng_list_Now and _sprite_list_Now are shared by all of these steps.
 */
using DG.Tweening;
using OTTUtils_1_0;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SJFC_Controller : MonoBehaviour
{
    /// <summary>
    /// Round counter. DoTrue increments it and ends the game once it reaches 5, and AgainBtnClick
    /// resets it to 0.
    /// </summary>
    public int ti_index;
    /// <summary>
    /// Which of the three blanks gets the next item, from 0 to 2. It indexes random_keng_list_Now,
    /// and DelayChuTi and DoFalse reset it to 0.
    /// </summary>
    public int lun_index;

    public List<Sprite> _sprite_list = new List<Sprite>();
    /// <summary>
    /// Six consecutive indices into _sprite_list, one for each wheel slot.
    /// </summary>
    public List<int> random_index_list_Now = new List<int>();
    /// <summary>
    /// A permutation of the slot numbers 0 to 5. Its first three entries are the blanked slots, in
    /// the order BtnClick fills them.
    /// </summary>
    public List<int> random_keng_list_Now = new List<int>();
    /// <summary>
    /// Sprites of the three blanked slots in shuffled order, one per drag holder. DoFalse reapplies
    /// them from here.
    /// </summary>
    public List<Sprite> _sprite_list_Now = new List<Sprite>();
    public List<string> sequence_list = new List<string>();

    public List<Transform> shou_pos_list = new List<Transform>();

    public AudioSource _audio;
    public AudioClip _clip_kecha;
    public AudioClip _clip_good;
    public AudioClip _clip_bad;
    public AudioClip _clip_didi;
    public AudioClip _clip_ber;
    public AudioClip _clip_nizhenbang;
    public AudioClip _clip_zaishishi;
    public AudioClip _clip_fengchezhuan;
    public AudioClip _clip_da;

    public Animator _lunzi_anim;

    public GameObject guangquan;
    public Transform drag_Group;
    public Transform motianlun_Group;
    public Transform guangbiao_Group;

    public GameObject zhezhaoPanel;

    public JinDuTiao_Controller jindulanController;

    public int replay_count = 0;

    public bool isPlayTime = false;
    public float play_time;

    public MultiInputHelper multiInputHelper;
    public RowMajorNavi rowMajorNavi;

    public Transform shou_image_new;
    /// <summary>
    /// Hooks up the cursor navigator, keeps it off until the intro dialog is confirmed, and builds
    /// the first round. The dialog_ok callback starts DelayChuTi, which turns navigation back on.
    /// </summary>
    private void Start()
    {
        Navigator.Do("AttachCursorNavi", rowMajorNavi);
        rowMajorNavi.enabled = false;
        rowMajorNavi.HideCursor(0f);

        InitData();
        InitView();
        Navigator.Set("dialog_ok", new System.Action(() =>
        {
            rowMajorNavi.enabled = false;
            StartCoroutine(DelayChuTi());
        }));
    }
    public int false_click = 0;
    private void Update()
    {
        
    }

    /// <summary>
    /// Shows guangquan, sets the timing flag and always reports success.
    /// </summary>
    public bool OnStart()
    {
        guangquan.SetActive(true);
        isPlayTime = true;
        return true;
    }

    public void InitData()
    {
        //把灯勾拿回去
        for (int i = 0; i < 3; i++)
        {
            // Each empty drag holder takes back the second child of the first wheel slot that has
            // two children, which is an item placed earlier. This must run before the holders'
            // images are hidden below, because GetChild(0) on an empty holder would throw.
            if (drag_Group.GetChild(i).childCount == 0)
            {
                for (int j = 0; j < 6; j++)
                {
                    if (motianlun_Group.GetChild(j).GetChild(0).childCount == 2)
                    {
                        motianlun_Group.GetChild(j).GetChild(0).GetChild(1).SetParent(drag_Group.GetChild(i), false);
                        break;
                    }
                }
            }
        }

        for (int i = 0; i < 3; i++)
        {
            drag_Group.GetChild(i).GetChild(0).gameObject.SetActive(false);
        }

        random_index_list_Now.Clear();
        random_keng_list_Now.Clear();
        motianlun_Group.gameObject.SetActive(true);
        _lunzi_anim.SetBool("zhuan", false);

        // The int overload of Random.Range excludes the maximum, so the start is 0 to 14 and the
        // six indices reach at most 19. _sprite_list therefore needs at least 20 sprites. Example:
        // a start of 7 gives 7, 8, 9, 10, 11, 12.
        int begin_radom = UnityEngine.Random.Range(0, 15);
        for (int i = begin_radom; i < begin_radom + 6; i++)
        {
            random_index_list_Now.Add(i);
        }
        
        List<int> keng_list = new List<int>();
        for (int i = 0; i < 6; i++)
        {
            keng_list.Add(i);
        }
        // Shuffles 0 to 5 by sorting on a random key. For example, [4, 0, 2, 5, 1, 3] blanks slots
        // 4, 0 and 2.
        random_keng_list_Now = keng_list.OrderBy(r => UnityEngine.Random.value).ToList();
    }

    public void InitView()
    {
        for (int i = 0; i < 6; i++)
        {
            motianlun_Group.GetChild(i).GetChild(0).GetChild(0).GetComponent<Image>().sprite = _sprite_list[random_index_list_Now[i]];
        }

        for (int i = 0; i < 6; i++)
        {
            motianlun_Group.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(true);
        }
        // Hides the original image in the first three shuffled slots. The sprite stays assigned,
        // and BtnClick later compares against it.
        for (int i = 0; i < 3; i++)
        {
            motianlun_Group.GetChild(random_keng_list_Now[i]).GetChild(0).GetChild(0).gameObject.SetActive(false);
        }

        _sprite_list_Now.Clear();
        // Collects the hidden slots' sprites and shuffles them, so holder order gives no hint.
        // With the example above, sprites 11, 7 and 9 go to the three holders in random order.
        List<Sprite> _sprite_list_kon = new List<Sprite>();
        for (int i = 0; i < 3; i++)
        {
            _sprite_list_kon.Add(_sprite_list[random_index_list_Now[random_keng_list_Now[i]]]);
        }
        _sprite_list_Now = _sprite_list_kon.OrderBy(r => UnityEngine.Random.value).ToList();

        for (int i = 0; i < 3; i++)
        {
            drag_Group.GetChild(i).GetChild(0).GetComponent<Image>().sprite = _sprite_list_Now[i];
            drag_Group.GetChild(i).GetChild(0).gameObject.SetActive(true);
        }

        // Lights the progress star for the current round and lifts the input mask.
        jindulanController.DoShowStar(ti_index);
        zhezhaoPanel.SetActive(false);
    }

    /// <summary>
    /// Highlights only the cursor marker over the blank that will be filled next. lun_index must be
    /// below 3 here, which BtnClick checks before calling.
    /// </summary>
    public void GuangBiaoShow()
    {
        for (int i = 0; i < 6; i++)
        {
            guangbiao_Group.GetChild(i).GetChild(0).gameObject.SetActive(false);
        }
        for (int i = 0; i < 3; i++)
        {
            guangbiao_Group.GetChild(random_keng_list_Now[lun_index]).GetChild(0).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Starts a round's input phase after a 0.3-second pause. It resets the miss count and fill
    /// position, highlights the first blank, unmasks input and puts the cursor on the first hand
    /// position.
    /// </summary>
    IEnumerator DelayChuTi()
    {
        false_click = 0;
        lun_index = 0;
        yield return new WaitForSeconds(0.3f);

        GuangBiaoShow();

        zhezhaoPanel.SetActive(false);

        rowMajorNavi.enabled = true;
        rowMajorNavi.SetPos(shou_pos_list[0]);
    }

    public void HaveTrue()
    {
        StartCoroutine(DoTrue());
    }

    public void HaveFalse()
    {
        StartCoroutine(DoFalse());
    }

    /// <summary>
    /// Success sequence: masks input, plays the praise clip, hides the slot group and sets the
    /// wheel animator's zhuan flag. It then waits five seconds and builds the next round, or after
    /// round five passes DelayNext to the answer step of Navigator.
    /// </summary>
    IEnumerator DoTrue()
    {
        zhezhaoPanel.SetActive(true);

        yield return new WaitForSeconds(0.4f);

        rowMajorNavi.enabled = false;

        zhezhaoPanel.SetActive(true);

        _audio.clip = _clip_good;
        _audio.Play();

        yield return new WaitForSeconds(1f);

        motianlun_Group.gameObject.SetActive(false);

        _lunzi_anim.SetBool("zhuan", true);

        _audio.clip = _clip_fengchezhuan;
        _audio.Play();

        yield return new WaitForSeconds(4f);

        yield return new WaitForSeconds(1f);

        ti_index++;
        // ti_index runs from 0 to 4, so five rounds are played.
        if (ti_index < 5)
        {
            InitData();
            InitView();
            StartCoroutine(DelayChuTi());
        }
        else
        {
            Navigator.Do("answer", new Action(() =>
            {
                StartCoroutine(DelayNext());
            }));
        }
    }

    IEnumerator DelayNext()
    {
        yield return new WaitForSeconds(1f);
        Navigator.Next();
    }

    /// <summary>
    /// Failure sequence: counts the miss and plays two clips a second apart. It then returns the
    /// items so the same round can be tried again.
    /// </summary>
    IEnumerator DoFalse()
    {
        false_click++;
        zhezhaoPanel.SetActive(true);

        yield return new WaitForSeconds(0f);

        _audio.clip = _clip_bad;
        _audio.Play();

        yield return new WaitForSeconds(1f);

        _audio.clip = _clip_zaishishi;
        _audio.Play();

        yield return new WaitForSeconds(1f);

        // Same return pass as in InitData: each empty holder takes the item from the first wheel
        // slot holding two children. An item can land in a different holder from the one it left,
        // so the sprites are reassigned by holder position next.
        for (int i = 0; i < 3; i++)
        {
            if (drag_Group.GetChild(i).childCount == 0)
            {
                for (int j = 0; j < 6; j++)
                {
                    if (motianlun_Group.GetChild(j).GetChild(0).childCount == 2)
                    {
                        motianlun_Group.GetChild(j).GetChild(0).GetChild(1).SetParent(drag_Group.GetChild(i), false);
                        break;
                    }
                }
            }
        }

        for (int i = 0; i < 3; i++)
        {
            drag_Group.GetChild(i).GetChild(0).GetComponent<Image>().sprite = _sprite_list_Now[i];
        }

        // Hides the blanks' original images again and turns each slot's own Image back on.
        for (int i = 0; i < 3; i++)
        {
            motianlun_Group.GetChild(random_keng_list_Now[i]).GetChild(0).GetChild(0).gameObject.SetActive(false);
            motianlun_Group.GetChild(random_keng_list_Now[i]).GetChild(0).GetComponent<Image>().enabled = true;
        }

        zhezhaoPanel.SetActive(false);
        // Filling restarts at the first blank, matching the highlight.
        lun_index = 0;
        GuangBiaoShow();
    }

    /// <summary>
    /// Restarts from round one. It counts the replay and clears the progress stars. It stops any
    /// running sequence, so a pending DoTrue cannot advance ti_index afterwards, and then rebuilds
    /// the round.
    /// </summary>
    public void AgainBtnClick()
    {
        replay_count++;
        isPlayTime = true;

        jindulanController.DoClearAll();

        StopAllCoroutines();
        ti_index = 0;
        InitData();
        InitView();
    }

    /// <summary>
    /// Handles a picked drag item. It parents the item under the next blank's slot with
    /// worldPositionStays false, so the item takes the slot's local layout, and then advances
    /// lun_index.
    /// </summary>
    public void BtnClick(GameObject _obj)
    {
        _audio.clip = _clip_kecha;
        _audio.Play();

        _obj.transform.SetParent(motianlun_Group.GetChild(random_keng_list_Now[lun_index]).GetChild(0), false);
        lun_index++;

        if (lun_index < 3)
        {
            GuangBiaoShow();
        }

        // When all three holders are empty, every blank now holds a placed item as its second
        // child.
        if (drag_Group.GetChild(0).childCount == 0 && drag_Group.GetChild(1).childCount == 0 && drag_Group.GetChild(2).childCount == 0)
        {
            for (int i = 0; i < 6; i++)
            {
                guangbiao_Group.GetChild(i).GetChild(0).gameObject.SetActive(false);
            }
            zhezhaoPanel.SetActive(true);

            // A round is correct only when each blank's hidden original and its placed item carry
            // the same Sprite object. A single mismatch sends all three back through DoFalse.
            if (motianlun_Group.GetChild(random_keng_list_Now[0]).GetChild(0).GetChild(0).GetComponent<Image>().sprite == motianlun_Group.GetChild(random_keng_list_Now[0]).GetChild(0).GetChild(1).GetComponent<Image>().sprite
            && motianlun_Group.GetChild(random_keng_list_Now[1]).GetChild(0).GetChild(0).GetComponent<Image>().sprite == motianlun_Group.GetChild(random_keng_list_Now[1]).GetChild(0).GetChild(1).GetComponent<Image>().sprite
            && motianlun_Group.GetChild(random_keng_list_Now[2]).GetChild(0).GetChild(0).GetComponent<Image>().sprite == motianlun_Group.GetChild(random_keng_list_Now[2]).GetChild(0).GetChild(1).GetComponent<Image>().sprite)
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
    /// Tweens the transform to world position v3 over _time seconds with a quadratic ease-in,
    /// played once.
    /// </summary>
    public void TweenMove(Transform trans, Vector3 v3, float _time)
    {
        Tweener tweener = trans.DOMove(v3, _time);
        tweener.SetEase(Ease.InQuad);
        tweener.SetLoops(1);
        tweener.onComplete = () =>
        {

        };
    }
}
