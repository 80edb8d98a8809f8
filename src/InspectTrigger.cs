/*
 * Gates the frame's inspect mode on whether it has fallen. While isOnGround is false, Interact
 * only forwards "TriggerManually" to this object. Once the falling code sets isOnGround, Interact
 * freezes player movement, marks the player as interacting, opens the panel and starts both the
 * FrameInspector and the Tangle3DManager minigame. CloseInspect undoes each of these steps and is
 * reached from Escape here or from FrameInspector.ExitInspection.
 */
using UnityEngine;

public class InspectTrigger : MonoBehaviour
{
    [Header("UI a Kamera")]
    public GameObject inspectUIPanel;
    public FrameInspector inspectFrameScript;

    [Header("Tangle Minihra")]
    public Tangle3DManager tangleManager;

    [Header("Stav rámečku")]
    public bool isOnGround = false; // Hodnota se nastaví podle toho, jestli už dopadl na zem

    private bool isCurrentlyInspecting = false;

    void Update()
    {
        if (isCurrentlyInspecting && Input.GetKeyDown(KeyCode.Escape))
        {
            CloseInspect();
        }
    }

    public void Interact()
    {
        // Pokud není na zemi (a je na zdi), prostě spustíme normální monolog
        if (!isOnGround)
        {
            // SendMessage reaches any component on this GameObject that has this method. With
            // DontRequireReceiver, nothing happens and no error is raised if none does.
            SendMessage("TriggerManually", SendMessageOptions.DontRequireReceiver);
            Debug.Log("Rámeček je na zdi, minihra se nespustí.");
            return;
        }

        isCurrentlyInspecting = true;

        if (PlayerMovement.Instance != null) PlayerMovement.Instance.enabled = false;
        PlayerState.SetInteracting(true);

        if (inspectUIPanel != null) inspectUIPanel.SetActive(true);
        if (inspectFrameScript != null) inspectFrameScript.StartInspecting();

        if (tangleManager != null)
        {
            tangleManager.ZapnoutMinihru();
        }
        else
        {
            Debug.LogError("InspectTrigger: Chybí Tangle3DManager reference!");
        }
    }

    public void CloseInspect()
    {
        // Nothing checks whether inspection was open, so every call repeats each step, including
        // re-enabling movement.
        isCurrentlyInspecting = false;

        if (inspectUIPanel != null) inspectUIPanel.SetActive(false);
        if (inspectFrameScript != null) inspectFrameScript.StopInspecting();

        if (tangleManager != null)
        {
            tangleManager.VypnoutMinihru();
        }

        if (PlayerMovement.Instance != null) PlayerMovement.Instance.enabled = true;
        PlayerState.SetInteracting(false);
    }
}
