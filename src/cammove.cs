/*
 * Keeps the camera at the player's x plus xOffset, with fixed y and z, in LateUpdate so it follows
 * this frame's movement.
 */
using UnityEngine;

public class cammove : MonoBehaviour
{
    public float xOffset = -2;

    public float yOffset = 2.5f;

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

}
