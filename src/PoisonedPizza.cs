/*
 * Shows shockMonologue when the player clicks this object's collider, unless the pointer is over a
 * UI element at that moment.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PoisonedPizza : MonoBehaviour
{
    [Header("Monolog při nálezu")]
    [TextArea(2, 4)]
    public string shockMonologue = "There's a razor blade in the pizza! Whoever bought me this probably wanted to hurt me...";

    void OnMouseDown()
    {
        // Blokuje klik skrz UI
        if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject())
        {
            // Returning here keeps a click aimed at an overlapping UI element from also triggering
            // the monologue.
            return;
        }

        // Spustí šokující monolog
        if (MonologueManager.Instance != null)
        {
            MonologueManager.Instance.ShowMonologue(shockMonologue);
        }
    }
}
