using System;
using System.Collections.Generic;
using UnityEngine;
using Device;

/// <summary>
/// Local notifications. While the game runs none are pending: each time it goes to the
/// background (or quits) the old ones are cancelled and RegisterNotifications asks every
/// feature to schedule its own anew. Opening the game from a notification marks its type seen
/// until the feature clears it.
/// </summary>
public class NotificationManager : MonoBehaviour
{
	private bool initialized;
	private readonly HashSet<NotificationType> seen = new HashSet<NotificationType>();

	public event Action RegisterNotifications;

	public void Initialize()
	{
		initialized = true;
		OnForeground();
	}

	public void ScheduleLocalNotification(NotificationType type, string title, string message, DateTime utcTime)
	{
		LocalNotifications.Schedule(type.ToString(), title, message, utcTime);
	}

	public bool HasSeenNotification(NotificationType type)
	{
		return seen.Contains(type);
	}

	public void ClearSeenNotification(NotificationType type)
	{
		seen.Remove(type);
	}

	public void ShowPushNotificationsPrompt()
	{
		LocalNotifications.RequestPushPermission();
	}

	private void OnApplicationPause(bool paused)
	{
		if (!initialized)
		{
			return;
		}
		if (paused)
		{
			Reschedule();
		}
		else
		{
			OnForeground();
		}
	}

	private void OnApplicationQuit()
	{
		if (initialized)
		{
			Reschedule();
		}
	}

	private void OnForeground()
	{
		NotificationType type;
		if (Enum.TryParse(LocalNotifications.TakeOpenedFromKind(), out type))
		{
			seen.Add(type);
		}
		LocalNotifications.CancelAll();
	}

	private void Reschedule()
	{
		LocalNotifications.CancelAll();
		if (RegisterNotifications != null)
		{
			RegisterNotifications();
		}
	}
}
