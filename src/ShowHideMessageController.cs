/*
 * Sends inspector-configured messages. Show sends each ShowDescriptors message to its target, and
 * Hide does the same for HideDescriptors. Targets that lack the method are ignored.
 */
using UnityEngine;
using System;

public class ShowHideMessageController : MonoBehaviour {
    public TargetMessage[] ShowDescriptors;
    public TargetMessage[] HideDescriptors;

    public void Show() {
        foreach(TargetMessage tm in ShowDescriptors) {
            tm.Target.SendMessage(tm.Message, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void Hide() {
        foreach(TargetMessage tm in HideDescriptors) {
            tm.Target.SendMessage(tm.Message, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Serializable, so the target and message pairs can be edited in the inspector.
    /// </summary>
    [Serializable]
    public class TargetMessage {
        public GameObject Target;
        public string Message;
    }
}
