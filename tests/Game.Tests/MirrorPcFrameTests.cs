using System.Collections.Generic;
using System.Linq;
using GogoGaga.OptimizedRopesAndCables;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Mirror, PC and gallery, revelation, the falling frame and its wires, driven as a player would.</summary>
public class MirrorPcFrameTests : GameTest
{
    PlayerMovement player;
    Camera cam;
    Transform canvas;
    TextMeshProUGUI subtitle;
    GameObject worldBlur;

    static GameObject Obj(string name, Vector3 pos, Transform parent = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = pos;
        return go;
    }

    static T Box<T>(string name, Vector3 pos, Transform parent = null, float size = 0.3f) where T : Component
    {
        GameObject go = Obj(name, pos, parent);
        go.AddComponent<BoxCollider>().size = Vector3.one * size;
        return go.AddComponent<T>();
    }

    static Camera ViewCamera(string name, Vector3 pos) => Obj(name, pos).AddComponent<Camera>();

    static AudioClip Clip(string name) => AudioClip.Create(name, 4410, 1, 44100, false);

    /// <summary>Floor, player (look, walk, interact) with the main camera at eye height, blur, monologue UI.</summary>
    void Room()
    {
        Obj("Floor", new Vector3(0, -0.5f, 0)).AddComponent<BoxCollider>().size = new Vector3(40, 1, 40);
        GameObject p = Obj("Player", new Vector3(0, 1, 0));
        p.AddComponent<PlayerInteract>();
        player = p.AddComponent<PlayerMovement>();
        cam = Obj("Main Camera", new Vector3(0, 0.6f, 0), p.transform).AddComponent<Camera>();
        cam.tag = "MainCamera";
        player.playerCamera = cam;
        player.walkSpeed = 3; player.lookSpeed = 2;
        worldBlur = Obj("WorldBlur", Vector3.zero);
        worldBlur.SetActive(false);
        Add<UIManager>("UIManager").worldBlur = worldBlur;
        canvas = Canvas();
        var mm = Add<MonologueManager>("Monologue");
        mm.monologuePanel = new GameObject("MonologuePanel", typeof(RectTransform));
        mm.monologuePanel.transform.SetParent(canvas, false);
        mm.subtitleText = subtitle = UIText("Subtitle", mm.monologuePanel.transform);
        mm.typingSpeed = 0.01f;
    }

    void ClickOn(Component target) { Engine.AimAt(target.gameObject); Engine.Click(); }

    static Vector2 Screen(Camera c, Component target) => c.WorldToScreenPoint(target.transform.position);

    bool Says(string line, float seconds = 10f) => Engine.RunUntil(() => subtitle.text == line, seconds);

    bool PlayerFree => player.enabled && !PlayerState.IsInteracting && Cursor.lockState == CursorLockMode.Locked;

    // ---------------- Mirror ----------------

    MirrorInspectTrigger mirror;
    MirrorPuzzleManager mirrorManager;
    Camera mirrorCam;
    Transform frame, glass;
    MirrorShard[] shards;
    Transform[] slots;
    MirrorDropZone dropZone;
    GameObject lastShardModel, roomInside;
    InventoryItemData shardItem;
    readonly string[] finalLines = { "It's whole again.", "But that face..." };

