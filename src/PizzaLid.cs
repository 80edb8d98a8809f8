/*
 * Lets the player drag a pizza box lid open with vertical mouse movement in detail view. While
 * dragging, the mouse's Y axis moves currentAngle between 0 and maxOpenAngle. Releasing at or
 * beyond snapThreshold locks the lid fully open; any other release lets Update swing it shut
 * again. Interaction pauses, and any drag is cancelled, while the inventory, the diary or a note
 * is open. The lid swaps the cursor on hover and plays its open sound once per drag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PizzaLid : MonoBehaviour
{
    [Header("Nastavení limitů")]
    public float maxOpenAngle = 160f;
    public float sensitivity = 0.5f;
    public float snapThreshold = 140f; 
    public float returnSpeed = 5f;

    [Header("Kurzor")]
    public Texture2D interactiveCursor;
    public Vector2 hotSpot = Vector2.zero;

    [Header("Audio")]
    public AudioSource audioSource;
    public AudioClip openSound;

    private float currentAngle = 0f;
    private bool isDragging = false;
    private bool isLockedOpen = false; 
    private Collider lidCollider;
    private bool hasPlayedSoundThisDrag = false;
    private bool wasHovering = false;

    void Start()
    {
        lidCollider = GetComponent<Collider>();
        // Falls back to an AudioSource on the same object when none is assigned.
        if (audioSource == null) audioSource = GetComponent<AudioSource>();
    }

    void Update()
    {
        if (!isDragging)
        {
            float targetAngle = isLockedOpen ? maxOpenAngle : 0f;
            // Moves at returnSpeed × 100 degrees per second. With returnSpeed 5, a lid at 100
            // degrees shuts in 0.2 s, and a locked lid is carried up to maxOpenAngle.
            currentAngle = Mathf.MoveTowards(currentAngle, targetAngle, returnSpeed * 100f * Time.deltaTime);
            ApplyRotation();
        }

        // Kontrola IsAnyUIOpen() zastaví interakci při čtení knihy/notýsku
        if (StationaryInteract.IsInDetailView() && !isLockedOpen && !IsAnyUIOpen())
        {
            // Once locked open, the lid takes no more input.
            HandleInteraction();
        }
        else if (isDragging)
        {
            // Ends a drag that was in progress when one of the conditions above stopped holding,
            // and restores the default cursor.
            isDragging = false;
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }
    }

    void HandleInteraction()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        bool isHovering = false;
        
        // A single Raycast uses only the nearest hit, so anything in front of the lid blocks both
        // hovering and grabbing.
        if (Physics.Raycast(ray, out RaycastHit hit))
        {
            if (hit.collider == lidCollider)
            {
                // wasHovering persists across frames, so the cursor is reset only once after the
                // pointer leaves.
                isHovering = wasHovering = true;
                if (!isDragging) Cursor.SetCursor(interactiveCursor, hotSpot, CursorMode.Auto);
                if (Input.GetMouseButtonDown(0)) 
                {
                    isDragging = true;
                    hasPlayedSoundThisDrag = false; 
                }
            }
        }

        // Away from the lid and not dragging, the lid's cursor is given back once.
        if (wasHovering && !isHovering && !isDragging)
        {
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            wasHovering = false;
        }

        if (isDragging)
        {
            float mouseY = Input.GetAxis("Mouse Y");

            // The sound waits for real movement, so a click without a drag stays silent.
            if (!hasPlayedSoundThisDrag && Mathf.Abs(mouseY) > 0.01f)
            {
                if (audioSource != null && openSound != null)
                {
                    audioSource.pitch = Random.Range(0.9f, 1.1f);
                    audioSource.PlayOneShot(openSound);
                }
                hasPlayedSoundThisDrag = true;
            }

            // Adds the per-frame mouse delta times sensitivity × 100. A Mouse Y of 0.2 with
            // sensitivity 0.5 adds 10 degrees, and moving the mouse down closes the lid.
            currentAngle += mouseY * sensitivity * 100f;
            currentAngle = Mathf.Clamp(currentAngle, 0f, maxOpenAngle);
            ApplyRotation();

            // A release is noticed only while HandleInteraction runs. Below the threshold, the lid
            // is left to Update, which returns it to 0.
            if (Input.GetMouseButtonUp(0))
            {
                isDragging = false;
                if (currentAngle >= snapThreshold)
                {
                    isLockedOpen = true;
                    Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                }
            }
        }
    }

    bool IsAnyUIOpen()
    {
        if (InventoryManager.Instance != null && InventoryManager.Instance.IsInventoryOpen()) return true;
        if (DiaryManager.Instance != null && DiaryManager.Instance.IsDiaryOpen()) return true;

        // Detekce otevřeného notýsku
        ReadNote readNote = FindAnyObjectByType<ReadNote>();
        // Searches the scene for a ReadNote on every call and treats its active noteUI as an open
        // note.
        if (readNote != null && readNote.noteUI.activeSelf) return true;

        return false;
    }

    void ApplyRotation()
    {
        // Replaces the whole local rotation, so the closed lid sits at Euler(0, 0, 0) and opening
        // turns it about local Y.
        transform.localRotation = Quaternion.Euler(0f, currentAngle, 0f);
    }
}
