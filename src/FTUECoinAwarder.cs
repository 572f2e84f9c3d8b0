/*
 * On start, raises the player's coin purse to exactly CoinAmount when it holds less, and leaves it
 * untouched otherwise.
 */
using UnityEngine;

public class FTUECoinAwarder : MonoBehaviour
{
	public SpinCostConfigVO SpinCostConfig;
	public AnteConfigVO AnteConfig;
	public int NumDesperateBuys;
	public int DeckIndex;
	public int LevelIndex;

	/// <summary>
	/// SpinCostConfig takes precedence over AnteConfig; with neither set the amount is 0, so
	/// nothing is awarded.
	/// </summary>
	public int CoinAmount
	{
		get
		{
			if (SpinCostConfig != null)
			{
				return SpinCostConfig.GetProgressiveSpinPackCost(NumDesperateBuys);
			}
			else if (AnteConfig != null)
			{
				return AnteConfig.GetCost(DeckIndex, LevelIndex);
			}
			return 0;
		}
	}

	void Start()
	{
		var coins = PlayerSingleton.Get<CoinPurse>().Coins;
		if (coins < CoinAmount)
		{
			// Only the shortfall is added: 300 coins held with a CoinAmount of 1000 adds 700.
			PlayerSingleton.Get<CoinPurse>().ModifyModelCoins(CoinAmount - coins, true);
		}
	}
}
