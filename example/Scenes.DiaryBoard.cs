// The room's east part: the diary on a desk with its pages and suspects, the photos to find, and the evidence board on the east wall.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Each manager gets its objects by field assignment right after it is made, so the order
    /// matters where a later part needs an earlier one. The clues are parented to the book, and the
    /// board's photo manager takes the Take/Examine panel's manager.
    /// </summary>
    static partial void DiaryBoardArea(Room room)
    {
        Transform canvas = room.canvas;

        // The board close-up's panel with Take and Examine, under the diary's pages.
        Image photoPanel = UIImage("PhotoPanel", canvas, 1650, 540, 300, 260);
        PhotoUIManager pui = photoPanel.gameObject.AddComponent<PhotoUIManager>();
        // The CanvasGroup is made here and handed to the manager, so the panel has one from the
        // start.
        pui.uiCanvasGroup = photoPanel.gameObject.AddComponent<CanvasGroup>();
        pui.takePhotoButton = Button("TakePhotoButton", photoPanel.transform, 1650, 600, pui.OnTakePhotoClicked);
        pui.examineButton = Button("ExamineButton", photoPanel.transform, 1650, 480, pui.OnExamineClicked);
        pui.takePhotoButton.gameObject.AddComponent<PhotoHoverOutline>();
        pui.examineButton.gameObject.AddComponent<PhotoHoverOutline>();

        // The diary's overlay: an open book; the pages hang from a holder at the screen's origin, so a page keeps its screen place when cloned into it.
        Image book = UIImage("DiaryUI", canvas, 960, 500, 1500, 820);
        GameObject pagesObj = new GameObject("DiaryPages", typeof(RectTransform));
        // SetParent with false keeps local values; the world position is set after it, which pins
        // the holder at the origin whatever the book's place.
        pagesObj.transform.SetParent(book.transform, false); pagesObj.transform.position = Vector3.zero;
        Transform pages = pagesObj.transform;
        DiaryManager dm = new GameObject("DiaryManager").AddComponent<DiaryManager>();
        // The same movement component from the room also goes to the board's close-up and, in the
        // west part, to the monitor.
        dm.fullDiaryUI = book.gameObject; dm.pagesContainer = pages; dm.playerMovementScript = room.move;
        dm.uiAudioSource = dm.gameObject.AddComponent<AudioSource>();
        dm.openSound = Clip("DiaryOpen", 0.5f); dm.closeSound = Clip("DiaryClose", 0.5f); dm.pageFlipSound = Clip("PageFlip", 0.3f);

        // The live first page sits under the page holder. A second copy under room.prefabs is kept
        // as the template, outside the page list.
        GameObject firstPage = SuspectPage(pages);
        Image addPage = UIImage("DiaryAddPage", pages, 960, 500, 1400, 760);
        Text("AddSuspectText", addPage.transform, 960, 620, "Someone else?");
        dm.addSuspectButton = Button("AddSuspectButton", addPage.transform, 960, 500, null);
        Image cipherPage = UIImage("DiaryCipherPage", pages, 960, 500, 1400, 760);
        Text("DiaryCipherText", cipherPage.transform, 960, 750, "Key letters from the cipher note:");
        // There are two cipher fields, N at x 860 and J at x 1060, both at height 560.
        foreach (string letter in new[] { "N", "J" })
        {
            // DiaryCipherSlot reads its right letter from the object's name.
            Image field = UIImage(letter, cipherPage.transform, letter == "N" ? 860 : 1060, 560, 120, 120);
            TMP_InputField input = field.gameObject.AddComponent<TMP_InputField>();
            // The text's x is read from the field after it is placed, so the typed letter lines up
            // with its own field.
            input.textComponent = Text("CipherLetter" + letter, field.transform, field.transform.position.x, 560, "");
            field.gameObject.AddComponent<DiaryCipherSlot>();
        }
        Image savePage = UIImage("DiarySavePage", pages, 960, 500, 1400, 760);
        Text("DiarySaveText", savePage.transform, 960, 600, "Notes so far are kept.");
        // The page order in this list is suspects, add suspect, cipher, save; the section fields
        // below point at the same four objects.
        dm.diaryPages = new List<GameObject> { firstPage, addPage.gameObject, cipherPage.gameObject, savePage.gameObject };
        dm.susSectionPage = firstPage; dm.addSuspectPage = addPage.gameObject;
        dm.cipherSectionPage = cipherPage.gameObject; dm.saveSectionPage = savePage.gameObject;
        dm.prevPageButton = Button("DiaryPrevButton", book.transform, 400, 150, null);
        dm.nextPageButton = Button("DiaryNextButton", book.transform, 1520, 150, null);
        dm.tabSusButton = Button("DiaryTabSuspects", book.transform, 1800, 800, null);
        dm.tabCipherButton = Button("DiaryTabCipher", book.transform, 1800, 700, null);
        dm.tabSaveButton = Button("DiaryTabSave", book.transform, 1800, 600, null);
        dm.suspectPagePrefab = SuspectPage(room.prefabs);

        // The suspects: three main ones with a clue each (under the book, moved onto their page when named), and one who is not.
        SuspectProfile Suspect(string name, string photo, bool main, string bio)
        {
            // Each requiredPhotoName is compared with a photo ID in the room: "anna" matches the
            // board photo's photoID, and "photo_bob" and "photo_lena" match the desk and shelf
            // pickups.
            var p = new SuspectProfile { suspectName = name, requiredPhotoName = photo, isMainSuspect = main, bioText = bio };
            if (main)
            {
                // The clue is named from the first word of the suspect's name, so "Anna Kova"
                // gives ClueAnna. All clues share one place on the book, 560 by 320.
                p.clueImage = UIImage("Clue" + name.Split(' ')[0], book.transform, 560, 320, 400, 150).gameObject;
                // With raycastTarget off, the clue never takes clicks from the page under it.
                p.clueImage.GetComponent<Image>().raycastTarget = false;
            }
            return p;
        }
        // Lena is the only one who is not a main suspect, so she alone has no clue image.
        dm.suspectDatabase = new List<SuspectProfile>
        {
            Suspect("Anna Kova", "anna", true, "The neighbour. Heard the argument through the wall and said nothing."),
            Suspect("Bob Novak", "photo_bob", true, "The landlord. Had a key to every door in the house."),
            Suspect("Cyril Marek", "cyril", true, "The missing man's brother. Owed him money."),
            Suspect("Lena", "photo_lena", false, "The cat from downstairs. Knows everything, says nothing."),
        };

        // The diary on a desk, and a photo beside it; two more photos on a shelf.
        Solid("DiaryDesk", "Untagged", new Vector3(5.5f, 0.4f, -3.2f), new Vector3(1.6f, 0.8f, 0.8f));
        // The Diary tag and DiaryInteraction link the desk object to the DiaryManager built above.
        Solid("Diary", "Diary", new Vector3(5.2f, 0.84f, -3.2f), new Vector3(0.25f, 0.08f, 0.35f)).AddComponent<DiaryInteraction>().diaryManager = dm;
        Solid("DiaryShelf", "Untagged", new Vector3(7.8f, 0.5f, -3.5f), new Vector3(1.6f, 1f, 0.5f));
        // Cyril's pickup uses the ID photo_cyril, which matches the board pin's expected ID, while
        // his suspect entry asks for "cyril", the ID of the board photo itself.
        Pickup("PhotoBob", new Vector3(5.9f, 0.82f, -3.3f), PhotoSize, "photo_bob", "Bob Novak, the landlord, in front of the house.");
        Pickup("PhotoCyril", new Vector3(7.4f, 1.02f, -3.5f), PhotoSize, "photo_cyril", "Cyril Marek. Torn off a pinboard.");
        Pickup("PhotoLena", new Vector3(8.2f, 1.02f, -3.5f), PhotoSize, "photo_lena", "A cat on a windowsill. 'Lena' on the back.");

        // The evidence board on the east wall, seen from a spot in front of it.
        GameObject boardObj = Solid("EvidenceBoard", "Nastenka", new Vector3(8.95f, 1.6f, 0), new Vector3(0.1f, 1.2f, 2f));
        CameraFocus board = boardObj.AddComponent<CameraFocus>();
        board.viewPosition = BoardSpot("BoardViewSpot", new Vector3(7.6f, 1.6f, 0));
        // One movement component is given as both the movement script and the camera script.
        board.playerCamera = room.cam; board.playerMovementScript = room.move; board.playerCameraScript = room.move;
        BoardPhotoManager bpm = new GameObject("BoardPhotoManager").AddComponent<BoardPhotoManager>();
        bpm.boardFocusScript = board; bpm.boardViewPosition = board.viewPosition; bpm.uiManager = pui;
        // Board photos are 0.02 thick in x and sit at x 8.88, just proud of the board's face at x
        // 8.9.
        Vector3 photoSize = new Vector3(0.02f, 0.25f, 0.2f);
        TakeablePhoto anna = Solid("BoardPhotoAnna", "Untagged", new Vector3(8.88f, 1.85f, -0.55f), photoSize).AddComponent<TakeablePhoto>();
        anna.photoID = "anna"; anna.uiPhotoSprite = new Sprite(); anna.pickupSound = Clip("PhotoTake", 0.4f);
        // The ghost is a second solid at the same place as the photo, hidden from the start.
        anna.ghostObject = Solid("BoardPhotoAnnaGhost", "Untagged", anna.transform.position, photoSize);
        anna.ghostObject.SetActive(false);
        // Cyril's photo is missing from the board: its pin takes the photo found on the shelf.
        TakeablePhoto cyril = Solid("BoardPhotoCyril", "Untagged", new Vector3(8.88f, 1.85f, 0.55f), photoSize).AddComponent<TakeablePhoto>();
        cyril.photoID = "cyril"; cyril.uiPhotoSprite = new Sprite(); cyril.pickupSound = anna.pickupSound;
        // The real Cyril photo starts inactive. The pin at the same spot holds it as
        // realPhotoObject.
        cyril.gameObject.SetActive(false);
        PhotoPlaceholder pin = Solid("BoardPhotoPin", "Untagged", cyril.transform.position, photoSize).AddComponent<PhotoPlaceholder>();
        pin.expectedPhotoID = "photo_cyril"; pin.realPhotoObject = cyril.gameObject;
        Collider note = Solid("BoardNote1", "Untagged", new Vector3(8.88f, 1.3f, 0), new Vector3(0.02f, 0.2f, 0.3f)).GetComponent<Collider>();
        // photoColliders, ghostColliders and cameraSpots are parallel arrays: index 0 is Anna and
        // index 1 is Cyril, whose ghost slot is the pin's collider.
        bpm.photoColliders = new[] { anna.GetComponent<Collider>(), cyril.GetComponent<Collider>() };
        bpm.ghostColliders = new[] { anna.ghostObject.GetComponent<Collider>(), pin.GetComponent<Collider>() };
        // Each close-up spot is 0.48 in front of its photo (x 8.4 against 8.88), at the same
        // height and z.
        bpm.cameraSpots = new[] { BoardSpot("BoardSpotAnna", new Vector3(8.4f, 1.85f, -0.55f)), BoardSpot("BoardSpotCyril", new Vector3(8.4f, 1.85f, 0.55f)) };
        bpm.noteColliders = new[] { note };
        bpm.noteCameraSpots = new[] { BoardSpot("BoardSpotNote1", new Vector3(8.4f, 1.3f, 0)) };

        // The magnifying glass and the photo held on the cursor, over the diary.
        MagnifyingGlass lens = pui.magnifyingGlass = new GameObject("MagnifyingGlass").AddComponent<MagnifyingGlass>();
        lens.mainCamera = room.cam;
        // As a camera that is not the main one, the lens camera is also among those Program.Seen
        // tries first whenever it is enabled.
        lens.lupaCamera = new GameObject("MagnifierCamera").AddComponent<Camera>();
        Image lensImage = UIImage("MagnifierLens", canvas, 960, 540, 300, 300);
        // The lens, its glass and the held photo all have raycastTarget off, so they never catch
        // clicks meant for what lies under the cursor.
        lensImage.raycastTarget = false;
        lens.lupaUI = lensImage.rectTransform;
        lens.lensCenter = UIImage("MagnifierGlass", lensImage.transform, 960, 540, 200, 200).rectTransform;
        lens.lensCenter.GetComponent<Image>().raycastTarget = false;
        PhotoCursorManager held = new GameObject("PhotoCursorManager").AddComponent<PhotoCursorManager>();
        held.cursorImage = UIImage("HeldPhoto", canvas, 960, 540, 160, 200);
        held.cursorImage.raycastTarget = false;
    }

    /// <summary>A suspect page: the name field, the typed bio, the photo slot with its glow and hint, the suspect and innocent circles with their buttons.</summary>
    static GameObject SuspectPage(Transform parent)
    {
        // This is called twice, once for the live first page and once for the template, so both
        // have the same structure and names.
        Image page = UIImage("SuspectPage", parent, 960, 500, 1400, 760);
        SuspectPageUI ui = page.gameObject.AddComponent<SuspectPageUI>();
        Image field = UIImage("SuspectNameField", page.transform, 560, 800, 500, 70);
        ui.nameInputField = field.gameObject.AddComponent<TMP_InputField>();
        ui.nameInputField.textComponent = Text("SuspectNameText", field.transform, 560, 800, "");
        TextMeshProUGUI bio = Text("SuspectBio", page.transform, 560, 560, "");
        ui.typewriterEffect = bio.gameObject.AddComponent<TypewriterEffect>();
        ui.typewriterEffect.textMeshPro = bio;
        Image slot = UIImage("SuspectPhotoSlot", page.transform, 1300, 720, 260, 300);
        ui.photoSlot = slot.gameObject.AddComponent<DiaryPhotoSlot>();
        ui.photoSlot.slotImage = slot;
        slot.color = new Color(1, 1, 1, 0);   // an empty slot is clear until its photo comes
        Image glow = UIImage("SuspectPhotoGlow", slot.transform, 1300, 720, 280, 320);
        glow.raycastTarget = false;
        ui.photoSlot.highlightObject = glow.gameObject;
        ui.placeholderText = Text("SuspectPhotoHint", page.transform, 1300, 540, "Whose face is this?").gameObject;
        SuspectStatus status = ui.statusScript = page.gameObject.AddComponent<SuspectStatus>();
        status.suspectCircle = UIImage("SuspectCircle", page.transform, 1200, 420, 140, 60).gameObject;
        status.innocentCircle = UIImage("InnocentCircle", page.transform, 1420, 420, 140, 60).gameObject;
        // Both circles start hidden and never catch clicks; the buttons under them call
        // MarkAsSuspect and MarkAsInnocent.
        foreach (GameObject circle in new[] { status.suspectCircle, status.innocentCircle }) { circle.GetComponent<Image>().raycastTarget = false; circle.SetActive(false); }
        Button("MarkSuspectButton", page.transform, 1200, 340, status.MarkAsSuspect);
        Button("MarkInnocentButton", page.transform, 1420, 340, status.MarkAsInnocent);
        status.audioSource = page.GetComponent<AudioSource>(); status.scribbleSound = Clip("PenScribble", 0.5f);
        return page.gameObject;
    }

    /// <summary>The size of a photo lying in the room.</summary>
    static readonly Vector3 PhotoSize = new Vector3(0.2f, 0.04f, 0.25f);

    static Transform BoardSpot(string name, Vector3 position) => Spot(name, position, Quaternion.Euler(0, 90, 0));   // facing the east wall
}
