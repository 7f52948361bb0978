/*
 * Plays five more games from launch to win through Stage, working out each answer from the live
 * scene objects instead of fixed values. Every test waits with Ready until the question mask is
 * off and row navigation is enabled. On the first question it picks a wrong option and checks the
 * shake, the voice and that nothing advanced. It then picks the right option, waits for its
 * visible effect and ends the run with Stage.Won.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class D2Tests
{
    [Fact]
    public void Zizhilajixiang_OpensTheLidOfFiveMixedSums_FourWrongLidsBringTheHelp()
    {
        using (var stage = new Stage())
        {
            // The controller is looked up only after Stage.Launch has loaded game 62.
            Stage.Launch(62);
            var c = Object.FindObjectOfType<OTT_Zizhilajixiang_1_0.ZZLJT_Controller>();
            for (int q = 0; q < 5; q++)
            {
                Ready(c.zhezhaoPanel, c.rowMajorNavi, q);
                // A question such as "3+4=?" loses its trailing '=' and '?' to become "3+4".
                // Stage.Eval turns that into 7, and the right option is the one labelled "7".
                var sum = Label(c.che_Image).TrimEnd('=', '?');
                var answer = Stage.Eval(sum).ToString();
                var right = c.shou_pos_list.First(b => Label(b) == answer);
                if (q == 0)
                {
                    // The same wrong option is picked four times, so each count below grows by
                    // exactly one per pick.
                    var wrong = c.shou_pos_list.First(b => b != right);
                    for (int n = 1; n <= 4; n++)
                    {
                        Stage.Pick(wrong);
                        Assert.True(Stage.Until(() => !c.zhezhaoPanel.activeSelf));
                        // The shake trigger lands on the animator of the option's parent, not of
                        // the option itself.
                        Assert.Equal("doudong", wrong.parent.GetComponent<Animator>().LastTrigger);
                        Assert.Equal(n, AudioSource.Played.Count(s => s == "bad"));
                        // The help clip error_62 must be absent after picks 1 to 3 and present
                        // after pick 4.
                        Assert.Equal(n == 4, AudioSource.Played.Contains("error_62"));
                    }
                    // Wrong picks leave the question unanswered, still ending in "=?".
                    Assert.Equal(sum + "=?", Label(c.che_Image));
                }
                Stage.Pick(right);
                // Success shows as the answer replacing the '?', e.g. "3+4=7".
                Assert.True(Stage.Until(() => Label(c.che_Image) == sum + "=" + answer));
            }
            Stage.Won();
        }
    }

    [Fact]
    public void Zizhilajixiang_AgainDuringTheOpenLidStartsOver() => D1Tests.Again<OTT_Zizhilajixiang_1_0.ZZLJT_Controller>(62,
        c => c.shou_pos_list.First(b => Label(b) == Stage.Eval(Label(c.che_Image).TrimEnd('=', '?')).ToString()));

    [Fact]
    public void Shougemaizi_HarvestsThePlotOfFiveSums()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(64);
            var c = Object.FindObjectOfType<YL_Shougemaizi_1_0.SGMZ_Controller>();
            for (int q = 0; q < 5; q++)
            {
                Ready(c.zhezhaoPanel, c.rowMajorNavi, q);
                var number = Label(c.liandao_daan.transform);
                // Here the options carry sums and the target is one number, so the right option is
                // the one whose sum evaluates to it, e.g. "2+5" for "7".
                var right = c.shou_pos_list.First(b => Stage.Eval(Label(b)).ToString() == number);
                if (q == 0)
                {
                    Stage.Pick(c.shou_pos_list.First(b => b != right));
                    Assert.True(Stage.Until(() => !c.zhezhaoPanel.activeSelf));
                    Assert.Contains("bad", AudioSource.Played);
                    Assert.Equal(number, Label(c.liandao_daan.transform));
                }
                Stage.Pick(right);
                // A harvested plot shows as the third child of the right option's parent becoming
                // active.
                Assert.True(Stage.Until(() => right.parent.GetChild(2).gameObject.activeSelf));
            }
            Stage.Won();
        }
    }

    [Fact]
    public void Xiaochouxiazi_OpensTheBoxOfFiveSpokenShapes()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(65);
            var c = Object.FindObjectOfType<YL_Xiaochouxiazi_1_0.XCXZ_Controller>();
            for (int q = 0; q < 5; q++)
            {
                Ready(c.zhezhaoPanel, c.rowMajorNavi, q);
                // The shape is only spoken, so it is taken from the last played clip whose name is
                // in tuxing_name_list. Options are matched by their first child's sprite name.
                var said = AudioSource.Played.Last(c.tuxing_name_list.Contains);
                string Shape(Transform b) => b.GetChild(0).GetComponent<Image>().sprite.name;
                var right = c.shou_pos_list.First(b => Shape(b) == said);
                // Boxes line up with options by index: the right box is the child of xiangzi_Group
                // at the right option's index in shou_pos_list.
                var box = c.xiangzi_Group.GetChild(c.shou_pos_list.IndexOf(right)).GetComponent<Animator>();
                if (q == 0)
                {
                    var wrong = c.shou_pos_list.First(b => b != right);
                    Stage.Pick(wrong);
                    Assert.True(Stage.Until(() => !c.zhezhaoPanel.activeSelf));
                    Assert.Equal("doudong", wrong.GetChild(0).GetComponent<Animator>().LastTrigger);
                    Assert.Contains("bad", AudioSource.Played);
                    Assert.Equal(said, Shape(right));
                    // A wrong pick must leave the right box closed.
                    Assert.False(box.GetBool("kai"));
                }
                Stage.Pick(right);
                Assert.True(Stage.Until(() => box.GetBool("kai")));
            }
            Stage.Won();
        }
    }

    [Fact]
    public void CSTX_DrivesFiveRoutesByTheSpokenDirections()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(66);
            var c = Object.FindObjectOfType<CSTX_Controller>();
            string Dir(Transform b) => b.GetChild(0).GetComponent<Image>().sprite.name;
            for (int r = 0; r < 5; r++)
            {
                Ready(c.zhezhaoPanel, c.rowMajorNavi, r);
                // The step count of a route is index_list_Now.Count, read once before the loop
                // starts.
                for (int n = c.index_list_Now.Count, s = 0; s < n; s++)
                {
                    // Ready is called before every step as well, so each direction is picked only
                    // once input is back.
                    Ready(c.zhezhaoPanel, c.rowMajorNavi, r);
                    // The spoken direction is the last played clip that matches the sprite name of
                    // some option.
                    var said = AudioSource.Played.Last(p => c.shou_pos_list.Any(b => Dir(b) == p));
                    var right = c.shou_pos_list.First(b => Dir(b) == said);
                    // The car starts at element 0 of luxian_list_Now, as checked after the wrong
                    // pick. Step s must bring it within one unit of element s + 1.
                    var next = c.luxian_list_Now[s + 1];
                    if (r == 0 && s == 0)
                    {
                        Stage.Pick(c.shou_pos_list.First(b => b != right));
                        Assert.True(Stage.Until(() => !c.zhezhaoPanel.activeSelf));
                        Assert.Equal("doudong", c.qiche.GetComponent<Animator>().LastTrigger);
                        Assert.Contains("bad", AudioSource.Played);
                        Assert.Equal(c.luxian_list_Now[0].position, c.qiche.position);
                    }
                    Stage.Pick(right);
                    Assert.True(Stage.Until(() => Vector3.Distance(c.qiche.position, next.position) < 1));
                }
            }
            Stage.Won();
        }
    }

    [Fact]
    public void TorvoTo_PicksTheScoopCountedFromTheBottomThrice()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(63);
            var c = Object.FindObjectOfType<TorvoTo.BJLFMJ_Controller>();
            // Options are sorted by height with the lowest first, so index 0 is the bottom scoop.
            var bottom_up = c.shou_pos_list.OrderBy(b => b.position.y).ToList();
            for (int q = 0; q < 3; q++)
            {
                Ready(c.zhezhaoPanel, c.rowMajorNavi, q);
                var said = AudioSource.Played.Last(p => p.StartsWith("lowtotop_"));
                // The clip name is "lowtotop_" (nine characters) followed by a 1-based position:
                // "lowtotop_2" gives index 1, the second scoop from the bottom.
                var right = bottom_up[int.Parse(said.Substring(9)) - 1];
                if (q == 0)
                {
                    Stage.Pick(c.shou_pos_list.First(b => b != right));
                    Assert.True(Stage.Until(() => !c.zhezhaoPanel.activeSelf));
                    Assert.Equal("false", c.xiaoqu_bance_Anim.LastTrigger);
                    // A wrong pick must end with exactly these two clips, in this order.
                    Assert.Equal(new[] { "bad", "zaishishi" }, AudioSource.Played.TakeLast(2));
                }
                Stage.Pick(right);
                Assert.True(Stage.Until(() => c.bingjilin.activeSelf));
                Assert.Equal("true", c.xiaoqu_bance_Anim.LastTrigger);
            }
            Stage.Won();
        }
    }

    /// <summary>
    /// The true argument lets inactive Text children count, so a label can be read while its object
    /// is hidden.
    /// </summary>
    static string Label(Transform b) => b.GetComponentInChildren<Text>(true).text;

    /// Waits for the question to take input, with q stars done.
    static void Ready(GameObject mask, Behaviour navi, int q)
    {
        // This wait must pass before Stage.Ready runs, so a question whose mask never drops or
        // whose navigation never enables fails here.
        Assert.True(Stage.Until(() => !mask.activeSelf && navi.enabled));
        Stage.Ready(mask, q);
    }
}
