/*
 * Makes a herbivore graze. Update counts down the eating time, then drains energy across every
 * tile of the animal's habitat, not only foodTile. It refills the animal's food if anything edible
 * was found.
 */
using System;
using Skynet;
using Object = UnityEngine.Object;
using ProtoBuf;

namespace Skynet.Actions {
	[ProtoContract(AsReferenceDefault=true)]
	public class EatVegetation : AnimalAction {
		[ProtoMember(1)]
		Tile foodTile;

		public EatVegetation Set(bool skipIfFailure = false, int timeUnits = 0, Tile foodTile = null) {
			this.skipIfFailure = skipIfFailure;
			this.foodTile = foodTile;
			SetTimeUnits(timeUnits);
			return this;
		}

		public override void OnClear () {
			foodTile = null;
		}
		
		protected override Status Begin () {
			animal.animation.Eat();			
			return Status.Running;
		}

		public override Status Update() {			
			if (TimeUnits > 0) {
				ModifyTimeUnits(-1);
				// With 2 units, the first call counts 2→1 and stays Running, and the second
				// reaches 0 and falls through to drain and succeed. With 0 units the drain happens
				// on the first call.
				if (TimeUnits > 0) return Status.Running;
			}
			DrainEnergyFromHabitatTiles();
			animal.animation.Stop();
			return Status.Success;
		}

		void DrainEnergyFromHabitatTiles() {
			var tileCount = animal.habitat.TileCount;
			// Total consumption is split evenly across all habitat tiles, including inedible ones.
			var foodPerTile = animal.aValues.herbivoreFoodConsumption / tileCount;
			var actualEaten = false;

			int inhabitantCount = animal.habitat.inhabitants.Count;
			for (int t=0; t < tileCount; t++) {
				// The noise input grows with the tile index and with habitat crowding. For
				// example, tile 50 with 4 inhabitants and 100 tiles gives 50·0.01·4/100 = 0.02.
				// The noise value scales each tile's share, so the total drained is usually less
				// than herbivoreFoodConsumption.
				float noiseVal = (t  * 0.01f) * inhabitantCount / tileCount;
				float noise = UnityEngine.Mathf.PerlinNoise(noiseVal, noiseVal);

				var habitatTile = animal.habitat.GetTile(t);

				if (AnimalValues.IsTileEdible(habitatTile.type, animal.aValues)) {
					habitatTile.SpendEnergy(foodPerTile * noise);
					actualEaten = true;
				}
			}

			// Food is set back to the maximum only when at least one habitat tile was edible.
			if (actualEaten) {
				animal.food = animal.aValues.foodMax;
			}
		}

		bool targetTileHasFood {
			get {
				// Farm tiles measure food by the farm's crops, other tiles by their energy. Each
				// must strictly exceed one meal's consumption.
				if (foodTile.type == Tile.Type.Farm) {
					var farm = Map.current.GetFarm(foodTile);
					return farm.crops > animal.aValues.herbivoreFoodConsumption;
				} 
				else {
					return foodTile.Energy > animal.aValues.herbivoreFoodConsumption;
				}
			}
		}

		public override ITarget GetTarget() {
			return foodTile;
		}
	}
}
