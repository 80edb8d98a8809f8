using UnityEngine;

public class FlickeringLight : MonoBehaviour
{
    public Light spotlight; // Kam přetáhnout SpotLight z hierarchie
    public float minIntensity = 0.8f; // O kolik se lampa nejvíce ztlumí
    public float maxIntensity = 1.5f; // Maximální jas
    public float flickerSpeed = 0.1f; // Rychlost bliknutí

    private float targetIntensity;
    private float timer;

    void Start()
    {
        if (spotlight == null) spotlight = GetComponent<Light>();
        targetIntensity = maxIntensity;
    }

    void Update()
    {
        // Accumulated in scaled time, so with timeScale at 0 no new flicker target is picked.
        timer += Time.deltaTime;

        // Každou desetinu sekundy lampa s 10% šancí o ztlumení
        if (timer > flickerSpeed)
        {
            // About one tick in ten picks a dimmed target; every other tick snaps the target back
            // to full brightness.
            if (Random.value > 0.9f) // 10% šance na blikot
            {
                targetIntensity = Random.Range(minIntensity, maxIntensity);
            }
            else
            {
                targetIntensity = maxIntensity;
            }
            // Reset to zero rather than subtracting flickerSpeed, so leftover time is dropped and
            // ticks drift with frame rate.
            timer = 0f;
        }

        // JEMNÝ BLIK: bliknutí se plynule vyhladí (Lerp)
        spotlight.intensity = Mathf.Lerp(spotlight.intensity, targetIntensity, Time.deltaTime * 10f);
    }
}
