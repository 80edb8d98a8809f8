using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Diary, suspect pages and the evidence board, built as the room scene joins them and played by input.</summary>
public class DiaryBoardTests : GameTest
{
    DiaryManager dm; TextMeshProUGUI said; InventoryManager inv; AchievementManager ach;
    GameObject diaryObj, page1, addPage, cipherPage, savePage, annaGhost, pin, note;
    Button next, prev, tabSus, tabCipher, tabSave, addButton, take, examine, useButton;
    Transform player, canvas; Camera cam; SuspectProfile[] profiles;
    CameraFocus board; PhotoUIManager pui; PhotoCursorManager pcm; MagnifyingGlass lens; TakeablePhoto anna, cyril;

    static GameObject UIObj(string name, Transform parent, float x, float y)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }
    static GameObject Box(string name, float x, float y, float z, Vector3 size)
    {
        var b = Add<BoxCollider>(name); b.size = size; b.transform.position = new Vector3(x, y, z);
        return b.gameObject;
    }
    static Transform Spot(float x, float y, float z) { var t = new GameObject("Spot").transform; t.position = new Vector3(x, y, z); return t; }

    GameObject Page(string name, Transform parent)
    {
        GameObject page = UIObj(name, parent, 960, 540);
        var ui = page.AddComponent<SuspectPageUI>();
        GameObject field = UIObj("Name", page.transform, 500, 600);
        field.AddComponent<Image>();
        ui.nameInputField = field.AddComponent<TMP_InputField>();
        TextMeshProUGUI bio = UIText("Bio", page.transform);
        ui.typewriterEffect = bio.gameObject.AddComponent<TypewriterEffect>();
        ui.typewriterEffect.textMeshPro = bio;
        var slot = UIObj("Photo", page.transform, 500, 400).AddComponent<Image>();
        ui.photoSlot = slot.gameObject.AddComponent<DiaryPhotoSlot>();
        ui.photoSlot.slotImage = slot;
        ui.photoSlot.highlightObject = UIObj("Glow", slot.transform, 500, 400);
        var st = ui.statusScript = page.AddComponent<SuspectStatus>();
        st.suspectCircle = UIObj("SuspectCircle", page.transform, 800, 400);
        st.innocentCircle = UIObj("InnocentCircle", page.transform, 1000, 400);
        st.suspectCircle.SetActive(false); st.innocentCircle.SetActive(false);
        UIButton("MarkSuspect", page.transform, 800, 300, st.MarkAsSuspect);
        UIButton("MarkInnocent", page.transform, 1000, 300, st.MarkAsInnocent);
        ui.placeholderText = UIObj("Hint", page.transform, 500, 300);
        return page;
    }

    /// <summary>The room: floor, player with camera, diary on a table, the evidence board, diary UI, photo UI and inventory.</summary>
    void Build() => Engine.Build(() =>
    {
        canvas = Canvas();
        var prefabs = UIObj("Prefabs", null, 960, 540);
        prefabs.SetActive(false);
        Box("Floor", 0, -0.5f, 0, new Vector3(20, 1, 20));
        var pm = Add<PlayerMovement>("Player"); player = pm.transform; player.position = new Vector3(0, 1, 0);
        player.gameObject.AddComponent<PlayerInteract>();
        cam = Add<Camera>("Camera", player); cam.tag = "MainCamera"; cam.transform.localPosition = new Vector3(0, 0.6f, 0);
        pm.playerCamera = cam;
        ach = Add<AchievementManager>("Achievements");
        var mono = Add<MonologueManager>("Monologue");
        mono.monologuePanel = new GameObject("MonologuePanel"); mono.subtitleText = said = UIText("Subtitle", canvas);
        mono.typingSpeed = 0.01f; mono.stayDuration = 1f;

        GameObject ui = UIObj("DiaryUI", canvas, 960, 540);
        dm = Add<DiaryManager>("DiaryManager");
        dm.fullDiaryUI = ui; dm.pagesContainer = ui.transform; dm.playerMovementScript = pm;
        page1 = Page("Suspect1", ui.transform);
        addPage = UIObj("AddPage", ui.transform, 960, 540);
        cipherPage = UIObj("Cipher", ui.transform, 960, 540);
        savePage = UIObj("Save", ui.transform, 960, 540);
        dm.addSuspectButton = addButton = UIButton("Add", addPage.transform, 960, 250);
        foreach (string letter in new[] { "N", "J" })
        {
            GameObject f = UIObj(letter, cipherPage.transform, letter == "N" ? 700 : 850, 500);
            f.AddComponent<Image>(); f.AddComponent<TMP_InputField>(); f.AddComponent<DiaryCipherSlot>();
        }
        dm.diaryPages = new List<GameObject> { page1, addPage, cipherPage, savePage };
        dm.susSectionPage = page1; dm.cipherSectionPage = cipherPage; dm.saveSectionPage = savePage; dm.addSuspectPage = addPage;
        dm.prevPageButton = prev = UIButton("Prev", ui.transform, 100, 100);
        dm.nextPageButton = next = UIButton("Next", ui.transform, 300, 100);
        dm.tabSusButton = tabSus = UIButton("TabSus", ui.transform, 1500, 100);
        dm.tabCipherButton = tabCipher = UIButton("TabCipher", ui.transform, 1650, 100);
        dm.tabSaveButton = tabSave = UIButton("TabSave", ui.transform, 1800, 100);
        dm.suspectPagePrefab = Page("SuspectPage", prefabs.transform);
        SuspectProfile P(string n, string photo, bool main) => new SuspectProfile { suspectName = n, bioText = "Bio of " + n, requiredPhotoName = photo,
            isMainSuspect = main, clueImage = main ? UIObj("Clue" + n, ui.transform, 1200, 300) : null };
        profiles = new[] { P("Anna Kova", "anna", true), P("Bob Ross", "photo_bob", true), P("Cyril", "cyril", true), P("Lena", "photo_lena", false) };
        dm.suspectDatabase = new List<SuspectProfile>(profiles);

        diaryObj = Box("Diary", 2.5f, 1.6f, 0, Vector3.one); diaryObj.tag = "Diary";
        diaryObj.AddComponent<DiaryInteraction>().diaryManager = dm;

        GameObject b = Box("Board", 0, 1.6f, 2.5f, new Vector3(2, 1.5f, 0.1f)); b.tag = "Nastenka";
        board = b.AddComponent<CameraFocus>();
        board.viewPosition = Spot(0, 1.6f, 1.6f); board.playerCamera = cam; board.playerMovementScript = pm; board.playerCameraScript = pm;
        var bpm = Add<BoardPhotoManager>("BoardPhotos");
        bpm.boardFocusScript = board; bpm.boardViewPosition = board.viewPosition;
        var photoSize = new Vector3(0.3f, 0.3f, 0.02f);
        anna = Box("Anna", -0.5f, 1.9f, 2.4f, photoSize).AddComponent<TakeablePhoto>();
        anna.photoID = "anna"; anna.uiPhotoSprite = new Sprite();
        anna.ghostObject = annaGhost = Box("AnnaGhost", -0.5f, 1.9f, 2.4f, photoSize); annaGhost.SetActive(false);
        cyril = Box("Cyril", 0.5f, 1.9f, 2.4f, photoSize).AddComponent<TakeablePhoto>(); cyril.photoID = "cyril";
        cyril.gameObject.SetActive(false);
        pin = Box("CyrilPin", 0.5f, 1.9f, 2.4f, photoSize);
        var ph = pin.AddComponent<PhotoPlaceholder>(); ph.expectedPhotoID = "photo_cyril"; ph.realPhotoObject = cyril.gameObject;
        note = Box("Note", 0, 1.2f, 2.4f, photoSize);
        bpm.photoColliders = new Collider[] { anna.GetComponent<Collider>(), cyril.GetComponent<Collider>() };
        bpm.ghostColliders = new Collider[] { annaGhost.GetComponent<Collider>(), pin.GetComponent<Collider>() };
        bpm.cameraSpots = new[] { Spot(-0.5f, 1.9f, 2.1f), Spot(0.5f, 1.9f, 2.1f) };
        bpm.noteColliders = new Collider[] { note.GetComponent<Collider>() };
        bpm.noteCameraSpots = new[] { Spot(0, 1.2f, 2.1f) };

        GameObject panel = UIObj("PhotoPanel", canvas, 1600, 450);
        bpm.uiManager = pui = panel.AddComponent<PhotoUIManager>();
        pui.uiCanvasGroup = panel.AddComponent<CanvasGroup>();
        pui.takePhotoButton = take = UIButton("Take", panel.transform, 1600, 550, pui.OnTakePhotoClicked);
        pui.examineButton = examine = UIButton("Examine", panel.transform, 1600, 400, pui.OnExamineClicked);
        examine.gameObject.AddComponent<PhotoHoverOutline>();
        pui.magnifyingGlass = lens = Add<MagnifyingGlass>("Magnifier");
        lens.mainCamera = cam; lens.lupaCamera = Add<Camera>("LensCamera");
        lens.lupaUI = (RectTransform)UIObj("Lens", canvas, 0, 0).transform;
        lens.lensCenter = (RectTransform)UIObj("Glass", lens.lupaUI, 0, 0).transform;

        GameObject invPanel = UIObj("Inventory", canvas, 960, 690);
        inv = invPanel.AddComponent<InventoryManager>();
        inv.shownPosY = 300; inv.itemsContainer = invPanel.transform; inv.playerMovement = pm; inv.playerCameraScript = pm;
        GameObject slot = UIObj("Slot", prefabs.transform, 960, 540); slot.AddComponent<Image>();
        GameObject icon = UIObj("Icon", slot.transform, 960, 540); icon.AddComponent<InventoryItem>();
        slot.AddComponent<InventoryItemUI>().itemIcon = icon.AddComponent<Image>();
        inv.itemSlotPrefab = slot;
        inv.globalUseButton = useButton = UIButton("Use", canvas, 1300, 200);

        pcm = Add<PhotoCursorManager>("PhotoCursor");
        pcm.cursorImage = UIObj("HeldPhoto", canvas, 0, 0).AddComponent<Image>();
        pcm.cursorImage.raycastTarget = false;
    });

    // ---- the player's hands ----
    void Key(KeyCode k) { Engine.PressKey(k); Engine.Step(); Engine.Step(); }
    void ClickOn(Component c) => Engine.ClickUI(c.gameObject);
    void ClickWorld(GameObject g) => Engine.ClickAt(cam.WorldToScreenPoint(g.transform.position));
    bool Said(string line) => Engine.RunUntil(() => said.text == line, 10);
    void Face(float yaw) => player.rotation = Quaternion.Euler(0, yaw, 0);
    void CollectDiary() { Face(90); Engine.Click(); }
    void ToBoard() { Face(0); Engine.Click(); Engine.Run(0.6f); }
    void ZoomOn(GameObject g) { ClickWorld(g); Engine.Run(0.8f); }
    SuspectPageUI Shown() => dm.diaryPages.Find(p => p.activeSelf)?.GetComponent<SuspectPageUI>();
    void Name(string text)
    {
        ClickOn(Shown().nameInputField); Engine.TypeText(text); Engine.Step(); Key(KeyCode.Return);
    }
    void AddAndName(string text)
    {
        while (!addPage.activeSelf) ClickOn(next);
        ClickOn(addButton); Name(text);
    }
    Transform InvItem(string name, float x = 960)
    {
        var d = ScriptableObject.CreateInstance<InventoryItemData>(); d.name = d.itemName = name; d.icon = new Sprite();
        inv.AddItem(d);
        Transform s = inv.itemsContainer.Find(name); s.position = new Vector3(x, s.position.y, 0);
        return s;
    }

    [Fact]
    public void DiaryIsCollectedOpenedPagedAndClosed()
    {
        Build(); Engine.Step();
        CollectDiary();
        Assert.False(diaryObj.activeSelf);
        Assert.True(dm.IsDiaryOpen() && dm.fullDiaryUI.activeSelf && page1.activeSelf);
        ClickOn(prev); Assert.True(savePage.activeSelf);      // wraps back to the last page
        ClickOn(next); Assert.True(page1.activeSelf);         // and forward to the first
        ClickOn(tabCipher); Assert.True(cipherPage.activeSelf);
        ClickOn(tabSave); Assert.True(savePage.activeSelf);
        ClickOn(tabSus); Assert.True(page1.activeSelf);
        ClickOn(next); ClickOn(addButton);                    // the first page is still blank
        Assert.True(Said(dm.unfilledPageWarning));
        Assert.Equal(4, dm.diaryPages.Count);
        Key(KeyCode.Escape);
        Assert.False(dm.IsDiaryOpen() || dm.fullDiaryUI.activeSelf);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.True(Said(dm.tutorialText));
        Key(KeyCode.Tab); Assert.True(dm.fullDiaryUI.activeSelf);
        Key(KeyCode.Tab); Assert.False(dm.fullDiaryUI.activeSelf);
    }

    [Fact]
    public void NamingSuspectsRevealsPagesAndTicksAchievements()
    {
        Build(); Engine.Step();
        CollectDiary();
        Name("Nobody");
        Assert.Equal("", Shown().nameInputField.text);
        Assert.True(Said("This name doesn't match my clues..."));
        Name("anna, KOVA.");
        SuspectPageUI p = Shown();
        Assert.False(p.nameInputField.interactable);
        Assert.Equal("anna", p.photoSlot.requiredItemName);
        Assert.Same(p.transform, profiles[0].clueImage.transform.parent);
        Engine.Run(1f);
        Assert.Equal("Bio of Anna Kova", p.typewriterEffect.textMeshPro.text);
        AddAndName("Bob Ross");
        Assert.Equal(1, dm.diaryPages.IndexOf(Shown().gameObject));
        Assert.False(ach.suspectsIdentified);
        AddAndName("cyril");
        Assert.True(ach.suspectsIdentified);
        Assert.False(ach.easterEggFound);
        AddAndName("Lena");
        Assert.True(ach.easterEggFound);
        Assert.Equal(7, dm.diaryPages.Count);
    }

    [Fact]
    public void PhotoSlotsTakeTheMatchingBoardOrInventoryPhoto()
    {
        Build(); Engine.Step();
        InvItem("photo_bob", 960); InvItem("cyril", 1110);
        CollectDiary(); Key(KeyCode.Escape);
        ToBoard(); ZoomOn(anna.gameObject); ClickOn(take);
        Assert.True(dm.IsDiaryOpen());
        Assert.Equal("anna", pcm.heldPhotoID);
        ClickOn(Shown().photoSlot);                           // nobody named on this page yet
        Assert.True(Said("I don't even know the name of this person"));
        Assert.True(anna.gameObject.activeSelf && !annaGhost.activeSelf);
        Assert.Equal("", pcm.heldPhotoID);
        Name("Anna Kova"); AddAndName("Bob Ross"); AddAndName("Cyril");
        ClickOn(take); ClickOn(Shown().photoSlot);           // Cyril's page
        Assert.True(Said("This is not him..."));
        Assert.True(anna.gameObject.activeSelf);
        ClickOn(take); ClickOn(tabSus); ClickOn(Shown().photoSlot);
        Assert.Same(anna.uiPhotoSprite, Shown().photoSlot.slotImage.sprite);
        Assert.Equal("", pcm.heldPhotoID);
        Assert.False(anna.gameObject.activeSelf);
        Key(KeyCode.I);
        foreach (string item in new[] { "photo_bob", "cyril" })
        {
            ClickOn(next);
            ClickOn(inv.itemsContainer.Find(item)); ClickOn(Shown().photoSlot);
            Assert.False(inv.HasItem(item));
        }
        Assert.True(ach.photosMatched);
        Assert.True(System.Array.TrueForAll(profiles, p => !p.isMainSuspect || p.clueImage.activeSelf));
    }

    [Fact]
    public void ItemSlotTakesItsItemByClickOrDrop()
    {
        Build();
        ItemSlot a = null, b = null;
        Engine.Build(() =>
        {
            a = UIButton("SlotA", canvas, 400, 300).gameObject.AddComponent<ItemSlot>();
            b = UIObj("SlotB", canvas, 700, 300).AddComponent<ItemSlot>(); b.gameObject.AddComponent<Image>();
            a.slotImage = a.GetComponent<Image>(); b.slotImage = b.GetComponent<Image>();
            a.requiredItemName = "photo_bob"; b.requiredItemName = "photo_lena";
            a.GetComponent<Button>().onClick.AddListener(a.OnSlotClicked);
        });
        int placed = 0;
        a.onItemPlaced.AddListener(() => placed++); b.onItemPlaced.AddListener(() => placed++);
        Engine.Step();
        InvItem("photo_bob", 960); InvItem("photo_lena", 1110);
        Key(KeyCode.I);
        ClickOn(inv.itemsContainer.Find("photo_bob")); ClickOn(a);
        Assert.True(a.IsFilled());
        Assert.False(inv.HasItem("photo_bob"));
        ClickOn(inv.itemsContainer.Find("photo_lena")); ClickOn(useButton);
        ClickOn(b);                                           // drops the carried photo
        Assert.True(b.IsFilled());
        Assert.False(inv.HasItem("photo_lena"));
        Assert.Equal(2, placed);
    }

    [Fact]
    public void CipherLettersLockWhenRightAndComeBackOnLoad()
    {
        Engine.RegisterScene("SampleScene", Build);
        Engine.LoadScene("SampleScene"); Engine.Step();
        CollectDiary(); ClickOn(tabCipher);
        var n = cipherPage.transform.Find("N").GetComponent<TMP_InputField>();
        ClickOn(n); Engine.TypeText("x"); Engine.Step();
        Assert.Equal(Color.red, n.textComponent.color);
        Engine.Run(0.5f);
        Assert.Equal("x", n.text);
        Engine.Run(0.2f);
        Assert.Equal("", n.text);
        Assert.True(n.interactable);
        Engine.TypeText("n"); Engine.Step(); Engine.Step();
        Assert.Equal("N", n.text);
        Assert.Equal(Color.black, n.textComponent.color);
        Assert.False(n.interactable);
        Assert.Equal(1, PlayerPrefs.GetInt("CipherSolved_N"));
        Key(KeyCode.Tab);
        Engine.LoadScene("SampleScene"); Engine.Step();
        CollectDiary(); ClickOn(tabCipher);
        n = cipherPage.transform.Find("N").GetComponent<TMP_InputField>();
        Assert.Equal("N", n.text);
        Assert.False(n.interactable);
        Assert.True(cipherPage.transform.Find("J").GetComponent<TMP_InputField>().interactable);
    }

    [Fact]
    public void SuspectMarksShowTheirCircle()
    {
        Build(); Engine.Step();
        CollectDiary(); Name("Anna Kova");
        SuspectStatus st = Shown().statusScript;
        Assert.True(st.suspectCircle.activeSelf && !st.innocentCircle.activeSelf);
        ClickOn(page1.transform.Find("MarkInnocent"));
        Assert.True(st.innocentCircle.activeSelf && !st.suspectCircle.activeSelf);
        ClickOn(page1.transform.Find("MarkSuspect"));
        Assert.True(st.suspectCircle.activeSelf && !st.innocentCircle.activeSelf);
    }

    [Fact]
    public void EvidenceBoardZoomsTakesExaminesAndTakesPhotosBack()
    {
        Build(); Engine.Step();
        InvItem("photo_lena", 960); InvItem("photo_cyril", 1110);
        ToBoard();
        Assert.True(board.isViewing);
        Assert.Equal(board.viewPosition.position, cam.transform.position);
        ZoomOn(anna.gameObject);
        Assert.True(board.isDeepViewing);
        Assert.Equal(1f, pui.uiCanvasGroup.alpha);
        ClickOn(take);                                        // no diary yet
        Assert.True(Said(anna.missingDiaryMonologue));
        Assert.True(anna.gameObject.activeSelf);
        Engine.MoveMouseTo(((RectTransform)examine.transform).ScreenCenter()); Engine.Step();
        Assert.True(examine.GetComponent<UnityEngine.UI.Outline>().enabled);
        ClickOn(examine);
        Assert.True(lens.isActive && lens.lupaUI.gameObject.activeSelf);
        Engine.MoveMouseTo(new Vector2(300, 300)); Engine.Step();
        Assert.Equal(new Vector3(300, 300, 0), lens.lupaUI.position);
        Key(KeyCode.Escape);                                  // lens off, panel back
        Assert.False(lens.lupaUI.gameObject.activeSelf);
        Assert.Equal(1f, pui.uiCanvasGroup.alpha);
        Key(KeyCode.Escape); Engine.Run(0.5f);                // back to the whole board
        Assert.True(board.isViewing && !board.isDeepViewing);
        Assert.Equal(0f, pui.uiCanvasGroup.alpha);
        ZoomOn(note);
        Assert.True(board.isDeepViewing);
        Assert.Equal(0f, pui.uiCanvasGroup.alpha);
        Key(KeyCode.Escape); Engine.Run(0.5f);
        Key(KeyCode.Escape); Engine.Run(0.6f);                // leaves the board
        Assert.False(board.isViewing);
        Assert.Same(player, cam.transform.parent);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        CollectDiary(); Key(KeyCode.Tab);
        ToBoard(); ZoomOn(anna.gameObject); ClickOn(take);
        Assert.True(dm.IsDiaryOpen());
        Assert.True(annaGhost.activeSelf && !anna.gameObject.activeSelf);
        Engine.MoveMouseTo(new Vector2(700, 800)); Engine.Step();
        Assert.Equal(new Vector3(700, 800, 0), pcm.cursorImage.transform.position);
        Key(KeyCode.Tab);                                     // closing the diary puts it back
        Assert.True(anna.gameObject.activeSelf && !annaGhost.activeSelf);
        Assert.True(take.interactable);

        Key(KeyCode.Escape); Engine.Run(0.5f);
        ZoomOn(pin);
        Assert.False(take.interactable);
        Key(KeyCode.I);
        ClickOn(inv.itemsContainer.Find("photo_lena")); ClickWorld(pin);
        Assert.True(Said("I had a different person here..."));
        Assert.False(cyril.gameObject.activeSelf);
        ClickOn(inv.itemsContainer.Find("photo_cyril")); ClickWorld(pin);
        Assert.True(cyril.gameObject.activeSelf && !pin.activeSelf);
        Assert.False(inv.HasItem("photo_cyril"));
        Assert.True(take.interactable);
    }
}
