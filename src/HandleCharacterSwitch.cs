/*
 * Skin buttons store a skin name under the SelectedSkin preference, which selectedSkin reads in
 * Start to pick the prefab with that name; GoBack loads scene index 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class HandleCharacterSwitch : MonoBehaviour
{

    public void Meth()
    {
        PlayerPrefs.SetString("SelectedSkin", "meth");
        PlayerPrefs.Save();
    }

    public void Chicken()
    {
        PlayerPrefs.SetString("SelectedSkin", "Chicken_001");
        PlayerPrefs.Save();
    }

    public void Tiger()
    {
        PlayerPrefs.SetString("SelectedSkin", "Tiger_001");
        PlayerPrefs.Save();
    }

    public void GoBack()
    {
        SceneManager.LoadScene(0);
    }


}
