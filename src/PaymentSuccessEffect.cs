/*
 * Shows static celebration objects when the dialog opens. On button click it hides them and
 * launches coin doobers toward the scene's coin receiver, and together the doobers carry the
 * stored coin amount.
 */
using UnityEngine;

public class PaymentSuccessEffect : ButtonResponder
{
	public Dialog Dialog;
	public GameObject[] StaticObjects;
	public DooberLauncher[] DooberLaunchers;
	public float AutoCollectDelay = 0.1f;
	private int coinAmount;

	private void Start()
	{
		if (Dialog != null)
		{
			Dialog.DialogOpened += OnSuccessDialogOpened;
		}
	}

	private void OnDestroy()
	{
		if (Dialog != null)
		{
			Dialog.DialogOpened -= OnSuccessDialogOpened;
		}
	}

	private void OnSuccessDialogOpened()
	{
		foreach (var staticObject in StaticObjects)
		{
			staticObject.SetActive(true);
		}
	}

	public void SetCoinAmount(int amount)
	{
		coinAmount = amount;
	}

	protected override void OnButtonClick()
	{
		foreach (var staticObject in StaticObjects)
		{
			staticObject.SetActive(false);
		}
		var maxNumDoobers = 1;
		var totalNumDoobers = DooberLaunchers.Length * maxNumDoobers;
		// With one doober per launcher, 1000 coins over 3 launchers gives 333 each; the 1 left
		// over goes to the first doober, so the total stays 1000.
		var leftOverAmount = coinAmount % totalNumDoobers;
		var amountPerDoober = coinAmount / totalNumDoobers;
		var addLeftOverToFirst = true;
		foreach (var dooberLauncher in DooberLaunchers)
		{
			var doobers = dooberLauncher.LaunchDoobers(DooberMagazineMapping.DooberType.Coin, maxNumDoobers, GlobalCoinReceiver.FindInScene());
			foreach (var dooberBehaviour in GameObjectUtils.ComponentsIn<CoinDooberBehaviour>(doobers))
			{
				var dooberCoinAmount = amountPerDoober;
				if (addLeftOverToFirst)
				{
					dooberCoinAmount += leftOverAmount;
					addLeftOverToFirst = false;
				}
				dooberBehaviour.Initialize(dooberCoinAmount);
				// A negative AutoCollectDelay leaves each doober's lifetime unchanged; otherwise
				// the lifetime is capped at the delay.
				if (AutoCollectDelay >= 0)
				{
					dooberBehaviour.SecondsAlive = Mathf.Min(AutoCollectDelay, dooberBehaviour.SecondsAlive);
				}
			}
		}
	}
}
