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
            Stage.Launch(49);
            var g = Object.FindObjectOfType<OTT_Shiwukeyizhemefen_1_0.GameLogic>();
            Button btnL = g.btnL.GetComponent<Button>(), btnR = g.btnR.GetComponent<Button>();
            for (int round = 1; round <= 5; round++)
            {
                Assert.True(Stage.Until(() => !g.result.gameObject.activeSelf && g.rmn.enabled && btnL.interactable));
                int n = int.Parse(g.qusetion.text);
                Press(KeyCode.Return);
                Assert.Equal("1", g.countL.text);
                while (!g.result.gameObject.activeSelf)
                {
                    Assert.True(Stage.Until(() => g.rmn.enabled && btnR.interactable || g.result.gameObject.activeSelf));
                    if (!g.result.gameObject.activeSelf) Press(KeyCode.Return);
                }
                Assert.Equal($"1+{n - 1}={n}", g.result.GetChild(0).GetComponent<Text>().text);
                Assert.Equal(round - 1, Object.FindObjectOfType<JinDuTiao_Controller>().index);
            }
            Assert.True(Stage.Until(() => Stage.Popup("GameReplayPanel").activeSelf));
            Assert.Empty(Engine.Errors);
        }
    }

    static void Press(KeyCode key)
    {
        Input.Press(key);
        Stage.Until(() => !Input.Busy);
        Engine.Run(0.1f);
    }
}
