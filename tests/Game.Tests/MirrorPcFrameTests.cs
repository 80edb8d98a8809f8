/*
 * Plays through the mirror, PC, revelation and falling-frame puzzles with simulated input, each
 * test starting in the room via ToRoom. Helpers turn world positions into the screen points seen
 * by each close-up's own camera, MirrorCam or FrameCam, so clicks and drags land on the pieces
 * drawn there. The tests rely on progress order: the mirror's last shard must be placed before the
 * monitor plays the revelation, and the frame only falls once the PC has been left, which
 * LeaveThePc arranges. Say waits for subtitles, and PlayerFree confirms that control came back to
 * the player.
 */
using System.Linq;
using GogoGaga.OptimizedRopesAndCables;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The west of the start's room: the mirror, the PC and its gallery, the revelation, the falling frame and its wires.</summary>
public class MirrorPcFrameTests : GameTest
{

    /// <summary>
    /// The subtitle is polled each frame until it equals the line exactly, giving up after the
    /// limit, 10 by default.
    /// </summary>
    static bool Says(string line, float seconds = 10f) => Engine.RunUntil(() => Subtitle == line, seconds);

    /// <summary>
    /// All three must hold: movement enabled again, no interaction flagged, and the cursor locked.
    /// A close-up that is only partly left fails at least one of them.
    /// </summary>
    static bool PlayerFree => PlayerMovement.Instance.enabled && !PlayerState.IsInteracting && Cursor.lockState == CursorLockMode.Locked;

    /// <summary>Where a close-up's camera shows a thing on screen.</summary>
    static Vector2 Seen(string cam, Transform t) => Find(cam).GetComponent<Camera>().WorldToScreenPoint(t.position);

    /// <summary>
    /// Each phase gets its own frame, so the press registers at the start point and the release at
    /// the target.
    /// </summary>
    static void Drag(Vector2 from, Vector2 to)
    {
        Engine.MoveMouseTo(from); Engine.Step();
        Engine.HoldKey(KeyCode.Mouse0); Engine.Step();
        Engine.MoveMouseTo(to); Engine.Step();
        Engine.ReleaseKey(KeyCode.Mouse0); Engine.Step();
    }

    // ---------------- Mirror ----------------

    static MirrorShard Piece(int i) => Find("MirrorPiece" + i).GetComponent<MirrorShard>();

    /// <summary>
    /// The piece is dragged from where MirrorCam shows it to where its targetSlot is shown. Whether
    /// it stays there is decided by the puzzle, for example by the piece's current turn.
    /// </summary>
    static void PlacePiece(int i) => Drag(Seen("MirrorCam", Piece(i).transform), Seen("MirrorCam", Piece(i).targetSlot));

    /// <summary>
    /// Clicking a piece turns it, and the one-second wait lets the turn finish before the next
    /// input.
    /// </summary>
    static void TurnPiece(int i) { Engine.ClickAt(Seen("MirrorCam", Piece(i).transform)); Engine.Run(1f); }

    /// <summary>The shard from the inventory, selected and clicked onto the mirror's gap.</summary>
    static void PlaceLastShard()
    {
        Key(KeyCode.I); Engine.Run(0.5f);
        Click("Strep_Zrcadla");
        // With the shard selected in the inventory, the click goes to the drop zone's point as
        // seen by MirrorCam.
        Engine.ClickAt(Seen("MirrorCam", Find("MirrorDropZone").transform));
    }

    [Fact]
    public void MirrorTiltsTakesItsShardsThenTheLastOneFromTheInventory()
    {
        ToRoom();
        Use("MirrorShard");
        Assert.True(InventoryManager.Instance.HasItem("Strep_Zrcadla"));
        Use("Mirror");
        // Opening the mirror adds its camera and the world blur, and stops player movement.
        Assert.True(Find("MirrorCam") != null && Find("WorldBlur") != null && !PlayerMovement.Instance.enabled);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);

        Engine.MoveMouseTo(new Vector2(960, 700)); Engine.Step();
        // Holding the button while moving 40 px over the glass tilts it. The 2 s after release let
        // it settle before the pieces are placed.
        Engine.HoldKey(KeyCode.Mouse0); Engine.MoveMouse(40, 0); Engine.Step();
        Assert.True(Quaternion.Angle(Quaternion.identity, Find("MirrorGlass").transform.localRotation) > 1f);
        Engine.ReleaseKey(KeyCode.Mouse0); Engine.Run(2f);

