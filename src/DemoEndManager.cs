/*
 * Runs the end-of-demo screen sequence and the choice that follows it. Callers such as
 * DoorInteract call StartEndSequence, which starts EndRoutine once: it freezes the player, fades
 * to black, shows the end text and subtitle, reveals each achievement row in turn with a checkmark
 * where AchievementManager reports it done, then fades in two choice buttons. Returning fades the
 * choice and the black screen away, hides the rows, gives control back and clears isEnding so the
 * sequence can run again. Ending the game shows the logo and loads the main menu scene. All timing
 * comes from coroutines driven by Time.deltaTime.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro; // Nezapomínáme na TextMeshPro
using UnityEngine.SceneManagement; // Nutné pro přepínání scén

public class DemoEndManager : MonoBehaviour
{
    [Header("UI Reference")]
    public Image fadeImage;
    public TextMeshProUGUI endText;

    [Header("UI Achievementy")]
    public TextMeshProUGUI subtitleText;
    /// <summary>
    /// Faded out with the subtitle in step 5 and set back to full alpha when a new sequence starts,
    /// because returning to the game leaves it transparent.
    /// </summary>
    public CanvasGroup achievementsContainerGroup; // Skupina pro fade-out po výběru

    public AchievementUI susIdentifiedUI;
    public AchievementUI photosMatchedUI;
    public AchievementUI bodyTruthUI;
    public AchievementUI cipherUI;
    public AchievementUI easterEggUI;

    [Header("UI Volba")]
    public TextMeshProUGUI choiceText;
    public CanvasGroup buttonsGroup;
    public Button returnButton;
    public Button endGameButton;

    [Header("UI Titulky (Závěr)")]
    [Tooltip("Zde nechej jen herní logo, zbytek jsme přesunuli do About Game")]
    public CanvasGroup creditsGameLogo;

    [Header("Audio (Volitelné)")]
    public AudioSource audioSource;
    public AudioClip showRowSound;
    public AudioClip checkmarkSound;

    /// <summary>
    /// Shared by the fade to black in EndRoutine and the fade back to the scene in
    /// ReturnToGameRoutine, so both take equally long.
    /// </summary>
    public float fadeDuration = 2f;
    [Header("Časování animace a titulků")]
    public float endTextDisplayTime = 2.5f;
    /// <summary>
    /// Used twice: added to a fixed 0.5 s before the first achievement row, and as the pause after
    /// each row. With the defaults each row takes checkmarkDelay + textDelay = 1.5 s, so five rows
    /// take 7.5 s.
    /// </summary>
    public float textDelay = 1f;
    public float checkmarkDelay = 0.5f;

    public float creditsFadeDuration = 1.5f;  // Jak rychle se logo objeví
    public float creditsDisplayTime = 3f;     // Jak dlouho bude na obrazovce

    [Header("Nastavení Scén")]
    [Tooltip("Přesný název scény s hlavním menu (např. MainMenu)")]
    public string mainMenuSceneName = "MainMenu";

    /// <summary>
    /// True from the first frame of EndRoutine until ReturnToGameRoutine finishes; CreditsRoutine
    /// leaves it set.
    /// </summary>
    private bool isEnding = false;

    void Start()
    {
        // Inicializace vyčištění UI před hrou
        if (fadeImage != null) fadeImage.color = new Color(0, 0, 0, 0);
        if (endText != null) endText.alpha = 0;
        if (subtitleText != null) subtitleText.alpha = 0;
        if (choiceText != null) choiceText.alpha = 0;
        if (buttonsGroup != null) { buttonsGroup.alpha = 0; buttonsGroup.interactable = false; buttonsGroup.blocksRaycasts = false; }

        if (creditsGameLogo != null) creditsGameLogo.alpha = 0;
        // Schování všech řádků (AchievementRow)
        HideAchievement(susIdentifiedUI);
        HideAchievement(photosMatchedUI);
        HideAchievement(bodyTruthUI);
        HideAchievement(cipherUI);
        HideAchievement(easterEggUI);

        // Připojení tlačítek
        if (returnButton != null) returnButton.onClick.AddListener(OnReturnClicked);
        if (endGameButton != null) endGameButton.onClick.AddListener(OnEndGameClicked);
    }

    // Pomocná funkce na schovávání řádků a fajfek
    private void HideAchievement(AchievementUI ach)
    {
        if (ach.rowObject != null) ach.rowObject.SetActive(false);
        if (ach.checkmarkImage != null) ach.checkmarkImage.gameObject.SetActive(false);
    }

    public bool IsEnding()
    {
        // Lets other scripts see whether the end screen is running or waiting for a choice.
        return isEnding;
    }

    public void StartEndSequence()
    {
        // Stops a second call from starting a parallel sequence. The flag is set inside
        // EndRoutine, but StartCoroutine runs it synchronously up to its first yield, so it is
        // already true when this call returns.
        if (isEnding) return;
        StartCoroutine(EndRoutine());
    }

    IEnumerator EndRoutine()
    {
        isEnding = true;

        // Blocks player input and movement for the whole sequence; ReturnToGameRoutine undoes
        // both.
        PlayerState.SetInteracting(true);
        if (PlayerMovement.Instance != null)
            PlayerMovement.Instance.enabled = false;

        // Restores the container that step 5 faded to zero, which matters when the sequence runs
        // again after returning to the game.
        if (achievementsContainerGroup != null) achievementsContainerGroup.alpha = 1;

        // 1. Ztmavení na černou
        float timer = 0f;
        // The alpha rises linearly over fadeDuration, e.g. 1 s into a 2 s fade gives 0.5. It can
        // overshoot 1 on the last frame, so the line after the loop pins it to black.
        while (timer < fadeDuration)
        {
            timer += Time.deltaTime;
            float alpha = timer / fadeDuration;
            if (fadeImage != null) fadeImage.color = new Color(0, 0, 0, alpha);
            yield return null;
        }
        if (fadeImage != null) fadeImage.color = Color.black;

        yield return new WaitForSeconds(1f);

        // 2. THE END
        timer = 0f;
        // These fades use elapsed seconds directly as alpha, so each lasts one second. The value
        // can pass 1 on the last frame, and the line after the loop pins it.
        while (timer < 1f)
        {
            timer += Time.deltaTime;
            if (endText != null) endText.alpha = timer;
            yield return null;
        }
        if (endText != null) endText.alpha = 1;
        yield return new WaitForSeconds(endTextDisplayTime);

        timer = 0f;
        while (timer < 1f)
        {
            timer += Time.deltaTime;
            // Alpha can dip below zero on the final frame; the assignment after the loop sets it
            // to 0.
            if (endText != null) endText.alpha = 1f - timer;
            yield return null;
        }
        if (endText != null) endText.alpha = 0;
        yield return new WaitForSeconds(0.5f);

        // 3. NAPSÁNÍ TITULKU
        if (subtitleText != null)
        {
            subtitleText.gameObject.SetActive(true);
            timer = 0f;
            while (timer < 1f)
            {
                timer += Time.deltaTime;
                subtitleText.alpha = timer;
                yield return null;
            }
            subtitleText.alpha = 1f;
        }

        // With the defaults this waits textDelay + 0.5 = 1.5 s after the subtitle.
        yield return new WaitForSeconds(textDelay + 0.5f);

        // 4. KONTROLA A ANIMACE ACHIEVEMENTŮ (Podle kontrolního panelu)
        bool susDone = AchievementManager.Instance != null && AchievementManager.Instance.suspectsIdentified;
        // Yielding on the nested coroutine makes each row finish its own delays before the next
        // starts, so the rows appear strictly in order.
        yield return StartCoroutine(ShowAchievementRow(susIdentifiedUI, susDone));

        bool photosDone = AchievementManager.Instance != null && AchievementManager.Instance.photosMatched;
        yield return StartCoroutine(ShowAchievementRow(photosMatchedUI, photosDone));

        bool bodyDone = AchievementManager.Instance != null && AchievementManager.Instance.bodyTruthDiscovered;
        yield return StartCoroutine(ShowAchievementRow(bodyTruthUI, bodyDone));

        bool cipherDone = AchievementManager.Instance != null && AchievementManager.Instance.cipherDecoded;
        yield return StartCoroutine(ShowAchievementRow(cipherUI, cipherDone));

        bool easterEggDone = AchievementManager.Instance != null && AchievementManager.Instance.easterEggFound;
        yield return StartCoroutine(ShowAchievementRow(easterEggUI, easterEggDone));

        yield return new WaitForSeconds(3f);

        // 5. FADE OUT VŠEHO KROMĚ ZÁVĚREČNÉHO VÝBĚRU
        timer = 0f;
        // The subtitle and achievement container fade together over one second; the choice text
        // stays hidden until step 6.
        while (timer < 1f)
        {
            timer += Time.deltaTime;
            float fadeAlpha = 1f - timer;

            if (subtitleText != null) subtitleText.alpha = fadeAlpha;
            if (achievementsContainerGroup != null) achievementsContainerGroup.alpha = fadeAlpha;

            yield return null;
        }

        // 6. SEKVENČNÍ ZJEVENÍ VÝBĚRU
        timer = 0f;
        while (timer < 1f)
        {
            timer += Time.deltaTime;
            if (choiceText != null) choiceText.alpha = timer;
            if (buttonsGroup != null) buttonsGroup.alpha = timer;
            yield return null;
        }

        // The buttons become clickable only after they are fully faded in, and the cursor is
        // unlocked so the player can reach them.
        if (buttonsGroup != null)
        {
            buttonsGroup.interactable = true;
            buttonsGroup.blocksRaycasts = true;
        }
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    /// <summary>
    /// Shows the row whether or not it was completed; only a completed row gets its checkmark and
    /// the second sound. Returns at once if the row has no object.
    /// </summary>
    IEnumerator ShowAchievementRow(AchievementUI ach, bool isCompleted)
    {
        if (ach.rowObject == null) yield break;
        ach.rowObject.SetActive(true);

        if (audioSource != null && showRowSound != null) audioSource.PlayOneShot(showRowSound);
        yield return new WaitForSeconds(checkmarkDelay);

        if (isCompleted && ach.checkmarkImage != null)
        {
            ach.checkmarkImage.gameObject.SetActive(true);
            if (audioSource != null && checkmarkSound != null) audioSource.PlayOneShot(checkmarkSound);
        }
        yield return new WaitForSeconds(textDelay);
    }

    void OnReturnClicked()
    {
        StartCoroutine(ReturnToGameRoutine());
    }

    IEnumerator ReturnToGameRoutine()
    {
        // Disabling the buttons first stops a second click from starting another return, or the
        // credits, while this fade runs.
        if (buttonsGroup != null) { buttonsGroup.interactable = false; buttonsGroup.blocksRaycasts = false; }
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        float timer = 0f;
        while (timer < 1f)
        {
            timer += Time.deltaTime;
            float fadeOutAlpha = 1f - timer;
            if (choiceText != null) choiceText.alpha = fadeOutAlpha;
            if (buttonsGroup != null) buttonsGroup.alpha = fadeOutAlpha;
            yield return null;
        }

        timer = 0f;
        // Reverses the fade to black over fadeDuration, e.g. alpha 0.5 one second into the default
        // 2 s.
        while (timer < fadeDuration)
        {
            timer += Time.deltaTime;
            float alpha = 1f - (timer / fadeDuration);
            if (fadeImage != null) fadeImage.color = new Color(0, 0, 0, alpha);
            yield return null;
        }

        // Rows are hidden again so a later EndRoutine reveals them from scratch. The subtitle and
        // container stay transparent and are reset by EndRoutine itself.
        HideAchievement(susIdentifiedUI);
        HideAchievement(photosMatchedUI);
        HideAchievement(bodyTruthUI);
        HideAchievement(cipherUI);
        HideAchievement(easterEggUI);
        PlayerState.SetInteracting(false);
        if (PlayerMovement.Instance != null)
            PlayerMovement.Instance.enabled = true;
        // Cleared last, only after control is returned, so StartEndSequence can begin a new
        // sequence.
        isEnding = false;
    }

    void OnEndGameClicked()
    {
        // Uses the same double-click guard as the return path.
        if (buttonsGroup != null) { buttonsGroup.interactable = false; buttonsGroup.blocksRaycasts = false; }
        StartCoroutine(CreditsRoutine());
    }

    IEnumerator CreditsRoutine()
    {
        // 1. Plynulé vyblednutí výběru
        float timer = 0f;
        while (timer < 1f)
        {
            timer += Time.deltaTime;
            float fadeOutAlpha = 1f - timer;
            if (choiceText != null) choiceText.alpha = fadeOutAlpha;
            if (buttonsGroup != null) buttonsGroup.alpha = fadeOutAlpha;
            yield return null;
        }

        yield return new WaitForSeconds(1f); // Krátká pauza, než se uprostřed objeví logo

        // 2. UKÁŽE SE HERNÍ LOGO NA ČERNÉM POZADÍ
        yield return StartCoroutine(FadeInAndOutSlide(creditsGameLogo));

        yield return new WaitForSeconds(1f);

        // 3. PŘECHOD NA HLAVNÍ MENU
        Debug.Log("Přecházím do Hlavního Menu...");

        // Cursor settings are global rather than per scene, so they are freed here before loading.
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        PlayerState.SetInteracting(false);

        SceneManager.LoadScene(mainMenuSceneName);
    }
    /// <summary>
    /// Fades a slide in, holds it, and fades it out: with the defaults 1.5 + 3 + 1.5 = 6 s. A
    /// missing slide is skipped at once, so CreditsRoutine goes straight on to the menu.
    /// </summary>
    IEnumerator FadeInAndOutSlide(CanvasGroup slide)
    {
        if (slide == null) yield break;

        // Pomalé rozsvícení slidu
        float t = 0f;
        while (t < creditsFadeDuration)
        {
            t += Time.deltaTime;
            slide.alpha = t / creditsFadeDuration;
            yield return null;
        }
        slide.alpha = 1f;

        // Čtení textu
        yield return new WaitForSeconds(creditsDisplayTime);

        // Plynulé zhasnutí slidu
        t = 0f;
        while (t < creditsFadeDuration)
        {
            t += Time.deltaTime;
            slide.alpha = 1f - (t / creditsFadeDuration);
            yield return null;
        }
        slide.alpha = 0f;
    }
}
