using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoomPuzzleTests : GameTest
{
    TextMeshProUGUI subtitle;

    static Camera Cam(Transform parent = null)
    {
        var cam = Add<Camera>("Camera", parent);
        cam.gameObject.tag = "MainCamera";
        return cam;
    }

    /// <summary>A 3D object with a box collider at a world point (a tag for PlayerInteract if given).</summary>
    static T Prop<T>(string name, Vector3 pos, string tag = null) where T : Component
    {
        var go = new GameObject(name);
        go.transform.position = pos;
        go.AddComponent<BoxCollider>();
        if (tag != null) go.tag = tag;
        return go.AddComponent<T>();
    }

    void Mono(Transform canvas)
    {
        var m = Add<MonologueManager>("Monologue");
        subtitle = m.subtitleText = UIText("Subtitle", canvas);
    }

    static Image Img(string name, Transform parent, float x, float y)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.transform.position = new Vector3(x, y, 0);
        return go.AddComponent<Image>();
    }

    static AudioClip Clip(string name) => AudioClip.Create(name, 4410, 1, 44100, false);

    /// <summary>Opens the inventory, selects the item's slot and closes the inventory again.</summary>
    static void Select(GameObject slot)
    {
        Engine.PressKey(KeyCode.I);
        Engine.Step();
        Engine.ClickUI(slot);
        Engine.PressKey(KeyCode.I);
        Engine.Step();
    }

    /// <summary>Waits until the line is on screen, then until the monologue is done.</summary>
    bool Says(string line) =>
        Engine.RunUntil(() => subtitle.text == line, 10f) && Engine.RunUntil(() => !MonologueManager.Instance.IsBusy(), 10f);

    InventoryManager inv;

    /// <summary>The inventory panel; its slot prefab is a clickable Image with InventoryItemUI and an icon carrying InventoryItem.</summary>
    void Inventory(Transform canvas)
    {
        var panel = new GameObject("Inventory", typeof(RectTransform));
        panel.transform.SetParent(canvas, false);
        inv = panel.AddComponent<InventoryManager>();
        inv.itemsContainer = inv.transform;
        var slot = new GameObject("SlotPrefab", typeof(RectTransform));
        slot.AddComponent<Image>();
        var ui = slot.AddComponent<InventoryItemUI>();
        ui.itemIcon = Img("Icon", slot.transform, 0, 0);
        ui.itemIcon.raycastTarget = false;
        ui.itemIcon.gameObject.AddComponent<InventoryItem>();
        inv.itemSlotPrefab = slot;
    }

    /// <summary>Gives the player an item (asset name = item name) and returns its slot, moved to a screen x.</summary>
    GameObject Give(string name, float x = 960)
    {
        var data = ScriptableObject.CreateInstance<InventoryItemData>();
        data.name = data.itemName = name;
        data.icon = new Sprite();
        inv.AddItem(data);
        GameObject slot = inv.transform.Find(name).gameObject;
        slot.transform.position = new Vector3(x, 700, 0);
        return slot;
    }

    /// <summary>The player (PlayerInteract) with the main camera as its child, looking along +z.</summary>
    static Camera Player() => Cam(Add<PlayerInteract>("Player").transform);

    [Fact]
    public void CipherNoteTakesTheSecretAndRemembersTheTypedText()
    {
        GameObject ui = null; CipherMinigame game = null; AchievementManager ach = null;
        Engine.Build(() =>
        {
            Transform canvas = Canvas();
            Cam();
            ach = Add<AchievementManager>("Achievements");
            ui = new GameObject("CipherUI", typeof(RectTransform));
            ui.transform.SetParent(canvas, false);
            game = ui.AddComponent<CipherMinigame>();
            game.secretMessage = "HI YOU";
            game.hiddenInput = Add<TMP_InputField>("HiddenInput", ui.transform);
            game.hiddenInput.lineType = TMP_InputField.LineType.MultiLineNewline;
            game.visibleText = UIText("Shown", ui.transform);
            Prop<CipherNoteInteract>("Note", new Vector3(0, 0, 2)).cipherNoteUI = ui;
        });
        Cursor.lockState = CursorLockMode.Locked;
        Engine.Step();
        Assert.False(ui.activeSelf);

        Engine.Click();
        Assert.True(ui.activeSelf);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Engine.TypeText("hi yx");
        Engine.Step();
        Assert.Equal("H I    Y <color=#FF0000>X</color> _ ", game.visibleText.text);

        Engine.TypeText("\b");
        Engine.PressKey(KeyCode.Return);
        Engine.Step();
        Engine.TypeText("ou");
        Engine.Step();
        Assert.Equal("H I    Y O U ", game.visibleText.text);
        Assert.True(ach.cipherDecoded);

        Engine.PressKey(KeyCode.Escape);
        Engine.Step();
        Assert.False(ui.activeSelf);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        game.visibleText.text = "";
        Engine.Click();
        Assert.Equal("hiyou", PlayerPrefs.GetString("CipherSavedText"));
        Assert.Equal("H I    Y O U ", game.visibleText.text);
    }

    [Fact]
    public void CloseUpViewOpensThePizzaLidAndShowsTheRazorBlade()
    {
        Camera cam = null; Transform lid = null, pizza = null, view = null;
        Engine.Build(() =>
        {
            Transform canvas = Canvas();
            Mono(canvas);
            Inventory(canvas);
            cam = Player();
            var box = Prop<StationaryInteract>("PizzaBox", new Vector3(0, 0, 2), "Stationary");
            box.gameObject.AddComponent<PizzaBoxInteract>();
            view = box.viewPosition = new GameObject("View").transform;
            view.position = new Vector3(10, 0, 0);
            lid = Prop<PizzaLid>("Lid", new Vector3(10, 0, 2)).transform;
            pizza = Prop<PoisonedPizza>("Pizza", new Vector3(10, -1.2f, 2)).transform;
        });
        Cursor.lockState = CursorLockMode.Locked;
        Engine.Step();

        Engine.Click();
        Engine.Run(0.6f);
        Assert.Equal(view.position, cam.transform.position);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);

        void DragUp(float pixels)
        {
            Engine.HoldKey(KeyCode.Mouse0);
            Engine.Step();
            Engine.MoveMouse(0, pixels);
            Engine.Step();
            Assert.Equal(pixels * 5f, lid.localEulerAngles.y, 1);
            Engine.ReleaseKey(KeyCode.Mouse0);
            Engine.Step();
            Engine.MoveMouse(0, -pixels);
            Engine.Run(0.5f);
        }
        DragUp(20);   // 100 degrees: falls shut
        Assert.Equal(0f, lid.localEulerAngles.y, 1);
        DragUp(30);   // 150 degrees: stays open
        Assert.Equal(160f, lid.localEulerAngles.y, 1);

        Engine.ClickAt(cam.WorldToScreenPoint(pizza.position));
        Assert.True(Says(pizza.GetComponent<PoisonedPizza>().shockMonologue));

        Engine.PressKey(KeyCode.Escape);
        Engine.Run(0.6f);
        Assert.Equal(Vector3.zero, cam.transform.position);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(PlayerState.IsInteracting);
    }

    [Fact]
    public void ReceiptNoteOpensAndCombinesWithTheSecondPart()
    {
        GameObject noteUI = null, complete = null, blur = null; Button combine = null; ReadNote note = null;
        Engine.RegisterScene("Room", () =>
        {
            Transform canvas = Canvas();
            Mono(canvas);
            Inventory(canvas);
            Cam();
            blur = new GameObject("WorldBlur");
            Add<UIManager>("UI").worldBlur = blur;
            blur.SetActive(false);
            note = Prop<ReadNote>("Receipt", new Vector3(0, 0, 2));
            note.gameObject.AddComponent<MonologueTrigger>().message = "Half a receipt.";
            noteUI = note.noteUI = new GameObject("NoteUI", typeof(RectTransform));
            noteUI.transform.SetParent(canvas, false);
            complete = note.completeReceiptVisual = new GameObject("Complete");
            complete.transform.SetParent(noteUI.transform, false);
            complete.SetActive(false);
            combine = UIButton("Combine", noteUI.transform, 300, 300, note.TryCombineNote);
            noteUI.SetActive(false);
        });
        Engine.LoadScene("Room");
        Cursor.lockState = CursorLockMode.Locked;
        Engine.Step();

        Engine.Click();
        Assert.True(noteUI.activeSelf && blur.activeSelf);
        Assert.True(Says("Half a receipt."));
        Engine.PressKey(KeyCode.Escape);
        Engine.Step();
        Assert.False(noteUI.activeSelf || blur.activeSelf);

        GameObject wrong = Give("Klic", 700), part = Give("Uctenka_Cast_2", 1200);
        Engine.Click();
        Engine.PressKey(KeyCode.I);
        Engine.Step();
        Engine.ClickUI(wrong);
        Engine.ClickUI(combine.gameObject);
        Assert.True(Says(note.wrongItemText));
        Engine.ClickUI(part);
        Engine.ClickUI(combine.gameObject);
        Assert.True(complete.activeSelf);
        Assert.False(inv.HasItem("Uctenka_Cast_2"));
        Assert.Equal(1, PlayerPrefs.GetInt("UctenkaKompletni"));
        Assert.True(Says(note.successText));

        Engine.LoadScene("Room");
        Engine.Step();
        Assert.True(complete.activeSelf);
    }

    [Fact]
    public void MicrowavePuzzleOpensTheDoorAndCooksThePizza()
    {
        Camera cam = null; MicrowavePuzzle puzzle = null; MicrowaveOven oven = null; MicrowaveDoor door = null;
        Transform resetBtn = null; Collider slot = null;
        Engine.Build(() =>
        {
            Transform canvas = Canvas();
            Mono(canvas);
            Inventory(canvas);
            cam = Player();
            var view = Prop<StationaryInteract>("Microwave", new Vector3(0, 0, 2), "Stationary");
            view.viewPosition = new GameObject("View").transform;
            view.viewPosition.position = new Vector3(10, 0, 0);
            oven = view.gameObject.AddComponent<MicrowaveOven>();
            oven.interactScript = view;
            oven.doorScript = door = Prop<MicrowaveDoor>("Door", new Vector3(10, 0, 2));
            slot = Prop<Transform>("InsertSlot", new Vector3(10, 0, 3)).GetComponent<Collider>();
            oven.insertSlotCollider = slot;
            oven.rawPizzaModel = new GameObject("RawPizza");
            oven.cookedPizzaModel = new GameObject("CookedPizza");
            oven.receiptInteractable = new GameObject("Receipt");
            oven.timerText = UIText("Timer", canvas);
            oven.sfxSource = Add<AudioSource>("Sfx");
            oven.doorOpenSound = Clip("open");
            oven.timerBeepSound = Clip("beep");
            puzzle = oven.puzzleScript = Add<MicrowavePuzzle>("Puzzle", canvas);
            puzzle.doorScript = door;
            puzzle.microwaveOvenScript = oven;
            puzzle.puzzleButtons = new Button[6];
            puzzle.buttonTexts = new TextMeshProUGUI[6];
            for (int i = 0; i < 6; i++)
            {
                puzzle.puzzleButtons[i] = UIButton("Tile" + i, canvas, 200 + 150 * i, 200);
                puzzle.buttonTexts[i] = UIText("Text", puzzle.puzzleButtons[i].transform);
            }
            var reset = Prop<MicrowaveResetButton>("Reset", new Vector3(11.5f, 0, 2));
            reset.puzzleScript = puzzle;
            resetBtn = reset.transform;
        });
        Cursor.lockState = CursorLockMode.Locked;
        Engine.Step();
        string Tiles() => string.Join(" ", System.Array.ConvertAll(puzzle.buttonTexts, t => t.text == "" ? "_" : t.text));
        void Tile(int i) => Engine.ClickUI(puzzle.puzzleButtons[i].gameObject);
        GameObject pizza = Give("Pizza", 700), key = Give("Klic", 1200);

        Engine.Click();
        Engine.Run(0.6f);
        Assert.Equal("4 5 _ 1 2 3", Tiles());
        Engine.ClickAt(cam.WorldToScreenPoint(door.transform.position));
        Assert.True(Says(door.lockedText));
        Select(pizza);
        Engine.ClickAt(cam.WorldToScreenPoint(slot.transform.position));
        Assert.True(Says("The puzzle needs to be solved first before I can use the microwave."));
        Select(key);
        Engine.ClickAt(cam.WorldToScreenPoint(slot.transform.position));
        Assert.True(Says("Nah, I don't need this warm haha"));

        Tile(3);
        Assert.Equal("4 5 1 _ 2 3", Tiles());
        Engine.ClickAt(cam.WorldToScreenPoint(resetBtn.position));
        Assert.Equal("4 5 _ 1 2 3", Tiles());
        foreach (int i in new[] { 1, 3, 4, 2, 0, 1, 3, 5, 4, 2 }) Tile(i);
        Assert.Equal("1 2 _ 3 4 5", Tiles());
        Assert.Equal(puzzle.colorCorrect, puzzle.buttonTexts[0].color);
        Assert.Equal(puzzle.colorGroupB, puzzle.buttonTexts[3].color);
        Tile(3);
        Assert.Equal("1 2 3 _ 4 5", Tiles());
        Assert.Contains(oven.doorOpenSound, oven.sfxSource.playedOneShots);
        Engine.ClickAt(cam.WorldToScreenPoint(resetBtn.position));
        Assert.Equal("1 2 3 _ 4 5", Tiles());
        Engine.Run(0.5f);
        Assert.Equal(110f, door.transform.localEulerAngles.z, 1);

        Select(pizza);
        Engine.ClickAt(cam.WorldToScreenPoint(slot.transform.position));
        Assert.False(inv.HasItem("Pizza"));
        Assert.True(oven.rawPizzaModel.activeSelf);
        Assert.True(Engine.RunUntil(() => oven.timerText.text == "00:10", 5f));
        Assert.Equal(0f, door.transform.localEulerAngles.z, 1);
        Assert.True(Engine.RunUntil(() => oven.cookedPizzaModel.activeSelf, 11f));
        Assert.Equal("00:00", oven.timerText.text);
        Assert.Equal(10, oven.sfxSource.playedOneShots.FindAll(c => c == oven.timerBeepSound).Count);
        Assert.True(oven.receiptInteractable.activeSelf);
        Assert.False(oven.rawPizzaModel.activeSelf);
        Engine.Run(2f);
        Assert.Equal(110f, door.transform.localEulerAngles.z, 1);
    }

    [Fact]
    public void PaperComparisonTakesEvidenceAndChecksTheTopPaper()
    {
        GameObject panel = null, blur = null; Button compare = null, use = null, stackButton = null;
        Image slot = null, shown = null; PaperStack stack = null;
        Engine.Build(() =>
        {
            Transform canvas = Canvas();
            Mono(canvas);
            Inventory(canvas);
            use = inv.globalUseButton = UIButton("Use", canvas, 1500, 800);
            Player();
            blur = new GameObject("WorldBlur");
            Add<UIManager>("UI").worldBlur = blur;
            Prop<PaperInteract>("Paper", new Vector3(0, 0, 2), "Paper");
            var manager = Add<PaperManager>("PaperManager");
            manager.correctPaperIndexInStack = 1;
            panel = manager.paperUIPanel = new GameObject("PaperPanel", typeof(RectTransform));
            panel.transform.SetParent(canvas, false);
            compare = manager.compareButton = UIButton("Compare", panel.transform, 1500, 300);
            stackButton = UIButton("Stack", panel.transform, 960, 400);
            stack = manager.paperStackScript = stackButton.gameObject.AddComponent<PaperStack>();
            stackButton.onClick.AddListener(stack.CycleNextPaper);
            for (int i = 0; i < 3; i++) stack.papers.Add(Img("Page" + i, stackButton.transform, 960, 400).gameObject);
            slot = Img("EvidenceSlot", panel.transform, 400, 400);
            var evidence = slot.gameObject.AddComponent<EvidenceSlot>();
            evidence.paperManager = manager;
            shown = evidence.bigDisplayImage = Img("Shown", panel.transform, 400, 700);
            shown.gameObject.SetActive(false);
        });
        Cursor.lockState = CursorLockMode.Locked;
        Engine.Step();
        void Drop(GameObject item)
        {
            Engine.PressKey(KeyCode.I);
            Engine.Step();
            Engine.ClickUI(item);
            Engine.ClickUI(use.gameObject);
            Engine.ClickUI(slot.gameObject);
        }
        void Compare(string line) { Engine.ClickUI(compare.gameObject); Assert.True(Says(line)); }

        Engine.Click();
        Assert.True(panel.activeSelf && blur.activeSelf);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Compare("I need to find some evidence first.");
        Drop(Give("Fotka", 700));
        Compare("No, that doesn't fit the evidence.");
        GameObject letter = Give("Důležitý Dopis", 1200);
        Sprite icon = letter.GetComponent<InventoryItemUI>().GetItemData().icon;
        Drop(letter);
        Assert.True(shown.gameObject.activeSelf);
        Assert.Equal(icon, shown.sprite);
        Compare("No, that doesn't fit the evidence.");
        Engine.ClickUI(stackButton.gameObject);
        Assert.Equal(2, stack.papers[1].transform.GetSiblingIndex());
        Compare("Hell yeah! That's the guy who's been threatening me! I should write him down somewhere...");
    }

    [Fact]
    public void DrawerTogglesWithItsSoundAndKeepsItsOutline()
    {
        Camera cam = null; OpenDrawer drawer = null; Outline outline = null;
        Engine.Build(() =>
        {
            cam = Player();
            drawer = Prop<OpenDrawer>("Drawer", new Vector3(0, 0, 2), "Drawer");
            outline = drawer.gameObject.AddComponent<Outline>();
            drawer.openSounds = new[] { Clip("open") };
            drawer.closeSounds = new[] { Clip("close") };
        });
        Cursor.lockState = CursorLockMode.Locked;
        Engine.Step();
        Assert.True(outline.enabled);
        var animator = drawer.GetComponent<Animator>();
        var audio = drawer.GetComponent<AudioSource>();

        Engine.Click();
        Assert.True(animator.GetBool("isOpen"));
        Assert.Equal(drawer.openSounds[0], audio.playedOneShots[0]);
        Assert.False(outline.enabled);
        cam.transform.rotation = Quaternion.Euler(0, 90, 0);
        Engine.Step();
        Engine.AimAt(drawer.gameObject);
        Engine.Step();
        Assert.True(outline.enabled);

        Engine.Click();
        Assert.False(animator.GetBool("isOpen"));
        Assert.Equal(drawer.closeSounds[0], audio.playedOneShots[1]);
    }
}
