/*
 * Base dialog that plays optional show and hide animations and announces each lifecycle stage
 * twice: through its Action callbacks and by BroadcastMessage to itself and its children.
 * ShowDialog and HideDialog are coroutines guarded by Active, so showing an active dialog or
 * hiding an inactive one does nothing. Showing runs Opened, the show animation, then Shown; hiding
 * runs Closed, the hide animation, Hidden, then optional deactivation. Show activates the object
 * before starting its coroutine, because Unity cannot start coroutines on inactive objects, and
 * Hide does nothing while the object is inactive in the hierarchy.
 */
using System;
using System.Collections;
using UnityEngine;

public class Dialog : MonoBehaviour
{
    public AnimationClip showAnim;
    public AnimationClip hideAnim;
    public bool showOnEnable;
    public bool disableOnHide;
    /// <summary>
    /// Captured on the first show and reapplied on each later show, so the dialog reopens at its
    /// original transform.
    /// </summary>
    private TransformSet originalPosition;

    public Action DialogOpened { get; set; }

    public Action DialogShown { get; set; }

    public Action DialogClosed { get; set; }

    public Action DialogHidden { get; set; }

    public bool Active { get; private set; }

    public IEnumerator ShowDialog(bool immediate = false)
    {
        if (!this.Active)
        {
            this.Active = true;
            if (this.originalPosition == null)
                this.originalPosition = new TransformSet(this.transform, false);
            else
                this.originalPosition.ApplyTo(this.transform, false);
            if (this.DialogOpened != null)
                this.DialogOpened();
            this.BroadcastMessage("OnDialogOpened", SendMessageOptions.DontRequireReceiver);
            // The show animation is skipped when immediate is true or the Animation component or
            // clip is missing; Shown then fires in the same frame as Opened.
            if ((UnityEngine.Object) this.GetComponent<Animation>() != (UnityEngine.Object) null && (UnityEngine.Object) this.showAnim != (UnityEngine.Object) null && !immediate)
            {
                this.GetComponent<Animation>().Play(this.showAnim.name);
                yield return (object) this.StartCoroutine(CustomYields.WaitForAnimation(this.GetComponent<Animation>(), this.showAnim.name));
            }
            if (this.DialogShown != null)
                this.DialogShown();
            this.BroadcastMessage("OnDialogShown", SendMessageOptions.DontRequireReceiver);
        }
    }

    public IEnumerator HideDialog()
    {
        if (this.Active)
        {
            // Cleared at the start of hiding, so Active is already false while the hide animation
            // plays.
            this.Active = false;
            if (this.DialogClosed != null)
                this.DialogClosed();
            this.BroadcastMessage("OnDialogClosed", SendMessageOptions.DontRequireReceiver);
            if ((UnityEngine.Object) this.GetComponent<Animation>() != (UnityEngine.Object) null && (UnityEngine.Object) this.hideAnim != (UnityEngine.Object) null)
            {
                this.GetComponent<Animation>().Play(this.hideAnim.name);
                yield return (object) this.StartCoroutine(CustomYields.WaitForAnimation(this.GetComponent<Animation>(), this.hideAnim.name));
            }
            if (this.DialogHidden != null)
                this.DialogHidden();
            this.BroadcastMessage("OnDialogHidden", SendMessageOptions.DontRequireReceiver);
            if (this.disableOnHide)
                this.gameObject.SetActive(false);
        }
    }

    protected virtual void OnEnable()
    {
        if (!this.showOnEnable)
            return;
        this.StartCoroutine(this.ShowDialog(false));
    }

    public void Show(bool immediate = false)
    {
        this.gameObject.SetActive(true);
        this.StartCoroutine(this.ShowDialog(immediate));
    }

    public void Hide()
    {
        if (!this.gameObject.activeInHierarchy)
            return;
        this.StartCoroutine(this.HideDialog());
    }
}
