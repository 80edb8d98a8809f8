/*
 * Runs the close-up inspection of a frame. While inspecting, Update tilts the frame when the left
 * mouse button is held, and RotateRight and RotateLeft flip it by 180 degrees in a coroutine that
 * shares baseRotationY and the tilt fields with Update. StartInspecting restores the rotation
 * captured in Awake and hides the puzzle group, and StopInspecting halts any flip and lifts the
 * world blur. After each flip the code works out whether the back now faces the viewer. If it
 * does, it keeps puzzleGroup shown and asks a Tangle3DManager for its opening monologue.
 * ExitInspection hands closing to the InspectTrigger, which then calls StopInspecting.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class FrameInspector : MonoBehaviour
{
    [Header("Nastavení UI")]
    public GameObject inspectUIRoot;
    public GameObject puzzleGroup;
    public InspectTrigger triggerOnFrame;

    [Header("3D Náklon Myší")]
    public float mouseSensitivity = 2.5f;
    public float returnSpeed = 5f;
    public float maxTiltAngleFront = 12f;
    public float maxTiltAngleBack = 30f;

    [Header("Tilt Efekt (Zadní strana)")]
    public float backTiltIntensity = 5f;

    [Header("Cinematické Šipky")]
    public float flipSpeed = 1.5f;
    public AnimationCurve flipCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    [Header("Audio - Otáčení rámečku")]
    public AudioClip[] rotateSounds;
    public bool randomizePitch = true;
    public float minPitch = 0.9f;
    public float maxPitch = 1.1f;

    private AudioSource audioSource;
    private bool isInspecting = false;
    /// <summary>
    /// While true, Update skips all input and both rotate methods ignore clicks, so only
    /// RotateRoutine writes the rotation during a flip.
    /// </summary>
    private bool isRotating = false;
    /// <summary>
    /// Picks the tilt mode in Update and is recomputed only at the end of each flip and reset by
    /// StartInspecting.
    /// </summary>
    private bool showingBack = false;

    /// <summary>
    /// Tilt offsets in degrees, added on top of the base yaw, with pitch kept in X and yaw in Y.
    /// </summary>
    private float currentTiltX = 0f;
    private float currentTiltY = 0f;

    /// <summary>
    /// Accumulates every flip without wrapping, so two right flips from a yaw of 0 leave it at 360.
    /// </summary>
    private float baseRotationY;
    private Quaternion initialRotation;

    public bool IsInspecting()
    {
        return isInspecting;
    }

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        // Captured once, so StartInspecting and the back-side check in RotateRoutine always
        // measure against the frame's starting pose.
        initialRotation = transform.localRotation;
        baseRotationY = initialRotation.eulerAngles.y;
    }

    void Start()
    {
        if (inspectUIRoot != null)
        {
            inspectUIRoot.SetActive(false);
        }
    }

    void Update()
    {
        if (!isInspecting || isRotating) return;

        if (Input.GetMouseButton(0))
        {
            float maxTilt = showingBack ? maxTiltAngleBack : maxTiltAngleFront;

            // Front side: mouse deltas accumulate and are clamped. With sensitivity 2.5 and a
            // Mouse X of 1 each frame, yaw grows by 2.5 degrees a frame and stops at 12 after five
            // frames.
            if (!showingBack)
            {
                currentTiltY += Input.GetAxis("Mouse X") * mouseSensitivity;
                currentTiltX -= Input.GetAxis("Mouse Y") * mouseSensitivity;
                currentTiltX = Mathf.Clamp(currentTiltX, -maxTilt, maxTilt);
                currentTiltY = Mathf.Clamp(currentTiltY, -maxTilt, maxTilt);
            }
            else
            {
                // Back side: the absolute cursor position maps to -0.5..0.5 from the screen
                // centre. At the right edge normX is 0.5, so with an intensity of 5 the yaw eases
                // toward 2.5 degrees at a rate set by returnSpeed.
                float normX = (Input.mousePosition.x / Screen.width) - 0.5f;
                float normY = (Input.mousePosition.y / Screen.height) - 0.5f;

                currentTiltX = Mathf.Lerp(currentTiltX, -normY * backTiltIntensity, Time.deltaTime * returnSpeed);
                currentTiltY = Mathf.Lerp(currentTiltY, normX * backTiltIntensity, Time.deltaTime * returnSpeed);
            }
        }
        else
        {
            // With the button released, both tilts ease back toward zero rather than snapping.
            currentTiltX = Mathf.Lerp(currentTiltX, 0f, Time.deltaTime * returnSpeed);
            currentTiltY = Mathf.Lerp(currentTiltY, 0f, Time.deltaTime * returnSpeed);
        }

        transform.localRotation = Quaternion.Euler(currentTiltX, baseRotationY + currentTiltY, 0);
    }

    public void RotateRight()
    {
        if (!isRotating)
        {
            PlayRandomSound(rotateSounds);
            StartCoroutine(RotateRoutine(180f));
        }
    }

    public void RotateLeft()
    {
        if (!isRotating)
        {
            PlayRandomSound(rotateSounds);
            StartCoroutine(RotateRoutine(-180f));
        }
    }

    IEnumerator RotateRoutine(float angleAdd)
    {
        isRotating = true;

        // The puzzle group is shown for every flip so it is visible as the back turns into view.
        // It is hidden again below if the front ends up facing the viewer.
        if (puzzleGroup != null) puzzleGroup.SetActive(true);

        float startBaseY = baseRotationY;
        float endBaseY = baseRotationY + angleAdd;

        float t = 0f;
        while (t < 1f)
        {
            // The flip lasts about 1/flipSpeed seconds, about 0.67 s at 1.5, and flipCurve shapes
            // its easing. Tilt is held frozen because Update does not run during the flip.
            t += Time.deltaTime * flipSpeed;
            float curvedT = flipCurve.Evaluate(t);

            baseRotationY = Mathf.Lerp(startBaseY, endBaseY, curvedT);
            transform.localRotation = Quaternion.Euler(currentTiltX, baseRotationY + currentTiltY, 0);
            yield return null;
        }

        // Snaps to the exact target, since t can pass 1 on the last frame.
        baseRotationY = endBaseY;

        // From an initial yaw of 0, one right flip gives 180, which counts as the back. A second
        // flip gives 360 % 360 = 0, which counts as the front. A single left flip gives -180, and
        // Abs turns that into 180.
        float relativeAngle = Mathf.Round(Mathf.Abs((baseRotationY - initialRotation.eulerAngles.y) % 360f));
        showingBack = (Mathf.Approximately(relativeAngle, 180f) || Mathf.Approximately(relativeAngle, -180f));

        if (!showingBack && puzzleGroup != null)
        {
            puzzleGroup.SetActive(false);
        }

        if (showingBack)
        {
            // The manager is looked up on every arrival at the back, so the monologue trigger is
            // called after each such flip.
            Tangle3DManager tangle = Object.FindFirstObjectByType<Tangle3DManager>();
            if (tangle != null) tangle.TriggerInitialMonologue();
        }

        isRotating = false;
    }

    public void StartInspecting()
    {
        isInspecting = true;
        showingBack = false;

        // Each inspection starts from the front, with no tilt and the pose captured in Awake.
        baseRotationY = initialRotation.eulerAngles.y;
        currentTiltX = 0f;
        currentTiltY = 0f;
        transform.localRotation = initialRotation;

        if (puzzleGroup != null) puzzleGroup.SetActive(false);
        if (UIManager.Instance != null) UIManager.Instance.SetWorldBlur(true);
    }

    public void StopInspecting()
    {
        isInspecting = false;
        // Stops any flip in progress, so isRotating is cleared with it.
        StopAllCoroutines();
        isRotating = false;

        if (UIManager.Instance != null) UIManager.Instance.SetWorldBlur(false);
    }

    public void DropPlate()
    {
        if (puzzleGroup != null) puzzleGroup.SetActive(false);

        // Searches this frame's direct children for one named "Deska". It is detached into the
        // world so it falls on its own instead of moving with the frame.
        Transform plateTransform = transform.Find("Deska");
        if (plateTransform != null)
        {
            GameObject plate = plateTransform.gameObject;
            plate.transform.SetParent(null);
            // Unity's == sees a missing component as null in the editor too, where ?? would not,
            // so one is added when absent.
            Rigidbody rb = plate.GetComponent<Rigidbody>();
            if (rb == null) rb = plate.AddComponent<Rigidbody>();
            rb.useGravity = true;
            // A single impulse of 3 along the plate's own backward axis pushes it away as gravity
            // takes over.
            rb.AddRelativeForce(Vector3.back * 3.0f, ForceMode.Impulse);
        }
    }

    public void ExitInspection()
    {
        // Going through the trigger closes the panel, the minigame and the player lock together
        // with this inspector.
        if (triggerOnFrame != null) triggerOnFrame.CloseInspect();
    }

    private void PlayRandomSound(AudioClip[] soundArray)
    {
        // With no clips or no AudioSource, a flip plays silently. The chosen pitch stays on the
        // source for later sounds.
        if (soundArray == null || soundArray.Length == 0 || audioSource == null) return;
        AudioClip chosenSound = soundArray[Random.Range(0, soundArray.Length)];
        audioSource.pitch = randomizePitch ? Random.Range(minPitch, maxPitch) : 1f;
        audioSource.PlayOneShot(chosenSound);
    }
}
