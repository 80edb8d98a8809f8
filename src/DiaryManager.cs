/*
 * Runs the in-game diary: opening and closing its full-screen UI, paging through an ordered list
 * of page objects, and checking names typed on suspect pages against a list of profiles. Suspect
 * pages call TryRevealSuspect to unlock a profile and NotifyPhotoMatched when a photo is placed.
 * Reaching three main suspects in either list triggers an achievement, and photo matches also
 * reveal clue images. The hasUnfilledPage flag lets AddNewBlankPage create a new suspect page only
 * after the current one has been resolved. Opening disables movement and frees the cursor; closing
 * gives both back unless a stationary book view or the open inventory still needs them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

[System.Serializable]
public class SuspectProfile
{
    [Tooltip("Jména jsou automaticky cachenta v lowercase bez teček/mezer")]
    public string suspectName;

    [TextArea(5, 10)]
    public string bioText;

    /// <summary>
    /// Set once by TryRevealSuspect; a later submission of the same name returns early without any
    /// feedback.
    /// </summary>
    public bool isRevealed = false;
    public bool isMainSuspect = false;
    public bool isPhotoMatched = false;
    /// <summary>
    /// Passed to the page when the profile is revealed, and also accepted by NotifyPhotoMatched in
    /// place of the suspect name.
    /// </summary>
    public string requiredPhotoName;
    /// <summary>
    /// Hidden in Start, moved onto the page that reveals this profile, and made visible only once
    /// areCluesRevealed is set.
    /// </summary>
    public GameObject clueImage;
}

public class DiaryManager : MonoBehaviour
{
    /// <summary>
    /// The first instance to run Awake keeps the slot; later instances leave Instance unchanged.
    /// </summary>
    public static DiaryManager Instance;

    [Header("UI Komponenty")]
    public GameObject fullDiaryUI;
    public Button nextPageButton;
    public Button prevPageButton;

    [Header("Stránky Deníku")]
    public List<GameObject> diaryPages = new List<GameObject>();

    [Header("Záložky (Konkrétní Stránky)")]
    public GameObject susSectionPage;
    public GameObject cipherSectionPage;
    public GameObject saveSectionPage;

    [Header("Tlačítka Záložek")]
    public Button tabSusButton;
    public Button tabCipherButton;
    public Button tabSaveButton;

    [Header("Efekty & Hráč")]
    public GameObject postProcessBlurVolume;
    public PlayerMovement playerMovementScript;

    [Header("Audio")]
    public AudioSource uiAudioSource;
    public AudioMixerGroup sfxMixerGroup;
    public AudioClip openSound;
    public AudioClip closeSound;
    public AudioClip pageFlipSound;
    public AudioClip nameSubmitSound;

    [Header("Klonování Podezřelých")]
    public GameObject suspectPagePrefab;
    public Transform pagesContainer;
    public GameObject addSuspectPage;
    public Button addSuspectButton;

    [Header("Databáze Podezřelých")]
    public List<SuspectProfile> suspectDatabase = new List<SuspectProfile>();

    [Header("Tutorial & Zprávy")]
    [TextArea(2, 5)]
    public string tutorialText = "<i>Press 'Tab' to open the diary.</i>";
    public string unfilledPageWarning = "I should finish the current suspect's profile first.";

    public bool isDiaryOpen = false;
    private int currentPageIndex = 0;
    private bool playerHasDiary = false;
    private bool showTutorialOnClose = false;

    /// <summary>
    /// Pages that successfully revealed a profile.
    /// </summary>
    private List<SuspectPageUI> filledPages = new List<SuspectPageUI>();
    /// <summary>
    /// Grows by one per revealed main suspect, because a revealed profile can never be revealed
    /// again; the identification achievement fires when it reaches three.
    /// </summary>
    private List<SuspectPageUI> mainSuspectPages = new List<SuspectPageUI>();
    /// <summary>
    /// Set by the CollectDiary overload that takes text, prepended to the tutorial on the next
    /// close, then cleared.
    /// </summary>
    private string pendingStoryText = "";

    /// <summary>
    /// Starts true, so AddNewBlankPage refuses until a first name has been revealed; a reveal sets
    /// it false and each added page sets it true again.
    /// </summary>
    private bool hasUnfilledPage = true;
    /// <summary>
    /// Latches true the first time three main suspects are photo-matched; it also decides whether a
    /// clue revealed later is shown straight away.
    /// </summary>
    private bool areCluesRevealed = false;

    public bool IsDiaryOpen() => isDiaryOpen;
    public bool HasDiary() => playerHasDiary;

    void Awake()
    {
        if (Instance == null) Instance = this;
    }

    void Start()
    {
        // Falls back to an AudioSource on the same object when none is assigned.
        if (uiAudioSource == null) uiAudioSource = GetComponent<AudioSource>();

        if (uiAudioSource != null && sfxMixerGroup != null)
            uiAudioSource.outputAudioMixerGroup = sfxMixerGroup;

        isDiaryOpen = false;

        // Deník startuje zavřený.
        if (fullDiaryUI != null) fullDiaryUI.SetActive(false);

        if (UIManager.Instance != null) UIManager.Instance.SetWorldBlur(false);

        if (nextPageButton != null) nextPageButton.onClick.AddListener(NextPage);
        if (prevPageButton != null) prevPageButton.onClick.AddListener(PrevPage);

        // Each lambda reads the section field when clicked, so reassigning the field later changes
        // where the tab leads.
        if (tabSusButton != null) tabSusButton.onClick.AddListener(() => GoToSection(susSectionPage));
        if (tabCipherButton != null) tabCipherButton.onClick.AddListener(() => GoToSection(cipherSectionPage));
        if (tabSaveButton != null) tabSaveButton.onClick.AddListener(() => GoToSection(saveSectionPage));

        if (addSuspectButton != null) addSuspectButton.onClick.AddListener(AddNewBlankPage);

        // Clue images stay hidden until the photo-match latch or a reveal after it shows them.
        foreach (var profile in suspectDatabase)
            if (profile.clueImage != null) profile.clueImage.SetActive(false);
    }

    void Update()
    {
        // Otevření deníku lze pouze po sebrání (Tab).
        if (playerHasDiary && Input.GetKeyDown(KeyCode.Tab))
            ToggleDiary();

        // ESC zavře deník, pokud není otevřený inventář.
        if (isDiaryOpen && Input.GetKeyDown(KeyCode.Escape))
        {
            // While the inventory is open, Escape leaves the diary open.
            if (InventoryManager.Instance != null && InventoryManager.Instance.IsInventoryOpen())
                return;
            CloseDiary();
        }
    }

    public void GoToSection(GameObject targetPage)
    {
        if (targetPage == null) return;

        // A page missing from diaryPages gives -1, so nothing changes and no sound plays.
        int index = diaryPages.IndexOf(targetPage);
        if (index != -1)
        {
            currentPageIndex = index;
            UpdatePageDisplay();
            PlaySound(pageFlipSound);
        }
    }

    void PlaySound(AudioClip clip)
    {
        if (uiAudioSource != null && clip != null)
            uiAudioSource.PlayOneShot(clip);
    }

    public void AddNewBlankPage()
    {
        if (hasUnfilledPage)
        {
            if (MonologueManager.Instance != null)
                MonologueManager.Instance.ShowMonologue(unfilledPageWarning);
            return;
        }

        // The page is created before the list position is known; it is only reachable by paging if
        // it gets inserted below.
        GameObject newPage = Instantiate(suspectPagePrefab, pagesContainer);

        // Transform.Find searches direct children by name, so any child named like a clue image is
        // destroyed. The clue images then exist only as the originals that get moved onto
        // revealing pages.
        foreach (var profile in suspectDatabase)
        {
            if (profile.clueImage != null)
            {
                Transform cloneClue = newPage.transform.Find(profile.clueImage.name);
                if (cloneClue != null)
                    Destroy(cloneClue.gameObject);
            }
        }

        SuspectPageUI pageUI = newPage.GetComponent<SuspectPageUI>();
        if (pageUI != null) pageUI.ResetPage();

        // The new page goes just before the add page. Example: [A, B, Add] gives index 2, the list
        // becomes [A, B, New, Add], and index 2 shows New. If addSuspectPage is not listed, the
        // object still exists but is never paged to and the flag is left as it was.
        int addPageIndex = diaryPages.IndexOf(addSuspectPage);
        if (addPageIndex != -1)
        {
            diaryPages.Insert(addPageIndex, newPage);
            currentPageIndex = addPageIndex;
            UpdatePageDisplay();
            hasUnfilledPage = true;
        }
    }

    // ── Normalization ───────────────────────────────────────────
    // Lowercase + strip whitespace, dots, commas.
    // Diákritika se zachovává.
    string NormalizeName(string input)
    {
        // Null or empty input becomes "", so callers can compare without null checks.
        if (string.IsNullOrEmpty(input)) return "";
        // Example: "A. B, c" becomes "abc".
        return input.ToLower().Replace(" ", "").Replace(".", "").Replace(",", "");
    }

    public void TryRevealSuspect(string inputName, SuspectPageUI pageCaller)
    {
        PlaySound(nameSubmitSound);

        string cleanInput = NormalizeName(inputName);

        foreach (var profile in suspectDatabase)
        {
            // Each profile name is normalized on every comparison, so names in the list can keep
            // any casing or punctuation.
            if (NormalizeName(profile.suspectName) == cleanInput)
            {
                if (profile.isRevealed) return;

                profile.isRevealed = true;
                // Locks the calling page and fills it with the bio and the photo name its slot
                // will expect.
                pageCaller.LockAndReveal(profile.bioText, profile.requiredPhotoName);

                if (profile.clueImage != null)
                {
                    // Stopa se přesune na stránku podezřelého.
                    profile.clueImage.transform.SetParent(pageCaller.transform, false);
                    // Before the latch the clue only moves and stays hidden; NotifyPhotoMatched
                    // shows it later.
                    if (areCluesRevealed) profile.clueImage.SetActive(true);
                }

                filledPages.Add(pageCaller);
                hasUnfilledPage = false;

                // A fixed normalized name also unlocks the easter-egg achievement on top of the
                // normal reveal.
                if (cleanInput == "lena" && AchievementManager.Instance != null)
                    AchievementManager.Instance.SetEasterEggFound();

                if (profile.isMainSuspect)
                {
                    mainSuspectPages.Add(pageCaller);
                    // Uses == rather than >=, so the achievement call happens exactly once, on the
                    // third main suspect.
                    if (mainSuspectPages.Count == 3)
                    {
                        if (AchievementManager.Instance != null)
                            AchievementManager.Instance.SetSuspectsIdentified();
                    }
                }

                UpdatePageDisplay();
                return;
            }
        }

        // Reached only when no profile name matches.
        pageCaller.WrongNameEntered();
    }

    public void NotifyPhotoMatched(string inputName)
    {
        string cleanInput = NormalizeName(inputName);

        foreach (var profile in suspectDatabase)
        {
            // Every profile whose suspect or photo name matches is flagged, not just the first
            // one.
            if (NormalizeName(profile.suspectName) == cleanInput
                || NormalizeName(profile.requiredPhotoName) == cleanInput)
            {
                profile.isPhotoMatched = true;
            }
        }

        int matchedCount = 0;
        // Recounted from scratch on every call, so the order in which photos were matched does not
        // matter.
        foreach (var profile in suspectDatabase)
            if (profile.isMainSuspect && profile.isPhotoMatched) matchedCount++;

        // The latch makes the achievement, sound and clue display happen once, even if more
        // matches follow.
        if (matchedCount >= 3 && !areCluesRevealed)
        {
            areCluesRevealed = true;
            if (AchievementManager.Instance != null) AchievementManager.Instance.SetPhotosMatched();
            PlaySound(pageFlipSound);

            // Only main-suspect clues are shown here; other clues appear only when revealed after
            // the latch.
            foreach (var profile in suspectDatabase)
                if (profile.isMainSuspect && profile.clueImage != null)
                    profile.clueImage.SetActive(true);
        }

        UpdatePageDisplay();
    }

    public void CollectDiary(string storyText)
    {
        playerHasDiary = true;
        showTutorialOnClose = true;
        // The overload without text leaves any earlier pending text in place.
        pendingStoryText = storyText; 
        OpenDiary();
    }

    // Overload bez textu — po zavření se ukáže jen tutorialText.
    public void CollectDiary()
    {
        playerHasDiary = true;
        showTutorialOnClose = true;
        OpenDiary();
    }

    public void ToggleDiary()
    {
        if (!isDiaryOpen) OpenDiary();
        else CloseDiary();
    }

    public void OpenDiary()
    {
        isDiaryOpen = true;
        if (fullDiaryUI != null) fullDiaryUI.SetActive(true);
        // Blur je vlastněný samotným deníkem, aby se neshazoval při otevření inventáře
        if (UIManager.Instance != null) UIManager.Instance.SetWorldBlur(true);
        // Movement is disabled by switching off the component, not through a flag.
        if (playerMovementScript != null) playerMovementScript.enabled = false;

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        PlayerState.SetInteracting(true);
        if (CursorManager.Instance != null) CursorManager.Instance.SetDefaultCursor();
        // Reactivates the current page, so the diary reopens where it was left.
        UpdatePageDisplay();
        PlaySound(openSound);
    }

    public void CloseDiary()
    {
        // A photo still held on the cursor goes back to its board before the UI hides, so it is
        // not carried out of the diary.
        if (PhotoCursorManager.Instance != null && !string.IsNullOrEmpty(PhotoCursorManager.Instance.heldPhotoID))
        {
            PhotoCursorManager.Instance.ReturnPhotoToBoard();
        }

        isDiaryOpen = false;
        if (fullDiaryUI != null) fullDiaryUI.SetActive(false);

        // Pokud je inventář stále otevřený, blur ponecháme.
        bool inventoryStillOpen = InventoryManager.Instance != null
                                  && InventoryManager.Instance.IsInventoryOpen();
        if (!inventoryStillOpen && UIManager.Instance != null)
        {
            UIManager.Instance.SetWorldBlur(false);
        }

        // Pokud si hráč právě prohlíží knihu (StationaryInteract), hráče neodemykáme.
        StationaryInteract activeBook = null;
        // Searches every StationaryInteract on each close and stops at the first one being viewed.
        var allStationary = Object.FindObjectsByType<StationaryInteract>(FindObjectsSortMode.None);
        foreach (var s in allStationary)
        {
            if (s.IsViewing()) { activeBook = s; break; }
        }

        if (activeBook != null)
        {
            // Only the deep-view flag is cleared; cursor and movement stay as that book view left
            // them.
            activeBook.isDeepViewing = false;
        }
        else if (!inventoryStillOpen)
        {
            // Reached only when no book is viewed and the inventory is closed.
            if (playerMovementScript != null) playerMovementScript.enabled = true;
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            PlayerState.SetInteracting(false);
        }
        // else: hráč zůstává unlocked, inventář drží cursor v ruce

        if (InventoryManager.Instance != null) InventoryManager.Instance.CheckAndUnlockPlayer();

        PlaySound(closeSound);

        // Runs only on the first close after the diary is collected.
        if (showTutorialOnClose)
        {
            showTutorialOnClose = false;

            // Kombinujeme speciální příběh (pokud je) a ustálený tutorial
            string finalMessage = tutorialText;
            if (!string.IsNullOrEmpty(pendingStoryText))
            {
                // Example: story "S" becomes "S", a blank line, then the tutorial line.
                finalMessage = pendingStoryText + "\n\n" + tutorialText;
            }

            if (MonologueManager.Instance != null)
                MonologueManager.Instance.ShowMonologue(finalMessage, true);

            // Vyčistíme si připravený text pro případné znovuotevření deníku v budoucnu
            pendingStoryText = "";
        }
    }

    public void NextPage()
    {
        if (diaryPages.Count == 0) return;
        // Wraps around: with four pages, index 3 moves to 0.
        if (currentPageIndex < diaryPages.Count - 1) currentPageIndex++;
        else currentPageIndex = 0;
        UpdatePageDisplay(); PlaySound(pageFlipSound);
    }

    public void PrevPage()
    {
        if (diaryPages.Count == 0) return;
        // Wraps the other way: index 0 moves to Count - 1.
        if (currentPageIndex > 0) currentPageIndex--;
        else currentPageIndex = diaryPages.Count - 1;
        UpdatePageDisplay(); PlaySound(pageFlipSound);
    }

    void UpdatePageDisplay()
    {
        for (int i = 0; i < diaryPages.Count; i++)
        {
            // Null entries are skipped and do not stop the loop.
            if (diaryPages[i] != null) diaryPages[i].SetActive(i == currentPageIndex);
        }

        // Both buttons stay visible on every page, since paging wraps around at both ends.
        if (prevPageButton != null) prevPageButton.gameObject.SetActive(true);
        if (nextPageButton != null) nextPageButton.gameObject.SetActive(true);
    }
}
