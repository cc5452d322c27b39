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
        // The pickup stays when a full inventory rejects the item.
        if(Inventory.instance.Add(item)){
            Destroy(gameObject);
        }
    }

}
