/*
 * Declares what a swipable card exposes to its caller: lock state, main button, focus level,
 * palette colors, cost, locked index and pending awards.
 */
using UnityEngine;
using UnityEngine.UI;

public interface ISwipableCard
{
	bool Unlocked { get; }

	Button MainButton { get; }

	bool HasPendingAwards();

	void SetFocusAmount(float amount);

	Color GetColor(ColorPalette.ColorType colorType);

	void UpdateCost(int swipableIndex);

	void UpdateLockedIndex(int lockedIndex);

	/// <summary>
	/// Returns an IEnumerator, so a caller can run it as a Unity coroutine.
	/// </summary>
	System.Collections.IEnumerator ShowPendingAwards(int index);
}
