using UnityEngine;
using TMPro;

public class updateDistance : MonoBehaviour
{
    GameObject player;
    public TMP_Text distanceText;

    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.FindWithTag("Player");
    }

    // Update is called once per frame
    void Update()
    {

        // One world unit on x is shown as one metre; the count starts from the player's starting
        // x.
        int roundedDistance = Mathf.RoundToInt(player.transform.position.x);
        distanceText.text = roundedDistance.ToString() + " m";
    }
}
