/*
 * Turns an Outline on and off when called from outside, starting hidden. It logs an error when the
 * Outline is missing.
 */
using UnityEngine;

public class ObjectHighlighter : MonoBehaviour
{
    private Outline outline;

    void Start()
    {
        outline = GetComponent<Outline>();

        if (outline == null)
        {
            Debug.LogError("CHYBA: ObjectHighlighter nenašel komponentu Outline na objektu: " + gameObject.name);
            // Without an Outline, outline stays null and both Highlight and Unhighlight skip it.
            return;
        }

        outline.enabled = false;
    }

    public void Highlight()
    {
        Debug.Log("Highlight příkaz přijat na: " + gameObject.name);

        if (outline != null)
        {
            outline.enabled = true;
            // Záloha, kdyby náhodou v tom Outline skriptu byl defaultní Width nastaven na 0
            if (outline.OutlineWidth == 0f)
            {
                outline.OutlineWidth = 5f;
            }
        }
    }

    public void Unhighlight()
    {
        if (outline != null)
        {
            outline.enabled = false;
        }
    }
}
