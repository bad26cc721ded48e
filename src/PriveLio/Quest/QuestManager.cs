/*
 * Keeps the registered quests, reacts to their state changes and shows achievement banners one at
 * a time. Registering subscribes to a quest's OnChangeState and starts tracking while the quest is
 * ING. Reaching ACHIEVED stops tracking and queues a banner; reaching REWARDED pays the reward
 * through Wallet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PriveLio.Quest
{
	public class QuestManager : SingletonMonoBehaviour<QuestManager>
	{
		public static int AchievedCount
		{
			get
			{
				int totalAchievedCount = 0;
				for (int i = 0, count = Quests.Count; i < count; ++i)
				{
					// Counts only quests that are currently ACHIEVED, so rewarded quests are left
					// to RewardedCount.
					if (Quests[i].State == STATE.ACHIEVED)
						totalAchievedCount += 1;
				}
				return totalAchievedCount;
			}
		}

		public static int RewardedCount
		{
			get
			{
				int totalRewardedCount = 0;
				for (int i = 0, count = Quests.Count; i < count; ++i)
				{
					if (Quests[i].State == STATE.REWARDED)
						totalRewardedCount += 1;
				}
				return totalRewardedCount;
			}
		}

		/// <summary>
		/// Supplies the banner coroutine for one quest; the manager waits for it to finish before
		/// showing the next quest.
		/// </summary>
		public static System.Func<Quest, IEnumerator> OnAchievedQuest;
		[HideInInspector]
		public GameObject questObj;

		public static List<Quest> Quests { get { return Instance.quests; } }
		private List<Quest> quests = new List<Quest>();
		private bool isDisplayingBanner = false;
		private Queue displayQueue = new Queue();

		public static void Register(Quest quest)
		{
			Instance._Register(quest);
		}

		public static void Unregister(Quest quest)
		{
			Instance._Unregister(quest);
		}

		public static Quest GetQuestWithID(string id)
		{
			return Instance._GetQuestWithID(id);
		}

		public void _Register(Quest quest)
		{
			// A duplicate registration is ignored, so the handler is never subscribed twice.
			if (quests.Contains(quest))
				return;

			quest.OnChangeState += OnChangeState;
			if (quest.State == STATE.ING)
				quest.BeginTracking();

			quests.Add(quest);
		}

		public void _Unregister(Quest quest)
		{
			if (!quests.Contains(quest))
				return;

			quest.OnChangeState -= OnChangeState;
			if (quest.State == STATE.ING)
				quest.EndTracking();

			quests.Remove(quest);
		}

		public void ResetQuest()
		{
			if (questObj != null)
			{
				DestroyImmediate(questObj);
			}
			questObj = new GameObject("Quest");
			questObj.transform.parent = this.transform;
		}

		void OnChangeState(Quest quest, STATE state)
		{
			if (state == STATE.ACHIEVED)
			{
				quest.EndTracking();
				ShowNotificationBanner(quest);
			}

			if (state == STATE.REWARDED)
			{
				GainRewardItem(quest);
			}
		}

		Quest _GetQuestWithID(string id)
		{
			// Returns the first quest with a matching ID, or null when none matches.
			return quests.Find(a => a.ID.Equals(id));
		}

		void ShowNotificationBanner(Quest quest)
		{
			displayQueue.Enqueue(quest);
			// The flag keeps a single display coroutine running; quests queued while it runs are
			// picked up by its loop.
			if (!isDisplayingBanner)
			{
				StartCoroutine(coShowNotificationBanner());
			}
		}

		IEnumerator coShowNotificationBanner()
		{
			isDisplayingBanner = true;
			while (displayQueue.Count > 0)
			{
				var quest = displayQueue.Dequeue() as Quest;

				// Without a banner handler, the quest is still dequeued, so it passes without any
				// display.
				if (OnAchievedQuest != null)
				{
					yield return StartCoroutine(OnAchievedQuest(quest));
				}
			}
			isDisplayingBanner = false;
		}

		void GainRewardItem(Quest quest)
		{
			Wallet.Gain(quest.RewardItemName, quest.RewardCount);
		}
	}
}
