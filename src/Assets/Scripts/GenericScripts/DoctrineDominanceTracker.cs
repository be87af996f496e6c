using System;
using HistoryEvents;
using ProtoBuf;

/// <summary>
/// Adds up how long cities held each doctrine; at each new cycle the chronicler writes down the doctrine that
/// dominated the cycle.
/// </summary>
[Serializable, ProtoContract]
public class DoctrineDominanceTracker {

	private static DoctrineDominanceTracker instance;

	[NonSerialized]
	public ChroniclerValues values;

	[ProtoMember(1, OverwriteList = true)]
	private float[] doctrineTimes = new float[(int)DoctrineType.Count];

	public DoctrineDominanceTracker(){
		instance = this;
	}

	public static void RegisterDoctrineTime(DoctrineType doctrine, float time){
		if(instance != null && doctrine < DoctrineType.Count){
			instance.doctrineTimes[(int)doctrine] += time;
		}
	}

	public void CheckDominance(){
		foreach(City city in Map.current.cities){
			city.cProps.doctrine.RegisterTimeForDominance();
		}

		int dominant = 0;
		for(int i = 1; i < doctrineTimes.Length; i++){
			if(doctrineTimes[i] > doctrineTimes[dominant]){
				dominant = i;
			}
		}

		if(doctrineTimes[dominant] > 0){
			HistoryManager.AttemptAddHistoryEvent(new HistoryEventInt(EventType.DoctrineDominance, dominant));
		}

		Array.Clear(doctrineTimes, 0, doctrineTimes.Length);
	}
}
