/*
 * Plays nine N3 games to the win screen through one driver, Play, which launches a game by id,
 * finds its controller and runs five rounds. Each test supplies three things. The first is a
 * readiness check on the controller. The second is a round body that reads the answer off the
 * screen and clicks it, in round 0 after a wrong try. The third, optionally, reads stars from the
 * game's own progress bar. Ready waits on the test's condition and on the shared cursor being
 * visible, and Click hands the target to Stage.Pick.
 */
using System;
using System.Linq;
using OTTUtils_1_0;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using YL_Maxiaocongchuangguan_1_0;
using YL_Shouyintai_1_0;
using YL_TakeTheLift_1_0;
using YL_Xiaoxiaojianyanyuan_1_0;
using YL_Xiuguandao_1_0;
using YL_Yuzhoushijianzhan_1_0;
using YL_Zizhucanting_1_0;

public class N3Tests
{
    [Fact]
    public void Maxiaocongchuangguan_FiveSubtractionsOpenTheGates() => Play<MXCCG_Controller>(17, c => !c.zhezhaoPanel.activeSelf, (c, q) =>
    {
        // The question reads "a-b=". Trimming "=" and splitting on "-" gives both numbers; for
        // example, "9-4=" gives 9 and 4, so the answer is "5".
        var ab = c.tigan_text.text.TrimEnd('=').Split('-').Select(int.Parse).ToArray();
        var options = c.xuanxiang_group.Cast<Transform>().Select(o => o.GetChild(0)).ToList();
        if (q == 0)
        {
            Click(options.First(o => o.GetComponentInChildren<Text>().text != (ab[0] - ab[1]).ToString()));
            // A wrong pick ends on "zaishishi", and once the overlay closes the answer box shows
            // "?" again.
            Assert.True(Stage.Until(() => AudioSource.Played.Last() == "zaishishi"));
            Ready(() => !c.zhezhaoPanel.activeSelf);
            Assert.Equal("?", c.daan_text.text);
        }
        Click(options.First(o => o.GetComponentInChildren<Text>().text == (ab[0] - ab[1]).ToString()));
    });

    [Fact]
    public void PlantTheSeed_PicksTheTotalOfSeedsInThePits() => Play<YL_PlantTheSeed_1_0.GameCtrl>(18, c => c.rowMajorNavi.enabled, (c, q) =>
    {
        var pit = c.pitArr.Single(p => p.gameObject.activeSelf);
        // The total is the active pit's child count times the seedNumber on its first
        // SeedAttribute; for example, 3 children with 2 seeds give "6".
        var sum = (pit.childCount * pit.GetComponentInChildren<YL_PlantTheSeed_1_0.SeedAttribute>().seedNumber).ToString();
        // Every round must start with the focused element under the leftmost option by x position.
        Assert.True(Player.Focus().transform.IsChildOf(c.operationArr.OrderBy(o => o.position.x).First()), "the cursor starts at the leftmost place");
        if (q == 0)
        {
            Click(c.operationArr.First(o => o.GetComponentInChildren<Text>().text != sum));
            Ready(() => c.rowMajorNavi.enabled);
            Assert.Equal("again", AudioSource.Played.Last());
            // A wrong pick plays "again" and keeps the same pit showing.
            Assert.True(pit.gameObject.activeSelf);
        }
        Click(c.operationArr.First(o => o.GetComponentInChildren<Text>().text == sum));
    });

    [Fact]
    public void TakeTheLift_OddNumbersTakeTheLeftLiftEvenTheRight() => Play<DRALEMEX_InitGame>(20, c => c.rowMajorNavi.enabled, (c, q) =>
    {
        var n = int.Parse(c.showNumber.text);
        if (q == 0)
        {
            // button_DoorClick[n % 2] is the wrong door and [1 - n % 2] the right one. For
            // example, n = 7 gives wrong index 1 and right index 0, so odd numbers go to door 0.
            Click(c.button_DoorClick[n % 2].transform);
            Ready(() => c.rowMajorNavi.enabled);
            Assert.Equal("wrong", AudioSource.Played.Last());
            Assert.Equal(n.ToString(), c.showNumber.text);
        }
        Click(c.button_DoorClick[1 - n % 2].transform);
        // A right answer ends with the number's own clip, named by its digits.
        Assert.True(Stage.Until(() => AudioSource.Played.Last() == n.ToString()));
    });

