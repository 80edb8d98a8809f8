using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Issue 4: walk and look, aim and use, subtitles, pick up, inventory.</summary>
public class CorePlayTests : GameTest
{
    PlayerMovement player;
    Camera cam;
    BoxCollider floor;
    MonologueManager monologue;
    TextMeshProUGUI subtitle;
    InventoryManager inventory;
    Transform canvas;
    readonly AudioClip step = AudioClip.Create("step", 4410, 1, 44100, false);
    readonly AudioClip carpetStep = AudioClip.Create("carpet", 4410, 1, 44100, false);

    /// <summary>A player standing on a floor, camera at eye height looking along +z, and the subtitle manager.</summary>
    void BuildPlayer(System.Action extra = null)
    {
        Engine.Build(() =>
        {
            canvas = Canvas();
            floor = Add<BoxCollider>("Floor");
            floor.size = new Vector3(50, 1, 50);
            floor.transform.position = new Vector3(0, -0.5f, 0);
            var body = new GameObject("Player");
            body.transform.position = new Vector3(0, 1.3f, 0);
            cam = Add<Camera>("Camera", body.transform);
            cam.tag = "MainCamera";
            cam.transform.localPosition = new Vector3(0, 0.6f, 0);
            player = body.AddComponent<PlayerMovement>();
            player.playerCamera = cam;
            player.walkSpeed = 3f;
            player.lookSpeed = 2f;
            player.defaultFootsteps = new List<AudioClip> { step };
            player.carpetFootsteps = new List<AudioClip> { carpetStep };
            cam.gameObject.AddComponent<PlayerInteract>();

            monologue = Add<MonologueManager>("Monologue");
            monologue.monologuePanel = new GameObject("MonologuePanel", typeof(RectTransform));
            monologue.monologuePanel.transform.SetParent(canvas, false);
            subtitle = UIText("Subtitle", monologue.monologuePanel.transform);
            monologue.subtitleText = subtitle;
            monologue.panelBackgroundImage = monologue.monologuePanel.AddComponent<Image>();
            monologue.defaultBackground = new Sprite();
            monologue.instructionBackground = new Sprite();
            extra?.Invoke();
        });
        Engine.Run(0.5f);
    }

