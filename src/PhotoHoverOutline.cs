using UnityEngine;
using UnityEngine.UI; // Nutné pro práci s komponentou UI Outline
using UnityEngine.EventSystems; // Nutné pro detekci myši nad UI (OnPointerEnter a OnPointerExit)

/// <summary>
/// Shows a UI outline on an icon while the pointer is over it.
/// </summary>
public class PhotoHoverOutline : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Nastavení obrysu")]
    public Color hoverOutlineColor = Color.white; // Barva obrysu při najetí myší
    /// <summary>
    /// Negative Y offsets the outline downward, giving a right-down shadow of 3 pixels each way.
    /// </summary>
    public Vector2 outlineThickness = new Vector2(3, -3); // Tloušťka obrysu (X, Y)

    private UnityEngine.UI.Outline iconOutline;

    void Start()
    {
        // 1. Zkusíme najít komponentu Outline, která už na ikoně plánu může být
        iconOutline = GetComponent<UnityEngine.UI.Outline>();

        // 2. Pokud na objektu ještě UI Outline není, sami ji dynamicky přidáme
        if (iconOutline == null)
        {
            // Added at runtime so icons work without the outline set up in the editor; an existing
            // one is reused and restyled.
            iconOutline = gameObject.AddComponent<UnityEngine.UI.Outline>();
        }

        // 3. Nastavíme jí vzhled
        iconOutline.effectColor = hoverOutlineColor;
        iconOutline.effectDistance = outlineThickness;
        
        // 4. Obrys na začátku vypneme
        iconOutline.enabled = false;
    }

    // Funkce z rozhraní IPointerEnterHandler - spustí se, když kurzor vjede myší nad ikonu
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Guards against pointer events that arrive before Start has set the outline up.
        if (iconOutline != null)
        {
            iconOutline.enabled = true;
        }
    }

    // Funkce z rozhraní IPointerExitHandler - spustí se, když kurzor odjede mimo ikonu
    public void OnPointerExit(PointerEventData eventData)
    {
        if (iconOutline != null)
        {
            iconOutline.enabled = false;
        }
    }
}
