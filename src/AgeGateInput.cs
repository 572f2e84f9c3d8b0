using System;
using System.Collections;
using UnityEngine;
#if FEAT_FB
using ZenteNix.Facebook.Tracking;
#endif

public class AgeGateInput : MonoBehaviour 
{
	public class AgeGateInputConfirmedEventArgs : EventArgs
	{
		public int Age { get; set; }
	}

	public event EventHandler InputConfirmed = delegate { };
	public event EventHandler KeyboardOpened = delegate { };
	public event EventHandler KeyboardClosed = delegate { };

	public TextFormatter Text;
	public Button TextButton;
	public Button ConfirmButton;
	public GameObject DisabledConfirmButton;

	private int age;

	public void Reset()
	{
		age = -1;
		Text.SetTextByParams("0");
		ConfirmEnabled = false;
	}

	private bool ConfirmEnabled
	{
		set
		{
			DisabledConfirmButton.SetActive(!value);
			ConfirmButton.gameObject.SetActive(value);
		}
	}

	void Awake()
	{
		ConfirmEnabled = false;

		TextButton.ButtonClicked += OnTextButtonClicked;
		ConfirmButton.ButtonClicked += OnConfirmButtonClicked;
	}

	private void OnTextButtonClicked()
	{
		if (TouchScreenKeyboard.isSupported && !TouchScreenKeyboard.visible)
		{
			ConfirmEnabled = false;
			StartCoroutine(GetInput());
		}
		// HACK for desktop (no mobile keyboard)
		else if (!TouchScreenKeyboard.isSupported)
		{
			age++;
			Text.SetTextByParams(age);
			ConfirmEnabled = true;
		}
	}

	private void OnConfirmButtonClicked()
	{
		InputConfirmed(this, new AgeGateInputConfirmedEventArgs()
		{
			Age = age
		});
	}

	private IEnumerator GetInput()
	{
		var keyboard = TouchScreenKeyboard.Open("", TouchScreenKeyboardType.NumberPad, false);
		var lastText = string.Empty;

		KeyboardOpened(this, EventArgs.Empty);

		while (!keyboard.done && !keyboard.wasCanceled)
		{
			lastText = keyboard.text.Substring(Math.Max(0, keyboard.text.Length - 3));
			Text.SetTextByParams(lastText);
			yield return 0;
		}

		KeyboardClosed(this, EventArgs.Empty);

		if (!keyboard.wasCanceled && !string.IsNullOrEmpty(lastText) && int.TryParse(lastText, out age))
		{
			ConfirmEnabled = true;
		}
		else
		{
			Text.SetTextByParams(string.Empty);
			ConfirmEnabled = false;
		}
	}
}
