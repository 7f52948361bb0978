/*
 * Plays each W1 mini-game through its five questions with the remote. It decides every right
 * answer from what the scene shows or from the last narration clip heard. On the first question it
 * usually makes a deliberate wrong pick and checks that "wrong" plays and no star is earned. Most
 * tests go through W1.Play, which wraps a fresh Stage, launches the game by its tile id, and after
 * each round waits for the progress bar's index to reach q + 1. FaSheHuoJian runs its own loop
 * because each question takes two picks. W1.Click moves the cursor only rightward, at most ten
 * steps, through Stage.Pick.
 */
using System.Linq;
using OTTUtils_1_0;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class W1Tests
{
    [Fact]
    public void FenXiangWanJu_PicksTheMissingPart_AWrongOneShakesAndStays() => W1.Play<OTT_FenXiangWanJu_1_0.GameLogic>(29, (g, q) =>
    {
        // The missing count is the total shown minus the blocks still drawn at more than half
        // scale. For example, a total of 7 with 4 full-size blocks gives 3, and the right option's
        // sprite is blocks3.
        int missing = int.Parse(g._total.text) - g._left.Cast<Transform>().Count(b => b.localScale.x > 0.5f);
        var options = g._options.Cast<Transform>().ToList();
        if (q == 0)
        {
            W1.Click(options.First(o => o.GetChild(0).GetComponent<Image>().sprite.name != "blocks" + missing));
            Engine.Run(1);
            Assert.Equal("wrong", AudioSource.Played.Last());
            Assert.True(W1.Stars < 1);
            // A destroyed Unity object converts to false, so All(o => o) proves the wrong pick
            // destroyed no option.
            Assert.True(options.All(o => o));
        }
        Assert.True(W1.Rmn._targets.All(t => t), "the cursor keeps a destroyed option");
        W1.Click(options.First(o => o.GetChild(0).GetComponent<Image>().sprite.name == "blocks" + missing));
    });

    [Fact]
    public void JiNianPin_PicksTheGiftCostingTheWalletsTotal_AWrongOneShakes_TheFourthBringsHelp() => W1.Play<OTT_JiNianPin_1_0.GameLogic>(31, (g, q) =>
    {
        // Substring(4) drops the first four characters of each coin's sprite name and parses the
        // rest as its value. The sum is compared as text with the option labels.
        var sum = g._wallet.Cast<Transform>().Sum(c => int.Parse(c.GetChild(0).GetComponent<Image>().sprite.name.Substring(4))).ToString();
        var options = g._options.Cast<Transform>().ToList();
        if (q == 0)
        {
            // Four wrong picks in a row: the first three play "wrong" and the fourth plays
            // error_31. Waiting 2.5 seconds after each lets its feedback finish before the next
            // click.
            for (int wrong = 1; wrong <= 4; wrong++)
            {
                W1.Click(options.First(o => o.GetComponentInChildren<Text>().text != sum));
                Engine.Run(2.5f);
                Assert.Equal(wrong < 4 ? "wrong" : "error_31", AudioSource.Played.Last());
            }
            Assert.True(W1.Stars < 1);
        }
        W1.Click(options.First(o => o.GetComponentInChildren<Text>().text == sum));
    });

    [Fact]
    public void HuanRanYiXinDeZhong_ReadsTheClock_AWrongTimeShakesAndStays() => W1.Play<OTT_HuanRanYiXinDeZhong_1_0.GameLogic>(30, (g, q) =>
    {
        // Gives the hand's clockwise angle from twelve: localEulerAngles.z turns the other way, so
        // 720 minus it, mod 360, flips it into 0..360. For example, z = 270 gives 90, which is
        // minute 15 on the minute hand or 3 o'clock on the hour hand.
        System.Func<int, float> turned = i => (720 - g._clock.GetChild(i).localEulerAngles.z) % 360;
        // The minute is rounded, and mod 60 folds 360 back to 0. The hour is truncated after a
        // 0.01 nudge, so 89.999 degrees still reads 3, and hour 0 is printed as 12.
        int m = Mathf.RoundToInt(turned(1) / 6) % 60, h = (int)(turned(0) / 30 + 0.01f);
        var time = $"{(h == 0 ? 12 : h):d2}:{m:d2}";
        var options = g._options.Cast<Transform>().ToList();
        W1.Answer(options, o => o.GetComponentInChildren<Text>().text == time, q);
    });

    [Fact]
    public void CeLiangZhongLiang_BalancesTheScale_AWrongPickTiltsItAndStays() => W1.Play<OTT_CeLiangZhongLiang_1_0.GameLogic>(26, (g, q) =>
    {
        // An option's weight is its item count times the number after the first character of its
        // first item's sprite name. For example, three items whose sprite is x5 weigh 15.
        System.Func<Transform, int> weight = items => items.childCount * int.Parse(items.GetChild(0).GetComponent<Image>().sprite.name.Substring(1));
        int left = weight(g._tray[0].GetChild(0).GetChild(0));
        var options = g._options.Cast<Transform>().ToList();
        if (q == 0)
        {
            W1.Click(options.First(o => weight(o.GetChild(0)) != left));
            Engine.Run(1);
            // One second after a wrong pick the lever is still tilted; the "wrong" clip is checked
            // two seconds later.
            Assert.NotEqual(0, g._lever.localEulerAngles.z);
            Engine.Run(2);
            Assert.Equal("wrong", AudioSource.Played.Last());
            Assert.Equal(0, W1.Stars);
        }
        W1.Click(options.First(o => weight(o.GetChild(0)) == left));
    });

    [Fact]
    public void ZhengLiCeLiangGongJu_PacksTheNamedKindOfTool_AWrongOneShakesAndStays() => W1.Play<OTT_OTT_ZhengLiCeLiangGongJu_1_0.GameLogic>(34, (g, q) =>
    {
        // The question clip is named quest_ plus the tool kind. Substring(6) strips that prefix,
        // and a right option's sprite name starts with the kind.
        var kind = AudioSource.Played.Last(c => c.StartsWith("quest_")).Substring(6);
        var options = g._options.Cast<Transform>().ToList();
        System.Func<Transform, bool> right = o => o.GetChild(0).GetComponent<Image>().sprite.name.StartsWith(kind);
        W1.Answer(options, right, q);
    });

    [Fact]
    public void JuYuanTongXingZheng_PicksTheSpokenObject_AWrongOneShakesAndStays() => W1.Play<OTT_JuYuanTongXingZheng_1_0.GameLogic>(32, (g, q) =>
    {
        var obj = AudioSource.Played.Last(c => c.StartsWith("quest_")).Substring(6);
        var options = g._options.Cast<Transform>().ToList();
        System.Func<Transform, bool> right = o => o.GetChild(0).GetChild(0).GetComponent<Image>().sprite.name == obj;
        W1.Answer(options, right, q);
    });

    [Fact]
    public void Menpai_FillsTheNeighbourNumbers_AWrongPairShakesAndStays() => W1.Play<OTT_Menpai_1_0.Menpai_Controller>(33, (g, q) =>
    {
        // The middle house shows n, so the two neighbour numbers to fill are n-1 and n+1.
        int n = int.Parse(g._houses.GetChild(1).GetComponentInChildren<Text>().text);
        System.Func<int, Transform> option = v => g._options.Cast<Transform>().First(o => o.GetComponentInChildren<Text>().text == v.ToString());
        if (q == 0)
        {
            // A correct first pick, then a number not adjacent to n, makes the pair wrong, so
            // "wrong" plays and no star is earned.
            W1.Click(option(n - 1));
            W1.WaitForInput();
            W1.Click(g._options.Cast<Transform>().First(o => System.Math.Abs(int.Parse(o.GetComponentInChildren<Text>().text) - n) != 1));
            W1.WaitForInput();
            Assert.Equal("wrong", AudioSource.Played.Last());
            Assert.Equal(0, W1.Stars);
        }
        // The retry enters the right pair as n+1 then n-1, waiting for the cursor between picks.
        W1.Click(option(n + 1));
        W1.WaitForInput();
        W1.Click(option(n - 1));
    });

    [Fact]
    public void DaWuTai_FillsTheMarkedEquation_AWrongTileShakesAndStays() => W1.Play<OTT_DaWuTai_1_0.GameLogic>(27, (g, q) =>
    {
        // Exactly one blank has its FrameFocus shown. Its text splits on spaces into at least
        // three parts, and the first and third must match the first two texts of the right option.
        var blank = g._blanks.Cast<Transform>().Single(b => b.GetComponentInChildren<FrameFocus>().Show);
        var ab = blank.GetComponentInChildren<Text>().text.Split(' ');
        var options = g._options.Cast<Transform>().ToList();
        System.Func<Transform, bool> right = o => o.GetComponentsInChildren<Text>().Select(t => t.text).Take(2).SequenceEqual(new[] { ab[0], ab[2] });
        if (q == 0)
        {
            W1.Click(options.First(o => !right(o)));
            Engine.Run(1);
            Assert.Equal("wrong", AudioSource.Played.Last());
            // After the wrong pick the same blank is still framed, so the retry answers that
            // equation.
            Assert.True(blank.GetComponentInChildren<FrameFocus>().Show);
        }
        W1.Click(options.First(right));
    });

    [Fact]
    public void FaSheHuoJian_FillsBothBlanks_AWrongSumShakesAndStays()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(28);
            var g = Object.FindObjectOfType<OTT_FaSheHuoJian_1_0.GameLogic>();
            // b holds the three blank values, with 0 for an empty one. If the first is empty, the
            // missing value is the sum of the other two; otherwise it is the first minus the other
            // two. For example, {9,4,0} gives 5 for the last blank.
            System.Func<int[], int> missing = b => b[0] == 0 ? b[1] + b[2] : b[0] - b[1] - b[2];
            System.Func<int, Transform> option = v => g._options.Cast<Transform>().First(o => o.GetComponentInChildren<Text>().text == v.ToString());
            bool wronged = false;
            for (int q = 0; q < 5; q++)
            {
                for (int t = 0, tries = 1; t < tries; t++)
                {
                    W1.WaitForInput();
                    var blanks = g._blanks.Cast<Transform>().ToList();
                    // A blank whose text is not a number counts as 0, which missing treats as
                    // empty.
                    var b = blanks.Select(x => int.TryParse(x.GetComponentInChildren<Text>().text, out var v) ? v : 0).ToArray();
                    int f = blanks.FindIndex(x => x.GetComponentInChildren<FrameFocus>().Show);
                    var values = g._options.Cast<Transform>().Select(o => int.Parse(o.GetComponentInChildren<Text>().text)).ToList();
                    // A candidate fits when placing it in the framed blank f leaves the other
                    // missing value between 1 and 10.
                    System.Func<int, bool> fits = v => { var c = (int[])b.Clone(); c[f] = v; return missing(c) >= 1 && missing(c) <= 10; };
                    // One wrong answer, on the first equation whose place 1 or 2 holds a fitting number: the retry picks it there.
                    if (!wronged && values.Take(2).Any(fits)) (tries, wronged) = (2, true);
                    // The retry searches only the first two options, where the check above found a
                    // fitting value.
                    int first = (t == 1 ? values.Take(2) : values).First(fits);
                    W1.Click(option(first));
                    W1.WaitForInput();
                    Assert.Equal(first.ToString(), blanks[f].GetComponentInChildren<Text>().text);
                    b[f] = first;
                    // With the framed blank filled, missing gives the number the remaining blank
                    // needs.
                    int second = missing(b);
                    if (t + 1 < tries)
                    {
                        W1.Click(g._options.Cast<Transform>().First(o => o.GetComponentInChildren<Text>().text != second.ToString()));
                        W1.WaitForInput();
                        Assert.Equal("wrong", AudioSource.Played.Last());
                        // Stars below q + 1 shows the wrong sum earned nothing for this question.
                        Assert.True(W1.Stars < q + 1);
                    }
                    else
                        W1.Click(option(second));
                }
                Assert.True(Stage.Until(() => W1.Stars == q + 1));
            }
            Assert.True(wronged);
            W1.WaitForWin();
        }
    }
}

