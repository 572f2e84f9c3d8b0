/*
 * Sets the main camera's background to color whenever they differ, in edit mode as well as play
 * mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraColor : MonoBehaviour
{
    public Color color = Color.black;

    void Update()
    {
        if (Camera.main.backgroundColor != color)
            Camera.main.backgroundColor = color;
    }
}
