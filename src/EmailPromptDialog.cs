/*
 * Records a stats count when the email prompt opens and when either button is clicked, and hides
 * the dialog after each click; either button may be left unassigned.
 */
using DarkTonic.MasterAudio;

public class EmailPromptDialog : Dialog
{
	public Button EmailButton;
	public Button CloseButton;

	private void Start()
	{
		if(this.EmailButton != null)
		{
			this.EmailButton.ButtonClicked += this.OnEmailClicked;
		}

		if(this.CloseButton != null)
		{
			this.CloseButton.ButtonClicked += this.OnCloseClicked;
		}
	}

	private void OnDialogOpened()
	{
		Stats.Count(new[] { "ratings", "email_prompt_screen_open" });
	}

	private void OnEmailClicked()
	{
		Stats.Count(new[] { "ratings", "email_prompt_send_email_click" });
		Hide();
	}

	private void OnCloseClicked()
	{
		Stats.Count(new[] { "ratings", "email_prompt_close_click" });
		Hide();
	}
}
