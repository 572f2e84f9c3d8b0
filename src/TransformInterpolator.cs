using UnityEngine;

/// <summary>
/// Blends this object between a start and an end transform (world position and rotation, local
/// scale) while a clip plays on its Animation: the playing state's normalized time is the blend,
/// and when the clip ends the end pose holds. Only the parts that were given ends are moved.
/// </summary>
public class TransformInterpolator : MonoBehaviour
{
    public float blend;

    private Vector3 _startPosition, _endPosition, _startScale, _endScale;
    private Quaternion _startRotation = Quaternion.identity, _endRotation = Quaternion.identity;
    private bool positionSet, rotationSet, scaleSet;
    private bool playing, changed;
    private float appliedBlend = -1f;

    public Vector3 startPosition { get { return _startPosition; } set { _startPosition = value; positionSet = changed = true; } }
    public Vector3 endPosition { get { return _endPosition; } set { _endPosition = value; positionSet = changed = true; } }
    public Quaternion startRotation { get { return _startRotation; } set { _startRotation = value; rotationSet = changed = true; } }
    public Quaternion endRotation { get { return _endRotation; } set { _endRotation = value; rotationSet = changed = true; } }
    public Vector3 startScale { get { return _startScale; } set { _startScale = value; scaleSet = changed = true; } }
    public Vector3 endScale { get { return _endScale; } set { _endScale = value; scaleSet = changed = true; } }

    public void SetStartTransform(Transform t)
    {
        startPosition = t.position;
        startRotation = t.rotation;
        startScale = t.localScale;
    }

    public void SetEndTransform(Transform t)
    {
        endPosition = t.position;
        endRotation = t.rotation;
        endScale = t.localScale;
    }

    public void SetEndTransform(TransformSet set)
    {
        endPosition = set.position;
        endRotation = set.rotation;
        endScale = set.scale;
    }

    void LateUpdate()
    {
        Animation anim = GetComponent<Animation>();
        AnimationState current = null;
        if (anim != null && anim.isPlaying)
        {
            foreach (AnimationState state in anim)
            {
                if (anim.IsPlaying(state.name))
                {
                    current = state;
                    break;
                }
            }
        }

        if (current != null)
        {
            blend = Mathf.Clamp(current.normalizedTime, 0f, 1f);
            playing = true;
            changed = false;
        }
        else if (playing || changed)
        {
            // The clip has ended (or new ends came with no clip running): hold the end pose.
            playing = false;
            changed = false;
            blend = 1f;
            appliedBlend = -1f;
        }

        if (blend != appliedBlend)
        {
            appliedBlend = blend;
            if (positionSet)
            {
                transform.position = Vector3.Lerp(_startPosition, _endPosition, blend);
            }
            if (rotationSet)
            {
                transform.rotation = Quaternion.Slerp(_startRotation, _endRotation, blend);
            }
            if (scaleSet)
            {
                transform.localScale = Vector3.Lerp(_startScale, _endScale, blend);
            }
        }
    }
}
