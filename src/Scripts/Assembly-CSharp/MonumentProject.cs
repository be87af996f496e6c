/*
 * A building project that, on completion, moves its city monument up one tier by calling
 * AdvanceMonumentTier(false).
 */
using ProtoBuf;

[ProtoContract(AsReferenceDefault = true)]
public class MonumentProject : BuildingProject
{
	[ProtoMember(1)] CityMonument cityMonument;
	
	public MonumentProject() {}

	public MonumentProject(CityMonument cityMonument)
	{
		this.cityMonument = cityMonument;
	}

	override protected void OnComplete()
	{
		cityMonument.AdvanceMonumentTier(false);
	}
}
