/*
 * Decides whether an animal habitat should migrate and finds it a new site. CheckMigration tests
 * scaring first, then applies species rules and reports the reason through an out value.
 * Herbivores flee nearby predators when few, or leave when food runs low. Carnivores flee a nearby
 * city when few, or follow herbivores when many are hungry. MoveHabitat scans rings of tiles
 * around the current center, keeps valid tiles and grows them into areas. It takes the first
 * reachable area that meets the species' rules and hands its shuffled tiles to the habitat.
 */
using System.Linq;

using Smooth.Collections;

using UnityEngine;

public static class AnimalMigration {
	public static bool CheckMigration (Habitat habitat, out Habitat.MigrationReason reason) {
		reason = Habitat.MigrationReason.None;
		// Being scared wins over every other reason and skips the species checks.
		if(habitat.IsScared) {
			reason = Habitat.MigrationReason.Scared;
			return true;
		}
		return AnimalValues.IsHerbivore(habitat.animalType) ?
			CheckHerbivoreMigration(habitat, out reason) :
			CheckCarnivoreMigration(habitat, out reason);
	}

	static bool CheckHerbivoreMigration (Habitat habitat, out Habitat.MigrationReason reason) {
		AnimalValues animalValues = habitat.AnimalValues;

		reason = Habitat.MigrationReason.None;

		// Hippo habitats never flee predators, yet IsTileCloseToCarnivore counts hippo habitats as
		// predators for the other herbivores.
		if(habitat.inhabitants.Count < animalValues.inhabitantsBeforeFleeing && habitat.animalType != AnimalType.Hippo) {
			if(IsTileCloseToCarnivore(habitat.centerTile, habitat.island, animalValues)) {
				reason = Habitat.MigrationReason.Predators;
				return true;
			}
		}

		if(habitat.HerbivoreFood <= animalValues.minFoodToMigrate)
			reason = Habitat.MigrationReason.LackOfFood;
		return habitat.HerbivoreFood <= animalValues.minFoodToMigrate;

	}

	static bool CheckCarnivoreMigration (Habitat habitat, out Habitat.MigrationReason reason) {
		reason = Habitat.MigrationReason.None;

		AnimalValues animalValues = habitat.AnimalValues;

		if(habitat.inhabitants.Count < animalValues.inhabitantsBeforeFleeing && IsTileCloseToCity(habitat.centerTile, animalValues)) {
			reason = Habitat.MigrationReason.Hunted;
			return true;
		}

		int numberOfStarvingCarnivores = 0;
		foreach(Animal animal in habitat.inhabitants) {
			if(animal.IsHungry)
				numberOfStarvingCarnivores++;
		}

		// With no inhabitants the float ratio is 0/0, which is NaN, so the comparison is false and
		// no lack-of-food migration happens.
		if((float)numberOfStarvingCarnivores / (float)habitat.inhabitants.Count > animalValues.percentageOfHungryCarnivores
			&& !IsTileCloseToHerbivore(habitat.centerTile, habitat.island, animalValues)) {
			reason = Habitat.MigrationReason.LackOfFood;
			return true;
		}

		return false;
	}

	public static bool MoveHabitat (this Habitat habitat) {
		AnimalValues animalValues = habitat.AnimalValues;

		// Rings come from n = 3 to 9, passing n*13 and n*6 to DottedCircle. Find returns the first
		// tuple that HabitableArea accepts; its Item1 is the area's center tile and Item2 its tile
		// collection.
		var tiles = Enumerable.Range(3, 7)
			.SelectMany(n => habitat.island.DottedCircle(habitat.centerTile, n * 13, n * 6))
			.Where(t => ValidHabitatTile(t, habitat))
			.FilledCircles(animalValues.habitatRadius)
			.Find(tuple => HabitableArea(tuple.Item2, tuple.Item1, habitat.centerTile, habitat.animalType));

		if(!tiles.HasValue)
			return false;

		// Clears the avoid flag from the old tiles before SetTiles replaces them.
		if(habitat.AnimalValues.followersAvoidHabitat)
			TileHelpers.RemoveAvoidableFlag(habitat.Tiles);

		tiles.Value.Item2.Shuffle();
		habitat.SetTiles(tiles.Value.Item1, tiles.Value.Item2);
		return true;
	}

