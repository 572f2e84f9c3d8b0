/*
 * Counts a placement event with SwrveManager when the lobby runs its post-game steps, then reports
 * the step complete one frame later. It registers with the card collection in Start and
 * unregisters in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class LobbySwrvePlacement : MonoBehaviour, IPostGameAwardStep
{
	public event EventHandler PostGameAwardStepComplete = delegate{};
	
	public SwipableCardCollection CardCollection;
		
	public void BeginPostGameAwardStep(bool hadAwards)
	{
		// Awards mean a success. Otherwise, if the last session entry played a round it is a
		// failure, else a launch. Launch is counted unconditionally; the between-round events only
		// when ShouldLogPlacement.
		if (hadAwards)
		{
			if (ShouldLogPlacement())
				SwrveManager.Count("Between_Rounds_Success", null);
		}
		else
		{
			List<PlayerStatistics.SessionActions> actions = PlayerSingleton.Get<PlayerStatistics>().ActionsBySession;
			if ((actions.Count > 0) && actions[actions.Count - 1].PlayedRound)
			{
				if (ShouldLogPlacement())
					SwrveManager.Count("Between_Rounds_Fail", null);
			}
			else
			{
				SwrveManager.Count("Launch", null);
			}
		}
		
		StartCoroutine(DelayedStepComplete());
	}
	
	private IEnumerator DelayedStepComplete()
	{
    	// Completion is raised a frame later, not inside BeginPostGameAwardStep.
    	yield return 0;
		PostGameAwardStepComplete(this, EventArgs.Empty);
	}
	
    void Start()
	{
        if(CardCollection != null)
		{
			CardCollection.RegisterPostGameAwardStep(this);
		}
    }

	void OnDestroy()
	{
        if(CardCollection != null)
		{
			CardCollection.UnregisterPostGameAwardStep(this);
		}
	}
    
    /// <summary>
    /// Requires more than one completed level in total and no interstitial due.
    /// </summary>
    bool ShouldLogPlacement() {
        return (PlayerSingleton.Get<PlayerProgression>().GetTotalNumCompletedLevels() > 1) 
                && ! AdMobController.Instance.ShouldDisplayInterstitial(false);
    }
}
