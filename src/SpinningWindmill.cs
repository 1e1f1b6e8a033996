using UnityEngine;

public class SpinningWindmill : MonoBehaviour
{
    public bool isEnabled = true;
    public float RotationsPerMinute = 8.0f;


    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (isEnabled)
        {
            // One rotation per minute is 360° / 60 s = 6°/s, so 8 RPM turns 48° per second.
            transform.Rotate(0, 0, 6 * RotationsPerMinute * Time.deltaTime);
        }
    }
}
