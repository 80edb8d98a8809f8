/*
 * Runs a three-digit dial lock. Public step methods move one digit, redraw the texts and compare
 * the dial against correctCode after every change. A match plays the unlock clip and starts a
 * coroutine that swings the door. The colliders of the items inside are switched off in Start and
 * only turned back on once that swing finishes.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class CombinationLock : MonoBehaviour
{
    [Header("Nastavení kódu")]
    public int[] correctCode = new int[] { 2, 3, 7 };
    /// <summary>
    /// Dial state, one value per digit in the range 1 to 9; it starts at 1 1 1 and is shown by
    /// UpdateUI.
    /// </summary>
    private int[] currentDigits = new int[] { 1, 1, 1 };

    [Header("UI Texty číselníku")]
    public TextMeshProUGUI[] digitTexts;

    [Header("Animace Dvířek")]
    public Transform doorTransform;
    public Vector3 openRotation = new Vector3(0, 90, 0);
    public float openSpeed = 2f;

    [Header("Obsah skříňky")]
    public List<GameObject> itemsInside = new List<GameObject>();

    [Header("Audio")]
    public AudioSource audioSource;
    public AudioClip clickSound;
    public AudioClip unlockSound;

    /// <summary>
    /// Set once by Unlock and never cleared, so ChangeDigit ignores all input after the code is
    /// found.
    /// </summary>
    private bool isUnlocked = false;

    void Start()
    {
        if (audioSource == null) audioSource = GetComponent<AudioSource>();

        foreach (GameObject item in itemsInside)
        {
            if (item != null)
            {
                Collider col = item.GetComponent<Collider>();
                if (col != null) col.enabled = false;
            }
        }
        UpdateUI();
    }

    public void Digit1Up()  => ChangeDigit(0, 1);
    public void Digit1Down() => ChangeDigit(0, -1);
    public void Digit2Up()  => ChangeDigit(1, 1);
    public void Digit2Down() => ChangeDigit(1, -1);
    public void Digit3Up()  => ChangeDigit(2, 1);
    public void Digit3Down() => ChangeDigit(2, -1);

    private void ChangeDigit(int digitIndex, int direction)
    {
        if (isUnlocked) return;

        if (audioSource != null && clickSound != null)
        {
            audioSource.PlayOneShot(clickSound);
        }

        currentDigits[digitIndex] += direction;
        // Wraps within 1 to 9 with no zero: 9 plus 1 gives 10 and becomes 1, and 1 minus 1 gives 0
        // and becomes 9.
        if (currentDigits[digitIndex] > 9) currentDigits[digitIndex] = 1;
        if (currentDigits[digitIndex] < 1) currentDigits[digitIndex] = 9;

        UpdateUI();
        CheckCode();
    }

    private void UpdateUI()
    {
        // Walks digitTexts but reads currentDigits, so digitTexts must hold at most three entries;
        // null slots are skipped.
        for (int i = 0; i < digitTexts.Length; i++)
        {
            if (digitTexts[i] != null)
            {
                digitTexts[i].text = currentDigits[i].ToString();
            }
        }
    }

    private void CheckCode()
    {
        bool isCorrect = true;
        // Compares exactly three positions, so correctCode needs at least three entries; the first
        // mismatch ends the check.
        for (int i = 0; i < 3; i++)
        {
            if (currentDigits[i] != correctCode[i])
            {
                isCorrect = false;
                break;
            }
        }

        if (isCorrect) Unlock();
    }

    private void Unlock()
    {
        isUnlocked = true;

        if (audioSource != null && unlockSound != null)
        {
            audioSource.PlayOneShot(unlockSound);
        }

        StartCoroutine(OpenDoorRoutine());
    }

    private System.Collections.IEnumerator OpenDoorRoutine()
    {
        Quaternion startRot = doorTransform.localRotation;
        // The rotation is applied in the door's local frame, relative to where it starts. With
        // openSpeed 2 the timer reaches 1 after about half a second, and Slerp clamps any
        // overshoot to endRot.
        Quaternion endRot = startRot * Quaternion.Euler(openRotation);
        float timer = 0;

        while (timer < 1f)
        {
            timer += Time.deltaTime * openSpeed;
            doorTransform.localRotation = Quaternion.Slerp(startRot, endRot, timer);
            yield return null;
        }

        foreach (GameObject item in itemsInside)
        {
            if (item != null)
            {
                Collider col = item.GetComponent<Collider>();
                if (col != null) col.enabled = true;
            }
        }

        Debug.Log("Dvířka otevřena, věci lze nyní sebrat.");
    }
}
