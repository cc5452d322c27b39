/*
 * Shows one inventory item in a UI slot and lets the player use or remove it, while InventoryUI
 * fills and clears slots to match the inventory's list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InventorySlot : MonoBehaviour
{
    private Item item;
    public Image Icon;
    public Button removeButton;

    public void AddItem(Item newItem)
    {

        item = newItem;
        Icon.sprite = item.icon;
        Icon.enabled = true;
        removeButton.interactable = true;
    }

    public void ClearSlot()
    {
        item = null;
        Icon.enabled = false;
        removeButton.interactable = false;
    }

    public void RemoveI()
    {   
        Debug.Log("Remove");
        // Removing fires the inventory's change callback, through which InventoryUI clears or
        // refills this slot.
        Inventory.instance.Remove(item);
        item = null;

    }
    public void UseItem()
    {
        if (item != null)
        {
            item.Use();
            Debug.Log("Use");
        }
    }
}
