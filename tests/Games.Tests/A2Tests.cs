/*
 * Plays six more games by clicking. Each test launches a game inside a Stage and waits for g.rmn
 * and an open or active control. It then reads the right answer from the question text, the labels
 * or the last played clip. On the first round it clicks a wrong option and asserts the "wrong"
 * clip and that the question stayed, before clicking the right one. Yunsongqiqudan runs fifteen
 * blanks instead of five rounds, and Xiaohouchixiangjiao has no wrong try but feeds the bananas
 * one click at a time. Every test ends on the GameReplayPanel popup with nothing logged that
 * contains "exception:".
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class A2Tests
{
    [Fact]
    public void Yiqilaizhongshu_PlantsATreeOnThePictureOfTheSound_AWrongTryKeepsTheQuestion()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(55);
            var g = Object.FindObjectOfType<OTT_Yiqilaizhongshu_1_0.GameLogic>();
            var option0 = g.content.GetChild(0).GetComponent<Button>();
            for (int round = 0; round < 5; round++)
            {
                Assert.True(Stage.Until(() => g.rmn.enabled && option0.interactable));
                // The sound names a picture: the last played clip that matches a child name under
                // content is the picture to plant on.
                var said = AudioSource.Played.Last(n => g.content.Find(n) != null);
                var picture = g.content.Find(said);
                if (round == 0)
                {
                    // Any child other than the named picture serves as the wrong try.
                    Stage.Click(g.content.Cast<Transform>().First(t => t != picture));
                    Assert.Equal("wrong", AudioSource.Played.Last());
                    Assert.True(Stage.Until(() => option0.interactable));
                }
                Stage.Click(picture);
                Assert.Equal("right", AudioSource.Played.Last());
                // Replay is checked once, on round 0, while the right answer's feedback runs.
                if (round == 0) A1Tests.ReplayRefused(option0, g.aus);
                // The planted tree is the picture's first child, which turns active.
                Assert.True(Stage.Until(() => picture.GetChild(0).gameObject.activeSelf));
            }
            Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));
            Assert.False(stage.Logged("exception:"));
        }
    }

    [Fact]
    public void Tiaoyitiao_PicksTheDifference_AWrongTryKeepsTheQuestion()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(51);
            var g = Object.FindObjectOfType<OTT_Tiaoyitiao_1_0.GameLogic>();
            var option0 = g.content.GetChild(0).GetComponent<Button>();
            for (int round = 0; round < 5; round++)
            {
                Assert.True(Stage.Until(() => g.rmn.enabled && option0.interactable));
                var asked = g.question.text;
                // "9-4=" loses its "=" and splits on "-" into [9, 4], so the button labelled "5"
                // is the single right one.
                var n = asked.TrimEnd('=').Split('-').Select(int.Parse).ToArray();
                var right = g.content.Cast<Transform>().Single(b => b.GetComponentInChildren<Text>().text == (n[0] - n[1]).ToString());
                if (round == 0)
                {
                    Stage.Click(g.content.Cast<Transform>().First(b => b != right));
                    Assert.Equal("wrong", AudioSource.Played.Last());
                    Assert.True(Stage.Until(() => option0.interactable));
                    Assert.Equal(asked, g.question.text);
                }
                Stage.Click(right);
                Assert.Equal("right", AudioSource.Played.Last());
                // After the right click the answer label shows the same difference.
                Assert.Equal((n[0] - n[1]).ToString(), g.answer.text);
            }
            Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));
            Assert.False(stage.Logged("exception:"));
        }
    }

    [Fact]
    public void Xiaoqutiaofangzi_HopsToTheSquareTheSumSays_AWrongTryKeepsTheQuestion()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(54);
            var g = Object.FindObjectOfType<OTT_Xiaoqutiaofangzi_1_0.GameLogic>();
            // at is the square the figure stands on; it starts at 0 and carries over from round to
            // round.
            int at = 0;
            for (int round = 0; round < 5; round++)
            {
                Assert.True(Stage.Until(() => g.rmn.enabled && g.cur.activeSelf));
                var asked = g.op.text;
                var n = asked.TrimEnd('=').Split('+', '-').Select(int.Parse).ToArray();
                // A plus question adds n[0] + n[1] and a minus question subtracts n[0] − n[1]:
                // from 0, "2+3=" moves to square 5, and then "7-4=" moves to 5 − 3 = 2.
                at += asked.Contains('+') ? n[0] + n[1] : -(n[0] - n[1]);
                // The square is the child of content at that index.
                var square = g.content.GetChild(at);
                if (round == 0)
                {
                    Stage.Click(g.content.Cast<Transform>().First(b => b != square));
                    Assert.Equal("wrong", AudioSource.Played.Last());
                    // After the wrong click the same sum must still be asked.
                    Assert.True(Stage.Until(() => g.rmn.enabled));
                    Assert.Equal(asked, g.op.text);
                }
                Stage.Click(square);
                Assert.Equal("right", AudioSource.Played.Last());
            }
            Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));
            Assert.False(stage.Logged("exception:"));
        }
    }

    [Fact]
    public void Yunsongqiqudan_FillsTheWagonsOfTheNumberRunInOrder_AWrongTryKeepsTheQuestion()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(56);
            var g = Object.FindObjectOfType<OTT_Yunsongqiqudan_1_0.GameLogic>();
            // The wagons are taken once, in child order; their indexes are the positions used
            // below.
            var wagons = g.content_huoche.Cast<Transform>().ToList();
            for (int blank = 0; blank < 15; blank++)
            {
                Assert.True(Stage.Until(() => g.rmn.enabled && g.cur_huoche.gameObject.activeSelf));
                // Shown pairs each active wagon among the first five with its number; the code
                // reads at least two of them.
                var shown = Enumerable.Range(0, 5).Where(i => wagons[i].gameObject.activeSelf).Select(i => (i, v: int.Parse(wagons[i].GetComponentInChildren<Text>().text))).ToList();
                // The blank wagon is the one within one unit of the cursor's position.
                int k = wagons.FindIndex(w => Vector3.Distance(w.position, g.cur_huoche.position) < 1);
                // The run steps evenly, so its step is the number difference over the index gap:
                // wagons 0 and 2 showing 3 and 7 give a step of (7 − 3) / 2 = 2, and blank 1 holds
                // 3 + 2 × 1 = 5.
                int value = shown[0].v + (shown[1].v - shown[0].v) / (shown[1].i - shown[0].i) * (k - shown[0].i);
                var eggs = g.content_btn.Cast<Transform>().Where(b => b.gameObject.activeSelf).ToList();
                // Exactly one active egg must carry that number.
                var egg = eggs.Single(b => b.GetComponentInChildren<Text>().text == value.ToString());
                if (blank == 0)
                {
                    Stage.Click(eggs.First(b => b != egg));
                    Assert.Equal("wrong", AudioSource.Played.Last());
                    Assert.True(Stage.Until(() => g.rmn.enabled));
                    // A wrong egg leaves the blank wagon hidden, and the right egg shows it.
                    Assert.False(wagons[k].gameObject.activeSelf);
                }
                Stage.Click(egg);
                Assert.Equal("right", AudioSource.Played.Last());
                Assert.True(wagons[k].gameObject.activeSelf);
            }
            Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));
            Assert.False(stage.Logged("exception:"));
        }
    }

    [Fact]
    public void Woshuonizhao_PicksTheSolidSaid_AWrongTryKeepsTheQuestion()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(52);
            var g = Object.FindObjectOfType<OTT_Woshuonizhao_1_0.GameLogic>();
            var cores = g.content.Cast<Transform>().ToList();
            var solids = new[] { "正方体", "长方体", "球体", "圆柱体", "圆锥体" };
            for (int round = 0; round < 5; round++)
            {
                Assert.True(Stage.Until(() => g.rmn.enabled && cores[0].GetComponent<Button>().interactable));
                var said = AudioSource.Played.Last(solids.Contains);
                // The right core is the one whose child named after the spoken solid is active.
                var core = cores.Single(b => b.Find(said).gameObject.activeSelf);
                if (round == 0)
                {
                    Stage.Click(cores.First(b => b != core));
                    Assert.Equal("wrong", AudioSource.Played.Last());
                    Assert.True(Stage.Until(() => cores[0].GetComponent<Button>().interactable));
                    // After the wrong click the same core still shows the spoken solid.
                    Assert.True(core.Find(said).gameObject.activeSelf);
                }
                Stage.Click(core);
                Assert.Equal("right", AudioSource.Played.Last());
            }
            Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));
            Assert.False(stage.Logged("exception:"));
        }
    }

    [Fact]
    public void Xiaohouchixiangjiao_FeedsTheMonkeyTheBananasItAsksFor_ToTheWinScreen()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(53);
            var g = Object.FindObjectOfType<OTT_Xiaohouchixiangjiao_1_0.GameLogic>();
            for (int round = 0; round < 5; round++)
            {
                Assert.True(Stage.Until(() => g.rmn.enabled && g.trigger.gameObject.activeSelf));
                // Trim strips the phrase's characters from both ends of the bubble text, so only
                // the number set inside it is left.
                int sum = int.Parse(g.count.text), n = int.Parse(g.pop.GetComponentInChildren<Text>().text.Trim("我想吃根香蕉".ToCharArray()));
                // Each click must lower the count by one: for 8 bananas and 3 asked, the count
                // goes 7, 6, 5.
                for (int k = 1; k <= n; k++)
                {
                    Stage.Click(g.trigger);
                    Assert.True(Stage.Until(() => g.count.text == (sum - k).ToString()));
                }
                Assert.True(Stage.Until(() => g.result.activeSelf));
                // That run gives the result "8-3=5".
                Assert.Equal($"{sum}-{n}={sum - n}", g.result.transform.GetChild(0).GetComponent<Text>().text);
                // Rounds count from 0, so the progress index equals the round.
                Assert.Equal(round, Object.FindObjectOfType<JinDuTiao_Controller>().index);
            }
            Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));
            Assert.False(stage.Logged("exception:"));
        }
    }
}
