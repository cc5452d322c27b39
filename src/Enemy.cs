/*
 * Gives a networked enemy hit points and, when they run out, rolls a weighted loot drop on the
 * server. Start turns each Loot's spawnRate into a back-to-back whole-number range over a roll of
 * 0 to 99, and the drop spawns the first entry whose range holds the roll. Start also registers a
 * debug console command that OnDestroy removes.
 */
using Unity.Netcode;
using UnityEngine;
using System.Collections.Generic;
using IngameDebugConsole;

public class Enemy : NetworkBehaviour
{
    [SerializeField] private float health;
    [SerializeField] private float maxHealth = 3f;
    public List<Loot> itemToSpawn = new List<Loot>();
    private void Start()
    {
        health = maxHealth;

        // Rates 30 and 20 give ranges 0 to 29 and 30 to 49, and any roll above the last range's
        // end drops nothing.
        for (int i = 0; i < itemToSpawn.Count; i++)
        {
            if (i == 0)
            {
                itemToSpawn[i].minSpawnProb = 0;
                itemToSpawn[i].maxSpawnProb = itemToSpawn[i].spawnRate - 1;
            }
            else
            {
                itemToSpawn[i].minSpawnProb = itemToSpawn[i - 1].maxSpawnProb + 1;
                itemToSpawn[i].maxSpawnProb = itemToSpawn[i].minSpawnProb + itemToSpawn[i].spawnRate - 1;
            }
        }
        DebugLogConsole.AddCommand("SpawnArmor", "hack", SpawnArmor);
        
    }

    [ServerRpc]
    private void DropItemServerRpc()
    {
        // With int arguments Random.Range excludes the upper bound, so the roll is a whole number
        // from 0 to 99.
        float randomvalue = Random.Range(0, 100);
        for (int i = 0; i < itemToSpawn.Count; i++)
        {
            if (randomvalue >= itemToSpawn[i].minSpawnProb && randomvalue <= itemToSpawn[i].maxSpawnProb)
            {
                Vector3 spawnPosition = transform.position;
                GameObject itemObject = Instantiate(itemToSpawn[i].item, spawnPosition + Vector3.up, Quaternion.identity);
                NetworkObject networkObject = itemObject.GetComponent<NetworkObject>();
                networkObject.Spawn();
                return;
            }
        }
    }
    public void TakeDamage(float damageAmount)
    {
        // Destroy waits for the end of the frame, so a dead enemy can still be hit.
        if (health <= 0f) return;
        health -= damageAmount;
        if (health <= 0f)
        {
            Destroy(gameObject);
            DropItemServerRpc();
        }
    }

    private void OnDestroy()
    {
        DebugLogConsole.RemoveCommand(SpawnArmor);
    }

    private void SpawnArmor()
    {
        // Needs at least three loot entries.
        Instantiate(itemToSpawn[2].item, Vector3.zero, Quaternion.identity);
    }
}
