using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement; // Nezbytné pro určení návratu na hlavní menu

public class PauseMenuManager : MonoBehaviour
{
    public static PauseMenuManager Instance;

    [Header("Hlavní UI Nastavení")]
    public GameObject pauseMenuUI;
    public GameObject crosshairUI; // Zaměřovač

    [Header("Podstránky Menu")]
    public GameObject mainButtonsPanel; // Hlavní tlačítka pauzy
    public GameObject howToPlayPanel;   // Sekce pro informace „Jak hrát“
    public GameObject settingsPanel;    // Sekce pro nastavení

    [Header("Nastavení scén")]
    [Tooltip("Napiš sem PŘESNÝ název scény tvého Main Menu (velká/malá písmena)")]
    public string mainMenuSceneName = "MainMenu";

    [Header("Ztišení hry na pozadí")]
    [Range(0f, 1f)]
    [Tooltip("Jak moc se má hra ztišit, když je pauza? 0 = úplné ticho, 0.2 = hodně potichu, 1 = normální hlasitost")]
    public float loweredVolume = 0.2f;

    [Header("Pojistka Úvodu")]
    [Tooltip("Pokud je zaškrtnuto, hra nepůjde na začátku pauznout (vhodné pro intro/cutscény).")]
    public bool isIntroRunning = true; // Vypíná se přes FinishIntro() po skončení intra

    public bool isPaused = false;
    private float originalVolume = 1f;
    private bool wasInteractingLastFrame = false; // Stav interakce z minulého snímku

    void Awake()
    {
        // Not guarded against duplicates; a second instance leaves the first one registered.
        if (Instance == null) Instance = this;

        if (pauseMenuUI != null) pauseMenuUI.SetActive(false);
        // Clears a timeScale of 0 carried over when this scene loads after a pause.
        Time.timeScale = 1f;

        // --- Vypnutí rozmazání na začátku scény ---
        if (UIManager.Instance != null)
        {
            UIManager.Instance.SetWorldBlur(false);
        }
    }
    
    void Start()
    {
        // Read in Start, so the volume restored on resume is whatever the listener had when the
        // scene began.
        originalVolume = AudioListener.volume;
    }

    void Update()
    {
        // Pokud hra stále beží intro, Update skript nic neřeší a vyčkává
        if (isIntroRunning) return;

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            HandleEscapePress();
        }
    }

    // --- ZÁZNAM STAVU INTERAKCE NA KONCI SNÍMKU ---
    void LateUpdate()
    {
        // Pokud hra stále beží intro, Update skript nic neřeší a vyčkává
        if (isIntroRunning) return;

        // Na konci snímku (po tom, co všechny skripty doběhly) si zapíšeme, jestli stav byl nastaven.
        // Tím překonáme problém pořadí spouštění Unity Awake/Update napříč scénou.
        wasInteractingLastFrame = PlayerState.IsInteracting;
    }

    // --- VOLÁ SE PO SKONČENÍ INTRA ---
    public void FinishIntro()
    {
        isIntroRunning = false;
        Debug.Log("<color=green>Intro skončilo. Pauzování hry je nyní povoleno.</color>");
    }

    void HandleEscapePress()
    {
        if (isPaused)
        {
            // Pokud jsme v nějaké podstránce (Jak hrát/Nastavení), Escape nás vrátí zpět na hlavní panel pauzy
            if (howToPlayPanel != null && howToPlayPanel.activeSelf)
            {
                CloseHowToPlay();
            }
            else if (settingsPanel != null && settingsPanel.activeSelf)
            {
                CloseSettings();
            }
            else
            {
                // Pokud jsme na hlavním panelu pauzy, hra se plně odpauzuje
                ResumeGame();
            }
        }
        else
        {
            // Pokud hráč v minulém snímku interagoval (zapsáno v LateUpdate), Escape ignorujeme
            if (wasInteractingLastFrame) return;

            // Priorita obrazovek:
            // 1. Pokud máme otevřený DENÍK, zavřeme jen deník a zůstaneme ve hře
            if (DiaryManager.Instance != null && DiaryManager.Instance.isDiaryOpen)
            {
                DiaryManager.Instance.CloseDiary();
            }
            // 2. Pokud máme otevřený INVENTÁŘ, tak v něm zůstaneme, nejdeme na pauzu
            else if (InventoryManager.Instance != null && InventoryManager.Instance.IsInventoryOpen())
            {
                // Zůstaneme v inventáři
            }
            // 3. Jinak hru pauzneme
            else
            {
                PauseGame();
            }
        }
    }

    // ----------------------------------------------------
    // HLAVNÍ FUNKCE PAUZY
    // ----------------------------------------------------
    public void PauseGame()
    {
        isPaused = true;

        if (pauseMenuUI != null) pauseMenuUI.SetActive(true);

        // Reset: vždycky otevřeme pauzu na hlavním panelu 
        if (mainButtonsPanel != null) mainButtonsPanel.SetActive(true);
        if (howToPlayPanel != null) howToPlayPanel.SetActive(false);
        if (settingsPanel != null) settingsPanel.SetActive(false);

        if (crosshairUI != null) crosshairUI.SetActive(false);

        Time.timeScale = 0f;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        if (UIManager.Instance != null)
        {
            UIManager.Instance.SetWorldBlur(true);
        }

        // Lowers the global listener volume, so every sound in the scene is lowered, not just
        // music.
        AudioListener.volume = loweredVolume;
    }

    public void ResumeGame()
    {
        isPaused = false;

        if (pauseMenuUI != null) pauseMenuUI.SetActive(false);
        if (crosshairUI != null) crosshairUI.SetActive(true);

        Time.timeScale = 1f;
        // The cursor is locked again for first-person control, even if it was unlocked before
        // pausing.
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        if (UIManager.Instance != null)
        {
            UIManager.Instance.SetWorldBlur(false);
        }

        if (EventSystem.current != null)
        {
            EventSystem.current.SetSelectedGameObject(null);
        }

        // Restores the volume captured in Start, not the value from just before the pause.
        AudioListener.volume = originalVolume;
    }

    // ----------------------------------------------------
    // NAVIGACE TLAČÍTEK
    // ----------------------------------------------------

    // Kliknutí na tlačítko HOW TO PLAY v hlavním panelu
    public void OpenHowToPlay()
    {
        if (mainButtonsPanel != null) mainButtonsPanel.SetActive(false);
        if (howToPlayPanel != null) howToPlayPanel.SetActive(true);
    }

    // Kliknutí na šipku ZPĚT v sekci How To Play
    public void CloseHowToPlay()
    {
        if (howToPlayPanel != null) howToPlayPanel.SetActive(false);
        if (mainButtonsPanel != null) mainButtonsPanel.SetActive(true);

        if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(null);
    }

    // Kliknutí na tlačítko SETTINGS v hlavním panelu
    public void OpenSettings()
    {
        if (mainButtonsPanel != null) mainButtonsPanel.SetActive(false);
        if (settingsPanel != null) settingsPanel.SetActive(true);
    }

    // Kliknutí na šipku ZPĚT v sekci Settings
    public void CloseSettings()
    {
        if (settingsPanel != null) settingsPanel.SetActive(false);
        if (mainButtonsPanel != null) mainButtonsPanel.SetActive(true);

        if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(null);
    }

    // Kliknutí na tlačítko MAIN MENU v hlavním panelu
    public void QuitToMainMenu()
    {
        // Volume and time are restored before loading, because both are global and survive the
        // scene change.
        AudioListener.volume = originalVolume;
        Time.timeScale = 1f;
        SceneManager.LoadScene(mainMenuSceneName);
    }
}
