/*
 * Keeps obstacles spawning ahead of the falling player, 8 units apart, each in one of four lanes
 * chosen with equal odds.
 */
using UnityEngine;

public class EnemySpawner : MonoBehaviour
{
    public Transform player;
    public GameObject enemy;
    public float nextSpawn;
    
    // Use this for initialization
    void Start()
    {
        nextSpawn = 8;
        // Places obstacles at y -8, -16, -24 and -32 up front, leaving nextSpawn at 40.
        while(nextSpawn <= 32)
        {
            Instantiate(enemy, new Vector3(randomPosition(), -nextSpawn, 0), Quaternion.identity);
            nextSpawn += 8;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Spawns when the player comes within 18 units of the next slot: with nextSpawn at 40,
        // once y drops below -22 an obstacle appears at -40 and nextSpawn becomes 48.
        if (player.position.y < -(nextSpawn-18))
        {
            spawnNewEnemy();
        }
    }

    private void spawnNewEnemy()
    {
        Instantiate(enemy, new Vector3(randomPosition(), -nextSpawn, 0), Quaternion.identity);
        nextSpawn += 8;
    }

    private float randomPosition()
    {
        float randomValue = UnityEngine.Random.value;

        if (randomValue < 0.25f)
        {
            return -3.375f;
        }
        else if (randomValue < 0.5f)
        {
            return -1.125f;
        }
        else if (randomValue < 0.75f)
        {
            return 1.125f;
        }
        else
        {
            return 3.375f;
        }
    }
}
