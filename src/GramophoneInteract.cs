using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class GramophoneInteract : MonoBehaviour
{
    [Header("Nastavení Gramofonu")]
    [Tooltip("Zvuk, který se má přehrát. Nech prázdné, skript si AudioSource najde sám.")]
    public AudioSource gramophoneAudio;

    [Header("Co se má ÚPLNĚ VYPNOUT (Hudba)")]
    [Tooltip("Tento zvuk spadne na hlasitost 0.")]
    public AudioSource backgroundMusic;

    [Header("Co se má ZTIŠIT (TV, Déšť...)")]
    [Tooltip("Tyto zvuky se jen potlačí do pozadí.")]
    public AudioSource[] ambientAudios;
    /// <summary>
    /// Ambient sounds drop to this level, while background music drops to 0.
    /// </summary>
    [Range(0f, 1f)]
    [Tooltip("Na jakou hlasitost se mají ambientní zvuky ztišit?")]
    public float duckedVolume = 0.05f;

    // Pomocné proměnné pro pamatování původních nastavení
    private float originalBgmVolume;
    /// <summary>
    /// Indexed in parallel with ambientAudios. Volumes are captured again each time the record starts,
    /// so volumes set at runtime (the intro's fade-in) are the ones restored.
    /// </summary>
    private float[] originalAmbientVolumes;
    private bool isPlaying = false;

    // Komponenta na zvýraznění objektu
    private Outline outlineComponent;

    void Start()
    {
        // Pokud v Inspectoru nic není přiřazeno, zvuk se najde na tomto objektu automaticky
        if (gramophoneAudio == null) gramophoneAudio = GetComponent<AudioSource>();

        outlineComponent = GetComponent<Outline>();
        if (outlineComponent != null) outlineComponent.enabled = false; // Zajišťuje, že při startu nesvítí

        // Zapamatování výchozí hlasitosti hudby
        if (backgroundMusic != null)
        {
            originalBgmVolume = backgroundMusic.volume;
        }

        // Zapamatování výchozí hlasitosti všech ambientních zvuků (TV, déšť atd.)
        originalAmbientVolumes = new float[ambientAudios.Length];
        for (int i = 0; i < ambientAudios.Length; i++)
        {
            if (ambientAudios[i] != null)
            {
                originalAmbientVolumes[i] = ambientAudios[i].volume;
            }
        }
    }

    // Zapnutí zvýraznění
    public void Highlight()
    {
        if (outlineComponent != null) outlineComponent.enabled = true;
    }

    // Zrušení zvýraznění
    public void Unhighlight()
    {
        if (outlineComponent != null) outlineComponent.enabled = false;
    }

    // Přepnutí gramofonu (zapnutí / vypnutí)
    public void Interact()
    {
        // The state flips before acting, so every call alternates between play-and-duck and
        // stop-and-restore.
        isPlaying = !isPlaying;

        if (isPlaying)
        {
            // ZAPNUTÍ GRAMOFONU
            gramophoneAudio.Play();

            // 1. Ztlumit hudbu (úplně)
            if (backgroundMusic != null)
            {
                backgroundMusic.volume = 0f;
            }

            // 2. Ztlumit ostatní zvuky do pozadí
            for (int i = 0; i < ambientAudios.Length; i++)
            {
                if (ambientAudios[i] != null)
                {
                    originalAmbientVolumes[i] = ambientAudios[i].volume;
                    ambientAudios[i].volume = duckedVolume;
                }
            }
        }
        else
        {
            // VYPNUTÍ GRAMOFONU
            gramophoneAudio.Stop();

            // 1. Vrátit hudbu zpět na normál
            if (backgroundMusic != null)
            {
                backgroundMusic.volume = originalBgmVolume;
            }

            // 2. Vrátit ostatní zvuky zpět na normál
            for (int i = 0; i < ambientAudios.Length; i++)
            {
                if (ambientAudios[i] != null)
                {
                    ambientAudios[i].volume = originalAmbientVolumes[i];
                }
            }
        }
    }
}
