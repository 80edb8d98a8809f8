// The west of the room (x -9 .. -4, z -4 .. 4): the broken mirror and its last shard, the PC with its gallery,
// the revelation it leads to, and the wall frame that falls after the PC with the wires on its back.
// The mirror's and the frame's close-ups are set up under the floor, each seen by its own camera.
using GogoGaga.OptimizedRopesAndCables;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using UnityEngine.Video;

public static partial class Scenes
{
    /// <summary>
    /// The two close-ups sit 20 and 30 units below the floor, 10 apart. Each has a camera at z -3
    /// looking along +z at a root at z 0, 3 units ahead, which matches the depth most At calls use.
    /// </summary>
    static partial void MirrorPcFrameArea(Room room)
    {
        // The close-ups are laid out on screen: a point seen at a pixel, at a depth in front of the close-up's camera.
        static Vector3 At(Camera cam, float x, float y, float depth) => cam.ScreenToWorldPoint(new Vector3(x, y, depth));

        // ---------- the mirror on the west wall, its shards' room models and the last shard on the floor ----------
        PickupItem shard = Pickup("MirrorShard", new Vector3(-7.5f, 0.05f, 3.6f), new Vector3(0.3f, 0.1f, 0.3f), "Strep_Zrcadla", "A sharp piece of mirror glass.");
        shard.pickupSound = Clip("ShardPickup", 0.5f);
        // The floor shard's itemData is shared by the manager and the drop zone, so both test
        // against the same item.
        InventoryItemData shardData = shard.itemData;

        GameObject mirrorObj = Solid("Mirror", "Mirror", new Vector3(-8.9f, 1.6f, 2.5f), new Vector3(0.05f, 1.2f, 0.8f));
        MirrorInspectTrigger mirror = mirrorObj.AddComponent<MirrorInspectTrigger>();
        MirrorPuzzleManager mirrorManager = new GameObject("MirrorPuzzleManager").AddComponent<MirrorPuzzleManager>();
        mirrorManager.requiredShardData = shardData;
        mirrorManager.shardPlacedSounds = new[] { Clip("ShardClick", 0.3f) };
        mirrorManager.finalMonologueLines = new[] { "It's whole again.", "But that face..." };
        mirrorManager.strepyMimo = new GameObject("MirrorShardsOnFloor");
        mirrorManager.strepyMimo.transform.position = new Vector3(-8.6f, 0.02f, 2.5f);
        mirrorManager.strepyVevnitr = new GameObject("MirrorShardsInFrame");
        mirrorManager.posledniStrep = new GameObject("MirrorShardsComplete");
        // The frame and completed-shard objects share one point just in front of the mirror's
        // face: x -8.87 against the face at -8.875.
        mirrorManager.strepyVevnitr.transform.position = mirrorManager.posledniStrep.transform.position = new Vector3(-8.87f, 1.6f, 2.5f);

        // The close-up: the frame sits right of the table of shards and glides to the centre once they are in.
        Camera mirrorCam = new GameObject("MirrorCam").AddComponent<Camera>();
        // A new camera faces +z with no rotation, so the minigame at z 0 lies 3 units straight
        // ahead.
        mirrorCam.transform.position = new Vector3(-6.5f, -20f, -3f);
        Transform game = new GameObject("MirrorMinigame").transform;
        game.position = new Vector3(-6.5f, -20f, 0);
        Transform frame = new GameObject("MirrorFrame").transform;
        frame.SetParent(game, false); frame.localPosition = new Vector3(0.5f, 0, 0);
        Transform glass = new GameObject("MirrorGlass").transform;
        glass.SetParent(frame, false);
        Vector2[] slotsAt = { new Vector2(1040, 620), new Vector2(1190, 620), new Vector2(1040, 480), new Vector2(1190, 480) };
        for (int i = 0; i < 4; i++)
        {
            Transform slot = new GameObject("MirrorSlot" + (i + 1)).transform;
            // The world position is set after parenting, so the slot sits at its pixel whatever
            // the frame's offset; the slots start inactive.
            slot.SetParent(frame, false); slot.position = At(mirrorCam, slotsAt[i].x, slotsAt[i].y, 3);
            slot.gameObject.SetActive(false);
            // Pieces start in a row along the bottom at x 400, 600, 800 and 1000 pixels.
            // Reparenting with worldPositionStays true keeps them there.
            GameObject piece = Solid("MirrorPiece" + (i + 1), "Untagged", At(mirrorCam, 400 + 200 * i, 220, 3), new Vector3(0.3f, 0.3f, 0.05f));
            piece.transform.SetParent(game, true);
            MirrorShard s = piece.AddComponent<MirrorShard>();
            s.targetSlot = slot; s.inspectCam = mirrorCam;
            s.spravnyKrokRotace = i == 0 ? 4 : 3;   // the first lies turned: one click sets it right
        }
        GameObject dropObj = Solid("MirrorDropZone", "Untagged", Vector3.zero, new Vector3(0.3f, 0.3f, 0.05f));
        dropObj.transform.SetParent(frame, false);
        // Subtracting the game's position turns the world point into an offset. Because the frame
        // sits 0.5 right of the game, the zone starts 0.5 right of pixel 960 and reaches it only
        // when the frame is centred.
        dropObj.transform.localPosition = At(mirrorCam, 960, 380, 3) - game.position;   // under the glass once centred
        MirrorDropZone dropZone = dropObj.AddComponent<MirrorDropZone>();
        dropZone.inspectCamera = mirrorCam; dropZone.requiredShardData = shardData; dropZone.puzzleManager = mirrorManager;
        dropZone.finalShardModel = new GameObject("MirrorLastPiece");
        // The last piece's model shares the drop zone's local place and starts hidden.
        dropZone.finalShardModel.transform.SetParent(frame, false); dropZone.finalShardModel.transform.localPosition = dropObj.transform.localPosition;
        dropZone.finalShardModel.SetActive(false);
        mirrorManager.mirrorInspectCamera = mirrorCam; mirrorManager.mirrorFrame = frame;
        mirror.manager = mirrorManager; mirror.inspectCamera = mirrorCam.gameObject;
        mirror.uiBlur = new GameObject("MirrorBlur"); mirror.celyObjektMinihry = game.gameObject; mirror.vizualniRamecek = glass;

        // ---------- the PC on the west wall: its screen is a canvas in the room, seen from the chair ----------
        MonitorInteract monitor = Solid("Monitor", "Monitor", new Vector3(-8.6f, 1.2f, -1f), new Vector3(0.1f, 0.4f, 0.6f)).AddComponent<MonitorInteract>();
        // The chair spot is 0.55 in front of the monitor (x -8.05 against -8.6), and its -90
        // degree yaw turns it to face -x, toward the west wall.
        monitor.viewPosition = Spot("MonitorView", new Vector3(-8.05f, 1.2f, -1f), Quaternion.Euler(0, -90, 0));
        monitor.playerCamera = room.cam; monitor.playerMovementScript = room.move; monitor.playerCameraScript = room.move;
        monitor.audioSource = monitor.gameObject.AddComponent<AudioSource>();
        monitor.sitDownSounds = new[] { Clip("ChairSit", 0.8f) }; monitor.leaveSounds = new[] { Clip("ChairLeave", 0.8f) };

        // The screen canvas is at x -8.54, 0.01 in front of the monitor's face at -8.55.
        Transform screen = WorldCanvas("MonitorScreen", new Vector3(-8.54f, 1.2f, -1f), Quaternion.Euler(0, -90, 0), 560, 360);
        PCManager pc = new GameObject("PCManager").AddComponent<PCManager>();
        pc.monitorScript = monitor;
        pc.uiAudioSource = pc.gameObject.AddComponent<AudioSource>();
        pc.errorSound = Clip("PCError", 0.5f); pc.clickSound = Clip("PCClick", 0.1f);
        // Positions on the monitor canvas are given around (0, 0), not around (960, 540) as on the
        // room's canvas.
        pc.loginPanel = UIImage("PCLogin", screen, 0, 0, 560, 360).gameObject;
        pc.passwordInput = UIImage("PCPassword", pc.loginPanel.transform, 0, 40, 400, 60).gameObject.AddComponent<TMP_InputField>();
        pc.passwordInput.textComponent = Text("PCPasswordText", pc.passwordInput.transform, 0, 40, "");
        pc.passwordInput.gameObject.AddComponent<PCTypingSounds>().keySounds = new[] { Clip("KeyClick", 0.1f) };
        pc.submitButton = Button("PCSubmitButton", pc.loginPanel.transform, 0, -60, null);
        pc.desktopPanel = UIImage("PCDesktop", screen, 0, 0, 560, 360).gameObject;

        PhotoGalleryManager gallery = new GameObject("PhotoGalleryManager").AddComponent<PhotoGalleryManager>();
        gallery.photoSprites = new[] { new Sprite(), new Sprite(), new Sprite() };
        gallery.photoMonologues = new[] { "Me at the lake.", "Who is that?", "The old flat." };
        for (int i = 0; i < 3; i++)
        {
            // n is a fresh copy in each pass. The loop variable i is shared by all lambdas and
            // would be 3 when any button is clicked.
            int n = i;
            // The thumbnails sit at x -180, 0 and 180, each with a hover outline.
            Button("PCPhoto" + (i + 1), pc.desktopPanel.transform, -180 + 180 * i, 120, () => gallery.OpenGallery(n)).gameObject.AddComponent<PhotoHoverOutline>();
        }
        Image web = UIImage("PCWebPage", pc.desktopPanel.transform, 0, -60, 520, 200);
        gallery.webScrollRect = web.gameObject.AddComponent<ScrollRect>();
        // The content is 600 tall inside a 200-tall view, so it has room to scroll. The revelation
        // is given this same transform.
        RectTransform webContent = UIImage("PCWebContent", web.transform, 0, -60, 500, 600).rectTransform;
        webContent.GetComponent<Image>().raycastTarget = false;
        gallery.galleryPanel = UIImage("PCGallery", screen, 0, 0, 560, 360).gameObject;
        gallery.bigDisplayImage = UIImage("PCGalleryImage", gallery.galleryPanel.transform, 0, 30, 400, 260);
        Button("PCPrevButton", gallery.galleryPanel.transform, -150, -140, gallery.PrevPhoto);
        Button("PCNextButton", gallery.galleryPanel.transform, 150, -140, gallery.NextPhoto);

        // ---------- the revelation: its own canvas over the room's UI, the news scrolled up, the room's sounds ducked ----------
        RevelationController rev = new GameObject("RevelationController").AddComponent<RevelationController>();
        rev.playerCamera = room.cam;
        rev.webContentTransform = webContent;
        rev.postProcessVolume = new GameObject("RevelationVolume").AddComponent<Volume>();
        rev.postProcessVolume.profile = ScriptableObject.CreateInstance<VolumeProfile>();
        // The profile is made in code and holds only a vignette at intensity 0.3.
        rev.postProcessVolume.profile.Add<Vignette>().intensity.value = 0.3f;
        GameObject cut = new GameObject("RevelationCanvas", typeof(RectTransform));
        cut.transform.SetParent(room.canvas, false);
        rev.cutsceneCanvas = cut.AddComponent<Canvas>();
        rev.videoOverlay = Element<RawImage>("RevelationVideo", cut.transform, 960, 540, 1920, 1080);
        rev.videoPlayer = rev.videoOverlay.gameObject.AddComponent<VideoPlayer>();
        rev.clipMirror = new VideoClip(5); rev.clipNews = new VideoClip(6);
        rev.uiVignette = UIImage("RevelationVignette", cut.transform, 960, 540, 1920, 1080);
        rev.fullBlackScreen = UIImage("RevelationBlack", cut.transform, 960, 540, 1920, 1080);
        // None of the three full-screen layers catches clicks.
        rev.videoOverlay.raycastTarget = rev.uiVignette.raycastTarget = rev.fullBlackScreen.raycastTarget = false;
        rev.dramaticMusic = new GameObject("RevelationMusic").AddComponent<AudioSource>();
        rev.dramaticMusic.clip = Clip("RevelationTheme", 40);
        // These are the three room sources handed over: the music, the rain and the TV's own audio
        // source.
        rev.backgroundAudios = new[] { room.music, room.rain, room.tv.tvAudioSource };

        // ---------- the frame on the wall beside the PC; it falls once the player leaves the PC ----------
        GameObject frameObj = Solid("WallFrame", "Ramecek", new Vector3(-8.9f, 1.8f, -2.4f), new Vector3(0.4f, 0.5f, 0.05f));
        // LookRotation(Vector3.right) points the frame's forward along +x, into the room, away
        // from the west wall.
        frameObj.transform.rotation = Quaternion.LookRotation(Vector3.right);
        InspectTrigger wallFrame = frameObj.AddComponent<InspectTrigger>();
        frameObj.AddComponent<MonologueTrigger>().message = "Our old photo.";
        frameObj.AddComponent<AudioSource>();
        monitor.fallingFrame = frameObj.AddComponent<FallingFrame>();
        monitor.fallingFrame.fallSound = Clip("FrameFall", 1);

        // Its close-up: the frame turned with the arrow; the wires sit on its back, which faces the camera once turned.
        Camera frameCam = new GameObject("FrameCam").AddComponent<Camera>();
        // The frame close-up follows the mirror's layout (camera at z -3, model at z 0) but sits
        // 10 units lower.
        frameCam.transform.position = new Vector3(-6.5f, -30f, -3f);
        GameObject model = new GameObject("FrameModel");
        model.transform.position = new Vector3(-6.5f, -30f, 0);
        FrameInspector inspector = model.AddComponent<FrameInspector>();
        inspector.rotateSounds = new[] { Clip("FrameTurn", 0.5f) };
        inspector.puzzleGroup = new GameObject("FramePuzzle");
        inspector.puzzleGroup.transform.SetParent(model.transform, false);
        // The 180 degree turn on y puts the puzzle group on the model's back side.
        inspector.puzzleGroup.transform.localRotation = Quaternion.Euler(0, 180, 0);
        Tangle3DManager tangle = new GameObject("FrameTangle").AddComponent<Tangle3DManager>();
        tangle.inspectCamera = frameCam;
        tangle.plateTransform = new GameObject("FramePlate").transform;
        // The plate's local z of 0.05 points to world -z until the model is turned; after a half
        // turn on y it lies 0.05 behind the group's origin.
        tangle.plateTransform.SetParent(inspector.puzzleGroup.transform, false); tangle.plateTransform.localPosition = new Vector3(0, 0, 0.05f);
        tangle.plateTargetTransform = new GameObject("FramePlateOpen").transform;
        // The plate's target is a world point 1.5 right of the model, 1.2 below it and 0.3 nearer
        // the camera.
        tangle.plateTargetTransform.position = new Vector3(-5f, -31.2f, -0.3f);
        tangle.grabSounds = new[] { Clip("WireGrab", 0.2f) }; tangle.plugSounds = new[] { Clip("WirePlug", 0.2f) };
        tangle.fallSounds = new[] { Clip("WireFall", 0.5f) }; tangle.plateOpenSounds = new[] { Clip("PlateOpen", 1) };
        for (int i = 0; i < 4; i++)
            foreach (var (side, x) in new[] { ("A", 760f), ("B", 1160f) })
            {
                // Holes come in two columns, A at x 760 and B at x 1160 pixels. Rows are at y 760,
                // 640, 520 and 400, so index 0 in each group is the top hole.
                GameObject hole = Solid("FrameHole" + side + (i + 1), "Hole", Vector3.zero, new Vector3(0.2f, 0.2f, 0.05f));
                hole.transform.SetParent(inspector.puzzleGroup.transform, false);
                // The offset is worked out in world terms but applied under the group turned 180
                // on y, so it starts mirrored in x and at z +0.1 instead of -0.1. It matches the
                // pixel once the model itself is turned 180 degrees on y.
                hole.transform.localPosition = At(frameCam, x, 760 - 120 * i, 2.9f) - model.transform.position;
                (side == "A" ? tangle.groupA : tangle.groupB).Add(hole.transform);
            }
        (int a, int b)[] wires = { (2, 2), (0, 1), (1, 0) };   // the last two cross
        // Each pair indexes groupA and then groupB: (2, 2) runs straight across the third row,
        // while (0, 1) and (1, 0) swap rows between the top two.
        for (int i = 0; i < wires.Length; i++)
        {
            GameObject wire = new GameObject("FrameWire" + (i + 1));
            // Each wire is a Rope on its own object, with its ends on the holes chosen by its
            // pair.
            tangle.ropes.Add(new Tangle3DManager.RopeData { ropeObject = wire, ropeScript = wire.AddComponent<Rope>(), startHole = tangle.groupA[wires[i].a], endHole = tangle.groupB[wires[i].b] });
        }

        // The inspect UI is a plain RectTransform under the room's canvas with no Canvas of its
        // own.
        GameObject inspectUI = new GameObject("FrameInspectUI", typeof(RectTransform));
        inspectUI.transform.SetParent(room.canvas, false);
        Button("FrameFlipArrow", inspectUI.transform, 1700, 540, inspector.RotateRight);
        Button("FrameCloseButton", inspectUI.transform, 1780, 1000, inspector.ExitInspection);
        inspector.inspectUIRoot = inspectUI; inspector.triggerOnFrame = wallFrame;
        // The trigger and the inspector both hold the inspect UI, and each holds the other, so
        // either end can reach the panel and the tangle.
        wallFrame.inspectUIPanel = inspectUI; wallFrame.inspectFrameScript = inspector; wallFrame.tangleManager = tangle;
    }
}
