/*
 * Abstract Unity component whose subclasses implement Initialize and raise Initialized through
 * DispatchInitialized.
 */
using UnityEngine;
using System;

public abstract class MediationNetwork:MonoBehaviour
{
	public abstract void Initialize();
    /// <summary>
    /// The empty default handler means Initialized can be invoked without a null check.
    /// </summary>
    public event EventHandler Initialized = delegate { };
 
    protected void DispatchInitialized(object sender, EventArgs e)
    {
        Initialized(sender, e);
    }
}
