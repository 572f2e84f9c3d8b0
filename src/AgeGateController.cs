using System;
using System.Globalization;
using UnityEngine;
#if FEAT_FB
using ZenteNix.Facebook.Tracking;
#endif

public class AgeGateController : MotdController
{
	private const string AGE_GATE_ENABLED = "AgeGate.Enabled";
	private const string AGE_GATE_MIN_AGE = "AgeGate.MinimumAge";
	private const string AGE_GATE_MAX_ATTEMPTS = "AgeGate.MaximumAttempts";
	private const string AGE_GATE_LOCKOUT_HOURS = "AgeGate.LockOutHours";
	private const string AGE_GATE_MIN_INSTALL_DATE = "AgeGate.MinInstallDate";
	private const string LOCKOUT_KEY = "age_gate_lockout_end_time";

	public AgeGateDialog Dialog;

	private int attempts;
	public int MinimumAge = 18;
	public int MaximumAttempts = 2;
	public int LockOutHours = 4;

 	public override bool Exclusive
	{
		get { return false; }
	}

	public override bool ShouldShow()
	{
		// Read new configs from service (if available)
		var runtimeConfig = PlayerSingleton.Get<RuntimeConfiguration>();

		var enabled = runtimeConfig.GetBoolValue(AGE_GATE_ENABLED, true);
		var installDate = runtimeConfig.GetValue(AGE_GATE_MIN_INSTALL_DATE, null);
		DateTime installDateParsed;
		if (!string.IsNullOrEmpty(installDate) && DateTime.TryParse(installDate, out installDateParsed))
		{
			enabled &= PlayerSingleton.Get<PlayerStatistics>().InstallDate >= installDateParsed;
		}

		MinimumAge = runtimeConfig.GetIntValue(AGE_GATE_MIN_AGE, MinimumAge);
		MaximumAttempts = runtimeConfig.GetIntValue(AGE_GATE_MAX_ATTEMPTS, MaximumAttempts);
		LockOutHours = runtimeConfig.GetIntValue(AGE_GATE_LOCKOUT_HOURS, LockOutHours);

		return enabled && ShouldShowAgeGate() && Dialog != null;
	}

	public override void Show()
	{
		var dialog = GameObjectUtils.InstantiateChild<AgeGateDialog>(Dialog, gameObject);
		dialog.InputFinished += OnAgeGateDialogInputFinished;

		var unlockTime = PlayerSingleton.Get<GenericDataStore>().GetData(LOCKOUT_KEY, null) as string;
		if (!string.IsNullOrEmpty(unlockTime))
		{
			var unlockDateTime = DateTime.Parse(unlockTime, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			if (unlockDateTime > DateTime.UtcNow)
			{
				dialog.LockOut(unlockDateTime);
			}
		}
	}

	private bool ShouldShowAgeGate()
	{
		return PlayerSingleton.Get<Identity>().Age < MinimumAge;
	}

	private void OnAgeGateDialogInputFinished(object sender, EventArgs e)
	{
		var ageGateDialog = sender as AgeGateDialog;
		if (ageGateDialog != null)
		{
			var args = e as AgeGateDialog.InputFinishedEventArgs;
			if (args != null)
			{
				PlayerSingleton.Get<Identity>().Age = args.Age;

				if (args.Age < MinimumAge)
				{
					if (++attempts >= MaximumAttempts)
					{
						attempts = 0;

						var unlockDateTime = DateTime.UtcNow + new TimeSpan(LockOutHours, 0, 0);
						PlayerSingleton.Get<GenericDataStore>().SetData(LOCKOUT_KEY, unlockDateTime.ToString("o", CultureInfo.InvariantCulture));

						ageGateDialog.LockOut(unlockDateTime);
					}
					else
					{
						ageGateDialog.Retry();
					}
				}
				else
				{
					ageGateDialog.Hide();
					DispatchComplete();
				}
			}
		}
	}
}
