using UnityEngine;

/// <summary>
/// Routes a fixed line to the MonologueManager; repeating it while it is showing or queued has no
/// effect.
/// </summary>
public class MonologueTrigger : MonoBehaviour
{
    [Header("Co si postava pomyslí")]
    [TextArea(3, 10)] // Zajistí pohodlné psaní textu ve více řádcích v Inspector
    public string message = "Hmm, zajímavé...";

    public void Interact()
    {
        if (MonologueManager.Instance != null)
        {
            MonologueManager.Instance.ShowMonologue(message);
        }
        else
        {
            Debug.LogWarning("Chybí MonologueManager ve scéně!");
        }
    }

    // ----------------------------------------------------
    // MOST PRO JUKEBOX A DALŠÍ SPECIÁLNÍ OBJEKTY
    // ----------------------------------------------------

    public void TriggerManually()
    {
        // Externí skripty volají zde metodu Interact, čímž se v MonologueTrigger nic nemění
        Interact();
    }
}
