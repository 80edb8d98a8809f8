// The room's north side (z 4.5 .. 9.5). Along the north wall, west to east: the combination-lock cabinet, the cipher note,
// the pizza box with the receipt note, the microwave and the paper comparison, far enough apart that a player walking
// from one to the next does not stand in a close-up view. Drawers on the west wall, a poster and a vase on the east
// wall, a rug in the middle. Also the player's shadow.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void PuzzleArea(Room room)
    {
        Transform canvas = room.canvas;

        // The player's shadow walks with the player; the rug changes the footsteps.
        GameObject shadow = new GameObject("PlayerShadow");
        shadow.transform.SetParent(room.player.transform, false);
        shadow.AddComponent<Animator>();
        shadow.AddComponent<ShadowAnimator>().cameraTransform = room.cam.transform;
        Solid("KitchenRug", "Carpet", new Vector3(0, 0.005f, 5.5f), new Vector3(3, 0.01f, 2));
        room.move.carpetFootsteps = new List<AudioClip> { Clip("CarpetStep", 0.3f) };

        // Two drawers, outlined while aimed at.
        for (int i = 0; i < 2; i++)
        {
            GameObject d = Solid(i == 0 ? "DrawerTop" : "DrawerBottom", "Drawer", new Vector3(-8.9f, 1 - 0.5f * i, 6.5f), new Vector3(0.4f, 0.3f, 0.8f));
            d.AddComponent<Outline>();
            OpenDrawer drawer = d.AddComponent<OpenDrawer>();
            drawer.openSounds = new[] { Clip("DrawerOpen", 0.6f) };
            drawer.closeSounds = new[] { Clip("DrawerClose", 0.6f) };
        }

        // The lock cabinet, seen close up: three dials on its front, a door that swings open, a letter and a pizza inside.
        Vector3 lockViewSpot = new Vector3(-6, 1.3f, 8.3f);
        StationaryInteract cabinet = Solid("LockCabinet", "Stationary", new Vector3(-6, 1, 9.2f), new Vector3(1, 0.8f, 0.6f)).AddComponent<StationaryInteract>();
        cabinet.viewPosition = View("LockView", lockViewSpot, new Vector3(-6, 1, 9.1f));
        CombinationLock lockScript = cabinet.gameObject.AddComponent<CombinationLock>();
        lockScript.audioSource = cabinet.gameObject.AddComponent<AudioSource>();
        lockScript.clickSound = Clip("DialClick", 0.1f); lockScript.unlockSound = Clip("LockOpen", 1);
        BoxCollider door = Solid("LockCabinetDoor", "Untagged", new Vector3(-6.45f, 1, 8.95f), new Vector3(0.6f, 0.7f, 0.02f)).GetComponent<BoxCollider>();
        door.center = new Vector3(0.29f, 0, 0);   // hinged on its left edge
        lockScript.doorTransform = door.transform;
        lockScript.itemsInside = new List<GameObject>
        {
            Item("ImportantLetter", new Vector3(-6.25f, 0.8f, 9.2f), "Důležitý Dopis", "A letter: \"Stop digging, or you will regret it.\" No name under it."),
            Item("FrozenPizza", new Vector3(-6, 1.1f, 9.2f), "Pizza", "A frozen pizza. Who keeps pizza in a locked cabinet?"),
        };
        Vector3 dialsAt = new Vector3(-5.68f, 1, 8.94f);
        Transform dials = WorldCanvas("LockDials", dialsAt, Quaternion.LookRotation(dialsAt - lockViewSpot), 260, 400);
        UnityEngine.Events.UnityAction[] turns = { lockScript.Digit1Up, lockScript.Digit1Down, lockScript.Digit2Up, lockScript.Digit2Down, lockScript.Digit3Up, lockScript.Digit3Down };
        lockScript.digitTexts = new TextMeshProUGUI[3];
        for (int i = 0; i < 3; i++)
        {
            lockScript.digitTexts[i] = Text("LockDigit" + (i + 1), dials, -80 + 80 * i, 0, "1");
            UIImage("LockDial" + (i + 1) + "Up", dials, -80 + 80 * i, 110, 60, 60).gameObject.AddComponent<Button>().onClick.AddListener(turns[2 * i]);
            UIImage("LockDial" + (i + 1) + "Down", dials, -80 + 80 * i, -110, 60, 60).gameObject.AddComponent<Button>().onClick.AddListener(turns[2 * i + 1]);
        }

        // The cipher note: its overlay shows the code, the typed letters, and takes them through a hidden input field.
        CipherNoteInteract cipherNote = Solid("CipherNote", "Untagged", new Vector3(-3.2f, 0.9f, 9), new Vector3(0.25f, 0.02f, 0.3f)).AddComponent<CipherNoteInteract>();
        cipherNote.playerMovementScript = room.move;
        Image cipherPanel = UIImage("CipherPanel", canvas, 960, 500, 1200, 700);
        cipherNote.cipherNoteUI = cipherPanel.gameObject;
        Text("CipherCode", cipherPanel.transform, 960, 700, "WKDQN BRX IRU SODBLQJ");
        cipherPanel.gameObject.SetActive(false);   // saved hidden, so the minigame wakes with its fields set
        CipherMinigame cipher = cipherPanel.gameObject.AddComponent<CipherMinigame>();
        cipher.visibleText = Text("CipherText", cipherPanel.transform, 960, 500, "");
        cipher.hiddenInput = Element<TMP_InputField>("CipherInput", cipherPanel.transform, 960, 300, 10, 10);
        cipher.hiddenInput.lineType = TMP_InputField.LineType.MultiLineNewline;
        Text("CipherInputText", cipher.hiddenInput.transform, 960, 300, "").color = new Color(0, 0, 0, 0);
        cipher.audioSource = cipherPanel.gameObject.AddComponent<AudioSource>();
        cipher.typingSounds = new[] { Clip("TypeKey", 0.1f) }; cipher.successSound = Clip("CipherSolved", 1);

        // The pizza box on the table, seen close up: a lid to drag open over the poisoned pizza, and half a receipt beside it.
        Vector3 pizzaViewSpot = new Vector3(0.3f, 1.35f, 8.45f);
        StationaryInteract pizzaBox = Solid("PizzaBox", "Stationary", new Vector3(0.3f, 0.8f, 9.05f), new Vector3(1, 0.3f, 0.8f)).AddComponent<StationaryInteract>();
        pizzaBox.viewPosition = View("PizzaView", pizzaViewSpot, new Vector3(0.3f, 0.78f, 9.05f));
        pizzaBox.gameObject.AddComponent<PizzaBoxInteract>();
        Transform hinge = new GameObject("PizzaLidHinge").transform;   // turns the lid's own y axis along the box's back edge
        hinge.position = new Vector3(0.1f, 0.85f, 9.25f); hinge.rotation = Quaternion.Euler(0, 0, -90);
        BoxCollider lid = new GameObject("PizzaLid").AddComponent<BoxCollider>();
        lid.transform.SetParent(hinge, false);
        lid.size = new Vector3(0.02f, 0.4f, 0.4f); lid.center = new Vector3(0, 0, -0.19f);
        PizzaLid lidScript = lid.gameObject.AddComponent<PizzaLid>();
        lidScript.audioSource = lid.gameObject.AddComponent<AudioSource>();
        lidScript.openSound = Clip("LidCreak", 0.5f); lidScript.interactiveCursor = new Texture2D(32, 32);
        Solid("PoisonedPizza", "Untagged", new Vector3(0.1f, 0.8f, 9.05f), new Vector3(0.34f, 0.02f, 0.34f)).AddComponent<PoisonedPizza>();

        ReadNote receipt = Solid("ReceiptNote", "Untagged", new Vector3(0.55f, 0.77f, 9), new Vector3(0.12f, 0.01f, 0.2f)).AddComponent<ReadNote>();
        receipt.gameObject.AddComponent<MonologueTrigger>().message = "Half a receipt. The other half is missing.";
        Image receiptPanel = UIImage("ReceiptPanel", canvas, 960, 500, 700, 600);
        receipt.noteUI = receiptPanel.gameObject;
        UIImage("ReceiptHalf", receiptPanel.transform, 880, 560, 160, 300);
        receipt.completeReceiptVisual = UIImage("ReceiptComplete", receiptPanel.transform, 960, 560, 320, 300).gameObject;
        Button("ReceiptCombineButton", receiptPanel.transform, 960, 280, receipt.TryCombineNote);
        receipt.physicalSecondPiece = Solid("ReceiptSecondHalf", "Untagged", new Vector3(0.55f, 0.77f, 9.12f), new Vector3(0.12f, 0.01f, 0.04f));
        receipt.wrongItemText = "No, this doesn't go with the receipt.";
        receipt.successText = "So the planted pizza is from Pete! I didn't know he could be one of the suspects...";
        receiptPanel.gameObject.SetActive(false);

        // The microwave, seen close up: a locked door until the six tiles on its panel are in order, then it cooks the pizza.
        Vector3 microwaveViewSpot = new Vector3(3.55f, 1.25f, 8.35f);
        StationaryInteract microwaveView = Solid("Microwave", "Stationary", new Vector3(3.5f, 1.05f, 9.175f), new Vector3(0.8f, 0.45f, 0.55f)).AddComponent<StationaryInteract>();
        microwaveView.viewPosition = View("MicrowaveView", microwaveViewSpot, new Vector3(3.55f, 1.05f, 9.1f));
        MicrowaveOven oven = microwaveView.gameObject.AddComponent<MicrowaveOven>();
        oven.interactScript = microwaveView;
        oven.sfxSource = microwaveView.gameObject.AddComponent<AudioSource>();
        oven.microwaveHumSource = microwaveView.gameObject.AddComponent<AudioSource>();
        oven.humSound = Clip("MicrowaveHum", 5); oven.dingSound = Clip("MicrowaveDing", 1); oven.buttonClickSound = Clip("MicrowaveClick", 0.1f);
        oven.doorOpenSound = Clip("MicrowaveDoorOpen", 0.8f); oven.doorCloseSound = Clip("MicrowaveDoorClose", 0.8f); oven.timerBeepSound = Clip("MicrowaveBeep", 0.2f);
        GameObject mdoor = Solid("MicrowaveDoor", "Untagged", new Vector3(3.13f, 1.05f, 8.98f), new Vector3(0.45f, 0.02f, 0.35f));
        mdoor.transform.rotation = Quaternion.Euler(-90, 0, 0);   // its z axis (the hinge) upright, on the door's left edge
        mdoor.GetComponent<BoxCollider>().center = new Vector3(0.215f, 0, 0);
        oven.doorScript = mdoor.AddComponent<MicrowaveDoor>();
        oven.doorScript.lockedText = "The door won't open. First I have to solve the puzzle on the display.";
        oven.insertSlotCollider = Solid("MicrowaveSlot", "Untagged", new Vector3(3.35f, 1.03f, 9.2f), new Vector3(0.35f, 0.3f, 0.35f)).GetComponent<Collider>();
        oven.rawPizzaModel = new GameObject("MicrowaveRawPizza");
        oven.cookedPizzaModel = new GameObject("MicrowaveCookedPizza");
        oven.rawPizzaModel.transform.position = oven.cookedPizzaModel.transform.position = new Vector3(3.35f, 0.87f, 9.2f);
        oven.receiptInteractable = Item("ReceiptPart", new Vector3(3.35f, 0.88f, 9.1f), "Uctenka_Cast_2", "The other half of a receipt, warm from the microwave.");
        oven.interiorLight = new GameObject("MicrowaveLight").AddComponent<Light>();
        oven.interiorLight.transform.position = new Vector3(3.35f, 1.2f, 9.2f);
        Vector3 panelAt = new Vector3(3.74f, 1.08f, 8.89f);
        Transform panel = WorldCanvas("MicrowavePanel", panelAt, Quaternion.LookRotation(panelAt - microwaveViewSpot), 300, 250);
        MicrowavePuzzle puzzle = panel.gameObject.AddComponent<MicrowavePuzzle>();
        puzzle.doorScript = oven.doorScript; puzzle.microwaveOvenScript = oven; oven.puzzleScript = puzzle;
        puzzle.puzzleButtons = new Button[6]; puzzle.buttonTexts = new TextMeshProUGUI[6];
        for (int i = 0; i < 6; i++)
        {
            puzzle.puzzleButtons[i] = UIImage("MicrowaveTile" + (i + 1), panel, -125 + 50 * i, 0, 45, 45).gameObject.AddComponent<Button>();
            puzzle.buttonTexts[i] = Text("MicrowaveTileText" + (i + 1), puzzle.puzzleButtons[i].transform, -125 + 50 * i, 0, "");
        }
        oven.timerText = Text("MicrowaveTimer", panel, 0, 80, "");
        oven.hintTextObject = Text("MicrowaveHint", panel, 0, -80, "Pizza goes in here").gameObject;
        MicrowaveResetButton reset = Solid("MicrowaveResetButton", "Untagged", new Vector3(3.74f, 0.95f, 8.92f), new Vector3(0.06f, 0.04f, 0.02f)).AddComponent<MicrowaveResetButton>();
        reset.axis = MicrowaveResetButton.PushAxis.Z; reset.puzzleScript = puzzle; reset.microwaveOvenScript = oven;

        // The paper comparison: a stack of papers on the desk opens the comparison, with evidence dropped from the inventory.
        GameObject paperPile = Solid("PaperPile", "Paper", new Vector3(6.5f, 0.8f, 9), new Vector3(0.4f, 0.05f, 0.3f));
        paperPile.AddComponent<Outline>();
        paperPile.AddComponent<PaperInteract>();
        PaperManager papers = new GameObject("PaperManager").AddComponent<PaperManager>();
        papers.playerMovementScript = room.move;
        papers.correctPaperIndexInStack = 1;
        Image paperPanel = UIImage("PaperPanel", canvas, 960, 450, 1400, 700);
        papers.paperUIPanel = paperPanel.gameObject;
        papers.compareButton = Button("PaperCompareButton", paperPanel.transform, 960, 170, null);
        papers.uiAudioSource = papers.gameObject.AddComponent<AudioSource>();
        papers.openSound = Clip("PaperOpen", 0.3f); papers.closeSound = Clip("PaperClose", 0.3f); papers.evidenceDropSound = Clip("EvidenceDrop", 0.3f);
        papers.compareSound = Clip("Compare", 0.3f); papers.pageFlipSound = Clip("PageFlip", 0.3f);
        Button stackButton = UIImage("PaperStack", paperPanel.transform, 1250, 480, 420, 520).gameObject.AddComponent<Button>();
        PaperStack stack = papers.paperStackScript = stackButton.gameObject.AddComponent<PaperStack>();
        stackButton.onClick.AddListener(stack.CycleNextPaper);
        for (int i = 0; i < 3; i++) stack.papers.Add(UIImage("PaperPage" + (i + 1), stackButton.transform, 1250 + 10 * i, 480 - 10 * i, 380, 480).gameObject);
        EvidenceSlot slot = UIImage("PaperEvidenceSlot", paperPanel.transform, 600, 480, 320, 320).gameObject.AddComponent<EvidenceSlot>();
        slot.paperManager = papers;
        slot.bigDisplayImage = UIImage("PaperEvidenceImage", slot.transform, 600, 480, 280, 280);
        slot.bigDisplayImage.raycastTarget = false;
        slot.bigDisplayImage.gameObject.SetActive(false);

        // A poster with a thought, outlined by its generic highlighter.
        GameObject poster = Solid("KitchenPoster", "Untagged", new Vector3(9, 1.6f, 7.5f), new Vector3(0.02f, 0.8f, 0.6f));
        poster.AddComponent<Outline>();
        poster.AddComponent<ObjectHighlighter>();
        poster.AddComponent<MonologueTrigger>().message = "An old poster of the city. Someone circled the harbour.";

        // A vase that only gives a thought when clicked.
        GameObject vase = Solid("KitchenVase", "Untagged", new Vector3(8.5f, 1, 5), new Vector3(0.2f, 0.4f, 0.2f));
        vase.AddComponent<MonologueTrigger>().message = "Grandma's vase. Empty, except for dust.";
        vase.AddComponent<InspectOnlyItem>();

        // An item that lies in the area, outlined while aimed at.
        static GameObject Item(string name, Vector3 position, string item, string description)
        {
            PickupItem pickup = Pickup(name, position, new Vector3(0.25f, 0.05f, 0.25f), item, description);
            pickup.gameObject.AddComponent<Outline>();
            return pickup.gameObject;
        }

        // A close-up view spot looking at a point.
        static Transform View(string name, Vector3 position, Vector3 lookAt) => Spot(name, position, Quaternion.LookRotation(lookAt - position));
    }
}
