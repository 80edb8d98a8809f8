/*
 * A rope-untangling minigame played through an inspect camera. Clicks on "Hole"-tagged colliders
 * either drag a crossed rope end to another hole of the same group, or detach an uncrossed rope in
 * two clicks so it hangs and then falls away. In each RopeData, a null start or end hole marks the
 * end currently held by the mouse follower or a dummy object. SyncMirror copies the main rope's
 * endpoints onto an optional mirror rope after every change. When the rope list is empty and no
 * falls are still running, the plate lifts and moves to its target transform; ZapnoutMinihru and
 * VypnoutMinihru switch the camera, blur, player state and cursor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GogoGaga.OptimizedRopesAndCables;

[RequireComponent(typeof(AudioSource))]
public class Tangle3DManager : MonoBehaviour
{
    [Header("Nastavení Minihry")]
    public Camera inspectCamera;

    [Header("Otevírání Desky")]
    public Transform plateTransform;
    public Transform plateTargetTransform;

    [Header("Audio - Provázky a Deska")]
    public AudioClip[] grabSounds;
    public AudioClip[] plugSounds;
    public AudioClip[] fallSounds;
    public AudioClip[] plateOpenSounds;
    private AudioSource audioSource;

    [Header("Monology")]
    private static bool hasPlayedMonologue = false;

    public bool IsTangleMiniGameActive()
    {
        // The minigame counts as active only while the inspect camera object is active in the
        // hierarchy; Update ignores all input otherwise.
        return inspectCamera != null && inspectCamera.gameObject.activeInHierarchy;
    }

    [System.Serializable]
    public class RopeData
    {
        public GameObject ropeObject;
        public Rope ropeScript;
        public Transform startHole;
        public Transform endHole;
        public Rope mirrorRope;
        /// <summary>
        /// True between the first and second detach click; while set, the rope is excluded from the
        /// "dragged rope" searches even though one of its hole fields is null.
        /// </summary>
        [HideInInspector] public bool isDetachingInProgress = false;
        /// <summary>
        /// The hole that still holds the rope after the first detach click; clicking it starts the
        /// fall.
        /// </summary>
        [HideInInspector] public Transform remainingHole;
        [HideInInspector] public GameObject activeDummy;
        [HideInInspector] public GameObject secondDummy;
    }

    /// <summary>
    /// A dragged end may only be dropped into a hole from the same group as the hole it left; a
    /// hole in neither list rejects every drop.
    /// </summary>
    [Header("Rozdělení Stran (Dírky)")]
    public List<Transform> groupA = new List<Transform>();
    public List<Transform> groupB = new List<Transform>();

    public List<RopeData> ropes = new List<RopeData>();

    [Range(0.1f, 10.0f)] public float openSpeed = 1.5f;
    public Vector3 liftOffset = new Vector3(0f, 0f, -0.2f);
    public float liftDuration = 0.5f;

    public bool randomizePitch = true;
    public float minPitch = 0.9f;
    public float maxPitch = 1.1f;

    /// <summary>
    /// Both are set while a crossed rope end follows the mouse, and both are cleared together by
    /// CleanUpDrag.
    /// </summary>
    private Transform selectedHole, draggingPoint;
    /// <summary>
    /// Counts running AnimateFullFall coroutines; ropes leave the list when their fall begins, so
    /// this count keeps the plate closed until every fall has finished.
    /// </summary>
    private int fallingRopes = 0;

    private void Start()
    {
        // Automatické načtení zvukového komponentu
        audioSource = GetComponent<AudioSource>();

        // Skrytí kamery a její deaktivaci
        if (inspectCamera != null)
        {
            inspectCamera.gameObject.SetActive(false);
        }

        // Inicializace provázků na startu
        foreach (var data in ropes)
        {
            // Ropes without a script are skipped entirely, including their mirror.
            if (data.ropeScript != null)
            {
                if (data.startHole != null) data.ropeScript.SetStartPoint(data.startHole, true);
                if (data.endHole != null) data.ropeScript.SetEndPoint(data.endHole, true);
                if (data.mirrorRope != null) SyncMirror(data);
            }
        }
    }

    public void TriggerInitialMonologue()
    {
        if (hasPlayedMonologue) return;

        // Without a MonologueManager the flag stays false, so a later call can still play the
        // lines.
        if (MonologueManager.Instance != null)
        {
            MonologueManager.Instance.ShowMonologue("The photo keeps falling out... I've tried fixing it so many times.");
            MonologueManager.Instance.ShowMonologue("And now the wires are all tangled. I need to untangle them first.");
            hasPlayedMonologue = true;
        }
    }

    private void Update()
    {
        if (IsTangleMiniGameActive())
        {
            if (Input.GetMouseButtonDown(0)) HandleClick();

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // The return leaves Update entirely, so the drag position is also not updated in
                // that frame.
                if (InventoryManager.Instance != null && InventoryManager.Instance.IsInventoryOpen()) return;
                VypnoutMinihru();
            }

            if (selectedHole != null && draggingPoint != null)
            {
                UpdateDraggingPoint();
            }
        }
    }

    private void UpdateDraggingPoint()
    {
        // Překreslování konce drátu kopíruje pohyb myši v 3D prostoru
        Ray ray = inspectCamera.ScreenPointToRay(Input.mousePosition);
        // The follower sits on the mouse ray at the camera-to-plate distance minus 0.2; with the
        // plate 1.5 units from the camera, the point lies 1.3 units along the ray.
        float distToCamera = Vector3.Distance(inspectCamera.transform.position, plateTransform.position);
        draggingPoint.position = ray.GetPoint(distToCamera - 0.2f);

        // While dragging, the dragged rope is the one with a null hole that is not hanging mid-detach.
        var rd = ropes.Find(r => (r.startHole == null || r.endHole == null) && !r.isDetachingInProgress);
        if (rd != null) SyncMirror(rd);
    }

    private void HandleClick()
    {
        Ray ray = inspectCamera.ScreenPointToRay(Input.mousePosition);
        // The raycast takes the first collider hit; if that collider is not tagged "Hole", the
        // click does nothing.
        if (Physics.Raycast(ray, out RaycastHit hit) && hit.transform.CompareTag("Hole"))
        {
            OnHoleInteraction(hit.transform);
        }
    }

    private void OnHoleInteraction(Transform clickedHole)
    {
        // A selected hole means a crossed rope end is being dragged, so this click tries to drop
        // it.
        if (selectedHole != null)
        {
            // Dropping onto an occupied hole, or back onto the hole it came from, restores the end
            // to its original hole.
            if (IsHoleOccupied(clickedHole) || clickedHole == selectedHole)
            {
                ReturnToOriginal();
                return;
            }

            bool sA = groupA.Contains(selectedHole);
            bool clA = groupA.Contains(clickedHole);
            bool sB = groupB.Contains(selectedHole);
            bool clB = groupB.Contains(clickedHole);

            // Example: an end taken from a groupA hole can be dropped only into another groupA
            // hole; dropping it into a groupB hole sends it back via ReturnToOriginal.
            if ((sA && clA) || (sB && clB))
            {
                var r = ropes.Find(x => (x.startHole == null || x.endHole == null) && !x.isDetachingInProgress);
                if (r != null)
                {
                    if (r.startHole == null)
                    {
                        r.startHole = clickedHole;
                        r.ropeScript.SetStartPoint(clickedHole);
                    }
                    else
                    {
                        r.endHole = clickedHole;
                        r.ropeScript.SetEndPoint(clickedHole);
                    }
                    SyncMirror(r);
                }

                // The plug sound and the cleanup run even when no dragged rope is found.
                PlayRandomSound(plugSounds);
                CleanUpDrag();
            }
            else ReturnToOriginal();
        }
        else
        {
            // The first rope in list order whose start or end is the clicked hole. A rope in the
            // middle of a detach still matches its remaining hole, because that hole field has not
            // been cleared.
            RopeData target = ropes.Find(r => r.startHole == clickedHole || r.endHole == clickedHole);
            if (target != null)
            {
                PlayRandomSound(grabSounds);

                // Uncrossed ropes go through the two-click detach; crossed ropes are dragged. In
                // phase two, clicking any hole other than the remaining one plays only the grab
                // sound.
                if (!IsRopeCrossed(target))
                {
                    HandleStepByStepDetach(target, clickedHole);
                }
                else
                {
                    selectedHole = clickedHole;

                    if (CursorManager.Instance != null)
                    {
                        CursorManager.Instance.SetGrabCursor(true);
                    }

                    // The follower starts at the hole, so the rope end does not jump before the
                    // next UpdateDraggingPoint.
                    GameObject go = new GameObject("MouseFollower");
                    draggingPoint = go.transform;
                    draggingPoint.position = clickedHole.position;

                    if (target.startHole == clickedHole)
                    {
                        target.ropeScript.SetStartPoint(draggingPoint);
                        // Clearing the hole field marks this rope as the dragged one for the Find
                        // calls in the drop handlers.
                        target.startHole = null;
                    }
                    else
                    {
                        target.ropeScript.SetEndPoint(draggingPoint);
                        target.endHole = null;
                    }
                }
            }
        }
    }

    private void ReturnToOriginal()
    {
        // Finds the dragged rope and plugs its loose end back into selectedHole.
        var r = ropes.Find(x => (x.startHole == null || x.endHole == null) && !x.isDetachingInProgress);
        if (r != null)
        {
            if (r.startHole == null)
            {
                r.startHole = selectedHole;
                r.ropeScript.SetStartPoint(selectedHole);
            }
            else
            {
                r.endHole = selectedHole;
                r.ropeScript.SetEndPoint(selectedHole);
            }
            SyncMirror(r);
        }
        PlayRandomSound(plugSounds);
        CleanUpDrag();
    }

    private void CleanUpDrag()
    {
        if (CursorManager.Instance != null)
        {
            CursorManager.Instance.SetGrabCursor(false);
        }

        if (draggingPoint != null)
        {
            // The rope end was already re-pointed to a hole by the caller, so destroying the
            // follower leaves no rope attached to it.
            Destroy(draggingPoint.gameObject);
        }

        selectedHole = null;
        draggingPoint = null;
    }

    private void HandleStepByStepDetach(RopeData target, Transform clickedHole)
    {
        // První fáze: Uchopení provázku z jedné diry a jeho svěšení do dummy objektu
        if (!target.isDetachingInProgress)
        {
            // Vytvoření padajícího dummy objektu ve tvaru pojmenovaném podle root ObjectName
            GameObject dummyPoint1 = new GameObject("DroppedEnd1_" + target.ropeObject.name);
            target.activeDummy = dummyPoint1;

            // Rezervace pozice drátu na druhé straně (zůstává na desce)
            Transform anchorHole = (target.startHole == clickedHole) ? target.endHole : target.startHole;
            target.remainingHole = anchorHole;

            dummyPoint1.transform.position = clickedHole.position;

            // Uchopený konec provázku se připojí k dummy objektu
            if (target.startHole == clickedHole)
            {
                target.ropeScript.SetStartPoint(target.activeDummy.transform);
                target.startHole = null;
            }
            else
            {
                target.ropeScript.SetEndPoint(target.activeDummy.transform);
                target.endHole = null;
            }

            SyncMirror(target);
            StartCoroutine(AnimateToVerticalHang(target, target.activeDummy, anchorHole, 0.6f));

            // From now on, a click on remainingHole goes to the else branch and triggers the fall.
            target.isDetachingInProgress = true;
        }
        // Druhá fáze: Kliknutí na druhou (zbývající) díru provázku -> pád do hloubky
        else
        {
            if (clickedHole == target.remainingHole)
            {
                StartCoroutine(AnimateFullFall(target, clickedHole));
            }
        }
    }

    private IEnumerator AnimateToVerticalHang(RopeData data, GameObject point, Transform anchorHole, float duration)
    {
        float elapsed = 0;
        Vector3 startPos = point.transform.position;
        // Dummy bod visí svisle pod zbývající dírkou
        Vector3 endPos = new Vector3(anchorHole.position.x, anchorHole.position.y - 4.0f, anchorHole.position.z);

        // Vector3.Lerp clamps t to 1, so the final frame lands exactly 4 units below the anchor
        // even when elapsed overshoots duration.
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            point.transform.position = Vector3.Lerp(startPos, endPos, elapsed / duration);
            SyncMirror(data);
            yield return null;
        }
    }

    private IEnumerator AnimateFullFall(RopeData target, Transform clickedHole)
    {
        PlayRandomSound(fallSounds);

        // Vytvoření padajícího dummy objektu pro KONEČNOU KLIKNUTOU DÍRU, pojmenovaný podobně
        GameObject dummyPoint2 = new GameObject("DroppedEnd2_" + target.ropeObject.name);
        dummyPoint2.transform.position = clickedHole.position;
        target.secondDummy = dummyPoint2;

        // Odpojit provázek od zbývající díry a připojit ho k dummy2 (kliknutá dírka)
        if (target.ropeScript.StartPoint == null || target.ropeScript.StartPoint == target.remainingHole)
        {
            target.ropeScript.SetStartPoint(target.secondDummy.transform);
        }
        else
        {
            target.ropeScript.SetEndPoint(target.secondDummy.transform);
        }

        SyncMirror(target);
        // Removing the rope right away frees its holes for IsHoleOccupied and hides it from
        // IsRopeCrossed and the Find calls during the fall.
        ropes.Remove(target);
        fallingRopes++;

        float duration = 0.8f;
        float elapsed = 0;
        Vector3 start1 = target.activeDummy.transform.position;
        Vector3 start2 = dummyPoint2.transform.position;

        // Oba padají výrazně DOLŮ pod herní plochu
        Vector3 end1 = start1 + Vector3.down * 8.0f;
        // Both ends drop 8 units straight down over 0.8 seconds, with the mirror following every
        // frame.
        Vector3 end2 = start2 + Vector3.down * 8.0f;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float t = elapsed / duration;
            target.activeDummy.transform.position = Vector3.Lerp(start1, end1, t);
            dummyPoint2.transform.position = Vector3.Lerp(start2, end2, t);

            SyncMirror(target);
            yield return null;
        }

        // Okamžité deaktivování a smazání propojených komponent
        if (target.mirrorRope != null) target.mirrorRope.gameObject.SetActive(false);

        Destroy(target.activeDummy);
        Destroy(dummyPoint2);
        // The rope object is destroyed, while the mirror rope is only deactivated.
        Destroy(target.ropeObject);

        fallingRopes--;
        // The plate opens only from the fall that finishes last, when the list is empty and no
        // other fall is still counted.
        if (ropes.Count == 0 && fallingRopes == 0 && plateTransform != null)
        {
            StartCoroutine(OpenPlateCoroutine());
        }
    }

    private IEnumerator OpenPlateCoroutine()
    {
        yield return new WaitForSeconds(0.4f);
        PlayRandomSound(plateOpenSounds);

        Vector3 startPos = plateTransform.position;
        Quaternion startRot = plateTransform.rotation;
        Vector3 finalPos = plateTargetTransform.position;
        Quaternion finalRot = plateTargetTransform.rotation;

        // liftOffset is given in the plate's local axes; the default (0, 0, -0.2) moves the plate
        // 0.2 units along its own negative z.
        Vector3 liftedPos = startPos + plateTransform.TransformDirection(liftOffset);

        // 1. Fáze: Zvednutí desky
        float elapsedLift = 0f;
        while (elapsedLift < liftDuration)
        {
            elapsedLift += Time.deltaTime;
            float t = Mathf.SmoothStep(0f, 1f, elapsedLift / liftDuration);
            plateTransform.position = Vector3.Lerp(startPos, liftedPos, t);
            yield return null;
        }

        // 2. Fáze: Deska se kompletně vysune do cílové pozice a plynule se natočí
        float elapsedMove = 0f;
        Vector3 posAfterLift = plateTransform.position;
        // elapsedMove rises from 0 to 1 at openSpeed per second, so this phase lasts 1/openSpeed
        // seconds; at 1.5 that is about 0.67 s.
        while (elapsedMove < 1.0f)
        {
            elapsedMove += Time.deltaTime * openSpeed;
            float t = Mathf.SmoothStep(0f, 1f, elapsedMove);

            // Plynulá změna rotace i pozice dohromady na cílovou pozici
            plateTransform.position = Vector3.Lerp(posAfterLift, finalPos, t);
            plateTransform.rotation = Quaternion.Slerp(startRot, finalRot, t);

            yield return null;
        }
        // Sets the exact target pose after the loop ends.
        plateTransform.position = finalPos;
        plateTransform.rotation = finalRot;
    }

    public void ZapnoutMinihru()
    {
        if (inspectCamera != null) inspectCamera.gameObject.SetActive(true);
        if (UIManager.Instance != null) UIManager.Instance.SetWorldBlur(true);

        // Zablokování interakce hráče na pozadí (zákaz chůze a očí)
        PlayerState.SetInteracting(true);

        // The cursor is freed for clicking holes; VypnoutMinihru locks and hides it again.
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        if (CursorManager.Instance != null)
        {
            CursorManager.Instance.SetDefaultCursor();
        }
    }

    /// <summary>
    /// Reverses ZapnoutMinihru. The rope state is left as it is, so reopening the minigame
    /// continues from where it stopped.
    /// </summary>
    public void VypnoutMinihru()
    {
        if (inspectCamera != null) inspectCamera.gameObject.SetActive(false);
        if (UIManager.Instance != null) UIManager.Instance.SetWorldBlur(false);

        // Deaktivace interakčního stavu postavy při zavření minihry
        PlayerState.SetInteracting(false);

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    private void PlayRandomSound(AudioClip[] soundArray)
    {
        if (soundArray == null || soundArray.Length == 0 || audioSource == null) return;
        // The integer Random.Range excludes the upper bound, so every index in the array can be
        // chosen.
        AudioClip randomClip = soundArray[Random.Range(0, soundArray.Length)];
        // The pitch stays on the shared AudioSource until the next call changes it.
        audioSource.pitch = randomizePitch ? Random.Range(minPitch, maxPitch) : 1.0f;
        audioSource.PlayOneShot(randomClip);
    }

    // Synchronizace pozic Mirror drátu
    private void SyncMirror(RopeData r)
    {
        if (r.mirrorRope == null || r.ropeScript == null) return;
        r.mirrorRope.SetStartPoint(r.ropeScript.StartPoint);
        r.mirrorRope.SetEndPoint(r.ropeScript.EndPoint);
    }

    /// <summary>
    /// Only ropes still in the list count, so holes left by falling ropes are free at once.
    /// </summary>
    private bool IsHoleOccupied(Transform h) => ropes.Exists(r => r.startHole == h || r.endHole == h);

    /// <summary>
    /// A rope counts as crossed if the straight line between its holes intersects the line of any
    /// other rope that is plugged in at both ends.
    /// </summary>
    private bool IsRopeCrossed(RopeData r1)
    {
        if (r1.startHole == null || r1.endHole == null) return false;
        foreach (var r2 in ropes)
        {
            if (r1 == r2 || r2.startHole == null || r2.endHole == null) continue;
            if (AreLinesIntersecting(r1.startHole.position, r1.endHole.position, r2.startHole.position, r2.endHole.position)) return true;
        }
        return false;
    }

    private bool AreLinesIntersecting(Vector3 a, Vector3 b, Vector3 c, Vector3 d)
    {
        // Intersection of two segments in the XY plane, with z ignored. Parallel segments (den 0)
        // never count as crossing.
        float den = (b.x - a.x) * (d.y - c.y) - (b.y - a.y) * (d.x - c.x);
        if (den == 0) return false;
        float ua = ((b.x - a.x) * (a.y - c.y) - (b.y - a.y) * (a.x - c.x)) / den;
        float ub = ((d.x - c.x) * (a.y - c.y) - (d.y - c.y) * (a.x - c.x)) / den;
        // ua and ub are the positions along ab and cd. Both must lie strictly between 0.05 and
        // 0.95, so lines that only meet near an end do not count. Example: a(0,0) b(2,0) c(1,-1)
        // d(1,1) give den 4, ua 0.5 and ub 0.5, so they cross.
        return ua > 0.05f && ua < 0.95f && ub > 0.05f && ub < 0.95f;
    }
}
