/*
 * Each frame, unless the player is already interacting, casts a ray from the main camera straight
 * ahead up to interactDistance. The hit is sorted by tag into at most one interactive component.
 * ManageHighlight keeps one tracked reference per type and sends Highlight or Unhighlight only
 * when that reference changes. The crosshair shows the interact icon over any typed hit or over an
 * object with a monologue. On a left click the tracked component gets Interact, a door first tries
 * the inventory's selected item, and a bare MonologueTrigger fires only when nothing else applies.
 */
using UnityEngine;

public class PlayerInteract : MonoBehaviour
{
    public float interactDistance = 3f;
    
    // Reference na komponenty (mohou být null)
    private Camera playerCamera;
    
    /// <summary>
    /// Tracked targets from the previous frame. After the ManageHighlight calls each one equals
    /// this frame's hit, so at most one is non-null.
    /// </summary>
    private OpenDrawer currentDrawer;
    private MonitorInteract currentMonitor;
    private CameraFocus currentNastenka;
    private DiaryInteraction currentDiary;
    private PaperInteract currentPaper;
    private PickupItem currentPickup;
    private TVInteract currentTV;
    private InspectTrigger currentRamecek; 
    private StationaryInteract currentStationary;
    private DoorInteract currentDoor;
    private MirrorInspectTrigger currentMirror;
    private GramophoneInteract currentGramophone;

    private MonologueTrigger currentMonologue; // Zde je ulozen monolog, pokud neni jiny interact
    private ObjectHighlighter currentHighlighter;

    /// <summary>
    /// Each tag selects which component is fetched from the hit collider; a tagged object without
    /// that component yields null for that type.
    /// </summary>
    private const string DRAWER_TAG = "Drawer";
    private const string MONITOR_TAG = "Monitor";
    private const string NASTENKA_TAG = "Nastenka";
    private const string DIARY_TAG = "Diary";
    private const string PAPER_TAG = "Paper";
    private const string PICKUP_TAG = "PickUp";
    private const string TV_TAG = "TV";
    private const string RAMECEK_TAG = "Ramecek";
    private const string STATIONARY_TAG = "Stationary";
    private const string DOOR_TAG = "Door";
    private const string MIRROR_TAG = "Mirror";
    private const string GRAMOFON_TAG = "Gramofon";

    void Start()
    {
        playerCamera = Camera.main;
        if (playerCamera == null) Debug.LogError("Chybí MainCamera!");
    }

