/*
 * Drives the microwave's cooking sequence. If the puzzle is solved and the player clicks the
 * insert slot while holding the pizza item, the item leaves the inventory and CookRoutine starts.
 * That routine waits, closes the door through MicrowaveDoor, then hums and counts down cookTime
 * seconds with beeps that rise in pitch. It then swaps the raw model for the cooked one and shows
 * the receipt. Update watches isDoneCooking and, the next time the player views this object, runs
 * OpenDoorRoutine to unlock and open the door. One-shot sounds share sfxSource, while the looping
 * hum has its own source, so stopping the hum leaves one-shots playing.
 */
using UnityEngine;
using TMPro; 
using System.Collections;

public class MicrowaveOven : MonoBehaviour
{
    [Header("Propojení s objekty")]
    public MicrowaveDoor doorScript;
    public StationaryInteract interactScript;
    public MicrowavePuzzle puzzleScript; 

    [Header("Stavy Pizzy (Modely uvnitř)")]
    public GameObject rawPizzaModel;
    public GameObject cookedPizzaModel;
    public GameObject receiptInteractable;

    [Header("Klikací zóna a Nápověda")]
    public Collider insertSlotCollider;
    public GameObject hintTextObject; 

    [Header("UI & Efekty")]
    public TextMeshProUGUI timerText;
    public Light interiorLight;

    [Header("Audio Zdroje (Potřebuješ 2!)")]
    public AudioSource microwaveHumSource; // Zdroj pouze pro bzučení (loop)
    public AudioSource sfxSource;          // Zdroj pro jednorázové krátké zvuky (ding, klik)
    public UnityEngine.Audio.AudioMixerGroup sfxMixerGroup;

    [Header("Audio Klipy")]
    public AudioClip humSound;
    public AudioClip dingSound;
    public AudioClip buttonClickSound;
    public AudioClip doorOpenSound;
    public AudioClip doorCloseSound;
    public AudioClip timerBeepSound;

    [Header("Nastavení audia")]
    [Range(0f, 1f)] public float buttonClickVolume = 0.4f; 
    public float maxPitchIncrease = 0.2f;

    [Header("Nastavení ohřívání")]
    public float cookTime = 10f;
    public string pizzaItemName = "Pizza";

    [Header("Časování (Pauzy)")]
    public float delayBeforeClose = 2f;     // 1. Čas, jak dlouho stojíš nad dvířky a "něco" v nich hledáš
    public float delayBeforeOpen = 1.5f;    // 3. Čas čekání před otevřením dvířek po letmém ukázání receptu
    public float doorCloseSoundDelay = 0.6f; // 2. Ke kolikáté vteřině zazní skřípot zavírání

    private bool isCooking = false;
    private bool isDoneCooking = false;
    /// <summary>
    /// Once true it is never cleared in this component, so only one pizza can be inserted.
    /// </summary>
    private bool hasPizzaInside = false;

    void Start()
    {
        // Audio Mixer
        if (sfxMixerGroup != null)
        {
            // Both sources are routed to the same mixer group, so one mixer control sets the level
            // of all microwave sounds.
            if (sfxSource != null) sfxSource.outputAudioMixerGroup = sfxMixerGroup;
            if (microwaveHumSource != null) microwaveHumSource.outputAudioMixerGroup = sfxMixerGroup;
        }

        // Inicializace scény
        if (rawPizzaModel != null) rawPizzaModel.SetActive(false);
        if (cookedPizzaModel != null) cookedPizzaModel.SetActive(false);
        if (receiptInteractable != null) receiptInteractable.SetActive(false);
        // The hint starts visible and is hidden once the pizza goes in.
        if (hintTextObject != null) hintTextObject.SetActive(true);

        if (interiorLight != null) interiorLight.enabled = false;
        if (timerText != null) timerText.text = "";
    }