	static bool ValidHabitatTile (Tile tile, Habitat habitat) {
		if(!tile.OnMainLand)
			return false;
		AnimalValues animalValues = habitat.AnimalValues;
		if(!animalValues.habitatPreferredTypes.Any(type => type == tile.type))
			return false;
		if(AnimalValues.IsHerbivore(habitat.animalType)) {
			return !IsTileCloseToCarnivore(tile, habitat.island, animalValues);
		}
		else {
			// Carnivores only accept tiles near an antelope or ostrich habitat on the same island.
			return IsTileCloseToHerbivore(tile, tile.island, habitat.AnimalValues);
		}
	}

	static bool HabitableArea (System.Collections.Generic.ICollection<Tile> tiles, Tile toTile, Tile fromTile, AnimalType type) {
		AnimalValues animalValues = Values.GetAnimalValuesByType(type);
		// Needs strictly more tiles than habitatPreferredTilesRequired and a path from the current
		// center to the new one. Herbivores also need enough average edible energy.
		return tiles.Count > animalValues.habitatPreferredTilesRequired &&
			fromTile.island.IsPathPossible(fromTile, toTile, true) &&
			(!AnimalValues.IsHerbivore(type) || HasEnoughEnergyInTiles(tiles, type));
	}

	static bool IsTileCloseToHerbivore (Tile tile, Island island, AnimalValues values) {
		Map map = Map.current;
		System.Collections.Generic.IEnumerable<Habitat> habitats = map.antelopeHabitats.Concat(map.ostrichHabitats);
		foreach(Habitat habitat in habitats) {
			if(habitat.island == island) {
				int distance = TileHelpers.RealDistance(habitat.centerTile, tile);
				if(distance <= values.rangeConsideredNearHerbivoreHabitat)
					return true;
			}
		}
		return false;
	}

	static bool IsTileCloseToCarnivore (Tile tile, Island island, AnimalValues values) {
		Map map = Map.current;
		System.Collections.Generic.IEnumerable<Habitat> habitats = map.lionHabitats.Concat(map.hyenaHabitats).Concat(map.hippoHabitats);
		foreach(Habitat habitat in habitats) {
			if(habitat.island == island) {
				int distance = TileHelpers.RealDistance(habitat.centerTile, tile);
				if(distance <= values.rangeConsideredNearCarnivores)
					return true;
			}
		}
		return false;
	}

	static bool IsTileCloseToCity (Tile centerTile, AnimalValues values) {
		return centerTile.island.cities.Any(city => !city.isRazed && TileHelpers.RealDistance(centerTile, city.centerTile) < values.rangeConsideredNearCity);
	}

	static bool HasEnoughEnergyInTiles (System.Collections.Generic.ICollection<Tile> tiles, AnimalType animalType) {
		AnimalValues values = Values.AnimalTypeValues(animalType);
		var borrowedTiles = Smooth.Pools.ListPool<Tile>.Instance.Borrow();
		borrowedTiles = tiles.ToList().FindAll(
			t => AnimalValues.IsTileEdible(t.type, values)
		);
		
		// Averages over edible tiles only: energies 4, 6 and 8 give 6, which fails a
		// minFoodToMigrate of 10.
		float averageEnergyInTiles = borrowedTiles.Select(t => t.Energy).Sum() / borrowedTiles.Count;
		Smooth.Pools.ListPool<Tile>.Instance.Release(borrowedTiles);
		return averageEnergyInTiles >= values.minFoodToMigrate;
		
	}
}
