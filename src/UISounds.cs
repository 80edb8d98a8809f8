using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;

/// <summary>
/// Every instance shares one static AudioSource, so hover, click and drag sounds from all controls
/// play through the same source and the same mixer group.
/// </summary>
public class UISounds : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IDragHandler
{
    [Header("Mixer Nastavení")]
    [Tooltip("Sem přetáhni 'SFX' skupinu ze svého AudioMixeru")]
    public AudioMixerGroup outputMixerGroup;

    [Header("Zvuky (Nech prázdné, pokud nechceš)")]
    public AudioClip hoverSound;
    public AudioClip clickSound;     // Zvuk pro klik I pro najetí (pokud nemáš hoverSound)

    [Header("Nastavení Hoveru (Najetí myší)")]
    [Range(0.05f, 1f)]
    public float hoverVolumeMultiplier = 0.2f; // Tichý zvuk pro najetí

    public AudioClip dragSound;       // Zvuk pro tažení (ťuk-ťuk-ťuk)
    [Header("Nastavení tahání (Slider)")]
    public float dragSoundInterval = 0.1f; // Jak často se přehrává (čím nižší, tím hustěji chrastí)
    private float dragTimer;

    private static AudioSource uiAudioSource;

    void Start()
    {
        // Vytvoření jednoho sdíleného zdroje zvuku
        if (uiAudioSource == null)
        {
            // Created only by the first instance to start; later instances reuse it and only
            // override its mixer group if they have one assigned.
            GameObject audioObj = new GameObject("UIAudioManager");
            uiAudioSource = audioObj.AddComponent<AudioSource>();

            // Nastavení pro UI
            if (outputMixerGroup != null)
            {
                uiAudioSource.outputAudioMixerGroup = outputMixerGroup;
            }

            // DŮLEŽITÉ: Tohle zajistí, že AudioSource přežije přechod mezi scénami
            DontDestroyOnLoad(audioObj);
        }
        else if (outputMixerGroup != null)
        {
            // Pokud již existuje, jen mu nastavíme mixer skupinu
            uiAudioSource.outputAudioMixerGroup = outputMixerGroup;
        }
    }

    // --- ONPOINTERENTER ---
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Pokud máš hoverSound, použij ho s volumeScale 1.0
        if (hoverSound != null)
        {
            // A dedicated hover clip plays at full scale; the multiplier only quiets the click
            // clip when it is reused as the hover sound.
            PlaySound(hoverSound, 1.0f);
        }
        // Pokud nemáš hoverSound, použij clickSound se zmenšenou hlasitostí
        else if (clickSound != null)
        {
            PlaySound(clickSound, hoverVolumeMultiplier);
        }
    }

    // --- ONPOINTERDOWN (PŘESNĚ PODLE KLIKNUTÍ) ---
    public void OnPointerDown(PointerEventData eventData)
    {
        PlaySound(clickSound, 1.0f);
    }

    // --- ONDRAG (PRO SLIDERS) ---
    public void OnDrag(PointerEventData eventData)
    {
        // Pokud není přiřazený zvuk pro tažení, neděláme nic
        if (dragSound == null) return;

        // Unscaled time keeps the drag ticks running while the game is paused with timeScale at
        // zero, as in menus.
        dragTimer += Time.unscaledDeltaTime;

        if (dragTimer >= dragSoundInterval)
        {
            PlaySound(dragSound, 1.0f);
            // Reset to zero rather than subtracting the interval, so leftover time is dropped and
            // ticks never burst after a long frame.
            dragTimer = 0f;
        }
    }

    // --- HLAVNÍ PŘEHRÁVACÍ FUNKCE ---
    private void PlaySound(AudioClip clip, float volumeScale)
    {
        if (clip != null && uiAudioSource != null)
        {
            // Pitch is set on the shared source, so it also applies to any one-shot still playing
            // from it.
            uiAudioSource.pitch = Random.Range(0.95f, 1.05f);
            // Přehrajeme zvuk s daným poměrem hlasitosti
            uiAudioSource.PlayOneShot(clip, volumeScale);
        }
    }
}
