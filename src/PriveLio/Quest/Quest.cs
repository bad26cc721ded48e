/*
 * Base class for quests whose progress is stored in PlayerPrefs as an integer under a prefix plus
 * ID, defaulting to ING when nothing is saved. The State setter accepts only a higher numeric
 * value, saves it and raises OnChangeState.
 */
using UnityEngine;

namespace PriveLio.Quest
{
	public abstract class Quest : MonoBehaviour
	{
		public const string SAVE_KEY_PREFIX = "BM_QUEST_";
		public abstract int GroupIndex { get; }
		public abstract int Index { get; }
		public abstract string Title { get; }
		public abstract string Description { get; }
		public abstract string RewardItemName { get; }
		public abstract int RewardCount { get; }

		public abstract string ID { get; }
		public string Key { get { return SAVE_KEY_PREFIX + ID; } }

		public STATE State
		{
			get
			{
				return (STATE)PlayerPrefs.GetInt(Key, (int)STATE.ING);
			}
			set
			{
				if ((int)value <= (int)State) return;

				PlayerPrefs.SetInt(Key, (int)value);
				PlayerPrefs.Save();

				if (OnChangeState != null) {
					OnChangeState(this, value);
				}
			}
		}

		public event System.Action<Quest, STATE> OnChangeState;
		protected virtual bool IsAchieved { get { return false; } }

		public abstract void BeginTracking();
		public abstract void EndTracking();

		void OnEnable()
		{
			// Writes ACHIEVED straight to PlayerPrefs, so the setter is bypassed and no event
			// fires, before registering. The manager then sees a state other than ING and skips
			// BeginTracking.
			if (State == STATE.ING && IsAchieved) {
				PlayerPrefs.SetInt(Key, (int)STATE.ACHIEVED);
				PlayerPrefs.Save();
			}
			QuestManager.Register(this);
		}
	}
}
