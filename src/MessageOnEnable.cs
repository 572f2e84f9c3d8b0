/*
 * Sends Message to MessageTarget without requiring a receiver: on every enable, or, when UseStart
 * is set, only once at Start.
 */
using UnityEngine;

public class MessageOnEnable : MonoBehaviour {

    public string Message;
    public GameObject MessageTarget;
    public bool UseStart;

    void OnEnable()
    {
        if (!UseStart)
        {
            MessageTarget.SendMessage(Message, SendMessageOptions.DontRequireReceiver);
        }
    }

    void Start()
    {
        if (UseStart)
        {
            MessageTarget.SendMessage(Message, SendMessageOptions.DontRequireReceiver);
        }
    }
}
