/*
 * Turns a hidden input field into a letter-by-letter cipher display, with the answer taken from
 * secretMessage minus its spaces and line breaks. Each text change passes through UpdateScreen,
 * which drops spaces and Enters, plays a typing click, saves the text to PlayerPrefs and redraws
 * visibleText as letters, red X marks and underscores. OnEnable restores the saved text through
 * the same path. When the uppercased input equals the answer, it plays the success sound, notifies
 * AchievementManager and shows the success animation.
 */
using UnityEngine;
using TMPro;

public class CipherMinigame : MonoBehaviour
{
    [Header("Nastavení šifry")]
    [TextArea(2, 5)]
    public string secretMessage = "THANK YOU FOR PLAYING";
    public Color errorColor = Color.red;

    [Header("Propojení")]
    public TMP_InputField hiddenInput;
    public TextMeshProUGUI visibleText;

    [Header("Odměna")]
    [Tooltip("Vlož sem UI objekt s 2D animací konfet. Skript ho sám zapne.")]
    public GameObject successAnimation;

    [Header("Audio")]
    public AudioSource audioSource;
    public AudioClip[] typingSounds;
    public AudioClip successSound;

    private string cleanMessage;
    private string errorColorHex;
    private bool isSolved = false;
    private int previousTextLength;

    private bool isLoading = false;

    void Awake()
    {
        // The answer the player must type: "THANK YOU" becomes "THANKYOU", and its 8 characters
        // also cap the input length on the next line.
        cleanMessage = secretMessage.Replace(" ", "").Replace("\n", "");
        hiddenInput.characterLimit = cleanMessage.Length;
        errorColorHex = ColorUtility.ToHtmlStringRGB(errorColor);

        if (audioSource == null) audioSource = GetComponent<AudioSource>();

        // Když se hra spustí, ujistíme se, že animace je schovaná
        if (successAnimation != null) successAnimation.SetActive(false);

        // Awake runs before OnEnable on the same object, so the text restore in OnEnable already
        // reaches UpdateScreen through this listener.
        hiddenInput.onValueChanged.AddListener(UpdateScreen);
    }

    void OnEnable()
    {
        if (hiddenInput != null)
        {
            // isLoading, together with previousTextLength set to the saved length, keeps the
            // restore from playing a typing sound. The direct call below draws the display even if
            // the assignment raises no change event.
            isLoading = true;
            string loadedText = PlayerPrefs.GetString("CipherSavedText", "");

            previousTextLength = loadedText.Length;

            hiddenInput.text = loadedText;
            hiddenInput.ActivateInputField();
            hiddenInput.caretPosition = hiddenInput.text.Length;

            UpdateScreen(hiddenInput.text);
            isLoading = false;
        }
    }

    void UpdateScreen(string typedText)
    {
        // --- BLOKÁDA MEZER A ENTERŮ ---
        string filteredText = typedText.Replace(" ", "").Replace("\n", "");

        // Assigning the filtered text raises onValueChanged again, so the cleaned value is handled
        // by that nested call and this one stops.
        if (filteredText != typedText)
        {
            hiddenInput.text = filteredText;
            hiddenInput.caretPosition = hiddenInput.text.Length;
            return;
        }

        // --- ZVUK PSANÍ ---
        if (!isLoading && typedText.Length != previousTextLength)
        {
            if (audioSource != null && typingSounds != null && typingSounds.Length > 0)
            {
                int randomIndex = Random.Range(0, typingSounds.Length);
                audioSource.PlayOneShot(typingSounds[randomIndex]);
            }
            previousTextLength = typedText.Length;
        }

        // Saved on every change so OnEnable can restore the progress when the panel is shown
        // again.
        PlayerPrefs.SetString("CipherSavedText", typedText);
        PlayerPrefs.Save();

        // Comparisons use uppercase, so typed "thank" matches "THANK".
        typedText = typedText.ToUpper();

        string newVisibleText = "";
        int userIndex = 0;

        // For secretMessage "HI YOU" and typed "HX": H matches and gives "H ", X gives a red "X ",
        // the space gives three spaces, and the untyped Y, O and U give "_ _ _ ".
        for (int i = 0; i < secretMessage.Length; i++)
        {
            if (secretMessage[i] == ' ')
            {
                newVisibleText += "   ";
            }
            else if (secretMessage[i] == '\n')
            {
                newVisibleText += "\n";
            }
            else
            {
                if (userIndex < typedText.Length)
                {
                    if (typedText[userIndex] == secretMessage[i])
                    {
                        newVisibleText += typedText[userIndex] + " ";
                    }
                    else
                    {
                        newVisibleText += "<color=#" + errorColorHex + ">X</color> ";
                    }
                    userIndex++;
                }
                else
                {
                    newVisibleText += "_ ";
                }
            }
        }

        visibleText.text = newVisibleText;

        // CHECK VÝHRY
        if (!isSolved && typedText == cleanMessage)
        {
            isSolved = true;

            // 1. Zvuk
            if (audioSource != null && successSound != null)
            {
                audioSource.PlayOneShot(successSound);
            }

            // 2. Zapsání do achievements a notifikace pro diář

            if (AchievementManager.Instance != null)
            {
                AchievementManager.Instance.SetCipherDecoded();
            }



            // 3. Spuštění konfet (v popředí Canvasu)

            if (successAnimation != null)
            {
                successAnimation.SetActive(true);
            }

            Debug.Log("Šifra úspěšně vyluštěna!");
        }
    }
}
