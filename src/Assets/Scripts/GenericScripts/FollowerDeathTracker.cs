/*
 * Counts reported follower deaths by cause, skipping causes the history cannot record;
 * CheckMostPerformed writes the most common cause as a history event when its count is positive
 * and reaches the chronicler's minimum, then resets the counts.
 */
using System;
using HistoryEvents;
using ProtoBuf;

/// <summary>
/// Counts what followers die of; the chronicler writes down the most common cause every few periods.
/// </summary>
[Serializable, ProtoContract]
public class FollowerDeathTracker {

	private static FollowerDeathTracker instance;

	[NonSerialized]
	public ChroniclerValues values;

	[ProtoMember(1, OverwriteList = true)]
	private int[] counts = new int[(int)CauseOfDeath.Count];

	public FollowerDeathTracker(){
		instance = this;
	}

	public static void RegisterDeath(CauseOfDeath cause){
		if(instance != null && HistoryManager.IsFollowerDeathSupported(cause)){
			instance.counts[(int)cause]++;
		}
	}

	public void CheckMostPerformed(){
		int most = 0;
		for(int i = 1; i < counts.Length; i++){
			if(counts[i] > counts[most]){
				most = i;
			}
		}

		// The positive check keeps a zero minimum from recording an empty tally.
		if(counts[most] > 0 && counts[most] >= values.followerDeathMinimumCount){
			HistoryManager.AttemptAddHistoryEvent(new HistoryEventInt(EventType.FollowerDeath, most));
		}

		Array.Clear(counts, 0, counts.Length);
	}
}
