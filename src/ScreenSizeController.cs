/*
 * Moves the object horizontally so its box collider meets the left or right screen edge, offset
 * inward by TitleSafeDisplacement. It runs on Start and on each enable.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class ScreenSizeController : MonoBehaviour
{
    public bool HugLeft = false;
    public bool HugRight = false;
    public float TitleSafeDisplacement;

    public void Reposition()
    {
        if (HugLeft || HugRight)
        {
            var leftPlane = Camera.main.ScreenToWorldPoint(Vector3.zero);
            var rightPlane = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0));
            // This is the visible world width, not a ratio. With edges -5 and 5, collider width 2
            // and displacement 0.5, hugging right gives x = -5 - 1 + 10 - 0.5 = 3.5, and hugging
            // left gives -5 + 1 + 0.5 = -3.5.
            var aspectRatio = rightPlane.x - leftPlane.x;

            var boxCollider = GetComponent<Collider2D>() as BoxCollider2D;
            var size = boxCollider.size;
            var hugValue = 0f;
            var tSDis = TitleSafeDisplacement;
            var width = size.x / 2f;
            // If both flags are set, right hugging wins.
            if (HugRight)
            {
                hugValue = aspectRatio;
                tSDis *= -1;
                width *= -1;
            }
            else if (HugLeft)
            {
                hugValue = 0;
            }

            var pos = transform.position;
            pos.x = leftPlane.x + width + hugValue + tSDis;
            transform.position = pos;
        }
    }
    void Start()
    {
        Reposition();
    }
    void OnEnable()
    {
        Reposition();
    }
}