    [Fact]
    public void Xiuguandao_PicksTheClockShowingTheHour() => Play<XGD_Controller>(22, c => !c.zhezhaoPanel.activeSelf, (c, q) =>
    {
        var clocks = c.xuanxiang_group.Cast<Transform>().Select(o => o.GetChild(0)).ToList();
        // A clock's face is the sprite of its only active child; Single throws if none or several
        // are active.
        Func<Transform, string> face = o => o.Cast<Transform>().Single(f => f.gameObject.activeSelf).GetComponent<Image>().sprite.name;
        // The hour is the first word of the last question line, with "clock" in front; for
        // example, a line "3 时" gives "clock3".
        var hour = "clock" + c.tigan_list_obj.GetComponentsInChildren<Text>().Last().text.Split(' ')[0];
        if (q == 0)
        {
            Click(clocks.First(o => face(o) != hour));
            // A wrong clock plays "dudu" at once, and afterwards the question list holds one line.
            Assert.Equal("dudu", AudioSource.Played.Last());
            Ready(() => !c.zhezhaoPanel.activeSelf);
            Assert.Single(c.tigan_list_obj.GetComponentsInChildren<Text>());
        }
        Click(clocks.First(o => face(o) == hour));
        if (q == 4)
        {
            // After the fifth clock, AgainClick restarts the game, and the first question line
            // must read daan_index followed by " 时". GetComponentInChildren(true) also finds an
            // inactive Text.
            Assert.True(Stage.Until(() => c.ti_index == 5));
            c.AgainClick();
            Assert.Equal(c.daan_index + " 时", c.tigan_list_obj.transform.GetChild(0).GetComponentInChildren<Text>(true).text);
        }
    });

    /// <summary>
    /// Stars here come from the game's own jindulanController, not the global bar.
    /// </summary>
    [Fact]
    public void Xiaoxiaojianyanyuan_CountsTheToysInTheBox() => Play<XXJYY_Controller>(21, c => !c.zhezhaoPanel.activeSelf, (c, q) =>
    {
        var options = c.xuanxiang_Group.Cast<Transform>().Select(o => o.GetChild(0)).ToList();
        // The toy count is the number of active children two levels below the conveyor.
        var toys = c.chuansongdai_UI.transform.GetChild(0).GetChild(0).Cast<Transform>().Count(t => t.gameObject.activeSelf).ToString();
        if (q == 0)
        {
            Click(options.First(o => o.GetComponentInChildren<Text>().text != toys));
            Assert.True(Stage.Until(() => AudioSource.Played.Last() == "zaishishi"));
            Ready(() => !c.zhezhaoPanel.activeSelf);
            Assert.Equal(0, c.ti_index);
        }
        Click(options.First(o => o.GetComponentInChildren<Text>().text == toys));
        if (q == 4)
        {
            // Round 4 waits for ti_index 5, restarts with OnReStart and expects the progress index
            // back at 0. Play's star wait also accepts the replay popup.
            Assert.True(Stage.Until(() => c.ti_index == 5));
            c.OnReStart();
            Assert.Equal(0, c.jindulanController.index);
        }
    }, c => c.jindulanController.index);

    [Fact]
    public void Yuzhoushijianzhan_MatchesThePairsOfClocks() => Play<YZSJZ_Controller>(23, c => !c.zhezhaoPanel.activeSelf && c.rowMajorNavi.enabled, (c, q) =>
    {
        var cards = c.kapianParent.Cast<Transform>().Select(k => k.GetChild(0)).ToList();
        // Cards match by the sprite two levels below each card.
        Func<Transform, string> face = k => k.GetChild(0).GetChild(0).GetComponent<Image>().sprite.name;
        if (q == 0)
        {
            Click(cards[0]);
            // A pair with different faces is wrong: "zaishishi" plays and every card stays
            // visible.
            Click(cards.First(k => face(k) != face(cards[0])));
            Assert.True(Stage.Until(() => AudioSource.Played.Last() == "zaishishi"));
            Ready(() => !c.zhezhaoPanel.activeSelf && c.rowMajorNavi.enabled);
            Assert.True(cards.All(k => k.gameObject.activeSelf));
        }
        // GroupBy makes one group per face. The first and last card of each are clicked as a pair,
        // and the first must then be hidden.
        foreach (var pair in cards.GroupBy(face))
        {
            Ready(() => !c.zhezhaoPanel.activeSelf);
            Click(pair.First());
            Click(pair.Last());
            Assert.True(Stage.Until(() => !pair.First().gameObject.activeSelf));
        }
    }, c => c.jindulanController.index);

    [Fact]
    public void ZhaiGuoZi_TapsTheTreeWithTheNumberOfFruits() => Play<YL_ZhaiGuoZi_1_0.GameCtrl>(24, c => c.rowMajorNavi.enabled && c.textNumber.gameObject.activeSelf, (c, q) =>
    {
        // For each visible tree, taken left to right by local x, count the fruit spots (children
        // of its second child) that hold something. The i-th count goes with shou_pos_list[i].
        var fruits = c.treeParent.Cast<Transform>().Where(t => t.gameObject.activeSelf).OrderBy(t => t.localPosition.x)
            .Select(t => t.GetChild(1).Cast<Transform>().Count(s => s.childCount > 0).ToString()).ToList();
        var n = c.textNumber.text;
        if (q == 0)
        {
            // XOR 1 picks the other position of the same pair: index 2 gives 3, and index 1 gives
            // 0.
            Click(c.shou_pos_list[fruits.IndexOf(n) ^ 1]);
            Ready(() => c.rowMajorNavi.enabled);
            Assert.Equal("again", AudioSource.Played.Last());
            Assert.Equal(n, c.textNumber.text);
            // One more second of engine time passes before the right pick.
            Engine.Run(1);
        }
        Click(c.shou_pos_list[fruits.IndexOf(n)]);
    });

