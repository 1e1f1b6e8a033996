/*
 * Sits on obstacles and ends the run when the player touches one. Start finds the game-over sound,
 * the game-over canvas and the score canvas by tag, so those tagged objects must exist in the
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class obstacleHitEvent : MonoBehaviour
{

    private Canvas UI;
    private GameObject UIGameObject;

    private Canvas gameOverCanvas;
    private GameObject gameOverCanvasParent;

    private AudioSource gameOverAudioSource;
    private GameObject GameController;

    // Start is called before the first frame update
    void Start()
    {
        GameController = GameObject.FindGameObjectWithTag("GameController");
        gameOverAudioSource = GameController.GetComponentInChildren<AudioSource>();

        gameOverCanvasParent = GameObject.FindGameObjectWithTag("gameovercanvas");
        gameOverCanvas = gameOverCanvasParent.GetComponentInChildren<Canvas>();
        UIGameObject = GameObject.FindGameObjectsWithTag("canvas")[0];
        UI = UIGameObject.GetComponent<Canvas>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            gameOverAudioSource.Play();
            gameflow.totalMoney = 0;
            // A zero time scale halts scaled-time waits, so gameflow's spawn coroutines stop until
            // GameOverHandler sets the scale back to 1.
            Time.timeScale = 0;
            UI.enabled = false;
            gameOverCanvas.enabled = true;
        }

    }




}
