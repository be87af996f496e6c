/*
 * Holds the word tree's saved progress counters and follower caches, stored as
 * WordTreeDiscovery.data, with no logic of its own. Each field is identified in the save by its
 * ProtoMember number, not its name or position. Numbers must therefore stay unique and unchanged
 * for existing saves to keep loading.
 */
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using Skynet;
using System.Runtime.CompilerServices;
using Logs;
using Smooth.Algebraics;
using ProtoBuf;
using QuestTree;
using Smooth.Collections;
using Smooth.Pools;

[ProtoContract]
public class WordTreeData {

	[ProtoMember(1)]
	public int allianceFormedCount;
	[ProtoMember(27)]
	public int antelopeHuntOstrichCount;
	[ProtoMember(2)]
	public int coastHarbourCount;
	[ProtoMember(3)]
	public int deathDeadFollowersCount;
	[ProtoMember(4)]
	public int farmExpertiseLevel;
	[ProtoMember(5)]
	public int fishCityHasHarbour;
	[ProtoMember(33)]
	public int gemsExpertiseLevel;
	[ProtoMember(34)]
	public int goldExpertiseLevel;
	[ProtoMember(7)]
	public int happyFollowersCount;
	/// <summary>
	/// AsReference writes followers as references, so cached entries resolve to the same Follower
	/// objects found elsewhere in the save rather than to copies.
	/// </summary>
	[ProtoMember(30, AsReference = true)]
	public HashSet<Follower> happyFollowersCache;
	[ProtoMember(8)]
	public int hippoCycles;
	[ProtoMember(9)]
	public int hippoFollowersKilled;
	[ProtoMember(10)]
	public int hungryFollowersCount;
	[ProtoMember(32, AsReference = true)]
	public HashSet<Follower> hungryFollowersCache;
	[ProtoMember(11)]
	public int hyenaCycles;
	[ProtoMember(12)]
	public int hyenaFollowersKilled;
	[ProtoMember(13)]
	public int lionCycles;
	[ProtoMember(14)]
	public int lionFollowersKilled;
    [ProtoMember(29)] 
	public int middleAgedFollowerGrown;
	[ProtoMember(36)]
	public int obsidianExpertiseLevel;
	[ProtoMember(18)]
	public int oceanHarbourCount;
	[ProtoMember(17)]
	public int oceanFollowersGoneFishing;
	[ProtoMember(19)]
	public int oldFollowersDiedCount;
	[ProtoMember(28)]
	public int ostrichHuntAntelopeCount;
	[ProtoMember(20)]
	public int overfedFollowerCount;
	[ProtoMember(35, AsReference = true)]
	public HashSet<Follower> overfedFollowersCache;
	[ProtoMember(21)]
	public int socializeCitiesCount;
	[ProtoMember(22)]
	public int tradeCitiesCreated;
	[ProtoMember(23)]
	public int unhappyFollowersCount;
	[ProtoMember(31, AsReference = true)]
	public HashSet<Follower> unhappyFollowersCache;	
	[ProtoMember(24)]
	public int volcanicCitiesBuilt;
	[ProtoMember(25)]
	public int warWarsEndedCount;
	[ProtoMember(26)]
	public int youngFollowersGrownUp;
	/// <summary>
	/// The only cache created up front; the HashSet caches stay null until assigned, which is why
	/// callers null-check them.
	/// </summary>
	[ProtoMember(15, AsReference = true)]
    public List<Follower> middleAgedFollowerCache = new List<Follower>();

}
