// The two scenes the scripts name, built the way the editor's scene files would set them up.
// Art is blank: placeholder sprites, silent clips with a length, plain materials.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

public static partial class Scenes
{
    // Assets shared by both scenes, as project assets are.
    static readonly AudioMixer Mixer = new AudioMixer();
    /// <summary>
    /// Clip turns seconds into mono 44.1 kHz samples, so 0.1 s gives 4410 samples and 0.05 s gives
    /// 2205, with the (int) cast truncating. These three clips and Mixer are built once and handed
    /// to every Button and Control, and Mixer goes to both scenes' SettingsManagers, so all of them
    /// share the same objects.
    /// </summary>
    static readonly AudioClip Click = Clip("UIClick", 0.1f), Hover = Clip("UIHover", 0.1f), Tick = Clip("SliderTick", 0.05f);

    public static void Register()
    {
        // Only the method groups are passed, so no scene is built here. Each builder creates fresh
        // objects every time it is invoked, apart from the static shared assets above.
        Engine.RegisterScene("MainMenu", MainMenu);
        Engine.RegisterScene("SampleScene", SampleScene);
    }

    static void MainMenu()
    {
        // The canvas comes first because every overlay element below is parented under it. Its
        // children are drawn in sibling order, so later elements sit on top, which is why
        // FadeImage is made last.
        Transform canvas = Canvas();
        // With a null parent the camera stays a root object, so the position set next is in world
        // space: 1.5 m up and 5 m back from the origin.
        GameObject cam = Camera3D(null);
        cam.AddComponent<MenuCameraParallax>();
        cam.transform.position = new Vector3(0, 1.5f, -5);
        AudioSource music = new GameObject("MenuMusic").AddComponent<AudioSource>();
        // Looping and playOnAwake make the menu theme start by itself and repeat, since nothing in
        // this builder calls Play.
        music.clip = Clip("MenuTheme", 120); music.loop = true; music.playOnAwake = true; music.volume = 0.8f;

        GameObject managers = new GameObject("MainMenuManager");
        // MainMenuManager and SettingsManager share one GameObject. The buttons below are bound to
        // methods of this menu instance, so it has to exist before they are built.
        MainMenuManager menu = managers.AddComponent<MainMenuManager>();
        SettingsManager settings = managers.AddComponent<SettingsManager>();

        // UI positions are screen pixels with the origin at the bottom left, because the canvas is
        // 1920 x 1080 centred at (960, 540). The logo therefore sits centred near the top.
        UIImage("Logo", canvas, 960, 900, 600, 200).gameObject.AddComponent<LogoHoverShake>();
        Image main = UIImage("MainButtons", canvas, 300, 500, 400, 700);
        // The five buttons step down 120 px, from y 750 to 270. Element sets world positions, so
        // these are absolute screen points even though the buttons are children of MainButtons,
        // which is centred at (300, 500) and spans 150 to 850 vertically.
        Button("PlayButton", main.transform, 300, 750, menu.PlayGame);
        Button("SettingsButton", main.transform, 300, 630, menu.OpenSettings);
        Button("HowToPlayButton", main.transform, 300, 510, menu.OpenHowToPlay);
        Button("AboutButton", main.transform, 300, 390, menu.OpenAboutGame);
        Button("QuitButton", main.transform, 300, 270, menu.QuitGame);

        Image set = UIImage("SettingsPanel", canvas, 960, 540, 900, 600);
        // This is the shared static mixer, and the pause menu's SettingsManager in SampleScene
        // gets the same object.
        settings.mainMixer = Mixer;
        // Controls are 40 px tall. The sliders are 600 px wide and the toggle 60 px, stacked 100
        // px apart above the back button at 320.
        settings.musicSlider = Control<Slider>("MusicSlider", set.transform, 960, 650, 600);
        settings.sfxSlider = Control<Slider>("SfxSlider", set.transform, 960, 550, 600);
        settings.fullscreenToggle = Control<Toggle>("FullscreenToggle", set.transform, 960, 450, 60);
        Button("SettingsBackButton", set.transform, 960, 320, menu.CloseSettings);

        Image how = UIImage("HowToPlayPanel", canvas, 960, 540, 900, 600);
        Text("HowToPlayText", how.transform, 960, 600, "WASD to walk, mouse to look, click to interact, I for the inventory, Esc to pause.");
        Button("HowToPlayBackButton", how.transform, 960, 320, menu.CloseHowToPlay);

        Image about = UIImage("AboutPanel", canvas, 960, 540, 1400, 800);
        Text("AboutText", about.transform, 960, 880, "A short detective story. Art, code and sound by a small team.");
        Image trailer = UIImage("Trailer", about.transform, 960, 600, 640, 360);
        // The whole trailer image is the click target, and its Button calls ToggleTrailerPlayback.
        // The VideoPlayer added next sits on the same object.
        trailer.gameObject.AddComponent<Button>().onClick.AddListener(menu.ToggleTrailerPlayback);
        menu.trailerVideoPlayer = trailer.gameObject.AddComponent<VideoPlayer>();
        menu.trailerVideoPlayer.clip = new VideoClip(30);
        menu.playButtonIcon = UIImage("PlayIcon", trailer.transform, 960, 600, 100, 100).gameObject;
        // The icon is centred on the trailer (both at 960, 600) and drawn over it. Turning off its
        // raycast target lets clicks on the icon fall through to the trailer's Button.
        menu.playButtonIcon.GetComponent<Image>().raycastTarget = false;
        // The four link buttons share one row, spaced 240 px apart from x 600 to 1320.
        Button("InstagramButton", about.transform, 600, 330, menu.OpenInstagram);
        Button("ItchioButton", about.transform, 840, 330, menu.OpenItchio);
        Button("SoundDesignerButton", about.transform, 1080, 330, menu.OpenSoundDesigner);
        Button("SoundInstagramButton", about.transform, 1320, 330, menu.OpenSoundInstagram);
        Button("AboutBackButton", about.transform, 960, 210, menu.CloseAboutGame);

        // The menu receives the panels' GameObjects, not their Image components. The music source
        // is the one created above.
        menu.mainButtonsPanel = main.gameObject;
        menu.settingsGroup = set.gameObject;
        menu.howToPlayGroup = how.gameObject;
        menu.aboutGameGroup = about.gameObject;
        menu.backgroundMusic = music;
        // Created last and full screen (1920 x 1080 at the centre), so it is the topmost child of
        // the canvas and covers everything drawn before it.
        menu.fadeImage = UIImage("FadeImage", canvas, 960, 540, 1920, 1080, Color.black);
    }

