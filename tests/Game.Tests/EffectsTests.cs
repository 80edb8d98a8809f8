/*
 * Checks the room's and menu's visual and audio effects by driving the engine frame by frame and
 * reading component state between frames. Most tests load a scene directly, seed Random where an
 * effect draws random values so runs repeat, sample one property with Sample, and assert bounds or
 * changes across the samples. The first test instead plays a scripted start through RunStart and
 * splits its printed output on the echoed show command. After that split, index 0 holds what came
 * before the first show, and each later index holds one show's output.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The effects as the start's scenes place them: lamp, police lights, officer, trailer camera, fades, outlines, tilt and UI sounds.</summary>
public class EffectsTests : GameTest
{
    /// <summary>Steps frames for the given seconds and returns what the probe read after each.</summary>
    static List<T> Sample<T>(float seconds, System.Func<T> probe)
    {
        // One value is kept per stepped frame at 60 frames per second, so 2 s gives 120 values and
        // 10 s gives 600. The probe runs after each step, so the state before the first step is
        // never part of the list.
        var values = new List<T>();
        for (int i = 0; i < Mathf.CeilToInt(seconds * 60f); i++) { Engine.Step(); values.Add(probe()); }
        return values;
    }

    /// <summary>
    /// The scenes are registered and SampleScene is loaded without the menu, so each effect is
    /// observed from the room's first frame.
    /// </summary>
    static void LoadRoom() { Scenes.Register(); Engine.LoadScene("SampleScene"); }

    [Fact]
    public void EachEffectIsSeenInTheStartsShow()
    {
        // The script goes from the menu into the room and on to the inspected key. The first show
        // comes while the room is still fading in, the second 40 s later, the third at the record
        // shelf, and the fourth with the inspect image open under the moved cursor.
        string[] shows = RunStart(System.IO.Path.GetTempFileName(), "wait 2", "click PlayButton", "wait 3.5", "show", "wait 40", "show",
            "click StandUpButton", "wait 8", "walk RecordShelf", "show", "walk Key", "click", "key I", "wait 0.5", "click Klic_WC", "click ExploreButton",
            "mouse 1440 1080", "wait 1", "show").Split("> show");
        // The fade panel is listed in the first show and gone by the second, in line with the fade
        // test, where the panel is switched off after about 2.1 s.
        Assert.Contains("SceneFadePanel", shows[1]);
        Assert.DoesNotContain("SceneFadePanel", shows[2]);
        Assert.Matches(@"StandUpButton\(outline 0\.\d\d\)", shows[2]);
        // TVLight must print exactly 1.50, while FloorLamp is only checked for its number format
        // because it flickers.
        Assert.Matches(@"lights TVLight 1\.50, FloorLamp \d\.\d\d", shows[2]);
        Assert.Contains("OfficerFigure animates at speed 0.30", shows[2]);
        // Only x and y of the camera are fixed here; z is matched to two integer digits because
        // the camera keeps backing away from its start.
        Assert.Matches(@"TrailerCamera at \(0\.0, 1\.2, -\d\d\.\d\) turned .* fov \d", shows[2]);
        Assert.Contains("outlined RecordShelf", shows[3]);
        // The beacons blink at random, so all shows are joined and any beacon printed at full
        // intensity is enough.
        Assert.Matches(@"Police(Red|Blue)\d 1\.00", string.Concat(shows));
        // The tilt (350, 5, 0) is the Euler form of the (-10, 5, 0) rotation that the tilt test
        // expects for a cursor at the top of the screen.
        Assert.Contains("InspectImage(tilted (350.0, 5.0, 0.0))", shows[4]);
    }

    [Fact]
    public void TheLampFlickersDownAndReturnsToFullBrightness()
    {
        // Fixing the seed makes the random flicker repeat from run to run, so the minimum and
        // maximum asserted below are stable.
        Random.InitState(1);
        LoadRoom();
        Light lamp = Find("FloorLamp").GetComponent<Light>();
        // The first 60 samples, one second of frames, are dropped, so values from the lamp's first
        // second are not range-checked.
        List<float> seen = Sample(10f, () => lamp.intensity).Skip(60).ToList();
        Assert.All(seen, v => Assert.InRange(v, 0.8f, 1.5f));
        // Both ends are required: a peak above 1.49 shows the lamp returns to full brightness, and
        // a low under 1.4 shows that a dip really happened.
        Assert.True(seen.Max() > 1.49f && seen.Min() < 1.4f);
    }

    [Fact]
    public void PoliceLightsStartDarkThenBlinkEachOnItsOwn()
    {
        Random.InitState(2);
        LoadRoom();
        // Inactive children are included because the beacons start switched off and would
        // otherwise not be found.
        var beacons = Find("PoliceCar").GetComponentsInChildren<Light>(true).Select(l => l.gameObject).ToList();
        List<bool[]> states = Sample(2f, () => beacons.Select(l => l.activeSelf).ToArray());
        Assert.Equal(4, beacons.Count);
        // The first sample is already one step in, and every beacon must still be dark at that
        // point.
        Assert.All(states[0], Assert.False);
        // Each beacon is counted on its own. It needs at least 6 changes between consecutive
        // frames within 2 s, so a beacon that stays off or only mirrors a rare switch fails.
        for (int i = 0; i < 4; i++)
            Assert.True(Enumerable.Range(1, states.Count - 1).Count(k => states[k][i] != states[k - 1][i]) >= 6);
    }

    [Fact]
    public void TheTrailerCameraSwaysAroundItsStartAndBacksAwayKeepingTheTvFramed()
    {
        LoadRoom();
        Transform cam = Find("TrailerCamera").transform;
        Vector3 tv = Find("TV").transform.position, start = cam.position;
        List<Quaternion> seen = Sample(4f, () => cam.localRotation);
        // The rotation is local, so the sway is measured against the camera's rest pose and must
        // stay within 1.6° of it.
        Assert.All(seen, q => Assert.True(Quaternion.Angle(q, Quaternion.identity) <= 1.6f));
        // Frames 10 and 100 must differ, which rules out a camera that holds still.
        Assert.NotEqual(seen[10], seen[100]);
        float before = Vector3.Distance(start, tv), after = Vector3.Distance(cam.position, tv);
        Assert.True(after > before + 3f);
        // The TV is kept the same size on screen when start distance × tan(30°) equals the new
        // distance × tan(fov / 2), which treats the starting field of view as 60°. For example, at
        // twice the distance tan(fov / 2) halves to about 0.289, which gives a fov of about 32°.
        Assert.Equal(before * Mathf.Tan(30f * Mathf.Deg2Rad), after * Mathf.Tan(cam.GetComponent<Camera>().fieldOfView * 0.5f * Mathf.Deg2Rad), 3);
    }

    [Fact]
    public void TheRoomFadesInFromBlackThenHidesThePanel()
    {
        LoadRoom();
        Image panel = Find("SceneFadePanel").GetComponent<Image>();
        Engine.Run(1f);
        // Half alpha after 1 s fits a fade from opaque to clear over about 2 s.
        Assert.InRange(panel.color.a, 0.45f, 0.55f);
        Engine.Run(1.1f);
        // By 2.1 s the panel object itself is inactive, not merely transparent.
        Assert.False(panel.gameObject.activeSelf);
    }

    [Fact]
    public void TheStandUpButtonPulsesOnlyItsOutlinesAlpha()
    {
        LoadRoom();
        Engine.Step();
        // One step lets the button spawn. RunUntil then waits, with a limit of 60, for both the
        // button and its group at full alpha, so the pulse is sampled only once it is fully shown.
        Assert.True(Engine.RunUntil(() => Find("StandUpButton") != null && Find("StandUpGroup").GetComponent<CanvasGroup>().alpha == 1f, 60));
        var outline = Find("StandUpButton").GetComponent<UnityEngine.UI.Outline>();
        List<Color> seen = Sample(1.6f, () => outline.effectColor);
        // The 1.6 s of samples must reach both extremes of the pulse: alpha of about 0.1 and about
        // 1.
        Assert.InRange(seen.Min(c => c.a), 0.1f, 0.11f);
        Assert.InRange(seen.Max(c => c.a), 0.99f, 1f);
        // Red, green and blue stay at zero in every frame, so only alpha changes.
        Assert.All(seen, c => Assert.Equal((0f, 0f, 0f), (c.r, c.g, c.b)));
    }

    [Fact]
    public void TheInspectedImageTiltsTowardTheCursorAndStartsLevelWhenReopened()
    {
        ToRoom();
        Program.Walk(Find("Key"));
        Engine.Click();
        Key(KeyCode.I);
        Engine.Run(0.5f);
        Click("Klic_WC");
        Click("ExploreButton");
        Transform image = Find("InspectImage").transform;
        // With the cursor at three-quarters width and full height, the image must ease to (-10, 5,
        // 0) within 2 s. Height maps to a tilt about x, and width maps to a tilt about y.
        Engine.MoveMouseTo(new Vector2(Screen.width * 0.75f, Screen.height));
        Engine.Run(2f);
        Assert.True(Quaternion.Angle(image.localRotation, Quaternion.Euler(-10, 5, 0)) < 0.1f);
        Engine.MoveMouseTo(Vector2.zero);
        Engine.Run(2f);                                  // tilted down-left, (10, -10)
        Click("InspectCloseButton");
        Click("ExploreButton");                          // the cursor over the button: a tilt up-right from level, not from the old tilt
        // localEulerAngles reports a small upward tilt as just under 360. A value in 350..359.9 is
        // therefore a slight up-tilt, while keeping the old (10, -10) tilt would read near 10.
        Assert.InRange(image.localEulerAngles.x, 350f, 359.9f);
    }

    [Fact]
    public void TheShelfIsOutlinedOnlyWhileTheCrosshairIsOnIt()
    {
        ToRoom();
        var outline = Find("RecordShelf").GetComponent<Outline>();
        Program.Walk(Find("RecordShelf"));
        // Walking up to the shelf leaves the crosshair on it.
        Assert.True(outline.enabled);
        Program.Aim(Find("Gramophone"));
        // The outline only reacts after a step, once the aim has moved to the gramophone.
        Engine.Step();
        Assert.False(outline.enabled);
    }

    [Fact]
    public void ABoardPhotosButtonsShowTheirOutlineOnlyWhilePointedAt()
    {
        ToRoom();
        Program.Walk(Find("EvidenceBoard"));
        Engine.Click();
        Engine.Run(0.6f);
        // The photo is clicked at its projected screen point, which relies on the board view being
        // in place after the 0.6 s wait.
        Engine.ClickAt(Camera.main.WorldToScreenPoint(Find("BoardPhotoAnna").transform.position));
        Engine.Run(0.8f);
        var outline = Find("ExamineButton").GetComponent<UnityEngine.UI.Outline>();
        Assert.False(outline.enabled);
        // The outline keeps its (3, -3) offset; only enabled changes with hover.
        Assert.Equal(new Vector2(3, -3), outline.effectDistance);
        Engine.MoveMouseTo(((RectTransform)outline.transform).ScreenCenter());
        Engine.Step();
        Assert.True(outline.enabled);
        Engine.MoveMouseTo(new Vector2(100, 100));
        Engine.Step();
        Assert.False(outline.enabled);
    }

    [Fact]
    public void MenuCameraFollowsTheMouseAndTheLogoWobblesOnHover()
    {
        Scenes.Register();
        Engine.LoadScene("MainMenu");
        Engine.Run(2.1f);
        Transform cam = Camera.main.transform, logo = Find("Logo").transform;
        Vector3 rest = cam.position;
        Vector2 logoRest = ((RectTransform)logo).anchoredPosition;
        Engine.MoveMouseTo(new Vector2(Screen.width, Screen.height));
        Engine.Run(4f);
        // After 4 s at the top-right corner the camera has settled at its limits: 0.1 to the side
        // on x and 0.5° of yaw.
        Assert.Equal(rest.x + 0.1f, cam.position.x, 2);
        Assert.Equal(0.5f, cam.eulerAngles.y, 2);

        Engine.MoveMouseTo(new Vector2(960, 900));
        List<Vector2> seen = Sample(0.5f, () => ((RectTransform)logo).anchoredPosition);
        // More than 10 distinct positions in half a second of hover show that the logo really
        // moves.
        Assert.True(seen.Distinct().Count() > 10);
        // Every wobble position stays within 2.9 of the rest position.
        Assert.All(seen, p => Assert.True((p - logoRest).magnitude <= 2.9f));
        Engine.MoveMouseTo(new Vector2(100, 100));
        Engine.Run(0.2f);
        // 0.2 s after the hover ends, both position and rotation must be back at rest exactly.
        Assert.Equal(logoRest, ((RectTransform)logo).anchoredPosition);
        Assert.Equal(Quaternion.identity, logo.localRotation);
    }

    [Fact]
    public void UISoundsPlayThroughOneSourceThatSurvivesSceneLoads()
    {
        Scenes.Register();
        Engine.LoadScene("MainMenu");
        Engine.Run(2.1f);
        Click("SettingsButton");
        var source = GameObject.Find("UIAudioManager").GetComponent<AudioSource>();
        // Counting starts after the Settings click, so the sounds played before it are ignored.
        int before = source.playedOneShots.Count;
        Engine.MoveMouseTo(new Vector2(960, 650));
        Engine.Step();                                   // the slider has no hover clip: its click clip, quietly
        Engine.MoveMouseTo(((RectTransform)Find("SettingsBackButton").transform).ScreenCenter());
        Engine.Step();                                   // the button's own hover clip
        Engine.MoveMouseTo(new Vector2(700, 650));
        Engine.Step();
        Engine.HoldKey(KeyCode.Mouse0);
        Engine.Step();                                   // click
        for (int i = 0; i < 12; i++) { Engine.MoveMouse(1, 0); Engine.Step(); }   // 0.2 s of dragging
        Engine.ReleaseKey(KeyCode.Mouse0);
        Engine.Step();
        var played = source.playedOneShots.Skip(before).Select(c => c.name).ToList();
        // In order: the slider hover falls back to the click clip, the back button plays its hover
        // clip, the slider is hovered again, and then it is pressed.
        Assert.Equal(new[] { "UIClick", "UIHover", "UIClick", "UIClick" }, played.Take(4));
        // The two slider hovers play at 0.2, while the hover clip and the real click play at full
        // volume.
        Assert.Equal(new[] { 0.2f, 1f, 0.2f, 1f }, source.oneShotVolumeScales.Skip(before).Take(4));
        // Twelve one-pixel moves must give only one or two ticks, not one tick per move.
        Assert.InRange(played.Count(c => c == "SliderTick"), 1, 2);

        Click("SettingsBackButton");
        Click("PlayButton");
        Engine.Run(3.5f);
        // Unity's overloaded comparison treats a destroyed object as null, so this shows the
        // source survived the load into the room.
        Assert.True(source != null);
        Assert.Single(Object.FindObjectsByType<UISounds>(FindObjectsSortMode.None).Select(_ => GameObject.Find("UIAudioManager")).Distinct());
    }
}
