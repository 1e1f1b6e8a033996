/*
 * Menu buttons that switch scenes by name or build index, or quit the application.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class MainMenuHandler : MonoBehaviour
{
    public float fadeTime = 0.7f;
    public AudioSource audio;

    /// <summary>
    /// The fade runs for fadeTime, 0.7 s by default, while LoadScene waits one second, so with the
    /// defaults the fade gets its full time before scene index 1 loads.
    /// </summary>
    public void PlayLevel()
    {
        StartCoroutine(AudioFadeOut.FadeOut(audio, fadeTime));
        StartCoroutine(LoadScene(1));
    }

    public void Character()
    {
        SceneManager.LoadScene("CharacterScene");
    }

    public void Shop()
    {
        SceneManager.LoadScene("ShopScene");
    }




    public void Settings()
    {
        SceneManager.LoadScene("SettingsScene");

    }

    public void Quit()
    {
        Application.Quit();
    }

    IEnumerator LoadScene(int id)
    {
        yield return new WaitForSeconds(1f);
        SceneManager.LoadScene(id);
    }

}