    static void SampleScene()
    {
        Transform canvas = Canvas();
        // UIManager receives two bare GameObjects that have nothing but a Transform.
        UIManager ui = new GameObject("UIManager").AddComponent<UIManager>();
        ui.worldBlur = new GameObject("WorldBlur");
        ui.inventoryBlur = new GameObject("InventoryBlur");
        // No fields are set on AchievementManager, and this builder keeps no reference to it.
        new GameObject("AchievementManager").AddComponent<AchievementManager>();
        CursorManager cursor = new GameObject("CursorManager").AddComponent<CursorManager>();
        // Three separate blank 32 x 32 textures are created, one per cursor field.
        cursor.defaultCursor = new Texture2D(32, 32); cursor.interactCursor = new Texture2D(32, 32); cursor.grabCursor = new Texture2D(32, 32);

        // The room: floor, player with the camera on its head, the TV seen from the sofa, a key and the exit door.
        BoxCollider floor = new GameObject("Floor").AddComponent<BoxCollider>();
        // A 1 m thick box centred at y -0.5 puts its top face at y 0. Its 20 x 20 size spans x and
        // z from -10 to 10.
        floor.transform.position = new Vector3(0, -0.5f, 0); floor.size = new Vector3(20, 1, 20);
        GameObject player = new GameObject("Player");
        // The player's origin is 1 m up and Head adds 0.6, so the camera sitting at the head's
        // origin is at a height of 1.6.
        player.transform.position = new Vector3(0, 1, 0);
        PlayerMovement move = player.AddComponent<PlayerMovement>();
        PlayerInteract interact = player.AddComponent<PlayerInteract>();
        Transform head = new GameObject("Head").transform;
        head.SetParent(player.transform, false); head.localPosition = new Vector3(0, 0.6f, 0);
        // Camera3D parents without keeping world position, so the camera takes the head's place
        // exactly and moves and turns with it.
        GameObject cam = Camera3D(head);
        move.playerCamera = cam.GetComponent<Camera>();
        move.walkSpeed = 2.5f; move.lookSpeed = 2f; move.lookXLimit = 85f;
        // The footstep list holds a single 0.3 s step clip.
        move.defaultFootsteps = new List<AudioClip> { Clip("Step", 0.3f) };

        // Yaw 180 turns both views to face -z, toward the TV at z -4.5. The end view is 0.6 m
        // farther back (z -2 to -2.6) and pitched down 3 degrees more (5 to 8). IntroManager gets
        // these as its camera start and end points below.
        Transform sofaStart = Spot("SofaViewStart", new Vector3(0, 1.1f, -2f), Quaternion.Euler(5, 180, 0));
        Transform sofaEnd = Spot("SofaViewEnd", new Vector3(0, 1.1f, -2.6f), Quaternion.Euler(8, 180, 0));

        // Solid adds only a tagged box collider, no mesh. The TV is 1.2 x 0.7 m, 0.1 m deep and
        // centred 1 m up.
        GameObject tvObj = Solid("TV", "TV", new Vector3(0, 1, -4.5f), new Vector3(1.2f, 0.7f, 0.1f));
        tvObj.AddComponent<Outline>();
        TVInteract tv = tvObj.AddComponent<TVInteract>();
        tv.videoPlayer = tvObj.AddComponent<VideoPlayer>();
        tv.videoPlayer.clip = new VideoClip(60); tv.videoPlayer.isLooping = true;
        tv.tvAudioSource = tvObj.AddComponent<AudioSource>();
        // The news clip loops at half volume. The muffled clip is a separate, longer clip handed
        // to TVInteract without a source of its own.
        tv.tvAudioSource.clip = Clip("TVNews", 20); tv.tvAudioSource.volume = 0.5f; tv.tvAudioSource.loop = true;
        tv.muffledAudioClip = Clip("TVMuffled", 30);
        GameObject screen = new GameObject("Screen");
        screen.transform.SetParent(tvObj.transform, false);
        // The screen is a child at the TV's origin whose renderer gets its own material.
        // offMaterial is a second, separate Material, so the two never refer to one instance.
        tv.screenRenderer = screen.AddComponent<MeshRenderer>();
        tv.screenRenderer.material = new Material();
        tv.offMaterial = new Material();
        tv.tvLight = new GameObject("TVLight").AddComponent<Light>();
        // The light is a child 0.5 m along the TV's local z. The TV is not rotated, so that is
        // world z -4.0, on the sofa side of the screen.
        tv.tvLight.transform.SetParent(tvObj.transform, false); tv.tvLight.transform.localPosition = new Vector3(0, 0, 0.5f);
        tv.tvLight.intensity = 1.5f;

        // Pickup uses the item string as both the data asset's name and its itemName.
        Pickup("Key", new Vector3(-1.5f, 1f, 1f), new Vector3(0.3f, 0.3f, 0.3f), "Klic_WC", "A small key with a tag: WC.");

        // The door is a thin slab, 0.1 m across x, 2.2 m tall and 1.2 m wide along z, placed at x
        // 2.5 beside the start.
        DoorInteract door = Solid("ExitDoor", "Door", new Vector3(2.5f, 1, 1.5f), new Vector3(0.1f, 2.2f, 1.2f)).AddComponent<DoorInteract>();
        door.doorName = "Exit"; door.isExitDoor = true;
        door.lockedSound = Clip("DoorLocked", 1); door.unlockSound = Clip("DoorUnlock", 1); door.enterDoorSound = Clip("DoorOpen", 2);

        // No Play call is made on either source here. Both are handed to IntroManager and, through
        // Room, to the areas.
        AudioSource music = new GameObject("GameMusic").AddComponent<AudioSource>();
        music.clip = Clip("GameTheme", 180); music.loop = true;
        AudioSource rain = new GameObject("Rain").AddComponent<AudioSource>();
        rain.clip = Clip("Rain", 60); rain.loop = true; rain.volume = 0.8f;

        // UI, back to front.
        GameObject crosshair = new GameObject("Crosshair", typeof(RectTransform));
        crosshair.transform.SetParent(canvas, false);
        // The crosshair is an empty RectTransform holding an 8 x 8 dot at the exact screen centre.
        // crosshairObject is the dot itself, while IntroManager and PauseMenuManager below get the
        // parent group.
        CrosshairController cross = crosshair.AddComponent<CrosshairController>();
        cross.crosshairImage = UIImage("CrosshairDot", crosshair.transform, 960, 540, 8, 8);
        // The dot ignores raycasts, so it never blocks clicks on UI beneath it.
        cross.crosshairImage.raycastTarget = false;
        cross.crosshairObject = cross.crosshairImage.gameObject;
        cross.defaultIcon = new Sprite(); cross.interactIcon = new Sprite();

        // The inventory slides down from the top edge: its anchor sits on the edge, the panel hangs from it.
        GameObject top = new GameObject("InventoryTop", typeof(RectTransform));
        // The anchor at (960, 1080) is the middle of the top edge of the screen.
        top.transform.SetParent(canvas, false); top.transform.position = new Vector3(960, 1080, 0);
        Image panel = UIImage("InventoryPanel", top.transform, 960, 1080, 1200, 140);
        // Setting the pivot from script keeps the pivot point where it is and moves the rect. The
        // 140 px panel therefore hangs down from y 1080 to 940 instead of straddling the edge.
        panel.rectTransform.pivot = new Vector2(0.5f, 1f);
        InventoryManager inv = panel.gameObject.AddComponent<InventoryManager>();
        inv.inventoryPanelRect = panel.rectTransform;
        inv.itemsContainer = new GameObject("Items", typeof(RectTransform)).transform;
        // Relative to the panel's top-centre pivot, (-450, -70) is 70 px down, the vertical middle
        // of the 140 px panel, and 150 px in from its left edge at -600.
        inv.itemsContainer.SetParent(panel.transform, false); inv.itemsContainer.localPosition = new Vector3(-450, -70, 0);
        inv.itemsContainer.gameObject.AddComponent<HorizontalLayoutGroup>().spacing = 10;
        // Explore and Use get no listener here, because Button skips AddListener for null. They
        // stack 70 px apart at x 1380 on the panel's right.
        inv.globalExploreButton = Button("ExploreButton", panel.transform, 1380, 1045, null);
        inv.globalUseButton = Button("UseButton", panel.transform, 1380, 975, null);
        inv.notificationText = Text("NewItemText", panel.transform, 960, 1000, "New item in the inventory");
        inv.audioSource = panel.gameObject.AddComponent<AudioSource>();
        inv.openSound = Clip("InvOpen", 0.3f); inv.closeSound = Clip("InvClose", 0.3f);
        inv.useSound = Clip("InvUse", 0.3f); inv.exploreSound = Clip("InvExplore", 0.3f);
        // This is the same PlayerMovement the player carries, which IntroManager also receives.
        inv.playerMovement = move;
        GameObject prefabs = new GameObject("Prefabs");
        // The holder is deactivated before anything is built under it, so the slot template is
        // inactive in the hierarchy for as long as it stays there. Its parent chain has no Canvas,
        // so Element places it at the raw point (0, 0).
        prefabs.SetActive(false);
        Image slot = UIImage("ItemSlotPrefab", prefabs.transform, 0, 0, 110, 110);
        InventoryItemUI slotUI = slot.gameObject.AddComponent<InventoryItemUI>();
        // The outline and the icon are children of the slot at the same point. The outline ignores
        // raycasts so clicks reach the slot, and the 90 px icon sits inside the 110 px slot and
        // outline.
        slotUI.selectionOutline = UIImage("SelectionOutline", slot.transform, 0, 0, 110, 110).gameObject;
        slotUI.selectionOutline.GetComponent<Image>().raycastTarget = false;
        slotUI.itemIcon = UIImage("Icon", slot.transform, 0, 0, 90, 90);
        slotUI.itemIcon.gameObject.AddComponent<InventoryItem>();
        inv.itemSlotPrefab = slot.gameObject;

        // The inspect panel is built on the overlay canvas, but the manager itself lives on a
        // separate root object.
        InspectManager inspect = new GameObject("InspectManager").AddComponent<InspectManager>();
        Image inspectPanel = UIImage("InspectPanel", canvas, 960, 540, 800, 600);
        inspect.inspectPanel = inspectPanel.gameObject;
        inspect.objectImage = UIImage("InspectImage", inspectPanel.transform, 960, 620, 300, 300);
        inspect.objectImage.gameObject.AddComponent<InspectTiltEffect>();
        // The name and description start empty.
        inspect.itemNameText = Text("InspectName", inspectPanel.transform, 960, 420, "");
        inspect.itemDescriptionText = Text("InspectDescription", inspectPanel.transform, 960, 360, "");
        inspect.closeButton = Button("InspectCloseButton", inspectPanel.transform, 1300, 780, null);

        // The room's areas, each in its own file beside this one; their overlay UI lies under the intro, subtitles, pause and ending.
        var room = new Room { canvas = canvas, prefabs = prefabs.transform, player = player, move = move, cam = cam.GetComponent<Camera>(), music = music, rain = rain, tv = tv };
        // Room is a class, so all four builders get the same instance. A change one of them makes
        // to its fields is seen by the ones called after it.
        DiaryBoardArea(room);
        PuzzleArea(room);
        MirrorPcFrameArea(room);
        GramophoneEffectsArea(room);

        IntroManager intro = new GameObject("IntroManager").AddComponent<IntroManager>();
        intro.backgroundMusic = music; intro.rainAudioSource = rain;
        intro.mainCamera = cam.GetComponent<Camera>();
        intro.playerHeadPosition = head;
        intro.playerMovement = move;
        intro.playerInteractScript = interact;
        intro.cameraStartPoint = sofaStart; intro.cameraEndPoint = sofaEnd;
        intro.tvScript = tv;
        // BlackScreenText is a child of the black screen, so the black screen's CanvasGroup alpha
        // applies to the text as well.
        intro.blackScreen = UIImage("BlackScreen", canvas, 960, 540, 1920, 1080, Color.black).gameObject.AddComponent<CanvasGroup>();
        intro.blackScreenText = Text("BlackScreenText", intro.blackScreen.transform, 960, 540, "");
        Image introImage = UIImage("IntroImage", canvas, 960, 540, 1920, 1080);
        // IntroImage covers the whole screen but ignores raycasts, so it does not swallow clicks
        // meant for UI under it.
        introImage.raycastTarget = false;
        intro.introImageCanvas = introImage.gameObject.AddComponent<CanvasGroup>();
        GameObject standUp = new GameObject("StandUpGroup", typeof(RectTransform));
        standUp.transform.SetParent(canvas, false);
        // The stand-up button sits in its own CanvasGroup, which gives it an alpha separate from
        // the black screen and the intro image.
        intro.buttonCanvasGroup = standUp.AddComponent<CanvasGroup>();
        intro.standUpButton = Button("StandUpButton", standUp.transform, 960, 300, null);
        intro.standUpButton.gameObject.AddComponent<UIPulseOutline>();
        // IntroManager and PauseMenuManager both get the crosshair group, which is the object
        // CrosshairController lives on.
        intro.crosshairUI = crosshair;
        // The line lists are plain strings: two opening texts, then one each for the TV and for
        // after the intro.
        intro.openingTexts = new List<string> { "Three days since the call from the station.", "Nobody else wanted this case." };
        intro.tvMonologues = new List<string> { "The news again. Still no word about the missing man." };
        intro.postIntroMonologues = new List<string> { "Enough waiting. Time to look around." };

        MonologueManager mono = new GameObject("MonologueManager").AddComponent<MonologueManager>();
        // The subtitle panel runs along the bottom at y 150, 1400 px wide, and ignores raycasts.
        // panelBackgroundImage is the same Image as the panel.
        Image monoPanel = UIImage("MonologuePanel", canvas, 960, 150, 1400, 150);
        monoPanel.raycastTarget = false;
        mono.monologuePanel = monoPanel.gameObject;
        mono.panelBackgroundImage = monoPanel;
        mono.subtitleText = Text("SubtitleText", monoPanel.transform, 960, 150, "");
        mono.defaultBackground = new Sprite(); mono.instructionBackground = new Sprite();

        PauseMenuManager pause = new GameObject("PauseMenuManager").AddComponent<PauseMenuManager>();
        // A full-screen black at 60% alpha lies behind the pause panels. The three sub-panels are
        // its children, so deactivating pauseMenuUI takes them all out of the hierarchy too.
        Image pauseUI = UIImage("PauseMenu", canvas, 960, 540, 1920, 1080, new Color(0, 0, 0, 0.6f));
        Image pauseMain = UIImage("PauseButtons", pauseUI.transform, 960, 540, 500, 600);
        // The pause buttons step down 120 px, from 740 to 380, and are bound to this pause
        // instance.
        Button("ResumeButton", pauseMain.transform, 960, 740, pause.ResumeGame);
        Button("PauseHowToPlayButton", pauseMain.transform, 960, 620, pause.OpenHowToPlay);
        Button("PauseSettingsButton", pauseMain.transform, 960, 500, pause.OpenSettings);
        Button("MainMenuButton", pauseMain.transform, 960, 380, pause.QuitToMainMenu);
        Image pauseHow = UIImage("PauseHowToPlayPanel", pauseUI.transform, 960, 540, 900, 600);
        Text("PauseHowToPlayText", pauseHow.transform, 960, 600, "WASD to walk, mouse to look, click to interact, I for the inventory, Esc to pause.");
        Button("PauseHowToPlayBackButton", pauseHow.transform, 960, 320, pause.CloseHowToPlay);
        Image pauseSet = UIImage("PauseSettingsPanel", pauseUI.transform, 960, 540, 900, 600);
        // This second SettingsManager sits on the panel itself. It uses the same shared Mixer but
        // its own sliders and toggle, placed at the same spots as the menu's.
        SettingsManager pauseSettings = pauseSet.gameObject.AddComponent<SettingsManager>();
        pauseSettings.mainMixer = Mixer;
        pauseSettings.musicSlider = Control<Slider>("PauseMusicSlider", pauseSet.transform, 960, 650, 600);
        pauseSettings.sfxSlider = Control<Slider>("PauseSfxSlider", pauseSet.transform, 960, 550, 600);
        pauseSettings.fullscreenToggle = Control<Toggle>("PauseFullscreenToggle", pauseSet.transform, 960, 450, 60);
        Button("PauseSettingsBackButton", pauseSet.transform, 960, 320, pause.CloseSettings);
        pause.pauseMenuUI = pauseUI.gameObject;
        pause.crosshairUI = crosshair;
        pause.mainButtonsPanel = pauseMain.gameObject;
        pause.howToPlayPanel = pauseHow.gameObject;
        pause.settingsPanel = pauseSet.gameObject;

        DemoEndManager end = new GameObject("DemoEndManager").AddComponent<DemoEndManager>();
        // The end fade is full-screen black that ignores raycasts, so while shown it does not
        // block clicks on UI drawn below it.
        end.fadeImage = UIImage("EndFade", canvas, 960, 540, 1920, 1080, Color.black);
        end.fadeImage.raycastTarget = false;
        end.endText = Text("EndText", canvas, 960, 540, "THE END");
        end.subtitleText = Text("EndSubtitle", canvas, 960, 900, "What you found out:");
        GameObject list = new GameObject("Achievements", typeof(RectTransform));
        list.transform.SetParent(canvas, false);
        end.achievementsContainerGroup = list.AddComponent<CanvasGroup>();
        // The rows and the five AchievementUI fields are paired by index, from 0 for suspects to 4
        // for the easter egg, so reordering one requires reordering the other.
        string[] rows = { "Suspects identified", "Photos matched", "The truth about the body", "Cipher decoded", "Easter egg found" };
        AchievementUI[] uis = new AchievementUI[5];
        for (int i = 0; i < 5; i++)
        {
            // Rows step down 90 px from y 780, so i = 0 gives 780 and i = 4 gives 420. Each
            // checkmark is a 50 px child of its row at x 1300 on the same line.
            TextMeshProUGUI row = Text("Row" + (i + 1), list.transform, 960, 780 - 90 * i, rows[i]);
            // AchievementUI is created with new as a plain object that holds the row's GameObject
            // and its checkmark Image.
            uis[i] = new AchievementUI { rowObject = row.gameObject, checkmarkImage = UIImage("Check" + (i + 1), row.transform, 1300, 780 - 90 * i, 50, 50) };
        }
        end.susIdentifiedUI = uis[0]; end.photosMatchedUI = uis[1]; end.bodyTruthUI = uis[2]; end.cipherUI = uis[3]; end.easterEggUI = uis[4];
        // The end buttons are 400 px apart around the centre, at 760 and 1160, and get no
        // listeners here.
        end.choiceText = Text("ChoiceText", canvas, 960, 640, "Go back to the room, or end the game?");
        GameObject buttons = new GameObject("EndButtons", typeof(RectTransform));
        buttons.transform.SetParent(canvas, false);
        end.buttonsGroup = buttons.AddComponent<CanvasGroup>();
        end.returnButton = Button("ReturnButton", buttons.transform, 760, 440, null);
        end.endGameButton = Button("EndGameButton", buttons.transform, 1160, 440, null);
        Image logo = UIImage("CreditsLogo", canvas, 960, 540, 600, 300);
        logo.raycastTarget = false;
        // The credits logo has a CanvasGroup and ignores raycasts. It sits at the screen centre,
        // overlapping EndText.
        end.creditsGameLogo = logo.gameObject.AddComponent<CanvasGroup>();
        // The end manager gets its own AudioSource on its own object for the row and checkmark
        // sounds.
        end.audioSource = end.gameObject.AddComponent<AudioSource>();
        end.showRowSound = Clip("RowShow", 0.3f); end.checkmarkSound = Clip("Checkmark", 0.3f);

        // The scene opens from black over everything.
        new GameObject("SceneFadeIn").AddComponent<SceneFadeIn>().blackPanel = UIImage("SceneFadePanel", canvas, 960, 540, 1920, 1080, Color.black);
    }

