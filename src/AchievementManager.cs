/*
 * Keeps a single scene-surviving instance holding five achievement flags; other code sets each
 * flag through its Set method, which also logs the unlock.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementManager : MonoBehaviour
{
    public static AchievementManager Instance;

    [Header("Dosažené Achievementy")]
    public bool suspectsIdentified = false;
    public bool photosMatched = false;
    public bool bodyTruthDiscovered = false;
    public bool cipherDecoded = false;
    public bool easterEggFound = false;

    void Awake()
    {
        if (Instance == null)
        {
            // The first instance to wake becomes Instance and any later copy destroys its whole
            // GameObject, so the flags live in one place; DontDestroyOnLoad works only on root
            // objects, so a parented manager lasts only as long as its scene.
            Instance = this;
            // Manager by se neměl mazat při načítání scény (musí přežít až do summary screenu)
            if (transform.parent == null) DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    // Odemknutí achievementů
    public void SetSuspectsIdentified() { suspectsIdentified = true; Debug.Log("Achievement Unlock: Suspects Identified!"); }
    /// <summary>
    /// Setters only ever set a flag to true, so calling one twice just logs again.
    /// </summary>
    public void SetPhotosMatched() { photosMatched = true; Debug.Log("Achievement Unlock: Photos Matched!"); }
    public void SetBodyTruthDiscovered() { bodyTruthDiscovered = true; Debug.Log("Achievement Unlock: Body Truth Discovered!"); }
    public void SetCipherDecoded() { cipherDecoded = true; Debug.Log("Achievement Unlock: Cipher Decoded!"); }
    public void SetEasterEggFound() { easterEggFound = true; Debug.Log("Achievement Unlock: Easter Egg Found!"); }

}
