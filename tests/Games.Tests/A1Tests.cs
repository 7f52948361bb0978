/*
 * Drives six games by keyboard and checks what each round shows and plays. Each test launches a
 * game by id inside a Stage and finds its GameLogic. For each round it reads the right answer from
 * the screen or from AudioSource.Played, answers, and asserts the "right" or "wrong" clip. The
 * helpers keep the order of input: Press waits for Input to go idle and runs the engine 0.1 s,
 * Move walks the cursor between columns, and Answer makes a wrong try on round 0 before the right
 * one. Every test ends on the GameReplayPanel popup with nothing logged that contains
 * "exception:".
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class A1Tests
{
    [Fact]
    public void Shiwukeyizhemefen_SharesEachPlateBetweenDogAndPig_ToTheWinScreen()
    {
        using (var stage = new Stage())
        {
            // Each round waits for the previous result to hide, for g.rmn and for the left button,
            // so the question is read only once the round is ready.
            Stage.Launch(49);
            var g = Object.FindObjectOfType<OTT_Shiwukeyizhemefen_1_0.GameLogic>();
            Button btnL = g.btnL.GetComponent<Button>(), btnR = g.btnR.GetComponent<Button>();
            for (int round = 1; round <= 5; round++)
            {
                Assert.True(Stage.Until(() => !g.result.gameObject.activeSelf && g.rmn.enabled && btnL.interactable));
                int n = int.Parse(g.qusetion.text);
                // The first Return goes to the left side, so countL reads 1.
                Press(KeyCode.Return);
                Assert.Equal("1", g.countL.text);
                // The loop presses Return each time the right button opens, until the result
                // shows.
                while (!g.result.gameObject.activeSelf)
                {
                    Assert.True(Stage.Until(() => g.rmn.enabled && btnR.interactable || g.result.gameObject.activeSelf));
                    if (!g.result.gameObject.activeSelf) Press(KeyCode.Return);
                }
                // The remaining n − 1 went right, so for n = 5 the result reads "1+4=5".
                Assert.Equal($"1+{n - 1}={n}", g.result.GetChild(0).GetComponent<Text>().text);
                // The progress index lags the 1-based round by one: round 1 expects 0 and round 5
                // expects 4.
                Assert.Equal(round - 1, Object.FindObjectOfType<JinDuTiao_Controller>().index);
            }
            Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));
            Assert.False(stage.Logged("exception:"));
        }
    }

    [Fact]
    public void Panduanxingzhuang_SaysYesOnlyToTheNamedShape_AWrongTryKeepsTheQuestion()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(48);
            var g = Object.FindObjectOfType<OTT_Panduanxingzhuang_1_0.GameLogic>();
            for (int round = 0; round < 5; round++)
            {
                Assert.True(Stage.Until(() => g.rmn.enabled && g.yes.interactable));
                // Shown throws unless exactly one child of content is active; match is whether
                // that child's name starts with the last played of the three listed clip names.
                var shape = Shown(g.content);
                bool match = shape.StartsWith(AudioSource.Played.Last(n => n is "cfx" or "zfx" or "qt"));
                // The cursor starts on yes, so on round 0 a matching shape first moves right to no
                // and a non-matching one stays on yes; either way Return gives "wrong".
                if (round == 0)
                {
                    if (match) Press(KeyCode.RightArrow);
                    Press(KeyCode.Return);
                    Assert.Equal("wrong", AudioSource.Played.Last());
                    Assert.True(Stage.Until(() => g.yes.interactable));
                    // The wrong try must leave the same shape up; the next press moves to the
                    // other button, Left back to yes or Right to no.
                    Assert.Equal(shape, Shown(g.content));
                    Press(match ? KeyCode.LeftArrow : KeyCode.RightArrow);
                }
                else if (!match) Press(KeyCode.RightArrow);
                Press(KeyCode.Return);
                Assert.Equal("right", AudioSource.Played.Last());
            }
            Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));
            Assert.False(stage.Logged("exception:"));
        }
    }

    [Fact]
    public void Shuzilankuang_PicksTheResultOfTheSum_AWrongTryKeepsTheQuestion()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(50);
            var g = Object.FindObjectOfType<OTT_Shuzilankuang_1_0.GameLogic>();
            for (int round = 0; round < 5; round++)
            {
                Assert.True(Stage.Until(() => g.rmn.enabled && g.content.gameObject.activeSelf));
                // The answer is read from the five labels with the signs applied: 8, "+", 3, "-",
                // 2 gives 8 + 3 − 2 = 9, and the option labelled "9" is the right column.
                int sum = int.Parse(g.num0.text) + (g.op0.text == "+" ? 1 : -1) * int.Parse(g.num1.text) + (g.op1.text == "+" ? 1 : -1) * int.Parse(g.num2.text);
                var asked = g.num0.text + g.op0.text + g.num1.text + g.op1.text + g.num2.text;
                // The kept check rebuilds the same string after the wrong try, so the question
                // must not change.
                Answer(round, Labels(g.content).IndexOf(sum.ToString()), () => g.rmn.enabled && g.content.gameObject.activeSelf,
                    () => Assert.Equal(asked, g.num0.text + g.op0.text + g.num1.text + g.op1.text + g.num2.text));
                Assert.Equal(sum.ToString(), g.answer.text);
            }
            Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));
            Assert.False(stage.Logged("exception:"));
        }
    }

    [Fact]
    public void Chitanglidexiaoyazi_PicksTheEquationTheDucksTell_AWrongTryKeepsTheQuestion()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(46);
            var g = Object.FindObjectOfType<OTT_Chitanglidexiaoyazi_1_0.GameLogic>();
            for (int round = 0; round < 5; round++)
            {
                Assert.True(Stage.Until(() => g.rmn.enabled));
                // The ducks' equation is the last played clip whose name is in g.ops; its index
                // among the option labels is the right column.
                var said = AudioSource.Played.Last(g.ops.Contains);
                int right = Labels(g.content).IndexOf(said);
                Answer(round, right, () => g.content.GetChild(0).GetComponent<Button>().interactable, () => Assert.Equal(right, Labels(g.content).IndexOf(said)));
                // Only round 0 checks replay, straight after the right answer while its feedback
                // still runs.
                if (round == 0) ReplayRefused(g.content.GetChild(0).GetComponent<Button>(), g.aus);
            }
            Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));
            Assert.False(stage.Logged("exception:"));
        }
    }

    [Fact]
    public void Chitanglidexiaoyazi_ARoundWhoseDrawnDistractorsRepeat_StillOffersThreeEquations()
    {
        using (var stage = new Stage())
        {
            Random.InitState(657); // the fourth round draws a distractor that repeats
            Stage.Launch(46);
            var g = Object.FindObjectOfType<OTT_Chitanglidexiaoyazi_1_0.GameLogic>();
            for (int round = 0; round < 5; round++)
            {
                Assert.True(Stage.Until(() => g.rmn.enabled));
                // Every round, the repeating one included, must offer three different labels.
                Assert.Equal(3, Labels(g.content).Distinct().Count());
                // No wrong try here: the cursor walks from column 0 to the spoken equation.
                Move(0, Labels(g.content).IndexOf(AudioSource.Played.Last(g.ops.Contains)));
                Press(KeyCode.Return);
            }
            Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));
            Assert.False(stage.Logged("exception:"));
        }
    }

    [Fact]
    public void Changduanliangyiliang_PicksTheLengthOfThePicture_AWrongTryKeepsTheQuestion()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(45);
            var g = Object.FindObjectOfType<OTT_Changduanliangyiliang_1_0.GameLogic>();
            for (int round = 0; round < 5; round++)
            {
                Assert.True(Stage.Until(() => g.rmn.enabled));
                // The single active sprite's name ends with "_" plus the right option's label.
                var shown = g.sps.Single(s => s.activeSelf).name;
                Answer(round, Labels(g.content).FindIndex(l => shown.EndsWith("_" + l)), () => g.content.GetChild(0).GetComponent<Button>().interactable,
                    () => Assert.Equal(shown, g.sps.Single(s => s.activeSelf).name));
            }
            Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));
            Assert.False(stage.Logged("exception:"));
        }
    }

    [Fact]
    public void Lajifenlei_PicksThePictureOfTheItemSaid_AWrongTryKeepsTheQuestion()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(47);
            var g = Object.FindObjectOfType<OTT_Lajifenlei_1_0.GameLogic>();
            // Option 0 turning interactable is the sign that a round takes input.
            var option0 = g.content.GetChild(0).GetComponent<Button>();
            for (int round = 0; round < 5; round++)
            {
                Assert.True(Stage.Until(() => g.rmn.enabled && option0.interactable));
                // The item said is the last played clip that shares its name with a sprite in
                // g.sps; its column is where that name appears among the first three options'
                // sprites.
                var said = AudioSource.Played.Last(n => g.sps.Any(s => s.name == n));
                var pictures = Enumerable.Range(0, 3).Select(i => g.content.GetChild(i).GetComponent<Image>().sprite.name).ToList();
                int right = pictures.IndexOf(said);
                Answer(round, right, () => option0.interactable, () => Assert.Equal(said, g.content.GetChild(right).GetComponent<Image>().sprite.name));
                if (round == 0) ReplayRefused(option0, g.aus);
            }
            Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));
            Assert.False(stage.Logged("exception:"));
        }
    }

    /// <summary>
    /// The text of the first Text under each child, in child order.
    /// </summary>
    static System.Collections.Generic.List<string> Labels(Transform t) => Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).GetComponentInChildren<Text>().text).ToList();

    /// Picks column right of a row of three. On round 0 the next column first: "wrong" is heard,
    /// and once again() holds the question is kept (kept() asserts it).
    static void Answer(int round, int right, System.Func<bool> again, System.Action kept)
    {
        // Answer expects the cursor on column 0 when it is called.
        int col = 0;
        if (round == 0)
        {
            // (right + 1) % 3 always differs from right: right = 2 tries column 0, and right = 0
            // tries column 1.
            col = Move(col, (right + 1) % 3);
            Press(KeyCode.Return);
            Assert.Equal("wrong", AudioSource.Played.Last());
            Assert.True(Stage.Until(again));
            kept();
        }
        // The walk to the right column starts from wherever the wrong try left the cursor.
        Move(col, right);
        Press(KeyCode.Return);
        Assert.Equal("right", AudioSource.Played.Last());
    }

    /// Replay clicked while the right answer's feedback runs is refused: the options open only
    /// once the next question's clip has played.
    internal static void ReplayRefused(Button option, System.Collections.Generic.List<AudioSource> clips)
    {
        ((Button)OTTUtils_1_0.WisGlobal3.WisGet("replay")).OnPointerClick(null);
        // Once the option reopens, none of the given clips may still be playing, so a clip started
        // by the refused replay would fail this check.
        Assert.True(Stage.Until(() => option.interactable));
        Assert.DoesNotContain(clips, a => a.isPlaying);
    }

    /// Moves the cursor along a row from one column to another.
    static int Move(int from, int to)
    {
        // Right steps while from < to and Left steps while from > to; the column reached is
        // returned so callers can carry on from it.
        for (; from < to; from++) Press(KeyCode.RightArrow);
        for (; from > to; from--) Press(KeyCode.LeftArrow);
        return to;
    }

    /// <summary>
    /// Single throws if no child is active or if more than one is.
    /// </summary>
    static string Shown(Transform t) => Enumerable.Range(0, t.childCount).Select(t.GetChild).Single(c => c.gameObject.activeSelf).name;

    static void Press(KeyCode key)
    {
        // Waits for Input to go idle, then runs the engine 0.1 s so the game has reacted before
        // the next assertion.
        Input.Press(key);
        Stage.Until(() => !Input.Busy);
        Engine.Run(0.1f);
    }
}
