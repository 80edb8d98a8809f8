using UnityEngine;
using UnityEngine.Rendering; 
using UnityEngine.Rendering.Universal;
using System.Collections;

public class BoardPhotoManager : MonoBehaviour
{
    [Header("Hlavní skript nástěnky")]
    public CameraFocus boardFocusScript;
    public Transform boardViewPosition; 

    [Header("Značky a Fotky")]
    public Collider[] photoColliders; 
    /// <summary>
    /// Indexed in parallel with photoColliders and cameraSpots. Entry i is the ghost for photo i,
    /// so a click on either one leads to cameraSpots[i]. Both arrays need at least as many entries
    /// as photoColliders.
    /// </summary>
    public Collider[] ghostColliders;  
    public Transform[] cameraSpots;   

    [Header("Papírky k přečtení (Bez UI)")]
    public Collider[] noteColliders;    
    public Transform[] noteCameraSpots; 

    [Header("UI Menu Fotky")]
    public PhotoUIManager uiManager; 

    [Header("Post-Processing (Ostrý detail)")]
    public Volume globalVolume; 
    
    [Header("Nastavení přesunu")]
    public float moveSpeed = 0.4f; 
    public float photoFocusDistance = 0.3f; 
    public float noteFocusDistance = 0.4f;

    private DepthOfField dofComponent;   
    private float originalFocusDistance; 
    /// <summary>
    /// Stays true for the whole move, so clicks and Escape are ignored until the camera arrives.
    /// </summary>
    private bool isTransitioning = false;

    void Start()
    {
        if (globalVolume != null && globalVolume.profile != null)
        {
            if (globalVolume.profile.TryGet(out dofComponent))
            {
                originalFocusDistance = dofComponent.focusDistance.value; 
            }
        }
    }

    void Update()
    {
        if (boardFocusScript != null && boardFocusScript.isViewing && !boardFocusScript.isDeepViewing && !isTransitioning)
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (UnityEngine.EventSystems.EventSystem.current != null && 
                    UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
                {
                    return; 
                }

                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                // RaycastAll also reports colliders behind the first one. Hits are tested in the
                // returned order, which is not sorted by distance, and the first match ends the
                // click.
                RaycastHit[] hits = Physics.RaycastAll(ray);

                foreach (var hit in hits)
                {
                    for (int i = 0; i < photoColliders.Length; i++)
                    {
                        if (hit.collider == photoColliders[i] || hit.collider == ghostColliders[i])
                        {
                            TakeablePhoto photoScript = photoColliders[i].GetComponent<TakeablePhoto>();
                            GoToPhoto(i, photoScript);
                            return; 
                        }
                    }

                    for (int i = 0; i < noteColliders.Length; i++)
                    {
                        if (hit.collider == noteColliders[i])
                        {
                            GoToNote(i);
                            return; 
                        }
                    }
                }
            }
        }

        if (boardFocusScript != null && boardFocusScript.isDeepViewing && !isTransitioning)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (InventoryManager.Instance != null && InventoryManager.Instance.IsInventoryOpen()) return;
                if (DiaryManager.Instance != null && DiaryManager.Instance.IsDiaryOpen()) return;

                // While the magnifier is active, the first Escape only ends examining and a second
                // Escape leaves the close-up.
                if (uiManager != null && uiManager.IsExamining())
                {
                    uiManager.StopExamining(); 
                    return; 
                }

                ReturnToBoardView();
            }
        }
    }

    void GoToPhoto(int index, TakeablePhoto photoScript)
    {
        boardFocusScript.isDeepViewing = true; 
        StartCoroutine(MoveCameraRoutine(cameraSpots[index], photoScript, true, true, photoFocusDistance));
    }

    void GoToNote(int index)
    {
        boardFocusScript.isDeepViewing = true; 
        StartCoroutine(MoveCameraRoutine(noteCameraSpots[index], null, true, false, noteFocusDistance)); 
    }

    void ReturnToBoardView()
    {
        if (uiManager != null)
        {
            uiManager.HideUI();
        }

        StartCoroutine(MoveCameraRoutine(boardViewPosition, null, false, false, originalFocusDistance));
    }

    IEnumerator MoveCameraRoutine(Transform targetSpot, TakeablePhoto photoScript, bool zoomingIn, bool showUI, float targetFocus)
    {
        isTransitioning = true; 

        Camera cam = boardFocusScript.playerCamera;
        if (cam == null) cam = Camera.main; 

        Vector3 startPos = cam.transform.position;
        Quaternion startRot = cam.transform.rotation;

        float startFocus = dofComponent != null ? dofComponent.focusDistance.value : 0f;

        float timer = 0;
        while (timer < moveSpeed)
        {
            timer += Time.deltaTime;
            float t = timer / moveSpeed;
            // Smoothstep easing: t = 0.25 gives 0.15625 and t = 0.5 gives 0.5, so the move starts
            // and ends slowly.
            t = t * t * (3f - 2f * t);

            cam.transform.position = Vector3.Lerp(startPos, targetSpot.position, t);
            cam.transform.rotation = Quaternion.Slerp(startRot, targetSpot.rotation, t);

            if (dofComponent != null)
            {
                dofComponent.focusDistance.value = Mathf.Lerp(startFocus, targetFocus, t);
            }
            yield return null;
        }

        // On the last frame the timer usually passes moveSpeed, and an eased value past 1 falls
        // short of 1 (t = 1.1 gives 0.968). The final pose and focus are therefore set exactly
        // here.
        cam.transform.position = targetSpot.position;
        cam.transform.rotation = targetSpot.rotation;
        
        if (dofComponent != null)
        {
            dofComponent.focusDistance.value = targetFocus;
        }

        if (zoomingIn && showUI && uiManager != null)
        {
            uiManager.ShowUI(photoScript);
        }
        else if (!zoomingIn)
        {
            // isDeepViewing is cleared only once the camera is back, so CameraFocus does not also
            // leave the board view on the same Escape press.
            boardFocusScript.isDeepViewing = false; 
        }

        isTransitioning = false; 
    }
}
