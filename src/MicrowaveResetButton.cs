/*
 * A physical reset button for the puzzle. In detail view it swaps the cursor while the pointer is
 * over its collider. On a click it plays the oven's click sound, starts a short press-and-return
 * animation and calls ResetPuzzle. wasHovering records whether the custom cursor is set, so the
 * default cursor is restored once when the pointer leaves, a press begins or detail view ends.
 * While isPushing is set, Update ignores input, so a click during the animation neither restarts
 * it nor resets the puzzle again.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;

public class MicrowaveResetButton : MonoBehaviour
{
    [Header("Animace zamáčknutí")]
    public PushAxis axis; 
    /// <summary>
    /// A local-space distance along the chosen axis; a negative value pushes in the opposite
    /// direction.
    /// </summary>
    public float pushDepth = 0.015f;    
    public float pushSpeed = 10f;

    [Header("Propojení s minihrou")]
    public MicrowavePuzzle puzzleScript; 

    [Header("Propojení s audiem")]
    public MicrowaveOven microwaveOvenScript;

    [Header("Nastavení Kurzorů")]
    public Texture2D interactiveCursor;
    public Vector2 hotSpot = Vector2.zero;

    private Vector3 startPos;
    private bool isPushing = false;
    private Collider btnCollider;
    private bool wasHovering = false;

    public enum PushAxis { X, Y, Z }

    void Start()
    {
        // The rest position is captured once; both legs of the animation start or end here.
        startPos = transform.localPosition;
        btnCollider = GetComponent<Collider>();
    }

    private Vector3 GetPushedPosition()
    {
        Vector3 offset = Vector3.zero;
        // Only the chosen axis gets the offset; for example, axis Z with depth 0.015 gives
        // startPos + (0, 0, 0.015).
        if (axis == PushAxis.X) offset = new Vector3(pushDepth, 0f, 0f);
        else if (axis == PushAxis.Y) offset = new Vector3(0f, pushDepth, 0f);
        else if (axis == PushAxis.Z) offset = new Vector3(0f, 0f, pushDepth);

        return startPos + offset;
    }

    void Update()
    {
        // Starting a press or leaving detail view restores the default cursor, if this button had
        // set its own.
        if (isPushing || !StationaryInteract.IsInDetailView())
        {
            if (wasHovering)
            {
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                wasHovering = false;
            }
            return;
        }

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // RaycastAll, so the button is found even behind other colliders on the ray.
        RaycastHit[] hits = Physics.RaycastAll(ray);
        bool hitButton = false;

        foreach (RaycastHit hit in hits)
        {
            if (hit.collider == btnCollider) { hitButton = true; break; }
        }

        if (hitButton)
        {
            if (!wasHovering)
            {
                Cursor.SetCursor(interactiveCursor, hotSpot, CursorMode.Auto);
                wasHovering = true;
            }

            if (Input.GetMouseButtonDown(0))
            {
                // The cursor is reset here because Update returns early for as long as the
                // animation runs.
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);

                // Zvuk kliknutí tlačítka
                if (microwaveOvenScript != null)
                {
                    microwaveOvenScript.PlayButtonClick();
                }

                StartCoroutine(PushAnimation());

                if (puzzleScript != null)
                {
                    // The puzzle ignores this call once solved, but the sound and animation still
                    // play.
                    puzzleScript.ResetPuzzle();
                }
            }
        }
        else
        {
            if (wasHovering)
            {
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                wasHovering = false;
            }
        }
    }

    IEnumerator PushAnimation()
    {
        isPushing = true;
        Vector3 pushedPos = GetPushedPosition();
        float t = 0f;

        while (t < 1f)
        {
            // With pushSpeed 10 each leg takes about 0.1 s, so a full press takes about 0.2 s.
            t += Time.deltaTime * pushSpeed;
            transform.localPosition = Vector3.Lerp(startPos, pushedPos, t);
            yield return null;
        }

        t = 0f;
        while (t < 1f)
        {
            t += Time.deltaTime * pushSpeed;
            transform.localPosition = Vector3.Lerp(pushedPos, startPos, t);
            yield return null;
        }

        // Snaps exactly back to rest, because t overshoots 1 on the last frame.
        transform.localPosition = startPos;
        isPushing = false;
    }
}
