/*
 * Queues subtitle lines and shows them one at a time in a panel with a typewriter effect, dropping
 * any line already queued or playing. ShowMonologue enqueues and starts DisplayQueueRoutine when
 * none is running; the routine drains the queue, picks a background sprite per message, types
 * characters at typingSpeed and then holds for stayDuration, with Space skipping each stage.
 * OverrideMonologue and ClearAndHide stop the routine and reset the shared state, and IsBusy lets
 * other scripts wait for the queue to empty. Timing uses unscaled time, so it keeps going while
 * the time scale is zero.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using System.Collections.Generic; // Povoluje pokročilé seznamy (Queue)
using UnityEngine.UI;

public class MonologueManager : MonoBehaviour
{
    // Singleton
    public static MonologueManager Instance;

    [Header("UI Komponenty")]
    public GameObject monologuePanel;
    public TextMeshProUGUI subtitleText;
    public Image panelBackgroundImage;

    // Datová struktura pro frontu
    private struct MonologueMessage
    {
        public string text;
        public bool isInstruction;
    }

    // Fronta pro plynulé přehrávání scénáře
    private Queue<MonologueMessage> messageQueue = new Queue<MonologueMessage>();
    /// <summary>
    /// True from the start of DisplayQueueRoutine until it finishes or ClearAndHide stops it.
    /// </summary>
    private bool isDisplaying = false;
    /// <summary>
    /// Text of the message being shown; ShowMonologue rejects the same text while it plays.
    /// </summary>
    private string currentPlayingText = "";

    [Header("Obrázky Pozadí")]
    public Sprite defaultBackground;
    public Sprite instructionBackground;

    [Header("Nastavení")]
    public float stayDuration = 3.0f;
    public float typingSpeed = 0.05f;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            // A second instance destroys its own GameObject, leaving Instance on the first.
            Destroy(gameObject);
        }

        if (monologuePanel != null)
        {
            monologuePanel.SetActive(false);
        }
        if (subtitleText != null)
        {
            subtitleText.text = "";
        }
    }

    public void ShowMonologue(string text)
    {
        ShowMonologue(text, false);
    }

    // Standardní metoda pro běžné navazování myšlenek
    public void ShowMonologue(string text, bool isInstruction)
    {
        // Pojistka proti okamžitému spamování stejné věty
        if (currentPlayingText == text)
        {
            return;
        }

        // Duplicates already waiting in the queue are dropped too, so queueing the same line twice
        // in a row shows it once.
        foreach (var msg in messageQueue)
        {
            if (msg.text == text)
            {
                return;
            }
        }

        MonologueMessage newMsg = new MonologueMessage { text = text, isInstruction = isInstruction };
        messageQueue.Enqueue(newMsg);

        if (isDisplaying == false)
        {
            // StartCoroutine runs the routine at once up to its first yield, so the first message
            // is dequeued and marked as current before this call returns.
            StartCoroutine(DisplayQueueRoutine());
        }
    }

    // Metoda pro klíčové interakce (přeruší vše a řekne novou zprávu)
    public void OverrideMonologue(string text, bool isInstruction = false)
    {
        // Clearing first stops the running routine, so ShowMonologue sees isDisplaying false and
        // starts a new one with this message.
        ClearAndHide();
        ShowMonologue(text, isInstruction);
    }

    public void ClearAndHide()
    {
        StopAllCoroutines();
        messageQueue.Clear();
        currentPlayingText = ""; // Vyčistíme i pojistku proti spamování

        // Reset here because stopping the coroutine skips the end of DisplayQueueRoutine that
        // would clear it.
        isDisplaying = false;

        if (subtitleText != null)
        {
            subtitleText.text = "";
        }
        if (monologuePanel != null)
        {
            monologuePanel.SetActive(false);
        }
    }

    public bool IsBusy()
    {
        return isDisplaying == true || messageQueue.Count > 0;
    }

    IEnumerator DisplayQueueRoutine()
    {
        isDisplaying = true;

        if (monologuePanel != null)
        {
            monologuePanel.SetActive(true);
        }

        while (messageQueue.Count > 0)
        {
            MonologueMessage msg = messageQueue.Dequeue();
            currentPlayingText = msg.text; // Pro bezpečnost tu také
            subtitleText.text = "";

            if (panelBackgroundImage != null)
            {
                if (msg.isInstruction == true)
                {
                    panelBackgroundImage.sprite = instructionBackground;
                }
                else
                {
                    panelBackgroundImage.sprite = defaultBackground;
                }
            }

            // Characters from '<' to '>' are appended with no wait, so a rich-text tag is complete
            // before the next frame renders and only visible characters cost typingSpeed.
            bool isInsideTag = false;
            bool skipRequested = false;

            for (int i = 0; i < msg.text.Length; i++)
            {
                if (Input.GetKeyDown(KeyCode.Space))
                {
                    skipRequested = true;
                    break;
                }

                subtitleText.text = subtitleText.text + msg.text[i];

                if (msg.text[i] == '<')
                {
                    isInsideTag = true;
                }

                if (isInsideTag == true)
                {
                    if (msg.text[i] == '>')
                    {
                        isInsideTag = false;
                    }
                }
                else
                {
                    // Example: typingSpeed 0.05 with 20 visible characters takes about 1 s; each
                    // character waits at least one frame, so low frame rates stretch it.
                    float waitTimer = 0f;
                    while (waitTimer < typingSpeed)
                    {
                        waitTimer = waitTimer + Time.unscaledDeltaTime;
                        if (Input.GetKeyDown(KeyCode.Space))
                        {
                            skipRequested = true;
                            break;
                        }
                        yield return null;
                    }

                    if (skipRequested == true)
                    {
                        break;
                    }
                }
            }

            if (skipRequested == true)
            {
                subtitleText.text = msg.text;
                // Yielding a frame after a skip keeps the same Space press, which GetKeyDown
                // reports only in that frame, from also cutting the read wait.
                yield return null;
            }

            float readTimer = 0f;
            // The hold counts stayDuration in unscaled time, and Space ends it early.
            while (readTimer < stayDuration)
            {
                if (Input.GetKeyDown(KeyCode.Space) == true)
                {
                    break;
                }
                readTimer = readTimer + Time.unscaledDeltaTime;
                yield return null;
            }

            subtitleText.text = "";
            // One empty frame separates consecutive messages.
            yield return null;
        }

        if (monologuePanel != null)
        {
            monologuePanel.SetActive(false);
        }

        isDisplaying = false;
        currentPlayingText = "";
    }
}
