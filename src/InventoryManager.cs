using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventoryManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake to the first instance; later duplicates destroy their whole GameObject.
    /// </summary>
    public static InventoryManager Instance;

    [Header("UI - Hlavní Panel")]
    public RectTransform inventoryPanelRect;
    public GameObject blurVolume;
    public Transform itemsContainer;
    public GameObject itemSlotPrefab;

    [Header("Nastavení Pozice")]
    public float hiddenPosY = 150f;
    public float peekHeight = 60f;
    /// <summary>
    /// AnimateToY advances its progress by deltaTime times this value, so a slide takes about
    /// 1/slideSpeed seconds: 0.2 s at 5.
    /// </summary>
    public float slideSpeed = 5f;

    [Header("Notifikace")]
    public TextMeshProUGUI notificationText;
    /// <summary>
    /// Seconds the peek and notice text stay up after a new item before the panel hides again.
    /// </summary>
    public float notificationDuration = 5f;

    [Header("UI - Ovládací Tlačítka")]
    public Button globalExploreButton;
    public Button globalUseButton;

    [Header("Audio")]
    public AudioSource audioSource;
    public AudioMixerGroup sfxMixerGroup; // Kanál SFX v mixéru
    public AudioClip openSound;
    public AudioClip closeSound;
    public AudioClip useSound;
    public AudioClip exploreSound;

    [Header("Machinarium Styl")]
    public bool enableMousePeek = true;
    /// <summary>
    /// Height of a band at the top of the screen, in pixels. Mouse Y is measured from the bottom,
    /// so on a 1080-pixel screen a Y of 930 or more starts a peek.
    /// </summary>
    public float peekThresholdY = 150f;

    [Header("Hráč")]
    public PlayerMovement playerMovement;
    public MonoBehaviour playerCameraScript;

    /// <summary>
    /// Allows duplicates; RemoveItem and HasItem match on the asset's object name.
    /// </summary>
    public List<InventoryItemData> items = new List<InventoryItemData>();

    /// <summary>
    /// Y the panel slides to when fully open.
    /// </summary>
    public float shownPosY;

    /// <summary>
    /// isOpen means fully opened by toggling. isMousePeeking covers only the hover peek; the
    /// new-item peek does not set it.
    /// </summary>
    private bool isOpen = false;
    private bool isMousePeeking = false;

    /// <summary>
    /// Handle of the current panel slide, stopped before another starts; peekRoutine separately
    /// holds the new-item notice sequence.
    /// </summary>
    private Coroutine currentRoutine;
    private Coroutine peekRoutine;
    private InventoryItemUI currentSelectedSlot;

    public bool IsInventoryOpen()
    {
        return isOpen || isMousePeeking;
    }

    private void Awake()
    {
        if (Instance == null) Instance = this;
        else Destroy(gameObject);
    }

    private void Start()
    {
        if (inventoryPanelRect == null)
            inventoryPanelRect = GetComponent<RectTransform>();
        // The panel always starts hidden, whatever its position in the scene.
        inventoryPanelRect.anchoredPosition = new Vector2(inventoryPanelRect.anchoredPosition.x, hiddenPosY);

        // Zajistíme, aby byla audioSource připravena
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }

        // Automaticky připojíme zvuky ke správnému kanálu v Mixéru
        if (audioSource != null && sfxMixerGroup != null)
        {
            audioSource.outputAudioMixerGroup = sfxMixerGroup;
        }

        if (UIManager.Instance != null)
        {
            UIManager.Instance.SetInventoryBlur(false);
        }

        if (globalExploreButton != null) globalExploreButton.onClick.AddListener(OnGlobalExploreClick);
        if (globalUseButton != null) globalUseButton.onClick.AddListener(OnGlobalUseClick);

        if (notificationText != null) notificationText.alpha = 0f;
        // No slot is selected yet, so both global buttons start disabled.
        UpdateButtonsState();
    }

    private void Update()
    {
        // Hover peeking is off while the panel is fully open. The isMousePeeking check means each
        // entry into or exit from the band starts only one slide.
        if (enableMousePeek && !isOpen)
        {
            float mouseY = Input.mousePosition.y;
            if (mouseY >= Screen.height - peekThresholdY)
            {
                if (!isMousePeeking) StartMousePeek(true);
            }
            else if (isMousePeeking) StartMousePeek(false);
        }

        // These lookups search the scene every frame.
        CipherMinigame minigame = Object.FindAnyObjectByType<CipherMinigame>();
        bool isMinigameActive = minigame != null && minigame.gameObject.activeInHierarchy;

        DemoEndManager demoEnd = Object.FindAnyObjectByType<DemoEndManager>();
        bool isDemoEnding = demoEnd != null && demoEnd.IsEnding();

        bool isTyping = false;
        if (EventSystem.current != null)
        {
            GameObject currentSelected = EventSystem.current.currentSelectedGameObject;
            if (currentSelected != null)
            {
                if (currentSelected.GetComponentInParent<InputField>() != null ||
                    currentSelected.GetComponentInParent<TMP_InputField>() != null)
                {
                    isTyping = true;
                }
            }
        }

        if (!isMinigameActive && !isDemoEnding && !isTyping && Input.GetKeyDown(KeyCode.I)) ToggleInventory();
        // Escape only closes, and it is blocked during the demo ending but not by typing or the
        // minigame.
        if (isOpen && Input.GetKeyDown(KeyCode.Escape) && !isDemoEnding) ToggleInventory();
    }

    /// <summary>
    /// Clicking the panel during a hover peek opens it fully.
    /// </summary>
    public void OnInventoryPanelClicked()
    {
        if (isMousePeeking) ToggleInventory();
    }

    private void StartMousePeek(bool show)
    {
        isMousePeeking = show;
        if (currentRoutine != null) StopCoroutine(currentRoutine);
        // With the defaults, showing targets 90 and hiding targets 150.
        float targetY = show ? (hiddenPosY - peekHeight) : hiddenPosY;
        currentRoutine = StartCoroutine(AnimateToY(targetY));
        if (UIManager.Instance != null) UIManager.Instance.SetInventoryBlur(show);
    }

    public void ToggleInventory()
    {
        // Toggling ends any peek and cancels a pending new-item notice, hiding its text.
        if (isMousePeeking) isMousePeeking = false;
        if (peekRoutine != null) StopCoroutine(peekRoutine);
        if (notificationText != null) notificationText.alpha = 0f;

        isOpen = !isOpen;

        if (currentRoutine != null) StopCoroutine(currentRoutine);
        currentRoutine = StartCoroutine(AnimateInventory(isOpen));

        if (isOpen)
        {
            // Opening locks the player. Closing instead re-evaluates the lock with isOpen now
            // false, so the player stays locked if another UI or a focus camera is active.
            SetGameState(true);
            PlaySound(openSound);
        }
        else
        {
            CheckAndUnlockPlayer();
            PlaySound(closeSound);
        }
    }

    /// <summary>
    /// The item is always added. The notice only plays while the panel is closed, and a new one
    /// replaces any notice still pending.
    /// </summary>
    public void NotifyNewItem(InventoryItemData newItem)
    {
        AddItem(newItem);
        if (!isOpen)
        {
            if (peekRoutine != null) StopCoroutine(peekRoutine);
            peekRoutine = StartCoroutine(WaitAndPeekRoutine());
        }
    }

    private IEnumerator WaitAndPeekRoutine()
    {
        if (MonologueManager.Instance != null)
        {
            while (MonologueManager.Instance.IsBusy())
            {
                yield return null; // Čekáme, dokud monolog neskončí, a pak pokračujeme ve scéně
            }
        }

        // After any monologue ends and a 0.5 s pause, the text appears and the panel slides to the
        // peek height.
        yield return new WaitForSeconds(0.5f);
        if (notificationText != null) notificationText.alpha = 1f;

        float targetPos = hiddenPosY - peekHeight;
        yield return StartCoroutine(AnimateToY(targetPos));

        yield return new WaitForSeconds(notificationDuration);

        // If the player opened the panel during the wait, it is left open and the notice text is
        // left as ToggleInventory set it. A mouse peek keeps the panel at the peek until it ends.
        if (!isOpen)
        {
            if (notificationText != null) notificationText.alpha = 0f;
            if (!isMousePeeking) yield return StartCoroutine(AnimateToY(hiddenPosY));
        }
    }

    private IEnumerator AnimateInventory(bool show)
    {
        float targetY = show ? shownPosY : hiddenPosY;
        yield return StartCoroutine(AnimateToY(targetY));
    }

    /// <summary>
    /// Each slide starts from the current position, so an interrupted slide continues from where it
    /// stopped. It uses smoothstep: at t = 0.25 the panel has covered 0.156 of the way, and at t =
    /// 0.5 it has covered 0.5.
    /// </summary>
    private IEnumerator AnimateToY(float targetY)
    {
        Vector2 startPos = inventoryPanelRect.anchoredPosition;
        Vector2 targetPos = new Vector2(startPos.x, targetY);
        float t = 0;

        while (t < 1f)
        {
            t += Time.deltaTime * slideSpeed;
            float smoothT = t * t * (3f - 2f * t);
            inventoryPanelRect.anchoredPosition = Vector2.Lerp(startPos, targetPos, smoothT);
            yield return null;
        }
        // The final t can pass 1; at t = 1.1 smoothstep gives 0.968, so this assignment makes the
        // panel land exactly on target.
        inventoryPanelRect.anchoredPosition = targetPos;
    }

    public void AddItem(InventoryItemData newItem)
    {
        items.Add(newItem);

        if (itemSlotPrefab != null && itemsContainer != null)
        {
            GameObject slotObj = Instantiate(itemSlotPrefab, itemsContainer);
            // The slot is named after the asset; GetSelectedItemID and RemoveItem depend on that
            // name.
            slotObj.name = newItem.name;

            InventoryItemUI slotUI = slotObj.GetComponent<InventoryItemUI>();
            if (slotUI != null)
            {
                slotUI.Setup(newItem);
            }
        }
    }

    /// <summary>
    /// The slot must be non-null, because Select is called on it unconditionally. Clicking the slot
    /// that is already selected deselects and then reselects it.
    /// </summary>
    public void SelectSlot(InventoryItemUI slot)
    {
        if (currentSelectedSlot != null)
        {
            currentSelectedSlot.Deselect();
        }

        currentSelectedSlot = slot;
        currentSelectedSlot.Select();

        UpdateButtonsState();
    }

    private void UpdateButtonsState()
    {
        bool hasSelection = currentSelectedSlot != null;
        if (globalExploreButton != null) globalExploreButton.interactable = hasSelection;
        if (globalUseButton != null) globalUseButton.interactable = hasSelection;
    }

    private void OnGlobalExploreClick()
    {
        if (currentSelectedSlot != null)
        {
            currentSelectedSlot.ExecuteExplore();
        }
    }

    private void OnGlobalUseClick()
    {
        if (currentSelectedSlot != null)
        {
            // ExecuteUse starts carrying, which already hides the panel; the extra hide covers
            // items that are used and cannot be carried.
            currentSelectedSlot.ExecuteUse();

            HideInventoryVisuals();
            // isOpen is still true here, so the player stays locked with a free cursor while
            // carrying. ForceCloseInventory releases the player when the item is dropped.
            CheckAndUnlockPlayer();

            // This comes after the lock check because SetGameState(true) turns the blur back on.
            if (UIManager.Instance != null)
                UIManager.Instance.SetInventoryBlur(false);

            // This must also come after that check, which turns the hold cursor off.
            if (CursorManager.Instance != null)
                CursorManager.Instance.SetHoldCursor(true);
        }
    }

    /// <summary>
    /// Closes regardless of the current state and plays the close sound even if the panel was
    /// already closed. Peek flags and the notice are left unchanged.
    /// </summary>
    public void ForceCloseInventory()
    {
        isOpen = false;
        if (currentRoutine != null) StopCoroutine(currentRoutine);

        currentRoutine = StartCoroutine(AnimateInventory(false));
        PlaySound(closeSound);

        CheckAndUnlockPlayer();
    }

    /// <summary>
    /// The blur follows only isUIOpen. The lock also applies while any camera is focused or another
    /// UI is open, and it frees and shows the cursor while disabling movement and the camera
    /// script.
    /// </summary>
    private void SetGameState(bool isUIOpen)
    {
        if (UIManager.Instance != null)
            UIManager.Instance.SetInventoryBlur(isUIOpen);

        bool isFocused = false;
        StationaryInteract[] cameras = Object.FindObjectsByType<StationaryInteract>(FindObjectsSortMode.None);
        foreach (var cam in cameras) { if (cam.IsViewing()) isFocused = true; }

        CameraFocus[] focusCams = Object.FindObjectsByType<CameraFocus>(FindObjectsSortMode.None);
        foreach (var focusCam in focusCams) { if (focusCam.isViewing) isFocused = true; }

        bool shouldLock = isUIOpen || isFocused || IsAnyOtherUIOpen();

        if (playerMovement != null) playerMovement.enabled = !shouldLock;
        if (playerCameraScript != null) playerCameraScript.enabled = !shouldLock;

        Cursor.lockState = shouldLock ? CursorLockMode.None : CursorLockMode.Locked;
        Cursor.visible = shouldLock;

        PlayerState.SetInteracting(shouldLock);

        // While locked, the cursor returns to its default look and any hold cursor is cleared.
        if (shouldLock && CursorManager.Instance != null)
        {
            CursorManager.Instance.SetDefaultCursor();
            CursorManager.Instance.SetHoldCursor(false);
        }
    }

    private void PlaySound(AudioClip clip)
    {
        if (audioSource != null && clip != null) audioSource.PlayOneShot(clip);
    }
    public void PlayUseSound() { PlaySound(useSound); }
    public void PlayExploreSound() { PlaySound(exploreSound); }

    /// <summary>
    /// Does nothing unless the panel is fully open; a peek alone is not closed.
    /// </summary>
    public void CloseInventory()
    {
        if (isOpen) ToggleInventory();
    }

    /// <summary>
    /// Slides the panel away and removes the blur without changing isOpen or the player lock.
    /// </summary>
    public void HideInventoryVisuals()
    {
        if (currentRoutine != null) StopCoroutine(currentRoutine);
        currentRoutine = StartCoroutine(AnimateInventory(false));
        if (UIManager.Instance != null) UIManager.Instance.SetInventoryBlur(false);
    }

    /// <summary>
    /// Each check needs its object to exist in the scene, and the first UI found open ends the
    /// search.
    /// </summary>
    private bool IsAnyOtherUIOpen()
    {
        DiaryManager diary = FindAnyObjectByType<DiaryManager>();
        ReadNote visualNote = FindAnyObjectByType<ReadNote>();
        PaperManager paperUI = FindAnyObjectByType<PaperManager>();
        Tangle3DManager tangle = FindAnyObjectByType<Tangle3DManager>();
        FrameInspector frameInspector = FindAnyObjectByType<FrameInspector>();
        MonitorInteract monitor = FindAnyObjectByType<MonitorInteract>();
        CipherNoteInteract cipherNote = FindAnyObjectByType<CipherNoteInteract>();
        MirrorPuzzleManager mirrorManager = FindAnyObjectByType<MirrorPuzzleManager>();

        if (diary != null && diary.IsDiaryOpen()) return true;
        if (visualNote != null && visualNote.noteUI.activeSelf) return true;
        if (paperUI != null && paperUI.IsPaperUIOpen()) return true;
        if (tangle != null && tangle.IsTangleMiniGameActive()) return true;
        if (frameInspector != null && frameInspector.IsInspecting()) return true;
        if (monitor != null && monitor.IsViewing()) return true;
        if (cipherNote != null && cipherNote.cipherNoteUI.activeSelf) return true;
        if (mirrorManager != null && mirrorManager.IsInspecting()) return true;
        DemoEndManager demoEnd = FindAnyObjectByType<DemoEndManager>();
        if (demoEnd != null && demoEnd.IsEnding()) return true;

        return false;
    }

    /// <summary>
    /// Reapplies the lock from the current isOpen value.
    /// </summary>
    public void CheckAndUnlockPlayer()
    {
        SetGameState(isOpen);
    }

    public string GetSelectedItemID()
    {
        if (currentSelectedSlot != null) return currentSelectedSlot.gameObject.name;
        // Returns the selected slot's name, which AddItem set to the asset name, or an empty
        // string when no slot is selected.
        return "";
    }

    public InventoryItemData GetSelectedItemData()
    {
        if (currentSelectedSlot != null) return currentSelectedSlot.GetItemData();
        return null;
    }

    /// <summary>
    /// Removes only the first matching asset and the first slot with that name. If that slot was
    /// selected, the selection is cleared and the buttons are disabled.
    /// </summary>
    public void RemoveItem(string itemName)
    {
        InventoryItemData itemToRemove = items.Find(x => x.name == itemName);
        if (itemToRemove != null) { items.Remove(itemToRemove); }

        InventoryItemUI[] slots = itemsContainer.GetComponentsInChildren<InventoryItemUI>();
        foreach (var slot in slots)
        {
            if (slot.gameObject.name == itemName)
            {
                if (currentSelectedSlot == slot)
                {
                    currentSelectedSlot = null;
                    UpdateButtonsState();
                }
                Destroy(slot.gameObject);
                break;
            }
        }
    }

    /// <summary>
    /// The hold cursor is cleared even when no slot was selected.
    /// </summary>
    public void ClearSelectedItem()
    {
        if (currentSelectedSlot != null)
        {
            currentSelectedSlot.Deselect();
            currentSelectedSlot = null;
            UpdateButtonsState();
        }

        if (CursorManager.Instance != null)
            CursorManager.Instance.SetHoldCursor(false);
    }

    public bool HasItem(string itemName)
    {
        // Compares against the asset's object name, not its itemName field.
        return items.Exists(x => x.name == itemName);
    }

    public void AddItem(string itemName)
    {
        // Loads the asset from an Items folder under Resources. It goes through AddItem, not
        // NotifyNewItem, so no peek or notice appears, and a missing asset only logs an error.
        InventoryItemData itemData = Resources.Load<InventoryItemData>("Items/" + itemName);
        if (itemData != null)
        {
            AddItem(itemData);
        }
        else
        {
            Debug.LogError("InventoryManager: Nenašel jsem předmět " + itemName);
        }
    }
}
