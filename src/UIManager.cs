using UnityEngine;
using UnityEngine.Rendering;

public class UIManager : MonoBehaviour
{
    public static UIManager Instance;

    // Objekty s efektem rozmazání
    [Header("Blur Volume Objekty")]
    public GameObject worldBlur;     // Rozmazání herního světa (Pauza)
    public GameObject inventoryBlur; // Rozmazání pro inventář

    void Awake()
    {
        // First instance wins; any later UIManager destroys its whole GameObject, not just this
        // component.
        if (Instance == null) Instance = this;
        else Destroy(gameObject);
    }

    // Zapíná/vypíná rozmazání herního světa
    public void SetWorldBlur(bool state)
    {
        // A missing blur object is skipped, so callers may toggle blur in scenes that have none.
        if (worldBlur != null)
        {
            worldBlur.SetActive(state);
        }
    }

    // Zapíná/vypíná rozmazání pro inventář
    public void SetInventoryBlur(bool state)
    {
        if (inventoryBlur != null) inventoryBlur.SetActive(state);
    }
}
