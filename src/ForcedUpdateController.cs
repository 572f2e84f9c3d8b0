/*
 * Checks whether the running bundle version is below the minimum version from runtime config and,
 * if so, shows a dialog whose closing completes the controller. Being exclusive, its completion
 * ends the mediator's sequence. Development builds skip the check unless enabled, and a missing
 * dialog or missing config value means no update is required.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public class ForcedUpdateController : MotdController
{
	private const string MIN_REQUIRED_VERSION_KEY = "MinRequiredVersion";

	[SerializeField]
	private bool _enableInDevelopmentBuild;
	[SerializeField]
	private bool _log;
	[SerializeField]
	private Dialog _dialog;

	public override bool Exclusive
	{
		get { return true; }
	}

	public override bool ShouldShow()
	{
		if (Debug.isDebugBuild && !_enableInDevelopmentBuild)
		{
			return false;
		}
		if (_dialog == null) 
		{
			return false;
		}

		var minVersion = PlayerSingleton.Get<RuntimeConfiguration>().GetValue(MIN_REQUIRED_VERSION_KEY, null);
		if (minVersion == null)
		{
			if (_log)
			Debug.Log("[Forced Update] Current version: " + CurrentBundleVersion.version + "; Min version: none; Update required: false");
			return false;
		}
		else
		{
			// A negative result means the current version is older, e.g. "1.2" against "1.2.1".
			var requireUpdate = CompareVersions(CurrentBundleVersion.version, minVersion) < 0;

			if (_log)
			Debug.Log("[Forced Update] Current version: " + CurrentBundleVersion.version + "; Min version: " + minVersion + "; Update required: " + requireUpdate);
			return requireUpdate;
		}
	}

	public override void Show()
	{
		var dialog = GameObjectUtils.InstantiateChild<Dialog>(_dialog, gameObject);
		dialog.DialogClosed += OnDialogClosed;
	}

	// Returns 0 when equal, < 0 when left is less than right, and > 0 when left is greater than right
	public static int CompareVersions(string left, string right)
	{
		int[] leftParts = ParseVersion(left);
		int[] rightParts = ParseVersion(right);

		// The shorter array is padded with zeros, so "1.2" equals "1.2.0"; parts compare as
		// numbers, so 1.10 is greater than 1.9.
		for (int index = 0; index < Math.Max(leftParts.Length, rightParts.Length); index++)
		{
			var leftPart = index < leftParts.Length ? leftParts[index] : 0;
			var rightPart = index < rightParts.Length ? rightParts[index] : 0;

			if (leftPart != rightPart) { return leftPart.CompareTo(rightPart); }
		}

		return 0;
	}

	public static int[] ParseVersion(string version)
	{
		// remove any non-numeric character except for period
		version = Regex.Replace(version, "[^0-9.]", string.Empty);

		var parts = version.Split('.');
		// int.Parse throws on an empty part, such as one produced by "1..2" or by input with no
		// digits.
		return parts.Select(x => int.Parse(x)).ToArray();
	}

	private void OnDialogClosed()
	{
		DispatchComplete();
	}
}
