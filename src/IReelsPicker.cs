/// <summary>
/// Chooses the ranks of the next spin's reels. ReelManager asks each picker whether it applies
/// to this spin and lets the one it settles on pick.
/// </summary>
public interface IReelsPicker
{
    bool ShouldUse(ReelSelectionParams selectionParams);

    CardRank[] Pick(ReelSelectionParams selectionParams);
}
