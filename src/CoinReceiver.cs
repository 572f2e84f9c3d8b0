using System;

/// <summary>
/// Receiver that reports the coins of each arriving doober through ReceivedCoins.
/// </summary>
public class CoinReceiver : DooberReceiver
{
    public event Action<int> ReceivedCoins;

    public override void ReceiveDoober(CoinDooberBehaviour doober)
    {
        base.ReceiveDoober(doober);
        if (ReceivedCoins != null)
        {
            ReceivedCoins(doober.Coins);
        }
    }
}
