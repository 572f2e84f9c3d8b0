/*
 * Shows the poker-hand name, looked up by appending the hand type to BaseLocalizationKey and
 * uppercased, without centering on the cards, and plays the poker-hand haptic effect.
 */
using ZenteNix.Haptics;
using ZenteNix.Localization;

public class PokerHandFeedback : TextAndScoreFeedback {

    public string BaseLocalizationKey;

    protected override bool ShouldCenterOnCards() {
        return false;
    }

    protected override string GetPreFormattedTypeText() {
        PokerHandInGameFeedbackData data = Data as PokerHandInGameFeedbackData;
        return data != null
            ? LocalizationManager.Instance.GetString(BaseLocalizationKey + data.PokerData.Type).ToUpper()
            : string.Empty;
    }

	protected override void PlayHaptics()
	{
		HapticsManager.Instance.PlayEffect("poker-hand", -1f);
	}
}
