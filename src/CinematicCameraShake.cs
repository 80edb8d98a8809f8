using UnityEngine;

public class CinematicCameraShake : MonoBehaviour
{
    [Header("Nastavení filmového třesu")]
    [Tooltip("Zapíná a vypíná třes.")]
    public bool isShaking = true;
    [Tooltip("Jak moc se kamera naklání (Intenzita). Pro trailer stačí málo, např. 0.5 až 1.5")]
    public float shakeAmount = 1.0f;
    [Tooltip("Jak rychle sebou kamera hází (Frekvence). Zkus třeba 1.5 až 3.0")]
    public float shakeSpeed = 2.0f;

    /// <summary>
    /// Captured once in Start; every frame the sway is added to this value, so it never drifts.
    /// </summary>
    private Vector3 initialRotation;
    private float seedX, seedY, seedZ;

    void Start()
    {
        // Uložíme si výchozí rotaci - kamera se pak vrací na místo
        initialRotation = transform.localEulerAngles;

        // Vytvoříme náhodné startovací body pro každou osu.
        // Díky tomu se každá osa bude hýbat jinak.
        seedX = Random.Range(0f, 100f);
        seedY = Random.Range(0f, 100f);
        seedZ = Random.Range(0f, 100f);
    }

    void LateUpdate()
    {
        if (!isShaking) return;

        // Funkce "Time.time" běží vždycky, "seedX" posouvá v čase dál od sebe 
        // (tím milisekundové pohyby v každé ose)
        float noiseX = (Mathf.PerlinNoise(Time.time * shakeSpeed, seedX) * 2 - 1) * shakeAmount;
        float noiseY = (Mathf.PerlinNoise(seedY, Time.time * shakeSpeed) * 2 - 1) * shakeAmount;

        // Osa Z (Otáčení do stran jako kamera držená v ruce pro horor) je o polovinu mírnější
        float noiseZ = (Mathf.PerlinNoise(seedZ, Time.time * shakeSpeed + seedZ) * 2 - 1) * (shakeAmount * 0.5f);

        // Přičtení vypočítaného pocitu k původní rotaci
        transform.localEulerAngles = initialRotation + new Vector3(noiseX, noiseY, noiseZ);
    }
}
