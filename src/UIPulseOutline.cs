using UnityEngine;
using UnityEngine.UI; // Důležité
using TMPro;          // Důležité

// Tento atribut zajistí, že na objektu nepůjde smazat komponentu Outline
[RequireComponent(typeof(UnityEngine.UI.Outline))]
public class UIPulseOutline : MonoBehaviour
{
    /// <summary>
    /// Pulses the alpha of the required Outline between minAlpha and maxAlpha while keeping its
    /// Inspector colour; if minAlpha exceeds maxAlpha the Lerp simply runs the other way.
    /// </summary>
    [Header("Nastavení Pulzování")]
    [Tooltip("Jak rychle má obrys pulzovat")]
    public float speed = 4f;
    [Tooltip("Nejnižší průhlednost obrysu (0 = úplně zmizí)")]
    [Range(0f, 1f)] public float minAlpha = 0.1f;
    [Tooltip("Nejvyšší průhlednost obrysu (1 = plně svítí)")]
    [Range(0f, 1f)] public float maxAlpha = 1f;

    private UnityEngine.UI.Outline outline;
    private Color originalColor;

    void Awake()
    {
        // Hned na začátku si najdeme komponentu Outline
        outline = GetComponent<UnityEngine.UI.Outline>();

        // Uložíme si barvu, kterou jsi nastavila v Inspectoru
        if (outline != null)
        {
            // Captured once, so later Inspector or script changes to the outline colour are
            // overwritten each frame by this snapshot.
            originalColor = outline.effectColor;
        }
    }

    void Update()
    {
        if (outline != null)
        {
            // Sinusová vlna pulzování (převedená z rozmezí -1/1 na 0/1)
            float pulse = ((Mathf.Sin(Time.time * speed)) + 1f) / 2f;
            // Pulse spans 0..1, so with the defaults alpha swings 0.1..1 over one period of
            // 2π/speed seconds (about 1.57 s at speed 4).
            float currentAlpha = Mathf.Lerp(minAlpha, maxAlpha, pulse);

            // Vezmeme tvoji původní barvu a upravíme jen její průhlednost (Alpha)
            Color c = originalColor;
            c.a = currentAlpha;

            // Aplikujeme novou barvu na obrys
            outline.effectColor = c;
        }
    }
}
