/*
 * Plays a random key-press clip whenever a TMP input field on the same object changes its text,
 * and a random button clip whenever PlayButtonSound is called, with optional random pitch. Without
 * an input field, only button sounds play.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(AudioSource))]
public class PCTypingSounds : MonoBehaviour
{
    [Header("Zvuky psaní (Klávesy)")]
    public AudioClip[] keySounds;

    [Header("Zvuky klikání (Tlačítka na PC)")]
    public AudioClip[] buttonClickSounds;

    [Header("Nastavení zvuku")]
    public bool randomizePitch = true;
    public float minPitch = 0.95f;
    public float maxPitch = 1.05f;

    private AudioSource audioSource;
    private TMP_InputField inputField;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        inputField = GetComponent<TMP_InputField>();

        if (inputField != null)
        {
            // onValueChanged also fires when code changes the text, for example when PCManager
            // clears the field, which is why PlayTypingSound filters calls.
            inputField.onValueChanged.AddListener((value) => PlayTypingSound());
        }
    }

    public void PlayTypingSound()
    {
        // Ignorujeme úplně první frame při nastavování textu na začátku
        if (Time.timeSinceLevelLoad < 0.5f) return;
        
        // Pokud je pole psaní jen vymazané a není aktivní, zvuk nepouštíme
        if (inputField != null && !inputField.isFocused) return;

        PlayRandom(keySounds);
    }

    public void PlayButtonSound()
    {
        PlayRandom(buttonClickSounds);
    }

    private void PlayRandom(AudioClip[] array)
    {
        if (array == null || array.Length == 0) return;

        // The integer Random.Range excludes its upper bound, so every clip can be chosen. Pitch
        // goes back to 1 when randomizing is off, so an earlier random pitch does not linger.
        int randomIndex = Random.Range(0, array.Length);

        if (randomizePitch)
        {
            audioSource.pitch = Random.Range(minPitch, maxPitch);
        }
        else
        {
            audioSource.pitch = 1f;
        }

        audioSource.PlayOneShot(array[randomIndex]);
    }
}