    void Update()
    {
        // Slot clicks are ignored once a pizza is inside; the slot collider is also disabled then.
        if (Input.GetMouseButtonDown(0) && !hasPizzaInside && StationaryInteract.IsInDetailView())
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit[] hits = Physics.RaycastAll(ray);

            foreach (RaycastHit hit in hits)
            {
                if (hit.collider == insertSlotCollider)
                {
                    TryInsertItem();
                    break;
                }
            }
        }

        // isDoneCooking is cleared before the routine starts, so the opening sequence runs once
        // rather than every frame while the microwave is viewed.
        if (isDoneCooking && interactScript != null && interactScript.IsThisObjectBeingViewed())
        {
            isDoneCooking = false; 
            StartCoroutine(OpenDoorRoutine());
        }
    }

    // --- AUDIO FUNKCE PRO DVEŘE A TLAČÍTKA ---
    public void PlayButtonClick()
    {
        if (sfxSource != null && buttonClickSound != null) 
        {
            // A random pitch between 0.9 and 1.1 keeps repeated clicks from sounding identical.
            // The pitch stays set on the shared sfxSource, so the other sounds reset it to 1
            // before they play.
            sfxSource.pitch = Random.Range(0.9f, 1.1f);
            sfxSource.PlayOneShot(buttonClickSound, buttonClickVolume);
        }
    }

    public void PlayDoorOpenSound()
    {
        if (sfxSource != null && doorOpenSound != null) 
        {
            // Clears any pitch that a button click or timer beep left on the shared source.
            sfxSource.pitch = 1f;
            sfxSource.PlayOneShot(doorOpenSound);
        }
    }

    private void TryInsertItem()
    {
        // With no inventory manager this stays empty, and the method returns at the next check
        // without doing anything.
        string heldItem = "";
        if (InventoryManager.Instance != null)
        {
            heldItem = InventoryManager.Instance.GetSelectedItemID();
        }

        if (string.IsNullOrEmpty(heldItem)) return;

        // The comparison is trimmed and lowercased, so a held ID of " pizza" matches a
        // pizzaItemName of "Pizza".
        if (heldItem.Trim().ToLower() == pizzaItemName.Trim().ToLower())
        {
            // A missing puzzle reference counts as unsolved, which blocks insertion entirely.
            if (puzzleScript == null || !puzzleScript.IsSolved())
            {
                if (MonologueManager.Instance != null)
                    MonologueManager.Instance.ShowMonologue("The puzzle needs to be solved first before I can use the microwave.");

                // The selection is cleared so the player is not left holding the refused item.
                if (InventoryManager.Instance != null)
                    InventoryManager.Instance.ClearSelectedItem();

                return;
            }

            if (InventoryManager.Instance != null)
                InventoryManager.Instance.RemoveItem(heldItem);

            // Set before the routine starts, so Update stops passing slot clicks on.
            hasPizzaInside = true;

            if (insertSlotCollider != null) insertSlotCollider.enabled = false; 
            if (hintTextObject != null) hintTextObject.SetActive(false); 
            if (rawPizzaModel != null) rawPizzaModel.SetActive(true);

            StartCoroutine(CookRoutine());
        }
        else
        {
            if (MonologueManager.Instance != null)
                MonologueManager.Instance.ShowMonologue("Nah, I don't need this warm haha");

            if (InventoryManager.Instance != null)
            {
                InventoryManager.Instance.ClearSelectedItem();
            }
        }
    }

    private IEnumerator CookRoutine()
    {
        isCooking = true;

        // --- 1. PAUZA: Čas na to, aby zákazník koukal do dvířek a hledal pizzu ---
        yield return new WaitForSeconds(delayBeforeClose);

        // Zavřeme dvířka vizuálně (animace rotace)
        if (doorScript != null) doorScript.CloseDoor();

        // --- 2. PAUZA: Zavřeme s doprovodným zvukem ---
        yield return new WaitForSeconds(doorCloseSoundDelay);

        // CloseDoor acts only if the door is open and idle; the close sound plays here either way.
        if (sfxSource != null && doorCloseSound != null)
        {
            sfxSource.pitch = 1f;
            sfxSource.PlayOneShot(doorCloseSound);
        }

        // Zbytek času čekání do chvíle, než celá animace dvířek skončí (aby bzučák zněl na zavřené dvířka)
        float remainingDoorTime = Mathf.Max(0f, 1f - doorCloseSoundDelay);
        // Pads the time since CloseDoor to one second in total. With doorCloseSoundDelay 0.6 it
        // waits 0.4 s, and with a delay above 1 it waits nothing.
        yield return new WaitForSeconds(remainingDoorTime);

        // --- START MIKROVLNKY ---
        if (interiorLight != null) interiorLight.enabled = true;

        if (microwaveHumSource != null && humSound != null)
        {
            // The hum clip is assigned and set to loop on its own source each time cooking starts.
            microwaveHumSource.clip = humSound;
            microwaveHumSource.loop = true;
            microwaveHumSource.Play();
        }

        // 3. Countdown a zvýrazňování času (Timer)
        float timer = cookTime;
        // The ceiling of the remaining time, so with cookTime 10 the countdown starts at 10 and a
        // beep fires each time this value drops.
        int lastSecond = Mathf.CeilToInt(timer);

        while (timer > 0)
        {
            timer -= Time.deltaTime;

            int currentSecond = Mathf.CeilToInt(timer);

            // Example with cookTime 10: when timer first falls below 9, currentSecond becomes 9
            // and one beep plays. A long frame that skips several whole seconds still gives only
            // one beep.
            if (currentSecond < lastSecond)
            {
                lastSecond = currentSecond;

                float elapsedCookTime = cookTime - timer;
                // Pitch rises linearly with elapsed time. With maxPitchIncrease 0.2, the beep
                // after 1 s of 10 is about 1.02, and the beeps near the end approach 1.2.
                float targetPitch = 1f + (elapsedCookTime / cookTime * maxPitchIncrease);

                if (sfxSource != null && timerBeepSound != null)
                {
                    sfxSource.pitch = targetPitch;
                    sfxSource.PlayOneShot(timerBeepSound);
                }
            }

            // Seconds are padded to two digits after a fixed "00:", so 7 shows as "00:07".
            if (timerText != null) timerText.text = "00:" + currentSecond.ToString("00");
            yield return null;
        }

        // --- ZVOUŘENÍ ---
        if (rawPizzaModel != null) rawPizzaModel.SetActive(false);
        // The cooked model and the receipt appear when the countdown ends, while the door is still
        // closed.
        if (cookedPizzaModel != null) cookedPizzaModel.SetActive(true);
        if (receiptInteractable != null) receiptInteractable.SetActive(true);

        isCooking = false;
        // Update picks this up and opens the door once the player views the microwave.
        isDoneCooking = true; 

        if (timerText != null) timerText.text = "00:00";
        if (interiorLight != null) interiorLight.enabled = false;

        // Vypnutí bzučení zdroje microwaveHumSource
        if (microwaveHumSource != null) 
        {
            microwaveHumSource.Stop();
            microwaveHumSource.loop = false;
        }

        // Zvukový keng použije univerzální čistý zdroj sfxSource - nemůže se s ničím prolínat
        if (sfxSource != null && dingSound != null)
        {
            // Pitch reset because the last timer beep left it raised.
            sfxSource.pitch = 1f; 
            sfxSource.PlayOneShot(dingSound);
        }
    }

    private IEnumerator OpenDoorRoutine()
    {
        // --- 3. PAUZA: Po vytažení receptu necháme v mikrovlnce pár sekund času na přečtení ---
        yield return new WaitForSeconds(delayBeforeOpen);

        // The sound plays before UnlockAndOpen, so it also plays when the door is already open and
        // no animation starts.
        PlayDoorOpenSound();

        if (doorScript != null)
        {
            // This also unlocks the door, so clicks on it no longer show the locked monologue.
            doorScript.UnlockAndOpen();
        }
    }
}
