using UnityEngine;
using TMPro;

public class coin : MonoBehaviour
{
    public ParticleSystem particle1 = null, particle2 = null, particle3 = null, particle4 = null;

    public GameObject drugs;
    private Canvas canvas;
    private GameObject canvasGameObject;

    // Start is called before the first frame update
    void Start()
    {
        // Takes the first object tagged "canvas"; the scene must contain at least one, or indexing
        // throws.
        canvasGameObject = GameObject.FindGameObjectsWithTag("canvas")[0];
        canvas = canvasGameObject.GetComponent<Canvas>();
        //animation of the meth
        drugs.GetComponent<Rigidbody>().angularVelocity = new Vector3(0, 5f, 0);
    }

    /// <summary>
    /// Set on pickup; Update then waits for particle1 to finish before removing the coin.
    /// </summary>
    private bool hasTouched = false;

    // Update is called once per frame
    void Update()
    {
        // Particles are left to finish first, because destroying the coin would also destroy its
        // child particle systems.
        if (particle1 && !particle1.IsAlive() && hasTouched)
        {
            Destroy(gameObject);
            hasTouched = false;
            drugs.SetActive(true);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // This runs once per entry, so one pickup adds one to the shared count.
        if (other.tag == "Player")
        {
            //hide the drugs object before collect the money
            drugs.SetActive(false);

            //Play the audio when get the money
            GetComponent<AudioSource>().Play();
            particle1.Play();
            particle2.Play();
            particle3.Play();
            particle4.Play();
            hasTouched = true;

            //Sum the point from collect every money
            gameflow.totalMoney += 1;
            // The first TMP_Text under the canvas is used as the coin counter.
            canvas.GetComponentInChildren<TMP_Text>().text = gameflow.totalMoney.ToString();
        }
    }

}
