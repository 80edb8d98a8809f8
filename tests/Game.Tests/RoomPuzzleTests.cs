using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoomPuzzleTests : GameTest
{
    TextMeshProUGUI subtitle;

    public RoomPuzzleTests() { PlayerState.IsInteracting = false; }

    static Camera Cam()
    {
        var cam = Add<Camera>("Camera");
        cam.gameObject.tag = "MainCamera";
        return cam;
    }

    /// <summary>A 3D object with a box collider at a world point (a tag for PlayerInteract if given).</summary>
    static T Prop<T>(string name, Vector3 pos, string tag = null) where T : Component
    {
        var go = new GameObject(name);
        go.transform.position = pos;
        go.AddComponent<BoxCollider>();
        if (tag != null) go.tag = tag;
        return go.AddComponent<T>();
    }

    void Mono(Transform canvas)
    {
        var m = Add<MonologueManager>("Monologue");
        subtitle = m.subtitleText = UIText("Subtitle", canvas);
    }

    bool Says(string line) => Engine.RunUntil(() => subtitle.text == line, 10f);

    [Fact]
    public void CipherNoteTakesTheSecretAndRemembersTheTypedText()
    {
        GameObject ui = null; CipherMinigame game = null; AchievementManager ach = null;
        Engine.Build(() =>
        {
            Transform canvas = Canvas();
            Cam();
            ach = Add<AchievementManager>("Achievements");
            ui = new GameObject("CipherUI", typeof(RectTransform));
            ui.transform.SetParent(canvas, false);
            game = ui.AddComponent<CipherMinigame>();
            game.secretMessage = "HI YOU";
            game.hiddenInput = Add<TMP_InputField>("HiddenInput", ui.transform);
            game.hiddenInput.lineType = TMP_InputField.LineType.MultiLineNewline;
            game.visibleText = UIText("Shown", ui.transform);
            Prop<CipherNoteInteract>("Note", new Vector3(0, 0, 2)).cipherNoteUI = ui;
        });
        Cursor.lockState = CursorLockMode.Locked;
        Engine.Step();
        Assert.False(ui.activeSelf);

        Engine.Click();
        Assert.True(ui.activeSelf);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Engine.TypeText("hi yx");
        Engine.Step();
        Assert.Equal("H I    Y <color=#FF0000>X</color> _ ", game.visibleText.text);

        Engine.TypeText("\b");
        Engine.PressKey(KeyCode.Return);
        Engine.Step();
        Engine.TypeText("ou");
        Engine.Step();
        Assert.Equal("H I    Y O U ", game.visibleText.text);
        Assert.True(ach.cipherDecoded);

        Engine.PressKey(KeyCode.Escape);
        Engine.Step();
        Assert.False(ui.activeSelf);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        game.visibleText.text = "";
        Engine.Click();
        Assert.Equal("hiyou", PlayerPrefs.GetString("CipherSavedText"));
        Assert.Equal("H I    Y O U ", game.visibleText.text);
    }
}
