using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every board feedback. InGameFeedbackMapping.CreateInstance hands it its data and context
/// and returns it inactive; ShowFeedback activates it. Subclasses set Complete when they are done.
/// Also launches coin doobers toward the receiver.
/// </summary>
public abstract class InGameFeedback : MonoBehaviour, IFeedback
{
    public enum FeedbackType
    {
        SpinReveal,
        NoCoins,
        Win,
        PokerHand,
        JokerBonus,
        LineClear,
        SingleMatch,
        Pattern,
        FullCard,
        PositiveMessage
    }

    public InGameFeedbackData Data { get; set; }
    public GameStateManager StateManager { get; set; }
    public DooberReceiver DooberReceiver { get; set; }
    public PopupFeedbackCoordinator PopupCoordinator { get; set; }

    public bool Complete { get; set; }

    public virtual bool BlocksSpin
    {
        get { return false; }
    }

    public virtual void ShowFeedback()
    {
        Complete = false;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Subclasses destroy or animate themselves out; the base keeps the object active so their
    /// closing coroutines still run.
    /// </summary>
    public virtual void HideFeedback(bool immediate = false)
    {
    }

    /// <summary>
    /// A repeat: an inactive copy of this object with a copy of the data marked as a repeat and the
    /// same context.
    /// </summary>
    public virtual IFeedback Clone()
    {
        GameObject copy = (GameObject)Instantiate(gameObject);
        copy.SetActive(false);

        InGameFeedback clone = copy.GetComponent<InGameFeedback>();
        if (Data != null)
        {
            clone.Data = Data.Clone();
            clone.Data.UseAsRepeat();
        }
        clone.StateManager = StateManager;
        clone.DooberReceiver = DooberReceiver;
        clone.PopupCoordinator = PopupCoordinator;
        clone.Complete = false;
        return clone;
    }

    /// <summary>
    /// One doober per whole multiplier, each carrying coins, delay seconds apart.
    /// </summary>
    public IEnumerator LaunchDooberChain(GameObject source, int multiplier, int coins, float delay, float autoCollectTime = -1f)
    {
        for (int i = 0; i < multiplier; i++)
        {
            if (i > 0)
            {
                yield return new WaitForSeconds(delay);
            }
            LaunchDoobers(source, 1, coins, autoCollectTime);
        }
    }

    public IEnumerable<CoinDooberBehaviour> LaunchDoobers(GameObject source, int count, int coins, float autoCollectTime)
    {
        return Launch(DooberMagazineMapping.DooberType.Coin, source, count, coins, autoCollectTime, DooberReceiver);
    }

    /// <summary>
    /// A null receiver means this feedback's own receiver.
    /// </summary>
    public IEnumerable<CoinDooberBehaviour> LaunchDoobersLight(GameObject source, int count, int coins, float autoCollectTime, DooberReceiver receiver)
    {
        return Launch(DooberMagazineMapping.DooberType.CoinLight, source, count, coins, autoCollectTime, receiver != null ? receiver : DooberReceiver);
    }

    /// <summary>
    /// Spawns at the source's position, where a DooberLauncher on it would launch them too.
    /// A negative autoCollectTime keeps each doober's own lifetime.
    /// </summary>
    private IEnumerable<CoinDooberBehaviour> Launch(DooberMagazineMapping.DooberType type, GameObject source, int count, int coins, float autoCollectTime, DooberReceiver receiver)
    {
        IEnumerable<CoinDooberBehaviour> doobers = DooberManagerSingleton.Instance.GetComponent<DooberManager>()
            .Spawn(type, count, source.transform.position, receiver)
            .ComponentsIn<CoinDooberBehaviour>();
        foreach (CoinDooberBehaviour doober in doobers)
        {
            doober.Initialize(coins);
            if (autoCollectTime >= 0)
            {
                doober.SecondsAlive = Mathf.Min(autoCollectTime, doober.SecondsAlive);
            }
        }
        return doobers;
    }
}
