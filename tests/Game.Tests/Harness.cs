using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a fresh engine stand-in; helpers build the plain objects a scene would hold.</summary>
public abstract class GameTest : IDisposable
{
    protected GameTest() => Fresh();

    /// <summary>A fresh engine and game, as at process start.</summary>
    protected static void Fresh()
    {
        Engine.Reset();
        Engine.LogWriter = null;
        // The game's statics (singletons, once-per-run flags) all start at their defaults, as in a fresh run.
        foreach (Type t in typeof(PlayerState).Assembly.GetTypes())
            foreach (var f in t.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
    }
    public void Dispose() => Engine.Reset();

    // ---------- the player's hands on the start's scenes ----------
    protected static GameObject Find(string name) => GameObject.Find(name);
    protected static void Click(string name) => Engine.ClickUI(Find(name));
    protected static void Key(KeyCode key) { Engine.PressKey(key); Engine.Step(); Engine.Step(); }
    protected static string Subtitle => Find("SubtitleText")?.GetComponent<TMPro.TextMeshProUGUI>().text;

    /// <summary>Runs the start with these input lines and its preferences in a file; returns what it printed.</summary>
    protected static string RunStart(string prefsFile, params string[] lines)
    {
        var output = new System.IO.StringWriter();
        System.IO.TextReader stdin = System.Console.In; System.IO.TextWriter stdout = System.Console.Out;
        System.Console.SetIn(new System.IO.StringReader(string.Join("\n", lines)));
        System.Console.SetOut(output);
        try { Program.Main(new[] { prefsFile }); }
        finally { System.Console.SetIn(stdin); System.Console.SetOut(stdout); }
        return output.ToString();
    }

    /// <summary>Loads the start's room and plays through the intro until the player stands up and has control.</summary>
    protected static void ToRoom()
    {
        Scenes.Register();
        Engine.LoadScene("SampleScene");
        Engine.Step();
        Assert.True(Engine.RunUntil(() => Find("StandUpButton") != null && Find("StandUpGroup").GetComponent<CanvasGroup>().alpha == 1f, 60));
        Click("StandUpButton");
        Assert.True(Engine.RunUntil(() => !PauseMenuManager.Instance.isIntroRunning, 30));
    }

    protected static T Add<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    /// <summary>A screen-space canvas with an event system, as the scenes have.</summary>
    protected static Transform Canvas()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var canvas = new GameObject("Canvas", typeof(RectTransform));
        canvas.AddComponent<Canvas>();
        canvas.transform.position = new Vector3(960, 540, 0);
        return canvas.transform;
    }

    /// <summary>A UI button at a screen point under the canvas.</summary>
    protected static Button UIButton(string name, Transform canvas, float x, float y, Action onClick = null)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(canvas, false);
        go.AddComponent<Image>();
        go.transform.position = new Vector3(x, y, 0);
        var b = go.AddComponent<Button>();
        if (onClick != null) b.onClick.AddListener(() => onClick());
        return b;
    }

    protected static TMPro.TextMeshProUGUI UIText(string name, Transform canvas)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(canvas, false);
        var t = go.AddComponent<TMPro.TextMeshProUGUI>();
        t.raycastTarget = false;
        return t;
    }
}
