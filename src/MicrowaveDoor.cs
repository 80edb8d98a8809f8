/*
 * Rotates a hinged microwave door about its local Z axis, between its starting rotation and
 * openAngle degrees past it. A click on the door in detail view gives only feedback: a locked door
 * shows lockedText as a monologue. The door opens and closes only when other scripts call
 * UnlockAndOpen or CloseDoor. Neither starts while the AnimateDoor coroutine runs, because
 * isAnimating guards each transition.
 */
using UnityEngine;
using System.Collections;

public class MicrowaveDoor : MonoBehaviour
{
    [Header("Nastavení otevírání")]
    public float openAngle = 110f; 
    public float openSpeed = 3f;
    /// <summary>
    /// Starts true, so the door counts as locked until UnlockAndOpen runs; CloseDoor sets it back
    /// to true.
    /// </summary>
    [HideInInspector] public bool isLocked = true;

    [Header("Monolog při zamčení")]
    public string lockedText = "Nejdřív musím vyřešit tu úlohu na displeji.";

    private bool isOpen = false;
    private bool isAnimating = false;
    private Quaternion closedRotation;
    private Collider doorCollider;

    void Start()
    {
        // Captured once, and every target rotation is built relative to it, so an angle of 0 means
        // the authored pose.
        closedRotation = transform.localRotation;
        doorCollider = GetComponent<Collider>();
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0) && !isAnimating && StationaryInteract.IsInDetailView())
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // RaycastAll rather than a single Raycast, so the door still registers when other
            // colliders lie in front of it along the ray.
            RaycastHit[] hits = Physics.RaycastAll(ray);

            foreach (RaycastHit hit in hits)
            {
                if (hit.collider == doorCollider)
                {
                    HandleDoorClick();
                    break;
                }
            }
        }
    }

    private void HandleDoorClick()
    {
        if (isLocked)
        {
            if (MonologueManager.Instance != null)
            {
                MonologueManager.Instance.ShowMonologue(lockedText);
            }
        }
        else
        {
            if (isOpen)
            {
                // Dvířka jsou otevřená – kliknutí jen zaloguje stav
                Debug.Log("Dvířka už jsou otevřená. Čekám na pizzu!");
            }
        }
    }

    public void UnlockAndOpen()
    {
        // The door unlocks even when it is already open or mid-animation; in that case no new
        // animation starts.
        isLocked = false; 
        if (!isOpen && !isAnimating) 
        {
            StartCoroutine(AnimateDoor(openAngle));
        }
    }

    public void CloseDoor()
    {
        if (isOpen && !isAnimating)
        {
            isLocked = true; 
            StartCoroutine(AnimateDoor(0f)); 
        }
    }

    private IEnumerator AnimateDoor(float targetZAngle)
    {
        isAnimating = true;

        Quaternion startRot = transform.localRotation;
        // Example: openAngle 110 gives the closed pose turned 110 degrees about local Z, while 0
        // gives exactly closedRotation.
        Quaternion endRot = closedRotation * Quaternion.Euler(0f, 0f, targetZAngle);

        float t = 0f;
        while (t < 1f)
        {
            // With openSpeed 3, t reaches 1 after about a third of a second.
            t += Time.deltaTime * openSpeed;
            // Smoothstep easing, so the door starts and stops gently instead of moving at constant
            // speed.
            float smoothedT = t * t * (3f - 2f * t); 
            transform.localRotation = Quaternion.Slerp(startRot, endRot, smoothedT);
            yield return null;
        }

        // Snaps to the exact end pose, because t usually overshoots 1 on the last frame.
        transform.localRotation = endRot;
        // The open state is set only once the animation ends, so isOpen stays false while the door
        // swings open.
        isOpen = (targetZAngle != 0f);
        isAnimating = false;
    }
}
