/*
 * Lets the player insert the held inventory shard by clicking this object's own collider. Each
 * left click casts a ray from the inspect camera, or from the main camera if none is assigned. A
 * hit on this object checks the inventory's selected item against the required shard. On a match
 * it shows the final model, notifies the puzzle manager, removes and deselects the item, and then
 * deactivates this zone so it cannot fire again.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(BoxCollider))]
public class MirrorDropZone : MonoBehaviour
{
    [Header("Kamery a Reference")]
    public Camera inspectCamera; // SEM TEĎ PŘIŘAZUJ KAMERU ZRCADLA!
    public InventoryItemData requiredShardData;
    public MirrorPuzzleManager puzzleManager;

    public GameObject finalShardModel;

    void Update()
    {
        // Klik detekujeme díky 3D colliderům
        if (Input.GetMouseButtonDown(0))
        {
            // Pokud nemáme přiřazenou kameru zrcadla, zkusíme použít hlavní
            if (inspectCamera == null) inspectCamera = Camera.main;

            Ray ray = inspectCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            // Raycast reports only the nearest hit, so another collider in front of this zone
            // blocks the click.
            if (Physics.Raycast(ray, out hit))
            {
                // Jen instantně reaguj pokud klikáš na svůj collider
                if (hit.collider.gameObject == this.gameObject)
                {
                    ZkusitVlozitStrep();
                }
            }
        }
    }

    private void ZkusitVlozitStrep()
    {
        // Získáme data z inventáře
        if (InventoryManager.Instance != null)
        {
            InventoryItemData selectedItem = InventoryManager.Instance.GetSelectedItemData();
            // Both sides are item data assets, so this is a reference comparison against the one
            // required asset.
            if (selectedItem != null && selectedItem == requiredShardData)
            {
                Debug.Log("ÚSPĚCH: Střep vložen do zrcadla!");

                if (finalShardModel != null) finalShardModel.SetActive(true);
                if (puzzleManager != null) puzzleManager.ShardPlaced();

                // The item is removed by its asset name before the selection is cleared.
                InventoryManager.Instance.RemoveItem(selectedItem.name);
                InventoryManager.Instance.ClearSelectedItem();

                // Schovej celou ovládací hitbox zónu
                gameObject.SetActive(false);
            }
            else
            {
                Debug.Log("Trefila jsi collider, ale buď nedržíš nic, nebo špatný předmět.");
            }
        }
    }
}
