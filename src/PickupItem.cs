/*
 * Turns a scene object into an inventory item. PlayerInteract highlights it and calls Interact,
 * and a direct mouse click also calls Interact while StationaryInteract reports a detail view.
 * Interact plays sounds and a monologue, hands itemData to InventoryManager and then removes the
 * object.
 */
using UnityEngine;

public class PickupItem : MonoBehaviour
{
    [Header("Nastavení Předmětu")]
    public InventoryItemData itemData;

    [Header("Nastavení Tutorialu")]
    [TextArea(2, 5)]
    public string tutorialText = "<i>Stiskni 'I' pro otevření inventáře.</i>";

    [Header("Zvuk")]
    public AudioClip pickupSound;

    private Outline outline;
    /// <summary>
    /// Static, so the tutorial monologue appears on the first pickup of any PickupItem, not once
    /// per item.
    /// </summary>
    private static bool hasShownInventoryTutorial = false;

    void Start()
    {
        outline = GetComponent<Outline>();
        if (outline != null) outline.enabled = false;
    }

    void OnMouseDown()
    {
        if (StationaryInteract.IsInDetailView())
        {
            Interact();
        }
    }

    public void Highlight()
    {
        if (outline != null) outline.enabled = true;
    }

    public void Unhighlight()
    {
        if (outline != null) outline.enabled = false;
    }

    public void Interact()
    {
        if (InventoryManager.Instance != null && itemData != null)
        {
            if (pickupSound != null)
            {
                // Plays at the item's position without using a source on this object, which is
                // destroyed moments later.
                AudioSource.PlayClipAtPoint(pickupSound, transform.position);
            }

            // Spuštění monologu při sebrání předmětu
            MonologueTrigger monoTrigger = GetComponent<MonologueTrigger>();
            if (monoTrigger != null)
            {
                monoTrigger.TriggerManually();
            }

            InventoryManager.Instance.NotifyNewItem(itemData);

            if (!hasShownInventoryTutorial)
            {
                if (MonologueManager.Instance != null)
                {
                    MonologueManager.Instance.ShowMonologue(tutorialText, true);
                }
                hasShownInventoryTutorial = true;
            }

            if (outline != null) outline.enabled = false;

            if (CursorManager.Instance != null)
                CursorManager.Instance.SetDefaultCursor();

            Collider collider = GetComponent<Collider>();
            if (collider != null) collider.enabled = false;

            // The object is hidden and deactivated right away because Destroy only takes effect at
            // the end of the frame.
            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            foreach (var r in renderers)
            {
                if (r != null) r.enabled = false;
            }

            gameObject.SetActive(false);
            Destroy(gameObject);
        }
        else
        {
            // Without a manager or itemData nothing else happens and the object stays in the
            // scene.
            Debug.LogWarning("Chyba: Chybí InventoryManager nebo ItemData na objektu: " + gameObject.name);
        }
    }
}
