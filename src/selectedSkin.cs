using System;
using System.Collections.Generic;
using UnityEngine;

public class selectedSkin : MonoBehaviour
{
    private GameObject skin;
    public List<GameObject> players = new List<GameObject>();
    public GameObject FallBackSkin;


    // Start is called before the first frame update
    void Start()
    {
        string selectedSkinName = PlayerPrefs.GetString("SelectedSkin");
        // An empty choice or an empty list throws only when there is no fallback skin either.
        if ((String.IsNullOrEmpty(selectedSkinName) || players.Count == 0) && FallBackSkin == null)
        {

            throw new Exception("No Skin Selected / No Skins in List");
        }

        // Matches on the prefab's name; if several share a name, the first one wins.
        skin = players.Find((player) => player.name == selectedSkinName);

        if (skin != null)
        {
            Instantiate(skin, transform);
            return;
        }

        else
        {
            // If the saved name is not in the list, FallBackSkin is used; only when that is also
            // unset does this throw.
            skin = FallBackSkin;
            if (skin != null)
            {
                Instantiate(skin, transform);
                return;
            }
            throw new Exception("Selected Skin not in List");

        }


    }

    // Update is called once per frame
    void Update()
    {

    }
}
