using UnityEngine;

/// <summary>
/// Everything one card match pays. Each part is null when it did not happen. The totals use the
/// same rounding as the feedback and the round stats.
/// </summary>
public class MatchWinnings
{
    public LineClearInGameFeedbackData lines;
    public SingleMatchInGameFeedbackData singleMatch;
    public PatternInGameFeedbackData pattern;
    public FullCardInGameFeedbackData fullCard;
    public WinInGameFeedbackData win;

    /// <summary>
    /// Line clears replace the single match amount, so only one of them pays; each is rounded up
    /// after its multiplier.
    /// </summary>
    private int MatchCoins
    {
        get
        {
            if (lines != null)
            {
                return (int)Mathf.Ceil(lines.amount * lines.Multiplier);
            }
            if (singleMatch != null)
            {
                return (int)Mathf.Ceil(singleMatch.Coins * singleMatch.Multiplier);
            }
            return 0;
        }
    }

    public int PatternCoins
    {
        get { return pattern != null ? pattern.Amount : 0; }
    }

    public int FullCardCoins
    {
        get { return fullCard != null ? fullCard.Amount : 0; }
    }

    /// <summary>
    /// The unused-spin award: every spin left at the win pays UnusedSpinAmount, as WinFeedback
    /// shows it.
    /// </summary>
    public int WinCoins
    {
        get { return win != null ? win.UnusedSpins * win.UnusedSpinAmount : 0; }
    }

    public int TotalCoins
    {
        get { return MatchCoins + PatternCoins + FullCardCoins + WinCoins; }
    }
}
