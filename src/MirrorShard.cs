/*
 * Drives one shard in the mirror minigame. A press released within dragThreshold pixels counts as
 * a click and turns the shard one rotation step. Moving further drags it across a plane at its
 * current camera depth. On release after a drag, the shard snaps only if it is near its slot on
 * screen and at the correct step. Snapping activates the slot, notifies the manager and destroys
 * the shard; otherwise it returns to its start position. Update eases scale and rotation toward
 * targets, so hover and rotation changes animate. The static isDraggingAnyShard flag is shared by
 * all shards and read by the tilt scripts.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MirrorShard : MonoBehaviour
{
    [Header("Zapadnutí")]
    public Transform targetSlot;
    /// <summary>
    /// Maximum screen distance in pixels between the shard and its slot for a snap.
    /// </summary>
    public float snapTolerance = 50f;
    public Camera inspectCam;

    [Header("Rotace")]
    public int spravnyKrokRotace;
    [Tooltip("Kolikrát se musí kliknout, než udělá celé kolo (např. 6 pro šestiúhelník)")]
    public int celkovyPocetKroku = 6;
    /// <summary>
    /// Starting step, applied instantly in Start.
    /// </summary>
    public int aktualniKrokRotace = 3;
    public Vector3 osaRotace = new Vector3(0, 0, 1);

    [Header("Interaktivní efekty")]
    public GameObject ikonaRotace;
    public GameObject stinObjekt;
    public float zvetseniPriPrejeti = 1.10f;
    public float rychlostEfektu = 10f;

    [Header("Audio - Manipulace se střepem")]
    public AudioClip[] pickupSounds;
    public AudioClip[] rotateSounds;
    [Header("Audio - Randomizace")]
    public bool randomizePitch = true;
    public float minPitch = 0.9f;
    public float maxPitch = 1.1f;
    public bool randomizeVolume = true;
    [Range(0f, 1f)] public float minVolume = 0.2f;
    [Range(0f, 1f)] public float maxVolume = 0.8f;
    private AudioSource audioSource;

    /// <summary>
    /// Static, so it covers every shard: true from a press until release or disable.
    /// </summary>
    public static bool isDraggingAnyShard = false;
    private Vector3 startLocalPosition, startLocalScale;
    private Quaternion startLocalRotation;
    private float dragThreshold = 10f;
    /// <summary>
    /// Screen-space depth captured on press, so dragging stays at that distance from the camera.
    /// </summary>
    private float zCoord;
    /// <summary>
    /// Keeps the grab point under the cursor instead of jumping the shard's center to it.
    /// </summary>
    private Vector3 offset;
    private Vector2 mousePressStartPos;
    private bool isCurrentlyDraggingThis = false;
    private Vector3 targetScale;
    private Quaternion targetRotation;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        startLocalPosition = transform.localPosition;
        startLocalRotation = transform.localRotation;
        startLocalScale = transform.localScale;
        targetScale = startLocalScale;
        targetRotation = startLocalRotation;

        if (inspectCam == null) inspectCam = Camera.main;

        AplikovatRotaci();
        // Sets the actual rotation too, so the starting step is shown without an animated turn.
        transform.localRotation = targetRotation;

        if (ikonaRotace != null) ikonaRotace.SetActive(false);
        if (stinObjekt != null) stinObjekt.SetActive(false);
    }

    void Update()
    {
        transform.localScale = Vector3.Lerp(transform.localScale, targetScale, Time.deltaTime * rychlostEfektu);
        transform.localRotation = Quaternion.Slerp(transform.localRotation, targetRotation, Time.deltaTime * rychlostEfektu);
    }

    private void AplikovatRotaci()
    {
        // For example, step 3 of 6 gives 3 × 60 = 180 degrees about osaRotace, a half turn.
        float uhelNaOdstupňování = aktualniKrokRotace * (360f / celkovyPocetKroku);
        targetRotation = startLocalRotation * Quaternion.Euler(osaRotace * uhelNaOdstupňování);
    }

    void OnMouseEnter()
    {
        // Skipping hover while any shard is held stops other shards from enlarging as the dragged
        // one passes over them.
        if (!isDraggingAnyShard)
        {
            targetScale = startLocalScale * zvetseniPriPrejeti;
            if (ikonaRotace != null) ikonaRotace.SetActive(true);
            if (stinObjekt != null) stinObjekt.SetActive(true);
        }
    }

    void OnMouseExit()
    {
        // The shard stays enlarged while it is dragged, even when the cursor slips off its
        // collider.
        if (!isCurrentlyDraggingThis)
        {
            targetScale = startLocalScale;
            if (ikonaRotace != null) ikonaRotace.SetActive(false);
            if (stinObjekt != null) stinObjekt.SetActive(false);
        }
    }

    void OnMouseDown()
    {
        isDraggingAnyShard = true;
        // Reset on every press; OnMouseDrag decides later whether this press becomes a drag.
        isCurrentlyDraggingThis = false;
        mousePressStartPos = Input.mousePosition;

        if (ikonaRotace != null) ikonaRotace.SetActive(false);
        if (stinObjekt != null) stinObjekt.SetActive(false);

        zCoord = inspectCam.WorldToScreenPoint(transform.position).z;
        offset = transform.position - GetMouseAsWorldPoint();

        PlayRandomSound(pickupSounds);
    }

    void OnMouseDrag()
    {
        // Once the threshold is passed, the press counts as a drag until release, even if the
        // cursor comes back.
        if (Vector2.Distance(mousePressStartPos, Input.mousePosition) > dragThreshold)
        {
            isCurrentlyDraggingThis = true;
        }

        if (isCurrentlyDraggingThis)
        {
            targetScale = startLocalScale * zvetseniPriPrejeti;
            transform.position = GetMouseAsWorldPoint() + offset;
        }
    }

    // Closing the minigame mid-press means OnMouseUp never comes, so the hold is let go here.
    void OnDisable()
    {
        isDraggingAnyShard = false;
    }

    void OnMouseUp()
    {
        isDraggingAnyShard = false;
        targetScale = startLocalScale;

        if (ikonaRotace != null) ikonaRotace.SetActive(false);
        if (stinObjekt != null) stinObjekt.SetActive(false);

        if (!isCurrentlyDraggingThis)
        {
            aktualniKrokRotace++;
            // Wraps the step: with 6 steps, step 5 advances to 6 and becomes 0.
            if (aktualniKrokRotace >= celkovyPocetKroku)
            {
                aktualniKrokRotace = 0;
            }

            AplikovatRotaci();
            PlayRandomSound(rotateSounds);

            // Restores the hover scale, icon and shadow that were cleared just above.
            OnMouseEnter();
            return;
        }

        // Both points are compared in screen pixels, so depth difference is ignored.
        Vector2 posA = inspectCam.WorldToScreenPoint(transform.position);
        Vector2 posB = inspectCam.WorldToScreenPoint(targetSlot.position);

        if (Vector2.Distance(posA, posB) < snapTolerance &&
            aktualniKrokRotace == spravnyKrokRotace)
        {
            targetSlot.gameObject.SetActive(true);
            MirrorPuzzleManager manager = FindFirstObjectByType<MirrorPuzzleManager>();
            if (manager != null) manager.ShardPlaced();
            // Destroy disables the object first, so OnDisable clears the shared flag again.
            Destroy(gameObject);
        }
        else
        {
            // Only the position is reset; the rotation step is kept.
            transform.localPosition = startLocalPosition;
            OnMouseExit();
        }
    }

    private Vector3 GetMouseAsWorldPoint()
    {
        Vector3 mousePoint = Input.mousePosition;
        mousePoint.z = zCoord;
        // Reverses the projection from OnMouseDown using the stored depth.
        return inspectCam.ScreenToWorldPoint(mousePoint);
    }

    private void PlayRandomSound(AudioClip[] soundArray)
    {
        if (soundArray == null || soundArray.Length == 0 || audioSource == null) return;
        AudioClip clip = soundArray[Random.Range(0, soundArray.Length)];

        if (randomizePitch)
        {
            audioSource.pitch = Random.Range(minPitch, maxPitch);
        }
        else
        {
            audioSource.pitch = 1f;
        }

        // Full volume unless randomization is on.
        float volume = 1f;
        if (randomizeVolume)
        {
            volume = Random.Range(minVolume, maxVolume);
        }

        audioSource.PlayOneShot(clip, volume);
    }
}
