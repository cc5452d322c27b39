using UnityEngine;

public class Move : MonoBehaviour
{
    Vector3 stepPerFrame = new Vector3(0.1f,0,0);
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKey(KeyCode.W)){
            Debug.Log("stop");
        }else{
            // The object moves 0.1 units along x every frame unless W is held, so its speed
            // depends on frame rate.
            this.gameObject.transform.position += stepPerFrame; 
            Debug.Log("Run");
        }
        
    }
}
