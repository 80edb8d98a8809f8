using UnityEngine;
using UnityEngine.Video;

public class TVInteract : MonoBehaviour
{
    [Header("Komponenty")]
    [Tooltip("Přetáhni sem objekt OBRAZOVKY (Renderer).")]
    public Renderer screenRenderer;
    [Tooltip("Komponenta Video Player.")]
    public VideoPlayer videoPlayer;

    [Header("Audio")]
    [Tooltip("Přetáhni sem AudioSource televize (se zvukem zpráv).")]
    public AudioSource tvAudioSource;

    [Header("Zvuk po Intru")]
    [Tooltip("Sem hoď ten tlumený zvuk, co bude hrát pořád dokola během hraní.")]
    public AudioClip muffledAudioClip;

    [Tooltip("Kolik sekund před koncem smyčky má zvuk začít?")]
    public float startFromEndOffset = 2.0f;

    [Header("Světlo")]
    public Light tvLight;

    [Header("Materiály")]
    public Material offMaterial;
    private Material videoMaterial;

    private Outline outline;
    private bool isOn = false;

    void Start()
    {
        outline = GetComponent<Outline>();
        if (videoPlayer == null) videoPlayer = GetComponent<VideoPlayer>();
        if (tvAudioSource == null) tvAudioSource = GetComponent<AudioSource>();

        if (outline != null) outline.enabled = false;

        if (screenRenderer == null)
        {
            Debug.LogError("TVInteract: CHYBA! Není přiřazený 'Screen Renderer'.");
            return;
        }

        // Reading .material gives this renderer its own instance. That instance is kept so TurnOn
        // can restore it after offMaterial has replaced it.
        videoMaterial = screenRenderer.material;

        // Spustí se intro video a jeho zvuk
        TurnOn();
    }

    // Funkce, která se zavolá přes UnityEventu. Tlumený zvuk
    public void SwitchToGameplayMode()
    {
        if (tvAudioSource != null && muffledAudioClip != null)
        {
            // Nejdřív zkontrolujeme, jestli už nehraje tlumený zvuk
            if (tvAudioSource.clip != muffledAudioClip)
            {
                // If the TV is off, the clip is only swapped in. The next TurnOn plays it, seeking
                // near its end.
                tvAudioSource.clip = muffledAudioClip;

                // Pokud je televize zrovna zapnutá, rovnou to spustíme
                if (isOn)
                {
                    tvAudioSource.Play();
                }
            }
        }
    }

    // Obvyklé funkce pro interakci, 
    public void Highlight() { if (outline != null) outline.enabled = true; }
    public void Unhighlight() { if (outline != null) outline.enabled = false; }
    public void Interact()
    {
        // Toggles the state. TurnOn and TurnOff then set isOn again to the same value.
        isOn = !isOn;
        if (isOn) TurnOn(); else TurnOff();
    }

    // Funkce na zapnutí a vypnutí televize
    public void TurnOn() {
        isOn = true;


        if (screenRenderer != null && videoMaterial != null)
            screenRenderer.material = videoMaterial;


        if (videoPlayer != null) videoPlayer.Play();
        if (tvLight != null) tvLight.enabled = true;


        if (tvAudioSource != null)
        {
            try
            {
                if (tvAudioSource.clip != null && tvAudioSource.clip == muffledAudioClip && tvAudioSource.clip.length > 0)
                {

                    // The muffled clip starts startFromEndOffset before the end; the intro news plays
                    // from its start. Example: a 10 s clip with 2.0 starts at 8 s. A clip shorter than
                    // the offset starts at 0.
                    float newTime = Mathf.Max(0f, tvAudioSource.clip.length - startFromEndOffset);


                    // With an offset of 0 or less, newTime would equal or pass the clip length, so
                    // the seek is skipped and playback keeps its current time.
                    if (newTime < tvAudioSource.clip.length)
                    {
                        tvAudioSource.time = newTime;
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("Audio seek error: " + e.Message);
            }

            // Tady dojde ke spuštění zvuku, i když posun času selhal
            tvAudioSource.Play();
        }
    }

    public void TurnOff()
    {
        isOn = false;

        if (videoPlayer != null) videoPlayer.Stop();
        if (tvLight != null) tvLight.enabled = false;
        if (screenRenderer != null && offMaterial != null)
            screenRenderer.material = offMaterial;

        if (tvAudioSource != null) tvAudioSource.Stop();
    }
}
