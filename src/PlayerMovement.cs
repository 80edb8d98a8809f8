using UnityEngine;
using System.Collections.Generic; // Potřeba pro práci s Listy

[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(AudioSource))] // Vynutíme AudioSource pro kroky
public class PlayerMovement : MonoBehaviour
{
    [Header("Cinematic Effects")]
    public float cameraTiltAngle = 5f;
    public float cameraTiltSpeed = 10f;

    [Space]
    public float idleBobSpeed = 2f;
    public float idleBobAmount = 0.01f;

    [Space]
    public float walkBobSpeed = 14f;
    public float walkBobAmount = 0.05f;
    public float bobSmoothSpeed = 10f;

    [Space]
    public float mouseSmoothTime = 0.03f;
    
    [Header("Audio - Kroky")]
    public List<AudioClip> defaultFootsteps; // Zvuky pro běžný terén
    public List<AudioClip> carpetFootsteps;  // Zvuky pro koberec
    public float stepInterval = 0.5f;        // Mezera mezi kroky
    [Tooltip("Jak hluboko pod hráče má laser dosáhnout, aby našel podlahu (cca 1.5 až 2)")]
    public float raycastDistance = 1.5f;     // Délka laseru směrem dolů
    
    private float stepTimer = 0f;            // Časovač pro kroky
    private AudioSource audioSource;         // Reference na zdroj zvuku

    public Camera playerCamera;
    public float walkSpeed;
    public float lookSpeed, lookXLimit;
    
    public static PlayerMovement Instance;

    private float rotationX = 0;
    private CharacterController characterController;

    // Proměnné pro efekty
    private float currentTilt = 0f;
    private Vector3 originalCamPos;
    
    // Proměnné pro jemné pohupování kamery
    private Vector3 bobOffset = Vector3.zero;
    private float bobTimer = 0f;

    // Proměnné pro vyhlazení myši
    private Vector2 smoothMouseInput = Vector2.zero;
    private Vector2 mouseInputVelocity = Vector2.zero;

    private Vector3 moveDirection = Vector3.zero;
    private bool canMove = true;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    void Start()
    {
        characterController = GetComponent<CharacterController>();
        audioSource = GetComponent<AudioSource>(); // Získání komponenty
        
        // Locks and hides the cursor at start; other scripts must unlock it for UI.
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        
        originalCamPos = playerCamera.transform.localPosition;
    }

