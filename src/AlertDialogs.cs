using System;

/// <summary>
/// Native OS alert dialogs.
/// </summary>
public class AlertDialogs
{
	/// <summary>
	/// Texts of one alert and what runs when its positive button is pressed.
	/// </summary>
	public class AlertDialogContext
	{
		public string Title { get; set; }
		public string Message { get; set; }
		public string PositiveMessage { get; set; }
		public string NegativeMessage { get; set; }
		public EventHandler OnPositiveClick { get; set; }
	}

	private static AlertDialogs instance;

	public static AlertDialogs Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new AlertDialogs();
			}
			return instance;
		}
	}

	/// <summary>
	/// Shows the alert; the negative button only closes it.
	/// </summary>
	public void ShowAlertDialog(AlertDialogContext context)
	{
		Device.NativeAlert.Show(context.Title, context.Message, context.PositiveMessage, context.NegativeMessage, positive =>
		{
			if (positive && context.OnPositiveClick != null)
			{
				context.OnPositiveClick(this, EventArgs.Empty);
			}
		});
	}
}
