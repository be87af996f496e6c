/*
 * Groups a city's parts, such as storage, doctrine, diplomacy and trade, under fixed protobuf
 * field numbers so protobuf-net can write them as one record.
 */
using ProtoBuf;
using UnityEngine;

[ProtoContract]
public class CityProperties : MonoBehaviour
{
	/// <summary>
	/// Unity's serializer skips this field, while protobuf still gives it field number 2.
	/// </summary>
	[System.NonSerialized, ProtoMember(2)]
	public City ourCity;

	[ProtoMember(3)]
	public CityStorage storage;

	[ProtoMember(4)]
	public CityDoctrine doctrine;

	[ProtoMember(5)]
	public CityDiplomacy diplomacy;

	[ProtoMember(6)]
	public CityTrade trade;

	[ProtoMember(7)]
	public CityFaith faith;

	[ProtoMember(9)]
	public CityPredictions predictionAverages;

	[ProtoMember(17)]
	public CityAssociations associations;


	[ProtoMember(20)]
	public CityMonument monument;

	[ProtoMember(21)]
	public CityExpertise expertise;

}
