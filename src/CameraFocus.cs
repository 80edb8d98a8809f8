/*
 * Moves the player's camera from its first-person mount to a fixed viewing pose and back. Interact
 * detaches the camera, disables the movement and look scripts, frees the cursor, and eases
 * position, rotation and field of view toward viewPosition. Escape runs the same coroutine in
 * reverse and reparents the camera. Other scripts read isViewing and isDeepViewing, and while
 * isDeepViewing is true this class leaves Escape to the close-up handling. Highlight and
 * Unhighlight toggle an Outline component when one is present.
 */
using UnityEngine;
using System.Collections;

public class CameraFocus : MonoBehaviour
{
    [Header("Nastavení pohledu")]
    public Transform viewPosition;

    [Header("Komponenty hráče")]
    public Camera playerCamera;
    public PlayerMovement playerMovementScript; 
    public MonoBehaviour playerCameraScript;

    [Header("Cinematic Efekt")]
    public float targetFOV = 85f;
    public float transitionDuration = 0.5f; 

    // Informace pro ostatní skripty (Diář, Nástěnka)
    [HideInInspector] 
    public bool isDeepViewing = false;

    private Outline outlineComponent;
    /// <summary>
    /// The camera mount saved on entering the view; the return path rebuilds its end pose from it.
    /// </summary>
    private Transform originalCamParent;
    private Vector3 originalCamLocalPos;
    private Quaternion originalCamLocalRot;
    private float originalFOV;

    /// <summary>
    /// Set at the start of the entry transition and cleared at the start of the exit, not when the
    /// camera arrives.
    /// </summary>
    public bool isViewing = false;
    private bool isTransitioning = false;

    void Start()
    {
        // Kotrola, zda jsou čisté reference
        if (playerCamera == null || playerMovementScript == null || playerCameraScript == null)
        {
            Debug.LogError("CameraFocus: Chybí Player Camera, Movement Script nebo Camera Script!");
            // Disabling the component stops Update, so Escape is no longer handled here.
            enabled = false;
            return;
        }

        originalFOV = playerCamera.fieldOfView;
        outlineComponent = GetComponent<Outline>();
        Unhighlight();
    }

    void Update()
    {
        if (isViewing)
        {
            // Checked every frame while viewing, so if anything re-enables these scripts they are
            // switched off again on the next frame.
            if (playerMovementScript != null && playerMovementScript.enabled)
                playerMovementScript.enabled = false;

            if (playerCameraScript != null && playerCameraScript.enabled)
                playerCameraScript.enabled = false;
        }

        if (isViewing && !isTransitioning && !isDeepViewing && Input.GetKeyDown(KeyCode.Escape))
        {
            if (InventoryManager.Instance != null && InventoryManager.Instance.IsInventoryOpen()) return;
            if (DiaryManager.Instance != null && DiaryManager.Instance.IsDiaryOpen()) return;

            StartCoroutine(TransitionToView(false));
        }
    }

    public void Highlight() { if (outlineComponent != null) outlineComponent.enabled = true; }
    public void Unhighlight() { if (outlineComponent != null) outlineComponent.enabled = false; }

    public void Interact()
    {
        // Ignored during a transition or while already viewing, so repeated interactions cannot
        // start overlapping coroutines.
        if (isViewing || isTransitioning) return;
        StartCoroutine(TransitionToView(true));
    }

    IEnumerator TransitionToView(bool toView)
    {
        isTransitioning = true;
        Unhighlight();

        Vector3 startPos, endPos;
        Quaternion startRot, endRot;
        float startFOV, endFOV;

        if (toView)
        {
            isViewing = true;
            PlayerState.SetInteracting(true);
            playerMovementScript.enabled = false;
            playerCameraScript.enabled = false;

            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;

            // Uvolnění kamery pro hladký přesun do 3D prostoru
            originalCamParent = playerCamera.transform.parent;
            originalCamLocalPos = playerCamera.transform.localPosition;
            originalCamLocalRot = playerCamera.transform.localRotation;

            // Detaching lets the camera move in world space without the player's transform
            // carrying it along during the glide.
            playerCamera.transform.SetParent(null);

            startPos = playerCamera.transform.position;
            startRot = playerCamera.transform.rotation;
            startFOV = playerCamera.fieldOfView;
            endPos = viewPosition.position;
            endRot = viewPosition.rotation;
            endFOV = targetFOV;
        }
        else
        {
            isViewing = false;
            PlayerState.SetInteracting(false);

            startPos = playerCamera.transform.position;
            startRot = playerCamera.transform.rotation;
            startFOV = playerCamera.fieldOfView;

            // The return target converts the saved local pose into world space through the saved
            // parent's current transform, giving the glide a world-space end point.
            endPos = originalCamParent.TransformPoint(originalCamLocalPos);
            
            // Bezpečný výpočet rotace pro návrat
            endRot = originalCamParent.rotation * originalCamLocalRot;

            endFOV = originalFOV;
        }

        float timer = 0;
        while (timer < transitionDuration)
        {
            timer += Time.deltaTime;
            float t = timer / transitionDuration;
            t = t * t * (3f - 2f * t); 

            playerCamera.transform.position = Vector3.Lerp(startPos, endPos, t);
            playerCamera.transform.rotation = Quaternion.Slerp(startRot, endRot, t);
            playerCamera.fieldOfView = Mathf.Lerp(startFOV, endFOV, t);

            yield return null;
        }

        if (toView)
        {
            // Snapping to the exact end pose is needed because the last eased t can fall short of
            // 1 when the timer overshoots the duration.
            playerCamera.transform.position = endPos;
            playerCamera.transform.rotation = endRot;
            playerCamera.fieldOfView = endFOV;
            
            MonologueTrigger monologueTrigger = GetComponent<MonologueTrigger>();
            if (monologueTrigger != null)
            {
                monologueTrigger.TriggerManually();
            }
        }
        else
        {
            // Vrátíme kameru zpět do hráče
            playerCamera.transform.SetParent(originalCamParent);
            playerCamera.transform.localPosition = originalCamLocalPos;
            playerCamera.transform.localRotation = originalCamLocalRot;
            
            playerCamera.fieldOfView = endFOV; 

            // Player control and the locked, hidden cursor come back only at the very end, after
            // the camera is mounted again.
            playerMovementScript.enabled = true;
            playerCameraScript.enabled = true;

            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }

        isTransitioning = false;
    }
}
