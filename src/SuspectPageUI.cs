using UnityEngine;
using TMPro;

/// <summary>
/// Drives its own timed reveal of the bio instead of TypewriterEffect, so the text can catch up
/// after the page was hidden.
/// </summary>
[RequireComponent(typeof(AudioSource))] // Kvůli zvukům psaní
public class SuspectPageUI : MonoBehaviour
{
    [Header("Komponenty Stránky")]
    public TMP_InputField nameInputField;
    public TypewriterEffect typewriterEffect;
    public DiaryPhotoSlot photoSlot;
    public SuspectStatus statusScript;

    [Header("Texty a Nápovědy")]
    [Tooltip("Text pod fotkou. Zmizí po vložení fotky.")]
    public GameObject placeholderText;

    [Header("Audio - Psaní tajného textu")]
    public AudioClip[] typingSounds;
    private AudioSource audioSource;
    private float typingStartTime;
    private bool isTypingText;
    /// <summary>
    /// Earliest Time.time at which the next pen sound may start.
    /// </summary>
    private float nextSoundTime;

    [Tooltip("O kolik sekund dřív má začít hrát DALŠÍ zvuk, aby se překrývaly a nevznikaly mezery? (např. 0.3)")]
    public float soundOverlap = 0.3f;
    public float typingSpeed = 30f;

    /// <summary>
    /// Starts empty so UpdateTypingProgress never calls Substring on null before a reveal.
    /// </summary>
    private string fullTextToType = "";
    private DiaryManager diaryManager;

    void Start()
    {
        diaryManager = FindAnyObjectByType<DiaryManager>();
        audioSource = GetComponent<AudioSource>(); // Sáhneme na audio komponentu, co jsme nastavili v scéně

        if (nameInputField != null)
            nameInputField.onEndEdit.AddListener(OnNameSubmit);

        if (photoSlot != null)
            photoSlot.parentPage = this;
    }

    /// <summary>
    /// Update does not run while the page is inactive, so progress is recomputed from elapsed time
    /// on re-enable.
    /// </summary>
    void OnEnable()
    {
        // Pokud se text mezitím psal, hned ho doplníme až k aktuálnímu znaku
        if (isTypingText)
        {
            UpdateTypingProgress();
            nextSoundTime = Time.time; // Hned pustí další zvuk, aby se chytil rytmus
        }
    }

    void Update()
    {
        if (isTypingText)
        {
            UpdateTypingProgress();

            // --- ZVUKY PRO TAJNÝ TEXT ---
            // Aktivuje se jen, když se ještě píše a zvuky jsou nastavené
            if (isTypingText && Time.time >= nextSoundTime && typingSounds != null && typingSounds.Length > 0)
            {
                AudioClip selectedClip = typingSounds[Random.Range(0, typingSounds.Length)];

                // Lehce náhodná výška tónu, aby zvuky nezněly pořád stejně
                audioSource.pitch = Random.Range(0.95f, 1.05f);
                audioSource.PlayOneShot(selectedClip);

                // Aplikace soundOverlap (další zvuk začne o něco dřív, než tenhle dohraje)
                nextSoundTime = Time.time + Mathf.Max(0.1f, selectedClip.length - soundOverlap);
            }
        }
    }

    private void UpdateTypingProgress()
    {
        if (typewriterEffect == null || typewriterEffect.textMeshPro == null) return;

        // Characters are derived from elapsed time, not accumulated: 2 s at 30 chars/s shows 60
        // characters.
        int charsShown = Mathf.FloorToInt((Time.time - typingStartTime) * typingSpeed);
        // Clamping keeps Substring within the string and ends the reveal.
        if (charsShown >= fullTextToType.Length)
        {
            charsShown = fullTextToType.Length;
            isTypingText = false;
        }
        typewriterEffect.textMeshPro.text = fullTextToType.Substring(0, charsShown);
    }

    private void OnNameSubmit(string input)
    {
        if (diaryManager != null && !string.IsNullOrWhiteSpace(input))
        {
            // Only non-blank input is forwarded; the manager decides whether the name matches and
            // calls back.
            diaryManager.TryRevealSuspect(input, this);
        }
    }

    public void WrongNameEntered()
    {
        if (nameInputField != null)
        {
            nameInputField.text = "";
            nameInputField.ActivateInputField();
        }
        if (MonologueManager.Instance != null)
        {
            // Monolog, když hráč zadá špatné jméno
            MonologueManager.Instance.ShowMonologue("This name doesn't match my clues...");
        }
    }

    public void OnPhotoSuccessfullyPlaced()
    {
        if (diaryManager != null && nameInputField != null)
        {
            // Uses the current input text as the suspect key, so it relies on the field still
            // holding the accepted name.
            diaryManager.NotifyPhotoMatched(nameInputField.text);
        }

        // Schovej placeholder text, když je stránka odemčená s fotkou.
        if (placeholderText != null)
        {
            placeholderText.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the page to its locked-out state; both markers hidden and the placeholder shown
    /// again.
    /// </summary>
    public void ResetPage()
    {
        if (nameInputField != null)
        {
            nameInputField.text = "";
            nameInputField.interactable = true;
        }
        if (typewriterEffect != null && typewriterEffect.textMeshPro != null)
            typewriterEffect.textMeshPro.text = "";
        if (photoSlot != null)
            photoSlot.ResetSlot();

        if (statusScript != null)
        {
            // Schováme obě kolečka
            if (statusScript.suspectCircle != null) statusScript.suspectCircle.SetActive(false);
            if (statusScript.innocentCircle != null) statusScript.innocentCircle.SetActive(false);
        }

        if (placeholderText != null)
        {
            placeholderText.SetActive(true);
        }

        // Zastavíme psaní textu
        isTypingText = false;
    }

    /// <summary>
    /// Locks the name field, starts the timed bio reveal, sets which photo the slot accepts and
    /// marks the suspect.
    /// </summary>
    public void LockAndReveal(string bioText, string requiredPhotoID)
    {
        if (nameInputField != null) nameInputField.interactable = false;

        if (typewriterEffect != null)
        {
            // The original effect is stopped and disabled so its own Update cannot append
            // characters over this reveal.
            typewriterEffect.StopAllCoroutines();
            typewriterEffect.enabled = false; // ZRUŠÍME původní rychlý start z kódu a spustíme si vlastní logiku s časovačem
            fullTextToType = bioText;
            typingStartTime = Time.time;
            isTypingText = true;
            nextSoundTime = Time.time;
            typewriterEffect.textMeshPro.text = "";
        }

        // Nastavíme požadovanou fotku a vyprázdníme slot
        if (photoSlot != null)
        {
            photoSlot.requiredItemName = requiredPhotoID;
            photoSlot.ClearSlot();
        }

        if (statusScript != null)
        {
            statusScript.SetDefaultSuspectState(); // Označí podezřelého kroužkem a přehraje zvuk pera
        }
    }
}
