using System.Collections.Generic;
using UnityEngine;

public class Inventory : MonoBehaviour
{
    #region singleton
    /// <summary>
    /// instance holds whichever Inventory ran Awake last.
    /// </summary>
    public static Inventory instance;
    public int space = 2;
    public List<Item> items = new List<Item>();

    public void Awake(){
        instance = this;
    }

    #endregion

    public bool Add(Item item){

        // Items with showInventory false are not listed but count as taken, and a full inventory
        // rejects new items and returns false.
        if(item.showInventory){
            if(items.Count >= space){
            return false;
        }

        items.Add(item);

        if(onItemChangedCallback != null){
            onItemChangedCallback.Invoke();
        }
        }
        return true;
    }
    
    public void Remove(Item item){
        // Removing an item that is not in the list still raises the change callback.
        items.Remove(item);

        if(onItemChangedCallback != null){
            onItemChangedCallback.Invoke();
        }
    }

    public delegate void OnItemChanged();
    public OnItemChanged onItemChangedCallback;

}
