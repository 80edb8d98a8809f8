using UnityEngine;

/// <summary>
/// Global static flag; whoever sets it must clear it, or raycasts and the crosshair stay disabled.
/// </summary>
public class PlayerState : MonoBehaviour
{
    // Globální příznak pro ostatní skripty
    public static bool IsInteracting = false;

    public static void SetInteracting(bool state)
    {
        IsInteracting = state;
    }
}
