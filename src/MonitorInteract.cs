/*
 * Moves the player camera between its normal first-person mount and a fixed viewing pose in front
 * of a monitor, and back again. Interact starts the move in and Escape in Update starts the move
 * out. Both run the TransitionToView coroutine, which unparents the camera, blends position,
 * rotation and field of view along a smoothstep curve, then sets the exact end pose. While the
 * player is seated, the movement and camera scripts are disabled and the cursor is freed; leaving
 * restores them. The isViewing and isTransitioning flags gate each entry point so only one
 * transition runs at a time.
 */
using UnityEngine;
using UnityEngine.Audio;

public class MonitorInteract : MonoBehaviour
{
    [Header("Nastavení pohledu")]
    public Transform viewPosition;
    /// <summary>
    /// Length in seconds of each camera blend. At zero or below, the blend loop never runs and the
    /// camera jumps straight to its end pose.
    /// </summary>
    public float transitionDuration = 0.5f;

    [Header("Komponenty hráče")]
    public Camera playerCamera;
    public PlayerMovement playerMovementScript;
    /// <summary>
    /// Only ever enabled or disabled here, never called, so any mouse-look script can be assigned.
    /// </summary>
    public MonoBehaviour playerCameraScript;

    [Header("Cinematic Efekt")]
    public float targetFOV = 85f;

    [Header("Post-Processing Vylepšení")]
    public GameObject focusVolume;

    [Header("Puzzle Eventy")]
    public FallingFrame fallingFrame; // Pro pád rámečku

    [Header("Zvuky (Zasednutí a Odchod)")]
    public AudioSource audioSource;
    public AudioMixerGroup sfxMixerGroup;
    public AudioClip[] sitDownSounds;
    public AudioClip[] leaveSounds;
    public bool randomizePitch = true;
    public float minPitch = 0.95f;
    public float maxPitch = 1.05f;

    private Outline outlineComponent;
    /// <summary>
    /// These three are captured on each move in, just before the camera is unparented. The move out
    /// uses them both to compute its world-space target and to reattach the camera to the same
    /// parent with the same local offset.
    /// </summary>
    private Transform originalCamParent;
    private Vector3 originalCamLocalPos;
    private Quaternion originalCamLocalRot;
    /// <summary>
    /// Read once in Start, so every return blend ends at the field of view the camera had when this
    /// component started.
    /// </summary>
    private float originalFOV;
    /// <summary>
    /// isViewing flips at the start of each transition, so it is already true while the camera is
    /// still moving in and already false while it moves out. isTransitioning stays true for the
    /// whole coroutine and blocks both Interact and Escape.
    /// </summary>
    private bool isViewing = false;
    private bool isTransitioning = false;
    private Collider mainCollider;

    /// <summary>
    /// PCManager reads this every frame to decide on click sounds and password field focus. It is
    /// true during the blend in as well.
    /// </summary>
    public bool IsViewing() => isViewing;

    void Start()
    {
        // Routes the sit and leave sounds through the mixer group only when both are assigned.
        // Otherwise the source keeps its existing output.
        if (audioSource != null && sfxMixerGroup != null)
        {
            audioSource.outputAudioMixerGroup = sfxMixerGroup;
        }

        // Every transition dereferences these three, so the component disables itself, which stops
        // Update. The early return also leaves originalFOV, the collider and the outline uncached.
        if (playerCamera == null || playerMovementScript == null || playerCameraScript == null)
        { 
            Debug.LogError("MonitorInteract: Chybí komponenty hráče!"); 
            enabled = false; 
            return; 
        }
        originalFOV = playerCamera.fieldOfView;
        mainCollider = GetComponent<Collider>();
        
        outlineComponent = GetComponent<Outline>();
        // The outline starts hidden. Highlight shows it, and each transition hides it again
        // through Unhighlight.
        if (outlineComponent != null) outlineComponent.enabled = false;
        
        if (focusVolume != null) focusVolume.SetActive(false);
    }

