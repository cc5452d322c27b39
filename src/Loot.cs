/*
 * Asset holding a drop prefab and its weight, whose min and max fields Enemy fills in from the
 * weights.
 */
using UnityEngine;

[CreateAssetMenu]
public class Loot : ScriptableObject
{
    public GameObject item;
    public float spawnRate;
    public float minSpawnProb;
    public float maxSpawnProb;
    public Loot(float spawnRate, float minSpawnProb, float maxSpawnProb)
    {
        this.spawnRate = spawnRate;
        this.minSpawnProb = minSpawnProb;
        this.maxSpawnProb = maxSpawnProb;
    }
}
