/*
 * Opens and closes a close-up view of the mirror. Interact disables player movement, marks the
 * player as interacting, and shows the inspect camera, blur and minigame root. It then frees the
 * cursor and calls the manager's StartInspecting. CloseInspect undoes each of those steps and
 * calls StopInspecting. While the view is open, Update closes it on Escape and tilts the visual
 * frame by mouse drag, unless a shard is held through MirrorShard's shared flag. Start hides all
 * three objects and records the frame's rest rotation, which every tilt is composed onto.
 */
using UnityEngine;

public class MirrorInspectTrigger : MonoBehaviour
{
    [Header("Propojení")]
    public MirrorPuzzleManager manager;
    public GameObject inspectCamera;
    public GameObject uiBlur;
    public GameObject celyObjektMinihry;

    [Header("Nastavení naklánění (Tažením)")]
    public Transform vizualniRamecek;
    public float rotacniRychlost = 5f;
    public Vector2 maximalniNaklon = new Vector2(25f, 25f);

    /// <summary>
    /// Gates all of Update; only Interact and CloseInspect change it.
    /// </summary>
    private bool isCurrentlyInspecting;
    private Quaternion originalRotation;
    /// <summary>
    /// Tilt offsets in degrees: rotX accumulates horizontal mouse motion and rotY vertical motion,
    /// each clamped to maximalniNaklon.
    /// </summary>
    private float rotX, rotY;

    void Start()
    {
        if (inspectCamera != null) inspectCamera.SetActive(false);
        if (uiBlur != null) uiBlur.SetActive(false);
        if (celyObjektMinihry != null) celyObjektMinihry.SetActive(false);

        if (vizualniRamecek != null)
        {
            // Captured once, so the frame must already be at rest when Start runs.
            originalRotation = vizualniRamecek.localRotation;
        }
    }

    void Update()
    {
        if (isCurrentlyInspecting)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                CloseInspect();
                // Return so the frame is not rotated again after CloseInspect has restored it.
                return;
            }

            if (vizualniRamecek != null)
            {
                // While a shard is being dragged, the mouse moves the shard instead of tilting the
                // frame.
                if (Input.GetMouseButton(0) && !MirrorShard.isDraggingAnyShard)
                {
                    rotX += Input.GetAxis("Mouse X") * rotacniRychlost;
                    rotY -= Input.GetAxis("Mouse Y") * rotacniRychlost;

                    rotX = Mathf.Clamp(rotX, -maximalniNaklon.x, maximalniNaklon.x);
                    rotY = Mathf.Clamp(rotY, -maximalniNaklon.y, maximalniNaklon.y);
                }
                else if (!Input.GetMouseButton(0))
                {
                    // Exponential ease: at 60 fps with speed 5, t is about 0.083, so each frame
                    // removes about 8% of the remaining tilt. While a shard is held with the
                    // button down, neither branch runs and the tilt stays frozen.
                    rotX = Mathf.Lerp(rotX, 0f, Time.deltaTime * rotacniRychlost);
                    rotY = Mathf.Lerp(rotY, 0f, Time.deltaTime * rotacniRychlost);
                }

                // Vertical drag maps to pitch about X and horizontal drag to yaw about Y. With the
                // default limits, a full right drag gives Euler(0, 25, 0) on top of the rest
                // rotation.
                vizualniRamecek.localRotation = originalRotation * Quaternion.Euler(rotY, rotX, 0);
            }
        }
    }

    public void Interact()
    {
        isCurrentlyInspecting = true;

        // Reset naklánění zrcadla při každém otevření zvlášť
        rotX = 0f;
        rotY = 0f;

        if (PlayerMovement.Instance != null)
            PlayerMovement.Instance.enabled = false;
        PlayerState.SetInteracting(true);

        if (inspectCamera != null) inspectCamera.SetActive(true);
        if (uiBlur != null) uiBlur.SetActive(true);

        if (celyObjektMinihry != null) celyObjektMinihry.SetActive(true);

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        if (manager != null) manager.StartInspecting();
    }

    public void CloseInspect()
    {
        isCurrentlyInspecting = false;

        if (inspectCamera != null) inspectCamera.SetActive(false);
        if (uiBlur != null) uiBlur.SetActive(false);

        if (celyObjektMinihry != null) celyObjektMinihry.SetActive(false);

        // Snaps straight back to rest without easing, because Update stops tilting once the flag
        // is cleared.
        if (vizualniRamecek != null) vizualniRamecek.localRotation = originalRotation;

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        if (PlayerMovement.Instance != null)
            PlayerMovement.Instance.enabled = true;
        PlayerState.SetInteracting(false);

        if (manager != null) manager.StopInspecting();
    }
}
