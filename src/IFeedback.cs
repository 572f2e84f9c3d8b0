/// <summary>
/// One piece of in-game feedback: shown, polled until Complete, hidden, and cloned for repeats.
/// </summary>
public interface IFeedback
{
    bool Complete { get; }

    bool BlocksSpin { get; }

    void ShowFeedback();

    void HideFeedback(bool immediate = false);

    IFeedback Clone();
}
