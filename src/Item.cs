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
    /// The AUG and Ak12 branches do nothing yet.
    /// </summary>
    public void Use()
    {
        
        if(name == "AUG")
        {
            
        }
        if(name == "Ak12")
        {
            
        }
    }

     public void RemoveI()
    {
        Inventory.instance.Remove(this);
    }

}
