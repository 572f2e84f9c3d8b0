/// <summary>
/// Kinds of local notification; the name travels with the notification to the OS.
/// </summary>
public enum NotificationType
{
	FreeCoins
}
