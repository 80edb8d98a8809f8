/*
 * xUnit tests that drive the game's start through the inherited GameTest helpers and check what
 * players see. Some tests load a scene, step or run the engine and then click named objects, press
 * keys and assert on scene objects, PlayerPrefs, the audio mixer, `Time.timeScale` and the cursor
 * lock. Others pass a prefs file and a script of commands to RunStart and search the text it
 * returns. PickUpKey is shared setup for the two tests that end the game at the door.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

/// <summary>The jobs of the start, on the example's scenes, driven by keys and clicks.</summary>
public class StartTests : GameTest
{
    /// <summary>
    /// xUnit makes a new instance for every test, so the scenes are registered again before each
    /// one.
    /// </summary>
    public StartTests() { Scenes.Register(); }

    /// <summary>
    /// Aims at the key and picks it up, aims at the exit door, and then clicks the item in the
    /// opened inventory. It leaves the inventory open with the item clicked, so the caller either
    /// closes the inventory and clicks the door, or presses UseButton.
    /// </summary>
    static void PickUpKey()
    {
        Program.Aim(Find("Key"));
        Engine.Click();
        Assert.True(InventoryManager.Instance.HasItem("Klic_WC"));
        // The door is aimed at before the inventory opens, because the caller's later click goes
        // to whatever is aimed at.
        Program.Aim(Find("ExitDoor"));
        Key(KeyCode.I);
        Engine.Run(0.5f);
        Click("Klic_WC");
    }

    [Fact]
    public void MainMenuFadesInOpensItsPanelsAndPlayLoadsTheRoomKeepingVolumes()
    {
        Engine.LoadScene("MainMenu");
        Engine.Step();
        // After one step the fade image is still almost opaque. After 2.1 more seconds it has been
        // removed.
        Assert.True(Find("FadeImage").GetComponent<Image>().color.a > 0.9f);
        Engine.Run(2.1f);
        Assert.Null(Find("FadeImage"));

        Click("SettingsButton");
        Assert.NotNull(Find("SettingsPanel"));
        Assert.Null(Find("MainButtons"));
        // An open settings panel stops game time, and Escape closes the panel and sets the time
        // scale back to 1.
        Assert.Equal(0f, Time.timeScale);
        Key(KeyCode.Escape);
        Assert.Null(Find("SettingsPanel"));
        Assert.Equal(1f, Time.timeScale);
        Click("HowToPlayButton");
        Click("HowToPlayBackButton");
        Click("AboutButton");
        AudioSource music = Find("MenuMusic").GetComponent<AudioSource>();
        VideoPlayer trailer = Find("Trailer").GetComponent<VideoPlayer>();
        // Clicking the trailer toggles it. While it plays, the menu music is stopped and the play
        // icon is hidden.
        Click("Trailer");
        Engine.Run(1f);
        Assert.True(trailer.isPlaying);
        Assert.False(music.isPlaying);
        Assert.Null(Find("PlayIcon"));
        Click("Trailer");
        Assert.False(trailer.isPlaying);
        Assert.NotNull(Find("PlayIcon"));
        Click("ItchioButton");
        // The button opens a URL through Engine, which records exactly one.
        Assert.Single(Engine.OpenedUrls);
        Key(KeyCode.Escape);
        Assert.Null(Find("AboutPanel"));
        Assert.True(music.isPlaying);
        Click("QuitButton");
        Assert.True(Engine.QuitRequested);

        // Both values are stored before Play so the test can check which keys survive loading the
        // room.
        PlayerPrefs.SetFloat("musicVol", 0.3f);
        PlayerPrefs.SetInt("Progress", 1);
        Click("PlayButton");
        Engine.Run(1f);
        // The comparison rounds to one decimal, so the music volume one second into the transition
        // must lie between 0.35 and 0.45.
        Assert.Equal(0.4f, music.volume, 1);
        Engine.Run(2.1f);
        Assert.Equal("SampleScene", SceneManager.GetActiveScene().name);
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("musicVol"));
        Assert.Equal(0.75f, PlayerPrefs.GetFloat("sfxVol"));
        // Starting a game removes Progress but keeps both volume keys.
        Assert.False(PlayerPrefs.HasKey("Progress"));
    }

    [Fact]
    public void SettingsSlidersSetTheMixerAndAreKeptForTheNextRunOfTheStart()
    {
        string prefs = System.IO.Path.GetTempFileName();
        // The music slider spans x 660..1260, so x 810 is (810−660)/600 = 0.25, which gives
        // 20·log10(0.25) ≈ −12.0 dB. The sfx slider at x 960 is 0.5, which gives ≈ −6.0 dB.
        string first = RunStart(prefs, "wait 2", "click SettingsButton", "mouse 810 650", "click", "mouse 960 550", "click", "click FullscreenToggle", "show");
        Assert.Contains("mixer musicVol -12.0 dB, sfxVol -6.0 dB; saved musicVol 0.25, sfxVol 0.50; fullScreen False", first);

        Object.FindAnyObjectByType<SettingsManager>().mainMixer.SetFloat("musicVol", 0f);   // the mixer asset starts a new run at its default
        Fresh();
        // Because the mixer was reset to 0 dB, the second run only shows −12 dB if the saved 0.25
        // is read from the prefs file and applied again.
        string second = RunStart(prefs, "wait 2", "click SettingsButton", "show");
        Assert.Contains("mixer musicVol -12.0 dB, sfxVol -6.0 dB", second);
        Assert.Contains("MusicSlider(0.25), SfxSlider(0.50)", second);
        // The temporary prefs file is removed once both runs have been checked.
        System.IO.File.Delete(prefs);
    }

    [Fact]
    public void TheTvSwitchesItsPictureSoundAndLightOffAndOnAsShowTells()
    {
        // The 45-second wait covers the intro until the stand-up button appears. Splitting on ">
        // show" makes shows[0] the text before the first show, and shows[1..3] the output after
        // each of the three show commands.
        string[] shows = RunStart(System.IO.Path.GetTempFileName(), "wait 2", "click PlayButton", "wait 45", "click StandUpButton", "wait 8",
            "walk TV", "show", "click", "show", "click", "show").Split("> show");
        Assert.Contains("looking at TV", shows[1]);
        // The first and third outputs (TV on) and the second (TV off, below) bracket the two
        // clicks.
        foreach (string on in new[] { shows[1], shows[3] }) Assert.Matches("lights TVLight 1.50.*; playing TV TVMuffled vol 0.50, .*TV video", on);
        Assert.DoesNotContain("TVLight", shows[2]);
        Assert.DoesNotContain("TV TVMuffled", shows[2]);
        Assert.DoesNotContain("TV video", shows[2]);
    }

    [Fact]
    public void IntroRunsByItselfAndStandingUpHandsControlToThePlayer()
    {
        Engine.LoadScene("SampleScene");
        Engine.Step();
        Camera cam = Camera.main;
        // The intro starts with the camera at the sofa view and the screen fully black.
        Assert.Equal(Find("SofaViewStart").transform.position, cam.transform.position);
        Assert.Equal(1f, Find("BlackScreen").GetComponent<CanvasGroup>().alpha);
        Assert.True(Find("TV").GetComponent<AudioSource>().isPlaying);
        Assert.True(Find("TV").GetComponent<AudioSource>().time < 1f);   // the news from its start
        // RunUntil returns whether the condition became true within the given number of seconds.
        Assert.True(Engine.RunUntil(() => Find("IntroImage").GetComponent<CanvasGroup>().alpha == 1f, 5));
        Assert.True(Engine.RunUntil(() => Find("BlackScreenText").GetComponent<TextMeshProUGUI>().text == "Nobody else wanted this case.", 25));
        Assert.True(Engine.RunUntil(() => Subtitle == "The news again. Still no word about the missing man.", 10));
        Assert.True(Engine.RunUntil(() => Find("StandUpButton") != null && Find("StandUpGroup").GetComponent<CanvasGroup>().alpha == 1f, 20));
        // During the intro the cursor is free and movement is disabled, so only the UI can be
        // used.
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.False(PlayerMovement.Instance.enabled);

        Click("StandUpButton");
        Assert.True(Engine.RunUntil(() => Subtitle == "Enough waiting. Time to look around.", 5));
        // After standing up the camera sits within 5 cm of the player's head.
        Assert.True(Vector3.Distance(Find("Head").transform.position, cam.transform.position) < 0.05f);
        Assert.True(Engine.RunUntil(() => !PauseMenuManager.Instance.isIntroRunning, 10));
        Assert.True(Find("Player").GetComponent<PlayerInteract>().enabled);
        Assert.NotNull(Find("CrosshairDot"));
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Engine.HoldKey(KeyCode.D);
        Engine.Run(1f);
        // Holding D for one second must leave the player at x 2.5, rounded to one decimal.
        Assert.Equal(2.5f, Find("Player").transform.position.x, 1);
    }

    [Fact]
    public void PauseMenuStopsTimeOpensItsPanelsSetsTheVolumesResumesAndGoesToTheMainMenu()
    {
        ToRoom();
        Key(KeyCode.Escape);
        // Escape pauses the game, stopping time and freeing the cursor. Escape in a subpanel
        // returns to the pause buttons.
        Assert.True(PauseMenuManager.Instance.isPaused);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Click("PauseHowToPlayButton");
        Assert.NotNull(Find("PauseHowToPlayPanel"));
        Key(KeyCode.Escape);
        Assert.NotNull(Find("PauseButtons"));
        Click("PauseSettingsButton");
        Engine.ClickAt(new Vector2(810, 650));   // a quarter along the music slider (660..1260)
        AudioMixer mixer = Object.FindAnyObjectByType<SettingsManager>().mainMixer;
        Assert.True(mixer.GetFloat("musicVol", out float music));
        // 0.25 on the slider gives 20·log10(0.25) = −12.04 dB in the mixer.
        Assert.Equal(-12.04f, music, 1);
        Assert.Equal(0.25f, PlayerPrefs.GetFloat("musicVol"), 2);
        Click("PauseSettingsBackButton");
        Key(KeyCode.Escape);
        Assert.False(PauseMenuManager.Instance.isPaused);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        // With the pause menu shown, Escape resumes just as ResumeButton does.
        Assert.Null(Find("PauseMenu"));

        Key(KeyCode.Escape);
        Click("ResumeButton");
        Assert.Equal(1f, Time.timeScale);
        Key(KeyCode.Escape);
        Click("MainMenuButton");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Engine.Run(2.1f);
        Click("SettingsButton");
        // A volume set in the pause menu is still on the main menu's slider, because both use the
        // saved musicVol.
        Assert.Equal(0.25f, Find("MusicSlider").GetComponent<Slider>().value, 2);
    }

    [Fact]
    public void LockedDoorThenKeyFromTheInventoryEndsTheGameAndReturnGoesBack()
    {
        ToRoom();
        // SetCipherDecoded is the only achievement set in this test.
        AchievementManager.Instance.SetCipherDecoded();
        Program.Aim(Find("ExitDoor"));
        Engine.Click();
        // Clicking the door without the key only shows the locked subtitle.
        Assert.True(Engine.RunUntil(() => Subtitle == "The door is locked.", 2));
        PickUpKey();
        Key(KeyCode.I);
        Engine.Click();   // PlayerInteract's click on the door with the key selected
        // Using the key on the door uses it up and starts the ending.
        Assert.False(InventoryManager.Instance.HasItem("Klic_WC"));
        Assert.True(Engine.RunUntil(() => Find("EndText").GetComponent<TextMeshProUGUI>().alpha == 1f, 5));
        Assert.True(Engine.RunUntil(() => Find("EndButtons").GetComponent<CanvasGroup>().interactable, 30));
        for (int i = 1; i <= 5; i++) Assert.NotNull(Find("Row" + i));
        // Of the five achievement rows, only the fourth shows a check.
        Assert.Equal(new[] { false, false, false, true, false }, new[] { 1, 2, 3, 4, 5 }.Select(i => Find("Check" + i) != null));

        Engine.MoveMouseTo(new Vector2(960, 540));
        Click("ReturnButton");
        // ReturnButton hands control back, with movement on and interaction off.
        Assert.True(Engine.RunUntil(() => PlayerMovement.Instance.enabled && !PlayerState.IsInteracting, 5));
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void KeyCarriedWithUseAndDroppedOnTheDoorKeepsThePlayerFrozenUntilEnd()
    {
        ToRoom();
        PickUpKey();
        Click("UseButton");
        Engine.MoveMouseTo(new Vector2(960, 540));
        Engine.Step();
        Engine.Click();   // drops the carried key on the door under the mouse
        Assert.True(Object.FindAnyObjectByType<DemoEndManager>().IsEnding());
        Engine.HoldKey(KeyCode.W);
        Engine.Run(1f);
        Engine.ReleaseKey(KeyCode.W);
        // Holding W while the ending runs leaves the player at (0, 1, 0).
        Assert.Equal(Vector3.zero, Find("Player").transform.position - new Vector3(0, 1, 0));
        Assert.False(PlayerMovement.Instance.enabled);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);

        Assert.True(Engine.RunUntil(() => Find("EndButtons").GetComponent<CanvasGroup>().interactable, 30));
        Assert.False(PlayerMovement.Instance.enabled);
        Click("EndGameButton");
        // EndGameButton goes back to the main menu.
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 15));
        Assert.False(PlayerState.IsInteracting);   // a new game starts with interaction free
    }
}
