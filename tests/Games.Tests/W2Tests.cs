/*
 * Plays the W2 mini-games with the helpers from W1, reading each answer from the scene or from the
 * last narration clip. Some rounds use Stage.Click instead of W1.Click. Stage.Click steers the
 * arrow keys toward the target's screen position rather than only stepping right. ZhengQueZuoZi,
 * XiaoTongHuiJia and YiQiPinDa need several picks or free steering per question, so they run their
 * own loops inside a Stage.
 */
using System.Linq;
using OTTUtils_1_0;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class W2Tests
{
    [Fact]
    public void XingZhuangXiaoGuai_PicksTheNamedShape_AWrongOneShakesAndStays() => W1.Play<OTT_XingZhuangXiaoGuai_1_0.GameLogic>(40, (g, q) =>
    {
        // The shape clip is shape_ plus the shape's name, and the right option's sprite carries
        // that name exactly.
        var shape = AudioSource.Played.Last(c => c.StartsWith("shape_")).Substring(6);
        var options = g._options.Cast<Transform>().ToList();
        System.Func<Transform, bool> right = o => o.GetChild(0).GetComponent<Image>().sprite.name == shape;
        if (q == 0)
        {
            W1.Click(options.First(o => !right(o)));
            Engine.Run(1);
            Assert.Equal("wrong", AudioSource.Played.Last());
            Assert.Equal(0, W1.Stars);
        }
        W1.Click(options.First(right));
    });

    [Fact]
    public void ZhaoZuoWei_FindsTheTicketsSeat_TheFourthWrongSeatBringsHelp() => W1.Play<OTT_ZhaoZuoWei_1_0.GameLogic>(42, (g, q) =>
    {
        // The ticket text splits on spaces into the row, a middle word and the seat. Seats count
        // row by row, three per row, from zero, so row 2 seat 3 is (2-1)*3+3-1 = 5.
        var rs = g._ticket.GetComponentInChildren<Text>().text.Split(' ');
        int seat = (int.Parse(rs[0]) - 1) * 3 + int.Parse(rs[2]) - 1;
        if (q == 0)
            for (int wrong = 1; wrong <= 4; wrong++)
            {
                // (seat + wrong) % 6 walks through four other seats of the six, wrapping around,
                // so no wrong pick hits the right seat.
                Stage.Click(g._options.GetChild((seat + wrong) % 6));
                Engine.Run(2);
                Assert.Equal(wrong < 4 ? "wrong" : "error_42", AudioSource.Played.Last());
                W1.WaitForInput();
            }
        Stage.Click(g._options.GetChild(seat));
    });

    [Fact]
    public void ShangChe_SeatsEachPassengerByTheClue_AWrongSeatStays() => W1.Play<OTT_ShangChe_1_0.GameLogic>(35, (g, q) =>
    {
        var seats = g._options.Cast<Transform>().ToList();
        // The clue clip name splits on '_'. clue[1] is right, left or anything else for up, and
        // clue[2] names the Animator inside the seat that the direction is measured from.
        var clue = AudioSource.Played.Last(c => c.StartsWith("quest_")).Split('_');
        var by = seats.Single(s => s.GetChild(0).GetComponentsInChildren<Animator>().Any(a => a.name == clue[2])).localPosition;
        var dir = clue[1] == "right" ? Vector3.right : clue[1] == "left" ? Vector3.left : Vector3.up;
        // Seats are sorted by distance from that seat. The chosen seat is the nearest one within
        // about 25 degrees of the direction (cosine above 0.9).
        var seat = seats.OrderBy(s => (s.localPosition - by).magnitude).First(s => Vector3.Dot((s.localPosition - by).normalized, dir) > 0.9f);
        if (q == 0)
        {
            // The wrong seat is another empty one, meaning its first child has no children.
            Stage.Click(seats.First(s => s != seat && s.GetChild(0).childCount == 0));
            Engine.Run(1);
            Assert.Equal("wrong", AudioSource.Played.Last());
            Assert.True(W1.Stars < 1);
        }
        Stage.Click(seat);
    });

    [Fact]
    public void WanJuWangGuo_PutsTheToyOnTheSpokenSide_AWrongSideShakesAndStays() => W1.Play<OTT_WanJuWangGuo_1_0.GameLogic>(38, (g, q) =>
    {
        // Children 0 and 2 are the two slots, sorted by world x so index 0 is the left one. The
        // clip's third '_' part is left or, otherwise, right.
        var slots = new[] { g._options.GetChild(0), g._options.GetChild(2) }.OrderBy(s => s.position.x).ToList();
        var side = AudioSource.Played.Last(c => c.StartsWith("quest_")).Split('_')[2] == "left" ? 0 : 1;
        if (q == 0)
        {
            W1.Click(slots[1 - side]);
            Engine.Run(1);
            Assert.Equal("wrong", AudioSource.Played.Last());
            Assert.True(W1.Stars < 1);
        }
        W1.Click(slots[side]);
    });

    [Fact]
    public void Quchunyou_PicksTheLargerOrSmallerNumber_AWrongOneShakesAndStays() => W1.Play<YL_Quchunyou_1_0.QCY_Controller_OTT>(44, (g, q) =>
    {
        var nums = g.xuanxiang_Group.GetComponentsInChildren<Text>().Select(t => int.Parse(t.text)).ToList();
        // Index 0 is right when the first number is the larger and "larger" was heard, or the
        // smaller and "smaller" was heard; otherwise index 1. For example, 7 and 4 with "smaller"
        // gives 1. The animals under xiaodongwu_Parent are clicked by the same index.
        int right = (nums[0] > nums[1]) == (AudioSource.Played.Last(c => c == "larger" || c == "smaller") == "larger") ? 0 : 1;
        if (q == 0)
        {
            W1.Click(g.xiaodongwu_Parent.GetChild(1 - right));
            Engine.Run(1);
            Assert.Equal("wrong", AudioSource.Played.Last());
            Assert.True(W1.Stars < 1);
        }
        W1.Click(g.xiaodongwu_Parent.GetChild(right));
    });

    [Fact]
    public void ShiJianMaoMaoChong_ReadsTheHourThenTheMinute_AWrongHourShakesAndStays() => W1.Play<OTT_ShiJianMaoMaoChong_1_0.GameLogic>(36, (g, q) =>
    {
        System.Func<string, Transform> option = v => g._options.Cast<Transform>().First(o => o.GetComponentInChildren<Text>().text == v);
        System.Func<int, float> turned = i => (720 - g._clock.GetChild(i).localEulerAngles.z) % 360;
        int m = Mathf.RoundToInt(turned(1) / 6) % 60, h = (int)(turned(0) / 30 + 0.01f);
        // The hour goes in first, as two digits with 0 shown as 12. The minute is picked only
        // after the hour appears in the first blank.
        var hour = (h == 0 ? 12 : h).ToString("d2");
        if (q == 0)
        {
            W1.Click(g._options.Cast<Transform>().First(o => o.GetComponentInChildren<Text>().text != hour));
            Engine.Run(1);
            Assert.Equal("wrong", AudioSource.Played.Last());
            W1.WaitForInput();
            // A wrong hour leaves the first blank empty once input returns.
            Assert.Equal("", g._blanks.GetChild(0).GetComponentInChildren<Text>().text);
        }
        W1.Click(option(hour));
        Assert.True(Stage.Until(() => g._blanks.GetChild(0).GetComponentInChildren<Text>().text == hour));
        W1.WaitForInput();
        W1.Click(option(m.ToString("d2")));
    });

    [Fact]
    public void ZhengQueZuoZi_OpensEachCardWithItsNarrationAndComesBack()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(43);
            var g = Object.FindObjectOfType<OTT_ZhengQueZuoZi_1_0.GameLogic>();
            // Each card's narration clip and popup sprite share its child index i.
            for (int i = 0; i < g._options.childCount; i++)
            {
                W1.WaitForInput();
                Stage.Click(g._options.GetChild(i));
                Assert.True(Stage.Until(() => AudioSource.Played.Last() == "narration" + i));
                Assert.Equal("card" + i, g._popup_content.sprite.name);
                W1.WaitForInput();
                // The popup's button closes the card, and the next card is opened only after the
                // popup is inactive.
                Stage.Click(g._popup.GetComponentInChildren<Button>().transform);
                Assert.True(Stage.Until(() => !g._popup.gameObject.activeSelf));
            }
        }
    }

    [Fact]
    public void XiaoTongHuiJia_SteersHomeByTheBuiltPath_ABlockedStepShakesAndStays()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(39);
            var g = Object.FindObjectOfType<OTT_XiaoTongHuiJia_1_0.GameLogic>();
            // dirs lists grid steps clockwise (left, up, right, down, with y counting rows
            // downward) in the order of the actor's sprites, so facing() also indexes dirs. keys
            // are relative to facing: Up goes ahead, Right is a quarter turn clockwise, Down is
            // back and Left is anticlockwise. For example, facing left (0) and wanting up (1)
            // gives key index 1, Right.
            var dirs = new[] { (-1, 0), (0, -1), (1, 0), (0, 1) };
            var keys = new[] { KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.LeftArrow };
            System.Func<int> facing = () => System.Array.IndexOf(g._sprite_actor, g._actor.GetComponentInChildren<Image>().sprite);
            for (int q = 0; q < 5; q++)
            {
                Assert.True(Stage.Until(() => W1.Stars == q && g._actor.gameObject.activeSelf));
                Engine.Run(0.5f);
                var cells = g._map.transform.Cast<Transform>().ToList();
                // The grid is read as constraintCount rows, so its width is cells / rows. For
                // example, 24 cells in 4 rows are 6 wide, and cell index at maps to x = at % 6, y
                // = at / 6.
                int w = cells.Count / g._map.constraintCount, h = g._map.constraintCount;
                // The actor's cell is the one nearest its position. px and py hold the previous
                // cell and start outside the grid.
                int at = cells.IndexOf(cells.OrderBy(c => (c.position - g._actor.position).sqrMagnitude).First()), x = at % w, y = at / w, px = -1, py = -1;
                // A cell is road when it lies inside the grid and has at least one child.
                System.Func<int, int, bool> road = (cx, cy) => cx >= 0 && cx < w && cy >= 0 && cy < h && cells[cy * w + cx].childCount > 0;
                if (q == 0)
                {
                    // Takes the first relative turn whose neighbour is not road, so the press is a
                    // blocked step that must play "wrong" and leave the actor on its cell.
                    int turn = Enumerable.Range(0, 4).First(t => !road(x + dirs[(facing() + t) % 4].Item1, y + dirs[(facing() + t) % 4].Item2));
                    Stage.Press(keys[turn]);
                    Assert.Equal("wrong", AudioSource.Played.Last());
                    Engine.Run(0.5f);
                    Assert.Equal(cells[at].position, g._actor.position);
                }
                // Walks until the current cell's second child is active. Each step takes the first
                // road neighbour that is not the cell just left, so this needs a path without
                // branches.
                while (!cells[y * w + x].GetChild(1).gameObject.activeSelf)
                {
                    int d = Enumerable.Range(0, 4).First(k => road(x + dirs[k].Item1, y + dirs[k].Item2) && (x + dirs[k].Item1, y + dirs[k].Item2) != (px, py));
                    Stage.Press(keys[(d - facing() + 4) % 4]);
                    (px, py, x, y) = (x, y, x + dirs[d].Item1, y + dirs[d].Item2);
                    // Each press, whatever turn it asks for, must move the actor exactly one cell
                    // onto the chosen neighbour.
                    Assert.Equal(cells[y * w + x].position, g._actor.position);
                }
                Assert.True(Stage.Until(() => W1.Stars == q + 1));
            }
            W1.WaitForWin();
        }
    }

    [Fact]
    public void YiQiPinDa_FillsTheFramedBlankWithItsPiece_AWrongPieceShakesAndStays()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(41);
            var g = Object.FindObjectOfType<OTT_YiQiPinDa_1_0.GameLogic>();
            // The answer pieces are the children of _options' second child.
            var options = g._options.GetChild(1).Cast<Transform>().ToList();
            for (int q = 0; q < 5; q++)
            {
                for (int b = 0; b < 2; b++)
                {
                    W1.WaitForInput();
                    var pic = g._blanks.GetChild(0);
                    // The blank to fill is the picture piece nearest the focus frame. Its index k
                    // picks the matching piece sprite in the ask bubble.
                    int k = Enumerable.Range(0, pic.childCount).OrderBy(i => (pic.GetChild(i).position - g._focus_frame.position).sqrMagnitude).First();
                    var piece = g._ask_bubble.GetChild(1).GetChild(k).GetComponent<Image>().sprite.name;
                    // A right option still shows its piece (second child active) with the same
                    // sprite, so pieces already used are passed over.
                    System.Func<Transform, bool> right = o => o.GetChild(1).gameObject.activeSelf && o.GetChild(1).GetComponent<Image>().sprite.name == piece;
                    // Only the very first blank of the game gets a wrong pick first, and that
                    // blank must still be hidden afterwards.
                    if (q + b == 0)
                    {
                        W1.Click(options.First(o => !right(o)));
                        Engine.Run(1);
                        Assert.Equal("wrong", AudioSource.Played.Last());
                        W1.WaitForInput();
                        Assert.False(pic.GetChild(k).gameObject.activeSelf);
                    }
                    W1.Click(options.First(right));
                    Assert.True(Stage.Until(() => pic.GetChild(k).gameObject.activeSelf));
                }
                Assert.True(Stage.Until(() => W1.Stars == q + 1));
            }
            W1.WaitForWin();
        }
    }

    [Fact]
    public void SongGeiMaMaDeHua_BuysWhatTheCoinsPayFor_AWrongPriceShakesAndStays() => W1.Play<OTT_SongGeiMaMaDeHua_1_0.GameLogic>(37, (g, q) =>
    {
        // The first cash child is skipped. Each other child's sprite name minus its first four
        // characters is its value, and their total as text is the right price.
        var sum = g._cashes.Cast<Transform>().Skip(1).Sum(c => int.Parse(c.GetChild(0).GetComponent<Image>().sprite.name.Substring(4))).ToString();
        var options = g._options.Cast<Transform>().ToList();
        W1.Answer(options, o => o.GetComponentInChildren<Text>().text == sum, q);
    });
}
