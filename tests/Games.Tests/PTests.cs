/*
 * Plays five pinyin games from launch to the replay popup. Each answer is read from the latest
 * clip and the labels on screen. The first round checks that a wrong answer is refused without
 * moving on. Input goes through Stage.Click, Stage.Key and Input.Press, and Label reads an
 * element's first Text. Two games compare clips only after passing them through
 * PinyinDB.PinyinToUnicode.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PTests
{
    [Fact]
    public void Zhuawawa_PaysTheCoinOfTheHeardFinalThenClawsItsToy_TenTimes()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(69);
            var c = Object.FindObjectOfType<PY_Zhuawawa_1_0.ZWW_Controller>();
            for (int round = 0; round < 10; round++)
            {
                // The coin stage is up when the navigator's first target sits under jinbi_group;
                // the toy stage is up when it sits under wawa_group.
                Assert.True(Stage.Until(() => c.rowMajorNavi.enabled && c.rowMajorNavi._targets[0].IsChildOf(c.jinbi_group)));
                var heard = PinyinDB_1_0.PinyinDB.PinyinToUnicode(AudioSource.Played.Last());
                var coins = c.rowMajorNavi._targets.Take(4).ToList();
                // The right coin is the one whose label ends the heard syllable; Single throws if
                // two labels both fit.
                var coin = coins.Single(t => heard.EndsWith(Label(t)));
                if (round == 0)
                {
                    Stage.Click(coins.First(t => t != coin));
                    Assert.True(Stage.Until(() => c.rowMajorNavi.enabled));
                    Assert.Equal(new[] { "bad", "zaishishi" }, AudioSource.Played.TakeLast(2));
                    // A wrong coin must leave the same four coins in the same order.
                    Assert.Equal(coins, c.rowMajorNavi._targets.Take(4));
                }
                var final = Label(coin);
                Stage.Click(coin);
                Assert.True(Stage.Until(() => c.rowMajorNavi.enabled && c.rowMajorNavi._targets[0].IsChildOf(c.wawa_group)));
                // A toy's label is its Texts joined in order, with "_" as the blank. Filling the
                // blank with the chosen final must spell the heard syllable exactly.
                Stage.Click(c.rowMajorNavi._targets.Take(4).Single(t => heard == string.Concat(t.GetChild(0).GetComponentsInChildren<Text>().Select(x => x.text)).Replace("_", final)));
                Assert.True(Stage.Until(() => AudioSource.Played.Last() == "nizhenbang"));
            }
            Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void PickPineNuts_PicksTheNutOfTheHeardLetter_ThreeRoundsOfSeven()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(67);
            var g = Object.FindObjectOfType<OTT_PICKPINENUTS_1_0.JSZ_GameLogic>();
            var navi = g.doublePlayer.rowMajorNavi;
            for (int pick = 0; pick < 21; pick++)
            {
                Assert.True(Stage.Until(() => navi.enabled));
                var heard = AudioSource.Played.Last();
                var nuts = navi._targets.Where(t => t.GetComponent<Button>().enabled && t.GetComponentInChildren<Text>()).ToList();
                // Each of the three rounds starts with seven nuts and loses one per pick: pick 0
                // sees 7, pick 6 sees 1, and pick 7 sees 7 again.
                Assert.Equal(7 - pick % 7, nuts.Count);
                // The heard clip is "PY_" plus the nut's label.
                var nut = nuts.Single(t => "PY_" + Label(t) == heard);
                if (pick == 0)
                {
                    Stage.Click(nuts.First(t => t != nut));
                    Assert.Contains("Wrong", AudioSource.Played);
                    Assert.True(Stage.Until(() => navi.enabled));
                    Assert.Equal(heard, AudioSource.Played.Last());
                }
                Stage.Click(nut);
                // !nut is Unity's destroyed-object check, so this waits until the picked nut is
                // destroyed.
                Assert.True(Stage.Until(() => !nut));
            }
            Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void PinyinCamera_FillsTheBlankOfTheHeardSyllable_ThreePhotos()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(70);
            var g = Object.FindObjectOfType<OTTpinyin_PinyinCamera_1_0.OYCAMERA_GameLogic>();
            for (int round = 0; round < 3; round++)
            {
                if (round == 1)
                {
                    // OK as the question shows, before its clip has had its second: not judged
                    Assert.True(Stage.Until(() => g.m_Text.text.Contains("_")));
                    // Only clips played after this OK are checked.
                    int played = AudioSource.Played.Count;
                    Stage.Key(KeyCode.Return);
                    Assert.DoesNotContain(AudioSource.Played.Skip(played), n => n is "Good" or "Bad");
                }
                Assert.True(Stage.Until(() => g.CanTouch && g.m_Text.text.Contains("_")));
                var (shown, heard) = (g.m_Text.text, AudioSource.Played.Last());
                // The right button is the one whose label, put in the blank, spells the heard
                // clip.
                var right = g.ButtonsObjs.Single(b => shown.Replace("_", Label(b.transform)) == heard).transform;
                if (round == 0)
                {
                    Stage.Click(g.ButtonsObjs.First(b => b.transform != right).transform);
                    Assert.Contains("Bad", AudioSource.Played);
                    Assert.True(Stage.Until(() => g.CanTouch));
                    Assert.Equal(shown, g.m_Text.text);
                }
                Stage.Click(right);
                Assert.Equal("Good", AudioSource.Played.Last());
                // Each photo moves the slider a tenth; after round 2 it must read (2 + 1) * 0.1f.
                Assert.True(Stage.Until(() => g.m_JinduSlider.value == (round + 1) * 0.1f));
            }
            Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void Wajinkuang_FiresTheClawAtTheNuggetThatEndsTheHeardSyllable_SixTimes()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(71);
            var g = Object.FindObjectOfType<OTTpinyin_Wajinkuang_1_0.WJK_GameLogic>();
            int Tips() => g.m_ZSTips.Count(t => t.activeSelf);
            for (int round = 0; round < 6; round++)
            {
                // A round is ready when the claw is idle, one tip is lit per catch so far, and all
                // five nuggets have grown to full scale.
                Assert.True(Stage.Until(() => !g.IsZhua && Tips() == round && g.m_GoldPar.childCount == 5 && g.m_GoldPar.Cast<Transform>().All(t => t.localScale.x > 0.999f)));
                var (shown, heard) = (g.m_TarText.text, PinyinDB_1_0.PinyinDB.PinyinToUnicode(AudioSource.Played.Last()));
                var golds = g.m_GoldPar.GetComponentsInChildren<OTTpinyin_Wajinkuang_1_0.MJK_Gold>();
                // The right nugget's text, appended to the shown start, spells the heard syllable.
                var right = golds.Single(x => shown + x.m_ShowText.text == heard).transform;
                if (round == 0)
                {
                    Fire(g, golds.First(x => x.transform != right).transform);
                    Assert.True(Stage.Until(() => AudioSource.Played.Last() == "BadNPC"));
                    Assert.True(Stage.Until(() => !g.IsZhua));
                    // A miss lights no tip and leaves the target text as it was.
                    Assert.Equal(0, Tips());
                    Assert.Equal(shown, g.m_TarText.text);
                }
                Fire(g, right);
                // A catch moves the nugget under the claw's hook.
                Assert.True(Stage.Until(() => right.parent == g.m_ZhuagouTar));
            }
            Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void PQ_JumpsEachObstacleByTheArrowOfTheHeardLetter_ToTheFinish()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(68);
            var g = Object.FindObjectOfType<OTT_PQ_1_0.PQ_GameLogic>();
            for (int q = 0; q < 10; q++)
            {
                Transform slots = null;
                // The live obstacle is child 3 of the first ground whose obstacle is showing with
                // its button enabled. The lambda stores it in slots as it checks.
                Assert.True(Stage.Until(() => (slots = g.tran_Grounds.Select(t => t.GetChild(3)).FirstOrDefault(s => s.gameObject.activeSelf && s.GetComponentInChildren<Button>().enabled)) != null));
                // Up is the right key when the upper slot's label is the last clip; otherwise down
                // is.
                bool up = Label(slots.GetChild(0)) == AudioSource.Played.Last();
                if (q == 0)
                {
                    Input.Press(up ? KeyCode.DownArrow : KeyCode.UpArrow);
                    Assert.True(Stage.Until(() => AudioSource.Played.Last() == "Wrong"));
                    Assert.True(Stage.Until(() => slots.GetComponentInChildren<Button>().enabled));
                }
                Input.Press(up ? KeyCode.UpArrow : KeyCode.DownArrow);
                // Progress rises a tenth per obstacle. Waiting until it passes the half-way mark,
                // for example above 0.05 after the first obstacle, needs no exact float match.
                Assert.True(Stage.Until(() => g.slider.value > (q + 0.5f) * 0.1f));
            }
            Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));
            // Of these three clips, only "Celebrate" may have played during the whole run.
            Assert.Equal(new[] { "Celebrate" }, AudioSource.Played.Intersect(new[] { "Obstacle", "Sad", "Celebrate" }));
            Assert.Empty(Engine.Errors);
        }
    }

    /// OK once the swinging claw points at the nugget.
    static void Fire(OTTpinyin_Wajinkuang_1_0.WJK_GameLogic g, Transform gold)
    {
        // Waits until the claw's down axis points within about two degrees of the nugget (cosine
        // above 0.9994), then fires and waits for the grab to start.
        Assert.True(Stage.Until(() => Vector3.Dot(g.m_RotPos.rotation * Vector3.down, (gold.position - g.m_RotPos.position).normalized) > 0.9994f));
        Input.Press(KeyCode.Return);
        Assert.True(Stage.Until(() => g.IsZhua));
    }

    static string Label(Transform t) => t.GetComponentInChildren<Text>().text;
}
