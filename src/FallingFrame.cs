using UnityEngine;
using System.Collections;

/// <summary>
/// Moves a wall frame down onto the ground with a scripted animation, then makes it inspectable.
/// </summary>
public class FallingFrame : MonoBehaviour
{
    public float delayAfterPC = 3.0f;
    [Header("Nastavení pádu")]
    public AudioClip fallSound;

    [Header("Ladění pozice")]
    public float fallDistance = 1.33f; // Vzdálenost, o kterou rámeček spadne na Y ose

    private AudioSource audioSource;
    private InspectTrigger inspectTrigger;
    private bool hasLanded = false;
    private bool fallTriggered = false; // Aby se to spouštělo jen jednou

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        inspectTrigger = GetComponent<InspectTrigger>();

        // Pro jistotu vypneme Rigidbody, pokud tam je, a budeme hýbat transformem
        Rigidbody rb = GetComponent<Rigidbody>();
        // Kinematic so physics does not compete with the transform animation.
        if (rb != null) rb.isKinematic = true;
    }

    public void TriggerFall()
    {
        // A second trigger during the delay or after landing is ignored.
        if (hasLanded || fallTriggered) return;
        fallTriggered = true;

        StartCoroutine(PádSequence());
    }

    private IEnumerator PádSequence()
    {
        // Počkáme zadanou dobu
        yield return new WaitForSeconds(delayAfterPC);

        // Cíl: spadnout na zem pomocí Y osy
        Vector3 startPos = transform.position;
        // Example: a 1.33 drop plus 0.15 along forward pulls the landed frame slightly away from
        // the wall.
        Vector3 endPos = new Vector3(startPos.x, startPos.y - fallDistance, startPos.z) + (transform.forward * 0.15f);

        Quaternion startRot = transform.rotation;
        // Zeroing the X angle lays the frame's pitch flat while keeping its yaw and roll.
        Quaternion endRot = Quaternion.Euler(0, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);

        float elapsed = 0f;
        float duration = 0.4f;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // Quadratic ease-in pro efekt těžkého pádu za gravitace
            float t = elapsed / duration;
            float curvedT = t * t;

            transform.position = Vector3.Lerp(startPos, endPos, curvedT);
            transform.rotation = Quaternion.Lerp(startRot, endRot, curvedT);

            yield return null;
        }

        // Snapped because the last frame's t can overshoot or undershoot 1.
        transform.position = endPos;
        transform.rotation = endRot;
        hasLanded = true;

        // Rámeček dá InspectTriggeru vědět, že už leží a může se na něj klikat
        if (inspectTrigger != null)
        {
            // Inspection becomes possible only after this point, so the minigame cannot start
            // while the frame is falling.
            inspectTrigger.isOnGround = true;
        }

        if (audioSource != null && fallSound != null)
        {
            audioSource.PlayOneShot(fallSound);
        }
    }
}