    void Update()
    {
        // Escape only counts once the player is fully seated; during either blend it is ignored.
        if (isViewing && !isTransitioning)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Each open overlay claims Escape first, so closing the inventory, the diary, the
                // gallery panel or an active cutscene canvas never also stands the player up.
                if (InventoryManager.Instance != null && InventoryManager.Instance.IsInventoryOpen())
                {
                    return; 
                }

                if (DiaryManager.Instance != null && DiaryManager.Instance.IsDiaryOpen())
                {
                    return;
                }

                PhotoGalleryManager gallery = Object.FindFirstObjectByType<PhotoGalleryManager>();
                if (gallery != null && gallery.galleryPanel.activeSelf)
                {
                    return;
                }
                
                // This check only applies after the revelation has started. While its canvas is
                // active Escape does nothing; EndCutscene deactivates the canvas, after which
                // leaving works again.
                if (RevelationController.revelationPlayed && Object.FindFirstObjectByType<RevelationController>() != null) 
                {
                    RevelationController rev = Object.FindFirstObjectByType<RevelationController>();
                    if (rev.cutsceneCanvas != null && rev.cutsceneCanvas.gameObject.activeInHierarchy) return;
                }

                PlayRandomSound(leaveSounds);
                StartCoroutine(TransitionToView(false));
            }
        }
    }

    public void Highlight() { if (outlineComponent != null) outlineComponent.enabled = true; }
    public void Unhighlight() { if (outlineComponent != null) outlineComponent.enabled = false; }

    public void Interact()
    {
        // Re-entry guard: a click while seated or mid-blend does nothing.
        if (isViewing || isTransitioning) return;
        
        MirrorPuzzleManager mpm = Object.FindAnyObjectByType<MirrorPuzzleManager>(FindObjectsInactive.Include);
        RevelationController rev = Object.FindAnyObjectByType<RevelationController>(FindObjectsInactive.Include);
        
        // Once the mirror puzzle reports complete and the revelation has not yet run, the player
        // is seated without the sit-down sound or monologue, and the cutscene starts in the same
        // call. After that, revelationPlayed is true and later interactions take the ordinary path
        // below.
        if (mpm != null && mpm.IsFullyCompleted() && !RevelationController.revelationPlayed)
        {
            StartCoroutine(TransitionToView(true)); 
            if (rev != null) rev.StartRevelation();
            return;
        }

        MonologueTrigger monologueTrigger = GetComponent<MonologueTrigger>();
        if (monologueTrigger != null)
        {
            monologueTrigger.TriggerManually();
        }

        PlayRandomSound(sitDownSounds);
        StartCoroutine(TransitionToView(true));
    }
    
    private void PlayRandomSound(AudioClip[] soundArray)
    {
        if (soundArray == null || soundArray.Length == 0 || audioSource == null) return;

        // The integer Random.Range excludes its upper bound, so with three clips the index is 0, 1
        // or 2. The float overload used for pitch can return either bound.
        int randomIndex = Random.Range(0, soundArray.Length);
        
        // Pitch is written on the shared source every time, so a random pitch left over from an
        // earlier call is reset to 1 when randomizing is off.
        if (randomizePitch)
        {
            audioSource.pitch = Random.Range(minPitch, maxPitch);
        }
        else
        {
            audioSource.pitch = 1f;
        }
        
        audioSource.PlayOneShot(soundArray[randomIndex]);
    }

    private System.Collections.IEnumerator TransitionToView(bool toView)
    {
        isTransitioning = true;
        Unhighlight();

        Vector3 startPos, endPos;
        Quaternion startRot, endRot;
        float startFOV, endFOV;

        if (toView)
        {
            // The collider is off while the player is seated and comes back only after the return
            // blend has finished.
            if (mainCollider != null) mainCollider.enabled = false;
            if (focusVolume != null) focusVolume.SetActive(true);
            
            isViewing = true;
            PlayerState.SetInteracting(true);
            playerMovementScript.enabled = false;
            playerCameraScript.enabled = false;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;

            // Saved before detaching, because once the camera has no parent its local values would
            // equal its world values.
            originalCamParent = playerCamera.transform.parent;
            originalCamLocalPos = playerCamera.transform.localPosition;
            originalCamLocalRot = playerCamera.transform.localRotation;

            // Detaching lets the camera move in world space apart from the disabled player rig.
            // SetParent keeps the world pose by default, so nothing jumps on this frame.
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
            // Flags clear at the start of the move out, so IsViewing is already false while the
            // camera travels back.
            isViewing = false;
            PlayerState.SetInteracting(false);
            
            // The gallery reset and the frame fall happen on every leave, before the blend begins.
            PhotoGalleryManager gallery = Object.FindFirstObjectByType<PhotoGalleryManager>();
            if (gallery != null) gallery.ResetSession();
            
            // SPUŠTĚNÍ PÁDU RÁMEČKU
            if (fallingFrame != null) fallingFrame.TriggerFall();

            startPos = playerCamera.transform.position;
            startRot = playerCamera.transform.rotation;
            startFOV = playerCamera.fieldOfView;

            // The target comes from the parent's pose at the moment of leaving, so the camera
            // returns to its mount even if the rig has moved since it sat down.
            endPos = originalCamParent.TransformPoint(originalCamLocalPos);
            endRot = originalCamParent.rotation * originalCamLocalRot;
            endFOV = originalFOV;
        }

        float timer = 0f;
        while (timer < transitionDuration)
        {
            timer += Time.deltaTime;
            float t = timer / transitionDuration;
            // Smoothstep easing: 0.25 maps to 0.15625 and 0.5 maps to 0.5. On the last frame the
            // raw t can pass 1, and the cubic then falls back (1.1 maps to 0.968), so the loop
            // alone can stop short of the target.
            t = t * t * (3f - 2f * t);

            playerCamera.transform.position = Vector3.Lerp(startPos, endPos, t);
            playerCamera.transform.rotation = Quaternion.Slerp(startRot, endRot, t);
            playerCamera.fieldOfView = Mathf.Lerp(startFOV, endFOV, t);

            yield return null;
        }

        // This is why the end pose is written explicitly after the loop. Moving in leaves the
        // camera unparented at the view pose; moving out reparents it with its exact local offset
        // before giving control and the locked cursor back.
        if (toView)
        {
            playerCamera.transform.position = endPos;
            playerCamera.transform.rotation = endRot;
            playerCamera.fieldOfView = endFOV;
        }
        else
        {
            playerCamera.transform.SetParent(originalCamParent);
            playerCamera.transform.localPosition = originalCamLocalPos;
            playerCamera.transform.localRotation = originalCamLocalRot;
            playerCamera.fieldOfView = endFOV;

            if (mainCollider != null) mainCollider.enabled = true;
            if (focusVolume != null) focusVolume.SetActive(false);

            playerMovementScript.enabled = true;
            playerCameraScript.enabled = true;
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }

        isTransitioning = false;
    }
}
