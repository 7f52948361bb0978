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
                Assert.True(Stage.Until(() => c.rowMajorNavi.enabled && c.rowMajorNavi._targets[0].IsChildOf(c.jinbi_group)));
                var heard = PinyinDB_1_0.PinyinDB.PinyinToUnicode(AudioSource.Played.Last());
                var coins = c.rowMajorNavi._targets.Take(4).ToList();
                var coin = coins.Single(t => heard.EndsWith(Label(t)));
                if (round == 0)
                {
                    Stage.Click(coins.First(t => t != coin));
                    Assert.True(Stage.Until(() => c.rowMajorNavi.enabled));
                    Assert.Equal(new[] { "bad", "zaishishi" }, AudioSource.Played.TakeLast(2));
                    Assert.Equal(coins, c.rowMajorNavi._targets.Take(4));
                }
                var final = Label(coin);
                Stage.Click(coin);
                Assert.True(Stage.Until(() => c.rowMajorNavi.enabled && c.rowMajorNavi._targets[0].IsChildOf(c.wawa_group)));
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
                Assert.Equal(7 - pick % 7, nuts.Count);
                var nut = nuts.Single(t => "PY_" + Label(t) == heard);
                if (pick == 0)
                {
                    Stage.Click(nuts.First(t => t != nut));
                    Assert.Contains("Wrong", AudioSource.Played);
                    Assert.True(Stage.Until(() => navi.enabled));
                    Assert.Equal(heard, AudioSource.Played.Last());
                }
                Stage.Click(nut);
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
                Assert.True(Stage.Until(() => g.CanTouch && g.m_Text.text.Contains("_")));
                var (shown, heard) = (g.m_Text.text, AudioSource.Played.Last());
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
                Assert.True(Stage.Until(() => g.m_JinduSlider.value == (round + 1) * 0.1f));
            }
            Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));
            Assert.Empty(Engine.Errors);
        }
    }

    static string Label(Transform t) => t.GetComponentInChildren<Text>().text;
}
