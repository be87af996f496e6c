/*
 * Tallies reported follower tasks by history category and passes each task on to
 * OnFollowerActionPerformed; CheckMostPerformed records the top category if it reaches the
 * chronicler's minimum, then resets every count.
 */
using System;
using HistoryEvents;
using ProtoBuf;
using Skynet;

/// <summary>
/// Counts the tasks followers take on; the chronicler writes down the most performed one every few periods.
/// </summary>
[Serializable, ProtoContract]
public class FollowerActionTracker {

	public static FollowerActionTracker instance { get; private set; }

	[NonSerialized]
	public ChroniclerValues values;

	/// <summary>
	/// Starts as a no-op, so ActionPerformed can call it without a null check.
	/// </summary>
	public Action<Task> OnFollowerActionPerformed = a => {};

	[ProtoMember(1, OverwriteList = true)]
	private int[] counts = new int[Enum.GetValues(typeof(HistoryFollowerAction)).Length];

	public FollowerActionTracker(){
		instance = this;
	}

	public static void ActionPerformed(Task task){
		if(instance == null){
			return;
		}

		if(HistoryManager.IsFollowerActionSupported(task)){
			instance.counts[(int)HistoryManager.ConvertActionFromPotentialToHistory(task)]++;
		}

		instance.OnFollowerActionPerformed(task);
	}

	public void CheckMostPerformed(){
		int most = 0;
		// Only a strictly larger count takes over, so ties keep the lower index.
		for(int i = 1; i < counts.Length; i++){
			if(counts[i] > counts[most]){
				most = i;
			}
		}

		if(most != (int)HistoryFollowerAction.NoAction && counts[most] >= values.followerActivityMinimumCount){
			HistoryManager.AttemptAddHistoryEvent(new HistoryEventInt(EventType.FollowerActivity, most));
		}

		Array.Clear(counts, 0, counts.Length);
	}
}
