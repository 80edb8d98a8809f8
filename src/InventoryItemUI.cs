using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InventoryItemUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [Header("UI Komponenty")]
    public Image itemIcon;
    public GameObject selectionOutline;

    [Header("Nastavení obrysu předmětu (Nové!)")]
    public Color hoverOutlineColor = Color.white;
    public Color selectedOutlineColor = Color.yellow;
    public Vector2 outlineThickness = new Vector2(3f, -3f); // Tady si v Inspectoru nastavíš tloušťku (X, Y)

    private UnityEngine.UI.Outline iconOutline; // Obrys ikony, přidaný za běhu

    private InventoryItemData itemData;
    private InventoryItem dragComponent;

    private bool isSelected;

    /// <summary>
    /// Draggable is switched off here, but only ExecuteUse starts a carry, through the Use button.
    /// </summary>
    public void Setup(InventoryItemData data)
    {
        itemData = data;

        if (itemIcon != null)
        {
            itemIcon.sprite = data.icon;
            itemIcon.enabled = true;

            // Falls back to 1 for a zero scale, which would otherwise make the icon invisible.
            if (data.iconScale != 0)
                itemIcon.rectTransform.localScale = Vector3.one * data.iconScale;
            else
                itemIcon.rectTransform.localScale = Vector3.one;

            // The outline is reused if the prefab already has one, so a repeated Setup never
            // stacks outlines.
            iconOutline = itemIcon.gameObject.GetComponent<UnityEngine.UI.Outline>();
            if (iconOutline == null)
            {
                iconOutline = itemIcon.gameObject.AddComponent<UnityEngine.UI.Outline>(); // Přidáme obrys k ikoně, pokud tam není
            }
            iconOutline.effectDistance = outlineThickness; // Nastavíme síťce tloušťku
            iconOutline.enabled = false; // A skryjeme ji (důležité!)

            dragComponent = itemIcon.GetComponent<InventoryItem>();
            if (dragComponent != null)
            {
                dragComponent.SetItemData(data);
                dragComponent.SetDraggable(false);
            }
        }

        // Okrajový obrys slotu na začátku schováme
        if (selectionOutline != null)
        {
            selectionOutline.SetActive(false);
        }
    }

    // Najetí myší
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hover effects are skipped while selected so they neither recolour nor hide the selection
        // outline.
        if (!isSelected)
        {
            if (selectionOutline != null)
                selectionOutline.SetActive(true);

            // Rozsvítíme tu síťku (Outline) barvou pro najetí
            if (iconOutline != null)
            {
                iconOutline.effectColor = hoverOutlineColor;
                iconOutline.enabled = true;
            }
        }
    }

    // Odjetí myší
    public void OnPointerExit(PointerEventData eventData)
    {
        // Leaving a selected slot keeps its outline; only Deselect turns it off.
        if (!isSelected)
        {
            if (selectionOutline != null)
                selectionOutline.SetActive(false);

            // Zhasnutí síťky
            if (iconOutline != null)
                iconOutline.enabled = false;
        }
    }

    // KLIKNUTÍ - jen OZNAČÍ VYBRANÝ PŘEDMĚT (Nehýbe s ním!)
    public void OnPointerClick(PointerEventData eventData)
    {
        // Selection goes through the manager so that exactly one slot is selected and the buttons
        // update.
        if (InventoryManager.Instance != null)
        {
            InventoryManager.Instance.SelectSlot(this);
        }
    }

    // Zavolá manažer inventáře, když kliknu na toto pole
    public void Select()
    {
        isSelected = true;
        if (selectionOutline != null)
            selectionOutline.SetActive(true);

        // Obrys je ROZSVÍCEN barvou pro výběr
        if (iconOutline != null)
        {
            iconOutline.effectColor = selectedOutlineColor;
            iconOutline.enabled = true;
        }
    }

    // Zavolá manažer, když kliknu jinam
    public void Deselect()
    {
        isSelected = false;
        if (selectionOutline != null)
            selectionOutline.SetActive(false);

        // Obrys je VYPNUT
        if (iconOutline != null)
            iconOutline.enabled = false;
    }

    public InventoryItemData GetItemData()
    {
        return itemData;
    }

    // Voláno z Globálního tlačítka "Prozkoumat"
    public void ExecuteExplore()
    {
        if (itemData != null && InspectManager.Instance != null)
        {
            if (InventoryManager.Instance != null)
            {
                InventoryManager.Instance.PlayExploreSound();
            }
            InspectManager.Instance.InspectItem(itemData);
        }
    }

    // Voláno z Globálního tlačítka "Použít"
    public void ExecuteUse()
    {
        // Skips items already locked as used and slots whose icon lacks an InventoryItem.
        if (dragComponent != null && !dragComponent.isUsed)
        {
            if (InventoryManager.Instance != null)
            {
                InventoryManager.Instance.PlayUseSound();
            }

            // Pokud se předmět používá z inspektu, TEĎ teprve zavřeme inspekt
            if (InspectManager.Instance != null)
            {
                // The inspect view is closed only after the use sound, right before the item is
                // picked up.
                InspectManager.Instance.CloseInspect();
            }

            // Předmět se chytí do ruky a nese se za myší
            dragComponent.StartCarrying();
        }
    }
}
