/*
 * Moves the object with WASD at moveSpeed, where S beats W and D beats A when both are held, and
 * diagonals run about 28.3 units per second instead of 20.
 */
using UnityEngine;

public class PlayerControllerTest : MonoBehaviour
{
    public float moveSpeed = 20f;
    
    void Update()
    {
        Vector3 input = Vector3.zero;
        
        if(Input.GetKey(KeyCode.W)){
            input.z = 1;
        }
        if(Input.GetKey(KeyCode.S)){
            input.z = -1;
        }
        if(Input.GetKey(KeyCode.A)){
            input.x = -1;
        }
        if(Input.GetKey(KeyCode.D)){
            input.x = 1;
        }
        transform.position += input * moveSpeed * Time.deltaTime ;
    }
}
