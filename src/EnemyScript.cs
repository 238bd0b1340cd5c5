/*
 * Sets up one obstacle and removes it once the player is more than 12 units below it.
 */
using UnityEngine;

public class EnemyScript : MonoBehaviour
{
    public Transform player;
    public GameObject left;
    public GameObject right;

    // Use this for initialization
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;

        // Obstacles beyond 2.5 on either side sit in an outer lane, so the left piece is hidden
        // for the leftmost lanes and the right piece for the rightmost.
        if(transform.position.x < -2.5f)
        {
            left.SetActive(false);
        }
        if(transform.position.x > 2.5f)
        {
            right.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (transform.position.y - player.position.y > 12)
        {
            Destroy(gameObject);
        }
    }
}
