/*
 * Shows a note panel when the object is clicked and lets the player complete it with a selected
 * inventory item. Completion is stored in the PlayerPrefs key "UctenkaKompletni", where 1 means
 * done. Start reads that key to show or hide the complete visual and the physical second piece.
 * While the note is open, any StationaryInteract that is being viewed is flagged as deep viewing
 * so its own Escape handling stays idle, and CloseNote clears that flag one frame later.
 * TryCombineNote compares the selected item ID with requiredItemName and, on a match, consumes the
 * item and calls CompleteNote.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

public class ReadNote : MonoBehaviour
{
    public GameObject noteUI;

    public string requiredItemName = "Uctenka_Cast_2";

    [Header("Nastavení pro kompletaci")]
    public GameObject completeReceiptVisual;

    [Header("Fyzický model ve scéně")]
    [Tooltip("Ta druhá chybějící polovina účtenky, která se objeví na stole")]
    public GameObject physicalSecondPiece;

    [Header("Monology")]
    public string wrongItemText = "Ne, tohle sem nepatří.";
    [TextArea(2, 4)]
    public string successText = "Takže ta nastražená pizza je od Petea! Nevěděl jsem, že by i on mohl patřit mezi podezřelé...";

    private MonologueTrigger mono;
    private bool isNoteOpen = false;
    private StationaryInteract activeStationary;

    void Start()
    {
        mono = GetComponent<MonologueTrigger>();

        if (PlayerPrefs.GetInt("UctenkaKompletni", 0) == 1)
        {
            if (completeReceiptVisual != null) completeReceiptVisual.SetActive(true);
            // Zobrazit fyzický druhý díl, pokud máme hotovo
            if (physicalSecondPiece != null) physicalSecondPiece.SetActive(true);
        }
        else
        {
            if (completeReceiptVisual != null) completeReceiptVisual.SetActive(false);
            if (physicalSecondPiece != null) physicalSecondPiece.SetActive(false);
        }
    }

    void Update()
    {
        if (isNoteOpen && Input.GetKeyDown(KeyCode.Escape))
        {
            // When the inventory or diary is open, Escape is left to them and the note stays open.
            if (InventoryManager.Instance != null && InventoryManager.Instance.IsInventoryOpen()) return;
            if (DiaryManager.Instance != null && DiaryManager.Instance.IsDiaryOpen()) return;

            CloseNote();
        }
    }

    void OnMouseDown()
    {
        // Clicks that land on a UI element do not open the note.
        if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()) return;
        OpenNote();
    }

    public void OpenNote()
    {
        if (noteUI != null)
        {
            isNoteOpen = true;
            noteUI.SetActive(true);

            if (UIManager.Instance != null) UIManager.Instance.SetWorldBlur(true);
            PlayerState.SetInteracting(true);

            StationaryInteract[] interactables = Object.FindObjectsByType<StationaryInteract>(FindObjectsSortMode.None);
            // Only the first StationaryInteract found in a viewing state is flagged. If none is
            // viewing, activeStationary stays null.
            foreach (var si in interactables) { if (si.IsViewing()) { activeStationary = si; activeStationary.isDeepViewing = true; break; } }

            // The monologue plays only until the note has been completed.
            if (PlayerPrefs.GetInt("UctenkaKompletni", 0) == 0 && mono != null)
            {
                mono.TriggerManually();
            }
        }
    }

    public void CloseNote()
    {
        if (noteUI != null)
        {
            isNoteOpen = false;
            noteUI.SetActive(false);

            if (UIManager.Instance != null) UIManager.Instance.SetWorldBlur(false);

            // Player state and the cursor lock are released only when no detail view is still
            // active. Otherwise the stationary view keeps the free cursor it set.
            if (activeStationary == null || !activeStationary.IsViewing())
            {
                PlayerState.SetInteracting(false);
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }

            if (activeStationary != null) StartCoroutine(ResetDeepViewingState(activeStationary));
        }
    }

    IEnumerator ResetDeepViewingState(StationaryInteract si)
    {
        // Waiting one frame keeps isDeepViewing set for the rest of the frame in which Escape
        // closed the note. StationaryInteract.Update therefore ignores that same key press instead
        // of also leaving its view.
        yield return null;
        if (si != null) si.isDeepViewing = false;
        activeStationary = null;
    }

    public void TryCombineNote()
    {
        // Once the note is complete, further combine attempts do nothing.
        if (PlayerPrefs.GetInt("UctenkaKompletni", 0) == 1) return;

        string selectedItem = "";
        if (InventoryManager.Instance != null) selectedItem = InventoryManager.Instance.GetSelectedItemID();

        // With no selected item, the method returns without the wrong-item line.
        if (string.IsNullOrEmpty(selectedItem)) return;

        if (selectedItem == requiredItemName)
        {
            if (InventoryManager.Instance != null)
            {
                InventoryManager.Instance.RemoveItem(selectedItem);
                InventoryManager.Instance.ClearSelectedItem();
            }
            CompleteNote();
        }
        else
        {
            if (MonologueManager.Instance != null) MonologueManager.Instance.ShowMonologue(wrongItemText);
        }
    }

    public void CompleteNote()
    {
        if (completeReceiptVisual != null) completeReceiptVisual.SetActive(true);

        // Fyzický 3D model na stole se okamžitě zobrazí po spojení v inventáři
        if (physicalSecondPiece != null) physicalSecondPiece.SetActive(true);

        PlayerPrefs.SetInt("UctenkaKompletni", 1);
        // Writes the flag to storage at once, so Start restores the completed state in later
        // sessions.
        PlayerPrefs.Save();

        if (MonologueManager.Instance != null) MonologueManager.Instance.ShowMonologue(successText);
    }
}
