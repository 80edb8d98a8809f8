/*
 * Shows a cyclic stack of UI papers in which currentIndex marks the top one. Start gives each
 * paper a hidden Outline. Every change, whether cycling or pointer enter and exit, reruns
 * UpdateStackVisuals, which reorders siblings, tints the papers and outlines only the hovered top
 * paper. PaperManager reads the top index and supplies the flip sound.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PaperStack : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Nastavení")]
    public List<GameObject> papers = new List<GameObject>();

    [Header("Vizuál")]
    public Color topPaperColor = Color.white;
    public Color backPaperColor = new Color(0.7f, 0.7f, 0.7f, 1f);
    public Color outlineColor = Color.yellow;
    public Vector2 outlineDistance = new Vector2(2f, -2f);

    /// <summary>
    /// Position in papers of the paper drawn on top; starts at 0 and wraps.
    /// </summary>
    private int currentIndex = 0;
    private PaperManager paperManager;
    private bool isMouseOver = false;

    void Start()
    {
        paperManager = FindAnyObjectByType<PaperManager>();

        // Obrysy přidáme dynamicky a zatím je schováme.
        // Zobrazí se, jakmile je myš nad horním papírem.
        foreach (var p in papers)
        {
            if (p != null)
            {
                UnityEngine.UI.Outline outline = p.GetComponent<UnityEngine.UI.Outline>();
                if (outline == null) outline = p.AddComponent<UnityEngine.UI.Outline>();

                outline.effectColor = outlineColor;
                outline.effectDistance = outlineDistance;
                outline.enabled = false;
            }
        }
        UpdateStackVisuals();
    }

    public int GetCurrentPaperIndex()
    {
        return currentIndex;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isMouseOver = true;
        UpdateStackVisuals();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isMouseOver = false;
        UpdateStackVisuals();
    }

    public void CycleNextPaper()
    {
        // Wraps around: with 3 papers, index 2 advances to 0.
        currentIndex = (currentIndex + 1) % papers.Count;

        if (paperManager != null && paperManager.uiAudioSource != null && paperManager.pageFlipSound != null)
        {
            paperManager.uiAudioSource.PlayOneShot(paperManager.pageFlipSound);
        }

        UpdateStackVisuals();
    }

    private void UpdateStackVisuals()
    {
        for (int i = 0; i < papers.Count; i++)
        {
            if (papers[i] == null) continue;

            // visualIndex is the distance behind the top paper: with 4 papers and currentIndex 1,
            // paper 1 gets 0, paper 2 gets 1 and paper 0 gets 3; adding Count before the modulo
            // keeps it non-negative.
            int visualIndex = (i - currentIndex + papers.Count) % papers.Count;
            // Later siblings draw over earlier ones, so visualIndex 0 takes the last slot (Count -
            // 1) and the deepest paper takes slot 0.
            papers[i].transform.SetSiblingIndex(papers.Count - 1 - visualIndex);

            Image img = papers[i].GetComponent<Image>();
            UnityEngine.UI.Outline outline = papers[i].GetComponent<UnityEngine.UI.Outline>();

            // Papers without an Image keep their order but get no tint or outline change.
            if (img != null)
            {
                if (visualIndex == 0)
                {
                    img.color = topPaperColor;
                    if (outline != null)
                    {
                        // Ukážeme to jen, když je nad tím myš
                        outline.enabled = isMouseOver;
                        // Nastavíme barvu obrysu
                        outline.effectColor = outlineColor;
                    }
                }
                else
                {
                    img.color = backPaperColor;
                    if (outline != null) outline.enabled = false;
                }
            }
        }
    }
}
