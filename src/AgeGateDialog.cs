using System;
using System.Collections;
using UnityEngine;
#if FEAT_FB
using ZenteNix.Facebook.Tracking;
#endif

public class AgeGateDialog : Dialog
{
	public class InputFinishedEventArgs : EventArgs
	{
		public int Age { get; set; }
	}

	public event EventHandler InputFinished = delegate { };
	public AgeGateInput AgeInput;
	public GameObject Attempt1;
	public GameObject Attempt2;
	public GameObject Unlocked;
	public GameObject Locked;

	public void Retry()
	{
		Attempt1.SetActive(false);
		Attempt2.SetActive(true);
		AgeInput.Reset();
	}

	public void LockOut(DateTime unlockTime)
	{
		Unlocked.SetActive(false);
		Locked.SetActive(true);
		StartCoroutine(WaitForLockOut(unlockTime));
	}

	void Awake()
	{
		AgeInput.InputConfirmed += OnInputConfirmed;
	}

	private void OnInputConfirmed(object sender, EventArgs e)
	{
		var args = e as AgeGateInput.AgeGateInputConfirmedEventArgs;
		if (args != null)
		{
			InputFinished(this, new InputFinishedEventArgs()
			{
				Age = args.Age
			});
		}
	}

	private IEnumerator WaitForLockOut(DateTime unlockTime)
	{
		while (DateTime.UtcNow <= unlockTime)
		{
			yield return new WaitForSeconds(1);
		}

		AgeInput.Reset();

		Locked.SetActive(false);
		Unlocked.SetActive(true);
		Attempt2.SetActive(false);
		Attempt1.SetActive(true);
	}
}
