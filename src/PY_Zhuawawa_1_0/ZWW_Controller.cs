/*
 * Runs a ten-round matching game: it loads one lesson's entries from data_zhuawawa.json into
 * parallel lists, shuffles their order, and for each round builds four coin choices and four doll
 * choices around a target entry. Start reads the data, registers navigation and the replay button,
 * shuffles, and fills the first round. In each round the target clip plays, the player picks the
 * matching coin, then the matching doll, and a timed chain of tweens and animator flags carries
 * the claw sequence. Every option object is renamed to its entry index, so a click is judged by
 * comparing that name with true_index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using FenlaBex;
using System.Linq;
using UnityEngine.UI;
using DG.Tweening;
using PinyinDB_1_0;
using OTTUtils_1_0;
namespace PY_Zhuawawa_1_0
{
    public class ZWW_Controller : MonoBehaviour
{
    /// <summary>
    /// Counts finished rounds; it is raised only after a correct doll pick, and at 10 the scene
    /// moves on through Navigator.Next.
    /// </summary>
    public int ti_index = 0;
    /// <summary>
    /// These lists run in parallel: position i in each list belongs to the same JSON entry, and
    /// yinpin_clip_list holds the clip loaded for that entry.
    /// </summary>
    public List<string> shengmu_str_list = new List<string>();
    public List<string> yunmu_str_list = new List<string>();
    public List<string> jiemu_str_list = new List<string>();
    public List<string> yindiao_str_list = new List<string>();
    public List<string> pinyin_str_list = new List<string>();
    public List<string> hanzi_str_list = new List<string>();
    public List<string> yinpin_str_list = new List<string>();
    public List<AudioClip> yinpin_clip_list = new List<AudioClip>();
    /// <summary>
    /// Shuffled entry indices; round n uses random_index_list[n] as its target, so the lesson needs
    /// at least ten entries.
    /// </summary>
    public List<int> random_index_list = new List<int>();

    public List<Sprite> wawa_sprite_list = new List<Sprite>();
    /// <summary>
    /// Reshuffled copy each round; only its first four sprites are used, so wawa_sprite_list needs
    /// at least four.
    /// </summary>
    private List<Sprite> wawa_sprite_list_temp = new List<Sprite>();
    public Sprite click_wawa_sprite;

    /// <summary>
    /// Text of the correct coin, stored when it is picked and later written into the chosen doll's
    /// blank slot.
    /// </summary>
    public string click_jinbi_text;

    /// <summary>
    /// Entry index of the current target; option objects carry their entry index as their name and
    /// are compared against it.
    /// </summary>
    public int true_index = -1;

    /// <summary>
    /// Two-digit lesson number taken from the lesson key, used to build the audio folder path.
    /// </summary>
    public string xuhao_str = "";
    private string param = "";//启动参数

    public AudioSource _audio;
    public AudioSource _audioAgain;
    public AudioClip _clip_good;
    public AudioClip _clip_bad;
    public AudioClip _clip_nizhenbang;
    public AudioClip _clip_zaishishi;
    public AudioClip _clip_jinbi;
    public AudioClip _clip_huadong;
    public AudioClip _clip_sou;


    public Transform zhuashou_obj;
    public Transform zhuashou_ui;
    public Transform wawa_group;
    public Transform jinbi_group;

    public Transform jinbi_kou_pos;
    public Transform zhuashou_up_pos;
    public Transform zhuashou_down_pos;
    public Transform jinbi_start_pos;
    public Transform jinbi_end_pos;
    public GameObject toujinbi_obj;

    public Animator zhuashou_anim;
    public Transform wawa_luoxia;
    public Transform wawa_luoxia_start_pos;
    public Transform wawa_luoxia_end_pos;
    public Transform moveParent;

    public Transform panzi_start_pos;
    public Transform panzi_end_pos;
    public Animator xiaoqu_anim;

    public GameObject wawazhezhaoPanel;
    public GameObject jinbizhezhaoPanel;
    public GameObject zhezhaoPanel;

    /// <summary>
    /// Scratch lists for picking distractors: all indices except the target, then shuffled, then
    /// filtered to unique pairs, then three distractors plus the target.
    /// </summary>
    public List<int> xuhao_index_list_temp = new List<int>();
    public List<int> xuhao_index_list_temp1 = new List<int>();
    public List<int> xuhao_index_list_temp2 = new List<int>();
    public List<int> xuhao_index_list_temp3 = new List<int>();

    MultiInputHelper multiInputHelper;
    public RowMajorNavi rowMajorNavi;


    // Use this for initialization
    void Start()
    {
        // Order matters: the clip count from InitReadJson drives InitData's shuffle, and InitView
        // needs random_index_list.
        InitReadJson();
        // The coroutines started here resume only after Start returns, so InitView has already set
        // true_index before DelayChuti reads it.
        InitRegster();
        InitData();
        InitView();
    }

    Button audio_again_btn;

    private void InitRegster()
    {
        Navigator.Do("AttachCursorNavi", rowMajorNavi);
        //获取多输入设备助手
        multiInputHelper = Navigator.Get<MultiInputHelper>("MultiInputHelper");

        Navigator.Register("replay");
        audio_again_btn = Navigator.Get<Button>("replay");
        // Kept disabled for input until the first clip has played in DelayChuti.
        audio_again_btn.GetComponent<Button>().enabled = true;
        audio_again_btn.GetComponent<Button>().interactable = false;
        
        Navigator.Get<Button>("replay").onClick.AddListener(delegate {
            AudioAgainBtnClick();
        });

        // Navigation stays off until the coins are loaded as targets in DelayChuti.
        rowMajorNavi.enabled = false;
        StartCoroutine(DelayChuti());

        StartCoroutine(DelayPanZi());
    }
    void InitReadJson()
    {
        shengmu_str_list.Clear();
        yunmu_str_list.Clear();
        jiemu_str_list.Clear();
        yindiao_str_list.Clear();
        pinyin_str_list.Clear();
        hanzi_str_list.Clear();
        yinpin_str_list.Clear();
        yinpin_clip_list.Clear();
        // The whole file is parsed; only the entries under the lesson key are read.
        JsonData tempdata = JsonMapper.ToObject(Tools.LoadResourceByPath<TextAsset>(Navigator.ResPrefix + "data_zhuawawa.json").text);
        string lesson_key = "";
        // With no launch parameter the key "M19" is used.
        if (Navigator.Param == null)
        {
            lesson_key = "M19";
        }
        else
        {
            lesson_key = Navigator.Param;
        }
        // Drops the key's first character and pads the number to two digits, for example "M19"
        // gives "19" and "M5" gives "05".
        xuhao_str = string.Format("{0:d2}", int.Parse(lesson_key.Substring(1)));
        Debug.Log(tempdata[lesson_key].Count + "多少个数据");
        for (int i = 0; i < tempdata[lesson_key].Count; i++)
        {
            shengmu_str_list.Add((string)tempdata[lesson_key][i]["shengmu"]);
            yunmu_str_list.Add((string)tempdata[lesson_key][i]["yunmu"]);
            jiemu_str_list.Add((string)tempdata[lesson_key][i]["jiemu"]);
            // Read with ToString instead of a string cast, so a non-string JSON value is still
            // accepted as text.
            yindiao_str_list.Add(tempdata[lesson_key][i]["yindiao"].ToString());
            pinyin_str_list.Add((string)tempdata[lesson_key][i]["pinyin"]);
            hanzi_str_list.Add((string)tempdata[lesson_key][i]["hanzi"]);
            yinpin_str_list.Add((string)tempdata[lesson_key][i]["yinpin"]);
        }

        for (int i = 0; i < tempdata[lesson_key].Count; i++)
        {
            // Each clip path is built from the lesson folder and the entry's file name, for
            // example PY19/Audios/zhuawawaAudio/<yinpin>.mp3.
            yinpin_clip_list.Add(Tools.LoadResourceByPath<AudioClip>(Navigator.ResPrefix + "PY" + xuhao_str + "/Audios/zhuawawaAudio/" + yinpin_str_list[i] + ".mp3"));
        }
    }

    void InitData()
    {
        List<int> tempList = new List<int>();
        for (int i = 0; i < yinpin_clip_list.Count; i++)
        {
            tempList.Add(i);
        }

        // Random order by sorting on a fresh random key for each index.
        random_index_list = tempList.OrderBy(r => UnityEngine.Random.value).ToList();
    }

    void InitView()
    {
        for (int i = 0; i < 4; i++)
        {
            // A coin picked last round was moved under moveParent; an empty slot gets it back
            // here, so moveParent must hold a child whenever a slot is empty.
            if (jinbi_group.GetChild(0).GetChild(i).childCount == 0)
            {
                moveParent.GetChild(0).SetParent(jinbi_group.GetChild(0).GetChild(i), false);
            }
            jinbi_group.GetChild(0).GetChild(i).GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            jinbi_group.GetChild(0).GetChild(i).GetChild(0).gameObject.SetActive(true);
        }

        for (int i = 0; i < 4; i++)
        {
            wawa_group.GetChild(0).GetChild(i).GetChild(0).gameObject.SetActive(true);
        }
        wawa_luoxia.gameObject.SetActive(false);
        wawa_luoxia.transform.position = wawa_luoxia_start_pos.position;

        zhuashou_ui.GetChild(1).GetChild(0).GetComponent<Text>().text = "";
        // Reading random_index_list here throws once ti_index reaches the entry count, which is
        // why the round limit of 10 must not exceed it.
        true_index = random_index_list[ti_index];

        wawa_sprite_list_temp.Clear();
        wawa_sprite_list_temp = wawa_sprite_list.OrderBy(r => UnityEngine.Random.value).ToList();
        for (int i = 0; i < 4; i++)
        {
            wawa_group.GetChild(0).GetChild(i).GetChild(0).GetComponent<Image>().sprite = wawa_sprite_list_temp[i];
            wawa_group.GetChild(0).GetChild(i).GetChild(0).GetComponent<Image>().SetNativeSize();
        }

        xuhao_index_list_temp.Clear();
        for (int i = 0; i < yinpin_clip_list.Count; i++)
        {
            xuhao_index_list_temp.Add(i);
        }

        // The target is removed so it cannot be chosen as its own distractor.
        xuhao_index_list_temp.Remove(true_index);

        xuhao_index_list_temp1.Clear();

        xuhao_index_list_temp1 = xuhao_index_list_temp.OrderBy(r => UnityEngine.Random.value).ToList();
        xuhao_index_list_temp2.Clear();
        // Keeps a shuffled index only if its yunmu-plus-yindiao pair differs from the target's and
        // from every pair kept so far; for example with the target a1 and candidates a1, o2, o2,
        // e3, i4, the kept indices are those of o2, e3 and i4.
        for (int i = 0; i < xuhao_index_list_temp1.Count; i++)
        {
            if (xuhao_index_list_temp2.Count == 0)
            {
                // While nothing is kept yet, only the target's pair has to be avoided.
                if (!(yunmu_str_list[xuhao_index_list_temp1[i]] == yunmu_str_list[true_index] && yindiao_str_list[xuhao_index_list_temp1[i]] == yindiao_str_list[true_index]))
                {
                    xuhao_index_list_temp2.Add(xuhao_index_list_temp1[i]);
                }
            }
            else
            {
                Debug.Log(xuhao_index_list_temp2.Count + "__数组长度");

                for (int j = 0; j < xuhao_index_list_temp2.Count; j++)
                {
                    // A match with any kept pair or with the target rejects the candidate at once.
                    if ((yunmu_str_list[xuhao_index_list_temp1[i]] == yunmu_str_list[xuhao_index_list_temp2[j]] && yindiao_str_list[xuhao_index_list_temp1[i]] == yindiao_str_list[xuhao_index_list_temp2[j]]) || (yunmu_str_list[xuhao_index_list_temp1[i]] == yunmu_str_list[true_index] && yindiao_str_list[xuhao_index_list_temp1[i]] == yindiao_str_list[true_index]))
                    {
                        break;
                    }

                    // Reached only when no kept pair matched, so the candidate is added after the
                    // last comparison.
                    if (j == xuhao_index_list_temp2.Count - 1)
                    {
                        xuhao_index_list_temp2.Add(xuhao_index_list_temp1[i]);
                    }
                }
            }
        }

        xuhao_index_list_temp3.Clear();
        // Takes the first three unique distractors; fewer than three distinct pairs in the lesson
        // makes this throw.
        for (int i = 0; i < 3; i++)
        {
            xuhao_index_list_temp3.Add(xuhao_index_list_temp2[i]);
        }
        xuhao_index_list_temp3.Add(true_index);

        // Coins and dolls are shuffled separately from the same four indices, so their positions
        // do not line up.
        List<int> jinBiRandomIndexList = xuhao_index_list_temp3.OrderBy(r => UnityEngine.Random.value).ToList();
        for (int i = 0; i < 4; i++)
        {
            string tempStr = yunmu_str_list[jinBiRandomIndexList[i]] + yindiao_str_list[jinBiRandomIndexList[i]];

            // The coin label is the yunmu joined to the yindiao value, converted for display by
            // PinyinToUnicode.
            jinbi_group.GetChild(0).GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = PinyinDB.PinyinToUnicode(tempStr);
            jinbi_group.GetChild(0).GetChild(i).GetChild(0).name = jinBiRandomIndexList[i].ToString();
        }

        List<int> wawaRandomIndexList = xuhao_index_list_temp3.OrderBy(r => UnityEngine.Random.value).ToList();
        for (int i = 0; i < 4; i++)
        {
            wawa_group.GetChild(0).GetChild(i).GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = shengmu_str_list[wawaRandomIndexList[i]];

            // An entry with no jiemu gets a narrower label box (145 instead of 180) and its middle
            // text hidden.
            if (jiemu_str_list[wawaRandomIndexList[i]] == "")
            {
                wawa_group.GetChild(0).GetChild(i).GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(145, 100);
                wawa_group.GetChild(0).GetChild(i).GetChild(0).GetChild(0).GetChild(1).gameObject.SetActive(false);
                wawa_group.GetChild(0).GetChild(i).GetChild(0).GetChild(0).GetChild(1).GetComponent<Text>().text = jiemu_str_list[wawaRandomIndexList[i]];
            }
            else
            {
                wawa_group.GetChild(0).GetChild(i).GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(180, 100);
                wawa_group.GetChild(0).GetChild(i).GetChild(0).GetChild(0).GetChild(1).gameObject.SetActive(true);
                wawa_group.GetChild(0).GetChild(i).GetChild(0).GetChild(0).GetChild(1).GetComponent<Text>().text = jiemu_str_list[wawaRandomIndexList[i]];
            }
            // Placeholder filled with the coin text once the correct doll is picked.
            wawa_group.GetChild(0).GetChild(i).GetChild(0).GetChild(0).GetChild(2).GetComponent<Text>().text = "_";
            wawa_group.GetChild(0).GetChild(i).GetChild(0).GetChild(1).GetComponent<Text>().text = hanzi_str_list[wawaRandomIndexList[i]];
            wawa_group.GetChild(0).GetChild(i).GetChild(0).name = wawaRandomIndexList[i].ToString();
        }
    }

    IEnumerator DelayChuti()
    {
        // Starts a round: the target clip is set on _audioAgain, so the replay button plays the
        // same clip.
        yield return new WaitForSeconds(1);
        audio_again_btn.interactable = false;
        _audioAgain.clip = yinpin_clip_list[true_index];
        _audioAgain.Play();

        yield return new WaitForSeconds(2);
        // Coins become the navigation targets, and input is re-enabled only after the clip has had
        // two seconds to play.
        ReloadJinBi();
        audio_again_btn.interactable = true;
        zhezhaoPanel.SetActive(false);
        jinbizhezhaoPanel.SetActive(false);
        rowMajorNavi.enabled = true;
        multiInputHelper.SetPos(rowMajorNavi._targets[0].transform);
        rowMajorNavi.SetPos(rowMajorNavi._targets[0].transform);
    }

    IEnumerator DelayPanZi()
    {
        // Plays the slide sound and moves the coin group to panzi_end_pos once the scene starts.
        yield return new WaitForSeconds(0f);
        _audio.clip = _clip_sou;
        _audio.Play();
        TweenMove(jinbi_group.transform, panzi_end_pos.position, 0.5f);
        yield return new WaitForSeconds(0.5f);
    }

    public void WaWaBtnClick(GameObject _obj)
    {
        // The chosen doll's sprite is copied to the claw image before the outcome is known.
        click_wawa_sprite = _obj.GetComponent<Image>().sprite;
        zhuashou_ui.GetChild(0).GetComponent<Image>().sprite = click_wawa_sprite;
        zhuashou_ui.GetChild(0).GetComponent<Image>().SetNativeSize();
        rowMajorNavi.enabled = false;
        zhezhaoPanel.SetActive(true);

        // Option objects are named with their entry index in InitView, so a name match means the
        // correct doll.
        if (_obj.transform.name == true_index.ToString())
        {
            StartCoroutine(DoTrueWaWa(_obj));
        }
        else
        {
            StartCoroutine(DoFalseWaWa(_obj));
        }
    }
    public void JinBinBtnClick(GameObject _obj)
    {
        rowMajorNavi.enabled = false;
        zhezhaoPanel.SetActive(true);
        if (_obj.transform.name == true_index.ToString())
        {
            StartCoroutine(DoTrueJinBi(_obj));
        }
        else
        {
            StartCoroutine(DoFalseJinBi(_obj));
        }
    }
    /// <summary>
    /// Each WaitForSeconds matches the length of the tween started just before it, so the next move
    /// starts after the previous one ends.
    /// </summary>
    IEnumerator DoTrueWaWa(GameObject _obj)
    {
        audio_again_btn.interactable = false;
        wawazhezhaoPanel.SetActive(true);
        rowMajorNavi.enabled = false;
        yield return new WaitForSeconds(0);
        _audio.clip = _clip_good;
        _audio.Play();

        yield return new WaitForSeconds(1f);
        zhuashou_ui.GetChild(1).GetChild(0).GetComponent<Text>().text = "";
        // Fills the doll's blank with the coin text picked in DoTrueJinBi, which must therefore
        // have run first.
        _obj.transform.GetChild(0).GetChild(2).GetComponent<Text>().text = click_jinbi_text;
        yield return new WaitForSeconds(1);
        _audio.clip = _clip_huadong;
        _audio.Play();
        // Moves the claw across to the doll's x at the upper height, then the next tween lowers
        // it.
        TweenMove(zhuashou_ui.transform, new Vector3(_obj.transform.position.x, zhuashou_up_pos.position.y, zhuashou_up_pos.position.z), 1f);
        yield return new WaitForSeconds(1);

        _audio.Stop();
        TweenMove(zhuashou_ui.transform, new Vector3(zhuashou_ui.transform.position.x, zhuashou_down_pos.position.y, zhuashou_up_pos.position.z), 1f);
        yield return new WaitForSeconds(1);

        zhuashou_anim.SetBool("jia", true);
        yield return new WaitForSeconds(0.4f);
        // The picked doll is hidden and its sprite shown in the claw; InitView shows it again next
        // round.
        _obj.SetActive(false);
        zhuashou_ui.GetChild(0).GetComponent<Image>().sprite = click_wawa_sprite;
        zhuashou_ui.GetChild(0).GetComponent<Image>().SetNativeSize();
        zhuashou_ui.GetChild(0).gameObject.SetActive(true);
        zhuashou_anim.SetBool("jiaidle", true);
        TweenMove(zhuashou_ui.transform, new Vector3(zhuashou_ui.transform.position.x, zhuashou_up_pos.position.y, zhuashou_up_pos.position.z), 1f);
        yield return new WaitForSeconds(1);

        _audio.clip = _clip_huadong;
        _audio.Play();
        // Carries the claw back to zhuashou_up_pos's x at its current height.
        TweenMove(zhuashou_ui.transform, new Vector3(zhuashou_up_pos.transform.position.x, zhuashou_ui.position.y, zhuashou_up_pos.position.z), 1f);
        yield return new WaitForSeconds(1);

        _audio.Stop();
        zhuashou_anim.SetBool("kai", true);
        zhuashou_anim.SetBool("idle", true);
        yield return new WaitForSeconds(0.4f);

        // Grab and release flags are cleared so the next round starts from the same animator
        // state.
        zhuashou_anim.SetBool("jia", false);
        zhuashou_anim.SetBool("jiaidle", false);
        zhuashou_anim.SetBool("kai", false);
        zhuashou_anim.SetBool("liang", false);

        wawa_luoxia.GetComponent<Image>().sprite = click_wawa_sprite;
        wawa_luoxia.GetComponent<Image>().SetNativeSize();
        wawa_luoxia.gameObject.SetActive(true);
        zhuashou_ui.GetChild(0).gameObject.SetActive(false);

        // A separate image falls from its start point to wawa_luoxia_end_pos; InitView hides it
        // and puts it back.
        TweenMove(wawa_luoxia.transform, wawa_luoxia_end_pos.position, 1f);
        yield return new WaitForSeconds(1);

        ti_index++;
        xiaoqu_anim.SetTrigger("true");
        _audio.clip = _clip_nizhenbang;
        _audio.Play();
        yield return new WaitForSeconds(1.5f);

        // Below ten, the coin group slides back out, the board is rebuilt and a new round starts;
        // at ten the scene advances.
        if (ti_index < 10)
        {

            TweenMove(jinbi_group.transform, panzi_end_pos.position, 0.5f);
            _audio.clip = _clip_sou;
            _audio.Play();
            yield return new WaitForSeconds(0.5f);
            InitView();
            StartCoroutine(DelayChuti());
        }
        else
        {
            StartCoroutine(DelayNext());
        }
    }

    IEnumerator DelayNext()
    {
        yield return new WaitForSeconds(1);
        Navigator.Next();
    }

    /// <summary>
    /// A wrong doll plays the shake trigger and two sounds, then returns input after 2.5 seconds
    /// without changing the round.
    /// </summary>
    IEnumerator DoFalseWaWa(GameObject _obj)
    {
        audio_again_btn.interactable = false;
        yield return new WaitForSeconds(0);

        _obj.GetComponent<Animator>().SetTrigger("doudong");
        _audio.clip = _clip_bad;
        _audio.Play();
        yield return new WaitForSeconds(1f);

        xiaoqu_anim.SetTrigger("false");
        _audio.clip = _clip_zaishishi;
        _audio.Play();
        yield return new WaitForSeconds(1.5f);
        rowMajorNavi.enabled = true;
        zhezhaoPanel.SetActive(false);
        audio_again_btn.interactable = true;
    }

    /// <summary>
    /// A correct coin is reparented to moveParent, flown to the slot, hidden, and its text shown on
    /// the claw panel.
    /// </summary>
    IEnumerator DoTrueJinBi(GameObject _obj)
    {
        audio_again_btn.interactable = false;
        jinbizhezhaoPanel.SetActive(true);
        wawazhezhaoPanel.SetActive(false);
        // Stored before the coin moves, for DoTrueWaWa to write into the doll.
        click_jinbi_text = _obj.transform.GetChild(0).GetComponent<Text>().text;
        rowMajorNavi.enabled = false;
        yield return new WaitForSeconds(0);
        _audio.clip = _clip_good;
        _audio.Play();

        yield return new WaitForSeconds(1);
        // Detaching the coin from its slot is what makes InitView see the slot as empty and return
        // the coin next round.
        _obj.transform.parent = moveParent;
        TweenMove(_obj.transform, jinbi_kou_pos.position, 0.5f);

        yield return new WaitForSeconds(0.5f);
        _obj.SetActive(false);
        toujinbi_obj.SetActive(true);

        yield return new WaitForSeconds(0.4f);
        zhuashou_anim.SetBool("liang", true);
        toujinbi_obj.SetActive(false);
        _audio.clip = _clip_jinbi;
        _audio.Play();
        zhuashou_ui.GetChild(1).GetChild(0).GetComponent<Text>().text = click_jinbi_text;

        // Slides the coin group back to jinbi_start_pos before the dolls become the targets.
        TweenMove(jinbi_group.transform, jinbi_start_pos.position, 0.5f);

        yield return new WaitForSeconds(1);
        if (ti_index < 10)
        {
            // Switches navigation to the dolls.
            ReloadWaWa();
            audio_again_btn.interactable = true;
        }
    }

    /// <summary>
    /// Same wrong-answer feedback as DoFalseWaWa, here for a coin.
    /// </summary>
    IEnumerator DoFalseJinBi(GameObject _obj)
    {
        audio_again_btn.interactable = false;
        yield return new WaitForSeconds(0);

        _obj.GetComponent<Animator>().SetTrigger("doudong");
        _audio.clip = _clip_bad;
        _audio.Play();
        yield return new WaitForSeconds(1f);

        xiaoqu_anim.SetTrigger("false");
        _audio.clip = _clip_zaishishi;
        _audio.Play();
        yield return new WaitForSeconds(1.5f);
        rowMajorNavi.enabled = true;
        zhezhaoPanel.SetActive(false);
        audio_again_btn.interactable = true;
    }

    /// <summary>
    /// Input is paused and the overlay shown while the clip replays.
    /// </summary>
    private void AudioAgainBtnClick()
    {
        audio_again_btn.interactable = false;
        rowMajorNavi.enabled = false;
        zhezhaoPanel.SetActive(true);
        StartCoroutine(DelayAudioAgain());
    }

    IEnumerator DelayAudioAgain()
    {
        yield return new WaitForSeconds(0.4f);
        // Replays whatever clip DelayChuti set, so it always matches the current target.
        _audioAgain.Play();
        rowMajorNavi.enabled = false;
        yield return new WaitForSeconds(2);
        audio_again_btn.interactable = true;
        rowMajorNavi.enabled = true;
        zhezhaoPanel.SetActive(false);
    }

    /// <summary>
    /// Navigation targets are the four coins plus the replay button, laid out in two rows, with the
    /// cursor placed on the first coin.
    /// </summary>
    void ReloadJinBi()
    {
        rowMajorNavi._targets.Clear();
        for (int i = 0; i < 4; i++)
        {
            rowMajorNavi._targets.Add(jinbi_group.GetChild(0).GetChild(i).GetChild(0).transform);
        }
        rowMajorNavi._targets.Add(Navigator.Get<Button>("replay").transform);
        rowMajorNavi._auto_navi_rows = 2;
        rowMajorNavi.Reload();
        rowMajorNavi.SetPos(rowMajorNavi._targets[0].transform);
    }

    /// <summary>
    /// Same layout as ReloadJinBi but with the four dolls, and it also turns input back on.
    /// </summary>
    void ReloadWaWa()
    {

        zhezhaoPanel.SetActive(false);
        rowMajorNavi.enabled = true;
        rowMajorNavi._targets.Clear();
        for (int i = 0; i < 4; i++)
        {
            rowMajorNavi._targets.Add(wawa_group.GetChild(0).GetChild(i).GetChild(0).transform);
        }
        rowMajorNavi._targets.Add(Navigator.Get<Button>("replay").transform);
        rowMajorNavi._auto_navi_rows = 2;
        rowMajorNavi.Reload();
        rowMajorNavi.SetPos(rowMajorNavi._targets[0].transform);
    }

    /// <summary>
    /// move动画
    /// </summary>
    /// <param name="trans"></param>
    /// <param name="v3"></param>
    /// <param name="_time"></param>
    public void TweenMove(Transform trans, Vector3 v3, float _time)
    {
        // Moves in world space with an ease-in curve; the tween is not returned, so callers time
        // following steps with their own waits.
        var _tweenMove = trans.DOMove(v3, _time, false).SetEase(Ease.InQuad).SetLoops(1);
        _tweenMove.onComplete = delegate
        {

        };
    }
}
}
