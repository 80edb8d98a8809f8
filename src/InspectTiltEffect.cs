using UnityEngine;

/// <summary>
/// Tilts the object toward the cursor: ±tiltAmount degrees at the screen edges and 0 at the centre.
/// </summary>
public class InspectTiltEffect : MonoBehaviour
{
    [Header("Nastavení efektu")]
    [Tooltip("Jak moc se má obrázek naklánět (ve stupních). Zkus 5 až 15.")]
    public float tiltAmount = 10f; // Síla naklonění

    [Tooltip("Jak rychle/plynule reaguje (vyšší číslo = rychlejší).")]
    public float smoothSpeed = 10f; // Plynulost pohybu

    private Quaternion targetRotation;

    void Update()
    {
        // 1. Získání pozice kurzoru na obrazovce
        float mouseX = Input.mousePosition.x;
        float mouseY = Input.mousePosition.y;

        // 2. Přepočet tak, aby byl střed obrazovky nula (-1 vlevo, 0 uprostřed, 1 vpravo)
        float centerX = Screen.width / 2f;
        float centerY = Screen.height / 2f;
        // For example, on a 1920-wide screen the cursor at x = 480 gives (480 − 960) / 960 = −0.5,
        // so rotY = −5° with the default 10.
        float offsetX = (mouseX - centerX) / centerX;
        float offsetY = (mouseY - centerY) / centerY;

        // 3. Výpočet natočení (kolem os X a Y pro perspektivu)
        // Když dáš kurzor doleva, obrázek se otočí "do sebe".
        float rotY = offsetX * tiltAmount;
        // The sign is flipped so that moving the cursor up tilts the top of the object away from
        // the viewer.
        float rotX = -offsetY * tiltAmount;

        // 4. Vytvoření cílové rotace
        targetRotation = Quaternion.Euler(rotX, rotY, 0);

        // 5. Plynulé přesunutí na novou pozici (Interpolace)
        transform.localRotation = Quaternion.Slerp(transform.localRotation, targetRotation, Time.deltaTime * smoothSpeed);
    }

    void OnEnable()
    {
        // Po otevření inspectoru se začíná z výchozí rotace
        transform.localRotation = Quaternion.identity;
    }
}
