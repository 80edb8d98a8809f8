using UnityEngine;
using UnityEngine.EventSystems;

public class LogoHoverShake : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Nastavení Plynulého Třesu")]
    public float wobbleSpeed = 15f; // Rychlost vlnění
    public float wobblePosAmount = 2f; // Jak moc se loga rozhoupají do stran
    public float wobbleRotAmount = 1f; // Jak moc se loga zakymácí

    private RectTransform rectTransform;
    private Vector2 originalPosition;
    private Quaternion originalRotation;
    private bool isHovering = false;

    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        // Rest pose captured once at Start; every wobble frame and the exit reset are measured
        // from it.
        originalPosition = rectTransform.anchoredPosition;
        originalRotation = rectTransform.localRotation;
    }

    void Update()
    {
        if (isHovering)
        {
            // 1. VYPOČET PRO PLYNULÝ POHYB (Matematická funkce Sinus)
            // Sin funkce nám vrací vlnu, která jemně osciluje mezi -1 a 1
            float xShift = Mathf.Sin(Time.time * wobbleSpeed) * wobblePosAmount;
            // Different frequency factors per axis (0.8 here, 1.2 for rotation) keep the motion
            // from tracing a simple repeating line.
            float yShift = Mathf.Cos(Time.time * wobbleSpeed * 0.8f) * wobblePosAmount;

            // Plynulé otáčení na ose Z
            float zRotation = Mathf.Sin(Time.time * wobbleSpeed * 1.2f) * wobbleRotAmount;

            // 2. APLIKACE NA UI
            rectTransform.anchoredPosition = originalPosition + new Vector2(xShift, yShift);
            // Rotation is applied on top of the rest rotation instead of replacing it.
            rectTransform.localRotation = originalRotation * Quaternion.Euler(0, 0, zRotation);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isHovering = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // On exit the pose is restored at once, since Update stops writing when not hovering.
        isHovering = false;

        // Okamžitý návrat na původní místo
        rectTransform.anchoredPosition = originalPosition;
        rectTransform.localRotation = originalRotation;
    }
}