    /// <summary>What the areas of the room share with it: the overlay canvas, the inactive prefab holder, the player, its camera and the room's sounds.</summary>
    sealed class Room
    {
        /// <summary>
        /// canvas is the overlay canvas. prefabs is the inactive holder, so templates built under
        /// it stay out of the active hierarchy.
        /// </summary>
        public Transform canvas, prefabs;
        public GameObject player;
        public PlayerMovement move;
        public Camera cam;
        public AudioSource music, rain;
        public TVInteract tv;
    }

    // The areas (example/Scenes.<Area>.cs). The room's layout, floor 20 x 20 around the player's start (0, 0):
    // the sofa and TV south of the start (z -2 .. -5), the key and the exit door beside it;
    // diary and evidence board east (x 4 .. 9, z -4 .. 4); lock, cipher note, pizza, receipt, microwave, papers and drawers north (z 4.5 .. 9.5);
    // mirror, PC and falling frame west (x -9 .. -4, z -4 .. 4); gramophone, lamp and window south behind the TV (z -6 .. -9.9).
    static partial void DiaryBoardArea(Room room);
    static partial void PuzzleArea(Room room);
    static partial void MirrorPcFrameArea(Room room);
    static partial void GramophoneEffectsArea(Room room);

    // ---------- small builders ----------
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    /// <summary>
    /// Each scene build makes its own EventSystem, which Unity UI needs to deliver clicks. The
    /// canvas keeps its default render mode, so Element treats x and y as screen pixels, and a 1920
    /// x 1080 rect centred at (960, 540) spans 0 to 1920 by 0 to 1080.
    /// </summary>
    static Transform Canvas()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
        canvas.AddComponent<Canvas>();
        canvas.transform.position = new Vector3(960, 540, 0);
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(1920, 1080);
        return canvas.transform;
    }

    static GameObject Camera3D(Transform parent)
    {
        GameObject cam = new GameObject("Main Camera");
        // Camera.main looks up the camera with the MainCamera tag.
        cam.tag = "MainCamera";
        // With worldPositionStays false the camera takes the parent's origin and rotation. With no
        // parent it stays a root object at the world origin.
        if (parent != null) cam.transform.SetParent(parent, false);
        cam.AddComponent<Camera>();
        return cam;
    }

    static GameObject Solid(string name, string tag, Vector3 position, Vector3 size)
    {
        GameObject go = new GameObject(name);
        // The tag is stored as given; the scenes use "TV", "Door" and "PickUp". Only a collider is
        // added, so raycasts can hit the object but nothing draws it.
        go.tag = tag;
        go.transform.position = position;
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }

    /// <summary>An empty spot in the room (a view or a camera's place), turned as given.</summary>
    static Transform Spot(string name, Vector3 position, Quaternion rotation)
    {
        Transform t = new GameObject(name).transform;
        // Position and rotation are world values, and the spot has no parent and no component
        // beyond its Transform.
        t.position = position; t.rotation = rotation;
        return t;
    }

    /// <summary>An item lying in the room, tagged for PlayerInteract, that hands its data to the inventory (asset name = item name).</summary>
    static PickupItem Pickup(string name, Vector3 position, Vector3 size, string item, string description)
    {
        InventoryItemData data = ScriptableObject.CreateInstance<InventoryItemData>();
        // Setting name as well as itemName makes the asset's name equal to the item name. Each
        // pickup gets its own blank icon sprite.
        data.name = item; data.itemName = item; data.icon = new Sprite(); data.description = description;
        PickupItem pickup = Solid(name, "PickUp", position, size).AddComponent<PickupItem>();
        // Every call creates a new half-second pickup clip instead of sharing one.
        pickup.itemData = data; pickup.pickupSound = Clip("Pickup", 0.5f);
        return pickup;
    }

    /// <summary>A canvas in the room, w x h pixels of a millimetre each, centred on position; it faces the viewer who looks along its forward, as Unity draws it.</summary>
    static Transform WorldCanvas(string name, Vector3 position, Quaternion rotation, float w, float h)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        // A scale of 0.001 makes one canvas pixel one millimetre, so w 800 gives a canvas 0.8 m
        // wide in the room.
        go.transform.position = position; go.transform.rotation = rotation; go.transform.localScale = Vector3.one * 0.001f;
        ((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
        return go.transform;
    }

    /// <summary>A UI element at a point (pixels) with a size: a screen point on the overlay canvas, a point from the centre of a world-space canvas.</summary>
    static T Element<T>(string name, Transform parent, float x, float y, float w, float h) where T : Component
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        // The Canvas search includes inactive parents, so elements under an inactive world canvas
        // are still placed in its space. With no Canvas above, as under the prefab holder, the
        // point is used as is.
        Canvas world = parent != null ? parent.GetComponentInParent<Canvas>(true) : null;
        // Positions are set in world space, not relative to the parent. On the overlay canvas (x,
        // y) is an absolute screen pixel. On a world canvas it is measured from that canvas's
        // centre in its own pixels, so (100, 0) on a 0.001-scaled canvas lands 0.1 m to its right,
        // whatever UI parent lies in between.
        go.transform.position = world != null && world.renderMode == RenderMode.WorldSpace ? world.transform.TransformPoint(new Vector3(x, y, 0)) : new Vector3(x, y, 0);
        ((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
        return go.AddComponent<T>();
    }

    static Image UIImage(string name, Transform parent, float x, float y, float w, float h, Color? color = null)
    {
        Image img = Element<Image>(name, parent, x, y, w, h);
        // With no colour given, the Image keeps its default colour.
        if (color.HasValue) img.color = color.Value;
        return img;
    }

    static TextMeshProUGUI Text(string name, Transform parent, float x, float y, string text)
    {
        // Every text box is 800 x 60 whatever its content, with raycasting switched off so text
        // laid over buttons never takes their clicks.
        TextMeshProUGUI t = Element<TextMeshProUGUI>(name, parent, x, y, 800, 60);
        t.text = text;
        t.raycastTarget = false;
        return t;
    }

    static Button Button(string name, Transform parent, float x, float y, UnityAction onClick)
    {
        // Buttons are 220 x 60 Images with a Button added. A null onClick leaves the button
        // without a listener.
        Button b = UIImage(name, parent, x, y, 220, 60).gameObject.AddComponent<Button>();
        if (onClick != null) b.onClick.AddListener(onClick);
        // Every button gets a UISounds that uses the shared click and hover clips.
        UISounds sounds = b.gameObject.AddComponent<UISounds>();
        sounds.clickSound = Click; sounds.hoverSound = Hover;
        return b;
    }

    static T Control<T>(string name, Transform parent, float x, float y, float w) where T : Selectable
    {
        // T is a Selectable such as Slider or Toggle. The control is 40 px tall and gets the
        // shared click clip, with the tick clip as its drag sound and no hover sound.
        T c = UIImage(name, parent, x, y, w, 40).gameObject.AddComponent<T>();
        UISounds sounds = c.gameObject.AddComponent<UISounds>();
        sounds.clickSound = Click; sounds.dragSound = Tick;
        return c;
    }
}
