using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drop target for inventory items; accepts only the item named requiredItemName, or any item when
/// that name is empty.
/// </summary>
public class EvidenceSlot : MonoBehaviour
{
    [Header("Nastavení")]
    [Tooltip("Přesný název předmětu, který sem patří.")]
    public string requiredItemName;

    [Header("Propojení")]
    public PaperManager paperManager;

    public ReadNote readNoteScript;

    [Tooltip("Sem přetáhni ten nový velký Image, kde se má důkaz ukázat.")]
    public Image bigDisplayImage;

    private void Awake()
    {
    }

    // Volá se, když hráč přetáhne předmět z inventáře do tohoto slotu
    public bool AcceptItem(InventoryItem item)
    {
        // Kontrola názvu
        if (!string.IsNullOrEmpty(requiredItemName) && item.myItemData.itemName != requiredItemName)
        {
            Debug.Log("Tento předmět (" + item.myItemData.itemName + ") sem nepatří!");
            return false; // Předmět odmítneme
        }

        if (item != null && item.myItemData != null)
        {
            if (bigDisplayImage != null)
            {
                bigDisplayImage.sprite = item.myItemData.icon;
                bigDisplayImage.color = Color.white;
                bigDisplayImage.preserveAspect = true;
                bigDisplayImage.gameObject.SetActive(true);
            }

            if (paperManager != null)
            {
                // Notify the paper manager before the item objects are destroyed, while its data
                // is still reachable.
                paperManager.EvidenceDroppedInSlot(item.myItemData);
            }

            // Dokončíme navázanou poznámku
            if (readNoteScript != null)
            {
                readNoteScript.CompleteNote();
            }

            // Zamkne to na pevno (už to nejde vzít ani klikem do tašky)
            item.LockItem();

            // Smažeme původní ikonu v tašce (Grid)
            if (item.originalParent != null)
            {
                // Removes the grid cell the item came from, so the evidence cannot be dragged out
                // again.
                Destroy(item.originalParent.gameObject);
            }

            // Smažeme létající ghost objekt
            Destroy(item.gameObject);

            // Úspěšně položeno
            return true;
        }

        return false;
    }
}