    void BuildMirror()
    {
        Engine.Build(() =>
        {
            Room();
            mirrorCam = ViewCamera("MirrorCam", new Vector3(100, 0, -3));
            GameObject game = Obj("MirrorMinigame", new Vector3(100, 0, 0));
            frame = Obj("Frame", new Vector3(0.5f, 0, 0), game.transform).transform;
            glass = Obj("Glass", Vector3.zero, frame).transform;
            shards = new MirrorShard[4];
            slots = new Transform[4];
            for (int i = 0; i < 4; i++)
            {
                slots[i] = Obj("Slot" + i, new Vector3(-0.6f + 0.4f * i, 0.3f, 0), frame).transform;
                slots[i].gameObject.SetActive(false);
                shards[i] = Box<MirrorShard>("Shard" + i, new Vector3(-1.5f + i, -1.2f, 0), game.transform);
                shards[i].targetSlot = slots[i];
                shards[i].inspectCam = mirrorCam;
                shards[i].spravnyKrokRotace = i == 0 ? 4 : 3;
            }
            lastShardModel = Obj("LastShard", new Vector3(0, -0.5f, 0), frame);
            lastShardModel.SetActive(false);
            shardItem = ScriptableObject.CreateInstance<InventoryItemData>();
            shardItem.name = "MirrorShard";
            dropZone = Box<MirrorDropZone>("DropZone", new Vector3(0, -0.5f, 0), frame);
            dropZone.inspectCamera = mirrorCam;
            dropZone.requiredShardData = shardItem;
            dropZone.finalShardModel = lastShardModel;

            mirrorManager = Add<MirrorPuzzleManager>("MirrorManager");
            mirrorManager.mirrorInspectCamera = mirrorCam;
            mirrorManager.mirrorFrame = frame;
            mirrorManager.finalMonologueLines = finalLines;
            mirrorManager.requiredShardData = shardItem;
            mirrorManager.strepyMimo = Obj("ShardsOnFloor", Vector3.zero);
            mirrorManager.strepyVevnitr = roomInside = Obj("ShardsInFrame", Vector3.zero);
            mirrorManager.posledniStrep = Obj("LastShardInRoom", Vector3.zero);
            dropZone.puzzleManager = mirrorManager;

            mirror = Box<MirrorInspectTrigger>("Mirror", new Vector3(0, 1.6f, 1.5f), null, 1f);
            mirror.tag = "Mirror";
            mirror.manager = mirrorManager;
            mirror.inspectCamera = mirrorCam.gameObject;
            mirror.uiBlur = Obj("MirrorBlur", Vector3.zero);
            mirror.celyObjektMinihry = game;
            mirror.vizualniRamecek = glass;

            BuildInventory();
        });
        Engine.Step();
    }

    InventoryManager inventory;

    void BuildInventory()
    {
        inventory = Add<InventoryManager>("Inventory");
        var panel = new GameObject("InventoryPanel", typeof(RectTransform));
        panel.transform.SetParent(canvas, false);
        inventory.inventoryPanelRect = (RectTransform)panel.transform;
        inventory.itemsContainer = new GameObject("Items", typeof(RectTransform)).transform;
        inventory.itemsContainer.SetParent(panel.transform, false);
        inventory.shownPosY = 400;
        inventory.hiddenPosY = 700;
        var slot = new GameObject("SlotPrefab", typeof(RectTransform));
        slot.AddComponent<Image>();
        inventory.itemSlotPrefab = slot;
        slot.AddComponent<InventoryItemUI>();
        inventory.playerMovement = player;
    }

    void DragShard(MirrorShard shard, Transform to)
    {
        Engine.MoveMouseTo(Screen(mirrorCam, shard)); Engine.Step();
        Engine.HoldKey(KeyCode.Mouse0); Engine.Step();
        Engine.MoveMouseTo(Screen(mirrorCam, to)); Engine.Step();
        Engine.ReleaseKey(KeyCode.Mouse0); Engine.Step();
    }

    [Fact]
    public void MirrorCloseUpTakesFourShardsThenTheInventoryShard()
    {
        BuildMirror();
        inventory.AddItem(shardItem);
        ClickOn(mirror);
        Assert.True(mirrorCam.gameObject.activeSelf && worldBlur.activeSelf && !player.enabled);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);

        Engine.MoveMouseTo(new Vector2(960, 700)); Engine.Step();
        Engine.HoldKey(KeyCode.Mouse0); Engine.MoveMouse(40, 0); Engine.Step();
        Assert.True(Quaternion.Angle(Quaternion.identity, glass.localRotation) > 1f);
        Engine.ReleaseKey(KeyCode.Mouse0); Engine.Run(2f);

