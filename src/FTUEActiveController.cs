/*
 * Shows or hides its GameObject from the state of one FTUE step, rechecking on every
 * CompletedStepsChanged event and once at Start.
 */
using UnityEngine;

public class FTUEActiveController : MonoBehaviour
{
	public FTUEStep Step;
	public bool InactiveWhenComplete;

    public bool ActiveWhenReady;

	private FTUE FTUE { get { return PlayerSingleton.Instance.GetComponent<FTUE>(); } }

	public void Start()
	{
		FTUE.CompletedStepsChanged += OnCompletedStepsChanged;

        this.OnCompletedStepsChanged();
	}

	private void OnDestroy()
	{
		if (PlayerSingleton.Instance != null)
		{
			FTUE.CompletedStepsChanged -= OnCompletedStepsChanged;
		}
	}

	private void OnCompletedStepsChanged()
	{
        bool isComplete = FTUE.StepIsComplete(Step);
        bool isReady = FTUE.StepIsReady(Step);

        // Hiding when complete takes priority over showing when ready; otherwise the object is
        // active exactly when the step is complete. For example, a step that is ready but not
        // complete stays hidden when ActiveWhenReady is off.
        if (isComplete && InactiveWhenComplete)
        {
            gameObject.SetActive(false);
        }
        else if (isReady && this.ActiveWhenReady)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(isComplete);
        }
	}
}
