/*
 * Moves and turns the owned player from the axis input and drives the Speed animator value, and
 * each instance is placed at the origin when spawned.
 */
using UnityEngine;
using Unity.Netcode;

public class PlayerController : NetworkBehaviour
{
    [SerializeField] private float movementSpeed = 7f;
    [SerializeField] private float rotationSpeed = 500f;
    private Animator animator;
    public GameObject aug , ak12 ;
    
    public override void OnNetworkSpawn()
    {
        this.gameObject.transform.position = Vector3.zero;
        animator = this.GetComponent<Animator>();
    }
    
    private void Update()
    {
        if(!IsOwner) return;
        
        float moveX = Input.GetAxis("Horizontal");
        float moveZ = Input.GetAxis("Vertical");

        // Vertical input moves along negative world X and horizontal along world Z, and
        // normalizing gives every nonzero direction full speed, so Speed is 0 or 1.
        Vector3 input = new Vector3(-moveZ, 0, moveX);
        input.Normalize();

        transform.Translate(input * movementSpeed * Time.deltaTime, Space.World);

        if(input != Vector3.zero){
            Quaternion toRotation = Quaternion.LookRotation(input, Vector3.up);
            transform.rotation = Quaternion.RotateTowards(transform.rotation, toRotation, rotationSpeed * Time.deltaTime);
        }

        animator.SetFloat("Speed", input.magnitude);
    }
}
