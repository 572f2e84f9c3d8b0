using System;

/// <summary>
/// One step of the lobby's sequence after awards; the next starts once this one raises
/// PostGameAwardStepComplete.
/// </summary>
public interface IPostGameAwardStep
{
	void BeginPostGameAwardStep(bool hadAwards);

	event EventHandler PostGameAwardStepComplete;
}
