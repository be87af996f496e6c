/*
 * Represents a migration as one of two nested subclasses: Moving carries a target city and
 * BuildingCity carries a target tile. The base class reports which one it is by comparing exact
 * runtime types, and ToString returns an empty string for any other type.
 */
using ProtoBuf;

public abstract class Migration
{
	protected Migration() { }

	public override string ToString()
	{
		if (IsMoving)
			return "Migration.Moving";
		else if (IsBuildingCity)
			return "Migration.BuildingCity";
		else
			return string.Empty;
	}

	/// <summary>
	/// Compares the exact type, so a further subclass of Moving would report false.
	/// </summary>
	public bool IsMoving
	{
		get { return this.GetType() == typeof(Moving); }
	}

	public bool IsBuildingCity
	{
		get { return this.GetType() == typeof(BuildingCity); }
	}

	public class Moving : Migration
	{
		public Moving(City targetCity)
		{
			TargetCity = targetCity;
		}

		public City TargetCity
		{
			get;
			private set;
		}
	}

	public class BuildingCity : Migration
	{
		public BuildingCity(Tile targetTile)
		{
			TargetTile = targetTile;
		}

		public Tile TargetTile
		{
			get;
			private set;
		}
	}
}
