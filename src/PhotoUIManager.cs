/*
 * Runs the photo close-up panel through a CanvasGroup. ShowUI fades it in and enables the take
 * button only for an active photo, and HideUI fades it out. The examine button swaps the panel for
 * the magnifying glass until StopExamining. The take button is locked after a successful take and
 * unlocked when a photo returns to the board.
 */
using UnityEngine;
using UnityEngine.UI; 
using System.Collections;

public class PhotoUIManager : MonoBehaviour
{
    [Header("Hlavní UI Panel")]
    public CanvasGroup uiCanvasGroup; 

    [Header("Tlačítka")]
    public Button takePhotoButton;
    public Button examineButton; 

    [Header("Lupa Mechanika")]
    public MagnifyingGlass magnifyingGlass; 

    private TakeablePhoto currentFocusedPhoto;

    void Start()
    {
        if (uiCanvasGroup != null)
        {
            uiCanvasGroup.alpha = 0f;
            uiCanvasGroup.interactable = false;
            uiCanvasGroup.blocksRaycasts = false;
        }
    }

    public void ShowUI(TakeablePhoto photoScript)
    {
        currentFocusedPhoto = photoScript;

        // Kontrolujeme, zda fotka reálně existuje a je aktivní
        if (currentFocusedPhoto == null || !currentFocusedPhoto.gameObject.activeSelf)
        {
            // A photo that has already been taken is inactive, so its close-up shows the button
            // locked.
            takePhotoButton.interactable = false;
        }
        else
        {
            takePhotoButton.interactable = true; 
        }

        StartCoroutine(FadeUI(1f));
    }

    public void HideUI()
    {
        StartCoroutine(FadeUI(0f));

        if (magnifyingGlass != null)
        {
            magnifyingGlass.Deactivate();
        }
    }

    public void OnTakePhotoClicked()
    {
        // Druhá kontrola pro jistotu - zabrání opakovanému proklikávání
        if (currentFocusedPhoto != null && currentFocusedPhoto.gameObject.activeSelf)
        {
            bool success = currentFocusedPhoto.TakeThisPhoto();
            if (success)
            {
                // A failed take, such as when no diary is held, leaves the button usable.
                takePhotoButton.interactable = false;
            }
        }
    }

    public void UnlockTakePhotoButton()
    {
        if (takePhotoButton != null)
        {
            takePhotoButton.interactable = true;
        }
    }

    public void OnExamineClicked()
    {
        if (magnifyingGlass != null)
        {
            magnifyingGlass.Activate(); 
            // Hidden instantly rather than faded, so the panel is out of the way as soon as the
            // magnifier starts.
            uiCanvasGroup.alpha = 0f;
            uiCanvasGroup.interactable = false;
            uiCanvasGroup.blocksRaycasts = false;
        }
    }

    public bool IsExamining()
    {
        return magnifyingGlass != null && magnifyingGlass.isActive;
    }

    public void StopExamining()
    {
        if (magnifyingGlass != null)
        {
            magnifyingGlass.Deactivate();

            uiCanvasGroup.alpha = 1f;
            uiCanvasGroup.interactable = true;
            uiCanvasGroup.blocksRaycasts = true;
        }
    }

    IEnumerator FadeUI(float targetAlpha)
    {
        // The interaction flags change before the fade, so a hiding panel stops taking clicks
        // immediately.
        if (targetAlpha > 0f)
        {
            uiCanvasGroup.interactable = true;
            uiCanvasGroup.blocksRaycasts = true;
        }
        else
        {
            uiCanvasGroup.interactable = false;
            uiCanvasGroup.blocksRaycasts = false;
        }

        float startAlpha = uiCanvasGroup.alpha;
        float t = 0f;
        while (t < 1f)
        {
            // t climbs by three times the frame time, so a fade lasts about a third of a second.
            // With dt = 0.1, the first frame reaches t = 0.3.
            t += Time.deltaTime * 3f;
            uiCanvasGroup.alpha = Mathf.Lerp(startAlpha, targetAlpha, t);
            yield return null;
        }
        uiCanvasGroup.alpha = targetAlpha;
    }
}
