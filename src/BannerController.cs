using System;
using UnityEngine;

/// <summary>
/// Serves as a base class for all types of banners. Should be compatible with many different animation systems.
/// Subclasses can add on Enter/Exit parameters, allow binding to delegates to respond to user input, etc.
/// </summary>
public class BannerController : MonoBehaviour
{
	/// <summary>
	/// Empty default handlers let the dispatch methods invoke without a null check.
	/// </summary>
	public event Action PrimaryCompleted = () => { };
	public event Action SecondaryCompleted = () => { };

	public bool IsShowing { get; private set; }

	public virtual void ShowBanner()
	{
		// Repeated calls are ignored, so Show and Hide messages go out once per state change.
		if (!IsShowing)
		{
			this.IsShowing = true;

			// Animation components respond through a Show or Hide method; none is required.
			SendMessage("Show", SendMessageOptions.DontRequireReceiver);
		}
	}

	public virtual void HideBanner()
	{
		if (IsShowing)
		{
			this.IsShowing = false;

			SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
		}
	}

	protected void DispatchPrimaryCompleted()
	{
		PrimaryCompleted();
	}

	protected void DispatchSecondaryCompleted()
	{
		SecondaryCompleted();
	}
}
