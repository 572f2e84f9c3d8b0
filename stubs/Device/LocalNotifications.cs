// Stand-in for the OS local and push notification service: records scheduled notifications, logs a push permission request and lets a test or the host say the app was opened from one.
using System;
using System.Collections.Generic;

namespace Device
{
    public static class LocalNotifications
    {
        public class Notification
        {
            public string Kind;
            public string Title;
            public string Message;
            public DateTime FireTimeUtc;
        }

        /// <summary>
        /// Notifications scheduled and not cancelled.
        /// </summary>
        public static readonly List<Notification> Scheduled = new List<Notification>();

        /// <summary>
        /// Kind of the notification the app was (re)opened from, or null; read once.
        /// </summary>
        public static string OpenedFromKind;

        public static bool PushPermissionRequested;

        public static void Schedule(string kind, string title, string message, DateTime fireTimeUtc)
        {
            Scheduled.Add(new Notification { Kind = kind, Title = title, Message = message, FireTimeUtc = fireTimeUtc });
        }

        public static void CancelAll()
        {
            Scheduled.Clear();
        }

        public static string TakeOpenedFromKind()
        {
            string kind = OpenedFromKind;
            OpenedFromKind = null;
            return kind;
        }

        public static void RequestPushPermission()
        {
            PushPermissionRequested = true;
            UnityEngine.Debug.Log("Notifications stand-in: push permission requested");
        }
    }
}
