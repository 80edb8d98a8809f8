/*
 * Shows a full-size photo panel over a scrollable page. OpenGallery picks the photo and disables
 * the page's ScrollRect, and NextPhoto and PrevPhoto step through photoSprites with wrap-around.
 * Each time a photo comes up, a coroutine waits 0.1 s and then shows that photo's text from
 * photoMonologues. shownMonologues limits each photo's monologue to one showing until ResetSession
 * clears the flags. Escape or CloseGallery hides the panel and re-enables scrolling.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PhotoGalleryManager : MonoBehaviour
{
    [Header("UI Reference")]
    public GameObject galleryPanel;
    public Image bigDisplayImage;
    public ScrollRect webScrollRect;

    [Header("Data Fotek")]
    public Sprite[] photoSprites;

    [TextArea(2, 4)]
    public string[] photoMonologues;

    private int currentIndex = 0;
    /// <summary>
    /// Created in Awake with one flag per photo sprite.
    /// </summary>
    private bool[] shownMonologues;

    void Awake()
    {
        if (photoSprites != null)
        {
            shownMonologues = new bool[photoSprites.Length];
        }
    }

    void Start()
    {
        if (galleryPanel != null)
        {
            galleryPanel.SetActive(false);
        }
    }

    void Update()
    {
        if (galleryPanel != null && galleryPanel.activeSelf && Input.GetKeyDown(KeyCode.Escape))
        {
            CloseGallery();
        }
    }

    public void OpenGallery(int index)
    {
        currentIndex = index;
        if (galleryPanel != null)
        {
            galleryPanel.SetActive(true);
        }

        UpdateGalleryUI();

        if (webScrollRect != null)
        {
            webScrollRect.StopMovement();
            // Scrolling is stopped and disabled so the page behind the panel stays still while the
            // gallery is open.
            webScrollRect.enabled = false;
        }

        // Cancels any monologue still pending from an earlier opening before scheduling the new
        // one.
        StopAllCoroutines();
        StartCoroutine(DelayedMonologue());
    }

    private IEnumerator DelayedMonologue()
    {
        yield return new WaitForSeconds(0.1f);
        // Reads currentIndex when it fires, so if the photo changes within 0.1 s the monologue is
        // for the newer photo.
        TriggerMonologueForCurrent();
    }

    public void CloseGallery()
    {
        if (galleryPanel != null)
        {
            galleryPanel.SetActive(false);
        }
        
        if (webScrollRect != null)
        {
            webScrollRect.enabled = true;
        }
    }

    public void NextPhoto()
    {
        // Moves from the last photo back to index 0.
        currentIndex = (currentIndex + 1) % photoSprites.Length;
        UpdateGalleryUI();
        StartCoroutine(DelayedMonologue());
    }

    public void PrevPhoto()
    {
        // Adding the length keeps the result non-negative: at index 0 with 5 photos, (0 - 1 + 5) %
        // 5 = 4.
        currentIndex = (currentIndex - 1 + photoSprites.Length) % photoSprites.Length;
        UpdateGalleryUI();
        StartCoroutine(DelayedMonologue());
    }

    private void TriggerMonologueForCurrent()
    {
        // Photos beyond the end of the monologue array get no text. An empty string shows nothing
        // and leaves the flag unset.
        if (currentIndex < photoMonologues.Length && !shownMonologues[currentIndex])
        {
            string text = photoMonologues[currentIndex];
            if (!string.IsNullOrEmpty(text))
            {
                if (MonologueManager.Instance != null)
                {
                    MonologueManager.Instance.ShowMonologue(text);
                    // The flag is set only after a successful show, so a missing MonologueManager
                    // means the monologue is tried again next time.
                    shownMonologues[currentIndex] = true; 
                    Debug.Log("<color=green>Gallery Debug:</color> Spouštím monolog pro fotku " + currentIndex);
                }
                else
                {
                    Debug.LogError("<color=red>Gallery Error:</color> MonologueManager.Instance nenalezen!");
                }
            }
        }
    }

    private void UpdateGalleryUI()
    {
        // An index past the sprite array leaves the previous image on screen.
        if (bigDisplayImage != null && currentIndex < photoSprites.Length)
        {
            bigDisplayImage.sprite = photoSprites[currentIndex];
        }
    }

    public void ResetSession()
    {
        if (shownMonologues != null)
        {
            for (int i = 0; i < shownMonologues.Length; i++)
            {
                shownMonologues[i] = false;
            }
        }
        CloseGallery();
    }
}
