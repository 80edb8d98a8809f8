/*
 * Handles a click on an empty pin on the board. If the item selected in the inventory matches
 * expectedPhotoID, the item is used up, the real photo reappears, the take button is unlocked and
 * the placeholder hides itself. Any other item shows a monologue and is deselected.
 */
using UnityEngine;

public class PhotoPlaceholder : MonoBehaviour
{
    [Header("Nastavení Vracení")]
    public string expectedPhotoID = "Photo_1"; 

    public GameObject realPhotoObject; 

    [Header("Chyba (Špatná fotka)")]
    public string wrongPhotoMonologue = "I had a different person here..."; 

    void OnMouseDown()
    {
        if (DiaryManager.Instance != null && DiaryManager.Instance.IsDiaryOpen()) return;

        // SECURITY GUARD: Nelze ignorovat piny, pokud neprobíhá kontext Nástěnky!
        CameraFocus focus = FindAnyObjectByType<CameraFocus>();
        // Acts only while a board close-up is active; if no CameraFocus exists in the scene, the
        // check is skipped.
        if (focus != null && !focus.isDeepViewing) return;

        string selectedItem = "";

        if (InventoryManager.Instance != null)
        {
            selectedItem = InventoryManager.Instance.GetSelectedItemID();
        }

        if (string.IsNullOrEmpty(selectedItem))
        {
            return; 
        }

        // The comparison ignores surrounding spaces and letter case, so " Photo_1" matches
        // "photo_1".
        if (selectedItem.Trim().ToLower() == expectedPhotoID.Trim().ToLower())
        {
            if (InventoryManager.Instance != null)
            {
                InventoryManager.Instance.RemoveItem(selectedItem);
                InventoryManager.Instance.ClearSelectedItem();
            }
            
            if (realPhotoObject != null)
            {
                realPhotoObject.SetActive(true); 
            }

            PhotoUIManager uiManager = FindAnyObjectByType<PhotoUIManager>();
            if (uiManager != null)
            {
                uiManager.UnlockTakePhotoButton();
            }

            gameObject.SetActive(false);
        }
        else 
        {
            if (MonologueManager.Instance != null)
            {
                MonologueManager.Instance.ShowMonologue(wrongPhotoMonologue);
            }
        
            // Zahodíme vybraný předmět z Kurzoru
            if (InventoryManager.Instance != null)
            {
                // Only the selection is cleared; the wrong photo stays in the inventory.
                InventoryManager.Instance.ClearSelectedItem();
            }
        }
    }
}
