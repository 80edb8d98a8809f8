/*
 * Moves the main camera from the player to a fixed viewPosition and back, easing position,
 * rotation and field of view over transitionDuration. Interact starts the zoom-in, and ExitView,
 * triggered by Escape in Update, starts the zoom-out. Both run TransitionRoutine, and
 * isTransitioning refuses new requests until it ends. Going in, the routine saves the camera's
 * parent and local pose, unparents the camera, disables movement and a camera script and frees the
 * cursor. Coming out, it reparents the camera to that exact pose. The static
 * currentlyViewedInteractable records which instance holds the camera, and isDeepViewing, set by
 * other code, suppresses Escape.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Audio;

public class StationaryInteract : MonoBehaviour
{
    [Header("Nastavení pohledu")]
    public Transform viewPosition;
    public float transitionDuration = 0.5f;
    public float targetFOV = 60f;

    [HideInInspector] public bool isDeepViewing = false;

    [Header("Audio (Nové)")]
    public AudioSource audioSource;
    public AudioMixerGroup sfxMixerGroup;
    public AudioClip zoomInSound;
    public AudioClip zoomOutSound;

    private Camera playerCamera;
    private PlayerMovement playerMovementScript;
    private MonoBehaviour playerCameraScript;

    private Transform originalCamParent;
    private Vector3 originalCamLocalPos;
    private Quaternion originalCamLocalRot;
    private float originalFOV;

    private bool isViewing = false;
    private bool isTransitioning = false;
    private Outline outlineComponent;
    private Collider mainCollider;

    /// <summary>
    /// Shared by every instance, so IsInDetailView answers for the whole scene.
    /// </summary>
    private static StationaryInteract currentlyViewedInteractable = null;

    void Start()
    {
        playerCamera = Camera.main;
        playerMovementScript = playerCamera.GetComponentInParent<PlayerMovement>();
        // Takes the first MonoBehaviour component on the camera's object, which is disabled for
        // the duration of the view.
        playerCameraScript = playerCamera.GetComponent<MonoBehaviour>();
        // Read once at Start and used as the target FOV for every return.
        originalFOV = playerCamera.fieldOfView;

        outlineComponent = GetComponent<Outline>();
        if (outlineComponent != null) outlineComponent.enabled = false;

        mainCollider = GetComponent<Collider>();

        if (audioSource == null) audioSource = GetComponent<AudioSource>();
        if (audioSource != null && sfxMixerGroup != null)
        {
            audioSource.outputAudioMixerGroup = sfxMixerGroup;
        }
    }

    public bool IsViewing() { return isViewing; }
    public static bool IsInDetailView() { return currentlyViewedInteractable != null; }
    public bool IsThisObjectBeingViewed() { return currentlyViewedInteractable == this; }

    void Update()
    {
        if (isViewing && !isTransitioning && !isDeepViewing && Input.GetKeyDown(KeyCode.Escape))
        {
            if (InventoryManager.Instance != null && InventoryManager.Instance.IsInventoryOpen()) return;
            if (DiaryManager.Instance != null && DiaryManager.Instance.IsDiaryOpen()) return;
            // The paper manager is looked up on each Escape press while viewing. An open paper UI
            // keeps the view in place.
            PaperManager paperMgr = FindAnyObjectByType<PaperManager>();
            if (paperMgr != null && paperMgr.IsPaperUIOpen())
            {
                return;
            }

            ExitView();
        }
    }

    public void Highlight()
    {
        // No outline appears while this object is being viewed.
        if (!isViewing && outlineComponent != null) outlineComponent.enabled = true;
    }

    public void Unhighlight()
    {
        if (outlineComponent != null) outlineComponent.enabled = false;
    }

    public void Interact()
    {
        if (isViewing || isTransitioning) return;

        Unhighlight();

        if (audioSource != null && zoomInSound != null)
        {
            audioSource.PlayOneShot(zoomInSound);
        }

        StartCoroutine(TransitionRoutine(true));
    }

    public void ExitView()
    {
        if (!isViewing || isTransitioning) return;

        if (audioSource != null && zoomOutSound != null)
        {
            audioSource.PlayOneShot(zoomOutSound);
        }

        StartCoroutine(TransitionRoutine(false));
    }

    IEnumerator TransitionRoutine(bool toView)
    {
        isTransitioning = true;

        Vector3 startPos = playerCamera.transform.position;
        Quaternion startRot = playerCamera.transform.rotation;
        float startFOV = playerCamera.fieldOfView;

        if (toView)
        {
            // The collider stays off while viewing and is re-enabled only after the camera is back
            // at the player.
            if (mainCollider != null) mainCollider.enabled = false;

            isViewing = true;
            currentlyViewedInteractable = this;
            PlayerState.SetInteracting(true);

            if (playerMovementScript != null) playerMovementScript.enabled = false;
            if (playerCameraScript != null) playerCameraScript.enabled = false;

            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;

            originalCamParent = playerCamera.transform.parent;
            originalCamLocalPos = playerCamera.transform.localPosition;
            originalCamLocalRot = playerCamera.transform.localRotation;

            // Unparenting keeps the world pose, so the tween starts from where the camera was.
            playerCamera.transform.SetParent(null);
        }
        else
        {
            isViewing = false;
            // The static is cleared only if it still points here, so it cannot erase another
            // instance's view.
            if (currentlyViewedInteractable == this) currentlyViewedInteractable = null;

            // The player stays marked as interacting while the inventory is open, and also when no
            // InventoryManager exists.
            if (InventoryManager.Instance != null && !InventoryManager.Instance.IsInventoryOpen())
            {
                PlayerState.SetInteracting(false);
            }
        }

        float timer = 0f;
        // The return target is the saved local pose converted through the parent's current
        // transform.
        Vector3 targetPos = toView ? viewPosition.position : originalCamParent.TransformPoint(originalCamLocalPos);
        Quaternion targetRot = toView ? viewPosition.rotation : originalCamParent.rotation * originalCamLocalRot;
        float targetFOVVal = toView ? targetFOV : originalFOV;

        while (timer < transitionDuration)
        {
            timer += Time.deltaTime;
            // SmoothStep clamps to 0..1, so an overshooting timer still ends exactly on target. At
            // 0.25 s of 0.5 s, t is 0.5.
            float t = Mathf.SmoothStep(0f, 1f, timer / transitionDuration);

            playerCamera.transform.position = Vector3.Lerp(startPos, targetPos, t);
            playerCamera.transform.rotation = Quaternion.Slerp(startRot, targetRot, t);
            playerCamera.fieldOfView = Mathf.Lerp(startFOV, targetFOVVal, t);

            yield return null;
        }

        if (!toView)
        {
            // Only the zoom-out reparents the camera. After a zoom-in it stays unparented at
            // viewPosition until ExitView runs.
            playerCamera.transform.SetParent(originalCamParent);
            playerCamera.transform.localPosition = originalCamLocalPos;
            playerCamera.transform.localRotation = originalCamLocalRot;

            if (mainCollider != null) mainCollider.enabled = true;

            // CheckAndUnlockPlayer runs only after the camera has fully returned.
            if (InventoryManager.Instance != null) InventoryManager.Instance.CheckAndUnlockPlayer();
        }

        isTransitioning = false;
    }
}
