/*
 * Follows 10 units behind the player on x, like cammove, and destroys whatever enters its trigger,
 * clearing away objects the player has passed.
 */
using UnityEngine;

public class optimizeBehind : MonoBehaviour
{
    public float xOffset = -10;

    public float yOffset = 0;

    public float zOffset = 5;



    private Transform player;



    // Use this for initialization
    void Start()
    {
        player = GameObject.FindWithTag("Player").transform;

    }


    void LateUpdate()
    {
        transform.position = new Vector3(player.position.x + xOffset, yOffset, zOffset);
    }


    private void OnTriggerEnter(Collider other)
    {
        Debug.Log("OPTIMIZE: " + other.name);
        Destroy(other.gameObject);
    }
}