static class W1
{
    /// <summary>
    /// The cursor navigator; WaitForInput waits for its enabled flag before each pick.
    /// </summary>
    public static RowMajorNavi Rmn => Object.FindObjectOfType<WisGlobal2_OTT>()._rmn;
    /// <summary>
    /// The ProgressBar controller's index counts the questions answered so far, which is the star
    /// count the tests compare with q.
    /// </summary>
    public static int Stars => Navigator.Get<JinDuTiao_Controller>("ProgressBar").index;

    public static void WaitForInput() => Assert.True(Stage.Until(() => Rmn.enabled));

    /// Moves the cursor right until it is over the target, then clicks it.
    public static void Click(Transform target) => Stage.Pick(target, 10);

    /// On the first question a wrong option first: "wrong" is heard and no star is earned; then the right one.
    public static void Answer(System.Collections.Generic.List<Transform> options, System.Func<Transform, bool> right, int q)
    {
        if (q == 0)
        {
            // The first option failing right is the wrong pick, so the options must include at
            // least one wrong one.
            Click(options.First(o => !right(o)));
            Engine.Run(1);
            Assert.Equal("wrong", AudioSource.Played.Last());
            Assert.True(Stars < 1);
        }
        Click(options.First(right));
    }

    public static void WaitForWin() => Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));

    /// Launches the game by its tile, then five questions: each waits for input, is answered by
    /// round(game, q) and earns its star; then the win screen.
    public static void Play<T>(int id, System.Action<T, int> round) where T : Object
    {
        using (new Stage())
        {
            Stage.Launch(id);
            var g = Object.FindObjectOfType<T>();
            for (int q = 0; q < 5; q++)
            {
                WaitForInput();
                round(g, q);
                // Each round has to earn its star; otherwise Until gives up after its 60-second
                // default and the assert fails.
                Assert.True(Stage.Until(() => Stars == q + 1));
            }
            WaitForWin();
        }
    }
}
