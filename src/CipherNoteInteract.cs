/*
 * Opens a cipher note panel when its object is clicked, and closes it on Escape. Opening blurs the
 * world, disables the assigned movement and camera scripts, marks the player as interacting and
 * frees the cursor. Closing removes the blur, but it hands control back only when neither the
 * inventory nor the diary is still open.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CipherNoteInteract : MonoBehaviour
{
    [Header("UI Nastavení")]
    public GameObject cipherNoteUI;

    [Header("Hráč a Kamera (Přetáhnout!)")]
    public MonoBehaviour playerMovementScript;
    public MonoBehaviour playerCameraScript;

    private bool isNoteOpen = false;

    void Start()
    {
        if (cipherNoteUI != null)
        {
            cipherNoteUI.SetActive(false);
        }
    }

    void Update()
    {
        if (isNoteOpen)
        {
            // Escape is ignored while the inventory or the diary is open, so the note stays open
            // behind them.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // KONTROLA INVENTÁŘE A DENÍKU
                if (InventoryManager.Instance != null && InventoryManager.Instance.IsInventoryOpen()) return;
                if (DiaryManager.Instance != null && DiaryManager.Instance.IsDiaryOpen()) return;

                CloseNote();
            }
        }
    }

    void OnMouseDown()
    {
        // A click that lands on a UI element does not open the note through it.
        if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()) return;

        OpenNote();
    }

    public void OpenNote()
    {
        // With no panel assigned, nothing changes and isNoteOpen stays false.
        if (cipherNoteUI != null)
        {
            isNoteOpen = true;
            cipherNoteUI.SetActive(true);

            // Světový rozostřovák
            if (UIManager.Instance != null)
            {
                UIManager.Instance.SetWorldBlur(true);
            }

            if (playerMovementScript != null) playerMovementScript.enabled = false;
            if (playerCameraScript != null) playerCameraScript.enabled = false;

            PlayerState.SetInteracting(true);

            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
    }

    public void CloseNote()
    {
        if (cipherNoteUI != null)
        {
            isNoteOpen = false;
            cipherNoteUI.SetActive(false);

            // Sundání rozostření
            if (UIManager.Instance != null)
            {
                UIManager.Instance.SetWorldBlur(false);
            }

            // --- POJISTKA PROTI SEKÁNÍ MYŠI ---
            // Zjistíme, jestli je stále otevřený něco jiného
            bool isOtherUIOpen = false;
            if (InventoryManager.Instance != null && InventoryManager.Instance.IsInventoryOpen()) isOtherUIOpen = true;
            if (DiaryManager.Instance != null && DiaryManager.Instance.IsDiaryOpen()) isOtherUIOpen = true;

            // If another panel is still open, the player stays frozen and the cursor stays free
            // for that panel.
            if (!isOtherUIOpen)
            {
                if (playerMovementScript != null) playerMovementScript.enabled = true;
                if (playerCameraScript != null) playerCameraScript.enabled = true;

                PlayerState.SetInteracting(false);

                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }
        }
    }
}
