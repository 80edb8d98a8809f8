/*
 * Reveals storyText one character per typingSpeed seconds of unscaled time after an optional
 * startDelay; StartTyping resets and starts it, and Update appends characters until the text is
 * used up.
 */
using UnityEngine;
using TMPro;

public class TypewriterEffect : MonoBehaviour
{
    [Header("Nastavení")]
    public TextMeshProUGUI textMeshPro;
    /// <summary>
    /// Seconds per character, not characters per second.
    /// </summary>
    [Tooltip("Rychlost psaní (0.05 je fajn).")]
    public float typingSpeed = 0.05f;
    [Tooltip("Napiš sem text, který se má zobrazit.")]
    [TextArea(3, 10)]
    public string storyText;
    [Tooltip("Zpoždění na začátku.")]
    public float startDelay = 0f;

    private bool isTyping = false;
    private float timer = 0f;
    private int currentCharIndex = 0;
    private float initialDelayTimer = 0f;

    void Awake()
    {
        if (textMeshPro == null)
        {
            textMeshPro = GetComponent<TextMeshProUGUI>();
        }

        // Text typed on the TextMeshPro in the Inspector becomes storyText when none is set, and
        // the field is then blanked so nothing shows before StartTyping.
        if (string.IsNullOrEmpty(storyText) && textMeshPro != null)
        {
            storyText = textMeshPro.text;
        }

        if (textMeshPro != null)
        {
            textMeshPro.text = ""; // Clear the initial Inspector text to start blank
        }
    }

    public void StartTyping()
    {
        if (textMeshPro == null) return;

        // Zajistíme čistý start při každém spuštění
        textMeshPro.text = "";
        currentCharIndex = 0;
        timer = 0f;
        initialDelayTimer = 0f;
        isTyping = true;
    }

    void Update()
    {
        if (!isTyping) return;

        // Wait for the initial delay before typing starts
        if (initialDelayTimer < startDelay)
        {
            initialDelayTimer += Time.unscaledDeltaTime; // Use unscaled time if the game is paused during UI
            return;
        }

        timer += Time.unscaledDeltaTime;

        // The timer resets to zero instead of subtracting, so one frame adds at most one
        // character; at 0.05 and 30 fps (about 0.033 s per frame), a character appears every
        // second frame.
        if (timer >= typingSpeed)
        {
            timer = 0f;
            if (currentCharIndex < storyText.Length)
            {
                textMeshPro.text += storyText[currentCharIndex];
                currentCharIndex++;
            }
            else
            {
                isTyping = false;
            }
        }
    }
}
