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

    public MirrorPcFrameTests()
    {
        PlayerState.IsInteracting = false;
        MirrorShard.isDraggingAnyShard = false;
        typeof(Tangle3DManager).GetField("hasPlayedMonologue", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
    }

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

    static Camera ViewCamera(string name, Vector3 pos)
    {
        Camera c = Obj(name, pos).AddComponent<Camera>();
        return c;
    }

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
}
