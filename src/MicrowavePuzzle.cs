/*
 * A six-slot sliding puzzle on UI buttons. currentState holds tile values 1 to 5, with 0 marking
 * the gap, and a clicked tile moves into the gap when the direction rules in OnTileClicked allow
 * it. After each swap, UpdateVisuals redraws labels and colours and CheckWinCondition compares the
 * state with winState. A match sets isSolved for good, plays the oven's door sound and unlocks the
 * door. MicrowaveOven checks IsSolved before it accepts the pizza, and MicrowaveResetButton calls
 * ResetPuzzle.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Linq;

public class MicrowavePuzzle : MonoBehaviour
{
    [Header("UI Tlačítka (Pořadí 1 až 6)")]
    public Button[] puzzleButtons;       
    /// <summary>
    /// Matches puzzleButtons slot for slot. Both arrays need at least six entries, because
    /// UpdateVisuals walks the full length of currentState and indexes both.
    /// </summary>
    public TextMeshProUGUI[] buttonTexts;

    [Header("Barvy Skupin")]
    public Color colorGroupA = Color.red;   
    public Color colorGroupB = Color.blue;  
    public Color colorCorrect = Color.green; 

    // --- Reference pro propojení s 3D světem ---
    [Header("Propojení s 3D světem")]
    public MicrowaveDoor doorScript;          // Sem přetáhněš skript dvířek

    public MicrowaveOven microwaveOvenScript; // Sem přetáhněš Skript 'MicrowaveOven.cs'

    /// <summary>
    /// Position matters: entry i is the tile shown on button i.
    /// </summary>
    private int[] currentState = { 4, 5, 0, 1, 2, 3 };
    private readonly int[] winState = { 1, 2, 3, 0, 4, 5 };
    private bool isSolved = false;

    public bool IsSolved() { return isSolved; } 

    void Start()
    {
        for (int i = 0; i < puzzleButtons.Length; i++)
        {
            // Copied into a local so each listener captures its own slot number rather than the
            // shared loop variable.
            int index = i; 
            puzzleButtons[i].onClick.AddListener(() => OnTileClicked(index));
        }
        UpdateVisuals();
    }

    void OnTileClicked(int index)
    {
        if (isSolved) return; 

        // ZDE použije klik reference, kterou jsme si tahali z mikrovlnky
        if (microwaveOvenScript != null)
        {
            // The click sound plays even when the clicked tile cannot move.
            microwaveOvenScript.PlayButtonClick();
        }      

        int clickedValue = currentState[index];
        // The gap's button is made non-interactable by UpdateVisuals, so this check only matters
        // for calls made some other way.
        if (clickedValue == 0) return; 

        int emptyIndex = System.Array.IndexOf(currentState, 0);

        // Tiles 4 and 5 move only right, one slot or jumping over one; tiles 1 to 3 move only left
        // in the same way. Example: from the start {4,5,0,1,2,3}, clicking slot 1 (the 5) moves it
        // into the gap, giving {4,0,5,1,2,3}.
        if (clickedValue == 4 || clickedValue == 5)
        {
            if (index + 1 == emptyIndex) SwapTiles(index, emptyIndex);
            else if (index + 2 == emptyIndex) SwapTiles(index, emptyIndex);
        }
        else if (clickedValue == 1 || clickedValue == 2 || clickedValue == 3)
        {
            if (index - 1 == emptyIndex) SwapTiles(index, emptyIndex);
            else if (index - 2 == emptyIndex) SwapTiles(index, emptyIndex);
        }
    }

    void SwapTiles(int from, int to)
    {
        int temp = currentState[from];
        currentState[from] = currentState[to];
        currentState[to] = temp;

        UpdateVisuals();
        CheckWinCondition();
    }

    void UpdateVisuals()
    {
        for (int i = 0; i < currentState.Length; i++)
        {
            int value = currentState[i];
            if (value == 0)
            {
                buttonTexts[i].text = "";
                puzzleButtons[i].interactable = false;
            }
            else
            {
                buttonTexts[i].text = value.ToString();
                puzzleButtons[i].interactable = true;

                // Green takes precedence over the group colour whenever a tile sits in its winning
                // slot.
                if (currentState[i] == winState[i]) buttonTexts[i].color = colorCorrect;
                else if (value == 4 || value == 5) buttonTexts[i].color = colorGroupA;
                else if (value == 1 || value == 2 || value == 3) buttonTexts[i].color = colorGroupB;
            }
        }
    }

    public void ResetPuzzle()
    {
        // Once solved, the puzzle cannot be reset.
        if (isSolved) return;
        // A new array with the same starting layout as the field initializer.
        currentState = new int[] { 4, 5, 0, 1, 2, 3 };
        UpdateVisuals();
    }

    void CheckWinCondition()
    {
        // Linq's SequenceEqual compares the two arrays element by element in order.
        if (currentState.SequenceEqual(winState))
        {
            isSolved = true;
            PuzzleVyreseno();
        }
    }

    // Otevření dvířek
    void PuzzleVyreseno()
    {
        Debug.Log("Úloha vyřešena! Otevírám dvířka.");

        // Zvuk otevření dvířek
        if (microwaveOvenScript != null)
        {
            // The sound plays through the oven's shared sfxSource.
            microwaveOvenScript.PlayDoorOpenSound();
        }

        if (doorScript != null)
        {
            doorScript.UnlockAndOpen(); // Otevře dvířka na 110 stupňů
        }
    }
}
