/*
 * Shows either a login panel or a desktop panel on an in-game computer, depending on a static
 * unlock flag. Password entry arrives through the input field's submit event or the submit button,
 * and both go to CheckPassword. CheckPassword compares the text with the configured password after
 * removing dots and spaces. Update keeps the password field focused only while the linked
 * MonitorInteract reports the player is viewing, and plays a click sound on each left-click during
 * that time.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PCManager : MonoBehaviour
{
    [Header("UI Komponenty")]
    public TMP_InputField passwordInput;
    public Button submitButton;
    public GameObject loginPanel;
    public GameObject desktopPanel;

    [Header("Nastavení")]
    public string correctPassword = "17.5.2009";

    [Header("Propojení")]
    public MonitorInteract monitorScript;
    
    [Tooltip("Zaškrtni, pokud chceš, aby byl PC odemčený hned od startu (ideální pro nahrávání traileru).")]
    public bool startUnlocked = false;

    /// <summary>
    /// Static, so every PCManager shares one unlock state. Each Start overwrites it with its own
    /// startUnlocked, so with several instances the last one to start decides.
    /// </summary>
    private static bool isUnlocked;

    [Header("Audio")]
    public AudioSource uiAudioSource;
    public AudioClip errorSound;
    [Tooltip("Zvuk běžného kliknutí myší v PC")]
    public AudioClip clickSound;

    void Start()
    {
        isUnlocked = startUnlocked;

        if (passwordInput != null) 
        {
            // The submitted value is ignored because CheckPassword reads the field's text
            // directly.
            passwordInput.onSubmit.AddListener((value) => CheckPassword());
            passwordInput.text = ""; // Vždy začni s prázdným polem
        }
        if (submitButton != null) submitButton.onClick.AddListener(CheckPassword);
        
        if (uiAudioSource == null) uiAudioSource = GetComponent<AudioSource>();

        RefreshDisplay();
    }

    void Update()
    {
        // The click sound plays on any left-click while seated, including during the blend in,
        // because IsViewing is already true then.
        if (monitorScript != null && monitorScript.IsViewing() && Input.GetMouseButtonDown(0) && uiAudioSource != null && clickSound != null)
        {
            uiAudioSource.PlayOneShot(clickSound, 0.5f);
        }
        
        // Focus handling stops once the computer is unlocked, so the field is never reactivated
        // after a correct password.
        if (monitorScript != null && !isUnlocked)
        {
            if (monitorScript.IsViewing() && passwordInput != null && !passwordInput.isFocused)
            {
                passwordInput.ActivateInputField(); 
            }
            else if (!monitorScript.IsViewing() && passwordInput != null && passwordInput.isFocused)
            {
                passwordInput.DeactivateInputField();
            }
        }
    }

    void RefreshDisplay()
    {
        if (isUnlocked)
        {
            loginPanel.SetActive(false);
            desktopPanel.SetActive(true);
        }
        else
        {
            loginPanel.SetActive(true);
            desktopPanel.SetActive(false);
            // Any half-typed text is cleared whenever the login panel is shown.
            if (passwordInput != null) passwordInput.text = "";
        }
    }

    public void CheckPassword()
    {
        // After unlocking, further submits return here, so no error sound or monologue can follow.
        if (isUnlocked) return;

        // Both sides lose their dots and spaces, so "1 2.3", "12.3" and "123" all match a target
        // of "123". Other separators, such as dashes, still have to match exactly.
        string cleanInput = passwordInput.text.Replace(".", "").Replace(" ", "");
        string cleanTarget = correctPassword.Replace(".", "").Replace(" ", "");

        if (cleanInput == cleanTarget)
        {
            isUnlocked = true;
            RefreshDisplay();
        }
        else
        {
            HandleWrongPassword();
        }
    }

    private void HandleWrongPassword()
    {
        if (uiAudioSource != null && errorSound != null)
        {
            uiAudioSource.PlayOneShot(errorSound);
        }

        if (MonologueManager.Instance != null)
        {
            MonologueManager.Instance.ShowMonologue("No, that's not right.");
        }

        if (passwordInput != null)
        {
            // Clearing and refocusing the field lets the next attempt start empty without another
            // click.
            passwordInput.text = "";
            passwordInput.ActivateInputField();
        }
    }
}
