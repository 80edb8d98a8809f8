/*
 * Checks one single-character diary field against a letter taken from its object's name. A correct
 * letter plays a random clip, saves a solved flag in PlayerPrefs and locks the field. A wrong one
 * turns red, blocks input briefly, then clears and refocuses. At Start a saved flag locks the
 * field at once.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class DiaryCipherSlot : MonoBehaviour
{
    private TMP_InputField inputField;
    private string correctLetter;

    [Header("Barvy")]
    public Color normalColor = Color.black;
    public Color errorColor = Color.red;

    [Header("Audio")]
    public AudioSource audioSource;
    public AudioClip[] correctLetterSounds;

    void Start()
    {
        inputField = GetComponent<TMP_InputField>();

        // Správná písmena čteme z názvu (např. "N", "J")
        correctLetter = gameObject.name.ToUpper();
        inputField.characterLimit = 1;
        inputField.characterValidation = TMP_InputField.CharacterValidation.Alphanumeric;

        if (audioSource == null) audioSource = GetComponent<AudioSource>();

        // Záchranná síť: Nahrání stavu z paměti
        string saveKey = "CipherSolved_" + correctLetter;
        if (PlayerPrefs.GetInt(saveKey, 0) == 1)
        {
            // This runs before the listener is added below, so filling in the restored letter does
            // not go through CheckInput.
            LockSlotDirectly();
        }

        inputField.onValueChanged.AddListener(CheckInput);
    }

    void CheckInput(string typedText)
    {
        // Clearing the field after a wrong letter raises this event with empty text, and this
        // return keeps it from being judged.
        if (string.IsNullOrEmpty(typedText)) return;

        if (typedText.ToUpper() == correctLetter)
        {
            if (audioSource != null && correctLetterSounds != null && correctLetterSounds.Length > 0)
            {
                int randomIndex = Random.Range(0, correctLetterSounds.Length);
                AudioClip randomSound = correctLetterSounds[randomIndex];

                if (randomSound != null)
                {
                    audioSource.PlayOneShot(randomSound);
                }
            }

            // Zapsání úspěchu do paměti!
            PlayerPrefs.SetInt("CipherSolved_" + correctLetter, 1);
            PlayerPrefs.Save();

            StartCoroutine(DelayedLock());
        }
        else
        {
            StartCoroutine(ShowErrorAndClear());
        }
    }

    void LockSlotDirectly()
    {
        inputField.text = correctLetter;
        inputField.textComponent.color = normalColor;
        inputField.interactable = false;
    }

    IEnumerator DelayedLock()
    {
        // Without notify, so a lowercase letter turned uppercase is not checked a second time.
        inputField.SetTextWithoutNotify(correctLetter);
        inputField.textComponent.color = normalColor;
        // The field becomes non-interactable only at the end of the frame.
        yield return new WaitForEndOfFrame();
        inputField.interactable = false;
    }

    IEnumerator ShowErrorAndClear()
    {
        inputField.textComponent.color = errorColor;
        yield return new WaitForEndOfFrame();
        // Input stays blocked for the 0.6 s wait, so the red letter stays visible and cannot be
        // typed over.
        inputField.interactable = false;

        yield return new WaitForSeconds(0.6f);

        inputField.text = "";
        inputField.textComponent.color = normalColor;
        inputField.interactable = true;
        inputField.ActivateInputField();
    }
}
