using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Item", menuName = "Inventory/Item")]
public class Item : ScriptableObject
{

    /// <summary>
    /// This hides Object.name, and Use matches on this field.
    /// </summary>
    new public string name = "New Item";
    public bool showInventory = true;
    public Sprite icon;

    

    /// <summary>
    /// Brings out the weapon of this name on the player and puts the other away.
    /// </summary>
    public void Use()
    {
        PlayerController player = GameObject.FindWithTag("Player").GetComponent<PlayerController>();
        if(name == "AUG")
        {
            player.aug.SetActive(true);
            player.ak12.SetActive(false);
        }
        if(name == "Ak12")
        {
            player.aug.SetActive(false);
            player.ak12.SetActive(true);
        }
    }

     public void RemoveI()
    {
        Inventory.instance.Remove(this);
    }

}
