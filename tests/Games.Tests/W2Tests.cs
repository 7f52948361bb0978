using System.Linq;
using OTTUtils_1_0;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class W2Tests
{
    [Fact]
    public void XingZhuangXiaoGuai_PicksTheNamedShape_AWrongOneShakesAndStays()
    {
        using (var stage = new Stage())
        {
            Stage.Launch(40);
            var g = Object.FindObjectOfType<OTT_XingZhuangXiaoGuai_1_0.GameLogic>();
            for (int q = 0; q < 5; q++)
            {
                W1.WaitForInput();
                var shape = AudioSource.Played.Last(c => c.StartsWith("shape_")).Substring(6);
                var options = g._options.Cast<Transform>().ToList();
                System.Func<Transform, bool> right = o => o.GetChild(0).GetComponent<Image>().sprite.name == shape;
                if (q == 0)
                {
                    W1.Click(options.First(o => !right(o)));
                    Engine.Run(1);
                    Assert.Equal("wrong", AudioSource.Played.Last());
                    Assert.Equal(0, W1.Stars);
                }
                W1.Click(options.First(right));
                Assert.True(Stage.Until(() => W1.Stars == q + 1));
            }
            W1.WaitForWin();
        }
    }
}
