using UnityEngine;

public class trainmove : MonoBehaviour
{

    public GameObject cam;
    private Transform camTrans;
    private AudioSource clip;
    private float distance;

    // Start is called before the first frame update
    void Start()
    {
        camTrans = cam.GetComponent<Transform>();
        // The train moves toward the player on -x at 2 units per second.
        GetComponent<Rigidbody>().velocity = new Vector3(-2, 0.0f, 0);

    }

    // Update is called once per frame
    void Update()
    {
        distance = Vector3.Distance(camTrans.position, transform.position);
        // The clip is fetched only while the train is 28 to 31 units from the camera.
        if ((distance >= 28) && (distance <= 31))
        {
            clip = GetComponent<AudioSource>();
        }
    }
}
