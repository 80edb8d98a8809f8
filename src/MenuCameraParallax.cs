using UnityEngine;

public class MenuCameraParallax : MonoBehaviour
{
    public float movementAmount = 0.2f; // O kolik metrů se kamera víc posune do stran
    public float rotationAmount = 1.0f; // 0 = vůbec kamera nerotuje, 1 = rotuje tak, jak to bylo zamýšlené
    public float smoothSpeed = 3f; // Rychlost ztlumení pohybu myši do zpoždění

    private Vector3 startPos;
    private Quaternion startRot;

    void Start()
    {
        // Uložíme si referenční počáteční rotaci a mapovou pozici z editoru Unity
        startPos = transform.position;
        startRot = transform.rotation;
    }

    void Update()
    {
        // Najdeme střed obrazovky -0.5 až 0.5 střed má 0
        float mouseHorizontal = (Input.mousePosition.x / Screen.width) - 0.5f;
        float mouseVertical = (Input.mousePosition.y / Screen.height) - 0.5f;

        // 1. POSUN KAMERY PŘES OSY
        Vector3 targetPos = startPos + new Vector3(mouseHorizontal * movementAmount, mouseVertical * movementAmount, 0);

        // 2. ROTACE KAMERY PODLE MYŠI
        Quaternion targetRot = startRot * Quaternion.Euler(-mouseVertical * rotationAmount, mouseHorizontal * rotationAmount, 0);

        // Aplikujeme měkký, plynulý posun s nastavenou rychlostí
        transform.position = Vector3.Lerp(transform.position, targetPos, Time.deltaTime * smoothSpeed);
        // Lerp by deltaTime times speed eases toward the target rather than moving at a constant
        // rate.
        transform.rotation = Quaternion.Lerp(transform.rotation, targetRot, Time.deltaTime * smoothSpeed);
    }
}
