/*
 * Shows its items one after another on a tracked coroutine in the persistent container, waiting
 * for each to report Complete. Every item except the last is hidden as soon as it completes. The
 * last one stays visible as lastItem until HideFeedback hides it. The queue blocks spins while the
 * active item or any waiting item does.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InGameFeedbackQueue : IFeedback {
	
	private Queue<IFeedback> queue = new Queue<IFeedback>();
	private IFeedback activeItem;
	private IFeedback lastItem;
	
	public bool Complete { get; set; }
	
	public bool BlocksSpin {
		get {
			if(activeItem != null && activeItem.BlocksSpin) {
				return true;
			}
			
			foreach(IFeedback item in queue) {
				if(item.BlocksSpin) {
					return true;
				}
			}
			return false;
		}
	}
	
	public void Add(IFeedback feedback) {
		queue.Enqueue(feedback);
	}
	
	public void ShowFeedback() {
		Complete = false;
		TrackedCoroutine co = PersistentCoroutineContainer.Instance.Container.CreateTrackedCoroutine(new TrackedCoroutine.Coroutine(WaitForFeedback), this);
		co.Run();
	}
	
	public void HideFeedback(bool immediate = false) {
		if(lastItem != null) {
			lastItem.HideFeedback();
			lastItem = null;
		}
	}
	
	public IFeedback Clone() {
		// The clone gets the active and still-queued items but not lastItem, and items already
		// shown are no longer in the queue.
		InGameFeedbackQueue clone = new InGameFeedbackQueue();
		clone.Complete = this.Complete;
		if(activeItem != null) {
			clone.activeItem = activeItem.Clone();
		}
		foreach(IFeedback item in queue) {
			clone.Add(item.Clone());
		}
		return clone;
	}
	
	private IEnumerator WaitForFeedback() {
		
		while(queue.Count > 0) {
			// Items are dequeued as they are shown. Showing the queue again after it has drained
			// sets Complete on the first step without showing anything.
			activeItem = queue.Dequeue();
			activeItem.ShowFeedback();
			while(!activeItem.Complete) {
				yield return null;
			}
			
			if(queue.Count > 0) {
				activeItem.HideFeedback();
			} else {
				lastItem = activeItem;
			}		
		}
		
		// end of the while loop indicates complete
		activeItem = null;
		Complete = true;
	}
}
