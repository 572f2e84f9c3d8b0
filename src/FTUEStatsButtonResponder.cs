/*
 * On click, records StatKey through the FTUE object from PlayerSingleton.
 */
using UnityEngine;

public class FTUEStatsButtonResponder : ButtonResponder
{
	public string StatKey;
	
	protected override void OnButtonClick ()
	{
		PlayerSingleton.Get<FTUE>().RecordStat(StatKey);
		
		base.OnButtonClick();
	}
}
