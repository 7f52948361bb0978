/*
 * Plays five pick-a-card games through Stage.Play and Stage.Pick, and checks that Again restarts a
 * round while its feedback runs. Each Play body gets the controller c and the question index q and
 * finds the right card in c.shou_pos_list by label or sprite. When q is 0 it makes wrong picks
 * first, then picks the right card. Wrong repeats one wrong pick and counts the "bad" clips. Again
 * launches a game, picks right, calls AgainBtnClick and answers the restarted round.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class D1Tests
{
    [Fact]
    public void Banyungong_LoadsTheSpokenNumbersCard_FourWrongPicksBringTheHelp() => Stage.Play<OTT_Banyungong_1_0.BYG_Controller>(57, (c, q) =>
    {
        // The spoken number is the last played clip named only by digits; the right card carries
        // it as its label.
        var said = AudioSource.Played.Last(n => n.All(char.IsDigit));
        var right = c.shou_pos_list.First(b => Label(b) == said);
        // Four wrong picks on the first question reach the help clip.
        if (q == 0) Wrong(c.shou_pos_list.First(b => b != right), c.zhezhaoPanel, 4);
        Stage.Pick(right);
    });

    /// <summary>
    /// The check runs after the restart and must hear daan_index spoken as the newest digit clip.
    /// </summary>
    [Fact]
    public void Banyungong_AgainDuringTheTruckRideAsksTheNewNumber() => Again<OTT_Banyungong_1_0.BYG_Controller>(57, c => c.shou_pos_list.First(b => Label(b) == c.daan_index.ToString()),
        c => Assert.Equal(c.daan_index.ToString(), AudioSource.Played.Last(n => n.All(char.IsDigit))));

    [Fact]
    public void Huishouwanjuche_AnswersFiveCarryAndBorrowSums() => Stage.Play<OTT_Huishouwanjuche_1_0.HSWJC_Controller>(58, (c, q) =>
    {
        // "12+9=" loses its "=" and splits into [12, 9], giving "21".
        var sum = Label(c.che_Image).TrimEnd('=');
        var ab = sum.Split('+', '-').Select(int.Parse).ToArray();
        var answer = (sum.Contains('+') ? ab[0] + ab[1] : ab[0] - ab[1]).ToString();
        var right = c.shou_pos_list.First(b => Label(b) == answer);
        if (q == 0) Wrong(c.shou_pos_list.First(b => b != right), c.zhezhaoPanel, 1);
        // The wrong pick must not change the sum on the car.
        Assert.Equal(sum + "=", Label(c.che_Image));
        Stage.Pick(right);
        // The answer label fills in after the right pick.
        Assert.True(Stage.Until(() => c.daan_text.text == answer));
    });

    [Fact]
    public void Huishouwanjuche_AgainDuringTheCarRideStartsOver() => Again<OTT_Huishouwanjuche_1_0.HSWJC_Controller>(58, c => c.shou_pos_list.First(b => Label(b) == c.daan_index.ToString()));

    [Fact]
    public void Yunshidazhan_LoadsTheDifferenceOfFiveBoards() => Stage.Play<OTT_Yunshidazhan_1_0.YSDZ_Controller>(61, (c, q) =>
    {
        // "9-4=?" is trimmed and split into [9, 4], so "5" is right, and the board then reads
        // "9-4=5".
        var board = Label(c.che_Image);
        var lr = board.TrimEnd('=', '?').Split('-').Select(int.Parse).ToArray();
        var answer = (lr[0] - lr[1]).ToString();
        var right = c.shou_pos_list.First(b => Label(b) == answer);
        if (q == 0) Wrong(c.shou_pos_list.First(b => b != right), c.zhezhaoPanel, 1);
        Assert.Equal(board, Label(c.che_Image));
        Stage.Pick(right);
        Assert.True(Stage.Until(() => Label(c.che_Image) == board.TrimEnd('?') + answer));
    });

    [Fact]
    public void Yunshidazhan_AgainDuringTheTruckRideStartsOver() => Again<OTT_Yunshidazhan_1_0.YSDZ_Controller>(61, c => c.shou_pos_list.First(b => Label(b) == c.daan_index.ToString()));

    [Fact]
    public void Miludefangzi_FindsTheHouseOfFiveClues() => Stage.Play<OTT_Miludefangzi_1_0.MLDFZ_Controller>(59, (c, q) =>
    {
        var clue = c.tigan_image.GetChild(0);
        var house = clue.GetChild(0).GetComponent<Image>().sprite.name;
        // Exactly three cards must be lit, and the single lit one showing the clue's house sprite
        // is right.
        var lit = c.shou_pos_list.Where(s => s.GetComponent<Image>().enabled).ToList();
        Assert.Equal(3, lit.Count);
        var right = lit.Single(s => s.GetChild(0).GetComponent<Image>().sprite.name == house);
        if (q == 0)
        {
            Stage.Pick(lit.First(s => s != right));
            // A wrong house shakes the clue and must leave its house unchanged.
            Assert.True(Stage.Until(() => clue.GetComponent<Animator>().LastTrigger == "doudong" && !c.zhezhaoPanel.activeSelf));
            Assert.Equal(house, clue.GetChild(0).GetComponent<Image>().sprite.name);
        }
        Stage.Pick(right);
        // The found house turns on its first child.
        Assert.True(Stage.Until(() => right.GetChild(0).gameObject.activeSelf));
    });

    /// <summary>
    /// The card to pick is the lit one whose sprite is the controller's daan_sprite.
    /// </summary>
    [Fact]
    public void Miludefangzi_AgainDuringTheFoundHouseGivesTheNewClue() => Again<OTT_Miludefangzi_1_0.MLDFZ_Controller>(59,
        c => c.shou_pos_list.First(s => s.GetComponent<Image>().enabled && s.GetChild(0).GetComponent<Image>().sprite == c.daan_sprite));

    [Fact]
    public void Shuzziwawaji_ClawsTheDifferenceFiveTimes() => Stage.Play<OTT_Shuzziwawaji_1_0.SZWWJ_Controller>(60, (c, q) =>
    {
        // The right label is jiashu minus beijiashu.
        var answer = (int.Parse(c.jiashu_text.text) - int.Parse(c.beijiashu_text.text)).ToString();
        var right = c.shou_pos_list.First(b => Label(b) == answer);
        if (q == 0)
        {
            // A wrong claw plays "bad", fires "false" on _ma_anim and leaves he_text at "?".
            Stage.Pick(c.shou_pos_list.First(b => b != right));
            Assert.True(Stage.Until(() => !c.zhezhaoPanel.activeSelf));
            Assert.Contains("bad", AudioSource.Played);
            Assert.Equal("false", c._ma_anim.LastTrigger);
            Assert.Equal("?", c.he_text.text);
        }
        Stage.Pick(right);
        Assert.True(Stage.Until(() => c.he_text.text == answer));
    });

    /// Again pressed while the first right pick's feedback runs: the round starts over, takes
    /// input again (after check) and its new first question can be answered.
    internal static void Again<T>(int id, System.Func<T, Transform> right, System.Action<T> check = null) where T : MonoBehaviour
    {
        // T is only a MonoBehaviour, so zhezhaoPanel and AgainBtnClick are reached through
        // dynamic.
        using (new Stage())
        {
            Stage.Launch(id);
            var c = Object.FindObjectOfType<T>();
            var mask = (GameObject)((dynamic)c).zhezhaoPanel;
            Stage.Ready(mask, 0);
            // Right pick, then Again straight after, while the feedback runs.
            Stage.Pick(right(c));
            ((dynamic)c).AgainBtnClick();
            Stage.Ready(mask, 0);
            check?.Invoke(c);
            // right is called again after the restart, so it finds the new question's card.
            Stage.Pick(right(c));
            Stage.Ready(mask, 1);
        }
    }

    static string Label(Transform b) => b.GetComponentInChildren<Text>().text;

    /// Wrong picks: each shakes its card with the bad sound, the fourth brings the help.
    static void Wrong(Transform wrong, GameObject mask, int times)
    {
        // The help clip counts whole runs: Any sees none for the first three picks and one on the
        // fourth, so a single-pick run expects none.
        for (int n = 1; n <= times; n++)
        {
            Stage.Pick(wrong);
            Assert.True(Stage.Until(() => !mask.activeSelf));
            Assert.Equal("doudong", wrong.parent.GetComponent<Animator>().LastTrigger);
            // "bad" is counted over the whole test, so each pick must add exactly one.
            Assert.Equal(n, AudioSource.Played.Count(s => s == "bad"));
            Assert.Equal(n == 4, AudioSource.Played.Any(s => s.StartsWith("error_")));
        }
    }
}
