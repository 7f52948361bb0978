using System;
using System.Linq;
using OTTUtils_1_0;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class N3Tests
{
    [Fact]
    public void Maxiaocongchuangguan_FiveSubtractionsOpenTheGates()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(17);
            var c = UnityEngine.Object.FindObjectOfType<YL_Maxiaocongchuangguan_1_0.MXCCG_Controller>();
            for (int q = 0; q < 5; q++)
            {
                Ready(c.zhezhaoPanel);
                var ab = c.tigan_text.text.TrimEnd('=').Split('-').Select(int.Parse).ToArray();
                var options = c.xuanxiang_group.Cast<Transform>().Select(o => o.GetChild(0)).ToList();
                if (q == 0)
                {
                    Click(options.First(o => o.GetComponentInChildren<Text>().text != (ab[0] - ab[1]).ToString()));
                    Assert.True(Stage.Until(() => AudioSource.Played.Last() == "zaishishi"));
                    Ready(c.zhezhaoPanel);
                    Assert.Equal("?", c.daan_text.text);
                }
                Click(options.First(o => o.GetComponentInChildren<Text>().text == (ab[0] - ab[1]).ToString()));
                Assert.True(Stage.Until(() => Stars == q + 1 || Shown("GameReplayPanel")));
            }
            Assert.True(Stage.Until(() => Shown("GameReplayPanel")));
        }
    }

    [Fact]
    public void PlantTheSeed_PicksTheTotalOfSeedsInThePits()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(18);
            var c = UnityEngine.Object.FindObjectOfType<YL_PlantTheSeed_1_0.GameCtrl>();
            for (int q = 0; q < 5; q++)
            {
                Assert.True(Stage.Until(() => c.rowMajorNavi.enabled && Mih._cursor.gameObject.activeSelf));
                var pit = c.pitArr.Single(p => p.gameObject.activeSelf);
                var sum = (pit.childCount * pit.GetComponentInChildren<YL_PlantTheSeed_1_0.SeedAttribute>().seedNumber).ToString();
                if (q == 0)
                {
                    Click(c.operationArr.First(o => o.GetComponentInChildren<Text>().text != sum));
                    Assert.True(Stage.Until(() => c.rowMajorNavi.enabled));
                    Assert.Equal("again", AudioSource.Played.Last());
                    Assert.True(pit.gameObject.activeSelf);
                }
                Click(c.operationArr.First(o => o.GetComponentInChildren<Text>().text == sum));
                Assert.True(Stage.Until(() => Stars == q + 1 || Shown("GameReplayPanel")));
            }
            Assert.True(Stage.Until(() => Shown("GameReplayPanel")));
        }
    }

    [Fact]
    public void TakeTheLift_OddNumbersTakeTheLeftLiftEvenTheRight()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(20);
            var c = UnityEngine.Object.FindObjectOfType<YL_TakeTheLift_1_0.DRALEMEX_InitGame>();
            for (int q = 0; q < 5; q++)
            {
                Assert.True(Stage.Until(() => c.rowMajorNavi.enabled && Mih._cursor.gameObject.activeSelf));
                var n = int.Parse(c.showNumber.text);
                if (q == 0)
                {
                    Click(c.button_DoorClick[n % 2].transform);
                    Assert.True(Stage.Until(() => c.rowMajorNavi.enabled));
                    Assert.Equal("wrong", AudioSource.Played.Last());
                    Assert.Equal(n.ToString(), c.showNumber.text);
                }
                Click(c.button_DoorClick[1 - n % 2].transform);
                Assert.True(Stage.Until(() => AudioSource.Played.Last() == n.ToString()));
                Assert.True(Stage.Until(() => Stars == q + 1 || Shown("GameReplayPanel")));
            }
            Assert.True(Stage.Until(() => Shown("GameReplayPanel")));
        }
    }

    [Fact]
    public void Xiuguandao_PicksTheClockShowingTheHour()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(22);
            var c = UnityEngine.Object.FindObjectOfType<YL_Xiuguandao_1_0.XGD_Controller>();
            var clocks = c.xuanxiang_group.Cast<Transform>().Select(o => o.GetChild(0)).ToList();
            Func<Transform, string> face = o => o.Cast<Transform>().Single(f => f.gameObject.activeSelf).GetComponent<Image>().sprite.name;
            for (int q = 0; q < 5; q++)
            {
                Ready(c.zhezhaoPanel);
                var label = c.tigan_list_obj.GetComponentsInChildren<Text>().Last().text;
                var hour = "clock" + label.Split(' ')[0];
                if (q == 0)
                {
                    Click(clocks.First(o => face(o) != hour));
                    Assert.Equal("dudu", AudioSource.Played.Last());
                    Ready(c.zhezhaoPanel);
                    Assert.Single(c.tigan_list_obj.GetComponentsInChildren<Text>());
                }
                Click(clocks.First(o => face(o) == hour));
                Assert.True(Stage.Until(() => Stars == q + 1 || AudioSource.Played.Last() == "dianliu"));
            }
            Assert.True(Stage.Until(() => Shown("GameReplayPanel")));
        }
    }

    [Fact]
    public void Xiaoxiaojianyanyuan_CountsTheToysInTheBox()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(21);
            var c = UnityEngine.Object.FindObjectOfType<YL_Xiaoxiaojianyanyuan_1_0.XXJYY_Controller>();
            var options = c.xuanxiang_Group.Cast<Transform>().Select(o => o.GetChild(0)).ToList();
            for (int q = 0; q < 5; q++)
            {
                Ready(c.zhezhaoPanel);
                var toys = c.chuansongdai_UI.transform.GetChild(0).GetChild(0).Cast<Transform>().Count(t => t.gameObject.activeSelf).ToString();
                if (q == 0)
                {
                    Click(options.First(o => o.GetComponentInChildren<Text>().text != toys));
                    Assert.True(Stage.Until(() => AudioSource.Played.Last() == "zaishishi"));
                    Ready(c.zhezhaoPanel);
                    Assert.Equal(0, c.ti_index);
                }
                Click(options.First(o => o.GetComponentInChildren<Text>().text == toys));
                Assert.True(Stage.Until(() => c.jindulanController.index == q + 1 || Shown("GameReplayPanel")));
            }
            Assert.True(Stage.Until(() => Shown("GameReplayPanel")));
        }
    }

    [Fact]
    public void Yuzhoushijianzhan_MatchesThePairsOfClocks()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(23);
            var c = UnityEngine.Object.FindObjectOfType<YL_Yuzhoushijianzhan_1_0.YZSJZ_Controller>();
            var cards = c.kapianParent.Cast<Transform>().Select(k => k.GetChild(0)).ToList();
            Func<Transform, string> face = k => k.GetChild(0).GetChild(0).GetComponent<Image>().sprite.name;
            for (int q = 0; q < 5; q++)
            {
                Ready(c.zhezhaoPanel, c.rowMajorNavi);
                if (q == 0)
                {
                    Click(cards[0]);
                    Click(cards.First(k => face(k) != face(cards[0])));
                    Assert.True(Stage.Until(() => AudioSource.Played.Last() == "zaishishi"));
                    Ready(c.zhezhaoPanel);
                    Assert.True(cards.All(k => k.gameObject.activeSelf));
                }
                foreach (var pair in cards.GroupBy(face))
                {
                    Ready(c.zhezhaoPanel);
                    Click(pair.First());
                    Click(pair.Last());
                    Assert.True(Stage.Until(() => !pair.First().gameObject.activeSelf));
                }
                Assert.True(Stage.Until(() => c.jindulanController.index == q + 1 || Shown("GameReplayPanel")));
            }
            Assert.True(Stage.Until(() => Shown("GameReplayPanel")));
        }
    }

    [Fact]
    public void ZhaiGuoZi_TapsTheTreeWithTheNumberOfFruits()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(24);
            var c = UnityEngine.Object.FindObjectOfType<YL_ZhaiGuoZi_1_0.GameCtrl>();
            var buttons = c.shou_pos_list;
            for (int q = 0; q < 5; q++)
            {
                Assert.True(Stage.Until(() => c.rowMajorNavi.enabled && Mih._cursor.gameObject.activeSelf && c.textNumber.gameObject.activeSelf));
                var fruits = c.treeParent.Cast<Transform>().Where(t => t.gameObject.activeSelf).OrderBy(t => t.localPosition.x)
                    .Select(t => t.GetChild(1).Cast<Transform>().Count(s => s.childCount > 0).ToString()).ToList();
                var n = c.textNumber.text;
                if (q == 0)
                {
                    Click(buttons[fruits.IndexOf(n) ^ 1]);
                    Assert.True(Stage.Until(() => c.rowMajorNavi.enabled));
                    Assert.Equal("again", AudioSource.Played.Last());
                    Assert.Equal(n, c.textNumber.text);
                    Engine.Run(1);
                }
                Click(buttons[fruits.IndexOf(n)]);
                Assert.True(Stage.Until(() => Stars == q + 1 || Shown("GameReplayPanel")));
            }
            Assert.True(Stage.Until(() => Shown("GameReplayPanel")));
        }
    }

    [Fact]
    public void Shouyintai_PaysThePriceWithNotes_ANoteTakenBackLeavesItsSlotForTheNext()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(19);
            var c = UnityEngine.Object.FindObjectOfType<YL_Shouyintai_1_0.SYT_Controller>();
            var notes = c.xuanxiang_Parent.Cast<Transform>().Select(o => o.GetChild(0)).ToDictionary(o => int.Parse(o.GetComponent<Image>().sprite.name.Replace("yuan", "")));
            var price = c.tiganPanel_trans.GetComponentsInChildren<Text>().Last();
            var ensure = c.rowMajorNavi._targets.Last(t => t && t.name == "EnsureBtnClick");
            for (int q = 0; q < 5; q++)
            {
                Ready(c.zhezhaoPanel, c.rowMajorNavi);
                int left = int.Parse(price.text), paid = 0;
                if (q == 0)
                {
                    Click(notes[50]);
                    Click(c.qianParent.GetChild(0).GetChild(0));
                    Assert.False(c.qianParent.GetChild(0).GetChild(0).gameObject.activeSelf);
                    Click(notes[left == 1 ? 5 : 1]);
                    Click(ensure);
                    Assert.Equal("bad", AudioSource.Played.Last());
                    Ready(c.zhezhaoPanel, c.rowMajorNavi);
                    Assert.Equal(left.ToString(), price.text);
                }
                for (; left > 0; paid++)
                {
                    var n = notes.Keys.Where(k => k <= left).Max();
                    Click(notes[n]);
                    left -= n;
                }
                if (paid < 3) Click(ensure);
                Assert.True(Stage.Until(() => Stars == q + 1 || Shown("GameReplayPanel")));
            }
            Assert.True(Stage.Until(() => Shown("GameReplayPanel")));
        }
    }

    [Fact]
    public void Zizhucanting_PicksTheNthDishFromTheLeft()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(25);
            var c = UnityEngine.Object.FindObjectOfType<YL_Zizhucanting_1_0.ZZCT_Controller>();
            for (int q = 0; q < 5; q++)
            {
                Ready(c.zhezhaoPanel, c.rowMajorNavi);
                var said = AudioSource.Played.Last(n => n.StartsWith("left"));
                var plate = c.shou_pos_list[int.Parse(said.Substring(4)) - 1];
                if (q == 0)
                {
                    Click(c.shou_pos_list.First(p => p != plate));
                    Assert.True(Stage.Until(() => AudioSource.Played.Last() == "zaishishi"));
                    Ready(c.zhezhaoPanel, c.rowMajorNavi);
                    Assert.Equal(0, c.ti_index);
                }
                Click(plate);
                Assert.True(Stage.Until(() => Stars == q + 1 || Shown("GameReplayPanel")));
            }
            Assert.True(Stage.Until(() => Shown("GameReplayPanel")));
        }
    }

    static MultiInputHelper Mih => (MultiInputHelper)WisGlobal3.WisGet("MultiInputHelper");
    static GameObject Under => EventSystem.RaycastTop(Mih.GetPos());
    static int Stars => ((JinDuTiao_Controller)WisGlobal3.WisGet("progressbar")).index;
    static bool Shown(string popup) => Stage.Popup(popup).activeSelf;
    static void Ready(GameObject mask, Behaviour navi = null) => Assert.True(Stage.Until(() => !mask.activeSelf && (navi == null || navi.enabled) && Mih._cursor.gameObject.activeSelf));

    /// Moves the cursor right until it is over t, then presses OK.
    static void Click(Transform t)
    {
        for (int i = 0; i < 20 && !(Under && Under.transform.IsChildOf(t)); i++) { Input.Press(KeyCode.RightArrow); Engine.Run(0.1f); }
        Assert.True(Under.transform.IsChildOf(t));
        Input.Press(KeyCode.Return);
        Engine.Run(0.1f);
    }
}
