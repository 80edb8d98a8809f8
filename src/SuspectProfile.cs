using UnityEngine;

[System.Serializable]
public class SuspectProfile
{
    public string suspectName;
    [TextArea(3, 5)]
    public string bioText;

    public string requiredPhotoName;

    public GameObject clueImage;

    /// <summary>
    /// These are hidden from the Inspector but still serialized with the profile.
    /// </summary>
    [HideInInspector] public bool isRevealed = false;
    [HideInInspector] public bool isPhotoMatched = false;

    public bool isMainSuspect = true;
}
