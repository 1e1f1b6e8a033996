using UnityEngine;

/// <summary>
/// Holds one Animator in a static field, so the last instance to run Start is the one that Reset,
/// Right and Left drive.
/// </summary>
public class AnimControl : MonoBehaviour
{

    static private Animator animator;


    // Start is called before the first frame update
    void Start()
    {
        // Reset, Right and Left use this cached animator, so they must not be called before this
        // Start has run.
        animator = GetComponent<Animator>();
        animator.Play("Run");
    }

    // Update is called once per frame
    void Update()
    {

    }

    static public void Reset()
    {
        animator.Play("Run");
    }

    /// <summary>
    /// This uses the Animator passed in, not the cached static one.
    /// </summary>
    static public void Jump(Animator animator)
    {
        animator.Play("Jump");
    }

    public static void Right()
    {
        animator.Play("Right");
    }

    public static void Left()
    {
        animator.Play("Left");
    }
}
