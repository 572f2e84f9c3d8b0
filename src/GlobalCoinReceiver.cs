using System.Collections.Generic;

/// <summary>
/// The screen's purse receiver: arriving coins are added to the purse's displayed coins, whose
/// model was credited when the coins were won.
/// </summary>
public class GlobalCoinReceiver : CoinReceiver
{
    static List<GlobalCoinReceiver> enabledReceivers = new List<GlobalCoinReceiver>();

    /// <summary>
    /// The most recently enabled receiver still enabled, or null.
    /// </summary>
    public static GlobalCoinReceiver FindInScene()
    {
        return enabledReceivers.Count > 0 ? enabledReceivers[enabledReceivers.Count - 1] : null;
    }

    void OnEnable()
    {
        enabledReceivers.Add(this);
    }

    void OnDisable()
    {
        enabledReceivers.Remove(this);
    }

    public override void ReceiveDoober(CoinDooberBehaviour doober)
    {
        base.ReceiveDoober(doober);
        PlayerSingleton.Get<CoinPurse>().ModifyViewCoins(doober.Coins);
    }
}
