/*
 * Drives the room's north-side puzzles through simulated clicks, keys and mouse moves: the cipher
 * note, the pizza box, the lock cabinet, the microwave, the receipt, the paper pile and the
 * drawers. PuzzleAreaTest puts every test in the room from its constructor and provides shared
 * steps. Its TakeLockItems and CookPizza chain the lock and microwave so that later tests can
 * reach the receipt and paper puzzles. Progress is saved in PlayerPrefs, so reloading the room
 * with ToRoom or LoadScene shows what a later visit keeps.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The north side of the start's room (example/Scenes.Puzzles.cs), played through input.</summary>
public abstract class PuzzleAreaTest : GameTest
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test starts in the room afresh.
    /// </summary>
    protected PuzzleAreaTest() => ToRoom();

    /// <summary>Waits until the line is on screen, then until the monologue is done.</summary>
    protected static bool Says(string line) =>
        Engine.RunUntil(() => Subtitle == line, 20) && Engine.RunUntil(() => !MonologueManager.Instance.IsBusy(), 10);

    /// <summary>Walks up to an object, clicks it and waits out the camera's move to a close-up.</summary>
    protected static void Open(string name) { Use(name); Engine.Run(0.6f); }

    /// <summary>
    /// Each argument is clicked as the button named LockDial followed by it, for example
    /// LockDial2Up.
    /// </summary>
    protected static void Dial(params string[] turns) { foreach (string t in turns) Click("LockDial" + t); }

    /// <summary>Opens the lock cabinet with its code (2-3-7) and takes the letter, then the pizza, staying in the close-up.</summary>
    protected static void TakeLockItems()
    {
        Open("LockCabinet");
        // A dial clicked more than once is listed once per click.
        Dial("1Up", "2Up", "2Up", "3Down", "3Down", "3Down");
        Engine.Run(0.6f);
        // The wait lets the cabinet open before its items are clicked.
        ClickInRoom("ImportantLetter");
        ClickInRoom("FrozenPizza");
    }

    /// <summary>Opens the inventory, selects an item and closes the inventory again.</summary>
    protected static void Select(string item) { Key(KeyCode.I); Engine.Run(0.3f); Click(item); Key(KeyCode.I); }

    /// <summary>How far the microwave's door has swung from shut, in degrees.</summary>
    protected static float DoorAngle => Quaternion.Angle(Find("MicrowaveDoor").transform.rotation, Quaternion.Euler(-90, 0, 0));
    /// <summary>
    /// These ten tile clicks turn the start order 4 5 _ 1 2 3 into 1 2 _ 3 4 5. One more click on
    /// tile 4 gives 1 2 3 _ 4 5, which opens the door.
    /// </summary>
    protected static readonly int[] MicrowaveSolution = { 2, 4, 5, 3, 1, 2, 4, 6, 5, 3 };

    /// <summary>In the microwave's close-up: the tiles put in order, the pizza cooked, and the receipt part taken.</summary>
    protected static void CookPizza()
    {
        // The solution plus the final click on tile 4 opens the door before the pizza goes in.
        foreach (int t in MicrowaveSolution.Append(4)) Click("MicrowaveTile" + t);
        Select("Pizza");
        ClickInRoom("MicrowaveSlot");
        // The receipt part is clicked only after it exists and the door has swung past 109°, just
        // short of its 110° open angle.
        Assert.True(Engine.RunUntil(() => Find("ReceiptPart") != null && DoorAngle > 109, 20));
        ClickInRoom("ReceiptPart");
    }
}

public class RoomPuzzleTests : PuzzleAreaTest
{
    [Fact]
    public void CipherNoteTakesTheSecretAndRemembersTheTypedText()
    {
        Program.Walk(Find("CipherNote"));
        Engine.Click();
        TextMeshProUGUI shown = Find("CipherText").GetComponent<TextMeshProUGUI>();
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Engine.TypeText("thank yx");
        Engine.Step();
        // Typed letters are spaced apart, a word gap shows as four spaces, blanks show as
        // underscores, and a wrong letter is wrapped in a red color tag.
        Assert.Equal("T H A N K    Y <color=#FF0000>X</color> _    _ _ _    _ _ _ _ _ _ _ ", shown.text);
        ToRoom();   // a new visit: the saved letters come back on the first look, the wrong one marked
        Program.Walk(Find("CipherNote"));
        Engine.Click();
        shown = Find("CipherText").GetComponent<TextMeshProUGUI>();
        Assert.Equal("T H A N K    Y <color=#FF0000>X</color> _    _ _ _    _ _ _ _ _ _ _ ", shown.text);
        Key(KeyCode.I);   // the inventory stays shut while typing
        Assert.False(InventoryManager.Instance.IsInventoryOpen());

        Key(KeyCode.Backspace);
        // Backspace removes the wrong X. Typing then goes on from the Return key press.
        Key(KeyCode.Return);
        Engine.TypeText("oufor");
        Engine.Step();
        // Part of the phrase is not enough to set cipherDecoded.
        Assert.False(AchievementManager.Instance.cipherDecoded);
        Engine.TypeText("playing");
        Engine.Step();
        Assert.Equal("T H A N K    Y O U    F O R    P L A Y I N G ", shown.text);
        // The full phrase fills every blank and sets cipherDecoded.
        Assert.True(AchievementManager.Instance.cipherDecoded);

        Key(KeyCode.Escape);
        Assert.Null(Find("CipherPanel"));
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        // Escape closes the cipher panel without opening the pause menu.
        Assert.False(PauseMenuManager.Instance.isPaused);
        // The text is saved lowercase and without spaces.
        Assert.Equal("thankyouforplaying", PlayerPrefs.GetString("CipherSavedText"));
        ToRoom();   // a new visit to the room
        Program.Walk(Find("CipherNote"));
        Engine.Click();
        Assert.Equal("T H A N K    Y O U    F O R    P L A Y I N G ", Find("CipherText").GetComponent<TextMeshProUGUI>().text);
    }

    [Fact]
    public void CloseUpViewOpensThePizzaLidAndShowsTheRazorBlade()
    {
        Transform head = Find("Head").transform;
        Open("PizzaBox");
        Camera cam = Camera.main;
        Assert.Equal(Find("PizzaView").transform.position, cam.transform.position);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);

        BoxCollider lid = Find("PizzaLid").GetComponent<BoxCollider>();
        void DragUp(float pixels)
        {
            // The press lands on the lid collider's centre as the close-up camera sees it.
            Engine.MoveMouseTo(cam.WorldToScreenPoint(lid.transform.TransformPoint(lid.center)));
            Engine.Step();
            Engine.HoldKey(KeyCode.Mouse0);
            Engine.Step();
            Engine.MoveMouse(0, pixels);
            Engine.Step();
            // While held, the lid opens 5° per pixel, so 20 px give 100° and 30 px give 150°.
            Assert.Equal(pixels * 5f, lid.transform.localEulerAngles.y, 1);
            Engine.ReleaseKey(KeyCode.Mouse0);
            Engine.Run(0.5f);
        }
        ClickInRoom("PoisonedPizza");   // under the shut lid
        Engine.Run(0.5f);
        // With the lid shut, clicking the pizza must not play its shock line.
        Assert.NotEqual(Find("PoisonedPizza").GetComponent<PoisonedPizza>().shockMonologue, Subtitle);
        DragUp(20);   // 100 degrees: falls shut
        // Released at 100°, the lid falls back shut.
        Assert.Equal(0f, lid.transform.localEulerAngles.y, 1);
        DragUp(30);   // 150 degrees: stays open
        // Released at 150°, it settles open at 160°.
        Assert.Equal(160f, lid.transform.localEulerAngles.y, 1);

        ClickInRoom("PoisonedPizza");
        Assert.True(Says(Find("PoisonedPizza").GetComponent<PoisonedPizza>().shockMonologue));

        Key(KeyCode.Escape);
        Engine.Run(0.6f);
        // Escape moves the camera back to the head within 0.05 and releases the interaction
        // without pausing the game.
        Assert.True(Vector3.Distance(head.position, cam.transform.position) < 0.05f);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(PlayerState.IsInteracting);
        Assert.False(PauseMenuManager.Instance.isPaused);
    }

    [Fact]
    public void MicrowavePuzzleOpensTheDoorAndCooksThePizza()
    {
        TakeLockItems();
        Key(KeyCode.Escape);
        Open("Microwave");
        MicrowavePuzzle puzzle = Find("MicrowavePanel").GetComponent<MicrowavePuzzle>();
        MicrowaveOven oven = Find("Microwave").GetComponent<MicrowaveOven>();
        // The tiles are read in button order, with an empty text shown as _.
        string Tiles() => string.Join(" ", puzzle.buttonTexts.Select(t => t.text == "" ? "_" : t.text));
        Assert.Equal("4 5 _ 1 2 3", Tiles());
        ClickInRoom("MicrowaveDoor");
        Assert.True(Says(Find("MicrowaveDoor").GetComponent<MicrowaveDoor>().lockedText));
        Select("Pizza");
        ClickInRoom("MicrowaveSlot");
        // The slot turns down the pizza while the tiles are unsolved, and the letter no matter
        // what.
        Assert.True(Says("The puzzle needs to be solved first before I can use the microwave."));
        Select("Důležitý Dopis");
        ClickInRoom("MicrowaveSlot");
        Assert.True(Says("Nah, I don't need this warm haha"));

        Click("MicrowaveTile4");
        // Tile 4 moves into the gap, and reset restores the start order.
        Assert.Equal("4 5 1 _ 2 3", Tiles());
        ClickInRoom("MicrowaveResetButton");
        Assert.Equal("4 5 _ 1 2 3", Tiles());
        foreach (int t in MicrowaveSolution) Click("MicrowaveTile" + t);
        Assert.Equal("1 2 _ 3 4 5", Tiles());
        Assert.Equal(puzzle.colorCorrect, puzzle.buttonTexts[0].color);
        // After solving, the first tile shows colorCorrect and the fourth shows colorGroupB.
        Assert.Equal(puzzle.colorGroupB, puzzle.buttonTexts[3].color);
        Click("MicrowaveTile4");
        Assert.Equal("1 2 3 _ 4 5", Tiles());
        Assert.Contains(oven.doorOpenSound, oven.sfxSource.playedOneShots);
        Engine.Run(0.5f);
        ClickInRoom("MicrowaveResetButton");
        // Once the door has opened, reset no longer changes the tiles, and the door stays at 110°.
        Assert.Equal("1 2 3 _ 4 5", Tiles());
        Assert.Equal(110f, DoorAngle, 1);

        Select("Pizza");
        ClickInRoom("MicrowaveSlot");
        // The pizza leaves the inventory once it is placed in the slot.
        Assert.False(InventoryManager.Instance.HasItem("Pizza"));
        Assert.True(oven.rawPizzaModel.activeSelf);
        Assert.True(Engine.RunUntil(() => oven.timerText.text == "00:10", 5f));
        // Cooking closes the door and starts the timer at 00:10.
        Assert.Equal(0f, DoorAngle, 1);
        Assert.True(Engine.RunUntil(() => oven.cookedPizzaModel.activeSelf, 11f));
        Assert.Equal("00:00", oven.timerText.text);
        // One beep per second of the countdown gives ten beeps.
        Assert.Equal(10, oven.sfxSource.playedOneShots.Count(c => c == oven.timerBeepSound));
        Assert.False(oven.rawPizzaModel.activeSelf);
        Assert.NotNull(Find("ReceiptPart"));
        Engine.Run(2f);
        // The cooked model has replaced the raw one, and 2 s later the door is back open at 110°.
        Assert.Equal(110f, DoorAngle, 1);
        ClickInRoom("ReceiptPart");
        Assert.True(InventoryManager.Instance.HasItem("Uctenka_Cast_2"));
    }

    [Fact]
    public void ReceiptNoteOpensAndCombinesWithTheSecondPart()
    {
        TakeLockItems();
        Key(KeyCode.Escape);
        Open("Microwave");
        CookPizza();
        Key(KeyCode.Escape);
        Engine.Run(0.6f);
        Open("PizzaBox");
        ReadNote note = Find("ReceiptNote").GetComponent<ReadNote>();
        ClickInRoom("ReceiptNote");
        Assert.NotNull(Find("ReceiptPanel"));
        Assert.True(Says("Half a receipt. The other half is missing."));

        Select("Důležitý Dopis");
        Click("ReceiptCombineButton");
        // A wrong item only triggers wrongItemText and leaves the receipt incomplete.
        Assert.True(Says(note.wrongItemText));
        Assert.Null(Find("ReceiptComplete"));
        Select("Uctenka_Cast_2");
        Click("ReceiptCombineButton");
        Assert.NotNull(Find("ReceiptComplete"));
        Assert.NotNull(Find("ReceiptSecondHalf"));
        Assert.False(InventoryManager.Instance.HasItem("Uctenka_Cast_2"));
        // Combining with the second part uses it up, shows both halves and sets the
        // UctenkaKompletni pref.
        Assert.Equal(1, PlayerPrefs.GetInt("UctenkaKompletni"));
        Assert.True(Says(note.successText));

        Key(KeyCode.Escape);   // the note closes, the close-up stays
        Assert.Null(Find("ReceiptPanel"));
        Assert.True(StationaryInteract.IsInDetailView());
        Engine.LoadScene("SampleScene");
        Engine.Step();
        // After the reload the combined receipt is still shown, kept along with the pref.
        Assert.True(Object.FindAnyObjectByType<ReadNote>().completeReceiptVisual.activeSelf);
    }

    [Fact]
    public void PaperComparisonTakesEvidenceAndChecksTheTopPaper()
    {
        TakeLockItems();
        Key(KeyCode.Escape);
        Program.Walk(Find("PaperPile"));
        Engine.Click();
        Assert.NotNull(Find("PaperPanel"));
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        // Drop selects the item, uses it with UseButton, and clicks the evidence slot.
        void Drop(string item) { Key(KeyCode.I); Engine.Run(0.3f); Click(item); Click("UseButton"); Click("PaperEvidenceSlot"); }
        void Compare(string line) { Click("PaperCompareButton"); Assert.True(Says(line)); }

        // Comparing with an empty slot asks for evidence first.
        Compare("I need to find some evidence first.");
        Drop("Pizza");
        Compare("No, that doesn't fit the evidence.");
        Sprite letter = Find("Důležitý Dopis").GetComponent<InventoryItemUI>().GetItemData().icon;
        Drop("Důležitý Dopis");
        Assert.Same(letter, Find("PaperEvidenceImage").GetComponent<Image>().sprite);
        // The letter's icon moves into the evidence image, and its inventory entry disappears.
        Assert.Null(Find("Důležitý Dopis"));
        Compare("No, that doesn't fit the evidence.");   // the wrong paper on top
        Click("PaperStack");
        Assert.Equal(2, Find("PaperPage2").transform.GetSiblingIndex());
        // The comparison passes only once PaperPage2 sits at sibling index 2.
        Compare("Hell yeah! That's the guy who's been threatening me! I should write him down somewhere...");

        Key(KeyCode.Escape);
        Assert.Null(Find("PaperPanel"));
        // Escape closes the panel and gives movement and the locked cursor back.
        Assert.True(PlayerMovement.Instance.enabled);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void DrawerTogglesWithItsSoundAndKeepsItsOutline()
    {
        Program.Walk(Find("DrawerTop"));
        OpenDrawer drawer = Find("DrawerTop").GetComponent<OpenDrawer>();
        Outline outline = drawer.GetComponent<Outline>();
        AudioSource audio = drawer.GetComponent<AudioSource>();
        // Walking to the drawer aims at it, so it is already outlined.
        Assert.True(outline.enabled);

        Engine.Click();
        Assert.True(drawer.GetComponent<Animator>().GetBool("isOpen"));
        Assert.Equal(drawer.openSounds[0], audio.playedOneShots[0]);
        // Opening plays openSounds[0] and drops the outline.
        Assert.False(outline.enabled);
        Program.Aim(Find("DrawerBottom"));
        Engine.Step();
        Assert.True(Find("DrawerBottom").GetComponent<Outline>().enabled);
        Program.Aim(drawer.gameObject);
        Engine.Step();
        // The outline comes back only after the aim leaves the drawer and returns to it.
        Assert.True(outline.enabled);

        Engine.Click();
        Assert.False(drawer.GetComponent<Animator>().GetBool("isOpen"));
        // Closing sets isOpen false and plays closeSounds[0] as the second one-shot.
        Assert.Equal(drawer.closeSounds[0], audio.playedOneShots[1]);
    }
}
