/*
 * A clickable diary slot that takes a photo whose name matches requiredItemName, either from the
 * photo held on the cursor by PhotoCursorManager or from the inventory's selected item.
 * requiredItemName and parentPage are set by other code. While the requirement is empty, the
 * person is still unnamed, so a held photo is sent back to its board. While unfilled, Update shows
 * the outline whenever a photo is held and otherwise resets the image. A successful placement sets
 * isFilled, uses up the photo or item and notifies the parent page; ResetSlot makes the slot empty
 * and unnamed again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DiaryPhotoSlot : MonoBehaviour, IPointerDownHandler
{
    [Header("Nastavení Slotu pro fotku")]
    public Image slotImage;
    [Tooltip("Základní stav - nechej prázdné, pokud má být normálně neviditelný")]
    public Sprite emptySlotSprite;

    [Header("Zvýraznění (Obrys)")]
    [Tooltip("Přetáhni sem ten tvůj nachystaný Child GameObject s obrysem")]
    public GameObject highlightObject;

    [HideInInspector] public string requiredItemName = "";
    [HideInInspector] public SuspectPageUI parentPage;

    Image myImage;
    RectTransform rectTransform;
    bool isFilled = false;

    void Awake()
    {
        myImage = GetComponent<Image>();
        rectTransform = GetComponent<RectTransform>();
        // Forces raycastTarget on so pointer clicks reach OnPointerDown.
        if (myImage != null && !myImage.raycastTarget)
            myImage.raycastTarget = true;

        // UI pointer events need a GraphicRaycaster on the canvas, so one is added if it is
        // missing.
        Canvas canvasComp = GetComponentInParent<Canvas>();
        if (canvasComp != null && canvasComp.GetComponent<GraphicRaycaster>() == null)
            canvasComp.gameObject.AddComponent<GraphicRaycaster>();

        // Skrytí obrysu na začátku
        if (highlightObject != null)
            highlightObject.SetActive(false);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Right and middle clicks are ignored.
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            TryPlacePhoto();
        }
    }

    void Update()
    {
        // A filled slot skips this, so its photo and hidden outline stay as placement left them.
        if (isFilled) return;

        // Pokud je fotografie v ruce -> AKTIVUJ OBRYS
        if (PhotoCursorManager.Instance != null && !string.IsNullOrEmpty(PhotoCursorManager.Instance.heldPhotoID))
        {
            if (highlightObject != null && !highlightObject.activeSelf)
                highlightObject.SetActive(true);
        }
        else
        {
            // V opačném případě obrys skryj
            if (highlightObject != null && highlightObject.activeSelf)
                highlightObject.SetActive(false);

            // Pojistka: pokud je kurzor prázdný a slot má náhodou fotku, ujisti se, že je prázdný
            if (slotImage.sprite != emptySlotSprite)
                ClearSlot();
        }
    }

    void TryPlacePhoto()
    {
        if (isFilled) return;

        // Trimmed and lowercased, so " Photo " matches "photo".
        string requirement = requiredItemName.Trim().ToLower();
        if (string.IsNullOrEmpty(requirement))
        {
            if (MonologueManager.Instance != null)
                MonologueManager.Instance.ShowMonologue("I don't even know the name of this person");
            // No requirement yet, so a held photo is returned to its board rather than kept on the
            // cursor.
            if (PhotoCursorManager.Instance != null && !string.IsNullOrEmpty(PhotoCursorManager.Instance.heldPhotoID))
                PhotoCursorManager.Instance.ReturnPhotoToBoard();
            return;
        }

        // 1. ZKUŠENOST: Co je v GLOBÁLNÍ RUCE (kurzoru)?
        if (PhotoCursorManager.Instance != null && !string.IsNullOrEmpty(PhotoCursorManager.Instance.heldPhotoID))
        {
            // A photo on the cursor takes priority; the inventory is checked only when nothing is
            // held.
            string heldName = PhotoCursorManager.Instance.heldPhotoID.Trim().ToLower();

            if (heldName == requirement)
            {
                isFilled = true;
                if (slotImage != null)
                {
                    // The sprite is copied before ClearCursor, which nulls the cursor image's
                    // sprite.
                    slotImage.sprite = PhotoCursorManager.Instance.cursorImage.sprite;
                    slotImage.color = Color.white;
                }

                // 1. Obrys hned skryjeme (protože slot už je plný)
                if (highlightObject != null) highlightObject.SetActive(false);

                PhotoCursorManager.Instance.ClearCursor();

                if (parentPage != null) parentPage.OnPhotoSuccessfullyPlaced();
            }
            else
            {
                if (MonologueManager.Instance != null)
                    MonologueManager.Instance.ShowMonologue("This is not him...");
                // A wrong photo goes back to its board and the slot stays empty.
                PhotoCursorManager.Instance.ReturnPhotoToBoard();
            }
            return;
        }

        // 2. ZKUŠENOST: Hledání x INVENTÁŘ
        if (InventoryManager.Instance != null)
        {
            // With no selected item, nothing happens and no message is shown.
            var foundItem = InventoryManager.Instance.GetSelectedItemData();
            if (foundItem != null)
            {
                if (foundItem.itemName.Trim().ToLower() == requirement)
                {
                    // 1. Rozsvítíme obrázek
                    isFilled = true;
                    if (slotImage != null)
                    {
                        slotImage.sprite = foundItem.icon;
                        slotImage.color = Color.white;
                    }

                    // 2. Obrys hned skryjeme
                    if (highlightObject != null) highlightObject.SetActive(false);

                    // The item is removed by its stored name, not by the normalized key.
                    InventoryManager.Instance.RemoveItem(foundItem.itemName);

                    if (parentPage != null) parentPage.OnPhotoSuccessfullyPlaced();
                    Debug.Log($"<color=green>Easter egg fotka úspěšně vložena z inventáře!</color>");
                }
                else
                {
                    if (MonologueManager.Instance != null)
                        MonologueManager.Instance.ShowMonologue("This item doesn't belong here...");
                }
            }
        }
    }

    public void ClearSlot()
    {
        // A filled slot keeps its photo; only ResetSlot can clear it.
        if (slotImage != null && !isFilled)
        {
            slotImage.sprite = emptySlotSprite;

            // Without an empty sprite the image is made fully transparent, so an empty slot is
            // invisible.
            if (emptySlotSprite == null)
                slotImage.color = new Color(1, 1, 1, 0);
            else
                slotImage.color = Color.white;
        }
    }

    public void ResetSlot()
    {
        // isFilled must be cleared first, because ClearSlot does nothing while the slot is filled.
        isFilled = false;
        ClearSlot();
        requiredItemName = "";
        if (highlightObject != null)
            highlightObject.SetActive(false);
    }
}
