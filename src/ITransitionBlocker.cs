/// <summary>
/// Holds a screen transition: BeginBlocking starts the work, and the transition waits until
/// FinishedBlocking is true.
/// </summary>
public interface ITransitionBlocker
{
	void BeginBlocking();

	bool FinishedBlocking { get; }
}
