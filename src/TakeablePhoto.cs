/*
 * Lets a board photo be taken into the player's hands and later put back. TakeThisPhoto refuses
 * with a monologue while a diary manager exists but no diary is held. Otherwise it plays a sound,
 * hands the photo to the cursor, opens the diary and swaps itself for its ghost. RestoreToBoard
 * reverses the swap and unlocks the take button.
 */
using UnityEngine;

public class TakeablePhoto : MonoBehaviour
{
    [Header("Nastavení pro Deník")]
    public string photoID = "nate"; 
    public Sprite uiPhotoSprite;    

    [Header("Nástěnka")]
    public GameObject ghostObject; 
    
    [Header("Zvuk a Monolog")]
    public AudioClip pickupSound;
    
    [TextArea]
    public string missingDiaryMonologue = "Where did I put my diary? I should find it first..."; 

    public bool TakeThisPhoto()
    {
        // 1. KONTROLA ZAMČENÍ
        if (DiaryManager.Instance != null && !DiaryManager.Instance.HasDiary())
        {
            if (MonologueManager.Instance != null)
            {
                MonologueManager.Instance.ShowMonologue(missingDiaryMonologue);
            }
            // Returning false keeps PhotoUIManager's take button unlocked.
            return false; 
        }

        if (pickupSound != null)
        {
            // PlayClipAtPoint plays from its own temporary object, so deactivating this photo
            // right afterwards does not cut the sound.
            AudioSource.PlayClipAtPoint(pickupSound, transform.position);
        }

        // Posíláme své ID, UI sprite fotky a sám sebe (jako TakeablePhoto).
        // Logika nastavení ikony a Deníku se odehrává uvnitř Kurzoru.
        if (PhotoCursorManager.Instance != null)
        {
            PhotoCursorManager.Instance.HoldPhoto(photoID, uiPhotoSprite, this);
        }

        // SAFETY GUARD u deníku
        if (DiaryManager.Instance != null)
        {
            DiaryManager.Instance.OpenDiary();
        }

        if (ghostObject != null) ghostObject.SetActive(true);
        gameObject.SetActive(false);

        return true;
    }

    public void RestoreToBoard()
    {
        if (ghostObject != null) ghostObject.SetActive(false);
        gameObject.SetActive(true);

        PhotoUIManager uiManager = FindAnyObjectByType<PhotoUIManager>();
        if (uiManager != null) uiManager.UnlockTakePhotoButton();
    }
}
