using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EffectsTests : GameTest
{
    static Image UIImage(string name, Transform canvas, float x, float y)
    {
        var img = Add<Image>(name, canvas);
        img.transform.position = new Vector3(x, y, 0);
        return img;
    }

    /// <summary>Steps frames for the given seconds and returns what the probe read after each.</summary>
    static List<T> Sample<T>(float seconds, System.Func<T> probe)
    {
        var values = new List<T>();
        for (int i = 0; i < Mathf.CeilToInt(seconds * 60f); i++) { Engine.Step(); values.Add(probe()); }
        return values;
    }

    [Fact]
    public void FlickeringLightDipsAndReturnsToFullBrightness()
    {
        Random.InitState(1);
        Light lamp = null;
        Engine.Build(() => { lamp = Add<Light>("Lamp"); lamp.gameObject.AddComponent<FlickeringLight>(); });
        List<float> seen = Sample(10f, () => lamp.intensity).Skip(60).ToList();
        Assert.All(seen, v => Assert.InRange(v, 0.8f, 1.5f));
        Assert.True(seen.Max() > 1.49f && seen.Min() < 1.4f);
    }

    [Fact]
    public void PoliceLightsBlinkEachLightOnAndOff()
    {
        Random.InitState(2);
        var lights = new List<GameObject>();
        Engine.Build(() =>
        {
            var police = Add<PoliceLights>("Police");
            for (int i = 0; i < 4; i++) lights.Add(new GameObject("Light" + i));
            police.redLights = lights.Take(2).ToList();
            police.blueLights = lights.Skip(2).ToList();
        });
        List<bool[]> states = Sample(2f, () => lights.Select(l => l.activeSelf).ToArray());
        Assert.All(states[0], Assert.False);   // all start dark until their random delay
        for (int i = 0; i < 4; i++)
        {
            Assert.Contains(states, s => s[i]);
            Assert.True(Enumerable.Range(1, states.Count - 1).Count(k => states[k][i] != states[k - 1][i]) >= 6);
        }
    }

    [Fact]
    public void CinematicCameraShakeSwaysAroundTheStartRotation()
    {
        Transform cam = null;
        Engine.Build(() =>
        {
            cam = Add<Camera>("Cam").transform;
            cam.localEulerAngles = new Vector3(10, 20, 0);
            cam.gameObject.AddComponent<CinematicCameraShake>();
        });
        List<Quaternion> seen = Sample(3f, () => cam.localRotation);
        Quaternion start = Quaternion.Euler(10, 20, 0);
        Assert.All(seen, q => Assert.True(Quaternion.Angle(q, start) <= 1.6f));
        Assert.True(seen.Max(q => Quaternion.Angle(q, start)) > 0.1f);
        Assert.NotEqual(seen[10], seen[100]);
    }

    [Fact]
    public void DollyZoomBacksAwayWhileKeepingTheTargetFramed()
    {
        Camera cam = null;
        Engine.Build(() =>
        {
            var target = new GameObject("TV").transform;
            target.position = new Vector3(0, 0, 5);
            cam = Add<Camera>("Cam");
            cam.gameObject.AddComponent<DollyZoom>().target = target;
        });
        Engine.Run(4f);
        float distance = 5f - cam.transform.position.z;
        Assert.True(distance > 8f);
        Assert.True(cam.fieldOfView < 40f);
        Assert.Equal(5f * Mathf.Tan(30f * Mathf.Deg2Rad), distance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad), 3);
    }

    [Fact]
    public void SceneFadeInFadesTheBlackPanelOutThenHidesIt()
    {
        Image panel = null;
        Engine.Build(() =>
        {
            panel = UIImage("Black", Canvas(), 960, 540);
            panel.gameObject.SetActive(false);
            Add<SceneFadeIn>("Fader").blackPanel = panel;
        });
        Engine.Run(1f);
        Assert.True(panel.gameObject.activeSelf);
        Assert.InRange(panel.color.a, 0.45f, 0.55f);
        Engine.Run(1.1f);
        Assert.False(panel.gameObject.activeSelf);
    }

    [Fact]
    public void MenuCameraParallaxFollowsTheMouse()
    {
        Transform cam = null;
        Engine.Build(() => { cam = Add<Camera>("Cam").transform; cam.position = new Vector3(1, 2, 3); cam.gameObject.AddComponent<MenuCameraParallax>(); });
        Engine.Step();
        Engine.MoveMouseTo(new Vector2(Screen.width, Screen.height));
        Engine.Run(4f);
        Assert.Equal(1.1f, cam.position.x, 2);
        Assert.Equal(2.1f, cam.position.y, 2);
        Assert.Equal(0.5f, cam.eulerAngles.y, 2);
        Assert.Equal(359.5f, cam.eulerAngles.x, 2);
    }

    [Fact]
    public void LogoHoverShakeWobblesOnHoverAndSettlesOnExit()
    {
        RectTransform logo = null;
        Engine.Build(() => { logo = (RectTransform)UIImage("Logo", Canvas(), 500, 500).transform; logo.gameObject.AddComponent<LogoHoverShake>(); });
        Vector2 rest = logo.anchoredPosition;
        Engine.MoveMouseTo(new Vector2(500, 500));
        List<Vector2> seen = Sample(0.5f, () => logo.anchoredPosition);
        Assert.True(seen.Distinct().Count() > 10);
        Assert.All(seen, p => Assert.True((p - rest).magnitude <= 2.9f));
        Assert.NotEqual(Quaternion.identity, logo.localRotation);
        Engine.MoveMouseTo(new Vector2(100, 100));
        Engine.Run(0.2f);
        Assert.Equal(rest, logo.anchoredPosition);
        Assert.Equal(Quaternion.identity, logo.localRotation);
    }

    [Fact]
    public void UIPulseOutlinePulsesOnlyTheAlpha()
    {
        UnityEngine.UI.Outline outline = null;
        Engine.Build(() =>
        {
            var pulse = Add<UIPulseOutline>("Button");
            outline = pulse.GetComponent<UnityEngine.UI.Outline>();
            outline.effectColor = Color.red;
        });
        List<Color> seen = Sample(1.6f, () => outline.effectColor);
        Assert.InRange(seen.Min(c => c.a), 0.1f, 0.11f);
        Assert.InRange(seen.Max(c => c.a), 0.99f, 1f);
        Assert.All(seen, c => Assert.Equal((1f, 0f, 0f), (c.r, c.g, c.b)));
    }

    [Fact]
    public void InspectTiltTiltsTowardTheCursorAndResetsOnEnable()
    {
        Transform photo = null;
        Engine.Build(() => { photo = new GameObject("Photo").transform; photo.gameObject.AddComponent<InspectTiltEffect>(); });
        Engine.MoveMouseTo(new Vector2(Screen.width * 0.75f, Screen.height));
        Engine.Run(2f);
        Quaternion tilted = photo.localRotation;
        Assert.True(Quaternion.Angle(tilted, Quaternion.Euler(-10, 5, 0)) < 0.1f);
        photo.gameObject.SetActive(false);
        photo.gameObject.SetActive(true);
        Assert.Equal(Quaternion.identity, photo.localRotation);
    }

    [Fact]
    public void HoverHighlightOutlinesTheObjectUnderTheMouse()
    {
        Outline outline = null;
        Engine.Build(() =>
        {
            Add<Camera>("Cam").tag = "MainCamera";
            var box = Add<BoxCollider>("Clue");
            box.transform.position = new Vector3(0, 0, 3);
            outline = box.gameObject.AddComponent<HoverHighlight>().GetComponent<Outline>();
        });
        Engine.MoveMouseTo(new Vector2(10, 10));
        Engine.Step();
        Assert.False(outline.enabled);
        Engine.MoveMouseTo(new Vector2(Screen.width / 2f, Screen.height / 2f));
        Engine.Step();
        Assert.True(outline.enabled);
        Engine.MoveMouseTo(new Vector2(10, 10));
        Engine.Step();
        Assert.False(outline.enabled);
    }

    [Fact]
    public void PhotoHoverOutlineShowsItsOutlineWhilePointedAt()
    {
        Image icon = null;
        Engine.Build(() => { icon = UIImage("Icon", Canvas(), 300, 300); icon.gameObject.AddComponent<PhotoHoverOutline>(); });
        Engine.Step();
        var outline = icon.GetComponent<UnityEngine.UI.Outline>();
        Assert.False(outline.enabled);
        Assert.Equal(new Vector2(3, -3), outline.effectDistance);
        Engine.MoveMouseTo(new Vector2(300, 300));
        Engine.Step();
        Assert.True(outline.enabled);
        Engine.MoveMouseTo(new Vector2(800, 800));
        Engine.Step();
        Assert.False(outline.enabled);
    }

    [Fact]
    public void TypewriterTypesTheInspectorTextAfterStartTypingEvenWhilePaused()
    {
        TextMeshProUGUI text = null; TypewriterEffect typer = null;
        Engine.Build(() =>
        {
            text = UIText("Story", Canvas());
            text.text = "Byla noc.";
            typer = text.gameObject.AddComponent<TypewriterEffect>();
        });
        Engine.Run(0.5f);
        Assert.Equal("", text.text);
        Time.timeScale = 0f;
        typer.StartTyping();
        Engine.Run(0.2f);
        Assert.InRange(text.text.Length, 2, 5);
        Assert.StartsWith(text.text, "Byla noc.");
        Engine.Run(1f);
        Assert.Equal("Byla noc.", text.text);
    }

    [Fact]
    public void ZpomalovacSlowsItsAnimator()
    {
        Animator animator = null;
        Engine.Build(() => { animator = Add<Animator>("Postava"); animator.gameObject.AddComponent<Zpomalovac>(); });
        Engine.Step();
        Assert.Equal(0.3f, animator.speed);
    }

    [Fact]
    public void UISoundsPlayThroughOneSourceThatSurvivesSceneLoads()
    {
        var hover = AudioClip.Create("Hover", 100, 1, 1000, false);
        var click = AudioClip.Create("Click", 100, 1, 1000, false);
        var drag = AudioClip.Create("Drag", 100, 1, 1000, false);
        Engine.RegisterScene("Menu", () =>
        {
            Transform canvas = Canvas();
            foreach (var x in new[] { 300f, 700f })
            {
                var sounds = UIImage("Control" + x, canvas, x, 300).gameObject.AddComponent<UISounds>();
                (sounds.clickSound, sounds.dragSound, sounds.hoverSound) = (click, drag, x > 500 ? hover : null);
            }
        });
        Engine.LoadScene("Menu");
        Engine.Step();
        var source = GameObject.Find("UIAudioManager").GetComponent<AudioSource>();
        Engine.MoveMouseTo(new Vector2(300, 300));
        Engine.Step();                                   // click clip, quietly, as the hover sound
        Engine.MoveMouseTo(new Vector2(700, 300));
        Engine.Step();                                   // its own hover clip
        Engine.HoldKey(KeyCode.Mouse0);
        Engine.Step();                                   // click
        for (int i = 0; i < 12; i++) { Engine.MoveMouse(1, 0); Engine.Step(); }   // 0.2 s of dragging
        Engine.ReleaseKey(KeyCode.Mouse0);
        Engine.Step();
        Assert.Equal(new[] { click, hover, click, drag }, source.playedOneShots.Take(4));
        Assert.Equal(new[] { 0.2f, 1f, 1f }, source.oneShotVolumeScales.Take(3));
        Assert.InRange(source.playedOneShots.Count(c => c == drag), 1, 2);

        Engine.LoadScene("Menu");
        Engine.Step();
        Assert.Single(Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None));
        Assert.True(source != null);
        Engine.MoveMouseTo(new Vector2(300, 300));
        Engine.Step();
        Assert.Equal(click, source.playedOneShots.Last());
    }
}
