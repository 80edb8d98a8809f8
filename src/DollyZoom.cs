using UnityEngine;

[RequireComponent(typeof(Camera))]
public class DollyZoom : MonoBehaviour
{
    [Header("Nastavení Dolly Zoomu")]
    [Tooltip("Objekt, který má zůstat pořád stejně velký (přetáhni sem Televizi)")]
    public Transform target;

    [Tooltip("Maximální rychlost, jakou bude kamera couvat dozadu")]
    public float maxMoveSpeed = 1.5f;

    [Tooltip("Za jak dlouho (v sekundách) se efekt plynule rozjede na 100 %")]
    public float rozjezdDuration = 2.5f;

    private Camera cam;
    private float initHeightAtDist;
    private bool isEffectActive = false;
    private float timer = 0f;

    void Start()
    {
        cam = GetComponent<Camera>();

        if (target != null)
        {
            float initialDistance = Vector3.Distance(transform.position, target.position);
            // The half-height of the view at the target's distance. Example: 5 units at 60° FOV
            // gives 5·tan30° ≈ 2.89.
            initHeightAtDist = initialDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);

            isEffectActive = true;
        }
        else
        {
            Debug.LogWarning("DollyZoom: Nemáš přiřazený Target (Televizi)!");
        }
    }

    void Update()
    {
        if (!isEffectActive || target == null) return;

        // The camera keeps backing away for as long as the component runs; nothing stops it.
        timer += Time.deltaTime;

        // SmoothStep pro krásný rozjezd
        // Zjistíme, jaké procento času rozjezdu už uplynulo (od 0 do 1)
        float progress = Mathf.Clamp01(timer / rozjezdDuration);

        // Převedeme lineární čas na S-křivku (tohle je ta filmová magie)
        float smoothedProgress = progress * progress * (3f - 2f * progress);

        // Rychlost se řídí filmovým smoothedProgress místo lineární kalkulace
        float currentSpeed = Mathf.Lerp(0, maxMoveSpeed, smoothedProgress);

        // Kamera couvá směrem dozadu (Vector3.back)
        transform.Translate(Vector3.back * currentSpeed * Time.deltaTime, Space.World);

        // Aktuální vzdálenost kamery od televize
        float currentDistance = Vector3.Distance(transform.position, target.position);

        // ZPĚTNÝ VÝPOČET: Jaké FOV je potřeba, aby televize udržela svoji první velikost?
        float newFOV = 2.0f * Mathf.Atan(initHeightAtDist / currentDistance) * Mathf.Rad2Deg;

        // Aplikace změny
        cam.fieldOfView = newFOV;
    }
}
