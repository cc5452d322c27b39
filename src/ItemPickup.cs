using UnityEngine;

public class ItemPickup : InteractiveObject
{
    public Item item;
    public override void Interact()
    {
        base.Interact();

        pickUp();
    }

    void pickUp(){
        // The pickup is destroyed even when the inventory rejects the item.
        Inventory.instance.Add(item);
        Destroy(gameObject);
    }

}
