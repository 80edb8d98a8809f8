/*
 * Runs a one-time timed cutscene. It scrolls a web page to a fixed offset, waits, then over
 * totalDuration zooms the camera, darkens the UI and post-process vignettes, fades to black in the
 * last four seconds and ducks background audio while dramatic music plays. Text lines and two
 * video clips run in parallel coroutines started at the same moment as the main loop, each on its
 * own fixed timers. After a closing line and pauses, FadeBackToReality blends everything back, and
 * EndCutscene sets every value to its resting state. The static revelationPlayed flag, set as the
 * sequence begins and read by MonitorInteract, stops it from running twice.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using System.Collections;
using TMPro;

public class RevelationController : MonoBehaviour
{
    /// <summary>
    /// Static, so the flag is shared across instances. Each Start resets it to false so a newly
    /// started instance can play the cutscene again.
    /// </summary>
    public static bool revelationPlayed = false;

    [Header("Reference")]
    public Camera playerCamera;
    public Volume postProcessVolume;

    [Header("Web Scroll")]
    public RectTransform webContentTransform;
    public float targetScrollY = -500f;

    [Header("UI & Video")]
    public Canvas cutsceneCanvas;
    public RawImage videoOverlay;
    public Image uiVignette;
    public Image fullBlackScreen;
    public VideoPlayer videoPlayer;
    public VideoClip clipMirror;
    public VideoClip clipNews;

    [Header("Audio (Nové)")]
    [Tooltip("Sem dej AudioSource s dramatickou hudbou.")]
    public AudioSource dramaticMusic;
    [Tooltip("Sem přetáhni vše (déšť, PC...), co má během odhalení ztichnout.")]
    public AudioSource[] backgroundAudios;
    [Range(0f, 1f)]
    [Tooltip("Na jakou hlasitost spadne pozadí (0 = úplné ticho).")]
    public float duckedVolume = 0.05f;

    [Header("Nastavení cutscény")]
    public float totalDuration = 20f;
    public float zoomFOV = 40f;

    private float originalFOV;
    /// <summary>
    /// Index-matched to backgroundAudios. A slot whose source was null when Start ran stays 0.
    /// </summary>
    private float[] originalBgVolumes;
    private float originalDramaticVolume;
    /// <summary>
    /// The Vignette override from the volume profile, or null if the profile has none. Its
    /// intensity runs from 0.3 to 1 during the cutscene and back to 0.3 afterwards.
    /// </summary>
    private Vignette ppVignette;

    void Start()
    {
        revelationPlayed = false;

        if (cutsceneCanvas != null) cutsceneCanvas.gameObject.SetActive(false);
        if (uiVignette != null) uiVignette.color = new Color(0, 0, 0, 0);
        if (videoOverlay != null) videoOverlay.color = new Color(1, 1, 1, 0);
        if (fullBlackScreen != null) fullBlackScreen.color = new Color(0, 0, 0, 0);

        if (postProcessVolume != null && postProcessVolume.profile != null)
            postProcessVolume.profile.TryGet(out ppVignette);

        // Uložíme si původní hlasitosti pro pozadí
        if (backgroundAudios != null)
        {
            originalBgVolumes = new float[backgroundAudios.Length];
            for (int i = 0; i < backgroundAudios.Length; i++)
            {
                if (backgroundAudios[i] != null) originalBgVolumes[i] = backgroundAudios[i].volume;
            }
        }

        if (dramaticMusic != null) originalDramaticVolume = dramaticMusic.volume;
    }

    public void StartRevelation()
    {
        if (revelationPlayed) return;
        StartCoroutine(MainCutsceneSequence());
    }

    private IEnumerator MainCutsceneSequence()
    {
        // Set before the first yield, so the flag is already true when StartRevelation returns,
        // and a second call in the same frame is refused.
        revelationPlayed = true; 

        // 1. OKAMŽITÝ SCROLL NA ZPRÁVU
        if (webContentTransform != null)
        {
            Vector2 pos = webContentTransform.anchoredPosition;
            pos.y = targetScrollY;
            webContentTransform.anchoredPosition = pos;
        }

        yield return new WaitForSeconds(1.2f); // Pauza na prečtení zpráv

        // Captured after the 1.2 s pause, so the fade back and EndCutscene return to the field of
        // view the camera had at this point.
        originalFOV = playerCamera.fieldOfView;

        // 2. SPUŠTĚNÍ UDÁLOSTÍ NA HERNÍ ÚROVNI (Hudba začíná hrát, ale Vignette ještě nevidíme)
        if (dramaticMusic != null)
        {
            dramaticMusic.volume = originalDramaticVolume; 
            dramaticMusic.Play();
        }
        
        if (cutsceneCanvas != null) cutsceneCanvas.gameObject.SetActive(true);

        // Neither coroutine is awaited. Text lines appear 0, 4, 8 and 13 s after this point and
        // the first video starts at 4 s, while with the default 20 s the closing line below comes
        // at about 20 s.
        StartCoroutine(TextTimeline());
        StartCoroutine(VideoTimeline());

        // 3. HLAVNÍ PROSTŘIHOVÁ SMYČKA (Najednou se ztmaví obraz a ztlumí se zvuky)
        float timer = 0f;
        while (timer < totalDuration)
        {
            timer += Time.deltaTime;
            float progress = timer / totalDuration;

            playerCamera.fieldOfView = Mathf.Lerp(originalFOV, zoomFOV, progress);

            // Vizuální tma (ovládá ji RevelationController, ne hudba)
            if (uiVignette != null)
            {
                // Two-phase ramp: the first fifth of the cutscene rises to 0.85, the rest creeps
                // to 1. Progress 0.1 gives 0.425, and 0.6 gives 0.85 + 0.15 × 0.5 = 0.925.
                float vAlpha = (progress < 0.2f) ? Mathf.Lerp(0f, 0.85f, progress / 0.2f) : Mathf.Lerp(0.85f, 1f, (progress - 0.2f) / 0.8f);
                uiVignette.color = new Color(0, 0, 0, vAlpha);
            }

            if (ppVignette != null)
            {
                // Same shape, but starting from 0.3, so progress 0.1 gives 0.575.
                float ppIntensity = (progress < 0.2f) ? Mathf.Lerp(0.3f, 0.85f, progress / 0.2f) : Mathf.Lerp(0.85f, 1f, (progress - 0.2f) / 0.8f);
                ppVignette.intensity.value = ppIntensity;
            }

            if (fullBlackScreen != null)
            {
                // The black overlay fills linearly over the last four seconds. With totalDuration
                // 20 it starts at 16 s and is half black at 18 s. Below 4 s the start is negative,
                // so the overlay is already partly black on the first frame; the clamp keeps alpha
                // within 0 to 1.
                float blackoutOvrTime = totalDuration - 4f;
                if (timer >= blackoutOvrTime)
                {
                    float bAlpha = (timer - blackoutOvrTime) / 4f;
                    fullBlackScreen.color = new Color(0, 0, 0, Mathf.Clamp01(bAlpha));
                }
            }

            // Zvuková REŽIE (Duckování pozadí)
            if (backgroundAudios != null)
            {
                for (int i = 0; i < backgroundAudios.Length; i++)
                {
                    if (backgroundAudios[i] != null)
                    {
                        // Plynule zeslabuje jásání a dešť V TOM SAMÉM MOMENTĚ, kdy se ztmaví svět
                        backgroundAudios[i].volume = Mathf.Lerp(originalBgVolumes[i], duckedVolume, progress);
                    }
                }
            }

            yield return null;
        }

        // 4. ZÁVĚREČNÁ PUNCHLINE V TEMNOTĚ
        ShowLine("I need to find out who is behind this.");
        // Together these waits give 6.5 s of near silence on a black screen before anything
        // returns.
        yield return new WaitForSeconds(4f); // Čas na přečtení poslední věty

        yield return new WaitForSeconds(2.5f); // Pauza po přečtení v úplném tichu

        // 5. PLYNULÝ NÁVRAT K REALITĚ
        yield return StartCoroutine(FadeBackToReality(0.5f));

        // Runs only after the fade has finished. It rewrites the final values, hides the canvas
        // (which lets MonitorInteract accept Escape again), restores the saved volumes and records
        // the achievement.
        EndCutscene();
    }

    private IEnumerator FadeBackToReality(float duration)
    {
        float t = 0f;
        
        // These two are cleared at once rather than faded, because the black screen left fully
        // opaque by the main loop still covers them.
        if (uiVignette != null) uiVignette.color = new Color(0, 0, 0, 0);
        if (videoOverlay != null) videoOverlay.color = new Color(1, 1, 1, 0);

        while (t < 1f)
        {
            // Dividing by duration makes t reach 1 after duration seconds; 0.5 takes half a
            // second.
            t += Time.deltaTime / duration;
            
            playerCamera.fieldOfView = Mathf.Lerp(zoomFOV, originalFOV, t);

            if (ppVignette != null) ppVignette.intensity.value = Mathf.Lerp(1f, 0.3f, t);
            if (fullBlackScreen != null) fullBlackScreen.color = new Color(0, 0, 0, Mathf.Lerp(1f, 0f, t));

            // Plynule pouštíme pozadí nahlas zpět do reality
            if (backgroundAudios != null)
            {
                for (int i = 0; i < backgroundAudios.Length; i++)
                {
                    if (backgroundAudios[i] != null)
                    {
                        backgroundAudios[i].volume = Mathf.Lerp(duckedVolume, originalBgVolumes[i], t);
                    }
                }
            }

            // Hlasitost dramatické hudby padá k nule
            if (dramaticMusic != null) dramaticMusic.volume = Mathf.Lerp(originalDramaticVolume, 0f, t);
            
            yield return null;
        }

        // Po úplném odeznění hudby ji vypneme nadobro
        if (dramaticMusic != null) dramaticMusic.Stop();
    }

    private IEnumerator TextTimeline()
    {
        ShowLine("My tattoo... it's missing in this photo.");
        yield return new WaitForSeconds(4f); 

        ShowLine("That must mean...");
        yield return new WaitForSeconds(4f);

        ShowLine("This body... it isn't mine.");
        yield return new WaitForSeconds(5f); 

        ShowLine("I think I'm only at the start of this mystery.");
    }

    private IEnumerator VideoTimeline()
    {
        // The first video starts 4 s in, at the same moment as the second text line.
        yield return new WaitForSeconds(4f); 

        yield return StartCoroutine(PlayVideoSequence(clipMirror));
        yield return new WaitForSeconds(1f); 
        yield return StartCoroutine(PlayVideoSequence(clipNews));
    }

    private IEnumerator PlayVideoSequence(VideoClip clip)
    {
        if (clip == null || videoPlayer == null) yield break;

        // Stopping first makes the new clip play from its start.
        videoPlayer.Stop();
        videoPlayer.clip = clip;
        videoPlayer.Play();

        float t = 0f;
        while (t < 1f)
        {
            t += Time.deltaTime;
            if (videoOverlay != null) videoOverlay.color = new Color(1, 1, 1, t);
            yield return null;
        }

        // A 1 s fade-in, a wait of length − 2 s and a 1 s fade-out add up to roughly the clip
        // length, so a 10 s clip is fully opaque for about 8 s. Clips of 2 s or less skip the
        // wait.
        float playbackTime = (float)clip.length - 2f; 
        if (playbackTime > 0) yield return new WaitForSeconds(playbackTime);

        t = 0f;
        while (t < 1f)
        {
            t += Time.deltaTime;
            if (videoOverlay != null) videoOverlay.color = new Color(1, 1, 1, 1f - t);
            yield return null;
        }
    }

    private void ShowLine(string text)
    {
        if (MonologueManager.Instance != null) MonologueManager.Instance.ShowMonologue(text);
    }

    private void EndCutscene()
    {
        playerCamera.fieldOfView = originalFOV;
        // 0.3 matches the value the main loop starts from and the fade ends on.
        if (ppVignette != null) ppVignette.intensity.value = 0.3f; 

        if (uiVignette != null) uiVignette.color = new Color(0, 0, 0, 0);
        if (fullBlackScreen != null) fullBlackScreen.color = new Color(0, 0, 0, 0);
        if (videoOverlay != null) videoOverlay.color = new Color(1, 1, 1, 0);
        
        if (cutsceneCanvas != null) cutsceneCanvas.gameObject.SetActive(false);

        // Vrátíme pozadí zvuky nahlas
        if (backgroundAudios != null)
        {
            for (int i = 0; i < backgroundAudios.Length; i++)
            {
                if (backgroundAudios[i] != null) backgroundAudios[i].volume = originalBgVolumes[i];
            }
        }

        if (AchievementManager.Instance != null)
        {
            AchievementManager.Instance.SetBodyTruthDiscovered();
        }
    }
}