        MirrorShard first = Piece(1);
        Transform[] slots = Enumerable.Range(1, 4).Select(i => Piece(i).targetSlot).ToArray();
        Vector3 home = first.transform.position;
        PlacePiece(1);   // at the wrong turn: back to the table
        Assert.False(slots[0].gameObject.activeSelf);
        Assert.Equal(home, first.transform.position);
        Quaternion before = first.transform.localRotation;
        TurnPiece(1);
        // One click turns the piece by 60°, after which all four pieces fit in order.
        Assert.Equal(60f, Quaternion.Angle(before, first.transform.localRotation), 1);
        for (int i = 1; i <= 4; i++) PlacePiece(i);
        // Once every slot is active the loose piece objects are gone, and the physical state pref
        // becomes 1. The last shard raises it to 2.
        Assert.True(slots.All(s => s.gameObject.activeSelf) && Find("MirrorPiece1") == null);
        Assert.Equal(1, PlayerPrefs.GetInt("ZrcadloFyzickyStav"));
        Assert.NotNull(Find("MirrorShardsInFrame"));
        Engine.Run(3f);
        // Three seconds later the frame has slid to a local x of 0.
        Assert.Equal(0f, Find("MirrorFrame").transform.localPosition.x, 2);

        PlaceLastShard();
        Assert.NotNull(Find("MirrorLastPiece"));
        Assert.Equal(2, PlayerPrefs.GetInt("ZrcadloFyzickyStav"));
        Assert.False(InventoryManager.Instance.HasItem("Strep_Zrcadla"));
        Assert.True(Says("It's whole again.") && Says("But that face..."));
        Key(KeyCode.I);
        Assert.False(PlayerMovement.Instance.enabled);   // closing the inventory keeps the close-up

