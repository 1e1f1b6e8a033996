/*
 * Spawns the track ahead of the player with two coroutines that restart themselves. spawnTile
 * places a random tile every second, plus one random object at a random z and at the object
 * prefab's own y. spawnMoney may drop a coin at the next tile position every 0.6 s. totalMoney is
 * static and shared with coin, which adds to it, and with obstacleHitEvent, which zeroes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class gameflow : MonoBehaviour
{

    public List<GameObject> objects = new List<GameObject>();
    public List<GameObject> tiles = new List<GameObject>();

    private GameObject selectedTile;

    public Transform coin_obj;
    public static int totalMoney = 0;
    public int SpawnInterval = 5;

    private Vector3 nextTileSpawn;
    private Vector3 nextObjectSpawn;

    private Vector3 nextMoneySpawn;

    private GameObject objectToSpawn;
    private Transform objectTrans;

    public Canvas canvas;
    public Canvas GameOverCanvas;

    int randZ;



    // Use this for initialization
    void Start()
    {
        GameOverCanvas.enabled = false;
        canvas.GetComponentInChildren<TMPro.TMP_Text>().text = "0";
        // Tiles start at x 30, and each step adds SpawnInterval, so with the default of 5 they go
        // 30, 35, 40.
        nextTileSpawn.x = 30;
        StartCoroutine(spawnTile());
        StartCoroutine(spawnMoney());
    }

    // Update is called once per frame
    void Update()
    {

    }

    IEnumerator spawnTile()
    {
        yield return new WaitForSeconds(1);
        randZ = UnityEngine.Random.Range(6, 3);
        objectToSpawn = objects[UnityEngine.Random.Range(0, objects.Count)];
        objectTrans = objectToSpawn.transform;
        nextObjectSpawn = nextTileSpawn;
        nextObjectSpawn.z = randZ;
        nextObjectSpawn.y = objectTrans.position.y;
        selectedTile = tiles[UnityEngine.Random.Range(0, tiles.Count)];
        Instantiate(selectedTile, nextTileSpawn, selectedTile.transform.rotation);
        Instantiate(objectToSpawn, nextObjectSpawn, objectTrans.rotation);
        nextTileSpawn.x += SpawnInterval;
        // Each run starts the next one and then ends, so only one pending chain exists at a time.
        StartCoroutine(spawnTile());
    }

    IEnumerator spawnMoney()
    {
        yield return new WaitForSeconds(0.6f);
        randZ = UnityEngine.Random.Range(6, 3);

        // The upper bound is exclusive, so r runs from 0 to 6 and a coin appears on about one pass
        // in seven.
        int r = UnityEngine.Random.Range(0, 7);
        if (r == 4)
        {
            nextMoneySpawn = nextTileSpawn;
            nextMoneySpawn.z = randZ;
            nextMoneySpawn.y = coin_obj.position.y;
            Instantiate(coin_obj, nextMoneySpawn, coin_obj.rotation);
        }


        StartCoroutine(spawnMoney());
    }

}
