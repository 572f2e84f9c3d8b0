/*
 * Shows joker-bonus text from a localized format string, not centered on the cards, and plays the
 * poker-hand haptic effect.
 */
using System.Linq;

using ZenteNix.Haptics;
using ZenteNix.Localization;

public class JokerBonusFeedback : TextAndScoreFeedback {

    public string LocalizationKey;

	protected override string GetPreFormattedTypeText() {
        TextAndScoreInGameFeedbackData data = Data as TextAndScoreInGameFeedbackData;
        // The card count fills the format's first placeholder, and data of any other type yields
        // an empty string.
        return data != null
            ? string.Format(LocalizationManager.Instance.GetString(LocalizationKey), data.Cards.Count()).ToUpper()
            : string.Empty;
	}
    
    protected override bool ShouldCenterOnCards() {
        return false;
    }

	protected override void PlayHaptics()
	{
		HapticsManager.Instance.PlayEffect("poker-hand", -1f);
	}

}
