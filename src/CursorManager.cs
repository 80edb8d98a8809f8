/*
 * Picks the hardware cursor every frame from three states in priority order. It shows grab while
 * forceHold, isDraggingManual or the left mouse button is held, interact when the pointer is over
 * something clickable, and default otherwise. Other scripts only set the two hold flags. Because
 * Update reapplies a texture on every path, a cursor set from outside lasts only until the next
 * Update. A single instance is kept and, when it is a root object, carried across scene loads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class CursorManager : MonoBehaviour
{
    public static CursorManager Instance;

    [Header("Ikony kurzorů")]
    public Texture2D defaultCursor;  // tečka nebo šipka (Texture2D)
    public Texture2D interactCursor; // ikona pro kliknutí (Texture2D)
    public Texture2D grabCursor;     // ikona pro uchopení (Texture2D)

    [Header("Pivot (Hotspot)")]
    public Vector2 hotSpotDefault = new Vector2(64, 64);
    public Vector2 hotSpotGrab = new Vector2(64, 64);

    private bool isDraggingManual = false;
    /// <summary>
    /// This flag and isDraggingManual are independent; either being true keeps the grab cursor, so
    /// each caller must clear the one it set.
    /// </summary>
    private bool forceHold = false; // Manuální zamčení kurzoru držení
    private PointerEventData pointerData;
    /// <summary>
    /// Reused on each check so no new list is built every frame; cleared before each raycast.
    /// </summary>
    private List<RaycastResult> raycastResults = new List<RaycastResult>();

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            // Objekt bez rodiče přežije načtení nové scény
            if (transform.parent == null)
            {
                DontDestroyOnLoad(gameObject);
            }
        }
        else
        {
            // A second instance removes its whole GameObject, leaving the first one as Instance.
            Destroy(gameObject);
        }
    }

    void Start()
    {
        pointerData = new PointerEventData(EventSystem.current);
        SetDefaultCursor();
    }

    void Update()
    {
        // 1. Prioritní stav: Držení objektu (vynucené zvenku, stisknuté tlačítko nebo tažení)
        if (forceHold || Input.GetMouseButton(0) || isDraggingManual)
        {
            // Grab uses its own hotspot, while the interact cursor reuses hotSpotDefault.
            Cursor.SetCursor(grabCursor, hotSpotGrab, CursorMode.Auto);
            return;
        }

        // 2. Interaktivní stav (klikatelné UI, předměty)
        if (IsOverClickable())
        {
            SetInteractCursor();
        }
        else
        {
            // 3. Výchozí stav
            SetDefaultCursor();
        }
    }

    // Voláno z draggable skriptů
    public void SetHoldCursor(bool holding)
    {
        forceHold = holding;
    }

    bool IsOverClickable()
    {
        if (EventSystem.current == null) return false;

        // UI detekce pro klikatelné komponenty
        pointerData.position = Input.mousePosition;
        raycastResults.Clear();
        // Any result in the stack counts, not only the topmost, and a control found on a parent
        // object counts too.
        EventSystem.current.RaycastAll(pointerData, raycastResults);

        foreach (RaycastResult result in raycastResults)
        {
            GameObject hitObject = result.gameObject;
            // Kontrola UI klikacích komponent (tlačítka, vstupní pole, díry, sloty)
            if (hitObject.GetComponentInParent<UnityEngine.UI.Button>() != null || 
                hitObject.GetComponentInParent<TMPro.TMP_InputField>() != null || 
                hitObject.GetComponentInParent<UnityEngine.UI.InputField>() != null || 
                hitObject.CompareTag("Hole") || 
                hitObject.name.Contains("Slot"))
            {
                return true;
            }
        }

        // 3D detekce
        RaycastHit hit;
        // Only reached when no UI result matched; the ray runs up to 100 units from the main
        // camera through the mouse position.
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100f))
        {
            if (hit.transform.CompareTag("PickUp") || 
                hit.transform.CompareTag("Hole"))
            {
                return true;
            }
        }

        return false;
    }

    public void SetDefaultCursor()
    {
        Cursor.SetCursor(defaultCursor, hotSpotDefault, CursorMode.Auto);
    }

    public void SetInteractCursor()
    {
        Cursor.SetCursor(interactCursor, hotSpotDefault, CursorMode.Auto);
    }

    public void SetGrabCursor(bool dragging)
    {
        isDraggingManual = dragging;
    }
}
