using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a fresh engine stand-in and plays the start's scenes with the player's hands.</summary>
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
    /// <summary>Walks up to an object in the room and clicks it with the crosshair.</summary>
    protected static void Use(string name) { Program.Walk(Find(name)); Engine.Click(); }
    /// <summary>Clicks an object in the room where the main camera shows it (the cursor free).</summary>
    protected static void ClickInRoom(string name) => Engine.ClickAt(Camera.main.WorldToScreenPoint(Find(name).transform.position));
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
}
