/*
 * Outlines an object while the mouse is over it, unless the pointer is over UI.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Outline))]
public class HoverHighlight : MonoBehaviour
{
    private Outline outlineComponent;

    void Start()
    {
        outlineComponent = GetComponent<Outline>();
        if (outlineComponent != null) outlineComponent.enabled = false;
    }

    void OnMouseEnter()
    {
        // Pokud ukazuje na UI, nerozsvěcujeme 3D objekty
        if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()) return;

        if (outlineComponent != null) outlineComponent.enabled = true;
    }

    void OnMouseExit()
    {
        if (outlineComponent != null) outlineComponent.enabled = false;
    }

    /// <summary>
    /// An object disabled while hovered gets no OnMouseExit, so the outline is cleared here.
    /// </summary>
    void OnDisable()
    {
        if (outlineComponent != null) outlineComponent.enabled = false;
    }
}
