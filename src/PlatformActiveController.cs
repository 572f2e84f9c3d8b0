/*
 * Sets its game object active at start from the GooglePlay flag.
 */
using UnityEngine;

public class PlatformActiveController : MonoBehaviour
{
    public bool Apple;
    public bool GooglePlay;
    public bool Amazon;

	private void Start ()
    {
        gameObject.SetActive(GooglePlay);
    }
}
