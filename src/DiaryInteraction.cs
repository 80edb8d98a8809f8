/*
 * Makes a diary pickup in the world. It can be outlined on request, and on Interact it reports the
 * pickup to DiaryManager and hides itself.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DiaryInteraction : MonoBehaviour
{
    public DiaryManager diaryManager;
    private Outline outlineComponent;

    void Start()
    {
        // Falls back to any DiaryManager in the scene when none is assigned. If none is found,
        // Interact does nothing.
        if (diaryManager == null)
        {
            diaryManager = FindAnyObjectByType<DiaryManager>();
        }

        outlineComponent = GetComponent<Outline>();

        if (outlineComponent != null) outlineComponent.enabled = false;
    }

    public void Interact()
    {
        // The outline is switched off before the object deactivates, so it shows no glow if it is
        // ever enabled again.
        if (diaryManager != null)
        {
            // 1. Přidáme do bilance
            diaryManager.CollectDiary();

            // 2. Odstraníme jeho vlastní záři před vypnutím

            Unhighlight();

            // 3. "Rozplynutí" - objekt se celý deaktivuje (zmizí)
            gameObject.SetActive(false);
        }
    }

    public void Highlight()
    {
        if (outlineComponent != null) outlineComponent.enabled = true;
    }

    public void Unhighlight()
    {
        if (outlineComponent != null) outlineComponent.enabled = false;
    }
}
