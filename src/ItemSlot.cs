/*
 * A photo slot fed from the inventory, with two ways in: OnSlotClicked takes the selected item,
 * and AcceptItem takes a dragged InventoryItem. Both refuse when the slot is already filled or
 * requiredItemName is empty. On a match they show the item's icon, switch on the image's Shadow
 * components, notify the parent SuspectPageUI, remove the item from the inventory and invoke
 * onItemPlaced. Error messages share one cooldown timer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

// ItemSlot slouží k vkládání Inventory Itemu (Photo) v deníku.
//
// Název fotky se porovnává s requiredItemName bez ohledu na velikost písmen
// a okrajové mezery.
public class ItemSlot : MonoBehaviour
{
    [Header("Nastavení")]
    public string requiredItemName;

    public Image slotImage;

    [Header("Slot stav")]
    public Sprite placeholderSprite;
    /// <summary>
    /// Fully transparent by default, so a slot without a placeholder sprite shows nothing.
    /// </summary>
    public Color placeholderColor = new Color(1, 1, 1, 0);

    [Header("Co se má stát?")]
    public UnityEvent onItemPlaced;

    bool isFilled = false;

    /// <summary>
    /// Shared by every error message. A message shows only if more than one second has passed since
    /// the last one: errors at 5.0 s and 5.6 s show once, and one at 6.1 s shows again. Since it
    /// starts at 0, errors in the first second of play stay silent.
    /// </summary>
    float lastErrorTime = 0f;
    float errorCooldown = 1.0f;

    // Hard-stop: pokud se v diáři ještě neobjevilo jméno (suspect / profil),
    // žádná fotka se do slotu nevejde — je potřeba nejdřív identifikovat osobu.
    bool EnsureSuspectNameKnown()
    {
        if (string.IsNullOrEmpty(requiredItemName))
        {
            if (MonologueManager.Instance != null
                && Time.time > lastErrorTime + errorCooldown)
            {
                lastErrorTime = Time.time;
                MonologueManager.Instance.ShowMonologue(
                    "I need to get the name of this person first.",
                    false);
            }
            // Returns false even while the message is on cooldown, so placement is still blocked.
            return false;
        }
        return true;
    }

    // Klikání myší na slot — item se bere z aktuálního vybraného slotu.
    public void OnSlotClicked()
    {
        if (isFilled) return;
        if (InventoryManager.Instance == null) return;
        if (!EnsureSuspectNameKnown()) return;

        InventoryItemData itemInCursor = InventoryManager.Instance.GetSelectedItemData();
        if (itemInCursor == null) return;

        // Porovnání bez ohledu na velikost písmen a okrajové mezery.
        if (itemInCursor.name.Trim().ToLower() == requiredItemName.Trim().ToLower())
        {
            if (slotImage != null)
            {
                slotImage.sprite = itemInCursor.icon;
                slotImage.color = Color.white;
                slotImage.preserveAspect = true;
                var shadows = slotImage.GetComponents<Shadow>();
                foreach (var shadow in shadows) shadow.enabled = true;
                isFilled = true;
            }
            // The parent page is looked up on every placement, not cached.
            var parentPage = GetComponentInParent<SuspectPageUI>();
            if (parentPage != null) parentPage.OnPhotoSuccessfullyPlaced();
            InventoryManager.Instance.RemoveItem(itemInCursor.name);
            InventoryManager.Instance.ClearSelectedItem();
            onItemPlaced?.Invoke();
        }
        else
        {
            if (MonologueManager.Instance != null && Time.time > lastErrorTime + errorCooldown)
            {
                lastErrorTime = Time.time;
                MonologueManager.Instance.ShowMonologue("This photo does not match that person.", false);
            }
            // A wrong item is deselected but stays in the inventory.
            InventoryManager.Instance.ClearSelectedItem();
        }
    }

    public void ClearSlot()
    {
        isFilled = false;
        if (slotImage != null)
        {
            slotImage.sprite = placeholderSprite;
            // A placeholder sprite is drawn untinted; without one the image takes
            // placeholderColor.
            slotImage.color = placeholderSprite != null ? Color.white : placeholderColor;
            slotImage.preserveAspect = true;
            var shadows = slotImage.GetComponents<Shadow>();
            // Shadows are off while empty and switched back on when a photo is placed.
            foreach (var shadow in shadows) shadow.enabled = false;
        }
    }

    public void ResetSlot()
    {
        requiredItemName = "";
        ClearSlot();
        isFilled = false;
    }

    public bool IsFilled() => isFilled;

    // Drag & drop vstup — item je InventoryItem, který hráč přetáhl z inventáře.
    public bool AcceptItem(InventoryItem item)
    {
        // Returning false leaves the dragged item to the caller; true means the item has been
        // consumed and its object destroyed.
        if (item == null || item.myItemData == null) return false;
        if (isFilled) return false;
        if (!EnsureSuspectNameKnown()) return false;

        string itemName = item.myItemData.name;
        // Normalizace: lowercase + bez okrajových mezer na obou stranách.
        string providedKey = itemName.Trim().ToLower();
        string requiredKey = requiredItemName.Trim().ToLower();

        // Same rule as OnSlotClicked: both names are trimmed and lowercased before comparing.
        if (providedKey != requiredKey)
        {
            if (MonologueManager.Instance != null && Time.time > lastErrorTime + errorCooldown)
            {
                lastErrorTime = Time.time;
                MonologueManager.Instance.ShowMonologue("This photo does not match that person.", false);
            }
            return false;
        }

        if (slotImage != null)
        {
            slotImage.sprite = item.myItemData.icon;
            slotImage.color = Color.white;
            slotImage.preserveAspect = true;
            var shadows = slotImage.GetComponents<Shadow>();
            foreach (var shadow in shadows) shadow.enabled = true;
            isFilled = true;
        }

        var parentPage = GetComponentInParent<SuspectPageUI>();
        if (parentPage != null) parentPage.OnPhotoSuccessfullyPlaced();
        if (InventoryManager.Instance != null)
        {
            InventoryManager.Instance.RemoveItem(itemName);
            InventoryManager.Instance.ClearSelectedItem();
        }

        // Locked before Destroy, which only takes effect at the end of the frame, so the item
        // cannot be used again in between.
        item.LockItem();
        Destroy(item.gameObject);
        onItemPlaced?.Invoke();
        return true;
    }
}