    static T Thing<T>(string name, string tag, Vector3 position) where T : Component
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.position = position;
        go.AddComponent<BoxCollider>();
        go.AddComponent<Outline>();
        return go.AddComponent<T>();
    }

    [Fact]
    public void WalkLandsStepsBobsAndLooksWithinLimit()
    {
        Animator shadow = null;
        BuildPlayer(() =>
        {
            shadow = Add<Animator>("Shadow");
            shadow.gameObject.AddComponent<ShadowAnimator>();
        });
        AudioSource feet = player.GetComponent<AudioSource>();
        Assert.Equal(1f, player.transform.position.y, 2);   // fell onto the floor

        Vector3 eye = cam.transform.localPosition;
        Engine.HoldKey(KeyCode.W);
        Engine.Run(1.1f);
        Assert.InRange(player.transform.position.z, 2.8f, 3.5f);
        Assert.True(feet.playedOneShots.Count >= 2 && feet.playedOneShots.TrueForAll(c => c == step));
        Assert.NotEqual(eye, cam.transform.localPosition);  // head bob
        Assert.Equal(1f, shadow.GetFloat("Speed"));
        Engine.ReleaseKey(KeyCode.W);

        floor.tag = "Carpet";
        feet.playedOneShots.Clear();
        Engine.HoldKey(KeyCode.D);
        Engine.Run(1.1f);
        Assert.Contains(carpetStep, feet.playedOneShots);
        Assert.DoesNotContain(step, feet.playedOneShots);
        Assert.True(player.transform.position.x > 2.5f);
        Engine.ReleaseKey(KeyCode.D);
        Engine.Run(0.3f);
        Assert.Equal(0f, shadow.GetFloat("Speed"));

        float yaw = player.transform.eulerAngles.y;
        Engine.MoveMouse(300, 0);
        Engine.Run(0.3f);
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(yaw, player.transform.eulerAngles.y)) > 10f);
        for (int i = 0; i < 20; i++) { Engine.MoveMouse(0, 3000); Engine.Step(); }
        Assert.InRange(cam.transform.localEulerAngles.x, 274.5f, 275.5f);   // pitch stops at 85 degrees up
    }

    [Fact]
    public void AimOutlinesUseByTagAndCrosshairFollows()
    {
        OpenDrawer drawer = null;
        MonologueTrigger poster = null;
        CrosshairController crosshair = null;
        Sprite dot = new Sprite(), hand = new Sprite();
        AudioClip openClip = AudioClip.Create("open", 4410, 1, 44100, false);
        BuildPlayer(() =>
        {
            drawer = Thing<OpenDrawer>("Drawer", "Drawer", new Vector3(0, 1.6f, 2f));
            drawer.openSounds = new[] { openClip };
            poster = Thing<MonologueTrigger>("Poster", "Untagged", new Vector3(0, 1.6f, 2.9f));
            poster.message = "Old poster.";
            poster.gameObject.AddComponent<ObjectHighlighter>();
            crosshair = Add<CrosshairController>("Crosshair");
            crosshair.crosshairObject = UIText("Dot", canvas).gameObject;
            crosshair.crosshairImage = crosshair.crosshairObject.AddComponent<Image>();
            crosshair.defaultIcon = dot;
            crosshair.interactIcon = hand;
        });
        Outline outline = drawer.GetComponent<Outline>();
        Collider drawerCollider = drawer.GetComponent<Collider>();
        Outline posterOutline = poster.GetComponent<Outline>();
        Assert.True(outline.enabled);
        Assert.Same(hand, crosshair.crosshairImage.sprite);

        drawerCollider.enabled = false;     // the ray now meets the poster behind it
        Engine.Step();
        Assert.False(outline.enabled);
        Assert.True(posterOutline.enabled); // its generic highlighter
        Assert.Same(hand, crosshair.crosshairImage.sprite);
        Engine.Click();
        Engine.Run(0.2f);
        Assert.StartsWith("Old", subtitle.text);

        drawerCollider.enabled = true;
        Engine.Step();
        Assert.False(posterOutline.enabled);
        Engine.Click();
        Assert.True(drawer.GetComponent<Animator>().GetBool("isOpen"));
        Assert.Contains(openClip, drawer.GetComponent<AudioSource>().playedOneShots);

        player.transform.rotation = Quaternion.Euler(0, 180, 0);   // turn to the empty room
        Engine.Step();
        Assert.Same(dot, crosshair.crosshairImage.sprite);
        PlayerState.SetInteracting(true);
        Engine.Step();
        Assert.False(crosshair.crosshairObject.activeSelf);
        PlayerState.SetInteracting(false);
        Engine.Step();
        Assert.True(crosshair.crosshairObject.activeSelf);
    }

    [Fact]
    public void CursorGrabsInteractsOverButtonsAndPickUps()
    {
        CursorManager cursors = null;
        Button button = null;
        BuildPlayer(() =>
        {
            cursors = Add<CursorManager>("Cursors");
            cursors.defaultCursor = new Texture2D(); cursors.interactCursor = new Texture2D(); cursors.grabCursor = new Texture2D();
            button = UIButton("Button", canvas, 100, 100);
            Thing<PickupItem>("Key", "PickUp", new Vector3(0, 1.6f, 2f));
        });
        Engine.Step();
        Assert.Same(cursors.interactCursor, Cursor.currentTexture);   // locked cursor sits on the key at screen centre
        player.enabled = false;                  // a free cursor comes with a frozen player
        Cursor.lockState = CursorLockMode.None;
        Engine.MoveMouseTo(new Vector2(100, 100));
        Engine.Step();
        Assert.Same(cursors.interactCursor, Cursor.currentTexture);
        Engine.MoveMouseTo(new Vector2(1500, 900));
        Engine.Step();
        Assert.Same(cursors.defaultCursor, Cursor.currentTexture);
        Engine.HoldKey(KeyCode.Mouse0);
        Engine.Step();
        Assert.Same(cursors.grabCursor, Cursor.currentTexture);
        Engine.ReleaseKey(KeyCode.Mouse0);
        cursors.SetHoldCursor(true);
        Engine.Run(0.1f);
        Assert.Same(cursors.grabCursor, Cursor.currentTexture);
    }

    [Fact]
    public void SubtitlesTypeQueueSkipAndUseInstructionBackground()
    {
        GameObject vase = null;
        BuildPlayer(() =>
        {
            vase = Thing<InspectOnlyItem>("Vase", "Untagged", new Vector3(1f, 1.6f, 3f)).gameObject;
            vase.AddComponent<MonologueTrigger>().message = "A vase.";
        });
        monologue.ShowMonologue("Hi <b>you</b>");
        monologue.ShowMonologue("Hi <b>you</b>");
        monologue.ShowMonologue("Press I", true);
        monologue.ShowMonologue("Press I", true);
        Assert.Equal("H", subtitle.text);
        Assert.True(Engine.RunUntil(() => subtitle.text.Contains("<"), 2f));
        Assert.EndsWith("<b>y", subtitle.text);          // the tag arrives whole
        Engine.PressKey(KeyCode.Space);
        Engine.Step();
        Assert.Equal("Hi <b>you</b>", subtitle.text);   // first Space finishes typing
        Engine.Run(0.5f);
        Assert.Equal("Hi <b>you</b>", subtitle.text);
        Engine.PressKey(KeyCode.Space);                 // second Space skips the hold
        Engine.Run(0.1f);
        Assert.StartsWith("P", subtitle.text);
        Assert.Same(monologue.instructionBackground, monologue.panelBackgroundImage.sprite);
        Assert.True(Engine.RunUntil(() => !monologue.IsBusy(), 6f));
        Assert.False(monologue.monologuePanel.activeSelf);

        player.enabled = false;
        Cursor.lockState = CursorLockMode.None;         // clicked with the mouse, off the crosshair
        Engine.ClickAt(cam.WorldToScreenPoint(vase.transform.position));
        Engine.Run(0.1f);
        Assert.StartsWith("A", subtitle.text);
        Assert.Same(monologue.defaultBackground, monologue.panelBackgroundImage.sprite);
    }

    /// <summary>The inventory panel hangs from the top of the screen with a slot prefab kept in an inactive holder.</summary>
    void BuildInventory()
    {
        var top = new GameObject("Top", typeof(RectTransform));
        top.transform.SetParent(canvas, false);
        top.transform.position = new Vector3(960, 1080, 0);
        var panel = new GameObject("InventoryPanel", typeof(RectTransform));
        panel.transform.SetParent(top.transform, false);
        ((RectTransform)panel.transform).sizeDelta = new Vector2(1200, 200);
        panel.AddComponent<Image>();
        inventory = panel.AddComponent<InventoryManager>();
        inventory.inventoryPanelRect = (RectTransform)panel.transform;
        inventory.shownPosY = -100f;
        inventory.itemsContainer = panel.transform;
        inventory.playerMovement = player;
        inventory.audioSource = panel.AddComponent<AudioSource>();
        inventory.openSound = AudioClip.Create("open", 4410, 1, 44100, false);
        inventory.notificationText = UIText("Notice", panel.transform);
        inventory.globalExploreButton = UIButton("Explore", canvas, 1700, 700);
        inventory.globalUseButton = UIButton("Use", canvas, 1700, 600);
        var blur = new GameObject("InventoryBlur");
        Add<UIManager>("UIManager").inventoryBlur = blur;

        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        var slot = new GameObject("Slot", typeof(RectTransform));
        slot.transform.SetParent(prefabs.transform, false);
        ((RectTransform)slot.transform).sizeDelta = new Vector2(80, 80);
        slot.AddComponent<Image>();
        var icon = new GameObject("Icon", typeof(RectTransform));
        icon.transform.SetParent(slot.transform, false);
        ((RectTransform)icon.transform).sizeDelta = new Vector2(60, 60);
        var ui = slot.AddComponent<InventoryItemUI>();
        ui.itemIcon = icon.AddComponent<Image>();
        icon.AddComponent<InventoryItem>();
        inventory.itemSlotPrefab = slot;

        var inspect = Add<InspectManager>("Inspect");
        inspect.inspectPanel = new GameObject("InspectPanel", typeof(RectTransform));
        inspect.inspectPanel.transform.SetParent(canvas, false);
        inspect.itemNameText = UIText("ItemName", inspect.inspectPanel.transform);
        inspect.itemDescriptionText = UIText("ItemDesc", inspect.inspectPanel.transform);
        inspect.objectImage = inspect.inspectPanel.AddComponent<Image>();
        inspect.closeButton = UIButton("CloseInspect", inspect.inspectPanel.transform, 1300, 300);
    }

    static InventoryItemData Item(string name)
    {
        var data = ScriptableObject.CreateInstance<InventoryItemData>();
        data.name = name;
        data.itemName = name;
        data.description = name + " description";
        data.icon = new Sprite();
        return data;
    }

    [Fact]
    public void PickUpAddsItemOnceShowsHintAndPeeks()
    {
        PickupItem key = null, coin = null;
        AudioClip pickup = AudioClip.Create("pickup", 4410, 1, 44100, false);
        BuildPlayer(() =>
        {
            BuildInventory();
            key = Thing<PickupItem>("Key", "PickUp", new Vector3(0, 1.6f, 2f));
            key.itemData = Item("Klic_WC");
            key.pickupSound = pickup;
            coin = Thing<PickupItem>("Coin", "PickUp", new Vector3(0, 1.6f, 2.9f));
            coin.itemData = Item("Coin");
        });
        Engine.Click();
        Assert.True(key == null);
        Assert.Contains(pickup, AudioSource.clipsPlayedAtPoint);
        Assert.NotNull(inventory.itemsContainer.Find("Klic_WC"));
        Assert.True(inventory.HasItem("Klic_WC"));
        Assert.StartsWith("<i>S", subtitle.text);
        Assert.Same(monologue.instructionBackground, monologue.panelBackgroundImage.sprite);

        Assert.True(Engine.RunUntil(() => inventory.notificationText.alpha == 1f, 10f));
        Engine.Run(0.5f);
        Assert.Equal(150f - 60f, inventory.inventoryPanelRect.anchoredPosition.y, 1);
        Assert.True(Engine.RunUntil(() => inventory.notificationText.alpha == 0f, 10f));
        Engine.Run(0.5f);
        Assert.Equal(150f, inventory.inventoryPanelRect.anchoredPosition.y, 1);

        Engine.Click();     // the second pickup gives no hint
        Assert.True(inventory.HasItem("Coin"));
        Engine.Run(0.2f);
        Assert.False(monologue.IsBusy());
    }

    [Fact]
    public void InventoryOpensSelectsExploresAndCarriesBack()
    {
        BuildPlayer(BuildInventory);
        inventory.AddItem(Item("Fotka"));
        Engine.Step();
        GameObject slot = inventory.itemsContainer.GetChild(1).gameObject;   // child 0 is the notice text
        slot.transform.localPosition = new Vector3(-400, 0, 0);

        Engine.PressKey(KeyCode.I);
        Engine.Run(0.5f);
        Assert.Equal(-100f, inventory.inventoryPanelRect.anchoredPosition.y, 1);
        Assert.Contains(inventory.openSound, inventory.audioSource.playedOneShots);
        Assert.True(UIManager.Instance.inventoryBlur.activeSelf);
        Assert.False(player.enabled);
        Assert.True(PlayerState.IsInteracting);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.False(inventory.globalUseButton.interactable);

        Engine.ClickUI(slot);
        Assert.True(inventory.globalExploreButton.interactable && inventory.globalUseButton.interactable);
        Engine.ClickUI(inventory.globalExploreButton.gameObject);
        Assert.True(InspectManager.Instance.inspectPanel.activeSelf);
        Assert.Equal("Fotka", InspectManager.Instance.itemNameText.text);
        Engine.ClickUI(InspectManager.Instance.closeButton.gameObject);
        Assert.False(InspectManager.Instance.inspectPanel.activeSelf);

        Engine.ClickUI(inventory.globalUseButton.gameObject);
        Transform icon = slot.GetComponent<InventoryItemUI>().itemIcon.transform;
        Engine.MoveMouseTo(new Vector2(500, 400));
        Engine.Step();
        Assert.Equal(new Vector3(500, 400, 0), icon.position);    // carried with the mouse
        Assert.False(player.enabled);
        Engine.Click();                                          // nothing under it: back to its slot
        Assert.Same(slot.transform, icon.parent);
        Engine.Run(0.5f);
        Assert.Equal(150f, inventory.inventoryPanelRect.anchoredPosition.y, 1);
        Assert.True(player.enabled);
        Assert.False(PlayerState.IsInteracting);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        Engine.PressKey(KeyCode.I);
        Engine.Run(0.3f);
        Engine.PressKey(KeyCode.Escape);
        Engine.Run(0.5f);
        Assert.True(player.enabled);
        Assert.Equal(150f, inventory.inventoryPanelRect.anchoredPosition.y, 1);

        Cursor.lockState = CursorLockMode.None;
        Engine.MoveMouseTo(new Vector2(960, 1000));          // top edge peeks
        Engine.Run(0.5f);
        Assert.Equal(90f, inventory.inventoryPanelRect.anchoredPosition.y, 1);
        Assert.True(inventory.IsInventoryOpen());
    }
}
