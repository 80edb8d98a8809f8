/*
 * Tracks mirror puzzle progress and stores its physical stage in PlayerPrefs. StartInspecting and
 * StopInspecting toggle the camera, world blur and cursor, and gate Update. While inspecting,
 * Update slides the frame toward targetLocalX once the table shards are in, and tilts it with the
 * mouse. ShardPlaced is called for every placement, from dragged shards, the drop zone or
 * TryPlaceInventoryShard. It counts each placement and plays a click sound. Reaching tableShards
 * saves stage 1 and swaps the room models. Reaching totalShards saves stage 2, marks the puzzle
 * complete and queues the final monologue. Start restores the models from the saved stage.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class MirrorPuzzleManager : MonoBehaviour
{
    [Header("Kamery a Pohyb")]
    public Camera mirrorInspectCamera;
    public Transform mirrorFrame;
    /// <summary>
    /// Local X position the frame eases toward after the table shards are placed.
    /// </summary>
    public float targetLocalX;
    public float moveToCenterSpeed = 2.0f;

    [Header("Náklon (Paralaxa)")]
    public float mouseSensitivity = 2.5f;
    public float maxTiltAngle = 10f;
    public float returnSpeed = 5f;
    [Range(0f, 1f)]
    public float tiltReductionDuringPlacement = 0.3f;

    [Header("Stav Puzzle")]
    public int tableShards = 4;
    public int totalShards = 5;

    [Header("Inventář - Poslední střep")]
    public GameObject draggableInventoryShard;
    public InventoryItemData requiredShardData;
    /// <summary>
    /// Counts placements in this session only; it starts at zero on each load whatever stage was
    /// saved.
    /// </summary>
    private int placedShards = 0;

    [Header("Fyzické modely ve scéně (Místnost)")]
    public GameObject strepyMimo;
    public GameObject strepyVevnitr;
    public GameObject posledniStrep;

    [Header("Monolog na konci")]
    [TextArea(3, 10)]
    public string[] finalMonologueLines;
    public float monologueDelay = 1.0f;

    [Header("Audio - Zvuky zrcadla")]
    public AudioClip[] shardPlacedSounds; // Přetáhni sem zvuky cvaknutí
    public bool randomizePitch = true;
    public float minPitch = 0.9f;
    public float maxPitch = 1.1f;
    private AudioSource audioSource;

    /// <summary>
    /// Set when the count reaches tableShards and never cleared in this class.
    /// </summary>
    private bool shouldCenter = false;
    private bool isFullyCompleted = false;
    private bool isInspecting = false;
    private float currentTiltX = 0f;
    private float currentTiltY = 0f;
    private Quaternion initialFrameRot;

    public bool IsFullyCompleted()
    {
        return isFullyCompleted;
    }

    void Start()
    {
        audioSource = GetComponent<AudioSource>();

        if (mirrorInspectCamera != null) mirrorInspectCamera.gameObject.SetActive(false);
        if (mirrorFrame != null) initialFrameRot = mirrorFrame.localRotation;

        // Stage 0 is used when the key is absent, which shows the scattered shards outside the
        // mirror.
        int savedState = PlayerPrefs.GetInt("ZrcadloFyzickyStav", 0);
        UpdatePhysicalModels(savedState);
    }

    void Update()
    {
        if (!isInspecting) return;

        if (shouldCenter)
        {
            Vector3 pos = mirrorFrame.localPosition;
            // Per-frame exponential approach: at 60 fps with speed 2, each frame covers about 3%
            // of the remaining distance.
            pos.x = Mathf.Lerp(pos.x, targetLocalX, Time.deltaTime * moveToCenterSpeed);
            mirrorFrame.localPosition = pos;
        }

        HandleMirrorTilt();
    }

    private void HandleMirrorTilt()
    {
        float currentMaxTilt = maxTiltAngle;

        // The reduced range applies only between centering and completion; after completion the
        // full angle returns.
        if (shouldCenter && !isFullyCompleted)
        {
            currentMaxTilt *= tiltReductionDuringPlacement;
        }

        // A held shard suspends tilting, and the tilt eases back toward zero meanwhile.
        if (Input.GetMouseButton(0) && !MirrorShard.isDraggingAnyShard)
        {
            currentTiltY += Input.GetAxis("Mouse X") * mouseSensitivity;
            currentTiltX -= Input.GetAxis("Mouse Y") * mouseSensitivity;

            currentTiltX = Mathf.Clamp(currentTiltX, -currentMaxTilt, currentMaxTilt);
            currentTiltY = Mathf.Clamp(currentTiltY, -currentMaxTilt, currentMaxTilt);
        }
        else
        {
            currentTiltX = Mathf.Lerp(currentTiltX, 0f, Time.deltaTime * returnSpeed);
            currentTiltY = Mathf.Lerp(currentTiltY, 0f, Time.deltaTime * returnSpeed);
        }

        // The second clamp handles a limit that shrinks while the mouse is up. For example, a tilt
        // of 8 drops to 3 on the frame centering begins, rather than waiting for the ease.
        currentTiltX = Mathf.Clamp(currentTiltX, -currentMaxTilt, currentMaxTilt);
        currentTiltY = Mathf.Clamp(currentTiltY, -currentMaxTilt, currentMaxTilt);

        if (mirrorFrame != null)
        {
            Quaternion targetTilt = Quaternion.Euler(currentTiltX, currentTiltY, 0f);
            mirrorFrame.localRotation = initialFrameRot * targetTilt;
        }
    }

    public void StartInspecting()
    {
        isInspecting = true;
        if (mirrorInspectCamera != null) mirrorInspectCamera.gameObject.SetActive(true);
        if (UIManager.Instance != null) UIManager.Instance.SetWorldBlur(true);

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    public void StopInspecting()
    {
        isInspecting = false;
        if (mirrorInspectCamera != null) mirrorInspectCamera.gameObject.SetActive(false);
        if (UIManager.Instance != null) UIManager.Instance.SetWorldBlur(false);

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    public bool IsInspecting() => isInspecting;

    public void ShardPlaced()
    {
        // The count is raised before the checks. With the defaults 4 and 5, the fourth call
        // centers the frame and the fifth completes the puzzle, while other calls only play a
        // sound.
        placedShards++;

        PlayRandomSound(shardPlacedSounds);

        // Equality checks make each branch fire once. Calls past totalShards do nothing but play
        // the sound.
        if (placedShards == tableShards)
        {
            shouldCenter = true;
            // Save writes the stage immediately instead of waiting for application quit.
            PlayerPrefs.SetInt("ZrcadloFyzickyStav", 1);
            PlayerPrefs.Save();
            UpdatePhysicalModels(1);
        }
        else if (placedShards == totalShards)
        {
            isFullyCompleted = true;
            PlayerPrefs.SetInt("ZrcadloFyzickyStav", 2);
            PlayerPrefs.Save();
            UpdatePhysicalModels(2);
            StartCoroutine(DelayedMonologueRoutine(monologueDelay));
        }
    }

    private void PlayRandomSound(AudioClip[] soundArray)
    {
        if (soundArray == null || soundArray.Length == 0 || audioSource == null) return;
        // The integer Random.Range excludes its upper bound, so any index from 0 to Length - 1 can
        // be chosen.
        AudioClip clip = soundArray[Random.Range(0, soundArray.Length)];

        if (randomizePitch)
        {
            audioSource.pitch = Random.Range(minPitch, maxPitch);
        }
        else
        {
            audioSource.pitch = 1f;
        }
        audioSource.PlayOneShot(clip);
    }

    /// <summary>
    /// Stage 0 shows the outer shards, stage 1 the inner shards, and stage 2 also the last shard.
    /// Any other value leaves the models untouched.
    /// </summary>
    private void UpdatePhysicalModels(int state)
    {
        if (state == 0)
        {
            if (strepyMimo != null) strepyMimo.SetActive(true);
            if (strepyVevnitr != null) strepyVevnitr.SetActive(false);
            if (posledniStrep != null) posledniStrep.SetActive(false);
        }
        else if (state == 1)
        {
            if (strepyMimo != null) strepyMimo.SetActive(false);
            if (strepyVevnitr != null) strepyVevnitr.SetActive(true);
            if (posledniStrep != null) posledniStrep.SetActive(false);
        }
        else if (state == 2)
        {
            if (strepyMimo != null) strepyMimo.SetActive(false);
            if (strepyVevnitr != null) strepyVevnitr.SetActive(true);
            if (posledniStrep != null) posledniStrep.SetActive(true);
        }
    }

    private IEnumerator DelayedMonologueRoutine(float delay)
    {
        yield return new WaitForSeconds(delay);

        // All lines are passed in array order within a single frame, with no wait between them.
        if (MonologueManager.Instance != null && finalMonologueLines.Length > 0)
        {
            foreach (string line in finalMonologueLines)
            {
                MonologueManager.Instance.ShowMonologue(line);
            }
        }
    }

    public void TryPlaceInventoryShard(InventoryItemData usedItem)
    {
        // Inventory use is ignored unless the mirror view is open.
        if (!isInspecting) return;

        if (usedItem == requiredShardData)
        {
            // The activeSelf check limits this to one placement: once the draggable shard is
            // active, further uses do nothing.
            if (draggableInventoryShard != null && !draggableInventoryShard.activeSelf)
            {
                draggableInventoryShard.SetActive(true);

                if (InventoryManager.Instance != null)
                {
                    InventoryManager.Instance.RemoveItem(usedItem.name);
                }
                ShardPlaced();
            }
        }
    }
}
