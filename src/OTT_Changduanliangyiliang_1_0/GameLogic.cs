/*
 * Runs a quiz round in which a picture is shown with three text buttons, one holding its matching
 * value; each correct pick moves on until five pictures have been asked. In single mode the
 * questions come from a shuffled stack built by PrepareData. In double mode each question is built
 * in OnMessaged from a received value, which is accepted only after OnWait or OnScanSucceed has
 * set the waiting flag. Ask fills the buttons and their listeners, DoResult scores each click, and
 * the state property decides which path follows a correct answer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DG.Tweening;
using LitJson;
using Newtonsoft.Json;
using OTTUtils_1_0;
using static OTTUtils_1_0.EmbeddedWebServer;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using FenlaBex.Extension;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace OTT_Changduanliangyiliang_1_0
{
public class GameLogic : MonoBehaviour, PlayMode.DoubleMode
{
    public class Data
    {
        public GameObject sprite;
        public string key;
        public List<string> list;
    }

    public AudioSource right;
    public AudioSource wrong;
    public List<string> values;
    public List<GameObject> sps;
    public Transform content;
    /// <summary>
    /// Questions asked in the current round; a round ends when this reaches five.
    /// </summary>
    List<Data> record = new List<Data>();
    /// <summary>
    /// Click results for the current question only, since Ask clears it.
    /// </summary>
    List<bool> record_err = new List<bool>();
    private Stack<Data> random;

    public OTTUtils_1_0.RowMajorNavi rmn;
    public GameObject cur;
    private MultiInputHelper mih;
    private ReactiveProperty<State> state = new ReactiveProperty<State>(State.INITIAL);

    enum State
    {
        SINGLE,
        DOUBLE,
        INITIAL
    }
    void Start()
    {
        Navigator.Do("AttachCursorNavi", rmn);
        mih = Navigator.Get<MultiInputHelper>("MultiInputHelper");
        Navigator.Register("progressbar").Do("DoClearAll");
        PrepareData();
        // The state must leave INITIAL first, or OnModeChanged returns without asking anything.
        state.Value = State.SINGLE;
        OnModeChanged(0);
    }

    void PrepareData()
    {
        var rec = new List<Data>();
        // values[i] is paired with sps[i], so sps needs at least as many entries as values. A
        // single-mode round pops five times, so values needs at least five entries.
        for (int i = 0; i < values.Count; i++)
        {
            rec.Add(new Data()
                {
                    key = values[i],
                    sprite = sps[i]
                }
            );
        }

        rec = rec.OrderBy(e => Random.value).ToList();
        random = new Stack<Data>(rec);
        foreach (var d in random)
        {
            var s = new HashSet<string>(values);
            s.ExceptWith(new List<string>() {d.key});
            // Each question offers its own key plus up to two other values, shuffled together, so
            // duplicates in values collapse and the answer appears once.
            d.list = new[] {d.key}.Concat(s.Take(2))
                                  .OrderBy(e => Random.value)
                                  .ToList();
        }
    }

    async Task DoResult(bool isright)
    {
        record_err.Add(isright);
        if (isright)
        {
            SetNavi(false);
            await right.WaitPlay();
            // The fifth correct answer ends the round through the "answer" action instead of
            // asking again.
            if (record.Count == 5)
            {
                Navigator.Do("answer", () => Navigator.Next());
            }
            else
            {
                await Observable.Timer(TimeSpan.FromSeconds(1));
                if (state.Value == State.SINGLE)
                    await Ask();
                else if (state.Value == State.DOUBLE)
                {
                    OnWait();
                }
            }
        }
        else
        {
            // Wrong clicks are counted since the last Ask; the fourth wrong click locks input
            // until the "error" action calls back to re-enable it.
            if (record_err.FindAll(e => !e).Count > 3)
            {
                SetNavi(false);
                await wrong.WaitPlay();
                Navigator.Do("error", () => SetNavi(true));
            }
            else
            {
                // Buttons stay disabled while the wrong sound plays, so the player cannot click
                // again during it.
                content.ChildrenForEach<Button>(e => e.interactable = false);
                await wrong.WaitPlay();
                content.ChildrenForEach<Button>(e => e.interactable = true);
            }
        }
    }

    async Task Ask(Data d = null)
    {
        Navigator.Register("progressbar").Do("DoAddStar");
        SetNavi(false);
        record_err.Clear();
        // Double mode passes a prepared question; single mode takes the next one from the shuffled
        // stack.
        var pick = d ?? random.Pop();
        record.Add(pick);
        content.ChildrenForEach<Button>((b, i) =>
        {
            // Button i shows list[i], so content is expected to hold as many button children as
            // the list has entries.
            b.GetComponentInChildren<Text>().text = pick.list[i];
            b.onClick.RemoveAllListeners();
            b.onClick.AddListener(() =>
            {
                if (pick.key != pick.list[i])
                {
                    b.GetComponent<Animator>().SetTrigger("wrong");
                }

                DoResult(pick.key == pick.list[i]).WrapErrors();
            });
        });
        // Only the sprite for the current question stays active.
        sps.ForEach(e => e.SetActive(false));
        sps.Find(e => e == pick.sprite).SetActive(true);

        rmn.SetPos(1, 0);
        // Input is re-enabled only after a short delay.
        await Observable.Timer(TimeSpan.FromSeconds(0.3));
        SetNavi(true);
    }

    void SetNavi(bool enable)
    {
        content.ChildrenForEach<Button>(e => e.interactable = enable);
        rmn.enabled = enable;
    }
    public void OnModeChanged(int v)
    {
        // Mode changes are ignored until Start has finished preparing.
        if (state.Value == State.INITIAL)
        {
            return;
        }
        record = new List<Data>();
        Navigator.Register("progressbar").Do("DoClearAll");
        if (v == 0)
        {
            state.Value = State.SINGLE;
            PrepareData();
            Ask().WrapErrors();
        }
        else
        {
            // Double mode asks nothing here; questions arrive through OnMessaged.
            state.Value = State.DOUBLE;
        }
    }

    bool iswaiting;

    public void OnMessaged(string v)
    {
        // Only one message is taken per wait; the flag is cleared before the question is built.
        if (!iswaiting)
        {
            return;
        }

        iswaiting = false;
        var s = new HashSet<string>(values);
        s.ExceptWith(new List<string>() {v});
        var list = new[] {v}.Concat(s.Take(2))
                                   .OrderBy(e => Random.value)
                                   .ToList();
        // v must be one of values, because its index selects the matching sprite.
        var d = new Data() {key = v,sprite = sps[values.FindIndex(e=>e==v)],list = list};
        Ask(d).WrapErrors();
    }

    void OnWait()
    {
        iswaiting = true;
    }

    void PushEvent(object obj)
    {
    }

    ButtonsConfig GetEventInfo()
    {
        // Describes one image button per sprite, with the image path built from the sprite name
        // and the value sent back as op.
        return new ButtonsConfig()
        {
            buttons = Enumerable.Range(0, sps.Count).Select(i => new ButtonInfo()
            {
                type = "image",
                url = "liangyiliang/" + sps[i].name + ".png",
                op = values[i]
            }).ToArray()
        };
    }

    public void OnScanSucceed()
    {
        PushEvent(GetEventInfo());
        OnWait();
    }
}
}
