/*
 * Shows a magnifier UI that follows the mouse and tilts with horizontal mouse motion, and aims a
 * second camera from the main camera's position toward whatever the lens center points at.
 * Activate and Deactivate toggle the UI, the second camera and a hold cursor through
 * CursorManager; Update does nothing unless isActive is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class MagnifyingGlass : MonoBehaviour
{
    [Header("Kamery")]
    public Camera mainCamera;
    public Camera lupaCamera;

    [Header("UI Lupa")]
    public RectTransform lupaUI;
    [Tooltip("Přetáhni sem objekt sklíčka (např. 'kruh'), ať skript ví, odkud má střílet paprsek")]
    public RectTransform lensCenter; // TARGET PRO PAPRSEK

    [Header("Fyzika Lupy")]
    public float swayMultiplier = 0.5f;
    public float maxSwayAngle = 15f;
    public float swaySmoothness = 10f;

    public bool isActive = false;
    private Vector3 lastMousePosition;
    private float currentRotationZ;

    void Start()
    {
        if (mainCamera == null) mainCamera = Camera.main;
        // Start hides the UI and the lens camera, so lupaUI and lupaCamera must be assigned.
        Deactivate();
    }

    void Update()
    {
        if (isActive == false) return;

        Vector2 currentMousePosition = Input.mousePosition;

        // Držíme lupu přesně v ruce
        lupaUI.position = currentMousePosition;

        // Fyzika
        float mouseDeltaX = currentMousePosition.x - lastMousePosition.x;
        // Example: a 20 px move right with swayMultiplier 0.5 targets -10°, while 40 px targets
        // -20°, clamped to -15°; the Lerp then closes Time.deltaTime × swaySmoothness of the gap
        // each frame, about a sixth at 60 fps.
        float targetSway = -mouseDeltaX * swayMultiplier;
        targetSway = Mathf.Clamp(targetSway, -maxSwayAngle, maxSwayAngle);
        currentRotationZ = Mathf.Lerp(currentRotationZ, targetSway, Time.deltaTime * swaySmoothness);
        lupaUI.rotation = Quaternion.Euler(0, 0, currentRotationZ);

        lastMousePosition = currentMousePosition;

        // Kamera v lupě nyní míří ze STŘEDU SKLÍČKA
        Vector3 rayStartPos = lensCenter != null ? lensCenter.position : (Vector3)currentMousePosition;
        Ray ray = mainCamera.ScreenPointToRay(rayStartPos);

        if (Physics.Raycast(ray, out RaycastHit hit))
        {
            // When the ray hits nothing the lens camera keeps its previous pose.
            lupaCamera.transform.position = mainCamera.transform.position;
            lupaCamera.transform.LookAt(hit.point);
        }
    }

    public void Activate()
    {
        isActive = true;
        lupaUI.gameObject.SetActive(true);
        lupaCamera.gameObject.SetActive(true);
        // Resetting lastMousePosition gives the first active frame a zero delta, so the glass does
        // not jump into a tilt.
        lastMousePosition = Input.mousePosition;
        currentRotationZ = 0f;

        lupaUI.position = Input.mousePosition;
        lupaUI.rotation = Quaternion.identity;

        if (CursorManager.Instance != null)
        {
            CursorManager.Instance.SetHoldCursor(true);
        }

        Cursor.visible = true;
    }

    public void Deactivate()
    {
        isActive = false;
        lupaUI.gameObject.SetActive(false);
        lupaCamera.gameObject.SetActive(false);

        if (CursorManager.Instance != null)
        {
            CursorManager.Instance.SetHoldCursor(false);
            CursorManager.Instance.SetDefaultCursor();
        }
    }
}
