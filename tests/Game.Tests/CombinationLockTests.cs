using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CombinationLockTests : GameTest
{
    CombinationLock lockScript;
    Transform door;
    BoxCollider item;
    TextMeshProUGUI[] digits;
    readonly Dictionary<string, Button> buttons = new Dictionary<string, Button>();

    void BuildLock()
    {
        Engine.Build(() =>
        {
            Transform canvas = Canvas();
            lockScript = Add<CombinationLock>("Lock");
            door = new GameObject("Door").transform;
            item = Add<BoxCollider>("Item");
            digits = new[] { UIText("D1", canvas), UIText("D2", canvas), UIText("D3", canvas) };
            lockScript.digitTexts = digits;
            lockScript.doorTransform = door;
            lockScript.itemsInside = new List<GameObject> { item.gameObject };
            var methods = new System.Action[] { lockScript.Digit1Up, lockScript.Digit1Down, lockScript.Digit2Up, lockScript.Digit2Down, lockScript.Digit3Up, lockScript.Digit3Down };
            string[] names = { "1Up", "1Down", "2Up", "2Down", "3Up", "3Down" };
            for (int i = 0; i < 6; i++)
            {
                Button b = UIButton(names[i], canvas, 200 + 150 * (i / 2), i % 2 == 0 ? 600 : 400);
                b.onClick.AddListener(new UnityEngine.Events.UnityAction(methods[i]));
                buttons[names[i]] = b;
            }
        });
        Engine.Step();
    }

    void Press(string button, int times = 1)
    {
        for (int i = 0; i < times; i++) Engine.ClickUI(buttons[button].gameObject);
    }

    [Fact]
    public void RightCodeOpensDoorOverHalfASecondAndFreesItems()
    {
        BuildLock();
        Assert.False(item.enabled);
        Press("1Up");
        Press("2Up", 2);
        Press("3Down", 3);   // 1 -> 9 -> 8 -> 7
        Assert.Equal(new[] { "2", "3", "7" }, new[] { digits[0].text, digits[1].text, digits[2].text });

        Engine.Run(0.25f);
        float halfway = door.localEulerAngles.y;
        Assert.InRange(halfway, 20f, 80f);
        Assert.False(item.enabled);
        Engine.Run(0.3f);
        Assert.Equal(90f, door.localEulerAngles.y, 1);
        Assert.True(item.enabled);

        Press("1Up"); // frozen once unlocked
        Assert.Equal("2", digits[0].text);
    }

    [Fact]
    public void WrongCodeLeavesItShut()
    {
        BuildLock();
        Press("1Up");
        Press("2Up", 2);
        Press("3Up", 5);   // 2-3-6
        Press("1Down");    // 1 -> wraps 9 on a second press
        Press("1Down");
        Assert.Equal("9", digits[0].text);
        Engine.Run(1f);
        Assert.Equal(0f, door.localEulerAngles.y, 1);
        Assert.False(item.enabled);
    }
}
