using UnityEngine;

/// <summary>
/// Where doobers fly to. Plays this object's AudioSource for each doober that is not muted.
/// </summary>
public class DooberReceiver : MonoBehaviour
{
    public virtual void ReceiveDoober(CoinDooberBehaviour doober)
    {
        AudioSource source = GetComponent<AudioSource>();
        if (!doober.MuteSFX && source != null)
        {
            source.Play();
        }
    }
}