        DragShard(shards[0], slots[0]);   // wrong turn: back to the table
        Assert.False(slots[0].gameObject.activeSelf);
        Quaternion before = shards[0].transform.localRotation;
        Engine.ClickAt(Screen(mirrorCam, shards[0])); Engine.Run(1f);
        Assert.Equal(60f, Quaternion.Angle(before, shards[0].transform.localRotation), 1);
        for (int i = 0; i < 4; i++) DragShard(shards[i], slots[i]);
        Assert.True(slots.All(s => s.gameObject.activeSelf) && shards.All(s => s == null));
        Assert.Equal(1, PlayerPrefs.GetInt("ZrcadloFyzickyStav"));
        Assert.True(roomInside.activeSelf);
        Engine.Run(3f);
        Assert.Equal(0f, frame.localPosition.x, 2);

        Engine.PressKey(KeyCode.I); Engine.Run(0.5f);
        Engine.ClickUI(inventory.itemsContainer.GetChild(0).gameObject);
        Engine.ClickAt(Screen(mirrorCam, dropZone));
        Assert.True(lastShardModel.activeSelf);
        Assert.Equal(2, PlayerPrefs.GetInt("ZrcadloFyzickyStav"));
        Assert.Empty(inventory.items);
        Assert.True(Says(finalLines[0]) && Says(finalLines[1]));
        Engine.PressKey(KeyCode.I); Engine.Run(0.5f);

