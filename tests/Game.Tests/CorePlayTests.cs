/*
 * Drives the player through simulated keys, mouse moves and time steps on the Engine, then reads
 * scene objects through Find and the game's singletons. The waits (Run, Step, RunUntil) are part
 * of what is tested: walking speed, panel slides and subtitle typing are all checked after set
 * amounts of run time. A null from Find is how these facts see that an object is hidden or gone.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Walk and look, aim and use, subtitles, pick up and the inventory, on the north side of the start's room.</summary>
public class CorePlayTests : PuzzleAreaTest
{
    static PlayerMovement Player => PlayerMovement.Instance;
    static Image Crosshair => Find("CrosshairDot").GetComponent<Image>();

    [Fact]
    public void WalkStepsBobsOnTheRugAndLooksWithinLimit()
    {
        AudioSource feet = Player.GetComponent<AudioSource>();
        Animator shadow = Find("PlayerShadow").GetComponent<Animator>();
        Transform cam = Camera.main.transform;
        Vector3 eye = cam.localPosition;
        Engine.HoldKey(KeyCode.W);
        // Holds W for 1.1 seconds; the position range allows for frame timing rather than asking
        // for an exact distance.
        Engine.Run(1.1f);
        Assert.InRange(Player.transform.position.z, 2.3f, 3f);
        Assert.True(feet.playedOneShots.Count >= 2 && feet.playedOneShots.TrueForAll(c => c == Player.defaultFootsteps[0]));
        Assert.NotEqual(eye, cam.localPosition);   // head bob
        Assert.Equal(1f, shadow.GetFloat("Speed"));

        // RunUntil gives false if z has not passed 5 within the limit of 2, so the assert fails
        // instead of waiting forever.
        Assert.True(Engine.RunUntil(() => Player.transform.position.z > 5f, 2f));   // onto the rug
        // Clearing here keeps only the steps taken on the rug; 0.6 of walking plus 0.3 after
        // release should give exactly one carpet step.
        feet.playedOneShots.Clear();
        Engine.Run(0.6f);
        Engine.ReleaseKey(KeyCode.W);
        Engine.Run(0.3f);
        Assert.Equal(new[] { Player.carpetFootsteps[0] }, feet.playedOneShots);
        Assert.Equal(0f, shadow.GetFloat("Speed"));

        float yaw = Player.transform.eulerAngles.y;
        Engine.MoveMouse(300, 0);
        Engine.Run(0.3f);
        // DeltaAngle handles the wrap past 360, so a turn from 355 to 10 counts as 15 degrees and
        // not 345.
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(yaw, Player.transform.eulerAngles.y)) > 10f);
        Assert.Equal(Player.transform.eulerAngles.y, shadow.transform.eulerAngles.y, 1);   // the shadow turns with the view
        // Twenty large upward moves push the pitch past its limit; 275 in localEulerAngles is -85
        // degrees (360 - 85), checked to within half a degree.
        for (int i = 0; i < 20; i++) { Engine.MoveMouse(0, 3000); Engine.Step(); }
        Assert.InRange(cam.localEulerAngles.x, 274.5f, 275.5f);   // pitch stops at 85 degrees up
    }

    [Fact]
    public void AimOutlinesByTagOrHighlighterAndTheCrosshairFollows()
    {
        CrosshairController cross = CrosshairController.Instance;
        Engine.Step();
        // The Step lets the crosshair update once before its sprite is read.
        Assert.Same(cross.defaultIcon, Crosshair.sprite);   // nothing within reach
        Program.Walk(Find("DrawerTop"));
        Outline drawer = Find("DrawerTop").GetComponent<Outline>();
        Assert.True(drawer.enabled);
        Assert.Same(cross.interactIcon, Crosshair.sprite);

        Program.Walk(Find("KitchenPoster"));
        Outline poster = Find("KitchenPoster").GetComponent<Outline>();
        Assert.False(drawer.enabled);
        Assert.True(poster.enabled);   // its generic highlighter
        Assert.Same(cross.interactIcon, Crosshair.sprite);
        Engine.Click();
        Assert.True(Says("An old poster of the city. Someone circled the harbour."));

        Program.Aim(Find("TV"));   // far out of reach
        // A frame has to run after aiming before the outline and the crosshair icon can react.
        Engine.Step();
        Assert.False(poster.enabled);
        Assert.Same(cross.defaultIcon, Crosshair.sprite);
        Key(KeyCode.I);
        // Find gives null while the dot is hidden, which is how this fact sees the crosshair go
        // away while the inventory is open.
        Assert.Null(Find("CrosshairDot"));   // hidden while the inventory holds the player
        Key(KeyCode.I);
        Assert.NotNull(Find("CrosshairDot"));
    }

    [Fact]
    public void InspectOnlyItemsLineTypesAndSpaceFinishesThenSkips()
    {
        Program.Walk(Find("KitchenVase"));
        MonologueManager mono = MonologueManager.Instance;
        const string line = "Grandma's vase. Empty, except for dust.";
        Engine.Click();
        // Right after the click only part of the line has been typed, so the subtitle is a
        // non-empty, proper prefix of the full line.
        Assert.True(Subtitle.Length > 0 && Subtitle.Length < line.Length && line.StartsWith(Subtitle));
        Assert.Same(mono.defaultBackground, mono.panelBackgroundImage.sprite);
        Key(KeyCode.Space);
        Assert.Equal(line, Subtitle);   // the first Space finishes the typing
        Engine.Run(0.5f);
        Assert.Equal(line, Subtitle);
        Key(KeyCode.Space);   // the second skips the hold
        Engine.Run(0.1f);
        Assert.Null(Find("MonologuePanel"));
        Assert.False(mono.IsBusy());
    }

    [Fact]
    public void PickUpAddsItemOnceShowsHintAndPeeks()
    {
        Open("LockCabinet");
        Dial("1Up", "2Up", "2Up", "3Down", "3Down", "3Down");
        Engine.Run(0.6f);
        InventoryManager inv = InventoryManager.Instance;
        MonologueManager mono = MonologueManager.Instance;
        PickupItem letter = Find("ImportantLetter").GetComponent<PickupItem>();
        ClickInRoom("ImportantLetter");
        // Unity's overloaded == treats a destroyed object as null even though the C# reference
        // itself is kept, so Assert.Null would not see that the pickup was removed.
        Assert.True(letter == null);
        Assert.Contains(AudioSource.clipsPlayedAtPoint, c => c.name == "Pickup");
        Assert.NotNull(Find("Důležitý Dopis"));
        Assert.True(inv.HasItem("Důležitý Dopis"));
        Assert.StartsWith("<i>S", Subtitle);
        Assert.Same(mono.instructionBackground, mono.panelBackgroundImage.sprite);

        // Waits for the hint to fade fully in, then 0.5 for the panel to slide from 150 down by 60
        // to its peek at 90; once the hint fades out, the panel slides back to 150.
        Assert.True(Engine.RunUntil(() => inv.notificationText.alpha == 1f, 10f));
        Engine.Run(0.5f);
        Assert.Equal(150f - 60f, inv.inventoryPanelRect.anchoredPosition.y, 1);
        Assert.True(Engine.RunUntil(() => inv.notificationText.alpha == 0f, 10f));
        Engine.Run(0.5f);
        Assert.Equal(150f, inv.inventoryPanelRect.anchoredPosition.y, 1);

        ClickInRoom("FrozenPizza");   // the second pickup gives no hint
        Assert.True(inv.HasItem("Pizza"));
        // World x is compared: the second item's slot lies to the right of the first.
        Assert.True(Find("Pizza").transform.position.x > Find("Důležitý Dopis").transform.position.x);   // beside the first
        Engine.Run(0.2f);
        Assert.False(mono.IsBusy());
    }

    [Fact]
    public void InventoryOpensSelectsExploresAndCarriesBack()
    {
        TakeLockItems();
        Engine.MoveMouseTo(new Vector2(960, 1000));   // the free cursor at the top edge peeks
        Engine.Run(0.5f);
        InventoryManager inv = InventoryManager.Instance;
        // 90 is the peek height (150 - 60), where the panel stops before it is fully opened; the
        // full open position checked below is 0.
        Assert.Equal(90f, inv.inventoryPanelRect.anchoredPosition.y, 1);
        Assert.True(inv.IsInventoryOpen());
        Engine.MoveMouseTo(new Vector2(960, 540));
        Key(KeyCode.Escape);
        Engine.Run(0.6f);

        Key(KeyCode.I);
        Engine.Run(0.5f);
        Assert.Equal(0f, inv.inventoryPanelRect.anchoredPosition.y, 1);
        Assert.Contains(inv.openSound, inv.audioSource.playedOneShots);
        Assert.NotNull(Find("InventoryBlur"));
        Assert.False(Player.enabled);
        Assert.True(PlayerState.IsInteracting);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.False(inv.globalUseButton.interactable);

        Click("Důležitý Dopis");
        Assert.True(inv.globalExploreButton.interactable && inv.globalUseButton.interactable);
        Click("ExploreButton");
        Assert.Equal("Důležitý Dopis", Find("InspectName").GetComponent<TMPro.TMP_Text>().text);
        Click("InspectCloseButton");
        Assert.Null(Find("InspectPanel"));

        Click("UseButton");
        Transform icon = Find("Důležitý Dopis").GetComponent<InventoryItemUI>().itemIcon.transform;
        Engine.MoveMouseTo(new Vector2(500, 400));
        Engine.Step();
        Assert.Equal(new Vector3(500, 400, 0), icon.position);   // carried with the mouse
        Assert.False(Player.enabled);
        // With nothing under the carried icon, the click puts it back in its item's slot, then the
        // inventory closes and gives back movement and the locked cursor.
        Engine.Click();   // nothing under it: back to its slot
        Assert.Same(Find("Důležitý Dopis").transform, icon.parent);
        Engine.Run(0.5f);
        Assert.Equal(150f, inv.inventoryPanelRect.anchoredPosition.y, 1);
        Assert.True(Player.enabled);
        Assert.False(PlayerState.IsInteracting);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        Key(KeyCode.I);
        Engine.Run(0.3f);
        // Escape with the inventory open closes it and does not open the pause menu.
        Key(KeyCode.Escape);
        Engine.Run(0.5f);
        Assert.True(Player.enabled);
        Assert.False(PauseMenuManager.Instance.isPaused);
        Assert.Equal(150f, inv.inventoryPanelRect.anchoredPosition.y, 1);
    }

    [Fact]
    public void DecodedCipherIsTickedAtTheEnding()
    {
        Program.Walk(Find("CipherNote"));
        Engine.Click();
        Engine.TypeText("thankyouforplaying");
        // Typed text is read only in an update, as the input fields do with Input.EngineTypedText,
        // so a Step must run before Escape.
        Engine.Step();
        Key(KeyCode.Escape);
        Program.Walk(Find("Key"));
        Engine.Click();
        Program.Walk(Find("ExitDoor"));
        Key(KeyCode.I);
        Engine.Run(0.5f);
        Click("Klic_WC");
        Key(KeyCode.I);
        // With the key selected and the inventory closed, the click uses it on the door in view.
        Engine.Click();
        Assert.True(Engine.RunUntil(() => Find("EndButtons").GetComponent<CanvasGroup>().interactable, 40));
        // Of Check1 to Check5, only the fourth exists; this fact ties that row to the decoded
        // cipher.
        Assert.Equal(new[] { false, false, false, true, false }, Enumerable.Range(1, 5).Select(i => Find("Check" + i) != null));
    }
}
