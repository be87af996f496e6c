/*
 * Holds the saved statistics values and nothing else; Unity and protobuf-net can both serialise
 * it. The ProtoMember numbers identify fields in saved data, so changing or reusing a number
 * breaks older saves. Tag 15 is skipped, and the tags run from 14 straight to 16.
 */
using System;
using ProtoBuf;
using UnityEngine;

[Serializable, ProtoContract]
public class StatisticsData
{
	[ProtoMember(1)] public float minutesPlayed;
	[ProtoMember(2)] public float faithMedian;
	[ProtoMember(3)] public int commandmentCount;
	[ProtoMember(4)] public int monumentCount;
	[ProtoMember(5)] public int blessingCount;
	[ProtoMember(6)] public int condemnationCount;
	[ProtoMember(7)] public int warCount;
	[ProtoMember(8)] public int allianceCount;
	[ProtoMember(9)] public int adviceFollowedCount;
	[ProtoMember(10)] public int followerRenamedCount;
	[ProtoMember(11)] public int cityRenamedCount;
	[ProtoMember(12)] public string lastFollowerName;
	[ProtoMember(13)] public string lastCityName;
	[ProtoMember(14)] public CauseOfDeath lastCauseOfDeath;
	[ProtoMember(16)] public Tile.Type startLocation;
	[ProtoMember(17)] public int totalFollowerCount;
	[ProtoMember(18)] public int totalCityCount;
	[ProtoMember(19)] public int cycleCount;
}