        Engine.PressKey(KeyCode.Escape); Engine.Step();
        Assert.True(PlayerFree && !mirror.celyObjektMinihry.activeSelf);
    }

    [Fact]
    public void LeavingTheMirrorStopsItsViewSoTheInventoryGivesThePlayerBack()
    {
        BuildMirror();
        ClickOn(mirror);
        Engine.PressKey(KeyCode.Escape); Engine.Step();
        Assert.False(mirrorCam.gameObject.activeSelf || worldBlur.activeSelf);
        Engine.PressKey(KeyCode.I); Engine.Run(0.5f);
        Assert.False(player.enabled);
        Engine.PressKey(KeyCode.I); Engine.Run(0.5f);
        Assert.True(PlayerFree);
    }

    // ---------------- PC ----------------

    MonitorInteract monitor;
    PCManager pc;
    TMP_InputField password;
    Button submit, next, prev;
    Button[] thumbs;
    PhotoGalleryManager gallery;
    readonly Sprite[] photos = { new Sprite(), new Sprite(), new Sprite() };
    readonly string[] photoLines = { "Me at the lake.", "Who is that?", "The old flat." };

    void BuildMonitor()
    {
        monitor = Box<MonitorInteract>("Monitor", new Vector3(0, 1.6f, 1.5f), null, 0.6f);
        monitor.tag = "Monitor";
        monitor.viewPosition = Obj("MonitorView", new Vector3(0, 1.6f, 1.1f)).transform;
        monitor.playerCamera = cam;
        monitor.playerMovementScript = player;
        monitor.playerCameraScript = player;
    }

    void BuildPc()
    {
        Engine.Build(() =>
        {
            Room();
            BuildMonitor();
            pc = Add<PCManager>("PC");
            pc.monitorScript = monitor;
            pc.uiAudioSource = pc.gameObject.AddComponent<AudioSource>();
            pc.errorSound = Clip("error"); pc.clickSound = Clip("click");
            pc.loginPanel = new GameObject("Login", typeof(RectTransform));
            pc.loginPanel.transform.SetParent(canvas, false);
            password = new GameObject("Password", typeof(RectTransform)).AddComponent<TMP_InputField>();
            password.transform.SetParent(pc.loginPanel.transform, false);
            password.gameObject.AddComponent<PCTypingSounds>().keySounds = new[] { Clip("key") };
            pc.passwordInput = password;
            pc.submitButton = submit = UIButton("Submit", pc.loginPanel.transform, 960, 400);
            pc.desktopPanel = new GameObject("Desktop", typeof(RectTransform));
            pc.desktopPanel.transform.SetParent(canvas, false);

            gallery = Add<PhotoGalleryManager>("Gallery");
            gallery.photoSprites = photos;
            gallery.photoMonologues = photoLines;
            gallery.galleryPanel = new GameObject("GalleryPanel", typeof(RectTransform));
            gallery.galleryPanel.transform.SetParent(canvas, false);
            gallery.bigDisplayImage = new GameObject("Big", typeof(RectTransform)).AddComponent<Image>();
            gallery.bigDisplayImage.transform.SetParent(gallery.galleryPanel.transform, false);
            next = UIButton("Next", gallery.galleryPanel.transform, 1500, 540, gallery.NextPhoto);
            prev = UIButton("Prev", gallery.galleryPanel.transform, 400, 540, gallery.PrevPhoto);
            thumbs = new Button[3];
            for (int i = 0; i < 3; i++) { int n = i; thumbs[i] = UIButton("Thumb" + i, pc.desktopPanel.transform, 700 + 260 * i, 300, () => gallery.OpenGallery(n)); }
        });
        Engine.Step();
    }

    int Narrated(int photo) => Engine.Log.Count(l => l.EndsWith("Spouštím monolog pro fotku " + photo));

    [Fact]
    public void MonitorPasswordDesktopAndGallery()
    {
        BuildPc();
        ClickOn(monitor);
        Engine.Run(0.6f);
        Assert.Equal(monitor.viewPosition.position, cam.transform.position);
        Assert.Equal(85f, cam.fieldOfView, 1);
        Assert.True(password.isFocused && !player.enabled && Cursor.lockState == CursorLockMode.None);

        Engine.TypeText("17.5.2008"); Engine.Step();
        Engine.PressKey(KeyCode.Return); Engine.Step();
        Assert.True(Says("No, that's not right."));
        Assert.Equal(9, password.GetComponent<AudioSource>().playedOneShots.Count);
        Assert.Contains(pc.errorSound, pc.uiAudioSource.playedOneShots);
        Assert.True(pc.loginPanel.activeSelf);

        Engine.TypeText("17 5 2009"); Engine.Step();
        Engine.ClickUI(submit.gameObject);
        Assert.True(pc.desktopPanel.activeSelf && !pc.loginPanel.activeSelf);
        Assert.Contains(pc.clickSound, pc.uiAudioSource.playedOneShots);

        Engine.ClickUI(thumbs[1].gameObject);
        Assert.True(gallery.galleryPanel.activeSelf);
        Assert.Same(photos[1], gallery.bigDisplayImage.sprite);
        Assert.True(Says(photoLines[1]));
        foreach (Button b in new[] { next, prev, prev, next }) { Engine.ClickUI(b.gameObject); Engine.Run(0.2f); }
        Assert.Same(photos[1], gallery.bigDisplayImage.sprite);
        Assert.Equal(new[] { 1, 1, 1 }, new[] { Narrated(0), Narrated(1), Narrated(2) });

        Engine.PressKey(KeyCode.Escape); Engine.Run(0.6f);
        Assert.True(!gallery.galleryPanel.activeSelf && monitor.IsViewing());
        Engine.PressKey(KeyCode.Escape); Engine.Run(0.6f);
        Assert.True(PlayerFree && !password.isFocused);
        Assert.True(Vector3.Distance(new Vector3(0, 1.6f, 0), cam.transform.position) < 0.05f);
    }

    // ---------------- Revelation ----------------

    [Fact]
    public void MonitorAfterTheMirrorPlaysTheRevelationOnce()
    {
        RevelationController rev = null;
        AchievementManager achievements = null;
        Engine.Build(() =>
        {
            Room();
            BuildMonitor();
            mirrorManager = Add<MirrorPuzzleManager>("MirrorManager");
            rev = Add<RevelationController>("Revelation");
            rev.playerCamera = cam;
            rev.cutsceneCanvas = new GameObject("Cutscene", typeof(RectTransform)).AddComponent<Canvas>();
            achievements = Add<AchievementManager>("Achievements");
        });
        Engine.Step();
        for (int i = 0; i < 5; i++) mirrorManager.ShardPlaced();

        ClickOn(monitor);
        Assert.True(Says("My tattoo... it's missing in this photo."));
        Assert.True(rev.cutsceneCanvas.gameObject.activeSelf);
        Engine.PressKey(KeyCode.Escape); Engine.Run(1f);
        Assert.True(monitor.IsViewing());
        Assert.True(Engine.RunUntil(() => achievements.bodyTruthDiscovered, 40f));
        Assert.False(rev.cutsceneCanvas.gameObject.activeSelf);
        Assert.Equal(85f, cam.fieldOfView, 1);

        Engine.PressKey(KeyCode.Escape); Engine.Run(1f);
        Assert.True(PlayerFree);
        ClickOn(monitor); Engine.Run(3f);
        Assert.True(monitor.IsViewing() && !rev.cutsceneCanvas.gameObject.activeSelf);
    }

    // ---------------- Falling frame, inspection and wires ----------------

    InspectTrigger wallFrame;
    FrameInspector inspector;
    Tangle3DManager tangle;
    Camera tangleCam;
    GameObject inspectUI;
    Button right, close;
    Transform plate, plateOpen;
    readonly List<Transform> holesA = new List<Transform>(), holesB = new List<Transform>();

    /// <summary>The room with the monitor and the wall frame; the frame's inspection view with its wires (pairs of hole rows, A to B) on the back.</summary>
    void BuildFrame(bool onGround, params (int a, int b)[] wires)
    {
        Engine.Build(() =>
        {
            Room();
            BuildMonitor();
            wallFrame = Box<InspectTrigger>("WallFrame", new Vector3(-1.5f, 1.6f, 1.5f), null, 0.6f);
            wallFrame.tag = "Ramecek";
            wallFrame.isOnGround = onGround;
            monitor.fallingFrame = wallFrame.gameObject.AddComponent<FallingFrame>();
            wallFrame.gameObject.AddComponent<MonologueTrigger>().message = "Our old photo.";

            inspectUI = new GameObject("InspectUI", typeof(RectTransform));
            inspectUI.transform.SetParent(canvas, false);
            tangleCam = ViewCamera("TangleCam", new Vector3(50, 0, -3));
            GameObject model = Obj("FrameModel", new Vector3(50, 0, 0));
            inspector = model.AddComponent<FrameInspector>();
            inspector.inspectUIRoot = inspectUI;
            inspector.triggerOnFrame = wallFrame;
            inspector.puzzleGroup = Obj("Puzzle", Vector3.zero, model.transform);
            UIButton("Left", inspectUI.transform, 200, 540).onClick.AddListener(inspector.RotateLeft);
            right = UIButton("Right", inspectUI.transform, 1700, 540);
            right.onClick.AddListener(inspector.RotateRight);
            close = UIButton("Close", inspectUI.transform, 1800, 1000);
            close.onClick.AddListener(inspector.ExitInspection);

            tangle = Add<Tangle3DManager>("Tangle");
            tangle.inspectCamera = tangleCam;
            tangle.plateTransform = plate = Obj("Deska", new Vector3(0, 0, 0.05f), inspector.puzzleGroup.transform).transform;
            tangle.plateTargetTransform = plateOpen = Obj("PlateOpen", new Vector3(52, -1, 0)).transform;
            for (int i = 0; i < 4; i++)
                foreach (var (side, x) in new[] { (holesA, -1f), (holesB, 1f) })
                {
                    Transform h = Box<Transform>("Hole", new Vector3(x, 1.5f - i, 0.1f), inspector.puzzleGroup.transform, 0.2f);
                    h.tag = "Hole";
                    side.Add(h);
                }
            tangle.groupA = holesA; tangle.groupB = holesB;
            foreach (var (a, b) in wires)
                tangle.ropes.Add(new Tangle3DManager.RopeData { ropeObject = Obj("Wire", Vector3.zero), startHole = holesA[a], endHole = holesB[b] });
            foreach (var r in tangle.ropes) r.ropeScript = r.ropeObject.AddComponent<Rope>();

            wallFrame.inspectUIPanel = inspectUI;
            wallFrame.inspectFrameScript = inspector;
            wallFrame.tangleManager = tangle;
        });
        Engine.Step();
    }

    bool ShowsBack => Quaternion.Angle(inspector.transform.localRotation, Quaternion.Euler(0, 180, 0)) < 1f && inspector.puzzleGroup.activeSelf;

    void FlipToBack() { ClickOn(wallFrame); Engine.ClickUI(right.gameObject); Engine.Run(1f); }

    void ClickHole(Transform hole) => Engine.ClickAt(Screen(tangleCam, hole));

    [Fact]
    public void MonitorLeftDropsTheFrameWhichThenOpensForInspection()
    {
        BuildFrame(false);
        ClickOn(wallFrame);
        Assert.True(Says("Our old photo."));
        Assert.False(inspectUI.activeSelf);

        ClickOn(monitor); Engine.Run(0.6f);
        Engine.PressKey(KeyCode.Escape); Engine.Run(4f);
        Assert.True(wallFrame.isOnGround);
        Assert.Equal(1.6f - 1.33f, wallFrame.transform.position.y, 2);

        ClickOn(wallFrame);
        Assert.True(inspectUI.activeSelf && worldBlur.activeSelf && tangleCam.gameObject.activeSelf && !player.enabled);
        Engine.MoveMouseTo(new Vector2(960, 200)); Engine.Step();
        Engine.HoldKey(KeyCode.Mouse0); Engine.MoveMouse(30, 20); Engine.Step();
        Assert.True(Quaternion.Angle(Quaternion.identity, inspector.transform.localRotation) > 2f);
        Engine.ReleaseKey(KeyCode.Mouse0); Engine.Run(2f);

        Engine.ClickUI(right.gameObject); Engine.Run(1f);
        Assert.True(ShowsBack);
        Assert.True(Says("The photo keeps falling out... I've tried fixing it so many times."));

        Engine.ClickUI(close.gameObject);
        Assert.True(PlayerFree && !inspectUI.activeSelf && !worldBlur.activeSelf && !tangleCam.gameObject.activeSelf);
    }

    [Fact]
    public void LeavingTheFrameMidFlipLetsItTurnAgain()
    {
        BuildFrame(true);
        ClickOn(wallFrame);
        Engine.ClickUI(right.gameObject); Engine.Run(0.2f);
        Engine.PressKey(KeyCode.Escape); Engine.Step();
        Assert.True(PlayerFree && !inspectUI.activeSelf);
        FlipToBack();
        Assert.True(ShowsBack);
    }

    [Fact]
    public void WiresUntangleAndThePlateOpens()
    {
        BuildFrame(true, (0, 1), (1, 0));
        FlipToBack();
        Rope wire2 = tangle.ropes[1].ropeScript;
        ClickHole(holesB[0]);
        Engine.MoveMouse(-200, -100); Engine.Step();
        Assert.Equal("MouseFollower", wire2.EndPoint.name);
        ClickHole(holesB[3]);
        Assert.Same(holesB[3], wire2.EndPoint);

        ClickHole(holesA[0]); Engine.Run(0.7f);
        ClickHole(holesB[1]); Engine.Run(1f);
        Assert.Single(tangle.ropes);
        ClickHole(holesA[1]); Engine.Run(0.7f);
        ClickHole(holesB[3]); Engine.Run(3f);
        Assert.Empty(tangle.ropes);
        Assert.True(Vector3.Distance(plateOpen.position, plate.position) < 0.001f);
    }

    [Fact]
    public void ADraggedWireIsPluggedWhileAnotherHangsLoose()
    {
        BuildFrame(true, (2, 2), (0, 1), (1, 0));
        FlipToBack();
        Rope hanging = tangle.ropes[0].ropeScript, dragged = tangle.ropes[2].ropeScript;
        ClickHole(holesA[2]); Engine.Run(0.7f);
        ClickHole(holesB[0]);
        ClickHole(holesB[3]);
        Assert.Same(holesB[3], dragged.EndPoint);
        Assert.StartsWith("DroppedEnd1", hanging.StartPoint.name);
    }
}