    void Update()
    {
        // While paused, neither movement, footsteps nor camera update.
        if (PauseMenuManager.Instance != null && PauseMenuManager.Instance.isPaused) return;

        #region Handles Movement
        Vector3 forward = transform.TransformDirection(Vector3.forward);
        Vector3 right = transform.TransformDirection(Vector3.right);
        // When canMove is false the input becomes zero, but gravity still applies.
        float curSpeedX = canMove ? walkSpeed * Input.GetAxis("Vertical") : 0;
        float curSpeedY = canMove ? walkSpeed * Input.GetAxis("Horizontal") : 0;
        // Vertical speed is carried over separately so horizontal input does not reset falling.
        float movementDirectionY = moveDirection.y;
        moveDirection = (forward * curSpeedX) + (right * curSpeedY);
        moveDirection.y = movementDirectionY;
        if (characterController.isGrounded)
        {
            // A small constant downward push keeps isGrounded true on slopes and steps; a plain 0
            // lets it flicker.
            if (moveDirection.y < 0) moveDirection.y = -2f;
        }
        else
        {
            moveDirection.y += Physics.gravity.y * Time.deltaTime;
        }
        characterController.Move(moveDirection * Time.deltaTime);
        #endregion

        #region Footsteps (Zvuky a Zem)
        // Hráč se hýbe?
        if (characterController.isGrounded && (curSpeedX != 0 || curSpeedY != 0))
        {
            stepTimer += Time.deltaTime;

            // Resets to 0 rather than subtracting, so steps come at least stepInterval apart and
            // the remainder is dropped.
            if (stepTimer >= stepInterval)
            {
                PlayFootstep();
                stepTimer = 0f;
            }
        }
        else
        {
            stepTimer = 0f;
        }
        #endregion

        #region Cinematic: Bobbing & Tilt
        if (canMove)
        {
            // 1. Zjistíme rychlost
            float horizontalSpeed = new Vector2(characterController.velocity.x, characterController.velocity.z).magnitude;

            // 2. Výpočet pohupování (offset od středu)
            Vector3 targetBobOffset = Vector3.zero;
            
            // Pohupování jen na zemi
            if (characterController.isGrounded)
            {
                // Threshold ignores tiny leftover velocity after stopping.
                if (horizontalSpeed > 0.1f)
                {
                    // CHŮZE - rychlejší a prudší
                    bobTimer += Time.deltaTime * walkBobSpeed; 
                    // X (eliptický pohyb sinus/cosinus), Y (svislý pohyb)
                    targetBobOffset = new Vector3(Mathf.Cos(bobTimer / 2) * walkBobAmount * 0.5f, Mathf.Sin(bobTimer) * walkBobAmount, 0);
                }
                else
                {
                    // NEČINNOST (Stojí) - pomalý idle
                    bobTimer = 0f; 
                    targetBobOffset = new Vector3(Mathf.Cos(Time.time * idleBobSpeed / 2) * idleBobAmount * 0.5f, Mathf.Sin(Time.time * idleBobSpeed) * idleBobAmount, 0);
                }
            }
            else
            {
                // VE VZDUCHU - pohupování se vynuluje
                bobTimer = 0f;
            }

            // Hladké nahození tohoto Bobu
            bobOffset = Vector3.Lerp(bobOffset, targetBobOffset, bobSmoothSpeed * Time.deltaTime);
            
            // Pohupování se přičte k výchozí pozici kamery
            playerCamera.transform.localPosition = originalCamPos + bobOffset;

            // 3. Výpočet Náklonu (Rotace při strafingu)
            float targetTilt = -(Input.GetAxis("Horizontal") * cameraTiltAngle);
            currentTilt = Mathf.Lerp(currentTilt, targetTilt, cameraTiltSpeed * Time.deltaTime);
            #endregion

            #region Handles Camera
            // 4. Zpracování vstupu myši s vyhlazením
            Vector2 targetMouseInput = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
            // Smoothing adds lag of roughly mouseSmoothTime, here 0.03 s.
            smoothMouseInput = Vector2.SmoothDamp(smoothMouseInput, targetMouseInput, ref mouseInputVelocity, mouseSmoothTime);

            rotationX += -smoothMouseInput.y * lookSpeed;
            // The ±85° limit keeps the view from flipping over the poles; lookXLimit is not used
            // here.
            rotationX = Mathf.Clamp(rotationX, -85.0f, 85.0f);
            
            // Aplikujeme rotaci s tiltem (naklonem)
            playerCamera.transform.localRotation = Quaternion.Euler(rotationX, 0, currentTilt);
            
            // Yaw turns the body and pitch turns the camera, so movement follows the facing
            // direction without pitch.
            transform.rotation *= Quaternion.Euler(0, smoothMouseInput.x * lookSpeed, 0);
            #endregion
        }
    }

    // Výběr zvuku kroku podle povrchu pod hráčem
    void PlayFootstep()
    {
        List<AudioClip> footstepsToPlay = defaultFootsteps; // Výchozí: Beton/Podlaha

        RaycastHit hit;
        // Pokus trefit zem pod hráčem
        if (Physics.Raycast(transform.position, Vector3.down, out hit, raycastDistance))
        {
            // Ptáme se na Tag
            if (hit.collider.CompareTag("Carpet"))
            {
                footstepsToPlay = carpetFootsteps; // Přepínáme na Koberec
            }
        }

        // Zvolíme náhodný zvuk pro variaci kroků
        if (footstepsToPlay.Count > 0)
        {
            int randomIndex = Random.Range(0, footstepsToPlay.Count);

            // Pitch is reset to 1 on every step.
            audioSource.pitch = 1f;

            audioSource.PlayOneShot(footstepsToPlay[randomIndex]);
        }
    }
}
