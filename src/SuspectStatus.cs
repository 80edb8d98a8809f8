/*
 * Marks a suspect page with one of two mutually exclusive circles, suspect or innocent, and plays
 * a scribble sound whenever a circle is drawn.
 */
using UnityEngine;

public class SuspectStatus : MonoBehaviour
{
    public GameObject suspectCircle;
    public GameObject innocentCircle;

    [Header("Audio")]
    public AudioSource audioSource;
    public AudioClip scribbleSound;

    // Volá se při odemknutí stránky
    public void SetDefaultSuspectState()
    {
        // Unlike the Mark methods, this shows the suspect circle even when it is already shown, so
        // the scribble plays on every call.
        if (suspectCircle != null)
        {
            suspectCircle.SetActive(true);
            PlayScribble();
        }
        if (innocentCircle != null)
        {
            innocentCircle.SetActive(false);
        }
    }

    public void MarkAsSuspect()
    {
        // Does nothing when the suspect circle is already showing, so repeated calls stay silent.
        if (suspectCircle != null && !suspectCircle.activeSelf)
        {
            suspectCircle.SetActive(true);
            if (innocentCircle != null) innocentCircle.SetActive(false);
            PlayScribble(); // Zní, protože se na stránce něco děje
        }
    }

    public void MarkAsInnocent()
    {
        if (innocentCircle != null && !innocentCircle.activeSelf)
        {
            innocentCircle.SetActive(true);
            if (suspectCircle != null) suspectCircle.SetActive(false);
            PlayScribble(); // Zní, protože se na stránce něco děje
        }
    }

    private void PlayScribble()
    {
        if (audioSource != null && scribbleSound != null)
            audioSource.PlayOneShot(scribbleSound);
    }
}
