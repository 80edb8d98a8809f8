using UnityEngine;
using UnityEngine.UI; // Potřebné pro práci s Image komponentou

public class CrosshairController : MonoBehaviour
{
    // Statická reference pro snadný přístup
    public static CrosshairController Instance;

    [Header("Nastavení")]
    public GameObject crosshairObject; // Objekt (Image) s křížkem
    public Image crosshairImage;       // Komponenta Image pro výměnu ikony
    
    [Header("Ikonky")]
    public Sprite defaultIcon;         // Standardní tečka
    public Sprite interactIcon;        // Ikona pro klikatelný předmět

    void Awake()
    {
        // Nastavení singletonu
        if (Instance == null)
        {
            // A second instance is neither destroyed nor registered, so the first one wins.
            Instance = this;
        }
    }

    void Update()
    {
        // Během interakce (PlayerState.IsInteracting) je křížek skrytý, jinak se znovu zobrazí.
        if (crosshairObject != null)
        {
            // The activeSelf checks keep SetActive from being called every frame.
            if (PlayerState.IsInteracting && crosshairObject.activeSelf)
            {
                crosshairObject.SetActive(false);
            }
            else if (!PlayerState.IsInteracting && !crosshairObject.activeSelf)
            {
                crosshairObject.SetActive(true);
            }
        }
    }

    // Metoda pro výměnu ikonky podle toho, co hráč drží pod kurzorem
    public void SetInteractIcon(bool isHoveringInteractable)
    {
        if (crosshairImage == null) return;

        if (isHoveringInteractable)
        {
            // Only assigns when the sprite differs, so per-frame calls avoid redundant UI
            // rebuilds.
            if (crosshairImage.sprite != interactIcon)
                crosshairImage.sprite = interactIcon;
        }
        else
        {
            if (crosshairImage.sprite != defaultIcon)
                crosshairImage.sprite = defaultIcon;
        }
    }
}
