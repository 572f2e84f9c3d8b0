/*
 * Shows all its items at the same moment and, checking once per frame, becomes Complete when every
 * item is complete (the default) or when any one is. Items stay in the list, so Clone and
 * HideFeedback still reach all of them, and HideFeedback passes its immediate flag down. The set
 * blocks spins while any item does.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InGameFeedbackSet : IFeedback {
	
	public enum CompletionRequirement
	{
		WaitForAll,
		WaitForOne
	};
	
	private List<IFeedback> items = new List<IFeedback>();
	
	public bool Complete { get; set; }
	public bool BlocksSpin {
		get {
			foreach(IFeedback item in items) {
				if(item.BlocksSpin) {
					return true;
				}
			}
			return false;
		}
	}
	public CompletionRequirement Requirement { get; set; }
	
	public InGameFeedbackSet() {
		this.Requirement = CompletionRequirement.WaitForAll;
	}
	
	public void Add(IFeedback feedback) {
		items.Add(feedback);
	}
	
	public void ShowFeedback() {
		TrackedCoroutine co = PersistentCoroutineContainer.Instance.Container.CreateTrackedCoroutine(new TrackedCoroutine.Coroutine(WaitForFeedback), this);
		co.Run();
	}
	
	public void HideFeedback(bool immediate = false) {
		foreach(IFeedback item in items) {
			item.HideFeedback(immediate);
		}
	}
	
	public IFeedback Clone() {
		InGameFeedbackSet clone = new InGameFeedbackSet();
		clone.Complete = this.Complete;
		clone.Requirement = this.Requirement;
		foreach(IFeedback item in items) {
			clone.Add(item.Clone());
		}
		return clone;
	}
	
	private IEnumerator WaitForFeedback() {
		foreach(IFeedback item in items) {
			item.ShowFeedback();
		}
		bool completionCriteriaMet = true;
		do {
			// Yielding before the first check means completion comes at least one frame after
			// ShowFeedback. With no items, WaitForAll completes after that frame, but WaitForOne
			// never meets its condition.
			yield return null;
			if(Requirement == CompletionRequirement.WaitForAll) {
				completionCriteriaMet = true;
				foreach(IFeedback item in items) {
					if(!item.Complete) {
						completionCriteriaMet = false;
						break;
					}
				}
			} else {
				completionCriteriaMet = false;
				foreach(IFeedback item in items) {
					if(item.Complete) {
						completionCriteriaMet = true;
						break;
					}
				}
			}
		} while(!completionCriteriaMet);
		Complete = true;
	}
}
