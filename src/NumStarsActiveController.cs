/*
 * Activates its GameObject by comparing two player progress counts, total completed levels and
 * total rounds won, against inspector thresholds. It combines the two results with And or Or. It
 * subscribes to both progress change events at Start, evaluates once straight away, and
 * unsubscribes on destroy if the player singleton still exists.
 */
using UnityEngine;

public class NumStarsActiveController : MonoBehaviour
{
    public enum OperatorType
    {
        LessThan,
        LessThanOrEqual,
        Equal,
        NotEqual,
        GreaterThanOrEqual,
        GreaterThan,
    }
    public enum CombinatorType
    {
        And,
        Or,
    }

    public OperatorType NumStarsOperator;
    public int NumStars;
    public CombinatorType Combinator;
    public OperatorType NumWinsOperator;
    public int NumWins;

    private void Start()
    {
        PlayerSingleton.Get<PlayerProgression>().NumCompletedLevelsUpdated += OnNumCompletedLevelsUpdated;
        PlayerSingleton.Get<PlayerProgression>().NumTotalRoundsWonUpdated += OnNumTotalRoundsWonUpdated;

        this.UpdateState();
    }

    private void OnDestroy()
    {
        if (PlayerSingleton.Instance != null)
        {
            PlayerSingleton.Get<PlayerProgression>().NumCompletedLevelsUpdated -= OnNumCompletedLevelsUpdated;
            PlayerSingleton.Get<PlayerProgression>().NumTotalRoundsWonUpdated -= OnNumTotalRoundsWonUpdated;
        }
    }

    /// <summary>
    /// The handler arguments are ignored, and the state is recomputed from current progress.
    /// </summary>
    private void OnNumCompletedLevelsUpdated(string deckName, int newValue, int oldValue)
    {
        this.UpdateState();
    }
    private void OnNumTotalRoundsWonUpdated(int oldValue, int newValue)
    {
        this.UpdateState();
    }

    private void UpdateState()
    {
        var progress = PlayerSingleton.Get<PlayerProgression>();

        // The number of completed levels is what counts as stars here.
        int numStars = progress.GetTotalNumCompletedLevels();
        int numWins = progress.TotalRoundsWon;

        bool starCheck = Compare(numStars, NumStars, NumStarsOperator);
        bool winCheck = Compare(numWins, NumWins, NumWinsOperator);

        // For example, NumStars GreaterThanOrEqual 3, combined by Or with NumWins GreaterThan 10,
        // shows the object with 3 completed levels and 0 wins, because the star check alone
        // passes.
        if (Combinator == CombinatorType.And)
        {
            gameObject.SetActive(starCheck && winCheck);
        }
        else
        {
            gameObject.SetActive(starCheck || winCheck);
        }
    }

    private bool Compare(int lhs, int rhs, OperatorType op)
    {
        switch (op)
        {
            case OperatorType.LessThan:
                return lhs < rhs;
            case OperatorType.LessThanOrEqual:
                return lhs <= rhs;
            case OperatorType.Equal:
                return lhs == rhs;
            case OperatorType.NotEqual:
                return lhs != rhs;
            case OperatorType.GreaterThanOrEqual:
                return lhs >= rhs;
            case OperatorType.GreaterThan:
                return lhs > rhs;
            // An operator value outside the enum counts as passing.
            default:
                return true;
        }
    }
}
