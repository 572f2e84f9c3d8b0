/*
 * On click, counts a support-email event and opens a mailto link with a localized subject and a
 * body built from the localized text plus optional version and install id lines.
 */
using UnityEngine;
using ZenteNix.Localization;

public class EmailUsButton : ButtonResponder
{
	public string email;
	public string subject;
	public string body;
	public bool appendVersion = true;
	public bool appendUserID = true;
	public int appendedNewLines = 2;

	protected override void OnButtonClick ()
	{
		// The round id is this session's RoundsPlayed, added to the standard level fields through
		// AddInl.
		DralaNia.Count("support_email", DralaNia.AutoStandardLevelFields.AddInl("round_id", PlayerSingleton.Get<PlayerStatistics>().ThisSession.RoundsPlayed));	

		Application.OpenURL("mailto:" + email + "?subject=" + Escape(LocalizationManager.Instance.GetString(subject)) + "&body=" + Escape(CreateBody()));
	}

	private string Escape(string url)
    {
        // EscapeURL encodes spaces as '+', and mail clients do not read '+' as a space in mailto
        // fields, so each '+' becomes %20.
        return WWW.EscapeURL(url).Replace("+","%20");
    }

	private string CreateBody()
	{
		string bodyText = LocalizationManager.Instance.GetString(body);

		// Adds one extra line break, so the appended lines sit below the body text after a blank
		// line.
		if (appendVersion || appendUserID) {
			bodyText += "\n";
		}
		
		if(appendVersion)
		{
			bodyText = bodyText + "\nRelease Version: " + CurrentBundleVersion.version;
		}

		if(appendUserID)
		{
			bodyText = bodyText + "\nUser ID: " + PlayerSingleton.Get<Identity>().InstallId;
		}
		
		// Adds appendedNewLines + 1 breaks; with the default 2, three "\n" are appended.
		for(int i = 0; i < (appendedNewLines + 1); ++i)
		{
			bodyText += "\n";
		}
		
		return bodyText;
	}
}
