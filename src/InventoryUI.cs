/*
 * Mirrors the inventory's item list onto the child slots in order, on each change callback and
 * every frame.
 */
using UnityEngine;

public class InventoryUI : MonoBehaviour
{
    public GameObject inventoryUI;

    Inventory inventory;

    public Transform itemsParent;

    void Start()
    {
        inventory = Inventory.instance;
        inventory.onItemChangedCallback += UpdateUI;
    }

    void Update()
    {
        UpdateUI();
    }

    public void UpdateUI()
    {
        InventorySlot[] slots = GetComponentsInChildren<InventorySlot>();

        for (int i = 0; i < slots.Length; i++)
        {
            // Slots past the last item are cleared, and items past the last slot are not shown.
            if (i < inventory.items.Count)
            {
                slots[i].AddItem(inventory.items[i]);
            }
            else
            {
                slots[i].ClearSlot();
            }
        }
    }
}
