/*
 * Keeps at most one photo in hand as a UI image that follows the mouse, named by heldPhotoID,
 * which other scripts check to see whether a photo is being carried. HoldPhoto sets the id, sprite
 * and source TakeablePhoto; ClearCursor empties them; ReturnPhotoToBoard restores the source
 * before clearing. While a photo is held, Update tilts the image against sideways mouse motion as
 * a sway effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class PhotoCursorManager : MonoBehaviour
{
    public static PhotoCursorManager Instance;

    [Header("UI Nastavení")]
    public Image cursorImage;

    [Header("Fyzika houpání (Sway)")]
    public float swayMultiplier = 0.8f;
    public float maxSwayAngle = 25f;
    public float swaySmoothness = 12f;

    /// <summary>
    /// An empty string means nothing is held.
    /// </summary>
    [HideInInspector] public string heldPhotoID = "";
    [HideInInspector] public TakeablePhoto originalPhoto;

    private Vector3 lastMousePosition;
    private float currentRotationZ = 0f;

    void Awake()
    {
        if (Instance == null) Instance = this;
    }

    void Start()
    {
        // Starts empty, with the image hidden.
        ClearCursor();
        lastMousePosition = Input.mousePosition;
    }

    void Update()
    {
        if (!string.IsNullOrEmpty(heldPhotoID) && cursorImage.gameObject.activeSelf)
        {
            cursorImage.transform.position = Input.mousePosition;

            float deltaX = Input.mousePosition.x - lastMousePosition.x;
            // Example: the mouse moves 10 px right, giving a target of -8 degrees; moves of 32 px
            // or more hit the 25 degree clamp.
            float targetAngle = -deltaX * swayMultiplier;

            targetAngle = Mathf.Clamp(targetAngle, -maxSwayAngle, maxSwayAngle);

            // Mathf.Lerp clamps its factor; at 60 fps it is about 0.2, so each frame covers about
            // a fifth of the remaining angle.
            currentRotationZ = Mathf.Lerp(currentRotationZ, targetAngle, Time.deltaTime * swaySmoothness);
            cursorImage.transform.rotation = Quaternion.Euler(0, 0, currentRotationZ);

            lastMousePosition = Input.mousePosition;
        }
    }

    public void HoldPhoto(string id, Sprite photoSprite, TakeablePhoto source)
    {
        heldPhotoID = id;
        originalPhoto = source;

        if (cursorImage != null)
        {
            cursorImage.sprite = photoSprite;
            cursorImage.gameObject.SetActive(true);

            // Clears any old tilt and mouse position so the new photo does not jump on its first
            // frame.
            currentRotationZ = 0f;
            cursorImage.transform.rotation = Quaternion.identity;
            lastMousePosition = Input.mousePosition;
        }

        if (CursorManager.Instance != null) CursorManager.Instance.SetHoldCursor(true);
    }

    public void ClearCursor()
    {
        heldPhotoID = "";
        originalPhoto = null;

        if (cursorImage != null)
        {
            cursorImage.gameObject.SetActive(false);
            cursorImage.sprite = null;
            cursorImage.transform.rotation = Quaternion.identity;
        }

        if (CursorManager.Instance != null)
        {
            CursorManager.Instance.SetHoldCursor(false);
            CursorManager.Instance.SetDefaultCursor();
        }
    }

    public void ReturnPhotoToBoard()
    {
        if (originalPhoto != null)
        {
            // Without a source photo the cursor is still cleared, so the photo is simply dropped.
            originalPhoto.RestoreToBoard();
        }
        ClearCursor();
    }
}
