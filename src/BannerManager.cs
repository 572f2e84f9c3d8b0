/*
 * Keeps banners in a stack where only the top is meant to show: showing one hides the old top and
 * pushes the new one, and hiding the top pops it and shows the next. A banner deeper in the stack
 * is moved to the top, and a screen transition hides the top and empties the stack.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Maintains a stack of banners.
/// </summary>
public class BannerManager : MonoBehaviour
{
	/// <summary>
	/// The banner stack.
	/// </summary>
	private Stack<BannerController> _bannerStack = new Stack<BannerController>();
	
	public void ShowBanner(BannerController banner)
	{
		if (_bannerStack.Contains(banner))
		{
			if (_bannerStack.Peek() == banner)
			{
				// nothing to do here
				return;
			}

			RemoveBanner(banner);
		}

		if (_bannerStack.Count > 0)
		{
			_bannerStack.Peek().HideBanner();
		}

		banner.ShowBanner();
		_bannerStack.Push(banner);
	}
	
	public void HideBanner(BannerController banner)
	{
		if (_bannerStack.Count > 0 && _bannerStack.Peek() == banner)
		{
			_bannerStack.Pop().HideBanner();
		}
		else if (_bannerStack.Contains(banner))
		{
			RemoveBanner(banner);
		}
		
		if (_bannerStack.Count > 0)
		{
			_bannerStack.Peek().ShowBanner();
		}
	}
	
	public void HideTop()
	{
		if (_bannerStack.Count > 0 && _bannerStack.Peek() != null)
		{
			_bannerStack.Pop().HideBanner();
		}
		
		if (_bannerStack.Count > 0)
		{
			_bannerStack.Peek().ShowBanner();
		}
	}

	private void RemoveBanner(BannerController banner)
	{
		Stack<BannerController> temp = new Stack<BannerController>();

		// Moves banners above the target into temp, drops the target, then pushes them back in
		// their old order; if the target is absent, the stack ends as it was.
		while (_bannerStack.Count > 0 && _bannerStack.Peek() != banner)
		{
			temp.Push(_bannerStack.Pop());
		}

		if (_bannerStack.Count > 0)
		{
			_bannerStack.Pop();
		}

		while (temp.Count > 0)
		{
			_bannerStack.Push(temp.Pop());
		}
	}
	
	private void OnScreenTransitionOut()
	{
		if (_bannerStack.Count > 0)
		{
			_bannerStack.Peek().HideBanner();
		}
		
		_bannerStack.Clear();
	}
}
