/*
 * Buttons that load scene index 1 or 0 and restore Time.timeScale, which obstacleHitEvent sets to
 * zero.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class GameOverHandler : MonoBehaviour
{
    public void RestartLevel()
    {
        SceneManager.LoadScene(1);
        Time.timeScale = 1;
    }

    public void ExitLevel()
    {
        SceneManager.LoadScene(0);
        Time.timeScale = 1;
    }

}
