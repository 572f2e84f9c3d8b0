/// <summary>
/// Resends the configured message by SendMessage on this object: on button down if UseButtonDown is
/// set, otherwise on click.
/// </summary>
public class ButtonRedispatcher : ButtonResponder
{
	public string message;
	public bool UseButtonDown;
	
	protected override void OnButtonClick()
	{
		if (!UseButtonDown)
		{
			this.SendMessage(message);
		}
	}
	
	protected override void OnButtonDown()
	{
		if (UseButtonDown)
		{
			this.SendMessage(message);
		}
	}
}
