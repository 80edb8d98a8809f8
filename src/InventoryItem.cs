/*
 * Turns an inventory icon into an item carried under the mouse, with a tilt that lags sideways
 * mouse movement, and drops it on the next left or right click. A drop first checks UI objects
 * under the cursor for an EvidenceSlot or ItemSlot that accepts the item. If none does, it casts a
 * physics ray from the main camera for a DoorInteract. If that also fails, the icon returns to the
 * parent it had when carrying began. Every drop ends by asking InventoryManager to close the
 * inventory.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.UI;

public class InventoryItem : MonoBehaviour, IPointerClickHandler
{
    [Header("Fyzika Držení (Sway)")]
    public float swayMultiplier = 0.5f;
    public float maxSwayAngle = 15f;
    public float swaySmoothness = 10f;

    /// <summary>
    /// Mouse position from the previous carried frame. StartCarrying resets it so the first delta
    /// does not come from a stale position.
    /// </summary>
    private Vector3 lastMousePosition;
    private float currentRotationZ;

    public InventoryItemData myItemData { get; private set; }
    /// <summary>
    /// Recorded by StartCarrying before the icon is moved to the canvas; ReturnToInventory
    /// reparents back to it.
    /// </summary>
    [HideInInspector] public Transform originalParent;

    private Image image;
    private CanvasGroup canvasGroup;
    private RectTransform rectTransform;

    /// <summary>
    /// Set by LockItem; once true, StartCarrying refuses to start.
    /// </summary>
    public bool isUsed = false;
    private bool isCarrying = false;
    private bool isDraggable = true;

    public void SetDraggable(bool draggable)
    {
        isDraggable = draggable;
    }

    /// <summary>
    /// A CanvasGroup is added when missing so that the blocksRaycasts toggles in StartCarrying and
    /// ReturnToInventory always have a target.
    /// </summary>
    private void Awake()
    {
        image = GetComponent<Image>();
        rectTransform = GetComponent<RectTransform>();
        canvasGroup = GetComponent<CanvasGroup>();

        if (canvasGroup == null)
        {
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
    }

    public void SetItemData(InventoryItemData data)
    {
        myItemData = data;
        if (rectTransform != null)
        {
            rectTransform.localScale = Vector3.one * data.iconScale;
        }
    }

    private void Update()
    {
        if (isCarrying)
        {
            Vector2 currentMouse = (Vector2)Input.mousePosition;
            transform.position = currentMouse;

            // SWAY EFEKT
            float mouseDeltaX = currentMouse.x - lastMousePosition.x;
            // Moving right tilts clockwise. For example, 20 px right with multiplier 0.5 gives -10
            // degrees, and 40 px gives -20, which the next line clamps to -15.
            float targetRotationZ = -mouseDeltaX * swayMultiplier;
            targetRotationZ = Mathf.Clamp(targetRotationZ, -maxSwayAngle, maxSwayAngle);

            // Eases the tilt toward the target; at 60 fps with smoothness 10 it closes about a
            // sixth of the gap each frame.
            currentRotationZ = Mathf.Lerp(currentRotationZ, targetRotationZ, Time.deltaTime * swaySmoothness);
            transform.rotation = Quaternion.Euler(0, 0, currentRotationZ);

            lastMousePosition = currentMouse;

            // The click that drops the item is the same press that lands on the target. The icon
            // ignores raycasts while carried, so the drop sees what lies beneath it.
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
            {
                TryDropItem();
            }
        }
    }

    public void StartCarrying()
    {
        // Prevents re-entry; a second call while carrying would otherwise overwrite originalParent
        // with the canvas.
        if (isUsed || isCarrying) return;
        isCarrying = true;

        originalParent = transform.parent;
        lastMousePosition = Input.mousePosition;
        currentRotationZ = 0f;
        transform.rotation = Quaternion.identity;

        if (rectTransform != null)
        {
            // A top-centre pivot hangs the icon below the cursor and makes the tilt swing around
            // the cursor point.
            rectTransform.pivot = new Vector2(0.5f, 1f);
        }

        if (InventoryManager.Instance != null)
        {
            InventoryManager.Instance.HideInventoryVisuals();
        }

        Canvas parentCanvas = GetComponentInParent<Canvas>();
        if (parentCanvas != null)
        {
            // Lifts the icon out of its slot onto the canvas root; SetAsLastSibling then draws it
            // above the other children.
            transform.SetParent(parentCanvas.transform);
        }
        transform.SetAsLastSibling();

        image.raycastTarget = false;

        if (canvasGroup != null)
        {
            canvasGroup.blocksRaycasts = false;
        }
    }

    private void TryDropItem()
    {
        // Cleared first so Update stops following the mouse even if a target throws or rejects the
        // item.
        isCarrying = false;
        bool successfullyPlaced = false;

        PointerEventData pointerData = new PointerEventData(EventSystem.current)
        {
            position = Input.mousePosition
        };
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerData, results);

        // The first object whose slot accepts the item wins, and on each object an EvidenceSlot is
        // tried before an ItemSlot.
        foreach (RaycastResult result in results)
        {
            EvidenceSlot slot = result.gameObject.GetComponent<EvidenceSlot>();
            if (slot != null && slot.AcceptItem(this))
            {
                successfullyPlaced = true;
                break;
            }
            ItemSlot utilitySlot = result.gameObject.GetComponent<ItemSlot>();
            if (utilitySlot != null && utilitySlot.AcceptItem(this))
            {
                successfullyPlaced = true;
                break;
            }
        }

        if (!successfullyPlaced)
        {
            Vector3 mouseScreenPos = Input.mousePosition;
            Ray ray = Camera.main.ScreenPointToRay(mouseScreenPos);
            RaycastHit hit;

            // This world check only runs when no UI slot took the item, and its range is 10 units.
            if (Physics.Raycast(ray, out hit, 10f))
            {
                DoorInteract door = hit.collider.GetComponent<DoorInteract>();
                if (door != null)
                {
                    door.UseItem(myItemData);
                    // After the door uses the data, the icon goes back to its slot rather than
                    // being removed here.
                    ReturnToInventory();
                    successfullyPlaced = true;
                }
            }
        }

        if (!successfullyPlaced)
        {
            ReturnToInventory();
        }

        if (InventoryManager.Instance != null)
        {
            InventoryManager.Instance.ForceCloseInventory();
        }
    }

    /// <summary>
    /// Resets the anchors and pivot to the centre with a zero offset, so the icon sits centred in
    /// its original parent and the top pivot from StartCarrying is undone.
    /// </summary>
    public void ReturnToInventory()
    {
        isCarrying = false;
        transform.SetParent(originalParent);

        if (rectTransform != null)
        {
            rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            rectTransform.pivot = new Vector2(0.5f, 0.5f);
            rectTransform.anchoredPosition = Vector2.zero;
            transform.rotation = Quaternion.identity;
        }

        image.raycastTarget = true;

        if (canvasGroup != null)
        {
            canvasGroup.blocksRaycasts = true;
        }
    }

    public void LockItem()
    {
        isUsed = true;
        isCarrying = false;

        // Aby se ikona nezablokovala, pustíme raycasty zpět do normálu
        if (canvasGroup != null)
        {
            canvasGroup.blocksRaycasts = true;
        }
    }

    /// <summary>
    /// Forwards clicks to the nearest InventoryItemUI on this object or its parents, which selects
    /// the slot through the manager.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        InventoryItemUI slotUI = GetComponentInParent<InventoryItemUI>();
        if (slotUI != null)
        {
            slotUI.OnPointerClick(eventData);
        }
    }
}
