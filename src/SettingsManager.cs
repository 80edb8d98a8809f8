/*
 * Links the fullscreen toggle and the two volume sliders to the screen mode, the audio mixer and
 * the musicVol and sfxVol keys in PlayerPrefs. Start loads the saved slider values, applies them,
 * and only then adds the listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class SettingsManager : MonoBehaviour
{
    public AudioMixer mainMixer; // Hlavní audio mixer

    public Toggle fullscreenToggle; // Přepínač celé obrazovky
    public Slider musicSlider;      // Posuvník hlasitosti hudby
    public Slider sfxSlider;        // Posuvník hlasitosti efektů

    void Start()
    {
        // 1. Načtení stavu celé obrazovky
        if (fullscreenToggle != null)
        {
            fullscreenToggle.isOn = Screen.fullScreen;
            // The listener is added after isOn is set, so that first assignment does not call
            // SetFullscreen.
            fullscreenToggle.onValueChanged.AddListener(SetFullscreen);
        }

        // 2. Načtení a nastavení hlasitostí z paměti
        float savedMusicVol = PlayerPrefs.GetFloat("musicVol", 0.75f);
        float savedSfxVol = PlayerPrefs.GetFloat("sfxVol", 0.75f);

        if (musicSlider != null)
        {
            musicSlider.value = savedMusicVol;
            // Applies the saved value directly, since setting the slider before the listener
            // exists does not reach the mixer.
            SetMusicVolume(savedMusicVol);
            musicSlider.onValueChanged.AddListener(SetMusicVolume);
        }

        if (sfxSlider != null)
        {
            sfxSlider.value = savedSfxVol;
            SetSFXVolume(savedSfxVol);
            sfxSlider.onValueChanged.AddListener(SetSFXVolume);
        }
    }

    public void SetMusicVolume(float volume)
    {
        // Logaritmický převod pro přirozený zvuk
        float dbVolume = volume > 0.0001f ? Mathf.Log10(volume) * 20f : -80f;
        mainMixer.SetFloat("musicVol", dbVolume);
        // Saves the slider position rather than the dB value, so Start can feed it back into the
        // slider.
        PlayerPrefs.SetFloat("musicVol", volume);
    }

    public void SetSFXVolume(float volume)
    {
        float dbVolume = volume > 0.0001f ? Mathf.Log10(volume) * 20f : -80f;
        mainMixer.SetFloat("sfxVol", dbVolume);
        PlayerPrefs.SetFloat("sfxVol", volume);
    }

    public void SetFullscreen(bool isFullscreen)
    {
        Screen.fullScreen = isFullscreen;
    }
}