        Key(KeyCode.Escape);
        // Escape removes the minigame and its blur and frees the player.
        Assert.True(PlayerFree && Find("MirrorMinigame") == null && Find("WorldBlur") == null);
        Key(KeyCode.I); Engine.Run(0.5f);
        Key(KeyCode.I); Engine.Run(0.5f);
        // Opening and closing the inventory afterward must not take control away again.
        Assert.True(PlayerFree);
    }

    // ---------------- PC ----------------

    static int Narrated(int photo) => Engine.Log.Count(l => l.EndsWith("Spouštím monolog pro fotku " + photo));

    [Fact]
    public void MonitorTakesTheRightPasswordThenPagesTheGalleryNarratingEachPhotoOnce()
    {
        ToRoom();
        Camera cam = Camera.main;
        Use("Monitor");
        Engine.Run(0.6f);
        // After 0.6 s the camera sits at MonitorView with an 85° field of view.
        Assert.Equal(Find("MonitorView").transform.position, cam.transform.position);
        Assert.Equal(85f, cam.fieldOfView, 1);
        TMP_InputField password = Find("PCPassword").GetComponent<TMP_InputField>();
        // The password field takes focus at once, with movement off and the cursor unlocked.
        Assert.True(password.isFocused && !PlayerMovement.Instance.enabled && Cursor.lockState == CursorLockMode.None);

        PCManager pc = Find("PCManager").GetComponent<PCManager>();
        Engine.TypeText("17.5.2008"); Engine.Step();
        Key(KeyCode.Return);
        Assert.True(Says("No, that's not right."));
        // Nine one-shots on the field match one per character of the nine-character entry. The
        // rejected login stays on screen.
        Assert.Equal(9, password.GetComponent<AudioSource>().playedOneShots.Count);
        Assert.Contains(pc.errorSound, pc.uiAudioSource.playedOneShots);
        Assert.NotNull(Find("PCLogin"));

        Engine.TypeText("17 5 2009"); Engine.Step();
        // The second entry is sent with the button instead of Return, so both ways of submitting
        // are exercised.
        Click("PCSubmitButton");
        Assert.True(Find("PCDesktop") != null && Find("PCLogin") == null);
        Assert.Contains(pc.clickSound, pc.uiAudioSource.playedOneShots);

        Sprite[] photos = Find("PhotoGalleryManager").GetComponent<PhotoGalleryManager>().photoSprites;
        Click("PCPhoto2");
        Image big = Find("PCGalleryImage").GetComponent<Image>();
        // PCPhoto2 shows photoSprites[1], so the thumbnails are numbered from 1.
        Assert.Same(photos[1], big.sprite);
        Assert.True(Says("Who is that?"));
        foreach (string b in new[] { "PCNextButton", "PCPrevButton", "PCPrevButton", "PCNextButton" }) { Click(b); Engine.Run(0.2f); }
        Assert.Same(photos[1], big.sprite);
        // Next, previous, previous, next visits photos 2, 1, 0 and 1 again. Photo 1 is shown three
        // times, yet each of photos 0 to 2 is narrated only once in the log.
        Assert.Equal(new[] { 1, 1, 1 }, new[] { Narrated(0), Narrated(1), Narrated(2) });

        Key(KeyCode.Escape); Engine.Run(0.6f);
        // The first Escape closes only the gallery and keeps the monitor view.
        Assert.True(Find("PCGallery") == null && Find("Monitor").GetComponent<MonitorInteract>().IsViewing());
        Key(KeyCode.Escape); Engine.Run(0.6f);
        Assert.True(PlayerFree && !password.isFocused);
        // The second Escape unfocuses the field and puts the camera back under Head.
        Assert.Same(Find("Head").transform, cam.transform.parent);
    }

    // ---------------- Revelation, then the ending ----------------

    [Fact]
    public void MonitorAfterTheMirrorPlaysTheRevelationOnceAndTheEndingTicksTheBodyTruth()
    {
        ToRoom();
        Use("MirrorShard");
        Use("Mirror");
        // Turning piece 1 first lets all four pieces fit on the first try.
        TurnPiece(1);
        for (int i = 1; i <= 4; i++) PlacePiece(i);
        PlaceLastShard();
        Assert.True(Says("But that face..."));
        Key(KeyCode.I);
        Key(KeyCode.Escape);

        MonitorInteract monitor = Find("Monitor").GetComponent<MonitorInteract>();
        AudioSource rain = Find("Rain").GetComponent<AudioSource>();
        // The rain's volume is saved before the revelation, so the test can check that it dips and
        // later comes back unchanged.
        float loud = rain.volume;
        Use("Monitor");
        Assert.True(Says("My tattoo... it's missing in this photo."));
        Assert.NotNull(Find("RevelationCanvas"));
        Engine.Run(10f);
        Assert.True(rain.volume < loud);
        Key(KeyCode.Escape); Engine.Run(1f);
        // Escape during the revelation leaves the monitor view open.
        Assert.True(monitor.IsViewing());
        // The revelation runs to its end, which sets bodyTruthDiscovered, within a limit of 30 s.
        Assert.True(Engine.RunUntil(() => AchievementManager.Instance.bodyTruthDiscovered, 30f));
        Assert.Null(Find("RevelationCanvas"));
        Assert.Equal(loud, rain.volume);                    // the room sounds come back as they were
        Assert.Equal(85f, Camera.main.fieldOfView, 1);

        Key(KeyCode.Escape); Engine.Run(1f);
        Assert.True(PlayerFree);
        Use("Monitor"); Engine.Run(3f);
        // A second visit to the monitor does not replay the revelation.
        Assert.True(monitor.IsViewing() && Find("RevelationCanvas") == null);
        Key(KeyCode.Escape); Engine.Run(1f);

        Use("Key");
        Program.Walk(Find("ExitDoor"));
        Key(KeyCode.I); Engine.Run(0.5f);
        Click("Klic_WC");
        Key(KeyCode.I);
        // The key item Klic_WC is selected, the inventory is closed, and the door is clicked.
        Engine.Click();
        Assert.True(Engine.RunUntil(() => Find("EndButtons").GetComponent<CanvasGroup>().interactable, 40));
        // Of the five end checks, only the third exists after this run.
        Assert.Equal(new[] { false, false, true, false, false }, new[] { 1, 2, 3, 4, 5 }.Select(i => Find("Check" + i) != null));
    }

    // ---------------- Falling frame and its wires ----------------

    static void LeaveThePc() { Use("Monitor"); Engine.Run(0.6f); Key(KeyCode.Escape); Engine.Run(4f); }

    /// <summary>
    /// A hole is named by a row letter and a number, and is clicked where FrameCam shows it.
    /// </summary>
    static void Hole(string name) => Engine.ClickAt(Seen("FrameCam", Find("FrameHole" + name).transform));

    [Fact]
    public void FrameSpeaksOnTheWallFallsAfterThePcThenOpensTiltsAndTurns()
    {
        ToRoom();
        Use("WallFrame");
        Assert.True(Says("Our old photo."));
        // While the frame hangs on the wall it only speaks and opens no inspect view.
        Assert.Null(Find("FrameInspectUI"));
        Transform frame = Find("WallFrame").transform;
        float high = frame.position.y;
        LeaveThePc();
        Assert.True(frame.GetComponent<InspectTrigger>().isOnGround);
        // Leaving the PC makes the frame fall 1.33 lower and sets isOnGround.
        Assert.Equal(high - 1.33f, frame.position.y, 2);

        Use("WallFrame");
        Assert.True(Find("FrameInspectUI") != null && Find("WorldBlur") != null && Find("FrameCam") != null && !PlayerMovement.Instance.enabled);
        Transform model = Find("FrameModel").transform;
        Engine.MoveMouseTo(new Vector2(960, 200)); Engine.Step();
        Engine.HoldKey(KeyCode.Mouse0); Engine.MoveMouse(30, 20); Engine.Step();
        // Dragging 30 by 20 px over the model tilts it by more than 2°.
        Assert.True(Quaternion.Angle(Quaternion.identity, model.localRotation) > 2f);
        Engine.ReleaseKey(KeyCode.Mouse0); Engine.Run(2f);

        Click("FrameFlipArrow"); Engine.Run(0.2f);
        Key(KeyCode.Escape);   // left mid-turn, it turns again next time
        Assert.True(PlayerFree && Find("FrameInspectUI") == null);
        Use("WallFrame");
        Click("FrameFlipArrow"); Engine.Run(1f);
        // A full second after the click the flip has finished at 180° about y, and the puzzle is
        // shown.
        Assert.True(Quaternion.Angle(model.localRotation, Quaternion.Euler(0, 180, 0)) < 1f && Find("FramePuzzle") != null);
        Assert.True(Says("The photo keeps falling out... I've tried fixing it so many times."));

        Click("FrameCloseButton");
        // The close button undoes the close-up completely: the UI, the blur and the camera are all
        // removed.
        Assert.True(PlayerFree && Find("FrameInspectUI") == null && Find("WorldBlur") == null && Find("FrameCam") == null);
    }

    [Fact]
    public void CrossedWiresAreReplugUncrossedOnesComeOffAndThePlateOpens()
    {
        ToRoom();
        LeaveThePc();
        Use("WallFrame");
        Click("FrameFlipArrow"); Engine.Run(1f);
        Tangle3DManager tangle = Object.FindAnyObjectByType<Tangle3DManager>();
        Rope hanging = Find("FrameWire1").GetComponent<Rope>(), dragged = Find("FrameWire3").GetComponent<Rope>();

        Hole("A3"); Engine.Run(0.7f);   // uncrossed: the end comes off and hangs
        Hole("B1");                      // crossed: the end follows the mouse
        Engine.MoveMouse(-200, -100); Engine.Step();
        // While the end is being carried, EndPoint is a MouseFollower object.
        Assert.Equal("MouseFollower", dragged.EndPoint.name);
        Hole("B4");
        // Clicking B4 plugs the carried end in, so EndPoint becomes that hole's transform.
        Assert.Same(Find("FrameHoleB4").transform, dragged.EndPoint);
        // The end that came off hangs from an object whose name starts with DroppedEnd1.
        Assert.StartsWith("DroppedEnd1", hanging.StartPoint.name);
        Hole("B3"); Engine.Run(1f);
        // Two ropes are left in the manager's list.
        Assert.Equal(2, tangle.ropes.Count);

        Hole("A1"); Engine.Run(0.7f);
        Hole("B2"); Engine.Run(1f);
        Hole("A2"); Engine.Run(0.7f);
        Hole("B4"); Engine.Run(3f);
        // The remaining clicks clear every rope from the manager's list.
        Assert.Empty(tangle.ropes);
        // With no ropes left, the plate has moved to FramePlateOpen's position, to within 0.001.
        Assert.True(Vector3.Distance(Find("FramePlateOpen").transform.position, Find("FramePlate").transform.position) < 0.001f);
    }
}
