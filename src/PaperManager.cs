/*
 * Runs the paper inspection panel: opening shows the panel, blurs the world, stops player
 * movement, marks the player as interacting and frees the cursor, and closing reverses each step
 * and also closes the inventory. Escape closes it unless the inventory or diary is open. Evidence
 * dropped into a slot is stored, and the compare button checks that item's name against
 * correctEvidenceName and the stack's top paper against correctPaperIndexInStack, answering
 * through a monologue.
 */
using UnityEngine;
using UnityEngine.UI;

public class PaperManager : MonoBehaviour
{
    [Header("Nastavení Questu")]
    public string correctEvidenceName = "Důležitý Dopis";

    [Header("UI")]
    public GameObject paperUIPanel;
    public GameObject blurEffectVolume;

    [Header("Hráč")]
    public PlayerMovement playerMovementScript;

    [Header("Paper Stack")]
    public PaperStack paperStackScript;

    [Header("Audio")]
    public AudioSource uiAudioSource;
    public AudioClip openSound;
    public AudioClip closeSound;
    public AudioClip evidenceDropSound;
    public AudioClip compareSound;
    public AudioClip pageFlipSound;

    [Header("UI pro Důkazy")]
    public Button compareButton;
    /// <summary>
    /// Index in PaperStack.papers of the paper that must be on top for the comparison to succeed.
    /// </summary>
    public int correctPaperIndexInStack;

    private bool isPaperUIOpen;
    /// <summary>
    /// Last item passed to EvidenceDroppedInSlot; each drop replaces it, and it stays null until
    /// the first drop.
    /// </summary>
    private InventoryItemData currentEvidenceData;

    public bool IsPaperUIOpen()
    {
        return isPaperUIOpen;
    }

    void Start()
    {
        // Starts closed and unblurred, so a panel left active in the scene is hidden at start.
        isPaperUIOpen = false;

        if (paperUIPanel != null)
            paperUIPanel.SetActive(false);

        if (UIManager.Instance != null)
        {
            UIManager.Instance.SetWorldBlur(false);
        }

        if (compareButton != null)
        {
            compareButton.onClick.AddListener(OnCompareButtonClicked);
        }

        // Falls back to an AudioSource on this object; PlaySound skips quietly if there is none.
        if (uiAudioSource == null)
            uiAudioSource = GetComponent<AudioSource>();
    }

    void Update()
    {
        if (isPaperUIOpen && Input.GetKeyDown(KeyCode.Escape))
        {
            // Důležité: Pokud je otevřen inventář nebo deník, nezavíráme tento UI, Esc patří jim
            if (InventoryManager.Instance != null && InventoryManager.Instance.IsInventoryOpen()) return;
            if (DiaryManager.Instance != null && DiaryManager.Instance.IsDiaryOpen()) return;

            ClosePaperUI();
        }
    }

    private void PlaySound(AudioClip clip)
    {
        if (uiAudioSource != null && clip != null)
        {
            uiAudioSource.PlayOneShot(clip);
        }
    }

    public void OpenPaperUI()
    {
        isPaperUIOpen = true;

        if (paperUIPanel != null)
            paperUIPanel.SetActive(true);

        if (UIManager.Instance != null)
        {
            UIManager.Instance.SetWorldBlur(true);
        }

        if (playerMovementScript != null)
            playerMovementScript.enabled = false;

        PlayerState.SetInteracting(true);

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        PlaySound(openSound);
    }

    public void ClosePaperUI()
    {
        isPaperUIOpen = false;

        if (paperUIPanel != null)
            paperUIPanel.SetActive(false);

        if (UIManager.Instance != null)
        {
            UIManager.Instance.SetWorldBlur(false);
        }

        if (playerMovementScript != null)
            playerMovementScript.enabled = true;

        PlayerState.SetInteracting(false);

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        // Při zavírání zavřeme i inventář
        if (InventoryManager.Instance != null)
        {
            InventoryManager.Instance.CloseInventory();
        }

        PlaySound(closeSound);
    }

    public void EvidenceDroppedInSlot(InventoryItemData evidenceData)
    {
        currentEvidenceData = evidenceData;
        Debug.Log("Vložen důkaz: " + evidenceData.itemName);
        PlaySound(evidenceDropSound);
    }

    private void OnCompareButtonClicked()
    {
        // Zrušíme výběr tlačítka, aby nezůstalo vybrané
        if (UnityEngine.EventSystems.EventSystem.current != null)
        {
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        }

        PlaySound(compareSound);

        // Without a monologue manager no feedback can be shown, so the check stops after the
        // sound.
        if (MonologueManager.Instance == null) return;

        if (currentEvidenceData == null)
        {
            MonologueManager.Instance.ShowMonologue("I need to find some evidence first.");
            return;
        }

        // Checks run in order: no evidence, then wrong evidence, then wrong paper; for example,
        // the correct letter with the stack at index 2 while correctPaperIndexInStack is 1 gives
        // the mismatch line.
        if (currentEvidenceData.itemName != correctEvidenceName)
        {
            MonologueManager.Instance.ShowMonologue("No, that doesn't fit the evidence.");
            return;
        }

        // With no stack assigned, a correct item gives no message at all.
        if (paperStackScript != null)
        {
            if (paperStackScript.GetCurrentPaperIndex() == correctPaperIndexInStack)
            {
                MonologueManager.Instance.ShowMonologue("Hell yeah! That's the guy who's been threatening me! I should write him down somewhere...");
            }
            else
            {
                MonologueManager.Instance.ShowMonologue("No, that doesn't fit the evidence.");
            }
        }
    }
}