    void Update()
    {
        // While IsInteracting is set the method returns before any highlight update, so whatever
        // was highlighted keeps its highlight and clicks are not handled here.
        if (playerCamera == null || PlayerState.IsInteracting) return;

        RaycastHit hit;
        OpenDrawer hitDrawer = null;
        MonitorInteract hitMonitor = null;
        CameraFocus hitNastenka = null;
        DiaryInteraction hitDiary = null;
        PaperInteract hitPaper = null;
        PickupItem hitPickup = null;
        TVInteract hitTV = null;
        InspectTrigger hitRamecek = null;
        StationaryInteract hitStationary = null;
        DoorInteract hitDoor = null;
        MirrorInspectTrigger hitMirror = null;
        GramophoneInteract hitGramophone = null;

        MonologueTrigger hitMonologue = null; // Detekce monologu
        ObjectHighlighter hitHighlighter = null;

        // With no hit every hit variable stays null, so the ManageHighlight calls below
        // unhighlight and clear whatever was tracked.
        if (Physics.Raycast(playerCamera.transform.position, playerCamera.transform.forward, out hit, interactDistance))
        {
            // The else-if chain stops at the first matching tag, so one collider fills at most one
            // typed variable; components are read from the collider's own GameObject, not its
            // parents.
            if (hit.collider.CompareTag(DRAWER_TAG)) hitDrawer = hit.collider.GetComponent<OpenDrawer>();
            else if (hit.collider.CompareTag(MONITOR_TAG)) hitMonitor = hit.collider.GetComponent<MonitorInteract>();
            else if (hit.collider.CompareTag(NASTENKA_TAG)) hitNastenka = hit.collider.GetComponent<CameraFocus>();
            else if (hit.collider.CompareTag(DIARY_TAG)) hitDiary = hit.collider.GetComponent<DiaryInteraction>();
            else if (hit.collider.CompareTag(PAPER_TAG)) hitPaper = hit.collider.GetComponent<PaperInteract>();
            else if (hit.collider.CompareTag(PICKUP_TAG)) hitPickup = hit.collider.GetComponent<PickupItem>();
            else if (hit.collider.CompareTag(TV_TAG)) hitTV = hit.collider.GetComponent<TVInteract>();
            else if (hit.collider.CompareTag(RAMECEK_TAG)) hitRamecek = hit.collider.GetComponent<InspectTrigger>();
            else if (hit.collider.CompareTag(STATIONARY_TAG)) hitStationary = hit.collider.GetComponent<StationaryInteract>();
            else if (hit.collider.CompareTag(DOOR_TAG)) hitDoor = hit.collider.GetComponent<DoorInteract>();
            else if (hit.collider.CompareTag(MIRROR_TAG)) hitMirror = hit.collider.GetComponent<MirrorInspectTrigger>();
            else if (hit.collider.CompareTag(GRAMOFON_TAG)) hitGramophone = hit.collider.GetComponent<GramophoneInteract>();

            // Monolog z MonologueTrigger na zasaženém objektu
            hitMonologue = hit.collider.GetComponent<MonologueTrigger>();

            // Pokud na objektu visí 'ReadNote', monolog se zde ignoruje
            if (hit.collider.GetComponent<ReadNote>() != null)
            {
                hitMonologue = null;
            }

            // Read for every hit but only applied when no typed component was found.
            hitHighlighter = hit.collider.GetComponent<ObjectHighlighter>();
        }

        ManageHighlight(ref currentDrawer, hitDrawer);
        ManageHighlight(ref currentMonitor, hitMonitor);
        ManageHighlight(ref currentNastenka, hitNastenka);
        ManageHighlight(ref currentDiary, hitDiary);
        ManageHighlight(ref currentPaper, hitPaper);
        ManageHighlight(ref currentPickup, hitPickup);
        ManageHighlight(ref currentTV, hitTV);
        ManageHighlight(ref currentRamecek, hitRamecek);
        ManageHighlight(ref currentStationary, hitStationary);
        ManageHighlight(ref currentDoor, hitDoor);
        ManageHighlight(ref currentMirror, hitMirror);
        ManageHighlight(ref currentGramophone, hitGramophone);

        // Obecný highlighter se použije jen pokud nemíříme na žádný interaktivní objekt
        if (hitDrawer == null && hitMonitor == null && hitNastenka == null && hitDiary == null && 
            hitPaper == null && hitPickup == null && hitTV == null && hitRamecek == null && 
            hitStationary == null && hitDoor == null && hitMirror == null && hitGramophone == null)
        {
            // For example, a Drawer-tagged object lacking OpenDrawer leaves every typed variable
            // null, so its ObjectHighlighter and MonologueTrigger, if present, decide the
            // highlight and the icon.
            ManageHighlight(ref currentHighlighter, hitHighlighter);
            // Křížek ukáže ikonu interakce i nad objektem, který má jen monolog
            if (CrosshairController.Instance != null) CrosshairController.Instance.SetInteractIcon(hitMonologue != null);
        }
        else
        {
            // Passing null clears a generic highlighter left over from an earlier frame while a
            // typed target is highlighted.
            ManageHighlight(ref currentHighlighter, null);
            if (CrosshairController.Instance != null) CrosshairController.Instance.SetInteractIcon(true);
        }

        // Stored every frame so the click branch reads the current aim; it is null when the hit
        // carries ReadNote.
        currentMonologue = hitMonologue;

        if (Input.GetMouseButtonDown(0)) // Click
        {
            // Prioritní logika pro standardní objekty
            if (currentDrawer != null) { currentDrawer.Interact(); return; }
            if (currentMonitor != null) { currentMonitor.Interact(); return; }
            if (currentNastenka != null) { currentNastenka.Interact(); return; }
            if (currentDiary != null) { currentDiary.Interact(); return; }
            if (currentPaper != null) { currentPaper.Interact(); return; }
            if (currentPickup != null) { currentPickup.Interact(); return; }
            if (currentTV != null) { currentTV.Interact(); return; }
            if (currentRamecek != null) { currentRamecek.Interact(); return; }
            if (currentStationary != null) { currentStationary.Interact(); return; }
            if (currentMirror != null) { currentMirror.Interact(); return; }
            if (currentGramophone != null) { currentGramophone.Interact(); return; }
            
            // Speciální logika pro dveře: použití vybraného předmětu
            if (currentDoor != null)
            {
                InventoryItemData selectedItem = null;
                // With no InventoryManager this stays null and the door falls back to Interact.
                if (InventoryManager.Instance != null) selectedItem = InventoryManager.Instance.GetSelectedItemData();
                
                if (selectedItem != null)
                {
                    currentDoor.UseItem(selectedItem);
                }
                else
                {
                    currentDoor.Interact();
                }
                return;
            }

            // Univerzální monolog, pokud není jiná interakce
            if (currentMonologue != null)
            {
                // Reached only when no typed component is tracked, for example after clicking a
                // plain object that only has a MonologueTrigger.
                currentMonologue.TriggerManually();
            }
        }
    }

    // Genericky pomocnicky aktualizator highlightovaneho objektu
    private void ManageHighlight<T>(ref T current, T hit) where T : Component
    {
        // Assigns hit to current whenever they differ, so after the call current always equals
        // hit. The old target is unhighlighted before the new one is highlighted.
        if (hit != current)
        {
            if (current != null) SendUnhighlight(current);
            current = hit;
            if (current != null) SendHighlight(current);
        }
    }

    private void SendHighlight(Component c)
    {
        // SendMessage reaches every script on the target's GameObject that has a Highlight method;
        // DontRequireReceiver keeps it silent when none does.
        if (c != null) c.SendMessage("Highlight", SendMessageOptions.DontRequireReceiver);
    }
    
    private void SendUnhighlight(Component c)
    {
        if (c != null) c.SendMessage("Unhighlight", SendMessageOptions.DontRequireReceiver);
    }
}
