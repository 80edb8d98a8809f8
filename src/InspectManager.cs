/*
 * Shows one inventory item in a full-size panel with its icon, name and description. InspectItem
 * opens the panel, and calling it again with the same item closes it. The close button, Escape and
 * Start all go through CloseInspect, which also forgets the item.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class InspectManager : MonoBehaviour
{
    public static InspectManager Instance;

    [Header("UI Komponenty")]
    public GameObject inspectPanel;      // Celý panel
    public Image objectImage;
    public TextMeshProUGUI itemNameText; // TXT_ItemNameBig
    public TextMeshProUGUI itemDescriptionText; // TXT_ItemDescriptionBig
    public Button closeButton;

    private bool isInspecting = false;
    private InventoryItemData currentInspectedItem;

    void Awake()
    {
        // Only the first instance is kept; any later one destroys its whole GameObject.
        if (Instance == null) Instance = this;
        else Destroy(this.gameObject);
    }

    void Start()
    {
        CloseInspect();
        if (closeButton != null)
        {
            closeButton.onClick.AddListener(CloseInspect);
        }
    }

    void Update()
    {
        if (isInspecting && Input.GetKeyDown(KeyCode.Escape))
        {
            CloseInspect();
        }
    }

    public void InspectItem(InventoryItemData itemData)
    {
        // Passing a different item while the panel is open just replaces its contents.
        if (isInspecting && currentInspectedItem == itemData)
        {
            CloseInspect();
            return;
        }

        isInspecting = true;
        currentInspectedItem = itemData;
        inspectPanel.SetActive(true);

        if (objectImage != null)     objectImage.sprite = itemData.icon;
        if (itemNameText != null)    itemNameText.text = itemData.itemName;
        if (itemDescriptionText != null) itemDescriptionText.text = itemData.description;
    }

    public void CloseInspect()
    {
        isInspecting = false;
        currentInspectedItem = null;
        if (inspectPanel != null)
        {
            inspectPanel.SetActive(false);
        }
    }
}