    [Fact]
    public void Shouyintai_PaysThePriceWithNotes_ANoteTakenBackLeavesItsSlotForTheNext() => Play<SYT_Controller>(19, c => !c.zhezhaoPanel.activeSelf && c.rowMajorNavi.enabled, (c, q) =>
    {
        // Notes are keyed by their value, read from the sprite name with "yuan" removed;
        // ToDictionary throws if two notes have the same value.
        var notes = c.xuanxiang_Parent.Cast<Transform>().Select(o => o.GetChild(0)).ToDictionary(o => int.Parse(o.GetComponent<Image>().sprite.name.Replace("yuan", "")));
        var price = c.tiganPanel_trans.GetComponentsInChildren<Text>().Last();
        // The last navigator target with that name, with destroyed targets skipped by Unity's null
        // check.
        var ensure = c.rowMajorNavi._targets.Last(t => t && t.name == "EnsureBtnClick");
        int left = int.Parse(price.text), paid = 0;
        if (q == 0)
        {
            Click(notes[50]);
            // Clicking the note in the first payment slot takes it back and hides it. Then a 1 and
            // OK are judged wrong: "bad" plays and the price text is unchanged.
            Click(c.qianParent.GetChild(0).GetChild(0));
            Assert.False(c.qianParent.GetChild(0).GetChild(0).gameObject.activeSelf);
            Click(notes[1]);
            Click(ensure);
            Assert.Equal("bad", AudioSource.Played.Last());
            Ready(() => !c.zhezhaoPanel.activeSelf && c.rowMajorNavi.enabled);
            Assert.Equal(left.ToString(), price.text);
        }
        for (; left > 0; paid++)
        {
            // Pays greedily with the biggest note not above what is left. For example, with notes
            // 1, 5, 10, 20 and 50, a price of 37 takes 20, 10, 5, 1, 1.
            var n = notes.Keys.Where(k => k <= left).Max();
            Click(notes[n]);
            left -= n;
        }
        // OK is pressed only when fewer than three notes were paid.
        if (paid < 3) Click(ensure);
    });

    [Fact]
    public void Zizhucanting_PicksTheNthDishFromTheLeft() => Play<ZZCT_Controller>(25, c => !c.zhezhaoPanel.activeSelf && c.rowMajorNavi.enabled, (c, q) =>
    {
        // The spoken position is the latest clip starting with "left". The number after those four
        // characters is 1-based, so "left3" picks shou_pos_list[2].
        var said = AudioSource.Played.Last(n => n.StartsWith("left"));
        var plate = c.shou_pos_list[int.Parse(said.Substring(4)) - 1];
        if (q == 0)
        {
            Click(c.shou_pos_list.First(p => p != plate));
            Assert.True(Stage.Until(() => AudioSource.Played.Last() == "zaishishi"));
            Ready(() => !c.zhezhaoPanel.activeSelf && c.rowMajorNavi.enabled);
            Assert.Equal(0, c.ti_index);
        }
        Click(plate);
        if (q == 4)
        {
            // After the fifth dish the plates hide, and AgainBtnClick must bring them and the
            // character animation back at once.
            Assert.True(Stage.Until(() => !c.canpanParent.gameObject.activeSelf));
            c.AgainBtnClick();
            Assert.True(c.canpanParent.gameObject.activeSelf && c.maxiaocong_anim.gameObject.activeSelf);
        }
    });

    /// Launches game id and plays its five rounds: waits until ready, answers round q with round(c, q), sees
    /// star q + 1 lit (on the global bar unless stars reads the game's own), and ends on the win screen.
    static void Play<T>(int id, Func<T, bool> ready, Action<T, int> round, Func<T, int> stars = null) where T : UnityEngine.Object
    {
        using (new Stage())
        {
            Stage.Launch(id);
            var c = UnityEngine.Object.FindObjectOfType<T>();
            for (int q = 0; q < 5; q++)
            {
                Ready(() => ready(c));
                round(c, q);
                // Round q is done when the star count reaches q + 1. The replay popup also ends
                // the wait, which covers a game restarted in its last round.
                Assert.True(Stage.Until(() => (stars == null ? ((JinDuTiao_Controller)WisGlobal3.WisGet("progressbar")).index : stars(c)) == q + 1 || Shown("GameReplayPanel")));
            }
            Assert.True(Stage.Until(() => Shown("GameReplayPanel")));
        }
    }

    /// <summary>
    /// Looked up in the WisGlobal3 registry on every use.
    /// </summary>
    static MultiInputHelper Mih => (MultiInputHelper)WisGlobal3.WisGet("MultiInputHelper");
    static bool Shown(string popup) => Stage.Popup(popup).activeSelf;
    /// <summary>
    /// Asserts both the test's condition and a visible cursor, so no round starts while the cursor
    /// is hidden.
    /// </summary>
    static void Ready(Func<bool> ready) => Assert.True(Stage.Until(() => ready() && Mih._cursor.gameObject.activeSelf));

    /// Moves the cursor right until it is over t, then presses OK.
    static void Click(Transform t) => Stage.Pick(t, 20);
}
