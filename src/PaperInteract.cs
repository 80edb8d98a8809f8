/*
 * Lets a world object open the paper UI: it hides its outline on start, toggles the outline on
 * hover, and on interaction clears it and asks the scene's PaperManager to open the panel.
 */
using UnityEngine;

public class PaperInteract : MonoBehaviour
{
    private PaperManager paperManager;

    private Outline outlineComponent;

    void Start()
    {
        // Looked up once; if no PaperManager exists, Interact does nothing.
        paperManager = Object.FindAnyObjectByType<PaperManager>();

        outlineComponent = GetComponent<Outline>();

        if (outlineComponent != null)
        {
            outlineComponent.enabled = false;
        }
    }

    public void Highlight()
    {
        if (outlineComponent != null)
        {
            outlineComponent.enabled = true;
        }
    }

    public void Unhighlight()
    {
        if (outlineComponent != null)
        {
            outlineComponent.enabled = false;
        }
    }

    public void Interact()
    {
        Unhighlight();

        if (paperManager != null)
        {
            paperManager.OpenPaperUI();
        }
    }
}
