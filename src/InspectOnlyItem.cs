/*
 * Shows this object's monologue when it is clicked in the scene, and does nothing if the click
 * lands on UI or no MonologueTrigger sits on the same object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Collider))]
public class InspectOnlyItem : MonoBehaviour
{
    private MonologueTrigger mono;

    void Start()
    {
        mono = GetComponent<MonologueTrigger>();
        if (mono == null)
        {
            Debug.LogWarning("Na objektu " + gameObject.name + " chybí MonologueTrigger!");
        }
    }

    void OnMouseDown()
    {
        // Ignorování kliknutí přes UI
        if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }

        // Spustí pouze čisté zobrazení monologu
        if (mono != null)
        {
            mono.TriggerManually();
        }
    }
}
