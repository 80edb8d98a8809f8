/*
 * A ScriptableObject asset describing one item: its name, description, icon, 3D prefab and an
 * inventory icon scale from 0.5 to 2.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Item", menuName = "Inventory/Item")]
public class InventoryItemData : ScriptableObject
{
    public string itemName = "New Item";
    [TextArea(3, 10)] public string description = "Item description goes here.";
    public Sprite icon;
    public GameObject prefab3D;

    [Tooltip("Zvětšení/zmenšení ikony v inventáři (1 = normální, 0.8 = menší, 1.2 = větší).")]
    [Range(0.5f, 2f)] public float iconScale = 1f;
}
