/*
 * Runs a scripted opening with player control locked: an intro image and several texts fade over a
 * black screen, then the camera drifts between two points while TV monologues play and the screen
 * clears, and finally the scene blurs and a stand-up button appears. Start launches PlayIntro, the
 * TV sound fade and WaitForAudioAndSwap side by side. The flags startCameraDrift and isIntroActive
 * gate the drift done in LateUpdate. A click runs TransitionSequence, which moves the camera to
 * the player's head behind a black fade, restores movement and look, and enables interaction only
 * after the post-intro monologues finish.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using System.Collections.Generic;

public class IntroManager : MonoBehaviour
{
    // --- 1. NASTAVENÍ ZVUKŮ ---
    [Header("Audio - TV (Fade In)")]
    public float tvAudioStartDelay = 5.0f;
    public float tvAudioFadeDuration = 4.0f;
    [Range(0f, 1f)]
    public float tvMaxVolume = 0.5f;
    [Header("Audio - Hudba")]
    public AudioSource backgroundMusic;
    [Header("Audio - Déšť")]
    public AudioSource rainAudioSource;
    public float rainFadeDuration = 4.0f;
    [Range(0f, 1f)]
    public float rainMaxVolume = 0.8f;


    // --- 2. KOMPONENTY ---
    [Header("Komponenty Hráče")]
    public Camera mainCamera;
    public Transform playerHeadPosition;
    public PlayerMovement playerMovement;
    public MonoBehaviour mouseLookScript;
    public PlayerInteract playerInteractScript;

    [Header("Kamera - Intro")]
    public Transform cameraStartPoint;
    public Transform cameraEndPoint;
    /// <summary>
    /// Seconds for the camera to travel from cameraStartPoint to cameraEndPoint once drift starts;
    /// after that the camera rests on the end point until the stand-up transition.
    /// </summary>
    public float cameraDriftDuration = 30.0f;
    [Header("TV & Efekty")]
    public TVInteract tvScript;
    public Volume introAtmosphereVolume;
    public Volume buttonBlurVolume;

    [Header("UI Komponenty")]
    public CanvasGroup blackScreen;
    public TextMeshProUGUI blackScreenText;
    public Button standUpButton;
    public CanvasGroup buttonCanvasGroup;
    public GameObject crosshairUI;

    // --- 4. SCÉNÁŘ ---
    [Header("Úvodní Obrázek")]
    public CanvasGroup introImageCanvas;
    public float imageFadeInDuration = 2.0f;
    public float imageDisplayTime = 4.0f;
    public float imageFadeOutDuration = 2.0f;

    [Tooltip("Výchozí velikost obrázku (např. 0.95 = trochu zmenšený)")]
    public float imageStartScale = 0.95f;
    [Tooltip("Konečná velikost obrázku (např. 1.05 = trochu zvětšený)")]
    public float imageEndScale = 1.05f;
    [Header("Scénář - Úvod (Před TV)")]
    [TextArea(2, 5)]
    public List<string> openingTexts;
    /// <summary>
    /// Hold time for each opening text once fully visible; the fade in and fade out take about one
    /// second each regardless of this value, so with 3 s each text occupies roughly 5.5 s including
    /// the 0.5 s gap.
    /// </summary>
    public float textDisplayTime = 3.0f;
    [TextArea(2, 5)]
    public List<string> tvMonologues;
    [Header("Scénář - Po Vstání (Start Hry)")]
    [TextArea(2, 5)]
    public List<string> postIntroMonologues;

    [Header("Časování a Přechody")]
    public float fadeDuration = 4.0f;
    public float blurStartDelay = 2.0f;
    public float blurInDuration = 1.0f;
    /// <summary>
    /// Used twice in TransitionSequence, once for fading to black while the camera moves to the
    /// head and once for fading back in.
    /// </summary>
    public float blackFadeDuration = 1.2f;

    /// <summary>
    /// Accumulated drift time; it is never reset, so the drift plays once.
    /// </summary>
    private float driftTimer = 0f;
    private bool startCameraDrift = false;
    /// <summary>
    /// Cleared at the start of TransitionSequence so LateUpdate stops overwriting the camera pose
    /// that the transition animates.
    /// </summary>
    private bool isIntroActive = true;
    /// <summary>
    /// Makes OnStandUpClicked start the transition only on the first click.
    /// </summary>
    private bool hasClickedStandUp;

    void Start()
    {
        // PrepareScene must run first so the camera, audio volumes and black screen are in their
        // starting state before any coroutine reads or animates them.
        PrepareScene();
        StartCoroutine(PlayIntro());
        StartCoroutine(AudioFadeInRoutine());
        StartCoroutine(WaitForAudioAndSwap());
    }

    /// <summary>
    /// Runs after Update each frame, so while drifting the pose set here is the one rendered.
    /// </summary>
    void LateUpdate()
    {
        if (isIntroActive == true)
        {
            if (startCameraDrift == true)
            {
                driftTimer = driftTimer + Time.deltaTime;
                float rawT = Mathf.Clamp01(driftTimer / cameraDriftDuration);
                // Smoothstep easing: rawT 0.25 gives 0.0625 × 2.5 = 0.15625 and rawT 0.5 gives
                // 0.5, so motion starts and ends slowly; Clamp01 keeps the camera on the end point
                // once driftTimer passes cameraDriftDuration.
                float smoothT = rawT * rawT * (3f - 2f * rawT);
                mainCamera.transform.position = Vector3.Lerp(cameraStartPoint.position, cameraEndPoint.position, smoothT);
                mainCamera.transform.rotation = Quaternion.Lerp(cameraStartPoint.rotation, cameraEndPoint.rotation, smoothT);
            }
        }
    }

    void PrepareScene()
    {
        // Time scale is set to normal because the WaitForSeconds waits and deltaTime-driven fades
        // in this class run on scaled time and would stall at zero.
        Time.timeScale = 1f;

        if (playerMovement != null)
        {
            playerMovement.enabled = false;
        }
        if (mouseLookScript != null)
        {
            mouseLookScript.enabled = false;
        }
        if (playerInteractScript != null)
        {
            playerInteractScript.enabled = false;
        }

        // Nastavení úvodní pozice kamery
        mainCamera.transform.position = cameraStartPoint.position;
        mainCamera.transform.rotation = cameraStartPoint.rotation;

        // Nastavení TV na "tichý prázdný šum"
        if (tvScript != null)
        {
            if (tvScript.tvAudioSource != null)
            {
                tvScript.tvAudioSource.volume = 0f;
            }
            // The TV is switched on with its source muted; AudioFadeInRoutine later raises the
            // volume.
            tvScript.TurnOn();
        }

        // Nastavíme zvuk deště na 0 a spustíme ho (zatím neslyšitelně)
        if (rainAudioSource != null)
        {
            rainAudioSource.volume = 0f;
            if (rainAudioSource.isPlaying == false)
            {
                // Rain plays from the start at zero volume, so RainFadeInRoutine only has to
                // change the volume when the player stands up.
                rainAudioSource.Play();
            }
        }


        // Černá obrazovka přes celé plátno
        if (blackScreen != null)
        {
            blackScreen.alpha = 1f;
            // While opaque the black screen blocks raycasts, so clicks do not reach UI behind it.
            blackScreen.blocksRaycasts = true;
        }

        // Příprava obrázku na začátek (schován + zmenšený)
        if (introImageCanvas != null)
        {
            introImageCanvas.alpha = 0f;
            introImageCanvas.gameObject.SetActive(true); // Musí být aktivní pro spuštění Corutiny
            // Scale starts at imageStartScale so ScaleImageRoutine grows it from the same value.
            introImageCanvas.transform.localScale = new Vector3(imageStartScale, imageStartScale, imageStartScale);
        }

        // Schování ovládacích prvků
        if (standUpButton != null)
        {
            standUpButton.gameObject.SetActive(false);
        }
        if (buttonCanvasGroup != null)
        {
            buttonCanvasGroup.alpha = 0f;
            buttonCanvasGroup.interactable = false;
            buttonCanvasGroup.blocksRaycasts = false;
        }

        // Zapnutí efektů
        if (introAtmosphereVolume != null)
        {
            introAtmosphereVolume.gameObject.SetActive(true);
            introAtmosphereVolume.weight = 1f;
        }
        if (buttonBlurVolume != null)
        {
            buttonBlurVolume.gameObject.SetActive(true);
            // The blur volume is active but at weight 0 so PlayIntro can fade it in by weight
            // alone.
            buttonBlurVolume.weight = 0f;
        }

        if (crosshairUI != null)
        {
            crosshairUI.SetActive(false);
        }
        // The cursor stays locked and hidden until the stand-up button appears.
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    // ROUTINA: Pozvolné zesílení zvuku TV
    IEnumerator AudioFadeInRoutine()
    {
        // 1. Počkáme zadanou dobu (např. 5 sekund) v tichu
        yield return new WaitForSeconds(tvAudioStartDelay);

        if (tvScript != null && tvScript.tvAudioSource != null)
        {
            float t = 0f;

            // 2. Pozvolně (v průběhu 4 sekund) zpřístupníme TV šum zvukaři
            while (t < 1f)
            {
                // t grows by deltaTime / tvAudioFadeDuration per frame, about 0.004 at 60 fps with
                // 4 s; Lerp clamps t, so the frame that pushes t past 1 already writes
                // tvMaxVolume.
                t = t + (Time.deltaTime / tvAudioFadeDuration);
                tvScript.tvAudioSource.volume = Mathf.Lerp(0f, tvMaxVolume, t);
                yield return null;
            }

            // Pojistka, aby na konci cílil volume plně na cílovou hlasitost
            tvScript.tvAudioSource.volume = tvMaxVolume;
        }
    }

    // ROUTINA: Pozvolné zesílení zvuku deště
    IEnumerator RainFadeInRoutine()
    {
        // Started only from TransitionSequence; the source is null-checked every frame, so the
        // loop keeps counting even if the reference becomes null.
        float t = 0f;

        // Pozvolné zesílení deště (tvorba stísněné atmosféry)
        while (t < 1f)
        {
            t = t + (Time.deltaTime / rainFadeDuration);
            if (rainAudioSource != null)
            {
                rainAudioSource.volume = Mathf.Lerp(0f, rainMaxVolume, t);
            }
            yield return null;
        }

        if (rainAudioSource != null)
        {
            rainAudioSource.volume = rainMaxVolume;
        }
    }

    // ROUTINA: Násilné vyhození ze TV, jakmile zvuk doběhne do konce
    IEnumerator WaitForAudioAndSwap()
    {
        // Without a TV clip the routine ends at once, and the gameplay switch then happens only
        // through TransitionSequence.
        if (tvScript != null && tvScript.tvAudioSource != null && tvScript.tvAudioSource.clip != null)
        {
            // Celková délka do doběhnutí zvuku (5s čekání + délka mp3 souboru)
            float totalWaitTime = tvAudioStartDelay + tvScript.tvAudioSource.clip.length;

            // Example: with a 5 s delay and a 60 s clip the switch is called 65 s after Start, in
            // parallel with PlayIntro and independent of the stand-up button, so
            // TransitionSequence may call it before or after this does.
            yield return new WaitForSeconds(totalWaitTime);

            // TENTO ÚDAJ JE AUTORITA! Jakmile je hotovo, bez ohledu na textáky/obrázky teleportujeme.
            tvScript.SwitchToGameplayMode();
        }
    }

    /// <summary>
    /// Scales a transform uniformly from start to end over duration seconds, with a final
    /// assignment landing exactly on end; with the defaults PlayIntro grows the image from 0.95 to
    /// 1.05 over 2 + 4 + 2 = 8 s.
    /// </summary>
    IEnumerator ScaleImageRoutine(Transform imgTransform, float start, float end, float duration)
    {
        float t = 0f;
        while (t < 1f)
        {
            t = t + (Time.deltaTime / duration);
            float currentScale = Mathf.Lerp(start, end, t);
            imgTransform.localScale = new Vector3(currentScale, currentScale, currentScale);
            yield return null;
        }
        imgTransform.localScale = new Vector3(end, end, end);
    }

    IEnumerator PlayIntro()
    {
        // Počkáme na konec prvního snímku, aby byla scéna načtena a namapovaná
        yield return new WaitForEndOfFrame();

        // 1. FÁZE: Úvodní obrázek (Fade In -> Výdrž -> Fade Out)
        if (introImageCanvas != null)
        {
            // Spustíme pomalý růst obrázku paralelně s fadingem
            float totalDuration = imageFadeInDuration + imageDisplayTime + imageFadeOutDuration;
            // Started rather than yielded, so scaling and the alpha fades below advance in the
            // same frames.
            StartCoroutine(ScaleImageRoutine(introImageCanvas.transform, imageStartScale, imageEndScale, totalDuration));

            // Objev se
            float imgT = 0f;
            while (imgT < 1f)
            {
                imgT = imgT + (Time.deltaTime / imageFadeInDuration);
                introImageCanvas.alpha = Mathf.Lerp(0f, 1f, imgT);
                yield return null;
            }
            introImageCanvas.alpha = 1f;

            // Výdrž na plátně
            yield return new WaitForSeconds(imageDisplayTime);

            // Pozvolné schování
            imgT = 0f;
            while (imgT < 1f)
            {
                imgT = imgT + (Time.deltaTime / imageFadeOutDuration);
                introImageCanvas.alpha = Mathf.Lerp(1f, 0f, imgT);
                yield return null;
            }
            introImageCanvas.alpha = 0f;

            // An extra second of black after the image is gone, before the texts begin.
            yield return new WaitForSeconds(1.0f);
        }

        // 2. FÁZE: Monology na černé obrazovce před TV
        foreach (string text in openingTexts)
        {
            if (blackScreenText != null)
            {
                blackScreenText.text = text;
            }

            float textAlpha = 0f;
            while (textAlpha < 1f)
            {
                // Alpha rises by deltaTime alone, so each text fades in over about one second
                // whatever the other timings are.
                textAlpha = textAlpha + Time.deltaTime;
                if (blackScreenText)
                {
                    blackScreenText.alpha = textAlpha;
                }
                yield return null;
            }

            yield return new WaitForSeconds(textDisplayTime);

            // textAlpha starts slightly above 1 here, so the fade-out can take a frame longer than the
            // fade-in and may end with a small negative alpha.
            while (textAlpha > 0f)
            {
                textAlpha = textAlpha - Time.deltaTime;
                if (blackScreenText)
                {
                    blackScreenText.alpha = textAlpha;
                }
                yield return null;
            }

            if (blackScreenText)
            {
                // Empties the field for the 0.5 s pause between texts.
                blackScreenText.text = "";
            }
            yield return new WaitForSeconds(0.5f);
        }

        // 3. FÁZE: Tajemný rozjezd kamery + Spuštění monologů
        startCameraDrift = true;
        if (MonologueManager.Instance != null)
        {
            foreach (string text in tvMonologues)
            {
                // TV monologues are queued as instructions, which selects the instruction
                // background in MonologueManager; a line identical to one already queued or
                // playing is dropped there.
                MonologueManager.Instance.ShowMonologue(text, true);
            }
        }

        // Pozvolné zmizení černé obrazovky (Fade Out)
        float fadeT = 0f;
        while (fadeT < 1f)
        {
            // The black screen fades from 1 to 0 over fadeDuration while the camera already drifts
            // behind it.
            fadeT = fadeT + (Time.deltaTime / fadeDuration);
            if (blackScreen != null)
            {
                blackScreen.alpha = Mathf.Lerp(1f, 0f, fadeT);
            }
            yield return null;
        }

        if (blackScreen != null)
        {
            // Once transparent, the black screen stops catching clicks so the stand-up button can
            // receive them.
            blackScreen.blocksRaycasts = false;
        }

        // Počkáme, až doběhnou dialogy
        if (MonologueManager.Instance != null)
        {
            // IsBusy stays true while a message is shown or any remain queued, so this waits for
            // every TV monologue.
            while (MonologueManager.Instance.IsBusy())
            {
                yield return null;
            }
        }

        yield return new WaitForSeconds(blurStartDelay);

        // 4. FÁZE: Rozmazání scény a odemčení tlačítka
        if (standUpButton != null)
        {
            standUpButton.gameObject.SetActive(true);
        }
        if (buttonCanvasGroup != null)
        {
            buttonCanvasGroup.interactable = true;
            buttonCanvasGroup.blocksRaycasts = true;
        }

        // Listeners added from code are cleared first so OnStandUpClicked is the only one
        // registered this way.
        standUpButton.onClick.RemoveAllListeners();
        standUpButton.onClick.AddListener(OnStandUpClicked);

        // The cursor is freed because the button needs a pointer; TransitionSequence locks it
        // again.
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        if (EventSystem.current != null)
        {
            // Clears any selected UI object and has the event system refresh its input modules
            // before the button is used.
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.UpdateModules();
        }

        float timer = 0f;
        while (timer < 1f)
        {
            // Blur weight and button alpha share one timer, so the button appears as the scene
            // blurs; with blurInDuration 1 s both reach 0.5 after half a second.
            timer = timer + (Time.deltaTime / blurInDuration);

            if (buttonBlurVolume != null)
            {
                buttonBlurVolume.weight = Mathf.Lerp(0f, 1f, timer);
            }
            if (buttonCanvasGroup != null)
            {
                buttonCanvasGroup.alpha = Mathf.Lerp(0f, 1f, timer);
            }
            yield return null;
        }

        if (buttonBlurVolume != null)
        {
            buttonBlurVolume.weight = 1f;
        }
        if (buttonCanvasGroup != null)
        {
            buttonCanvasGroup.alpha = 1f;
        }
    }

    void OnStandUpClicked()
    {
        if (hasClickedStandUp == true)
        {
            return;
        }
        hasClickedStandUp = true;
        // The transition runs as a coroutine so the click handler returns at once.
        StartCoroutine(TransitionSequence());
    }

    IEnumerator TransitionSequence()
    {
        if (standUpButton != null)
        {
            // The button is made non-interactable and hidden at once so no further clicks land
            // during the fade.
            standUpButton.interactable = false;
        }

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        isIntroActive = false;

        if (standUpButton != null)
        {
            standUpButton.gameObject.SetActive(false);
        }

        if (buttonCanvasGroup != null)
        {
            buttonCanvasGroup.alpha = 0f;
            buttonCanvasGroup.blocksRaycasts = false;
        }

        // ZAČÁTEK DEŠTĚ (Tichý stísněný start ve hře)
        if (rainAudioSource != null)
        {
            // Rain fades in alongside the rest of the transition and is not awaited.
            StartCoroutine(RainFadeInRoutine());
        }

        // Ztmavení k daní pro skok (To je teleportační závoj, je ok, že zůstává dole)
        if (blackScreen != null)
        {
            // The black screen is reactivated and blocks input again before it fades in over the
            // camera move.
            blackScreen.gameObject.SetActive(true);
            blackScreen.blocksRaycasts = true;
        }

        // The start pose is wherever the drift left the camera, so the move begins from there; the
        // head pose is read once, so head movement during the fade is not followed.
        Vector3 camSitPos = mainCamera.transform.position;
        Quaternion camSitRot = mainCamera.transform.rotation;
        Vector3 camStandPos = playerHeadPosition.position;
        Quaternion camStandRot = playerHeadPosition.rotation;

        float t = 0f;
        while (t < 1f)
        {
            t = t + (Time.deltaTime / blackFadeDuration);
            if (blackScreen != null)
            {
                blackScreen.alpha = Mathf.Lerp(0f, 1f, t);
            }

            // Position and rotation move in step with the black fade; with blackFadeDuration 1.2 s
            // the camera is halfway to the head when the screen is half black, and since Slerp
            // clamps t the last frame lands on the head pose.
            mainCamera.transform.position = Vector3.Lerp(camSitPos, camStandPos, t);
            mainCamera.transform.rotation = Quaternion.Slerp(camSitRot, camStandRot, t);
            yield return null;
        }

        if (blackScreen != null)
        {
            blackScreen.alpha = 1f;
        }

        if (introAtmosphereVolume != null)
        {
            // Both post-processing volumes are zeroed and deactivated while the screen is fully
            // black, so the change is not seen.
            introAtmosphereVolume.weight = 0f;
            introAtmosphereVolume.gameObject.SetActive(false);
        }
        if (buttonBlurVolume != null)
        {
            buttonBlurVolume.weight = 0f;
            buttonBlurVolume.gameObject.SetActive(false);
        }

        // Parenting to the head with zero local offset makes the camera follow the player from now
        // on, replacing the world pose set by the loop above.
        mainCamera.transform.SetParent(playerHeadPosition);
        mainCamera.transform.localPosition = Vector3.zero;
        mainCamera.transform.localRotation = Quaternion.identity;

        if (playerMovement != null)
        {
            playerMovement.enabled = true;
        }
        if (mouseLookScript != null)
        {
            mouseLookScript.enabled = true;
        }
        if (playerInteractScript != null)
        {
            // Interaction and crosshair stay off here and are turned on only after the post-intro
            // monologues finish.
            playerInteractScript.enabled = false;
        }
        if (crosshairUI != null)
        {
            crosshairUI.SetActive(false);
        }

        // ZABEZPEČENO: Vypnutí obrazovky TV pro ostré cestování mezi scénami
        if (tvScript != null)
        {
            // Called whether or not WaitForAudioAndSwap has already called it.
            tvScript.SwitchToGameplayMode();
        }

        // Half a second of black before the music starts and the screen fades back in.
        yield return new WaitForSeconds(0.5f);

        if (backgroundMusic != null)
        {
            backgroundMusic.Play();
        }

        t = 0f;
        while (t < 1f)
        {
            t = t + (Time.deltaTime / blackFadeDuration);
            if (blackScreen != null)
            {
                blackScreen.alpha = Mathf.Lerp(1f, 0f, t);
            }
            yield return null;
        }

        if (blackScreen != null)
        {
            blackScreen.blocksRaycasts = false;
            // Deactivated after the fade so the overlay is gone during gameplay.
            blackScreen.gameObject.SetActive(false);
        }

        // These monologues use the default background.
        if (MonologueManager.Instance != null && postIntroMonologues != null && postIntroMonologues.Count > 0)
        {
            foreach (string text in postIntroMonologues)
            {
                MonologueManager.Instance.ShowMonologue(text);
            }
        }

        if (MonologueManager.Instance != null)
        {
            while (MonologueManager.Instance.IsBusy())
            {
                yield return null;
            }
        }

        if (playerInteractScript != null)
        {
            playerInteractScript.enabled = true;
        }
        if (crosshairUI != null)
        {
            crosshairUI.SetActive(true);
        }

        if (PauseMenuManager.Instance != null)
        {
            // Tells the pause menu the intro is over.
            PauseMenuManager.Instance.FinishIntro();
        }

        // Disabling the component stops LateUpdate; this coroutine has nothing left to run.
        this.enabled = false;
    }
}
