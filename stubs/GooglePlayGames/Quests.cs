// Stand-in for Google Play Games quests: one claimable quest when a test or the host sets PlayGamesPlatform.ClaimableQuestReward; the quest UI claims it at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames.BasicApi.Quests
{
	public interface IQuest
	{
		string Id { get; }
	}

	public interface IQuestMilestone
	{
		byte[] CompletionRewardData { get; }
	}

	public enum QuestUiResult
	{
		UserRequestsQuestAcceptance,
		UserRequestsMilestoneClaiming,
		UserCanceled
	}

	public enum QuestAcceptStatus
	{
		Success
	}

	public enum QuestClaimMilestoneStatus
	{
		Success
	}

	[Flags]
	public enum QuestFetchFlags
	{
		Open = 1,
		CompletedNotClaimed = 2
	}

	public interface IQuestsClient
	{
		void ShowAllQuestsUI(Action<QuestUiResult, IQuest, IQuestMilestone> callback);
		void Accept(IQuest quest, Action<QuestAcceptStatus, IQuest> callback);
		void ClaimMilestone(IQuestMilestone milestone, Action<QuestClaimMilestoneStatus, IQuest, IQuestMilestone> callback);
		void FetchMatchingState(DataSource source, QuestFetchFlags flags, Action<ResponseStatus, List<IQuest>> callback);
	}

	internal class StandInQuest : IQuest, IQuestMilestone
	{
		public StandInQuest(byte[] rewardData)
		{
			CompletionRewardData = rewardData;
		}

		public string Id
		{
			get { return "standin-quest"; }
		}

		public byte[] CompletionRewardData { get; private set; }
	}

	internal class QuestsClient : IQuestsClient
	{
		/// <summary>
		/// With a claimable quest the player claims its milestone; with none the player closes the UI.
		/// </summary>
		public void ShowAllQuestsUI(Action<QuestUiResult, IQuest, IQuestMilestone> callback)
		{
			byte[] reward = PlayGamesPlatform.ClaimableQuestReward;
			if (reward == null)
			{
				Debug.Log("Play Games stand-in: quests UI shown, nothing to claim");
				callback(QuestUiResult.UserCanceled, null, null);
				return;
			}

			var quest = new StandInQuest(reward);
			Debug.Log("Play Games stand-in: quests UI shown, player claims the completed quest");
			callback(QuestUiResult.UserRequestsMilestoneClaiming, quest, quest);
		}

		public void Accept(IQuest quest, Action<QuestAcceptStatus, IQuest> callback)
		{
			// Acceptance always succeeds at once in this stub; the real client asks the service,
			// which can fail.
			callback(QuestAcceptStatus.Success, quest);
		}

		public void ClaimMilestone(IQuestMilestone milestone, Action<QuestClaimMilestoneStatus, IQuest, IQuestMilestone> callback)
		{
			PlayGamesPlatform.ClaimableQuestReward = null;
			Debug.Log("Play Games stand-in: quest milestone claimed");
			callback(QuestClaimMilestoneStatus.Success, milestone as IQuest, milestone);
		}

		public void FetchMatchingState(DataSource source, QuestFetchFlags flags, Action<ResponseStatus, List<IQuest>> callback)
		{
			var quests = new List<IQuest>();
			// The data source is ignored and open quests are never listed; only the one completed
			// quest appears, when a reward is set and CompletedNotClaimed is asked for.
			if (PlayGamesPlatform.ClaimableQuestReward != null && (flags & QuestFetchFlags.CompletedNotClaimed) != 0)
			{
				quests.Add(new StandInQuest(PlayGamesPlatform.ClaimableQuestReward));
			}
			callback(ResponseStatus.Success, quests);
		}
	}
}
