using UnityEngine;

public class ShadowAnimator : MonoBehaviour
{
    private Animator animator;

    [Tooltip("Přetáhni sem tvou Main Camera, ať se stín otáčí za tebou")]
    public Transform cameraTransform; // Odkaz na kameru hráče

    [Header("Nastavení")]
    public string parameterName = "Speed";

    void Start()
    {
        animator = GetComponent<Animator>();

        // Pokud hráč v Inspectoru nepřetáhl kameru, zkusíme najít hlavní kameru scény automaticky
        if (cameraTransform == null && Camera.main != null)
        {
            cameraTransform = Camera.main.transform;
        }
    }

    void Update()
    {
        if (animator == null) return;

        // --- 1. OTÁČENÍ STÍNU ZA KAMEROU ---
        if (cameraTransform != null)
        {
            // Only the yaw follows the camera; pitch and roll keep their own values, so looking up
            // or down never tilts the shadow.
            Vector3 shadowRotation = transform.eulerAngles;
            shadowRotation.y = cameraTransform.eulerAngles.y;
            transform.eulerAngles = shadowRotation;
        }

        // --- 2. HÝBÁNÍ A ANIMACE STÍNU ---
        float h = Input.GetAxis("Horizontal");
        float v = Input.GetAxis("Vertical");

        // Sum of absolute axes, so the value runs from 0 to 2: full diagonal input (1, 1) gives 2,
        // while a single axis gives at most 1.
        float moveAmount = Mathf.Abs(h) + Mathf.Abs(v);

        animator.SetFloat(parameterName, moveAmount);
    }
}
