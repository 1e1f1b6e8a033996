/*
 * Drives the runner, which has a constant forward x velocity of 3, three lanes at z 4, 5 and 6
 * switched by keys, and a timed jump. Update copies the position into currentLane, clears
 * laneChange once z sits exactly on a lane, then reads input. moveLeft and moveRight read that
 * cached position, so they depend on Update having run first. Jump and its stopJump coroutine
 * share isJumping, which blocks a second jump until the whole sequence ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class RunningPlayer : MonoBehaviour
{

    //flags
    private bool laneChange = false;
    //to counter double jump
    private bool isJumping = false;
    [SerializeField] public int jumpHeight = 2;

    [SerializeField] public float speed = 3.0f;

    //player object
    private Vector3 currentLane;
    private Vector3 moveToLane;

    // Start is called before the first frame update
    void Start()
    {
        GetComponent<Rigidbody>().velocity = new Vector3(3.0f, 0, 0);
    }

    // Update is called once per frame
    void Update()
    {
        //player positon
        currentLane = transform.position;

        //test position
        if (currentLane.z == 5.0f)
        {
            // Exact float compares on z at 4, 5 and 6 mark the three lanes; landing on one
            // re-enables lane changes. A jump keeps its animation until stopJump resets it.
            if (isJumping == false) AnimControl.Reset();
            laneChange = false;
        }
        else if (currentLane.z == 6.0f)
        {
            if (isJumping == false) AnimControl.Reset();
            laneChange = false;
        }
        else if (currentLane.z == 4.0f)
        {
            if (isJumping == false) AnimControl.Reset();
            laneChange = false;
        }


        // Left raises z, so it is refused on lane 6; right lowers z and is refused on lane 4.
        if ((Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow)) && laneChange == false && currentLane.z != 6.0f)
        {
            moveLeft();
        }
        if ((Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow)) && laneChange == false && currentLane.z != 4.0f)
        {
            moveRight();
        }
        if ((Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.UpArrow)) && isJumping == false)
        {
            //controll the double jump
            Jump();
        }
    }

    /// <summary>
    /// Only logs the hit; obstacleHitEvent on the obstacle ends the run.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "obstacle")
        {
            Debug.Log("Obstacle Hit");
        }

    }


    public void moveLeft()
    {
        moveToLane = new Vector3(currentLane.x, currentLane.y, currentLane.z + 1.0f);
        // Lerp clamps t to 1, so with speed at 3 the player snaps straight to the target; from z
        // 5, moveLeft lands exactly on 6.
        transform.position = Vector3.Lerp(transform.position, moveToLane, speed);
        laneChange = true;
    }

    public void moveRight()
    {
        moveToLane = new Vector3(currentLane.x, currentLane.y, currentLane.z - 1.0f);
        transform.position = Vector3.Lerp(transform.position, moveToLane, speed);
        laneChange = true;
    }

    public void Jump()
    {
        GetComponent<Rigidbody>().velocity = new Vector3(3.0f, jumpHeight, 0);
        GetComponentInChildren<Animator>().Play("Jump");
        isJumping = true;
        StartCoroutine(stopJump());
    }

    /// <summary>
    /// Up for 0.75 s, down for 0.75 s, then level; after another 0.75 s the run animation returns
    /// and jumping is allowed again, 2.25 s in all.
    /// </summary>
    IEnumerator stopJump()
    {
        yield return new WaitForSeconds(0.75f);
        GetComponent<Rigidbody>().velocity = new Vector3(3.0f, -jumpHeight, 0);
        yield return new WaitForSeconds(0.75f);
        GetComponent<Rigidbody>().velocity = new Vector3(3.0f, 0, 0);
        yield return new WaitForSeconds(0.75f);
        AnimControl.Reset();
        isJumping = false;
    }


}
