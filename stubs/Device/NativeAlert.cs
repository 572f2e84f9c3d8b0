// Stand-in for the OS native alert dialog: records each alert and answers it as a test or the host says.
using System;
using System.Collections.Generic;

namespace Device
{
    public static class NativeAlert
    {
        public class Alert
        {
            public string Title;
            public string Message;
            public string PositiveButton;
            public string NegativeButton;
            public Action<bool> Closed;
        }

        /// <summary>
        /// Every alert shown, oldest first.
        /// </summary>
        public static readonly List<Alert> Shown = new List<Alert>();

        /// <summary>
        /// Null: an alert stays open until Press. True or false: each alert is answered at once
        /// with the positive or the negative button.
        /// </summary>
        public static bool? Answer;

        public static void Show(string title, string message, string positiveButton, string negativeButton, Action<bool> closed)
        {
            Alert alert = new Alert { Title = title, Message = message, PositiveButton = positiveButton, NegativeButton = negativeButton, Closed = closed };
            Shown.Add(alert);
            if (Answer.HasValue)
            {
                Close(alert, Answer.Value);
            }
        }

        /// <summary>
        /// Presses a button on the latest alert still open.
        /// </summary>
        public static void Press(bool positive)
        {
            Alert open = Shown.FindLast(a => a.Closed != null);
            if (open != null)
            {
                Close(open, positive);
            }
        }

        /// <summary>
        /// Presses the button of that label on the latest alert still open (the host's `alert` step);
        /// false when it has no such button.
        /// </summary>
        public static bool Press(string button)
        {
            Alert open = Shown.FindLast(a => a.Closed != null);
            if (open == null || (button != open.PositiveButton && button != open.NegativeButton))
            {
                return false;
            }
            Close(open, button == open.PositiveButton);
            return true;
        }

        private static void Close(Alert alert, bool positive)
        {
            Action<bool> closed = alert.Closed;
            alert.Closed = null;
            closed(positive);
        }
    }
}
