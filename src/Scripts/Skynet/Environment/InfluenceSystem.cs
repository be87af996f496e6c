/*
 * Rebuilds, every frame, which animals, followers, farms, mines and ores lie inside each city's
 * influence. Update first collects the Influence of every city on the map. For each entity list,
 * it then tests the entity's center tile against each influence, adding the entity where the tile
 * is covered and removing it elsewhere. An entity inside overlapping influences lands in each of
 * them. Mines flagged isRaized are kept out of every mine set, while ores have no such filter.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Skynet
{
	[RequireComponent(typeof(Map))]
	public class InfluenceSystem : MonoBehaviour
	{
		/// <summary>
		/// Cached once in Awake; RequireComponent keeps a Map on the same object.
		/// </summary>
		Map map;

		/// <summary>
		/// Reused every frame to avoid allocation; its contents stay valid only until the next
		/// GetInfluences call.
		/// </summary>
		List<Influence> influenceList;
		
		void Awake ()
		{
			map = GetComponent<Map>();

			influenceList = Memory.New<List<Influence>>();
		}

		/// <summary>
		/// Clears and refills the shared list. Cities without an Influence log a warning and are
		/// skipped, so the returned count can be lower than the city count.
		/// </summary>
		List<Influence> GetInfluences ()
		{
			List<City> cities = map.cities;
			int count = cities.Count;

			influenceList.Clear();
			influenceList.Reserve(count);
			for (int i = 0; i < count; i++)
			{
				City city = cities[i];
				Influence influence = city.GetComponent<Influence>();
				if (!influence)
				{
					Debug.LogWarning("No Influence on city", city);
					continue;
				}
				influenceList.Add(influence);
			}

			return influenceList;
		}

		void Update ()
		{
			// The influence count is taken once here and bounds every inner loop below.
			List<Influence> influences = GetInfluences();
			int count = influences.Count;

			// Which set an animal lands in is decided only by which habitat list is passed to
			// which update method here.
			UpdateFriendlyAnimals(map.antelopeHabitats, influences);
			UpdateFriendlyAnimals(map.ostrichHabitats, influences);
			
			UpdateDangerousAnimals(map.lionHabitats, influences);
			UpdateDangerousAnimals(map.hyenaHabitats, influences);
			UpdateDangerousAnimals(map.hippoHabitats, influences);

			List<Follower> followers = map.followers;
			int followerCount = followers.Count;

			for (int followerIndex = 0; followerIndex < followerCount; followerIndex++)
			{
				Follower follower = followers[followerIndex];
				
				// HashSet Add and Remove do nothing when the follower is already present or
				// absent. Repeating this each frame therefore changes membership only when a
				// follower crosses an influence boundary.
				for (int influenceIndex = 0; influenceIndex < count; influenceIndex++)
				{
					Influence influence = influences[influenceIndex];

					if (influence.HasTile(follower.centerTile))
					{
						influence.followers.Add(follower);
						// continue skips the Remove for this influence only; the remaining
						// influences are still checked.
						continue;
					}
					influence.followers.Remove(follower);
				}
			}
			
			List<Farm> farms = map.farms;
			int farmCount = farms.Count;
			
			for (int farmIndex = 0; farmIndex < farmCount; farmIndex++)
			{
				Farm farm = farms[farmIndex];
				
				for (int influenceIndex = 0; influenceIndex < count; influenceIndex++)
				{
					Influence influence = influences[influenceIndex];
					if (influence.HasTile(farm.centerTile))
					{
						influence.farms.Add(farm);
						continue;
					}
					influence.farms.Remove(farm);
				}
			}

			List<Mine> metalMines = map.metalMines;
			int metalMineCount = metalMines.Count;
			
			for (int metalMineIndex = 0; metalMineIndex < metalMineCount; metalMineIndex++)
			{
				Mine mine = metalMines[metalMineIndex];
				
				for (int influenceIndex = 0; influenceIndex < count; influenceIndex++)
				{
					Influence influence = influences[influenceIndex];
					// A mine flagged isRaized falls through to Remove even on an influence tile,
					// so it leaves the set once flagged.
					if (influence.HasTile(mine.centerTile) && mine.isRaized == false)
					{
						influence.metalMines.Add(mine);
						continue;
					}
					influence.metalMines.Remove(mine);
				}
			}

			List<Ore> metalOres = map.metalOres;
			
			for (int metalOreIndex = 0; metalOreIndex < metalOres.Count; metalOreIndex++)
			{
				Ore metalOre = metalOres[metalOreIndex];
				
				for (int influenceIndex = 0; influenceIndex < count; influenceIndex++)
				{
					Influence influence = influences[influenceIndex];
					if (influence.HasTile(metalOre.centerTile))
					{
						// Ores are added on location alone, with no flag check like the mines
						// above.
						influence.metalOres.Add(metalOre);
						continue;
					}
					influence.metalOres.Remove(metalOre);
				}
			}

			List<Mine> gemMines = map.gemMines;
			int gemMineCount = gemMines.Count;
			
			for (int gemMineIndex = 0; gemMineIndex < gemMineCount; gemMineIndex++)
			{
				Mine mine = gemMines[gemMineIndex];
				
				for (int influenceIndex = 0; influenceIndex < count; influenceIndex++)
				{
					Influence influence = influences[influenceIndex];
					if (influence.HasTile(mine.centerTile) && mine.isRaized == false)
					{
						influence.gemMines.Add(mine);
						continue;
					}
					influence.gemMines.Remove(mine);
				}
			}

			List<Ore> gemOres = map.gemOres;
			int gemOreCount = gemOres.Count;
			
			for (int gemOreIndex = 0; gemOreIndex < gemOreCount; gemOreIndex++)
			{
				Ore gemOre = gemOres[gemOreIndex];
				
				for (int influenceIndex = 0; influenceIndex < count; influenceIndex++)
				{
					Influence influence = influences[influenceIndex];
					if (influence.HasTile(gemOre.centerTile))
					{
						influence.gemOres.Add(gemOre);
						continue;
					}
					influence.gemOres.Remove(gemOre);
				}
			}
			
			List<Mine> goldMines = map.goldMines;
			int goldMineCount = goldMines.Count;
			
			for (int goldMineIndex = 0; goldMineIndex < goldMineCount; goldMineIndex++)
			{
				Mine mine = goldMines[goldMineIndex];
				
				for (int influenceIndex = 0; influenceIndex < count; influenceIndex++)
				{
					Influence influence = influences[influenceIndex];
					if (influence.HasTile(mine.centerTile) && mine.isRaized == false)
					{
						influence.goldMines.Add(mine);
						continue;
					}
					influence.goldMines.Remove(mine);
				}
			}

			List<Ore> goldOres = map.goldOres;
			int goldOreCount = goldOres.Count;
			
			for (int goldOreIndex = 0; goldOreIndex < goldOreCount; goldOreIndex++)
			{
				Ore goldOre = goldOres[goldOreIndex];
				
				for (int influenceIndex = 0; influenceIndex < count; influenceIndex++)
				{
					Influence influence = influences[influenceIndex];
					if (influence.HasTile(goldOre.centerTile))
					{
						influence.goldOres.Add(goldOre);
						continue;
					}
					influence.goldOres.Remove(goldOre);
				}
			}
			
			List<Mine> obsidianMines = map.obsidianMines;
			int obsidianMineCount = obsidianMines.Count;
			
			for (int obsidianMineIndex = 0; obsidianMineIndex < obsidianMineCount; obsidianMineIndex++)
			{
				Mine mine = obsidianMines[obsidianMineIndex];
				
				for (int influenceIndex = 0; influenceIndex < count; influenceIndex++)
				{
					Influence influence = influences[influenceIndex];
					if (influence.HasTile(mine.centerTile) && mine.isRaized == false)
					{
						influence.obsidianMines.Add(mine);
						continue;
					}
					influence.obsidianMines.Remove(mine);
				}
			}

			List<Ore> obsidianOres = map.obsidianOres;
			int obsidianOreCount = obsidianOres.Count;
			
			for (int obsidianOreIndex = 0; obsidianOreIndex < obsidianOreCount; obsidianOreIndex++)
			{
				Ore obsidianOre = obsidianOres[obsidianOreIndex];
				
				for (int influenceIndex = 0; influenceIndex < count; influenceIndex++)
				{
					Influence influence = influences[influenceIndex];
					if (influence.HasTile(obsidianOre.centerTile))
					{
						influence.obsidianOres.Add(obsidianOre);
						continue;
					}
					influence.obsidianOres.Remove(obsidianOre);
				}
			}
		}

		/// <summary>
		/// For each inhabitant of each habitat, adds it to friendlyAnimals of every influence
		/// covering its center tile and removes it from the rest. With 3 habitats of 4 animals and
		/// 2 influences, that is 24 tile checks.
		/// </summary>
		void UpdateFriendlyAnimals (List<Habitat> habitats, List<Influence> influences)
		{
			int habitatCount = habitats.Count;
			int influenceCount = influences.Count;

			for (int habitatIndex = 0; habitatIndex < habitatCount; habitatIndex++)
			{
				Habitat habitat = habitats[habitatIndex];

				List<Animal> inhabitants = habitat.inhabitants;
				int inhabitantCount = inhabitants.Count;

				for (int inhabitantIndex = 0; inhabitantIndex < inhabitantCount; inhabitantIndex++)
				{
					Animal inhabitant = inhabitants[inhabitantIndex];

					for (int influenceIndex = 0; influenceIndex < influenceCount; influenceIndex++)
					{
						Influence influence = influences[influenceIndex];

						if (influence.HasTile(inhabitant.centerTile))
						{
							influence.friendlyAnimals.Add(inhabitant);
							continue;
						}
						influence.friendlyAnimals.Remove(inhabitant);
					}
				}
			}
		}

		/// <summary>
		/// Applies the same membership rule as UpdateFriendlyAnimals but writes dangerousAnimals.
		/// Only the habitats passed in decide which animals are tracked here.
		/// </summary>
		void UpdateDangerousAnimals (List<Habitat> habitats, List<Influence> influences)
		{
			int habitatCount = habitats.Count;
			int influenceCount = influences.Count;
			
			for (int habitatIndex = 0; habitatIndex < habitatCount; habitatIndex++)
			{
				Habitat habitat = habitats[habitatIndex];
				
				List<Animal> inhabitants = habitat.inhabitants;
				int inhabitantCount = inhabitants.Count;
				
				for (int inhabitantIndex = 0; inhabitantIndex < inhabitantCount; inhabitantIndex++)
				{
					Animal inhabitant = inhabitants[inhabitantIndex];
					
					for (int influenceIndex = 0; influenceIndex < influenceCount; influenceIndex++)
					{
						Influence influence = influences[influenceIndex];
						
						if (influence.HasTile(inhabitant.centerTile))
						{
							influence.dangerousAnimals.Add(inhabitant);
							continue;
						}
						influence.dangerousAnimals.Remove(inhabitant);
					}
				}
			}
		}
	}
}
