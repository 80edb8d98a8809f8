/*
 * Plays the three-dial cabinet lock through the mouse and checks both outcomes. The code that ends
 * on 237 swings the door to 90 degrees over about half a second, and the items' colliders are
 * enabled only once the door is fully open; after that the dials stop turning and an item inside
 * can be taken. Any other code leaves the door at 0 and the items out of reach.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class CombinationLockTests : PuzzleAreaTest
{
    static string Digits => string.Join("", Enumerable.Range(1, 3).Select(i => Find("LockDigit" + i).GetComponent<TMP_Text>().text));
    static Transform Door => Find("LockCabinetDoor").transform;
    static bool ItemsFree => Find("ImportantLetter").GetComponent<Collider>().enabled;

    [Fact]
    public void RightCodeOpensDoorOverHalfASecondFreesItemsAndFreezesTheDials()
    {
        Open("LockCabinet");
        CursorManager cursors = CursorManager.Instance;
        Engine.MoveMouseTo(((RectTransform)Find("LockDial1Up").transform).ScreenCenter());
        Engine.Step();
        Assert.Same(cursors.interactCursor, Cursor.currentTexture);   // a free cursor over a dial
        // From the starting 1, 1, 1, with digits from 1 to 9 that wrap, these turns give 2, 3 and
        // 8 (1 -> 9 -> 8).
        Dial("1Up", "2Up", "2Up", "3Down", "3Down");
        Assert.Equal("238", Digits);
        Dial("3Down");   // 1 -> 9 -> 8 -> 7
        Engine.Run(0.25f);
        Assert.InRange(Door.localEulerAngles.y, 20f, 80f);
        Assert.False(ItemsFree);
        Engine.Run(0.3f);
        Assert.Equal(90f, Door.localEulerAngles.y, 1);
        Assert.True(ItemsFree);

        // With working dials this would make 337, so reading 237 shows the dials are frozen once
        // the lock is open.
        Dial("1Up");
        Assert.Equal("237", Digits);
        Engine.MoveMouseTo(Camera.main.WorldToScreenPoint(Find("FrozenPizza").transform.position));
        Engine.Step();
        Assert.Same(cursors.interactCursor, Cursor.currentTexture);   // over an item it can take
        Engine.HoldKey(KeyCode.Mouse0);
        Engine.Step();
        Assert.Same(cursors.grabCursor, Cursor.currentTexture);
        Engine.ReleaseKey(KeyCode.Mouse0);
        Engine.Step();
        Assert.True(InventoryManager.Instance.HasItem("Pizza"));
    }

    [Fact]
    public void WrongCodeLeavesItShut()
    {
        Open("LockCabinet");
        ClickInRoom("ImportantLetter");   // behind the shut door
        Dial("1Up", "2Up", "2Up", "3Up", "3Up", "3Up", "3Up", "3Up");
        Dial("1Down", "1Down");   // 2 -> 1 -> wraps to 9
        Assert.Equal("936", Digits);
        Engine.Run(1f);
        Assert.Equal(0f, Door.localEulerAngles.y, 1);
        Assert.False(ItemsFree);
        Assert.Empty(InventoryManager.Instance.items);
    }
}
