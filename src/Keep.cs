/*
 * On the owning client, T asks the server to instantiate and network-spawn the testspawn prefab,
 * and touching tagged pickups adds spare ammo, health or armor to the static counters and destroys
 * the pickup.
 */
using Unity.Netcode;
using UnityEngine;

public class Keep : NetworkBehaviour
{
    [SerializeField] public Transform testspawn;

    private void Update()
    {
        if (!IsOwner) return;

        if (Input.GetKeyDown(KeyCode.T))
        {
            SpawnServerRpc();
        }
    }
    

    [ServerRpc]
    private void SpawnServerRpc()
    {
        Transform newPlayer = Instantiate(testspawn);
        newPlayer.GetComponent<NetworkObject>().Spawn();
    }

   void OnTriggerEnter(Collider other)
    {
        // Pickups change this client's static counters, so only the owner's Keep takes them.
        if (!IsOwner) return;
        if (other.tag == "Item")
        {
            // Ten spare rounds per ammo pickup, while health and armor pickups give 20 each,
            // capped at their maximum.
            Gun.MagazineBullet +=  10;
            Destroy(other.gameObject);
        }

        if (other.tag == "Item_heal")
        {
            HealthBar.healHp(20);
            Destroy(other.gameObject);
        }

        if (other.tag == "Item_armor")
        {
            HealthBar.healArmor(20);
            Destroy(other.gameObject);
        }
    }
}
