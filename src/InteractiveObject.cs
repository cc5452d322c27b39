/*
 * Calls Interact once each time the player enters the radius around the item, re-arming when they
 * leave, and subclasses override Interact for the effect.
 */
using UnityEngine;

public class InteractiveObject : MonoBehaviour
{
    public float radius = 3f;
    public Transform player;
    public Transform interactItem;
    bool hasInteract = false;
    
    void Update()
    {
        // The interaction fires once each time the player comes within radius.
        float distance = Vector3.Distance(player.position, interactItem.position);
        if(distance <= radius && !hasInteract){
            hasInteract = true;
            Interact();
        }
        else if(distance > radius){
            hasInteract = false;
        }
        
    }

    public virtual void Interact(){
        Debug.Log("Item Active");
    }

    /// <summary>
    /// Shows the interaction radius in the editor when the object is selected.
    /// </summary>
    private void OnDrawGizmosSelected() {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(interactItem.position, radius);
    }
}
