/*
 * Plays seven arithmetic games. Six of them go through Stage.Play, which gets the game id and a
 * callback taking the controller and question index q; Saipaozhunbei runs its own loop. Each
 * callback works out the answer from the question's text, sprites or active children and finds the
 * matching option. On the first question it makes a wrong pick and checks the shake and voice
 * after Stage.Ready. It then picks the right option.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class N1Tests
{
    [Fact]
    public void Bangmangzhaoshuitong_PicksFiveSums_FourWrongPicksBringTheHelp() => Stage.Play<OTT_Bangmangzhaoshuitong_1_0.BMZST_Controller>(2, (c, q) =>
    {
        // A bubble such as "2+3=" loses its '=' and splits on '+' into 2 and 3, which sum to "5".
        var sum = c.qipao_UI.GetComponentInChildren<Text>().text.TrimEnd('=').Split('+').Sum(int.Parse).ToString();
        var right = c.shou_pos_list.First(b => Label(b) == sum);
        // The loop runs only on the first question (q == 0), making four wrong picks of the same
        // option.
        for (int wrong = 1; q == 0 && wrong <= 4; wrong++)
        {
            var other = c.shou_pos_list.First(b => b != right);
            Stage.Pick(other);
            // After the wrong pick, Stage.Ready is called with 0 to wait for input again.
            Stage.Ready(c.zhezhaoPanel, 0);
            Assert.Equal("doudong", other.GetComponent<Animator>().LastTrigger);
            Assert.Equal(wrong, AudioSource.Played.Count(n => n == "bad"));
            // The help clip error_2 plays only with the fourth wrong pick.
            Assert.Equal(wrong == 4, AudioSource.Played.Contains("error_2"));
        }
        Stage.Pick(right);
        Assert.Equal(sum, c.daan_Text.text);
    });

    [Fact]
    public void Bangmangzhaoshiwu_PicksThePictureOfTheSum_AWrongOneShakes() => Stage.Play<OTT_Bangmangzhaoshiwu_1_0.BMZSW_Controller>(1, (c, q) =>
    {
        // Each bubble sprite name has a number after its first nine characters, and those numbers
        // are summed. For example, 2 and 3 give 5, so the right option shows "xiangjiao5".
        var n = c.qipao_UI.transform.GetChild(0).GetComponentsInChildren<Image>().Sum(i => int.Parse(i.sprite.name.Substring(9)));
        var right = c.shou_pos_list.First(b => b.GetChild(1).GetComponent<Image>().sprite.name == "xiangjiao" + n);
        if (q == 0)
        {
            var other = c.shou_pos_list.First(b => b != right);
            Stage.Pick(other);
            Stage.Ready(c.zhezhaoPanel, 0);
            Assert.Equal("doudong", other.GetComponent<Animator>().LastTrigger);
            // A wrong pick also sets "false" on hou_anim.
            Assert.Equal("false", c.hou_anim.LastTrigger);
        }
        Stage.Pick(right);
        Assert.Equal(n.ToString(), c.qipao_UI.GetComponentInChildren<Text>().text);
    });

    [Fact]
    public void Caifengmi_PicksTheSumOfTheBalloon_AWrongOneShakes() => Stage.Play<OTT_Caifengmi_1_0.CFM_Controller>(3, (c, q) =>
    {
        var n = c.daan_Text.text;
        // Each option carries a sum and the target is a number, so an option "1+4" is right for
        // "5".
        var right = c.shou_pos_list.First(b => Label(b).Split('+').Sum(int.Parse).ToString() == n);
        if (q == 0)
        {
            var other = c.shou_pos_list.First(b => b != right);
            Stage.Pick(other);
            Stage.Ready(c.zhezhaoPanel, 0);
            Assert.Equal("doudong", other.GetComponent<Animator>().LastTrigger);
            Assert.Equal("bad", AudioSource.Played.Last());
            Assert.Equal(n, c.daan_Text.text);
        }
        Stage.Pick(right);
    });

    [Fact]
    public void Fenxiangshiwu_PicksTheCountForTheEmptyPlate_AWrongOneShakes() => Stage.Play<OTT_Fenxiangshiwu_1_0.FXSW_Controller>(4, (c, q) =>
    {
        System.Func<Transform, int> count = t => t.GetChild(0).Cast<Transform>().Count(x => x.gameObject.activeSelf);
        // The full plate is child 2 of tigan_Group when child 1's second child is active,
        // otherwise child 1.
        var full = c.tigan_Group.GetChild(c.tigan_Group.GetChild(1).GetChild(1).gameObject.activeSelf ? 2 : 1);
        // The empty plate's count is a difference of active items: 5 in child 0 and 2 on the full
        // plate give 3. That is matched against each option's active item count.
        var n = count(c.tigan_Group.GetChild(0)) - count(full);
        var right = c.shou_pos_list.First(b => count(b) == n);
        if (q == 0)
        {
            var other = c.shou_pos_list.First(b => b != right);
            Stage.Pick(other);
            Stage.Ready(c.zhezhaoPanel, 0);
            Assert.Equal("doudong", other.GetComponent<Animator>().LastTrigger);
            Assert.Equal("bad", AudioSource.Played.Last());
        }
        Stage.Pick(right);
    });

    [Fact]
    public void Jianyijian_AnswersFiveSubtractions_AWrongOneShakes_OnlyTheRightSlotLights() => Stage.Play<OTT_Jianyijian_1_0.JianYiJian_Controller>(5, (c, q) => Equation(c, q));

    [Fact]
    public void Jiayijia_AnswersFiveAdditions_AWrongOneShakes_OnlyTheRightSlotLights() => Stage.Play<OTT_Jiayijia_1_0.JiaYiJia_Controller>(6, (c, q) => Equation(c, q));

    /// One question of the equation games: a wrong pick on the first, then the right one, whose slot alone lights.
    static void Equation(dynamic c, int q)
    {
        // The casts are needed because c is dynamic, and LINQ extension methods and lambdas cannot
        // be bound on dynamic values.
        var t = ((Transform)c.tigan_parent).Cast<Transform>().Select(x => x.GetComponent<Text>().text).ToArray();
        // The children read operand, operator, operand: "9", "-", "4" gives 5.
        int a = int.Parse(t[0]), b = int.Parse(t[2]);
        var n = (t[1] == "+" ? a + b : a - b).ToString();
        var options = (System.Collections.Generic.List<Transform>)c.shou_pos_list;
        var right = options.First(x => Label(x) == n);
        // Before the pick, no option's slot is lit.
        Assert.DoesNotContain(options, x => x.parent.GetComponent<Image>().enabled);
        if (q == 0)
        {
            var other = options.First(x => x != right);
            Stage.Pick(other);
            Stage.Ready(c.zhezhaoPanel, 0);
            Assert.Equal("doudong", other.GetComponent<Animator>().LastTrigger);
            Assert.Equal("bad", AudioSource.Played.Last());
        }
        Stage.Pick(right);
        // After the right pick, the answer text must show n and the right option's parent Image
        // must be enabled.
        Assert.True(Stage.Until(() => c.daan_Text.text == n && right.parent.GetComponent<Image>().enabled));
    }

    [Fact]
    public void Saipaozhunbei_FillsTheTrackWithTheNextNumbers_AWrongOneShakes()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(7);
            var c = Object.FindObjectOfType<OTT_Saipaozhunbei_1_0.SPZB_Controller>();
            for (int q = 0; q < 5; q++)
                for (int k = 1; k <= 4; k++)
                {
                    Stage.Ready(c.zhezhaoPanel, q);
                    // The marker in track slot k must be active before step k.
                    Assert.True(c.paodao_Group.GetChild(k).GetChild(1).GetChild(0).gameObject.activeSelf);
                    // The answer for step k is the track's first number plus k, so a track
                    // starting at 10 wants 11, 12, 13 and 14.
                    var n = int.Parse(c.paodao_Group.GetComponentInChildren<Text>().text) + k;
                    var right = c.shou_pos_list.First(b => Label(b) == n.ToString());
                    if (q == 0 && k == 1)
                    {
                        // The wrong option is the next number along, n + 1, which must also be
                        // among the options.
                        var other = c.shou_pos_list.First(b => Label(b) == (n + 1).ToString());
                        Stage.Pick(other);
                        Stage.Ready(c.zhezhaoPanel, 0);
                        // The shaking animal is found by parsing the wrong option's parent name as
                        // an index into dongwu_group.
                        Assert.Equal("doudong", c.dongwu_group.GetChild(int.Parse(other.parent.name)).GetComponent<Animator>().LastTrigger);
                        Assert.Equal("zaishishi", AudioSource.Played.Last());
                        // Slot 1 is still marked, so the wrong pick did not advance the track.
                        Assert.True(c.paodao_Group.GetChild(1).GetChild(1).GetChild(0).gameObject.activeSelf);
                    }
                    Stage.Pick(right);
                }
            Stage.Won();
        }
    }

    [Fact]
    public void Shuziwanjuche_SolvesFiveSumsOnTheTrucks_AWrongOneShakes() => Stage.Play<OTT_Shuziwanjuche_1_0.SZWJC_Controller>(8, (c, q) =>
    {
        System.Func<Text, int> sign = h => h.text == "+" ? 1 : -1;
        // Signs are applied left to right: "7", "+", "2", "-", "4" gives 7 + 2 − 4 = 5.
        var n = (int.Parse(c.left_text.text) + sign(c.left_hao) * int.Parse(c.middle_text.text) + sign(c.right_hao) * int.Parse(c.right_text.text)).ToString();
        var right = c.shou_pos_list.First(b => Label(b) == n);
        if (q == 0)
        {
            var other = c.shou_pos_list.First(b => b != right);
            Stage.Pick(other);
            Stage.Ready(c.zhezhaoPanel, 0);
            Assert.Equal("doudong", other.GetComponent<Animator>().LastTrigger);
            // A wrong pick leaves the answer as "?".
            Assert.Equal("?", c.daan_Text.text);
        }
        Stage.Pick(right);
        Assert.Equal(n, c.daan_Text.text);
    });

    /// <summary>
    /// Without the true argument, GetComponentInChildren skips inactive objects, unlike the Label
    /// in D2Tests.
    /// </summary>
    static string Label(Transform b) => b.GetComponentInChildren<Text>().text;
}
