/*
 * Runs the main menu: it fades in from black, switches between the button panel and the settings,
 * how-to-play and about sub-panels, plays the trailer, and fades out before loading the game
 * scene. The three isXOpen flags record which sub-panel is open, and Escape in Update closes it
 * through the matching Close method. Background music and the trailer take turns, so playing one
 * pauses the other. The fade routines and WaitForSeconds run on scaled time, so they only advance
 * while Time.timeScale is above zero.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.EventSystems;

public class MainMenuManager : MonoBehaviour
{
    /// <summary>
    /// Only the first instance to wake up is stored here; a later one is neither stored nor
    /// destroyed.
    /// </summary>
    public static MainMenuManager Instance;

    [Header("UI Nastavení")]
    public GameObject mainButtonsPanel;
    public GameObject settingsGroup;
    public GameObject howToPlayGroup;
    public GameObject aboutGameGroup;

    [Header("Video Trailer")]
    public VideoPlayer trailerVideoPlayer;
    public GameObject playButtonIcon;

    [Header("Přechod do hry (Fade)")]
    // Odkaz na černou krytku
    public Image fadeImage;
    [Header("Nastavení Scén")]
    public string gameSceneName = "SampleScene";
    public float fadeDuration = 2f;
    public float waitBeforeLoad = 1f;

    [Header("Audio - Hudba")]
    public AudioSource backgroundMusic;
    /// <summary>
    /// Captured in Start so the fade-out can lerp the music from its starting volume down to zero.
    /// </summary>
    private float startMusicVolume;

    [HideInInspector] public bool isSettingsOpen = false;
    [HideInInspector] public bool isHowToPlayOpen = false;
    [HideInInspector] public bool isAboutGameOpen = false;

    /// <summary>
    /// Set once StartGameRoutine begins and never cleared, so the scene change can only be
    /// triggered once.
    /// </summary>
    private bool isLoading = false;

    void Awake()
    {
        if (Instance == null) Instance = this;
    }

    void Start()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        // The menu opens unfrozen whatever timeScale was left at before, because OpenSettings sets
        // it to 0.
        Time.timeScale = 1f;

        if (backgroundMusic != null) startMusicVolume = backgroundMusic.volume;

        if (mainButtonsPanel != null) mainButtonsPanel.SetActive(true);
        if (settingsGroup != null) settingsGroup.SetActive(false);
        if (howToPlayGroup != null) howToPlayGroup.SetActive(false);
        if (aboutGameGroup != null) aboutGameGroup.SetActive(false);

        // Když video dojede ke konci, zavolá se OnTrailerEnd
        if (trailerVideoPlayer != null)
        {
            trailerVideoPlayer.Stop();
            // The trailer is stopped so it does not start on its own, and this handler rewinds it
            // when it ends.
            trailerVideoPlayer.loopPointReached += OnTrailerEnd;
        }

        // --- SPUŠTĚNÍ ÚVODNÍHO ROZTMÍVÁNÍ (Fade In) ---
        if (fadeImage != null)
        {
            fadeImage.gameObject.SetActive(true);
            fadeImage.color = Color.black;
            // The opaque panel catches clicks so no button can be pressed until FadeInRoutine
            // clears it.
            fadeImage.raycastTarget = true;
            StartCoroutine(FadeInRoutine());
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Each press closes one panel, checking settings first, then how-to-play, then about.
            if (isSettingsOpen) CloseSettings();
            else if (isHowToPlayOpen) CloseHowToPlay();
            else if (isAboutGameOpen) CloseAboutGame();
        }
    }

    // --- KOROUTINA PRO NÁJEZD DO MENU (Rozednívání) ---
    IEnumerator FadeInRoutine()
    {
        float timer = 0f;
        while (timer < fadeDuration)
        {
            timer += Time.deltaTime;
            // With fadeDuration 2, after 0.5 s the alpha is 1 − 0.25 = 0.75. If fadeDuration is 0
            // or less, the loop is skipped and the panel is cleared at once.
            float newAlpha = 1f - (timer / fadeDuration);

            if (fadeImage != null)
            {
                fadeImage.color = new Color(0f, 0f, 0f, newAlpha);
            }

            yield return null;
        }

        // Zvýšení průhlednosti na 0 nestačí, blokovaly by kliknutí na tlačítka v UI!
        if (fadeImage != null)
        {
            fadeImage.color = new Color(0f, 0f, 0f, 0f);
            fadeImage.raycastTarget = false; // První vypnutí: nepřijímá kliknutí
            fadeImage.gameObject.SetActive(false); // Druhé vypnutí: Fyzicky deaktivuje UI
        }
    }

    public void PlayGame()
    {
        // Stops repeated clicks from starting a second load coroutine.
        if (isLoading) return;
        StartCoroutine(StartGameRoutine());
    }

    IEnumerator StartGameRoutine()
    {
        isLoading = true;
        // Resets timeScale because the fade and WaitForSeconds use scaled time and would stall at
        // 0.
        Time.timeScale = 1f;

        // --- ZÁCHRANA NASTAVENÍ HLASITOSTI ---
        float savedMusicVol = PlayerPrefs.GetFloat("musicVol", 0.75f);
        // Falls back to 0.75 when a key is missing, the same default SettingsManager uses.
        float savedSfxVol = PlayerPrefs.GetFloat("sfxVol", 0.75f);

        // Smažeme uložená data pro nový začátek hry.
        PlayerPrefs.DeleteAll();

        // A tyhle dvě naši hlasitosti si uložíme zpátky, aby se neztratily.
        PlayerPrefs.SetFloat("musicVol", savedMusicVol);
        PlayerPrefs.SetFloat("sfxVol", savedSfxVol);

        // Writes out the wiped prefs with the two volume keys restored before the scene changes.
        PlayerPrefs.Save();

        if (trailerVideoPlayer != null) trailerVideoPlayer.Stop();

        if (fadeImage != null)
        {
            fadeImage.gameObject.SetActive(true);
            fadeImage.raycastTarget = true;

            float timer = 0f;
            while (timer < fadeDuration)
            {
                timer += Time.deltaTime;
                float progress = timer / fadeDuration;

                fadeImage.color = new Color(0f, 0f, 0f, progress);

                if (backgroundMusic != null)
                {
                    // Mathf.Lerp clamps its t, so a progress past 1 on the last frame still gives
                    // 0. With a start volume of 0.8, half-way through the fade the volume is 0.4.
                    backgroundMusic.volume = Mathf.Lerp(startMusicVolume, 0f, progress);
                }
                yield return null;
            }
            // Sets exact final values, since the last loop step can leave the alpha above 1. If
            // fadeImage is missing, the music is not faded at all.
            fadeImage.color = Color.black;
            if (backgroundMusic != null) backgroundMusic.volume = 0f;
        }

        yield return new WaitForSeconds(waitBeforeLoad);
        SceneManager.LoadScene(gameSceneName);
    }

    public void OpenSettings()
    {
        isSettingsOpen = true;
        if (mainButtonsPanel != null) mainButtonsPanel.SetActive(false);
        if (settingsGroup != null) settingsGroup.SetActive(true);
        // Freezes everything driven by scaled time, including FadeInRoutine, until CloseSettings
        // sets the scale back to 1.
        Time.timeScale = 0f;
    }

    public void CloseSettings()
    {
        isSettingsOpen = false;
        if (settingsGroup != null) settingsGroup.SetActive(false);
        if (mainButtonsPanel != null) mainButtonsPanel.SetActive(true);
        Time.timeScale = 1f;

        // Clears the selected button so it does not stay highlighted when the main panel returns.
        if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(null);
    }

    public void OpenHowToPlay()
    {
        isHowToPlayOpen = true;
        if (mainButtonsPanel != null) mainButtonsPanel.SetActive(false);
        if (howToPlayGroup != null) howToPlayGroup.SetActive(true);
    }

    public void CloseHowToPlay()
    {
        isHowToPlayOpen = false;
        if (howToPlayGroup != null) howToPlayGroup.SetActive(false);
        if (mainButtonsPanel != null) mainButtonsPanel.SetActive(true);

        if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(null);
    }

    public void OpenAboutGame()
    {
        isAboutGameOpen = true;
        if (mainButtonsPanel != null) mainButtonsPanel.SetActive(false);
        if (aboutGameGroup != null) aboutGameGroup.SetActive(true);

        // The icon is shown because the trailer starts out paused; ToggleTrailerPlayback hides it
        // while the trailer is playing.
        if (playButtonIcon != null) playButtonIcon.SetActive(true);
        if (trailerVideoPlayer != null) trailerVideoPlayer.Pause();
    }

    public void CloseAboutGame()
    {
        isAboutGameOpen = false;
        if (aboutGameGroup != null) aboutGameGroup.SetActive(false);
        if (mainButtonsPanel != null) mainButtonsPanel.SetActive(true);
        if (trailerVideoPlayer != null) trailerVideoPlayer.Pause();

        // Brings back the music in case ToggleTrailerPlayback paused it while the trailer was
        // playing.
        if (backgroundMusic != null) backgroundMusic.UnPause();

        if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(null);
    }

    public void ToggleTrailerPlayback()
    {
        if (trailerVideoPlayer != null)
        {
            // Music and trailer never play together, and the icon is visible exactly when the
            // trailer is paused.
            if (trailerVideoPlayer.isPlaying)
            {
                trailerVideoPlayer.Pause();
                if (backgroundMusic != null) backgroundMusic.UnPause();
                if (playButtonIcon != null) playButtonIcon.SetActive(true);
            }
            else
            {
                trailerVideoPlayer.Play();
                if (backgroundMusic != null) backgroundMusic.Pause();
                if (playButtonIcon != null) playButtonIcon.SetActive(false);
            }
        }
    }

    void OnTrailerEnd(VideoPlayer vp)
    {
        vp.Pause();
        // Rewinds to the start so the next toggle plays the trailer from the beginning.
        vp.time = 0;
        if (backgroundMusic != null) backgroundMusic.UnPause();
        if (playButtonIcon != null) playButtonIcon.SetActive(true);
    }

    public void OpenInstagram() => Application.OpenURL("https://www.instagram.com/game_artist_/");
    public void OpenItchio() => Application.OpenURL("https://gameartist.example//");
    public void OpenSoundDesigner() => Application.OpenURL("https://youtube.com/playlist?list=EXAMPLE_PLAYLIST_ID/");
    public void OpenSoundInstagram() => Application.OpenURL("https://www.instagram.com/sound_designer_example/");

    public void QuitGame()
    {
        Application.Quit();
    }
}
