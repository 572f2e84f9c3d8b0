/*
 * Base for startup message controllers: MotdMediator asks ShouldShow, calls Show, then waits for
 * Completed, which subclasses raise through DispatchComplete.
 */
using System;
using UnityEngine;

public abstract class MotdController : MonoBehaviour
{
	public abstract bool Exclusive { get; }

	public event EventHandler Completed = delegate { };

	public abstract bool ShouldShow();
	public abstract void Show();

	protected void DispatchComplete()
	{
		Completed(this, EventArgs.Empty);
	}
}
