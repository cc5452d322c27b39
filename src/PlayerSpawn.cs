/*
 * On start, moves an object tagged Player to startPos.
 */
using UnityEngine;

public class PlayerSpawn : MonoBehaviour
{
    [SerializeField] private Vector3 startPos;
    void Start()
    {
        GameObject player = GameObject.FindWithTag("Player");
        player.transform.position = startPos;
    }
}
