/*
 * On click, counts taxonomy in Stats and passes value only when it is above zero; a zero or
 * negative value uses the plain count.
 */
using System;
using System.Linq;
using UnityEngine;

public class StatsButtonResponder : ButtonResponder
{
	public float value;
	public string[] taxonomy;

    protected override void OnButtonClick()
	{
		TrackStat();

		base.OnButtonClick();
	}

	void TrackStat()
	{
		if (value > 0)
		{
			Stats.Count(value, taxonomy);
		}
		else
		{
			Stats.Count(taxonomy);
		}
	}
}
