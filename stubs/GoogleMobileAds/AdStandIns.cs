// Stand-in switch shared by all ad SDK stand-ins (AdMob, Supersonic): whether ads fill.
public static class AdStandIns
{
	/// <summary>Test switch: when true every ad network reports no fill; otherwise an ad is ready and watched to the end at once.</summary>
	public static bool NoFill = false;
}
