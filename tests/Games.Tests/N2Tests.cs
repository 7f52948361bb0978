/*
 * Drives eight N2 games end to end with arrow keys and OK, and checks that each one rejects a
 * wrong answer and can be won. Every test has the same shape. Play launches the game and returns
 * its controller. Then five rounds each wait until input is allowed again, check the round counter
 * equals the round, and read the right answer off the screen. In round 0 each test first answers
 * wrong. Click moves the one shared cursor, re-measuring the target's screen position before every
 * key. Every test ends on the replay popup with no engine errors logged.
 */
using System;
using System.Linq;
using OTTUtils_1_0;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class N2Tests
{
    [Fact]
    public void Yanlidabipin_FindsEachShownPicture_AWrongOneShakes()
    {
        using (new Stage())
        {
            var g = Play<OTT_Yanlidabipin_1_0.YLDBP_Controller>(10);
            for (int i = 0; i < 5; i++)
            {
                // The navigator being enabled is the signal that the game takes input again. Each
                // wait for it is asserted, so a game stuck mid-animation fails here rather than at
                // a later click.
                Assert.True(Stage.Until(() => g.rowMajorNavi.enabled));
                // Bar.index counts finished rounds, so at the top of round i it must equal i.
                // Seeing 1 in round 1 also proves that the wrong answer in round 0 did not advance
                // it.
                Assert.Equal(i, Bar.index);
                // The right option is the one whose sprite name matches the first picture under
                // the question.
                var want = g.tigan_parent.GetChild(0).GetComponent<Image>().sprite.name;
                if (i == 0)
                {
                    // Any option with another sprite name will do as the wrong one; First throws
                    // if every option shows the wanted picture.
                    var wrong = g.shou_pos_list.First(t => t.GetComponent<Image>().sprite.name != want);
                    Click(wrong);
                    Assert.True(Stage.Until(() => g.rowMajorNavi.enabled));
                    // A wrong pick must fire the "doudong" trigger on the picked option, play
                    // "bad" and leave the question picture as it was.
                    Assert.Equal("doudong", wrong.GetComponent<Animator>().LastTrigger);
                    Assert.Equal("bad", AudioSource.Played.Last());
                    Assert.Equal(want, g.tigan_parent.GetChild(0).GetComponent<Image>().sprite.name);
                }
                Click(g.shou_pos_list.First(t => t.GetComponent<Image>().sprite.name == want));
            }
            Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void Zhaixigua_PicksEachSum_AWrongOneShakes()
    {
        using (new Stage())
        {
            var g = Play<OTT_Zhaixigua_1_0.ZXG_Controller>(11);
            for (int i = 0; i < 5; i++)
            {
                Assert.True(Stage.Until(() => g.rowMajorNavi.enabled));
                Assert.Equal(i, Bar.index);
                // The answer is the sum of the two shown numbers, as text; for example, "3" and
                // "4" give "7", which is compared with each option's label.
                var want = (int.Parse(g.left_text.text) + int.Parse(g.right_text.text)).ToString();
                // Pick(true) finds the first option whose label is the answer, and Pick(false)
                // finds the first whose label is not. Options are the first child of each entry in
                // xuanxiang_Group. Pick(false) is called again after the click and points at the
                // same option as long as the labels are unchanged.
                Transform Pick(bool right) => g.xuanxiang_Group.Cast<Transform>().Select(t => t.GetChild(0)).First(t => (t.GetComponentInChildren<Text>().text == want) == right);
                if (i == 0)
                {
                    Click(Pick(false));
                    Assert.True(Stage.Until(() => g.rowMajorNavi.enabled));
                    Assert.Equal("doudong", Pick(false).GetComponent<Animator>().LastTrigger);
                    // After a wrong pick, the last two clips are "bad" then "zaishishi", and the
                    // answer box is back to "?".
                    Assert.Equal(new[] { "bad", "zaishishi" }, AudioSource.Played.TakeLast(2));
                    Assert.Equal("?", g.daan_Text.text);
                }
                Click(Pick(true));
            }
            Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void Xiaoqucunqianguan_PicksEachSpokenValue_ReplaysIt_AWrongOneShakes()
    {
        using (new Stage())
        {
            var g = Play<OTT_Xiaoqucunqianguan_1_0.XQCQG_Controller>(9);
            for (int i = 0; i < 5; i++)
            {
                Assert.True(Stage.Until(() => g.rowMajorNavi.enabled));
                Assert.Equal(i, Bar.index);
                // The wanted value is the spoken question: the latest clip starting with "tigan_",
                // minus those six characters. For example, "tigan_5" gives "5".
                var want = AudioSource.Played.Last(n => n.StartsWith("tigan_")).Substring(6);
                // Options match by the part of their sprite name before the first underscore.
                Transform Pick(bool right) => g.xuanxiang_Group.Cast<Transform>().Select(t => t.GetChild(0)).First(t => (t.GetComponent<Image>().sprite.name.Split('_')[0] == want) == right);
                if (i == 0)
                {
                    // Clips played before the replay are skipped, so the check sees only what the
                    // replay button caused, which must be the same question again.
                    int n = AudioSource.Played.Count;
                    Click(((Button)WisGlobal3.WisGet("replay")).transform);
                    Assert.True(Stage.Until(() => g.rowMajorNavi.enabled));
                    Assert.Equal("tigan_" + want, AudioSource.Played.Skip(n).Last());
                    Click(Pick(false));
                    Assert.True(Stage.Until(() => g.rowMajorNavi.enabled));
                    Assert.Equal("doudong", Pick(false).GetComponent<Animator>().LastTrigger);
                    Assert.Equal("bad", AudioSource.Played.Last());
                }
                Click(Pick(true));
            }
            Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void Zzjj_PicksEachSumEqualToTheNumber_TheFourthWrongBringsHelp()
    {
        using (new Stage())
        {
            var g = Play<ZZJJ_Controller>(16);
            for (int i = 0; i < 5; i++)
            {
                Assert.True(Stage.Until(() => g.rowMajorNavi.enabled));
                Assert.Equal(i, Bar.index);
                // The target number is the answer text, and each option holds an expression that
                // Stage.Eval reduces to a number.
                var want = int.Parse(g.daan_Text.text);
                Transform Pick(bool right) => g.shou_pos_list.First(t => (Stage.Eval(t.GetComponentInChildren<Text>().text) == want) == right);
                // The condition i == 0 makes this loop run four wrong picks in round 0 and none in
                // the other rounds.
                for (int k = 1; i == 0 && k <= 4; k++)
                {
                    Click(Pick(false));
                    Assert.True(Stage.Until(() => g.rowMajorNavi.enabled));
                    Assert.Equal("doudong", Pick(false).GetComponent<Animator>().LastTrigger);
                    // The first three wrong picks end on "bad", "zaishishi", while the fourth ends
                    // on "zaishishi", "error_16". For example, k = 4 selects the second array.
                    Assert.Equal(k < 4 ? new[] { "bad", "zaishishi" } : new[] { "zaishishi", "error_16" }, AudioSource.Played.TakeLast(2));
                }
                Click(Pick(true));
            }
            Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void Fkgsc_PicksEachDifference_AWrongOneShakes()
    {
        using (new Stage())
        {
            var g = Play<FKGSC_Controller>(13);
            for (int i = 0; i < 5; i++)
            {
                Assert.True(Stage.Until(() => g.rowMajorNavi.enabled));
                Assert.Equal(i, Bar.index);
                // The answer is the value of the question's first line as an expression, turned to
                // text and matched exactly against option labels.
                var want = Stage.Eval(g.tigan_parent.transform.GetChild(0).GetComponent<Text>().text).ToString();
                Transform Pick(bool right) => g.shou_pos_list.First(t => (t.GetComponentInChildren<Text>().text == want) == right);
                if (i == 0)
                {
                    Click(Pick(false));
                    Assert.True(Stage.Until(() => g.rowMajorNavi.enabled));
                    Assert.Equal("doudong", Pick(false).GetComponent<Animator>().LastTrigger);
                    Assert.Equal("bad", AudioSource.Played.Last());
                    // The question's second child must stay hidden after a wrong pick.
                    Assert.False(g.tigan_parent.transform.GetChild(1).gameObject.activeSelf);
                }
                Click(Pick(true));
            }
            Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void Dqq_PutsTheHorseOnTheSwingOfItsNumber_AWrongOneIsTold()
    {
        using (new Stage())
        {
            var g = Play<DQQ_Controller>(12);
            for (int i = 0; i < 5; i++)
            {
                Assert.True(Stage.Until(() => g.rowMajorNavi.enabled));
                Assert.Equal(i, Bar.index);
                // want is the answer text, and an option is right when its expression evaluates to
                // that text.
                var want = g.daan_Text.text;
                Transform Pick(bool right) => g.shou_pos_list.First(t => (Stage.Eval(t.GetComponentInChildren<Text>().text).ToString() == want) == right);
                if (i == 0)
                {
                    Click(Pick(false));
                    Assert.True(Stage.Until(() => g.rowMajorNavi.enabled));
                    Assert.Equal(new[] { "bad", "zaishishi" }, AudioSource.Played.TakeLast(2));
                    // A wrong pick plays "bad", "zaishishi" and fires "false" on the horse's
                    // animator rather than shaking the option.
                    Assert.Equal("false", g.drag_Ma.GetComponentInChildren<Animator>().LastTrigger);
                    // Round 0 then answers right and restarts the game with AgainBtnClick. After
                    // the restart, want is read again from the answer box before the right pick
                    // below.
                    Click(Pick(true));
                    g.AgainBtnClick();
                    Assert.True(Stage.Until(() => g.rowMajorNavi.enabled));
                    want = g.daan_Text.text;
                }
                Click(Pick(true));
            }
            Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void Sjfc_FillsTheWheelsHolesInTurn_AWrongFillComesBack()
    {
        using (new Stage())
        {
            var g = Play<SJFC_Controller>(14);
            // Tu(k) is the picture in wheel spot k; the first visible one fixes where the number
            // sequence starts.
            Image Tu(int k) => g.motianlun_Group.GetChild(k).GetChild(0).GetChild(0).GetComponent<Image>();
            // pieces is a lazy query that runs again on each use, so it lists the pieces currently
            // in the tray slots rather than a snapshot.
            var pieces = g.drag_Group.Cast<Transform>().Where(t => t.childCount > 0).Select(t => t.GetChild(0));
            bool mistake = true;
            for (int i = 0; i < 5; i++)
            {
                // Here the round also waits for the overlay panel to close.
                Assert.True(Stage.Until(() => g.rowMajorNavi.enabled && !g.zhezhaoPanel.activeSelf));
                Assert.Equal(i, g.jindulanController.index);
                int j = Enumerable.Range(0, 6).First(k => Tu(k).gameObject.activeSelf);
                // Sprite names are "tu" plus a number, and spot k holds begin + k. For example,
                // "tu7" visible at spot 2 gives begin 5, so a hole at spot 4 wants "tu9".
                int begin = int.Parse(Tu(j).sprite.name.Substring(2)) - j;
                for (int n = 0; n < 3; n++)
                {
                    // The hole to fill is the spot whose cursor marker is showing.
                    int hole = Enumerable.Range(0, 6).First(k => g.guangbiao_Group.GetChild(k).GetChild(0).gameObject.activeSelf);
                    var right = pieces.FirstOrDefault(t => t.GetComponent<Image>().sprite.name == "tu" + (begin + hole));
                    // On the mistake pass, the first fill uses any other piece. If no piece
                    // carries the wanted number, right is null and the first tray piece is
                    // clicked.
                    Click(mistake && n == 0 ? pieces.First(t => t != right) : right ?? pieces.First());
                }
                // The mistake round must hand every piece back to a slot and play "bad",
                // "zaishishi". i-- then repeats the same round number, since the progress index is
                // checked against i.
                if (mistake)
                {
                    mistake = false;
                    Assert.True(Stage.Until(() => !g.zhezhaoPanel.activeSelf));
                    Assert.Equal(new[] { "bad", "zaishishi" }, AudioSource.Played.TakeLast(2));
                    Assert.All(g.drag_Group.Cast<Transform>(), t => Assert.Equal(1, t.childCount));
                    i--;
                }
            }
            Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void Zpy_FillsTheNeighboursOfTheShownNumber_SwappedIsWrong()
    {
        using (new Stage())
        {
            var g = Play<ZPY_Controller>(15);
            // Shown reads the number from the sprite under parent that lies nearest to at in world
            // space, taking the sprite name past its fifth character.
            int Shown(Transform parent, Transform at) => int.Parse(parent.Cast<Transform>().OrderBy(v => (v.position - at.position).magnitude).First().GetComponent<SpriteRenderer>().sprite.name.Substring(5));
            // Piece(n) is the tray piece whose nearest option number shows n.
            Transform Piece(int n) => g.xuanxiang_Group.Cast<Transform>().Where(t => t.childCount > 0).Select(t => t.GetChild(0)).First(t => Shown(g.shuzi_xuanxiang_Parent, t) == n);
            for (int i = 0; i < 5; i++)
            {
                Assert.True(Stage.Until(() => g.rowMajorNavi.enabled && !g.zhezhaoPanel.activeSelf));
                Assert.Equal(i, g.jindulanController.index);
                // mid is the number shown at the middle shadow slot; the answer is mid - 1 in the
                // first slot, then mid + 1 in the second.
                int mid = Shown(g.shuzi_yinying_Parent, g.yinying_Group.GetChild(1));
                if (i == 0)
                {
                    // Round 0 places one piece, restarts with AgainBtnClick, and lets half a
                    // second pass. It then reads mid again before trying the swapped order.
                    Click(Piece(mid - 1));
                    g.AgainBtnClick();
                    Assert.True(Stage.Until(() => g.rowMajorNavi.enabled && !g.zhezhaoPanel.activeSelf));
                    Engine.Run(0.5f);
                    mid = Shown(g.shuzi_yinying_Parent, g.yinying_Group.GetChild(1));
                    Click(Piece(mid + 1));
                    // The first slot takes mid + 1 straight away; only the second fill shows the
                    // order is wrong, after which the first slot must be empty again.
                    Assert.Equal(1, g.yinying_Group.GetChild(0).GetChild(0).childCount);
                    Click(Piece(mid - 1));
                    Assert.True(Stage.Until(() => g.rowMajorNavi.enabled && !g.zhezhaoPanel.activeSelf));
                    Engine.Run(0.1f);
                    Assert.Equal(new[] { "bad", "zaishishi" }, AudioSource.Played.TakeLast(2));
                    Assert.Equal(0, g.yinying_Group.GetChild(0).GetChild(0).childCount);
                }
                // The cursor marker sits on the first slot before any fill and moves to the second
                // after one.
                Assert.True(g.guangbiao_Group.GetChild(0).GetChild(0).gameObject.activeSelf);
                Click(Piece(mid - 1));
                Assert.True(g.guangbiao_Group.GetChild(1).GetChild(0).gameObject.activeSelf);
                Click(Piece(mid + 1));
            }
            Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));
            // No entry after the first in sequence_list may equal zero written with two decimals.
            Assert.DoesNotContain(0f.ToString("0.00"), g.sequence_list.Skip(1));
            Assert.Empty(Engine.Errors);
        }
    }

    /// Launches the game, then lets the loading screen of the jump before it finish too.
    static T Play<T>(int id) where T : UnityEngine.Object
    {
        // One second of engine time after launch lets loading finish before the controller is
        // looked up. FindObjectOfType returns null if there is none, which fails at first use.
        Stage.Launch(id);
        Engine.Run(1);
        Assert.False(Stage.Popup("Loading").activeSelf);
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    /// <summary>
    /// The shared progress bar, looked up in the WisGlobal3 registry on every use.
    /// </summary>
    static JinDuTiao_Controller Bar => (JinDuTiao_Controller)WisGlobal3.WisGet("progressbar");

    /// Moves the cursor to the target with the arrow keys, then presses OK.
    static void Click(Transform target)
    {
        // The cursor gets at most twelve arrow presses, each along the axis with the larger screen
        // offset; for example, an offset of (30, -5) presses right. Once within one unit the loop
        // stops, and if twelve presses don't get there, OK is pressed wherever the cursor is.
        var cursor = (Transform)WisGlobal3.WisGet("Cursor");
        for (int i = 0; i < 12; i++)
        {
            Vector2 d = MultiInputHelper.GetScreenPos(target) - MultiInputHelper.GetScreenPos(cursor);
            if (d.magnitude < 1) break;
            Input.Press(Math.Abs(d.y) > Math.Abs(d.x) ? (d.y > 0 ? KeyCode.UpArrow : KeyCode.DownArrow) : (d.x > 0 ? KeyCode.RightArrow : KeyCode.LeftArrow));
            // Waits for the move to finish before measuring again; this wait is not asserted.
            Stage.Until(() => !Input.Busy);
        }
        Input.Press(KeyCode.Return);
        // A tenth of a second lets the game take the OK before the caller checks anything.
        Engine.Run(0.1f);
    }
}
