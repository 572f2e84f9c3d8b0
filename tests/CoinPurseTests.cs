/*
 * Checks the coin purse's two balances and its infinite flag. The model count changes at once,
 * while the displayed count follows only on an explicit view update or a synchronize call. Each
 * test resets EngineHost and builds a purse from a serialized amount.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CoinPurseTests
{
    private static CoinPurse NewPurse(int coins)
    {
        EngineHost.Reset();
        CoinPurse purse = new GameObject("Player").AddComponent<CoinPurse>();
        purse.Deserialize(new Dictionary<string, object> { { "amount", coins } });
        return purse;
    }

    [Fact]
    public void ModelChangesReachTheViewOnlyWhenAskedOrSynchronized()
    {
        CoinPurse purse = NewPurse(100);
        var viewEvents = new List<(int, int)>();
        purse.ViewCoinsUpdated += (n, o) => viewEvents.Add((n, o));

        purse.ModifyModelCoins(50);
        Assert.Equal(150, purse.Coins);
        Assert.Equal(100, purse.DisplayCoins);

        // The second synchronize finds the view already matching, so exactly one (new, old) event,
        // (150, 100), is expected.
        purse.SynchronizeModelAndView();
        purse.SynchronizeModelAndView();
        Assert.Equal(150, purse.DisplayCoins);
        Assert.Equal(new[] { (150, 100) }, viewEvents);

        purse.ModifyModelCoins(-20, updateView: true);
        Assert.Equal(130, purse.DisplayCoins);
        Assert.Equal(130, (int)purse.Serialize()["amount"]);
    }

    [Fact]
    public void InfinitePurseRefusesDebitsButTakesCredits()
    {
        CoinPurse purse = NewPurse(10);
        // With infinite set, the debit of 5 is refused and the credit of 5 is taken: 10 + 5 = 15.
        purse.infinite = true;
        purse.ModifyModelCoins(-5);
        purse.ModifyModelCoins(5);
        Assert.Equal(15, purse.Coins);
    }
}
