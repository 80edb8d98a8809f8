/*
 * Handles a door that can be highlighted, rattled and unlocked with an inventory item. Interact
 * plays the locked sound and message, and no state records an unlock. UseItem compares the item's
 * name with requiredItemName, ignoring case and surrounding spaces. A match plays the unlock
 * sound; on an exit door it also consumes the key and starts the DemoEndManager end sequence. Any
 * other item plays the locked sound with the wrong-key message.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class DoorInteract : MonoBehaviour
{
    [Header("Nastavení dveří")]
    public string doorName = "WC";
    public string requiredItemName = "Klic_WC";
    public bool isExitDoor = false;

    [Header("Audio")]
    public AudioSource audioSource;
    [Tooltip("Zvuk cloumání klikou, když jsou dveře zamčené.")]
    public AudioClip lockedSound;
    [Tooltip("Zvuk úspěšného odemčení zámku správným klíčem.")]
    public AudioClip unlockSound;
    [Tooltip("Zvuk otevření dveří / vstupu do nich, když začíná konec hry.")]
    public AudioClip enterDoorSound;

    [Header("Zprávy")]
    public string lockedMessage = "The door is locked.";
    public string wrongKeyMessage = "This key doesn't fit this lock.";

    private Outline outline;

    void Start()
    {
        outline = GetComponent<Outline>();
        if (outline != null) outline.enabled = false;

        // RequireComponent guarantees an AudioSource on this object, so the fallback finds one
        // when none is assigned.
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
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
        if (audioSource != null && lockedSound != null)
        {
            audioSource.PlayOneShot(lockedSound);
        }

        if (MonologueManager.Instance != null)
            MonologueManager.Instance.ShowMonologue(lockedMessage);
    }

    public void UseItem(InventoryItemData item)
    {
        if (item == null) return;

        // For example, an item named " Klic_WC " and the requirement "klic_wc" both become
        // "klic_wc" and match.
        string currentItemName = item.itemName.Trim().ToLower();
        string requirement = requiredItemName.Trim().ToLower();

        Debug.Log("[Dveře] Používáš klíč: '" + currentItemName + "' | Dveře vyžadují: '" + requirement + "'");

        if (currentItemName == requirement)
        {
            Debug.Log("[Dveře] Shoda nalezena! Pouštím zvuk odemčení.");

            // 1. ZVUK ODEMČENÍ (hraje vždy při správném klíči)
            if (unlockSound != null)
            {
                // PlayClipAtPoint plays from a temporary source at the door's position, not
                // through audioSource.
                AudioSource.PlayClipAtPoint(unlockSound, transform.position);
            }

            if (isExitDoor)
            {
                if (enterDoorSound != null)
                {
                    AudioSource.PlayClipAtPoint(enterDoorSound, transform.position);
                }

                if (InventoryManager.Instance != null)
                {
                    // Removal uses the untrimmed original name, and the selection is cleared so
                    // the consumed key is no longer held.
                    InventoryManager.Instance.RemoveItem(item.itemName);
                    InventoryManager.Instance.ClearSelectedItem();
                }

                // If the scene has no DemoEndManager, the key is still consumed but no ending
                // starts.
                DemoEndManager end = Object.FindAnyObjectByType<DemoEndManager>();
                if (end != null)
                {
                    end.StartEndSequence();
                }
            }
        }
        else
        {
            Debug.Log("[Dveře] Tento klíč nepasuje.");

            // 2. ZVUK ZAMČENÉ KLIKY (zkoušení cizího klíče)
            if (audioSource != null && lockedSound != null)
            {
                audioSource.PlayOneShot(lockedSound);
            }

            if (MonologueManager.Instance != null)
                MonologueManager.Instance.ShowMonologue(wrongKeyMessage);
        }
    }
}
