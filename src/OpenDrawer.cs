/*
 * Toggles a drawer-like object open or closed on each Interact, driving an Animator bool and
 * playing a randomly chosen open or close clip with optional pitch variation. Highlight and
 * Unhighlight switch an Outline component when one is present.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(AudioSource))]
public class OpenDrawer : MonoBehaviour
{
    [Header("Animace")]
    public string animationBoolName = "isOpen"; 
    
    [Header("Zvuky (Vlož více variant)")]
    public AudioClip[] openSounds;         
    public AudioClip[] closeSounds;        

    [Header("Nastavení zvuku (Realismus)")]
    public bool randomizePitch = true; 
    public float minPitch = 0.9f;      
    public float maxPitch = 1.1f;      

    private Outline outlineComponent;
    private Animator animator;
    private AudioSource audioSource;
    /// <summary>
    /// Starts closed, so the first Interact opens the drawer.
    /// </summary>
    private bool isOpen = false;

    void Start()
    {
        animator = GetComponent<Animator>();
        audioSource = GetComponent<AudioSource>();
        
        outlineComponent = GetComponent<Outline>(); 
        SafeUnhighlight();
    }

    public void Highlight() 
    { 
        try 
        {
            if (outlineComponent != null) outlineComponent.enabled = true; 
        }
        catch
        {
            FixBrokenOutline();
            if (outlineComponent != null) outlineComponent.enabled = true;
        }
    }
    
    public void Unhighlight() 
    { 
        SafeUnhighlight();
    }

    private void SafeUnhighlight()
    {
        try
        {
            if (outlineComponent != null) outlineComponent.enabled = false; 
        }
        catch {}
    }

    private void FixBrokenOutline()
    {
    }

    public void Interact()
    {
        SafeUnhighlight();
        isOpen = !isOpen; 

        if (animator != null)
        {
            animator.SetBool(animationBoolName, isOpen);

            // Sounds are played only when an Animator was found.
            if (isOpen) PlayRandomSound(openSounds);
            else PlayRandomSound(closeSounds);
        }
    }

    void PlayRandomSound(AudioClip[] soundArray)
    {
        if (soundArray == null || soundArray.Length == 0 || audioSource == null) return;

        // The integer overload excludes the upper bound, so with three clips the index is 0, 1 or
        // 2.
        int randomIndex = Random.Range(0, soundArray.Length);
        AudioClip chosenClip = soundArray[randomIndex];

        if (randomizePitch)
        {
            // The pitch stays on the AudioSource after the shot, so the else branch resets it to 1
            // when randomizing is off. By default the float range runs from 0.9 to 1.1.
            audioSource.pitch = Random.Range(minPitch, maxPitch);
        }
        else
        {
            audioSource.pitch = 1f;
        }

        audioSource.PlayOneShot(chosenClip);
    }
}
