/*
 * Plays the diary, the suspect pages and the evidence board through the same simulated input a
 * player would use, with small helpers for gestures that repeat. The order of steps matters: the
 * board's take-photo button only speaks a missing-diary line until the diary has been picked up,
 * and a photo can go into a page's slot only after that suspect has been named. Said and RunUntil
 * run frames until a subtitle or a state appears, and a null from Find shows that an object is
 * hidden or gone.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Diary, suspect pages and the evidence board, played by input in the start's room.</summary>
public class DiaryBoardTests : GameTest
{
    static DiaryManager Diary => DiaryManager.Instance;
    /// <summary>
    /// The page that owns whichever SuspectNameField Find returns; the facts use it as the suspect
    /// page now on show.
    /// </summary>
    static SuspectPageUI Shown => Find("SuspectNameField").GetComponentInParent<SuspectPageUI>();
    static Button TakeButton => Object.FindAnyObjectByType<PhotoUIManager>().takePhotoButton;
    /// <summary>
    /// Runs frames until the subtitle equals the line, up to a limit of 15, and gives whether it
    /// got there.
    /// </summary>
    static bool Said(string line) => Engine.RunUntil(() => Subtitle == line, 15);

    // ---- the player's hands ----
    static void ToBoard() { Use("EvidenceBoard"); Engine.Run(0.6f); }
    static void ZoomOn(string name) { ClickInRoom(name); Engine.Run(0.8f); }
    static void Back() { Key(KeyCode.Escape); Engine.Run(0.6f); }
    static void Name(string text) { Click("SuspectNameField"); Engine.TypeText(text); Engine.Step(); Key(KeyCode.Return); }
    /// <summary>
    /// Clicks Next until the add page is on show, because new suspects are added from there; the
    /// new page is then named.
    /// </summary>
    static void AddAndName(string text)
    {
        while (Find("DiaryAddPage") == null) Click("DiaryNextButton");
        Click("AddSuspectButton"); Name(text);
    }
    /// <summary>Takes Cyril's photo from the shelf and pins it on the board, ending in its close-up.</summary>
    static void PinCyril()
    {
        Use("PhotoCyril");
        ToBoard(); ZoomOn("BoardPhotoPin");
        // Opens the inventory, selects the photo, clicks the empty pin to place it there, then
        // closes the inventory.
        Key(KeyCode.I); Click("photo_cyril"); ClickInRoom("BoardPhotoPin"); Key(KeyCode.I);
    }

    [Fact]
    public void DiaryIsCollectedOpenedPagedAndClosed()
    {
        ToRoom();
        Use("Diary");
        Assert.Null(Find("Diary"));
        Assert.True(Diary.IsDiaryOpen());
        Assert.NotNull(Find("SuspectPage"));
        // Previous from the first page wraps round to the save page, which is the last one.
        Click("DiaryPrevButton"); Assert.NotNull(Find("DiarySavePage"));    // wraps back to the last page
        Click("DiaryNextButton"); Assert.NotNull(Find("SuspectPage"));      // and forward to the first
        Click("DiaryTabCipher"); Assert.NotNull(Find("DiaryCipherPage"));
        Click("DiaryTabSave"); Assert.NotNull(Find("DiarySavePage"));
        Click("DiaryTabSuspects"); Assert.NotNull(Find("SuspectPage"));
        // Adding is refused while the first suspect page is still unnamed, so the page count stays
        // at 4.
        Click("DiaryNextButton"); Click("AddSuspectButton");                 // the first page is still blank
        Assert.True(Said(Diary.unfilledPageWarning));
        Assert.Equal(4, Diary.diaryPages.Count);
        Key(KeyCode.Escape);
        Assert.Null(Find("DiaryUI"));
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.True(Said(Diary.tutorialText));
        // Tab opens the diary on the page it was left at, the add page, and a second Tab closes
        // it.
        Key(KeyCode.Tab); Assert.NotNull(Find("DiaryAddPage"));
        Key(KeyCode.Tab); Assert.Null(Find("DiaryUI"));
    }

    [Fact]
    public void NamingSuspectsRevealsPagesAndTicksAchievements()
    {
        ToRoom();
        AchievementManager ach = AchievementManager.Instance;
        Use("Diary");
        // A name that matches no suspect empties the field and speaks the mismatch line.
        Name("Nobody");
        Assert.Equal("", Shown.nameInputField.text);
        Assert.True(Said("This name doesn't match my clues..."));
        // Spaces, case, the comma and the full stop do not stop this from matching Anna Kova; the
        // field then locks and her slot asks for an item named anna.
        Name(" anna, KOVA. ");
        SuspectPageUI p = Shown;
        Assert.False(p.nameInputField.interactable);
        Assert.Equal("anna", p.photoSlot.requiredItemName);
        Assert.Same(p.transform, Diary.suspectDatabase[0].clueImage.transform.parent);
        Engine.Run(3f);
        Assert.Equal(Diary.suspectDatabase[0].bioText, Find("SuspectBio").GetComponent<TextMeshProUGUI>().text);
        AddAndName("Bob Novak");
        // Bob's new page sits at index 1, straight after Anna's page.
        Assert.Equal(1, Diary.diaryPages.IndexOf(Shown.gameObject));
        // After two names suspectsIdentified is still false, and Cyril, the third, turns it on;
        // Lena turns on easterEggFound instead.
        Assert.False(ach.suspectsIdentified);
        AddAndName("cyril marek");
        Assert.True(ach.suspectsIdentified);
        Assert.False(ach.easterEggFound);
        AddAndName("Lena");
        Assert.True(ach.easterEggFound);
        // The 4 starting pages plus the 3 pages added by AddAndName give 7.
        Assert.Equal(7, Diary.diaryPages.Count);
    }

    [Fact]
    public void PhotoSlotsTakeTheirPhotosAndTheEndingShowsTheTickedRows()
    {
        ToRoom();
        Use("Diary");
        Name("Anna Kova"); AddAndName("Bob Novak"); AddAndName("Cyril Marek"); AddAndName("Lena");
        Key(KeyCode.Tab);
        PinCyril();
        TakeablePhoto cyril = Find("BoardPhotoCyril").GetComponent<TakeablePhoto>();
        // The diary opens on Lena's page, the last one added, and her slot refuses Cyril's photo.
        Click("TakePhotoButton");                                            // the diary opens on Lena's page
        Click("SuspectPhotoSlot");
        Assert.True(Said("This is not him..."));
        Assert.NotNull(Find("BoardPhotoCyril"));
        // A refused photo is no longer held and stays pinned on the board.
        Assert.Equal("", PhotoCursorManager.Instance.heldPhotoID);
        Key(KeyCode.Tab);
        Click("TakePhotoButton");
        // From the first suspect page, two Next clicks reach Cyril's page, the third suspect.
        Click("DiaryTabSuspects"); Click("DiaryNextButton"); Click("DiaryNextButton");
        Click("SuspectPhotoSlot");                                           // Cyril's page
        Assert.Same(cyril.uiPhotoSprite, Shown.photoSlot.slotImage.sprite);
        Assert.Null(Find("BoardPhotoCyril"));
        Key(KeyCode.Tab); Back();
        ZoomOn("BoardPhotoAnna"); Click("TakePhotoButton");
        Click("DiaryTabSuspects"); Click("SuspectPhotoSlot");
        Assert.Null(Find("BoardPhotoAnna"));
        // Two matched photos are not yet enough for photosMatched.
        Assert.False(AchievementManager.Instance.photosMatched);
        Key(KeyCode.Tab); Back(); Back();
        Use("PhotoBob");
        Key(KeyCode.Tab); Click("DiaryNextButton");
        // Bob's photo comes from the inventory rather than from the board, and once it is slotted
        // it leaves the inventory, completing the main suspects' photos.
        Key(KeyCode.I); Click("photo_bob"); Click("SuspectPhotoSlot");
        Assert.False(InventoryManager.Instance.HasItem("photo_bob"));
        Assert.True(AchievementManager.Instance.photosMatched);
        Assert.All(Diary.suspectDatabase.Where(s => s.isMainSuspect), s => Assert.True(s.clueImage.activeSelf));

        Key(KeyCode.I); Key(KeyCode.Escape);
        Use("Key");
        Program.Walk(Find("ExitDoor"));
        Key(KeyCode.I); Engine.Run(0.5f); Click("Klic_WC"); Key(KeyCode.I);
        Engine.Click();
        Assert.True(Engine.RunUntil(() => Find("EndButtons").GetComponent<CanvasGroup>().interactable, 30));
        // After this play, rows 1, 2 and 5 are ticked at the ending.
        Assert.Equal(new[] { true, true, false, false, true }, new[] { 1, 2, 3, 4, 5 }.Select(i => Find("Check" + i) != null));
    }

    [Fact]
    public void CipherLettersLockWhenRightAndComeBackOnLoad()
    {
        ToRoom();
        Use("Diary"); Click("DiaryTabCipher");
        TMP_InputField n = Find("N").GetComponent<TMP_InputField>();
        // A wrong letter turns red after one step, is still shown after 0.5 and is cleared by 0.7,
        // and the field stays usable.
        Click("N"); Engine.TypeText("x"); Engine.Step();
        Assert.Equal(Color.red, n.textComponent.color);
        Engine.Run(0.5f);
        Assert.Equal("x", n.text);
        Engine.Run(0.2f);
        Assert.Equal("", n.text);
        Assert.True(n.interactable);
        // A right lower-case letter is stored in upper case, turns black, locks the field and sets
        // its PlayerPrefs flag to 1.
        Engine.TypeText("n"); Engine.Step(); Engine.Step();
        Assert.Equal("N", n.text);
        Assert.Equal(Color.black, n.textComponent.color);
        Assert.False(n.interactable);
        Assert.Equal(1, PlayerPrefs.GetInt("CipherSolved_N"));
        Key(KeyCode.Tab);

        // Going to the room again shows the solved N come back filled and locked, while J stays
        // open.
        ToRoom();
        Use("Diary"); Click("DiaryTabCipher");
        n = Find("N").GetComponent<TMP_InputField>();
        Assert.Equal("N", n.text);
        Assert.False(n.interactable);
        Assert.True(Find("J").GetComponent<TMP_InputField>().interactable);
    }

    [Fact]
    public void SuspectMarksShowTheirCircle()
    {
        ToRoom();
        Use("Diary"); Name("Anna Kova");
        SuspectStatus st = Shown.statusScript;
        // A newly named suspect starts marked as suspect, and the two buttons switch which circle
        // shows.
        Assert.True(st.suspectCircle.activeSelf && !st.innocentCircle.activeSelf);
        Click("MarkInnocentButton");
        Assert.True(st.innocentCircle.activeSelf && !st.suspectCircle.activeSelf);
        Click("MarkSuspectButton");
        Assert.True(st.suspectCircle.activeSelf && !st.innocentCircle.activeSelf);
    }

    [Fact]
    public void EvidenceBoardZoomsTakesExaminesAndTakesPhotosBack()
    {
        ToRoom();
        Camera cam = Camera.main;
        CameraFocus board = Find("EvidenceBoard").GetComponent<CameraFocus>();
        PhotoUIManager pui = Object.FindAnyObjectByType<PhotoUIManager>();
        ToBoard();
        Assert.True(board.isViewing);
        // The whole-board view puts the camera at BoardViewSpot; a photo close-up moves it to that
        // photo's own spot and shows the photo panel at alpha 1.
        Assert.Equal(Find("BoardViewSpot").transform.position, cam.transform.position);
        ZoomOn("BoardPhotoAnna");
        Assert.True(board.isDeepViewing);
        Assert.Equal(Find("BoardSpotAnna").transform.position, cam.transform.position);
        Assert.Equal(1f, pui.uiCanvasGroup.alpha);
        // Without the diary, taking the photo only speaks that photo's missingDiaryMonologue.
        Click("TakePhotoButton");                                            // no diary yet
        Assert.True(Said(Find("BoardPhotoAnna").GetComponent<TakeablePhoto>().missingDiaryMonologue));
        // A Step lets the hover register, and the hovered Examine button is outlined.
        Engine.MoveMouseTo(((RectTransform)Find("ExamineButton").transform).ScreenCenter()); Engine.Step();
        Assert.True(Find("ExamineButton").GetComponent<UnityEngine.UI.Outline>().enabled);
        Click("ExamineButton");
        Assert.True(pui.magnifyingGlass.isActive);
        Engine.MoveMouseTo(new Vector2(300, 300)); Engine.Step();
        Assert.Equal(new Vector3(300, 300, 0), Find("MagnifierLens").transform.position);
        // This Escape turns off only the magnifier and keeps the close-up; the Back that follows
        // leaves it.
        Key(KeyCode.Escape);                                                 // lens off, panel back
        Assert.Null(Find("MagnifierLens"));
        Assert.Equal(1f, pui.uiCanvasGroup.alpha);
        Back();                                                              // back to the whole board
        Assert.True(board.isViewing && !board.isDeepViewing);
        Assert.Equal(0f, pui.uiCanvasGroup.alpha);
        // A note zooms in as a photo does, but the photo panel stays hidden at alpha 0.
        ZoomOn("BoardNote1");
        Assert.True(board.isDeepViewing);
        Assert.Equal(0f, pui.uiCanvasGroup.alpha);
        Back(); Back();                                                      // leaves the board
        Assert.False(board.isViewing);
        // Leaving the board puts the camera back under the player's Head and locks the cursor
        // again.
        Assert.Same(Find("Head").transform, cam.transform.parent);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        Use("Diary"); Key(KeyCode.Tab);
        // With the diary held, taking the photo opens the diary and leaves a ghost in its place,
        // while the photo follows the mouse.
        ToBoard(); ZoomOn("BoardPhotoAnna"); Click("TakePhotoButton");
        Assert.True(Diary.IsDiaryOpen());
        Assert.NotNull(Find("BoardPhotoAnnaGhost"));
        Assert.Null(Find("BoardPhotoAnna"));
        Engine.MoveMouseTo(new Vector2(700, 800)); Engine.Step();
        Assert.Equal(new Vector3(700, 800, 0), Find("HeldPhoto").transform.position);
        Key(KeyCode.Tab);                                                    // closing the diary puts it back
        Assert.NotNull(Find("BoardPhotoAnna"));
        Assert.Null(Find("BoardPhotoAnnaGhost"));
        Assert.True(TakeButton.interactable);
        Back(); Back();

        Use("PhotoLena");
        ToBoard(); ZoomOn("BoardPhotoPin");
        // The empty pin has nothing to take, so the take button is off.
        Assert.False(TakeButton.interactable);
        // A wrong photo on the pin is refused with a spoken line and stays in the inventory.
        Key(KeyCode.I); Click("photo_lena"); ClickInRoom("BoardPhotoPin");
        Assert.True(Said("I had a different person here..."));
        Assert.Null(Find("BoardPhotoCyril"));
        Assert.True(InventoryManager.Instance.HasItem("photo_lena"));
        Key(KeyCode.I); Back(); Back();
        PinCyril();
        // Cyril's photo replaces the pin and leaves the inventory, and the take button works
        // again.
        Assert.NotNull(Find("BoardPhotoCyril"));
        Assert.Null(Find("BoardPhotoPin"));
        Assert.False(InventoryManager.Instance.HasItem("photo_cyril"));
        Assert.True(TakeButton.interactable);
    }
}
