/*
 * Turns a follower's sorted task list into concrete orders for one planning pass. AddOrders walks
 * the TaskQueue's sorted list from the top. For each task it either builds a FollowerOrder of
 * chained actions, changes city state directly (trade desires, diplomacy opinions, hunger
 * targets), or skips the task. For most order-producing tasks, GetBestTarget picks the target: it
 * ranks candidates by priority and then checks each for a reachable, affordable path. Throughout
 * the pass lastTile, the remaining stamina and a local metal budget carry forward, so each later
 * task is planned from where the previous order ends and with what is left. When the loop stops,
 * AddDecideOrderToFollowerAgent queues the orders that take the follower home and trigger its next
 * decision.
 */
using Skynet.Actions;
using System.Collections.Generic;
using System.Linq;
using Smooth.Algebraics;
using Smooth.Collections;
using Smooth.Pools;
using Smooth.Slinq;
using System;
using UnityEngine;

namespace Skynet
{
	/// <summary>
	/// Holds no fields of its own; all state it reads and changes lives in the follower, its agent,
	/// its home city, the map and the game-wide singletons it calls.
	/// </summary>
	internal static class OrderBuilder
	{
		/// <summary>
		/// A candidate target with its ranking data, used only inside this class to compare and
		/// return targets.
		/// </summary>
		[System.Diagnostics.DebuggerDisplay( "{item} ({priority})" )]
		private struct PotentialTarget<T>
		{
			/// <summary>
			/// The candidate itself; a default item (null for reference types) is how a "nothing
			/// found" result is signalled to callers.
			/// </summary>
			public T item;
			/// <summary>
			/// Filled only while GetBestTarget checks reachability, so it stays null on a "nothing
			/// found" result and on candidates that were never path-checked.
			/// </summary>
			public List<Point> path;
			/// <summary>
			/// Stamina units needed to walk the path, already scaled by the per-tile stamina
			/// modification; stays zero until the reachability pass fills it.
			/// </summary>
			public int pathCost;
			/// <summary>
			/// Starts at zero and is built up from distance, available work time and commandment
			/// weights; a higher value means more wanted.
			/// </summary>
			public float priority;

			/// <summary>
			/// Compares b with a rather than a with b, so List.Sort puts the highest priority
			/// first.
			/// </summary>
			public static int PrioSort ( PotentialTarget<T> a , PotentialTarget<T> b )
			{
				return b.priority.CompareTo(a.priority);
			}

			/// <summary>
			/// Caching the method group as a delegate lets each Sort call reuse it instead of
			/// creating a new Comparison.
			/// </summary>
			public static Comparison<PotentialTarget<T>> prioSort = PrioSort;
		}

		/// <summary>
		/// Returns the number of orders added to the agent while walking the task list, measured as
		/// the change in agent.orderCount around each task. The decide or go-home orders queued at
		/// the end are not counted.
		/// </summary>
		public static int AddOrders ( TaskQueue tasks, FollowerAgent agent, Follower follower )
		{
			FollowerValues vFollower = Values.follower;

			Map map = follower.map;
			Island island = follower.island;
			Influence influence = follower.homeCity.influence;
			int ordersAdded = 0;

			// Read by index j, with count fixed up front; migration cases end the loop early by
			// setting j to count.
			var sortedList = tasks.GetSortedList( true );
			int j = 0;
			int count = sortedList.Count;

			// Stamina is truncated to whole time units and re-read from the agent after every
			// task, because AddOrder spends stamina on the agent.
			int timeUnitsAvailable = (int)agent.StaminaAvailable;
			// A local budget, not the storage itself: each planned metal-costing order subtracts
			// from it, so later tasks in the same pass see only the metal not yet promised.
			float homeCityMetals = follower.homeCity.cProps.storage.totalMetal;

			// Each planned order moves lastTile to where that order ends, so distances and paths
			// for the next task start there instead of at the follower's current tile.
			var lastTile = follower.centerTile;
			// Keeps planning only while the stamina left exceeds the cost of walking from lastTile
			// back home. The distance cost is multiplied by the negated per-tile modification;
			// e.g. a cost of 12 with a modification of -0.5 needs more than 6 units left to
			// continue.
			while( timeUnitsAvailable > TimeUnitCosts.GetCostForDistance( TileHelpers.Distance( lastTile, follower.homeTile ) ) * -vFollower.staminaModificationPerWalkedTile  && j < count )
			{
				var potentialAction = sortedList[ j ];

				// Snapshot used after the switch to count how many orders this task added; a task
				// can add zero, one or two orders.
				int ordersPreAdd = agent.orderCount;

				// A task the follower is scared of is skipped once and the mark is cleared, so the
				// same task can be chosen again on a later pass.
				if( follower.scaredTask == potentialAction.task )
				{
					follower.scaredTask = Task.Unassigned;
					j++;
					continue;
				}

				// Every case leaves through break; a failed precondition simply moves on to the
				// next task, and the bookkeeping after the switch still runs.
				switch( potentialAction.task )
				{
					
				case Task.Move:
					{
						// Moving needs at least one foundation on the potential task, because the
						// foundations carry the Migrate and NotMigrate words used below.
						if ( potentialAction.affectedBy.Count == 0 ) break;
						// The home city must keep at least followersNeededToMove followers that
						// are not already migrating, counted fresh on each Move task.
						if ( follower.homeCity.followers.Where( f => !f.IsMigrating ).Count() < Values.map.followersNeededToMove ) break;

						// Filter options
						var potentialCities = ListPool<City>.Instance.Borrow();
						// Copies the island's cities into a pooled list so FilterCities can remove
						// entries without touching the island's own list.
						potentialCities.AddRange( follower.island.cities );
						Move.FilterCities( potentialCities, potentialAction.affectedBy );


						// Finding destination
						PotentialTarget<City> move = GetBestTarget<City>( follower, lastTile, timeUnitsAvailable, tasks, potentialAction, potentialCities, null, Move.IsValidTarget );
						// Only the chosen city and its pathCost are used; the pooled list can be
						// returned right after the choice.
						City targetCity = move.item;
						ListPool<City>.Instance.Release( potentialCities );

						// An existing city is joined only when it still has a free hut tile;
						// otherwise control falls to founding a new city.
						if ( targetCity != null && targetCity.followerDomain.AreThereAnyFreeHutTiles )
						{
							// Choosing the follower's own city means there is nowhere new to go,
							// so this task adds nothing.
							if ( targetCity == follower.homeCity )
								break;

							TileDomain targetDomain = targetCity.followerDomain;
							// Taking the hut tile reserves it for this follower, so a second mover
							// on the same pass cannot get the same tile.
							Tile targetTile = targetDomain.TakeFreeHutTile();
							if ( targetTile == null ) // This can happen if a resident takes the last available hut tile
							{
								Debug.LogErrorFormat( "{0} has no walkable tiles", targetCity );
								break;
							}

							// Marks the follower as migrating to the chosen city before the order
							// exists, so other code reading Migration sees the move straight away.
							follower.Migration = Maybe.Just<Migration>( new Migration.Moving( targetCity ) );

							// The order walks to the reserved hut tile using the pathCost from
							// GetBestTarget, then runs the Move action into the new city.
							FollowerOrder order = FollowerOrder.Create().SetAndClear( Task.Move, null, tasks.GetCommandments( potentialAction ), FollowerModel.Settler, potentialAction.GetHighestReason() )
								.AddAction( Action.Create<WalkToTarget>().Set( move.pathCost, false, targetTile ) )
								.AddAction( Action.Create<global::Skynet.Actions.Move>().Set( false, targetCity, targetTile, follower ) );
							// Queued without spending stamina, so the stamina re-read after the
							// switch does not drop because of this move.
							agent.AddOrderNoStaminaCost( order );

							// End of function
							j = count;
							lastTile = targetTile;
							timeUnitsAvailable = 0;
							// Children are only flagged as migrating here; unlike the new-city
							// branch, they get no follow order.
							foreach ( ChildData child in follower.children )
							{
								child.migrating = true;
							}

							FollowerActionTracker.ActionPerformed( potentialAction.task );

						}
						else
						{
							// A global migration cooldown: founding a city is blocked while the
							// shared timer is above 1, and a successful founding resets it below.
							if ( GlobalGameStatsManager.instance.migrationTimer > 1f )
								break;

							// The tutorial makes founding free, so the metal check that follows
							// always passes there.
							float metalCost = BuildCity.GetMetalCost();

							if ( Options.Tutorial )
							{
								metalCost = 0f;
							}

							if ( metalCost > homeCityMetals )
								break;

							var worldTiles = ListPool<Tile>.Instance.Borrow();
							worldTiles.AddRange( follower.island.tiles );
							Word word = Word.Unassigned;
							var wordList = ListPool<Word>.Instance.Borrow();

							// Splits the foundations into words to avoid (NotMigrate) and one
							// preferred word (Migrate); if several Migrate foundations exist, the
							// last one in the list wins.
							foreach ( var foundation in potentialAction.affectedBy )
							{
								if ( foundation.action == Verb.NotMigrate )
								{
									wordList.Add( foundation.target );
								}
								else if ( foundation.action == Verb.Migrate )
								{
									word = foundation.target;
								}
							}

							// Searches from the home city's center for a site; the result pairs
							// the new city's center tile with its border tiles.
							Maybe<Smooth.Algebraics.Tuple<Tile, IEnumerable<Tile>>> cityLocation = IslandGetters.FindCityLocation( island, follower.homeCity.centerTile, word, wordList );

							if ( cityLocation.HasValue )
							{
								
								Tile tile = cityLocation.Value._1;
								List<Tile> border = cityLocation.Value._2.ToList();

								// Passing false for the group tied to the follower's home tile
								// changes the filler huts of the city being left.
								follower.homeCity.fillerHuts.ActivateFillerHutGroupByParentTile( follower.homeTile, false );

								// The follower domain is created now, before the follower walks
								// there, so it exists when BuildCity runs.
								TileDomain followerDomain = map.CreateFollowerDomain( tile );
								follower.Migration = Maybe.Just<Migration>( new Migration.BuildingCity( tile ) );

								FollowerOrder order = FollowerOrder.Create();
								// Claims the center and every border tile so other followers'
								// target searches skip them while this settler is on the way.
								order.SetAndClear( Task.Move, new MultiClaimable() { tile }.Add( border ), tasks.GetCommandments( potentialAction ), FollowerModel.Settler, potentialAction.GetHighestReason() );
								// The walk cost here is the straight tile distance from lastTile,
								// not a path cost as in GetBestTarget.
								int distance = TileHelpers.Distance( lastTile, tile );
								order.AddAction( Action.Create<WalkToTarget>().Set( distance, false, tile ) );
								order.AddAction( Action.Create<BuildCity>().Set( true, tile, border, followerDomain, metalCost, tasks.GetCommandments( potentialAction ), follower.homeCity ) );
								agent.AddOrderNoStaminaCost( order );

								// Restarts the global cooldown checked above, so no other follower
								// founds a city until it runs down.
								GlobalGameStatsManager.instance.migrationTimer = GlobalGameStatsManager.instance.migrationCooldownTime;

								j = count;

								// Each child gets its own order to follow this follower, and is
								// flagged as migrating.
								if ( follower.children.Count > 0 )
								{
									for ( int i = 0; i < follower.children.Count; i++ )
									{
										Order behindOrder = Order.Create().SetAndClear( Task.ChildMove, null );
										behindOrder.AddAction( Action.Create<FollowTarget>().Set( false, 0, follower ) );
										ChildData child = follower.children[i];
										child.thisChildFollower.agent.AddOrder( behindOrder );
										child.migrating = true;
									}
								}

								lastTile = tile;
								timeUnitsAvailable = 0;
								follower.SetBuildingCity( true );

								// Deducts from the local budget only; later tasks cannot start in
								// this pass anyway, because j now equals count.
								homeCityMetals -= metalCost;

								FollowerActionTracker.ActionPerformed( potentialAction.task );
							}

							// Both pooled lists go back whether or not a site was found.
							ListPool<Tile>.Instance.Release( worldTiles );
							ListPool<Word>.Instance.Release( wordList );
						}

						break;
					}

				case Task.MoveIsland:
					{
						// Leaving by sea needs a harbor in the home city, both for the dock walk
						// and for sea travel.
						if ( !follower.homeCity.HasHarbor ) break;

						var islands = map.world.islands;
						Option<Island> randomIsland;
						// Collects every island except the current one and picks one at random; an
						// empty result leaves randomIsland without a value.
						var otherIslands = islands.Slinq().Where( i => i != island ).ToList();
						randomIsland = otherIslands.Random();
						ListPool<Island>.Instance.Release( otherIslands );

						if ( !randomIsland.isSome ) break;

						// Only cities with a harbor and a free hut tile on the chosen island are
						// considered, so the move has somewhere to land and live.
						var harbors = randomIsland.value.cities.Slinq().Where( c => c.HasHarbor && c.followerDomain.AreThereAnyFreeHutTiles ).Select( c => c.harbour ).ToList();
						Harbour harbor = harbors.Random().value;
						ListPool<Harbour>.Instance.Release( harbors );

						// With no harbor picked, control goes to founding a city on an uninhabited
						// island instead.
						if ( harbor != null ) // Go
						{
							City targetCity = harbor.city;

							TileDomain targetDomain = targetCity.followerDomain;
							Tile targetTile = targetDomain.TakeFreeHutTile();
							if ( targetTile == null ) // This can happen if a resident takes the last available hut tile
							{
								Debug.LogErrorFormat( "{0} has no walkable tiles", targetCity );
								break;
							}

							// Set before queuing, as in the same-island move, so the follower
							// counts as migrating at once.
							follower.Migration = Maybe.Just<Migration>( new Migration.Moving( targetCity ) );

							// The chain is: walk to the home harbor's center tile, sail to the
							// target harbor's preferred dock, then move into the target city.
							FollowerOrder order = FollowerOrder.Create().SetAndClear( Task.MoveIsland, null, tasks.GetCommandments( potentialAction ), FollowerModel.Settler, potentialAction.GetHighestReason() )
								.AddAction( Action.Create<WalkToTarget>().Set( TileHelpers.Distance( lastTile, harbor.centerHarborBuilding.tile ), false, follower.homeCity.harbour.centerHarborBuilding.tile ) )
								.AddAction( Action.Create<TravelAtSea>().Set( true, 0, default( Vector2 ), null, follower.island, harbor.preferredDockTile ) )
								.AddAction( Action.Create<global::Skynet.Actions.Move>().Set( true, targetCity, targetTile, follower ) );
							agent.AddOrderNoStaminaCost( order );

							// End of function
							j = count;
							lastTile = targetTile;
							timeUnitsAvailable = 0;

							FollowerActionTracker.ActionPerformed( potentialAction.task );

						}
						else
						{
							float metalCost = BuildCity.GetMetalCost();

							// Founding overseas is also blocked while the map has any upcoming
							// cities, so only one pending foundation exists at a time.
							if ( metalCost > homeCityMetals || map.upcomingCities > 0 )
								break;

							// Only islands that are not the current one and have no inhabitants
							// are candidates; one is picked at random.
							var list = islands.Slinq().Where( i => i != island && i.isInhabited == false ).ToList();
							Island randomUninhabitedIsland = list.Random().value;
							ListPool<Island>.Instance.Release( list );

							if ( randomUninhabitedIsland != null )
							{
								List<Tile> line = ListPool<Tile>.Instance.Borrow();
								// Draws a tile line from the home harbor toward the target
								// island's center to find where a boat would land.
								Vector2 from = follower.homeCity.harbour.centerHarborBuilding.tile.point.ToFlatV2();
								Tile cityCenter = randomUninhabitedIsland.tiles2D.Center();

								IslandGetters.GetLine( randomUninhabitedIsland, line, Mathf.FloorToInt( from.x ), Mathf.FloorToInt( from.y ), cityCenter.x, cityCenter.y );

								Tile coastTile = null;
								// The first coast tile along the line whose height is above -1 is
								// taken as the landing point; the rest of the line is ignored.
								foreach ( Tile lineTile in line )
								{
									if ( lineTile.type == Tile.Type.Coast && (int)lineTile.height > -1 )
									{
										coastTile = lineTile;
										break;
									}
								}

								ListPool<Tile>.Instance.Release( line );

								// Without a landing tile there is no sea target, so the task is
								// dropped with a warning.
								if ( coastTile == null )
								{
									Debug.LogWarning( "Failed to find coast tile when trying to move island" );
									break;
								}

								var world = ListPool<Tile>.Instance.Borrow();
								world.AddRange( randomUninhabitedIsland.tiles );

								// Same foundation split as the same-island case: the last Migrate
								// word is preferred and every NotMigrate word is avoided.
								Word word = Word.Unassigned;
								var wordList = new List<Word>();

								foreach ( var foundation in potentialAction.affectedBy )
								{
									if ( foundation.action == Verb.NotMigrate )
									{
										wordList.Add( foundation.target );
									}
									else if ( foundation.action == Verb.Migrate )
									{
										word = foundation.target;
									}
								}

								// The city site search starts from the landing tile, so the new
								// city is placed relative to where the settler comes ashore.
								Maybe<Smooth.Algebraics.Tuple<Tile, IEnumerable<Tile>>> cityLocation = IslandGetters.FindCityLocation( randomUninhabitedIsland, coastTile, word, wordList );

								if ( cityLocation.HasValue )
								{

									Tile tile = cityLocation.Value._1;
									List<Tile> border = cityLocation.Value._2.ToList();

									follower.homeCity.fillerHuts.ActivateFillerHutGroupByParentTile( follower.homeTile, false );

									TileDomain followerDomain = map.CreateFollowerDomain( tile );
									follower.Migration = Maybe.Just<Migration>( new Migration.BuildingCity( tile ) );

									// The dock tile is the home harbor's center building tile,
									// used both as the walk target and as the start of the first
									// walk cost.
									Tile dockTile = follower.homeCity.harbour.centerHarborBuilding.tile;
									// Four steps: walk to the dock, sail to the coast tile, walk
									// inland to the site, then build; the center and border are
									// claimed as in the same-island case.
									FollowerOrder order = FollowerOrder.Create().SetAndClear( Task.MoveIsland, new MultiClaimable() { tile }.Add( border ), tasks.GetCommandments( potentialAction ), FollowerModel.Settler, potentialAction.GetHighestReason() )
										.AddAction( Action.Create<WalkToTarget>().Set( TileHelpers.Distance( lastTile, dockTile ), false, dockTile ) )
										.AddAction( Action.Create<TravelAtSea>().Set( true, 0, default( Vector2 ), null, follower.island, coastTile ) )
										.AddAction( Action.Create<WalkToTarget>().Set( TileHelpers.Distance( coastTile, tile ), true, tile ) )
										.AddAction( Action.Create<BuildCity>().Set( true, tile, border, followerDomain, metalCost, tasks.GetCommandments( potentialAction ), follower.homeCity ) );
									agent.AddOrderNoStaminaCost( order );

									// Restarts the global migration cooldown; note this branch
									// does not check the timer beforehand, only
									// map.upcomingCities.
									GlobalGameStatsManager.instance.migrationTimer = GlobalGameStatsManager.instance.migrationCooldownTime;

									j = count;
									
									// Children here get an order that waits indefinitely rather
									// than following, and are flagged as migrating.
									if ( follower.children.Count > 0 )
									{
										for ( int i = 0; i < follower.children.Count; i++ )
										{
											Order behindOrder = Order.Create().SetAndClear( Task.ChildMove, null );
											behindOrder.AddAction( Action.Create<WaitForever>() );
											ChildData child = follower.children[i];
											child.thisChildFollower.agent.AddOrder( behindOrder );
											child.migrating = true;
										}
									}

									lastTile = tile;
									timeUnitsAvailable = 0;
									follower.SetBuildingCity( true );

									homeCityMetals -= metalCost;

									FollowerActionTracker.ActionPerformed( potentialAction.task );
								}

								ListPool<Tile>.Instance.Release( world );
							}
						}

						break;
					}
				case Task.Farm:
					{
						// Only farms inside the home city's influence are considered;
						// GetBestTarget also drops claimed ones.
						var farmHashSet = influence.farms;

						PotentialTarget<Farm> pFarm = GetBestTarget<Farm>( follower, lastTile, timeUnitsAvailable, tasks, potentialAction, farmHashSet, null, Actions.Farm.isValidStartTarget );
						Farm farm = pFarm.item;
						if ( farm != null )
						{
							FollowerOrder order = FollowerOrder.Create().SetAndClear( Task.Farm, null, tasks.GetCommandments( potentialAction ), FollowerModel.Farmer, potentialAction.GetHighestReason() )
								.AddAction( Action.Create<WalkToTarget>().Set( pFarm.pathCost, false, farm ) )
								.AddAction( Action.Create<Actions.Farm>().Set( true, farm ) );
							// A refused order leaves lastTile unchanged; the post-switch
							// bookkeeping still re-reads stamina and advances j.
							if ( !agent.AddOrder( order ) ) break;
							lastTile = farm.centerTile;
							FollowerActionTracker.ActionPerformed( Task.Farm );
						}
						break;
					}

				case Task.BuildFarm:
					{
						// The farm's metal cost must fit in the local budget left after earlier
						// tasks in this pass.
						float metalCost = BuildFarm.GetMetalCost( follower );
						bool affordable = true;

						if ( metalCost > homeCityMetals )
						{
							affordable = false;
							break;
						}

						// Picks the best tile in the city's influence that passes
						// BuildFarm.isValidTargetWithExtras.
						PotentialTarget<Tile> bestTile = GetBestTarget<Tile>( follower, lastTile, timeUnitsAvailable, tasks, potentialAction, influence.tiles, null, BuildFarm.isValidTargetWithExtras );
						Tile centerTile = bestTile.item;
						if ( centerTile == null ) break;

						var drainTiles = ListPool<Tile>.Instance.Borrow();
						// Collects the circle of tiles a farm at this center would drain, with
						// radius farmDrainRadius, to test whether they supply enough energy.
						IslandGetters.GetFilledCircle( island, drainTiles, centerTile.x, centerTile.y, Values.map.farmDrainRadius );

						// The pooled list is released on both paths, whether or not the energy
						// check passes.
						if ( !Farm.EnoughEnergyToExist( drainTiles ) )
						{
							ListPool<Tile>.Instance.Release( drainTiles );
							break;
						}

						ListPool<Tile>.Instance.Release( drainTiles );

						// A second validity check on the chosen tile before the order is built.
						if ( centerTile != null && BuildFarm.IsValidTile( centerTile ) )
						{
							var neighbours = new List<Tile>();
							// The close neighbors become part of the farm site: they are claimed
							// with the center and passed to BuildFarm.
							IslandGetters.GetCloseNeighbors( follower.island, neighbours, centerTile.x, centerTile.y );

							
							// The claimable is sized for the center plus its neighbors, so all of
							// them are claimed by this one order.
							FollowerOrder order = FollowerOrder.Create().SetAndClear( Task.BuildFarm, new MultiClaimable( 1 + neighbours.Count ).Add( centerTile ).Add( neighbours ), tasks.GetCommandments( potentialAction ), FollowerModel.Farmer, potentialAction.GetHighestReason() )
								.AddAction( Action.Create<WalkToTarget>().Set( bestTile.pathCost, false, centerTile ) )
								.AddAction( Action.Create<BuildFarm>().Set( true, centerTile, neighbours, metalCost ) );
							if ( !agent.AddOrder( order ) ) break;
							lastTile = centerTile;
							if ( affordable )
							{
								// Spends the farm's metal from the local budget so later
								// metal-costing tasks in this pass see less.
								homeCityMetals -= metalCost;
							}
							FollowerActionTracker.ActionPerformed( Task.Farm );
						}

						break;
					}

				case Task.DestroyFarm:
					{
						// Uses the same influence farm set as farming, filtered by
						// DestroyFarm.isValidTarget.
						var farmHashSet = influence.farms;
						PotentialTarget<Farm> bestFarm = GetBestTarget<Farm>( follower, lastTile, timeUnitsAvailable, tasks, potentialAction, farmHashSet, null, DestroyFarm.isValidTarget );
						Farm farm = bestFarm.item;

						if ( farm != null )
						{
							FollowerOrder order = FollowerOrder.Create().SetAndClear( Task.DestroyFarm, farm, tasks.GetCommandments( potentialAction ), FollowerModel.Farmer, potentialAction.GetHighestReason() )
								.AddAction( Action.Create<WalkToTarget>().Set( bestFarm.pathCost, false, farm ) )
								.AddAction( Action.Create<DestroyFarm>().Set( true, farm, false, follower.map ) );
							if ( !agent.AddOrder( order ) ) break;
							lastTile = farm.centerTile;
							FollowerActionTracker.ActionPerformed( Task.DestroyFarm );
						}

						break;
					}
				// The four mining tasks share one branch; the ore type and its word come from the
				// task.
				case Task.MineMetal:
				case Task.MineGem:
				case Task.MineGold:
				case Task.MineObsidian:
					{
						Word oreWord;
						OreType oreType;
						// Returns false only for tasks outside the twelve ore-related ones, so
						// this guards against unexpected tasks.
						if ( !GetOreTypeAndOreWordFromPotentialAction( potentialAction.task, out oreWord, out oreType ) ) break;
						// Mining a resource requires its word to have been discovered.
						if ( !WordDiscovery.instance.IsWordDiscovered( oreWord ) ) break;
						HashSet<Mine> mineHashSet = influence.GetMineListByType( oreType );
						
						// First looks only at mines inside the city's influence.
						PotentialTarget<Mine> bestMine = GetBestTarget<Mine>( follower, lastTile, timeUnitsAvailable, tasks, potentialAction, mineHashSet, null, Actions.Mine.isValidStartTarget );
						Mine mine = bestMine.item;

						// Falls back to every mine of this ore type on the map, narrowed to the
						// follower's island.
						if ( mine == null )
						{
							var mineList = ListPool<Mine>.Instance.Borrow();
							mineList.AddRange( map.GetMineListByType( oreType ) );
							// RemoveAt(i--) steps the index back so the element that slides into
							// slot i is checked next.
							for ( int i = 0; i < mineList.Count; i++ )
							{
								if ( mineList[ i ].island != island )
									mineList.RemoveAt( i-- );
							}

							bestMine = GetBestTarget<Mine>( follower, lastTile, timeUnitsAvailable, tasks, potentialAction, mineList, null, Actions.Mine.isValidStartTarget );
							mine = bestMine.item;
							ListPool<Mine>.Instance.Release( mineList );
						}

						if ( mine != null )
						{
							// The order targets the mine itself and ends by mining its ore.
							FollowerOrder order = FollowerOrder.Create().SetAndClear( potentialAction.task, mine, tasks.GetCommandments( potentialAction ), FollowerModel.Miner, potentialAction.GetHighestReason() )
								.AddAction( Action.Create<WalkToTarget>().Set( bestMine.pathCost, false, mine ) )
								.AddAction( Action.Create<Actions.Mine>().Set( true, mine, mine.ore ) );
							if ( !agent.AddOrder( order ) ) break;
							lastTile = mine.centerTile;
							FollowerActionTracker.ActionPerformed( potentialAction.task );
						}

						break;
					}
				case Task.BuildMetalMine:
				case Task.BuildGemMine:
				case Task.BuildGoldMine:
				case Task.BuildObsidianMine:
					{
						Word oreWord;
						OreType oreType;
						if ( !GetOreTypeAndOreWordFromPotentialAction( potentialAction.task, out oreWord, out oreType ) ) break;
						if ( !WordDiscovery.instance.IsWordDiscovered( oreWord ) ) break;

						float metalCost = BuildMine.GetMetalCost( follower );
						bool affordable = true;
						// Unlike other costs, building stays allowed when the budget is short; the
						// mine is then built at zero metal cost below.
						if( metalCost >= homeCityMetals )
						{
							affordable = false;
						}

						// Looks first at ore deposits in the influence, then falls back to
						// same-island deposits on the whole map, as in mining.
						HashSet<Ore> oreList = influence.GetOreListByType( oreType );
						PotentialTarget<Ore> bestOre = GetBestTarget<Ore>( follower, lastTile, timeUnitsAvailable, tasks, potentialAction, oreList, null, BuildMine.isValidTarget );
						Ore ore = bestOre.item;

						if ( ore == null )
						{
							var oreLists = ListPool<Ore>.Instance.Borrow();
							oreLists.AddRange( map.GetOreListByType( oreType ) );
							for ( int i = 0; i < oreLists.Count; i++ )
							{
								// Deposits are matched to the island through their lode;
								// RemoveAt(i--) rechecks the element that slides into slot i.
								if ( oreLists[ i ].lode.island != island )
									oreLists.RemoveAt( i-- );
							}
							bestOre = GetBestTarget<Ore>( follower, lastTile, timeUnitsAvailable, tasks, potentialAction, oreLists, null, BuildMine.isValidTarget );
							ore = bestOre.item;
							ListPool<Ore>.Instance.Release( oreLists );
						}

						if( ore != null )
						{
							// An unaffordable build is queued with zero cost, so nothing is
							// deducted from the budget below.
							if ( !affordable )
								metalCost = 0f;

							FollowerOrder order = FollowerOrder.Create().SetAndClear( potentialAction.task, ore, tasks.GetCommandments( potentialAction ), FollowerModel.Miner, potentialAction.GetHighestReason() )
								.AddAction( Action.Create<WalkToTarget>().Set( bestOre.pathCost, false, ore ) )
								.AddAction( Action.Create<BuildMine>().Set( true, ore, metalCost, oreType ) );

							if ( !agent.AddOrder( order ) ) break;

							// Maps each build task to the matching mine task; a task outside the
							// four would give Unassigned.
							Task mineTask = potentialAction.task == Task.BuildMetalMine ? Task.MineMetal :
											potentialAction.task == Task.BuildGemMine ? Task.MineGem :
											potentialAction.task == Task.BuildGoldMine ? Task.MineGold :
											potentialAction.task == Task.BuildObsidianMine ? Task.MineObsidian : Task.Unassigned;
							// A second order is queued behind the build: wait one unit at the ore,
							// then mine it. This is why one build task can add two orders to the
							// count.
							order = FollowerOrder.Create().SetAndClear( mineTask, ore, tasks.GetCommandments( potentialAction ), FollowerModel.Miner, potentialAction.GetHighestReason() )
								.AddAction( Action.Create<global::Skynet.Actions.Wait>().Set( true, 1, false, ore ) )
								.AddAction( Action.Create<Actions.Mine>().Set( true, null, ore ) );

							agent.AddOrder( order );

							lastTile = ore.centerTile;
							// Subtracts zero when the build was unaffordable, because metalCost
							// was set to zero above.
							homeCityMetals -= metalCost;
							FollowerActionTracker.ActionPerformed( potentialAction.task );
						}

						break;
					}
				case Task.DestroyMetalMine:
				case Task.DestroyGemMine:
				case Task.DestroyGoldMine:
				case Task.DestroyObsidianMine:
					{
						Word oreWord;
						OreType oreType;
						if ( !GetOreTypeAndOreWordFromPotentialAction( potentialAction.task, out oreWord, out oreType ) ) break;
						if ( !WordDiscovery.instance.IsWordDiscovered( oreWord ) ) break;

						var ownMineList = ListPool<Mine>.Instance.Borrow();

						// Scans every map mine of this ore type and keeps those on the follower's
						// island; influence is not used here.
						List<Mine> mineList = map.GetMineListByType( oreType );
						foreach ( var mine in mineList )
						{
							if ( mine.ore.oreType == oreType && mine.island == follower.island )
								ownMineList.Add( mine );
						}

						PotentialTarget<Mine> bestMine = GetBestTarget<Mine>( follower, lastTile, timeUnitsAvailable, tasks, potentialAction, ownMineList, null, DestroyMine.isValidTarget );
						Mine mine2 = bestMine.item;
						ListPool<Mine>.Instance.Release( ownMineList );

						if ( mine2 != null )
						{
							FollowerOrder order = FollowerOrder.Create().SetAndClear( potentialAction.task, mine2, tasks.GetCommandments( potentialAction ), FollowerModel.Miner, potentialAction.GetHighestReason() )
								.AddAction( Action.Create<WalkToTarget>().Set( bestMine.pathCost, false, mine2 ) )
								.AddAction( Action.Create<DestroyMine>().Set( true, mine2, false, oreType ) );
							if ( !agent.AddOrder( order ) ) break;
							lastTile = mine2.centerTile;
							FollowerActionTracker.ActionPerformed( potentialAction.task );
						}

						break;
					}

				case Task.HuntFriendly:
					{
						// The hunt's metal cost depends on the metal still in the local budget and
						// must not exceed it.
						float metalCost = FollowerHunt.GetMetalCost( follower, homeCityMetals );
						if ( metalCost > homeCityMetals )
							break;

						var animals = ListPool<Animal>.Instance.Borrow();
						// Friendly hunting targets antelope and ostrich; only animals within the
						// follower's range are eligible.
						map.AddAnimalsOfTypeTo( AnimalType.Antelope, animals );
						map.AddAnimalsOfTypeTo( AnimalType.Ostrich, animals );
											
						var target = GetBestTarget<Animal>( follower, lastTile, timeUnitsAvailable, tasks, potentialAction, animals, null, a => Map.AnimalInFollowerRange( a, follower ) );

						ListPool<Animal>.Instance.Release( animals );
						Animal animal = target.item;
						if ( animal != null )
						{
							// The hunting permission check runs after the target is chosen, so a
							// disallowed best target drops the task.
							if ( !FollowerHunt.IsHuntingAllowed( follower, animal.animalType ) )
								break;

							// Long paths are split into two walks via the path's middle point.
							// E.g. a 10-point path walks 5 units to point 5, then 5 more to the
							// animal.
							bool isWalkingSplit = target.path.Count > 8;

							FollowerOrder order = FollowerOrder.Create().SetAndClear( Task.HuntFriendly, animal, tasks.GetCommandments( potentialAction ), FollowerModel.Hunter, potentialAction.GetHighestReason() );

							if ( isWalkingSplit )
							{
								// The middle tile is read from the path GetBestTarget stored on
								// the returned target.
								Tile pathMiddle = island.GetTile( target.path[ target.path.Count / 2 ] );
								order.AddAction( Action.Create<WalkToTarget>().Set( target.path.Count / 2, false, pathMiddle ) );
							}

							// The last argument differs from the other walks in this file, used
							// for the moving animal target.
							order.AddAction( Action.Create<WalkToTarget>().Set( isWalkingSplit ? target.path.Count / 2 : target.path.Count, false, animal, true ) );
							order.AddAction( Action.Create<FollowerHunt>().Set( true, animal, metalCost ) );
							// After the hunt the follower walks back home, costed at the full path
							// length.
							order.AddAction( Action.Create<WalkToTarget>().Set( target.path.Count, false, follower.homeTile ) );

							if ( !agent.AddOrder( order ) ) break;

							// lastTile is set to the animal's tile even though the order ends with
							// the walk home.
							lastTile = animal.centerTile;
							// Only a positive cost is deducted from the budget.
							if ( metalCost > 0f )
							{
								homeCityMetals -= metalCost;
							}
							FollowerActionTracker.ActionPerformed( Task.HuntFriendly );
						}

						break;
					}

				case Task.HuntDangerous:
					{
						float metalCost = FollowerHunt.GetMetalCost( follower, homeCityMetals );
						if ( metalCost > homeCityMetals )
							break;

						var animals = ListPool<Animal>.Instance.Borrow();
						// Dangerous hunting targets lions, hyenas and hippos, with the same range
						// filter as friendly hunting.
						map.AddAnimalsOfTypeTo( AnimalType.Lion, animals );
						map.AddAnimalsOfTypeTo( AnimalType.Hyena, animals );
						map.AddAnimalsOfTypeTo( AnimalType.Hippo, animals );

						var target = GetBestTarget<Animal>( follower, lastTile, timeUnitsAvailable, tasks, potentialAction, animals, null, a => Map.AnimalInFollowerRange( a, follower ) );
						ListPool<Animal>.Instance.Release( animals );
						
						Animal animal = target.item;
						if ( animal != null )
						{							
							bool isWalkingSplit = target.path.Count > 8;
														
							FollowerOrder order = FollowerOrder.Create().SetAndClear( Task.HuntDangerous, animal, tasks.GetCommandments( potentialAction ), FollowerModel.Hunter, potentialAction.GetHighestReason() );

							if ( isWalkingSplit )
							{
								Tile pathMiddle = island.GetTile( target.path[ target.path.Count / 2 ] );
								// Unlike the friendly hunt, the first half walk and the walk home
								// are costed from pathCost rather than path length.
								order.AddAction( Action.Create<WalkToTarget>().Set( target.pathCost / 2, false, pathMiddle ) );
							}

							order.AddAction( Action.Create<WalkToTarget>().Set( isWalkingSplit ? target.path.Count / 2 : target.path.Count, false, animal, true ) );
							order.AddAction( Action.Create<FollowerHunt>().Set( true, animal, metalCost ) );
							order.AddAction( Action.Create<WalkToTarget>().Set( target.pathCost, false, follower.homeTile ) );

							if ( !agent.AddOrder( order ) ) break;

							// This order ends at home, so the next task is planned from the home
							// tile.
							lastTile = follower.homeTile;
							homeCityMetals -= metalCost;
							FollowerActionTracker.ActionPerformed( Task.HuntDangerous );
						}

						break;
					}

				case Task.DestroyAnimals:
					{
						// Destroying animals considers all five species across the map, limited
						// only to the follower's island.
						var animals = ListPool<Animal>.Instance.Borrow();
						map.AddAnimalsOfTypeTo( AnimalType.Antelope, animals );
						map.AddAnimalsOfTypeTo( AnimalType.Ostrich, animals );
						map.AddAnimalsOfTypeTo( AnimalType.Lion, animals );
						map.AddAnimalsOfTypeTo( AnimalType.Hyena, animals );
						map.AddAnimalsOfTypeTo( AnimalType.Hippo, animals );

						var target = GetBestTarget<Animal>( follower, lastTile, timeUnitsAvailable, tasks, potentialAction, animals, null, a => a.island == follower.island );
						ListPool<Animal>.Instance.Release( animals );

						Animal animal = target.item;
						if( animal != null )
						{
							FollowerOrder order = FollowerOrder.Create().SetAndClear( Task.DestroyAnimals, animal, tasks.GetCommandments( potentialAction ), FollowerModel.Warrior, potentialAction.GetHighestReason())
								.AddAction( Action.Create<WalkToTarget>().Set( target.pathCost, false, animal ) )
								.AddAction( Action.Create<FollowerKillAnimal>().Set( true, animal ) );
							if ( !agent.AddOrder( order ) ) break;
							lastTile = animal.centerTile;
							FollowerActionTracker.ActionPerformed( Task.DestroyAnimals );
						}

						break;
					}

				case Task.ScareOffAnimals:
					{
						// A fresh set joins friendly and dangerous animals in the influence;
						// eligible ones must have their habitat in range of the follower.
						var animals = new HashSet<Animal>( influence.friendlyAnimals );
						animals.UnionWith( influence.dangerousAnimals );
						var target = GetBestTarget( follower, lastTile, timeUnitsAvailable, tasks, potentialAction, animals, null, a => ScareAnimal.AnimalHabitatInRange( a, follower ) );
						Animal animal = target.item;
						
						if( animal != null )
						{
							FollowerOrder order = FollowerOrder.Create().SetAndClear( Task.ScareOffAnimals, animal, tasks.GetCommandments( potentialAction ), FollowerModel.Warrior, potentialAction.GetHighestReason() )
								.AddAction( Action.Create<WalkToTarget>().Set( target.pathCost, false, animal ) )
								.AddAction( Action.Create<ScareAnimal>().Set( true, 4, animal, 2 ) );
							if ( !agent.AddOrder( order ) ) break;

							lastTile = animal.centerTile;
							FollowerActionTracker.ActionPerformed( Task.ScareOffAnimals );
						}

						break;
					}

				case Task.Reproduce:
					{
						// With no foundations on the task, the follower must pass the city's child
						// checks; any foundation skips them.
						bool getPermission = potentialAction.affectedBy.Count == 0;

						if ( getPermission )
						{
							int childCount = 0;
							foreach ( Follower follower1 in follower.homeCity.followers )
							{
								childCount += follower1.children.Count;
							}

							// Subtracts the free follower slots from the children in the city.
							// E.g. cap 20 with 15 followers and 8 children gives 8 - 5 = 3.
							int notOwnedChildren = childCount - ( Values.map.followerCap - follower.homeCity.followers.Count );
							int riteParticipants = follower.homeCity.riteParticipants;
							// Children counted above plus followers already booked for a rite are
							// compared with enoughChildrenInCity.
							bool enoughChildrenForCity = notOwnedChildren + riteParticipants >= vFollower.enoughChildrenInCity;

							bool childInCityWithEnoughAge = false;

							// A child of this follower older than ageToMoveOut also blocks
							// reproducing.
							foreach ( ChildData child in follower.children )
							{
								if ( child.myAge > vFollower.ageToMoveOut )
								{
									childInCityWithEnoughAge = true;
									break;
								}
							}

							if ( enoughChildrenForCity || childInCityWithEnoughAge )
								break;
						}

						var potentials = follower.homeCity.riteTiles;

						// Chooses among the city's rite tiles with no validity predicate; claimed
						// ones are still dropped by GetBestTarget.
						var target = GetBestTarget<Tile>( follower, lastTile, timeUnitsAvailable, tasks, potentialAction, potentials );
						Tile tile = target.item;
						if ( tile != null )
						{
							FollowerOrder order = FollowerOrder.Create().SetAndClear( Task.Reproduce, tile, tasks.GetCommandments( potentialAction ), FollowerModel.Lovemaker, potentialAction.GetHighestReason() )
								.AddAction( Action.Create<WalkToTarget>().Set( target.pathCost, false, tile ) )
								.AddAction( Action.Create<Rite>().Set( follower, true ) );
							if ( !agent.AddOrder( order ) )
								break;

							lastTile = tile;
							FollowerActionTracker.ActionPerformed( Task.Reproduce );

							// Raises the city's rite count, which the permission check above reads
							// for later followers.
							follower.homeCity.riteParticipants++;
						}

						break;
					}

				case Task.Socialise:
					{
						var cWordDiscovery = WordDiscovery.instance;

						// Socialising needs the word discovered, at least two followers, room
						// under the socialiser cap, and enough headroom so one more increase stays
						// below maxSocialActivness.
						if ( !cWordDiscovery.IsWordDiscovered( Word.Socialise ) || follower.homeCity.followers.Count < 2 || follower.homeCity.socialRiteParticipants > vFollower.maxFollowersSocialising || follower.socialActiveness >= vFollower.maxSocialActivness - vFollower.socialActivenessSocialisingIncrease )
							break;

						var socialTiles = follower.homeCity.socialRiteTiles;

						var target = GetBestTarget<Tile>( follower, lastTile, timeUnitsAvailable, tasks, potentialAction, socialTiles );
						Tile tile = target.item;
						if ( tile != null )
						{
							// Two semaphores pair this follower's actions with the spawned
							// partner; they are shared by the partner spawn and the waits below.
							var resetSpawn = new Semaphore();
							var setSpawn = new Semaphore();

							FollowerOrder order = FollowerOrder.Create().SetAndClear( Task.Socialise, tile, tasks.GetCommandments( potentialAction ), FollowerModel.Socialiser, potentialAction.GetHighestReason() );

							var spawnTile = new List<Tile>();
							// Candidate partner spawn points sit four tiles left or right and one
							// tile up or down from the rite tile.
							spawnTile.Add( island.GetTile( new Point { x = tile.x + 4, y = tile.y + 1 } ) );
							spawnTile.Add( island.GetTile( new Point { x = tile.x + 4, y = tile.y - 1 } ) );
							spawnTile.Add( island.GetTile( new Point { x = tile.x - 4, y = tile.y + 1 } ) );
							spawnTile.Add( island.GetTile( new Point { x = tile.x - 4, y = tile.y - 1 } ) );
							// Drops positions off the island and below sea level.
							spawnTile.RemoveAll( t => t == null || t.height == Tile.Height.BelowSea);

							// Falls back to the rite tile itself when no candidate remains.
							Tile resolvedSpawnTile = spawnTile.Count > 0 ? spawnTile.Random().value : tile;

							// A coin flip decides which side starts; the partner gets the opposite
							// value.
							bool leftIsInitiator = UnityEngine.Random.value < 0.5f;

							// Order: spawn partner, walk to the rite tile, wait for the partner's
							// reset signal, signal the partner, then run the rite facing the spawn
							// point.
							order.AddAction( Action.Create<SpawnSocialisePartner>().Set( true, resolvedSpawnTile, setSpawn, resetSpawn, !leftIsInitiator ) );
							order.AddAction( Action.Create<WalkToTarget>().Set( target.pathCost, true, tile ) );
							order.AddAction( Action.Create<WaitForSemaphore>().Set( resetSpawn, true, true, null ) );
							order.AddAction( Action.Create<SignalSemaphore>().Set( setSpawn, true ) );
							order.AddAction( Action.Create<SocialiseRite>().Set( follower, true, resolvedSpawnTile.point, leftIsInitiator ) );
							if ( !agent.AddOrder( order ) ) 
								break;

							lastTile = tile;
							FollowerActionTracker.ActionPerformed( Task.Socialise );

							// Raises the city's social rite count, which the
							// maxFollowersSocialising check reads for later followers.
							follower.homeCity.socialRiteParticipants++;
						}

						break;
					}


					case Task.FishAtSea:
					{
						// Sea fishing needs a harbor; schools come from the island's fish manager.
						if ( !follower.homeCity.HasHarbor ) break;

						var fishSchools = island.fishManager.fishSchools;
						var target = GetBestTarget<FishSchool>( follower, lastTile, timeUnitsAvailable, tasks, potentialAction, fishSchools, null, Actions.FishAtSea.isValidStartTarget );
						FishSchool fishschool = target.item;

						if ( fishschool != null )
						{
							Vector3 posCurrent = fishschool.gameObject.transform.position;
							// Finds a coast tile of the home city near the school's world
							// position, with its distance to the school.
							TileAndDistance tileInRange = TileAndDistanceManager.FindCoastSpawnTile( follower.homeCity, posCurrent );

							// A school too far from any reachable coast tile is skipped, so the
							// boat trip stays bounded.
							if ( tileInRange.distance > IslandFishManager.values.schoolMinHarbourDistance )
							{
								Debug.Log("found fish school but no harbour was close enough");
								break;
							}

							// The same sea time is used for the trip out and the trip back.
							int distTime = Actions.TravelAtSea.GetTimeUnitsBySeaDistance( tileInRange.distance);
							// Walk to the coast, sail to the school's flat position, fish, then
							// sail back to the same coast tile.
							FollowerOrder order = FollowerOrder.Create().SetAndClear( Task.FishAtSea, null, tasks.GetCommandments( potentialAction ), FollowerModel.SpearFisher, potentialAction.GetHighestReason() )
								.AddAction( Action.Create<WalkToTarget>().Set( target.pathCost, false, tileInRange.tile ) )
								.AddAction( Action.Create<TravelAtSea>().Set( false, distTime, posCurrent.ToFlatV2(), null, follower.island, null ) )
								.AddAction( Action.Create<global::Skynet.Actions.FishAtSea>().Set( true, fishschool, 0f ) )
								.AddAction( Action.Create<TravelAtSea>().Set( false, distTime, default (Vector2), null, follower.island, tileInRange.tile ) );

							if ( !agent.AddOrder( order ) ) break;
							lastTile = tileInRange.tile;
							FollowerActionTracker.ActionPerformed( Task.FishAtSea );
						}

						break;
					}
										
				case Task.FeedFish:
					{
						// Feeding fish additionally requires the fish word to be discovered; the
						// rest mirrors sea fishing.
						if ( !WordDiscovery.instance.IsWordDiscovered( Word.Fish ) ) break;
						if ( !follower.homeCity.HasHarbor ) break;

						var fishSchools = island.fishManager.fishSchools;

						var target = GetBestTarget<FishSchool>( follower, lastTile, timeUnitsAvailable, tasks, potentialAction, fishSchools, null, Actions.FeedFish.isValidStartTarget );
						FishSchool fishschool = target.item;

						if ( fishschool != null )
						{
							Vector3 posCurrent = fishschool.gameObject.transform.position;

							TileAndDistance tileInRange = TileAndDistanceManager.FindCoastSpawnTile(follower.homeCity, posCurrent);

							if ( tileInRange.distance > IslandFishManager.values.schoolMinHarbourDistance )
							{
								Debug.Log("found fish school but no harbour was close enough");
								break;
							}

							int distTime = Actions.TravelAtSea.GetTimeUnitsBySeaDistance( tileInRange.distance );
							FollowerOrder order = FollowerOrder.Create().SetAndClear( Task.FeedFish, fishschool, tasks.GetCommandments( potentialAction ), FollowerModel.SpearFisher, potentialAction.GetHighestReason() )
								.AddAction( Action.Create<WalkToTarget>().Set( target.pathCost, false, tileInRange.tile ) )
								.AddAction( Action.Create<TravelAtSea>().Set( false, distTime, posCurrent.ToFlatV2(), null, follower.island, null ) )
								.AddAction( Action.Create<global::Skynet.Actions.FeedFish>().Set( true, 0f, fishschool ) )
								.AddAction( Action.Create<TravelAtSea>().Set( false, distTime, default(Vector2), null, follower.island, tileInRange.tile ) );

							if ( !agent.AddOrder( order ) ) 
								break;
							lastTile = tileInRange.tile;
							FollowerActionTracker.ActionPerformed( Task.FeedFish );
						}

						break;
					}

				case Task.Distribute:
					{
						break;
					}

				case Task.EatFollower:
					{
						// Each time this task is reached below the threshold the motivation only
						// grows by one; the order comes once the threshold is reached.
						if( follower.cannibalMotivation < follower.cannibalThreshold )
						{
							follower.cannibalMotivation++;
						}
						else
						{
							// Targets a follower of the home city other than this one, passed as
							// the ignored item.
							var target = GetBestTarget<Follower>( follower, lastTile, timeUnitsAvailable, tasks, potentialAction, follower.homeCity.followers, follower );
							Follower pFollower = target.item;
							if ( pFollower != null )
							{
								// Motivation resets as soon as a target is found, before the order
								// is queued.
								follower.ResetCannibalMotivation();

								var newOrder = FollowerOrder.Create().SetAndClear( Task.EatFollower, pFollower, tasks.GetCommandments( potentialAction ), FollowerModel.Cannibal, potentialAction.GetHighestReason() )
									.AddAction( Action.Create<WalkToTarget>().Set( target.pathCost, false, pFollower.homeHut, false ) )
									.AddAction( Action.Create<EatFollower>().Set( true, pFollower ) );
								if ( !agent.AddOrder( newOrder ) ) break;

								lastTile = pFollower.homeHut.centerTile;
								FollowerActionTracker.ActionPerformed( Task.EatFollower );
							}
						}						

						break;
					}

				case Task.FeedFriendly:
					{
						// A cost of zero or less means there is no food to give, so the task is
						// skipped.
						float totalFoodCost = FeedAnimal.GetFoodCost( follower, follower.food );
						if ( totalFoodCost <= 0f ) break;

						var animals = new HashSet<Animal>( influence.friendlyAnimals );
						// Only animals whose fertility is below their fertilityPop value are fed.
						var target = GetBestTarget( follower, lastTile, timeUnitsAvailable, tasks, potentialAction, animals, null, a => a.fertility < a.aValues.fertilityPop );
						Animal animal = target.item;
						if ( animal != null )
						{
							FollowerOrder order = FollowerOrder.Create().SetAndClear( Task.FeedFriendly, animal, tasks.GetCommandments( potentialAction ), FollowerModel.Hunter, potentialAction.GetHighestReason() )
								.AddAction( Action.Create<WalkToTarget>().Set( target.pathCost, false, animal ) )
								.AddAction( Action.Create<FeedAnimal>().Set( true, animal, totalFoodCost, Task.FeedFriendly ) );
							if ( !agent.AddOrder( order ) ) break;
							lastTile = animal.centerTile;
							FollowerActionTracker.ActionPerformed( Task.FeedFriendly );
						}

						break;
					}

				case Task.FeedDangerous:
					{
						float totalFoodCost = FeedAnimal.GetFoodCost( follower, follower.food );
						if ( totalFoodCost <= 0f ) break;

						var animals = new HashSet<Animal>( influence.dangerousAnimals );
						var target = GetBestTarget( follower, lastTile, timeUnitsAvailable, tasks, potentialAction, animals, null, a => a.fertility < a.aValues.fertilityPop);
						Animal animal = target.item;
						if ( animal != null )
						{
							FollowerOrder order = FollowerOrder.Create().SetAndClear( Task.FeedDangerous, animal, tasks.GetCommandments( potentialAction ), FollowerModel.Hunter, potentialAction.GetHighestReason() )
								.AddAction( Action.Create<WalkToTarget>().Set( target.pathCost, false, animal ) )
								.AddAction( Action.Create<FeedAnimal>().Set( true, animal, totalFoodCost, Task.FeedDangerous ) );
							if ( !agent.AddOrder( order ) ) break;
							lastTile = animal.centerTile;
							FollowerActionTracker.ActionPerformed( Task.FeedDangerous );
						}

						break;
					}

				case Task.Eat:
					{
						// Lowers the hunger target: above the overfed level it drops to that
						// level; otherwise above hungerNormalPercentage times hungerMax it drops
						// to that. E.g. 0.5 and 100 give a target of 50. No order is added.
						if ( follower.hungerLevel > follower.overfedLevel )
						{
							follower.SetTargetHungerLevel( follower.overfedLevel );
						}
						else if ( follower.hungerLevel > vFollower.hungerNormalPercentage * vFollower.hungerMax )
						{
							follower.SetTargetHungerLevel( vFollower.hungerNormalPercentage * vFollower.hungerMax );
						}

						FollowerActionTracker.ActionPerformed( Task.Eat );

						break;
					}

				case Task.Fast:
					{
						// Only acts when hunger is not already at hungerMax: at or below the
						// overfed level it targets the normal level, above it the maximum.
						if ( follower.hungerLevel != vFollower.hungerMax )
						{
							if ( follower.hungerLevel <= follower.overfedLevel )
							{
								follower.SetTargetHungerLevel( vFollower.hungerNormalPercentage * vFollower.hungerMax );
							}
							else if ( follower.hungerLevel > follower.overfedLevel )
							{
								follower.SetTargetHungerLevel( vFollower.hungerMax );
							}

							FollowerActionTracker.ActionPerformed( Task.Fast );
						}

						break;
					}

				case Task.Terraform:
					{
						CityTerraformProject currentProject = null;

						float currentPrio = 0f;
						Word targetBiome = Word.Unassigned;
						// Picks the biome word with the highest priority; ties go to the later
						// entry because of >=, and entries below zero are never chosen.
						foreach ( var item in potentialAction.targetPriorities )
						{
							if ( item.Value >= currentPrio )
							{
								currentPrio = item.Value;
								targetBiome = item.Key;
							}
						}

						// Unassigned remains when there are no entries or all priorities are
						// negative.
						if ( targetBiome == Word.Unassigned )
							break;

						// Remembered so the bulletin below is only sent when this pass starts a
						// new project.
						bool projectExists = follower.homeCity.terraformProject != null;

						// An existing project for the same biome is reused after refreshing its
						// work tiles; a different biome replaces it.
						if ( projectExists && follower.homeCity.terraformProject.GetTargetBiome() == targetBiome )
						{
							currentProject = follower.homeCity.terraformProject;
							currentProject.UpdateWorkTiles();
						}
						else
						{
							if ( projectExists )
							{
								follower.homeCity.terraformProject = null;
							}

							currentProject = CityTerraformProject.Create( follower, targetBiome );

							if ( currentProject == null )
							{
								break;
							}

							// A new project is only kept when it has work tiles.
							if ( currentProject.workTiles.Count > 0 )
							{
								follower.homeCity.terraformProject = currentProject;
							}
							else
							{
								follower.homeCity.terraformProject = null;
								break;
							}
						}

						// Picks a random unclaimed work tile; with none left the project is
						// dropped from the city.
						Maybe<Tile> targetTile = currentProject.workTiles.Where( t => !t.isClaimed ).ToList().RandomElement();
						if( !targetTile.HasValue )
						{
							follower.homeCity.terraformProject = null;
							break;
						}

						Tile terraformTile = targetTile.Value;

						var pathPoints = new List<Point>();
						// Unlike GetBestTarget, this cost is the raw path cost without the stamina
						// scaling.
						island.FindPath( lastTile, terraformTile, pathPoints, false );
						int pathCost = TimeUnitCosts.GetCostForPath( pathPoints );

						if ( pathCost > timeUnitsAvailable )
							break;

						var order = FollowerOrder.Create().SetAndClear( Task.Terraform, terraformTile, tasks.GetCommandments( potentialAction ), FollowerModel.Terraformer, potentialAction.GetHighestReason() );

						PotentialTarget<Tile> waterTile = default( PotentialTarget<Tile> );

						// Turning a non-jungle tile into jungle or savannah first needs water, so
						// a gather step is added.
						if ( ( targetBiome == Word.Jungle || targetBiome == Word.Savannah ) && !TileHelpers.IsJungle( terraformTile.centerTile.type ) )
						{
							// The water source is searched from the terraform tile, not from
							// lastTile.
							waterTile = GetBestTarget<Tile>( follower, terraformTile, timeUnitsAvailable, tasks, potentialAction, currentProject.waterSourceTiles );
							if ( waterTile.item == null )
							{
								currentProject = null;
								break;
							}

							order.AddAction( Action.Create<WalkToTarget>().Set( waterTile.pathCost, false, waterTile.item ) );
							order.AddAction( Action.Create<GatherWater>().Set( true, waterTile.item, currentProject ) );
						}

						// The walk to the terraform tile starts from the water tile when one was
						// gathered, otherwise from lastTile.
						order.AddAction( Action.Create<WalkToTarget>().Set( TileHelpers.Distance( waterTile.item ?? lastTile, terraformTile ), false, terraformTile ) );
						order.AddAction( Action.Create<global::Skynet.Actions.Terraform>().Set( true, terraformTile, currentProject, pourGatheredWater : false ) );

						if ( !agent.AddOrder( order ) )
							break;

						lastTile = terraformTile;
						FollowerActionTracker.ActionPerformed( Task.Terraform );

						// The bulletin goes out only when no project existed before this task.
						if ( !projectExists )
						{
							currentProject.SendBulletinMessage( follower.homeCity );
						}
						break;
					}
				
				case Task.DontTradeProperty:
					{
						if ( !WordDiscovery.instance.IsWordDiscovered( Word.Trade ) )
							break;

						// Lowers the home city's trade desire for each resource word with a
						// positive priority on the task; no order is added.
						var cProps = follower.homeCity.cProps;

						if ( potentialAction.GetTargetPriority( Word.Food ) > 0f )
						{
							cProps.trade.ReduceTradeDesire( Resource.Food );
						}

						if ( potentialAction.GetTargetPriority( Word.Metals ) > 0f )
						{
							cProps.trade.ReduceTradeDesire( Resource.Metal );
						}

						if ( potentialAction.GetTargetPriority( Word.Gems ) > 0f )
						{
							cProps.trade.ReduceTradeDesire( Resource.Gems );
						}

						if ( potentialAction.GetTargetPriority( Word.Gold ) > 0f )
						{
							cProps.trade.ReduceTradeDesire( Resource.Gold );
						}

						if ( potentialAction.GetTargetPriority( Word.Obsidian ) > 0f )
						{
							cProps.trade.ReduceTradeDesire( Resource.Obsidian );
						}

						break;
					}

				case Task.DestroyTrade:
					{
						if ( !WordDiscovery.instance.IsWordDiscovered( Word.Trade ) )
							break;

						City thisCity = follower.homeCity;
						var cities = follower.map.cities;

						// For every city currently traded with, the home city's trade desires are
						// reset and commandment-prohibited trade is flagged.
						foreach ( var city in cities )
						{
							if ( !thisCity.cProps.trade.IsTrading( city ) )
								continue;

							CityTrade trade = thisCity.cProps.trade;
							trade.ResetTradeDesires();
							trade.commandmentProhibitedTrade = true;
						}

						break;
					}

				case Task.CreateAlliance:
					{
						City thisCity = follower.homeCity;
						var opinions = ListPool<CityOpinion>.Instance.Borrow();
						thisCity.cityRelations.GetAllFriendlyOpinions( opinions);

						// The first friendly opinion at Love without a commanded alliance gets
						// one; the loop then stops, so Like opinions after it are not touched.
						foreach ( var opinion in opinions )
						{
							CityFeelings feeling = opinion.GetCurrentFeeling();
							if ( !opinion.allianceCommandedByGod && feeling == CityFeelings.Love )
							{
								// Concern is raised to at least the minimum needed for alliance or
								// war.
								if(opinion.Concern < DiplomacyRules.instance.minimumConcernToAllianceOrWar)
								{
									opinion.Concern = DiplomacyRules.instance.minimumConcernToAllianceOrWar;
								}

								opinion.allianceCommandedByGod = true;
								opinion.allianceInclination = 100f;
								break;
							}
							else if( feeling == CityFeelings.Like)
							{
								// A Like opinion is nudged via the create-alliance effect rather
								// than being allied directly.
								thisCity.cityRelations.ChangeOpinionOfCity( opinion.theirCity, OpinionAffectedBy.CreateAllianceCommandment );
							}
						}

						ListPool<CityOpinion>.Instance.Release( opinions );
						break;
					}

				case Task.DestroyAlliance:
					{
						City thisCity = follower.homeCity;
						var opinions = ListPool<CityOpinion>.Instance.Borrow();
						thisCity.cityRelations.GetAllFriendlyOpinions(opinions);

						foreach ( var opinion in opinions )
						{
							if ( opinion.allianceActive )
							{
								thisCity.cProps.diplomacy.BreakAlliance( opinion );
							}
						}

						ListPool<CityOpinion>.Instance.Release( opinions );
						break;
					}

				case Task.CreateWar:
					{
						City thisCity = follower.homeCity;
						// No new war pressure is added while the city is already at war.
						if ( thisCity.cityRelations.IsCurrentlyAtWar() ) break;

						float warIncrease = 0f;

						//this commandment goes over all commandments to check if any of them have the commandment we're looking at right now (also the one we're looking at right now), the first one this city follows is used to get the inclination of
						foreach ( var commandment in CommandmentManager.instance.commandments )
						{
							// A direct commandment sets the full increase; any later match,
							// including an association, overwrites the value.
							if ( commandment.FollowingCities.Contains( follower.homeCity ) && commandment.foundation.target == Word.War && commandment.foundation.action == Verb.Produce )
							{
								warIncrease = DiplomacyRules.instance.createWarInclinationIncrease;
							}

							foreach ( var association in commandment.associations )
							{
								// An association match gives half the increase. E.g. an increase
								// of 10 becomes 5 if an association is the last match seen.
								if ( association.IsFollowedByCity( follower.homeCity ) && association.foundation.target == Word.War && association.foundation.action == Verb.Produce )
								{
									warIncrease = DiplomacyRules.instance.createWarInclinationIncrease / 2f;
								}
							}
						}

						var opinions = ListPool<CityOpinion>.Instance.Borrow();
						thisCity.cityRelations.GetAllHostileOpinions( opinions );

						foreach ( var opinion in opinions )
						{
							CityFeelings feeling = opinion.GetCurrentFeeling();
							// Hated cities not yet at war gain war inclination; disliked ones only
							// have their opinion changed.
							if ( feeling == CityFeelings.Hate && !opinion.atWar )
							{
								opinion.warInclination += warIncrease;
							}
							else if( feeling == CityFeelings.Dislike)
							{
								thisCity.cityRelations.ChangeOpinionOfCity( opinion.theirCity, OpinionAffectedBy.WageWarCommandment );
							}
						}

						ListPool<CityOpinion>.Instance.Release( opinions );
						break;
					}

				case Task.DestroyWar:
					{
						City thisCity = follower.homeCity;
						var opinions = ListPool<CityOpinion>.Instance.Borrow();
						thisCity.cityRelations.GetAllHostileOpinions( opinions );

						foreach ( var opinion in opinions )
						{
							// Every hostile opinion with positive war inclination is zeroed and
							// gets the stop-war effect.
							if ( opinion.warInclination > 0f )
							{
								opinion.warInclination = 0f;
								thisCity.cityRelations.ChangeOpinionOfCity( opinion.theirCity, OpinionAffectedBy.StopWarCommandment );
							}
						}

						ListPool<CityOpinion>.Instance.Release( opinions );
						break;
					}

				case Task.KillFollower:
					{
						// Targets any follower in the influence other than this one.
						var target = GetBestTarget<Follower>( follower, lastTile, timeUnitsAvailable, tasks, potentialAction, influence.followers, follower );
						Follower pFollower = target.item;
						if ( pFollower != null )
						{
							var newOrder = FollowerOrder.Create().SetAndClear( Task.KillFollower, pFollower, tasks.GetCommandments( potentialAction ), FollowerModel.Warrior, potentialAction.GetHighestReason() )
								.AddAction( Action.Create<WalkToTarget>().Set( target.pathCost, false, pFollower.homeHut, false ) )
								.AddAction( Action.Create<KillFollower>().Set( true, pFollower ) );
							if ( !agent.AddOrder( newOrder ) ) break;

							lastTile = pFollower.homeHut.centerTile;

							FollowerActionTracker.ActionPerformed( Task.KillFollower );
						}
						break;
					}
				
				case Task.BuildMonument:
					{
						City city = follower.homeCity;
						CityMonument monument = city.cProps.monument;

						// Nothing to do when the monument is not set up, already complete, claimed
						// by another follower, or not buildable.
						if( !monument.IsInitialized
							|| monument.MonumentObject.IsFullyBuilt
							|| monument.isClaimed
							|| !monument.BuildIsPossible )
						{
							break;
						}

						// A monument step needs at least 5 time units left.
						if ( timeUnitsAvailable < 5 )
							break;

						// We can only build this monument in so far that we haven't picked tiles to build it on yet
						if ( !monument.IsErected )
						{
							// Before erection, the tiles are chosen and the building project is
							// started if missing; without tiles the task is skipped.
							monument.ChooseTiles();

							if ( !monument.AreTilesSet )
								break;

							if( monument.buildingProject == null )
							{
								monument.StartBuildingProject();
							}

							FollowerOrder order = FollowerOrder.Create().SetAndClear( Task.BuildMonument, monument, tasks.GetCommandments( potentialAction ), FollowerModel.Builder, potentialAction.GetHighestReason() );
							// The walk cost is the straight distance to the monument center.
							order.AddAction( Action.Create<WalkToTarget>().Set( TileHelpers.Distance( lastTile, monument.centerTile ), false, monument ) );
							order.AddAction( Action.Create<ErectMonument>().Set( true, monument ) );

							if ( !agent.AddOrder( order ) )
								break;

							lastTile = monument.centerTile;
						}
						else
						{
							// After erection, a completed project is replaced by a new one before
							// checking debts.
							if ( monument.buildingProject.IsComplete )
							{
								monument.StartBuildingProject();
							}

							BuildingProject project = monument.buildingProject;
							// Each debt is capped at 100 for the stock check. E.g. a gem debt of
							// 250 with 120 gems stored is allowed, since 120 is at least 100.
							int maxTradableAmount = 100;
							int remainingGems = Mathf.Min( project.GetDebtByResource( Resource.Gems ), maxTradableAmount );
							int remainingGold = Mathf.Min( project.GetDebtByResource( Resource.Gold ), maxTradableAmount );
							int remainingObsidian = Mathf.Min( project.GetDebtByResource( Resource.Obsidian ), maxTradableAmount );

							// The uncapped debts only decide whether a resource is part of the
							// project at all.
							int innateRemainingGems = project.GetDebtByResource( Resource.Gems );
							int innateRemainingGold = project.GetDebtByResource( Resource.Gold );
							int innateRemainingObsidian = project.GetDebtByResource( Resource.Obsidian );

							bool areGemsUsed = innateRemainingGems > 0;
							bool isGoldUsed = innateRemainingGold > 0;
							bool isObsidianUsed = innateRemainingObsidian > 0;

							int storedGems = follower.homeCity.cProps.storage.GetTotalGems();
							int storedGold = follower.homeCity.cProps.storage.GetTotalGold();
							int storedObsidian = follower.homeCity.cProps.storage.GetTotalObsidian();

							// A resource counts as usable only when the project needs it and
							// storage covers the capped debt.
							bool allowWithGems = areGemsUsed ? storedGems >= remainingGems : false;
							bool allowWithGold = isGoldUsed ? storedGold >= remainingGold : false;
							bool allowWithObsidian = isObsidianUsed ? storedObsidian >= remainingObsidian : false;

							bool buildCanBeProgressed = allowWithGems || allowWithGold || allowWithObsidian;

							// With no usable resource, desire to trade for each one that cannot be
							// used is raised and the task is skipped.
							if( !buildCanBeProgressed )
							{
								if( !allowWithGems )
									city.cProps.trade.IncreaseTradeDesire( Resource.Gems, false );
								if( !allowWithGold )
									city.cProps.trade.IncreaseTradeDesire( Resource.Gold, false );
								if( !allowWithObsidian )
									city.cProps.trade.IncreaseTradeDesire( Resource.Obsidian, false );
								break;
							}

							Resource resource = Resource.Undefined;

							List<Resource> possibleResources = ListPool<Resource>.Instance.Borrow();

							if( allowWithGems )
								possibleResources.Add( Resource.Gems );
							if( allowWithGold )
								possibleResources.Add( Resource.Gold );
							if( allowWithObsidian )
								possibleResources.Add( Resource.Obsidian );

							// One usable resource is picked at random; the list is non-empty here
							// because at least one allow flag is true.
							resource = possibleResources[ UnityEngine.Random.Range( 0, possibleResources.Count ) ];

							ListPool<Resource>.Instance.Release( possibleResources );

							FollowerOrder order = FollowerOrder.Create().SetAndClear( Task.BuildMonument, monument, tasks.GetCommandments( potentialAction ), FollowerModel.Builder, potentialAction.GetHighestReason() );
							order.AddAction( Action.Create<WalkToTarget>().Set( TileHelpers.Distance( lastTile, monument.centerTile ), false, monument ) );
							order.AddAction( Action.Create<ProgressBuildProject>().Set( true, resource, project ) );

							if ( !agent.AddOrder( order ) )
								break;

							lastTile = monument.centerTile;
						}

						break;
					}
				
				case Task.BuildExpertise:
					{
						City city = follower.homeCity;
						CityExpertise cityExpertise = city.cProps.expertise;

						var types = ListPool<ExpertiseType>.Instance.Borrow();

						// Fills the list with expertise types the city qualifies to build next; an
						// empty list ends the task.
						cityExpertise.QualifiedForNextBuildTier( types );

						if(types.Count == 0)
						{
							ListPool<ExpertiseType>.Instance.Release( types );
							break;
						}

						// One qualifying type is picked at random.
						ExpertiseType selectedType = types[ UnityEngine.Random.Range(0, types.Count ) ];
						ExpertiseBuilding building = cityExpertise.GetExpertiseBuilding( selectedType );

						if( building == null )
						{
							Tile buildCenter = null;
							var area = ListPool<Tile>.Instance.Borrow();
							// With no building yet, a buildable circle of radius 3 is searched
							// around the city.
							follower.homeCity.FindBestBuildableTileCircle( out buildCenter, area, 3 );

							if(buildCenter != null)
							{
								// The circle's tiles become obstructions before the data is added,
								// reserving the site.
								follower.homeCity.obstructions.AddObstructionTiles( area );

								CityExpertise.ExpertiseData data = cityExpertise.AddData( selectedType, buildCenter );
								if( data != null )
								{
									building = data.building;
								}
							}

							ListPool<Tile>.Instance.Release( area );
							ListPool<ExpertiseType>.Instance.Release( types );

							if( building == null )
							{
								break;
							}

						}
						else
						{
							// Buildings above tier 2 are not progressed further.
							if(building.CurrentTier > 2)
							{
								ListPool<ExpertiseType>.Instance.Release( types );
								break;
							}

							// GetDebtByResource returns an int, so the halving is integer
							// division. E.g. a debt of 7 gives a metal cost of 3.
							int metalCost = Mathf.FloorToInt( building.BuildingProject.GetDebtByResource( Resource.Metal ) / 2 );

							// Progress needs an unclaimed building tile, more time than
							// expertiseBuildTime, and more stored metal than the cost.
							if( !building.centerTile.isClaimed && timeUnitsAvailable > Values.follower.expertiseBuildTime && follower.homeCity.cProps.storage.totalMetal > metalCost )
							{
								building.AddProjectCost();
							}
							else
							{
								// Only a metal shortage raises trade desire; other failures just
								// skip the task.
								if( follower.homeCity.cProps.storage.totalMetal < metalCost )
								{
									city.cProps.trade.IncreaseTradeDesire( Resource.Metal, false );
								}
								ListPool<ExpertiseType>.Instance.Release( types );
								break;
							}
							
							ListPool<ExpertiseType>.Instance.Release( types );
						}

						// Both branches reach here with a building: walk to its center and
						// progress its project with metal.
						FollowerOrder order = FollowerOrder.Create().SetAndClear( Task.BuildExpertise, building.centerTile, tasks.GetCommandments( potentialAction ), FollowerModel.Builder, potentialAction.GetHighestReason() )
							.AddAction( Action.Create<WalkToTarget>().Set( TileHelpers.Distance( lastTile, building.centerTile ), false, building.centerTile ) )
							.AddAction( Action.Create<ProgressBuildProject>().Set( true, Resource.Metal, building.BuildingProject ) );

						if ( !agent.AddOrder( order ) )
							break;

						lastTile = building.centerTile;

						break;
					}

				case Task.Trade:
					{
						var potentialCities = ListPool<City>.Instance.Borrow();


						var city = follower.homeCity;
						// Choosing to trade lifts any commandment prohibition set by DestroyTrade.
						city.cProps.trade.commandmentProhibitedTrade = false;
						city.cityRelations.GetAllNonHostileCities( potentialCities );

						// Raises the home city's trade desire for each resource word with a
						// positive priority on the task.
						if ( potentialAction.GetTargetPriority( Word.Food ) > 0f )
						{
							follower.homeCity.cProps.trade.IncreaseTradeDesire( Resource.Food, false );
						}

						if ( potentialAction.GetTargetPriority( Word.Metals ) > 0f )
						{
							follower.homeCity.cProps.trade.IncreaseTradeDesire( Resource.Metal, false );
						}

						if ( potentialAction.GetTargetPriority( Word.Gems ) > 0f )
						{
							follower.homeCity.cProps.trade.IncreaseTradeDesire( Resource.Gems, false );
						}

						if ( potentialAction.GetTargetPriority( Word.Gold ) > 0f )
						{
							follower.homeCity.cProps.trade.IncreaseTradeDesire( Resource.Gold, false );
						}

						if ( potentialAction.GetTargetPriority( Word.Obsidian ) > 0f )
						{
							follower.homeCity.cProps.trade.IncreaseTradeDesire( Resource.Obsidian, false );
						}

						foreach ( City potentialCity in potentialCities )
						{
							CityOpinion opinionOfPotentialCity = city.cityRelations.GetOpinionByCity( potentialCity );

							// Any non-hostile city below the minimum concern to trade has its
							// concern set to 20.
							if(opinionOfPotentialCity.Concern < DiplomacyRules.instance.minimumConcernToTrade)
							{
								opinionOfPotentialCity.Concern = 20f;
							}
						}

						ListPool<City>.Instance.Release( potentialCities );
						break;
					}
				case Task.PlantBerries:
					{
						// Planting costs food from the follower and is skipped when the follower
						// has less.
						int berryBushFoodCost = Values.berries.foodCostToPlant;
						if ( berryBushFoodCost > follower.food ) break;

						// Validity test per tile: a berry-bush tile for the home city, all close
						// neighbors free of flags and claims, and fewer than the per-cluster
						// maximum of bushes nearby.
						System.Predicate<Tile> isValidTile = ( Tile t ) =>
						{
							var bushValues = Values.berries;

							if ( !TileHelpers.IsValidBerryBushTile( t, follower.homeCity.centerTile ) )
								return false;
							
							List<BerryBush> list = map.berryBushes;

							// The flag is cleared by any blocked neighbor; the loop still visits
							// every neighbor so the pooled list is released once.
							bool areAllNeighboursFree = true;
							var neighbours = ListPool<Tile>.Instance.Borrow();
							IslandGetters.GetCloseNeighbors( island, neighbours, t.x, t.y );
							foreach ( var n in neighbours )
							{
								if ( n.HasAnyFlag() || n.isClaimed )
								{
									areAllNeighboursFree = false;
								}
							}
							ListPool<Tile>.Instance.Release(neighbours);

							if ( !areAllNeighboursFree )
								return false;

							// Counts bushes on the same island within distanceBetweenClusters,
							// stopping as soon as the maximum is reached.
							int bushesAroundChunk = 0;
							foreach ( var bush in list )
							{
								if ( bush.centerTile.island != t.island )
									continue;

								if ( TileHelpers.RealDistance( bush.centerTile, t ) <= bushValues.distanceBetweenClusters )
								{
									++bushesAroundChunk;
								}

								if ( bushesAroundChunk >= bushValues.spawnCountPerCluster.max )
									break;
							}

							return bushesAroundChunk < bushValues.spawnCountPerCluster.max;
						};
						
						HashSet<Tile> influenceTiles = influence.tiles;
						// Candidates are the influence tiles, ranked and path-checked by
						// GetBestTarget.
						var target = GetBestTarget<Tile>( follower, lastTile, timeUnitsAvailable, tasks, potentialAction, influenceTiles, null, isValidTile );

						if ( target.item == null )
							break;

						var order = FollowerOrder.Create().SetAndClear( Task.PlantBerries, target.item, tasks.GetCommandments( potentialAction ), FollowerModel.Farmer, potentialAction.GetHighestReason() )
							.AddAction( Action.Create<WalkToTarget>().Set( target.pathCost, false, target.item.centerTile ) )
							.AddAction( Action.Create<PlantBerries>().Set( true, target.item ) );
						if ( !agent.AddOrder( order ) )
							break;

						lastTile = target.item.centerTile;
						FollowerActionTracker.ActionPerformed( Task.PlantBerries );

						break;
					}
				case Task.PickBerries:
					{
						// A bush qualifies when it has food and is on the follower's island, and
						// BerryBushValues.IsFollowerInRange passes for the follower.
						System.Predicate<BerryBush> isValid = ( BerryBush b ) =>
						{
							return b.Food > 0 && b.centerTile.island == follower.island && BerryBushValues.IsFollowerInRange( follower );
						};

						var target = GetBestTarget<BerryBush>( follower, lastTile, timeUnitsAvailable, tasks, potentialAction, map.berryBushes, null, isValid );

						if ( target.item == null )
							break;

						var order = FollowerOrder.Create().SetAndClear( Task.PickBerries, target.item, tasks.GetCommandments( potentialAction ), FollowerModel.Farmer, potentialAction.GetHighestReason() )
							.AddAction( Action.Create<WalkToTarget>().Set( target.pathCost, false, target.item.centerTile) )
							.AddAction( Action.Create<PickBerries>().Set( true, target.item ) );
						if ( !agent.AddOrder( order ) )
							break;

						lastTile = target.item.centerTile;
						FollowerActionTracker.ActionPerformed( Task.PickBerries );

						break;
					}
				case Task.DestroyBerries:
					{
						// Any non-withered bush on the follower's island qualifies, with the same
						// range check as picking.
						System.Predicate<BerryBush> isValid = ( BerryBush t ) =>
						{
							return !t.IsWithered && t.centerTile.island == follower.island && BerryBushValues.IsFollowerInRange( follower );
						};
						var target = GetBestTarget<BerryBush>( follower, lastTile, timeUnitsAvailable, tasks, potentialAction, map.berryBushes, null, isValid );

						if ( target.item == null )
							break;

						var order = FollowerOrder.Create().SetAndClear( Task.DestroyBerries, target.item, tasks.GetCommandments( potentialAction ), FollowerModel.Farmer, potentialAction.GetHighestReason() )
							.AddAction( Action.Create<WalkToTarget>().Set( target.pathCost, false, target.item.centerTile ) )
							.AddAction( Action.Create<DestroyBerries>().Set( true, target.item ) );
						if ( !agent.AddOrder( order ) )
							break;

						lastTile = target.item.centerTile;
						FollowerActionTracker.ActionPerformed( Task.DestroyBerries );

						break;
					}

				case Task.DoNothing:
					{
						// When the follower is not planned to be at its hut, it first walks there
						// and enters.
						bool b = lastTile == follower.homeHut.centerTile;

						FollowerOrder order = FollowerOrder.Create().SetAndClear( Task.DoNothing, null, tasks.GetCommandments( potentialAction ), FollowerModel.None, FollowerOrder.Reason.Default);

						if ( !b )
						{
							order.AddAction( Action.Create<WalkToTarget>().Set( TileHelpers.Distance( lastTile, follower.homeHut.centerTile ), false, follower.homeHut.centerTile ) )
								.AddAction( Action.Create<SwitchHut>().Set( true, SwitchHut.Mode.Enter ) );
						}

						// Waits for all remaining time units, which uses up the pass.
						order.AddAction( Action.Create<Wait>().Set( false, timeUnitsAvailable, false, null ) );

						if ( !agent.AddOrder( order ) )
							break;

						FollowerActionTracker.ActionPerformed( Task.DoNothing );
						break;
					}

				}

				// Counts the orders this task added and re-reads stamina, since AddOrder may have
				// spent some.
				int orderDiff = agent.orderCount - ordersPreAdd;
				ordersAdded += orderDiff;
				timeUnitsAvailable = (int)agent.StaminaAvailable;
				j++;
			}

			// Tells the decide step whether the follower still has to walk home from where the
			// last order ends.
			bool shouldGoHome = lastTile != follower.homeHut.centerTile;
			AddDecideOrderToFollowerAgent( follower, shouldGoHome );

			return ordersAdded;
		}

		// easy access for all the actions needed to get a followers decide order
		public static void AddDecideOrderToFollowerAgent(Follower follower, bool alsoWalkHome = true)
		{
			// Queues the closing orders for a pass; each variant ends with a FollowerDecide action
			// that starts the next round of planning.
			FollowerAgent agent = follower.agent;

			if ( alsoWalkHome )
			{
				// Walks home and enters the hut; the task stays Move if the agent's last main
				// action was Move, otherwise it is Rest.
				FollowerOrder order = FollowerOrder.Create().SetAndClear( agent.GetLastMainActionType() == Task.Move ? Task.Move : Task.Rest, null, null, FollowerModel.Keep, FollowerOrder.Reason.Tired )
					.AddAction( Action.Create<WalkToTarget>().Set( 0, false, follower.homeHut, false, false, false ) )
					.AddAction( Action.Create<SwitchHut>().Set( true, SwitchHut.Mode.Enter ) );
				agent.AddOrder( order );

				// Rests, decides, then leaves the hut, all in one order after the walk.
				FollowerOrder orderRest = FollowerOrder.Create().SetAndClear( Task.Rest, null, null, FollowerModel.Keep, FollowerOrder.Reason.Tired );
				orderRest.AddAction( Action.Create<Rest>().Set( follower, false ) )
					.AddAction( Action.Create<FollowerDecide>() )
					.AddAction( Action.Create<SwitchHut>().Set( true, SwitchHut.Mode.Exit ) );
				agent.AddOrder( orderRest );
			}
			else
			{
				// Without the walk home, the current tile decides whether the follower rests in
				// its hut or just waits briefly.
				bool b = follower.centerTile == follower.homeHut.centerTile;

				if ( b )
				{
					// Already home: enter, rest, decide and leave.
					FollowerOrder orderRest = FollowerOrder.Create().SetAndClear( Task.Decide, null, null, FollowerModel.Keep, FollowerOrder.Reason.Tired );
					orderRest.AddAction( Action.Create<SwitchHut>().Set( true, SwitchHut.Mode.Enter ) )
						.AddAction( Action.Create<Rest>().Set( follower, false ) )
						.AddAction( Action.Create<FollowerDecide>() )
						.AddAction( Action.Create<SwitchHut>().Set( true, SwitchHut.Mode.Exit ) );
					agent.AddOrder( orderRest );
				}
				else
				{
					// Away from home: wait one unit, then decide, without resting.
					FollowerOrder orderRest = FollowerOrder.Create().SetAndClear( Task.Decide, null, null, FollowerModel.Keep, FollowerOrder.Reason.Default );
					orderRest.AddAction( Action.Create<Wait>().Set( false, 1, false, null ) )
						.AddAction( Action.Create<FollowerDecide>() );
					agent.AddOrder( orderRest );
				}
			}
		}

		/// <summary>
		/// Maps each of the twelve ore tasks to its word and ore type; any other task gives the
		/// fallback values and false.
		/// </summary>
		private static bool GetOreTypeAndOreWordFromPotentialAction ( Task potentialAction, out Word oreWord, out OreType oreType )
		{

			if ( potentialAction == Task.MineMetal ||
				 potentialAction == Task.BuildMetalMine || 
				 potentialAction == Task.DestroyMetalMine )
			{
				oreWord = Word.Metals;
				oreType = OreType.Metal;
				return true;
			}

			else if ( potentialAction == Task.MineGem ||
					  potentialAction == Task.BuildGemMine ||
					  potentialAction == Task.DestroyGemMine )
			{
				oreWord = Word.Gems;
				oreType = OreType.Gem;
				return true;
			}

			else if ( potentialAction == Task.MineGold ||
					  potentialAction == Task.BuildGoldMine ||
					  potentialAction == Task.DestroyGoldMine )
			{
				oreWord = Word.Gold;
				oreType = OreType.Gold;
				return true;
			}

			else if ( potentialAction == Task.MineObsidian ||
					  potentialAction == Task.BuildObsidianMine ||
					  potentialAction == Task.DestroyObsidianMine )
			{
				oreWord = Word.Obsidian;
				oreType = OreType.Obsidian;
				return true;
			}

			else
			{
				// Fallback values for non-ore tasks; callers break on the false result before
				// using them.
				oreWord = Word.Death;
				oreType = OreType.NoOre;
				return false;
			}
		}

		/// <summary>
		/// Ranks the candidates in set, then returns the first one in priority order that has a
		/// path from lastTile costing no more than timeUnitsAvailable. Returns a target with a
		/// default item when none qualifies.
		/// </summary>
		private static PotentialTarget<T> GetBestTarget<T>( Follower follower, Tile lastTile, int timeUnitsAvailable, TaskQueue queue, PotentialTask task, ICollection<T> set, T ignore = default( T ), Predicate<T> isValidTarget = null ) where T : ITarget
		{
			// An empty set returns at once without borrowing a pooled list.
			if ( set.Count == 0 )
			{
				return new PotentialTarget<T> { item = default( T ) };
			}

			List<PotentialTarget<T>> potentials = ListPool<PotentialTarget<T>>.Instance.Borrow();

			// Reserves capacity for the whole set so adding potentials does not grow the list
			// repeatedly.
			potentials.Reserve( set.Count );

			foreach ( var item in set )
			{
				// Skips null entries and the ignored item, used so a follower never targets
				// itself.
				if ( item == null || item.Equals( ignore ) )
					continue;

				// Candidates that fail the caller's predicate, are claimed, or are currently
				// dangerous are dropped.
				if ( isValidTarget != null && !isValidTarget( item ) )
					continue;

				IClaimable claimable = item as IClaimable;

				if ( claimable != null && claimable.isClaimed )
					continue;

				IDangerous isDangerous = item as IDangerous;

				if ( isDangerous != null && isDangerous.IsDangerous )
					continue;



				var target = new PotentialTarget<T>();
				target.item = item;

				// Uses half the tile distance as a rough travel estimate before any pathfinding.
				int dist = TileHelpers.Distance( lastTile, item.centerTile ) / 2;

				int timeUnits = TimeUnitCosts.GetCostForDistance( dist );
				// Nearer candidates lose less priority. E.g. if the cost is 30 units the priority
				// drops by 3.
				target.priority -= timeUnits / 10f;


				IWorkable workable = item as IWorkable;

				if ( workable != null )
				{
					int timeUnitsPrework = workable.availableWorkTime;

					// A workable item with no available work time is dropped.
					if ( timeUnitsPrework <= 0 ) continue;

					// pathCost is still zero here, so this compares only the prework time with the
					// budget.
					if ( target.pathCost + timeUnitsPrework > timeUnitsAvailable )
					{
						continue;
					}

					// More available work raises priority. E.g. 40 units adds 4.
					target.priority += timeUnitsPrework / 10f;
				}

				IWordApplicable applicable = item as IWordApplicable;

				float commandmentPriority = 0f;
				//find out how much we want to do this with what we got

				if ( applicable != null )
				{
					// Word-applicable items are weighted by both the task's and the queue's target
					// priorities; other items use the generic item weighting.
					commandmentPriority += CommandmentInterpreter.GetWordApplicablePriority( follower, applicable, task.targetPriorities );
					commandmentPriority += CommandmentInterpreter.GetWordApplicablePriority( follower, applicable, queue.targetPriorities );
				}
				else
				{
					commandmentPriority += CommandmentInterpreter.GetItemPriority( follower, item, task.targetPriorities );
					commandmentPriority += CommandmentInterpreter.GetItemPriority( follower, item, queue.targetPriorities );
				}

				target.priority += commandmentPriority;

				// When the task requires targets, only candidates with positive commandment
				// priority are kept.
				if ( !task.requiresTargets || commandmentPriority > 0f )
				{
					potentials.Add( target );
				}
			}

			// ordering by how important they are
			potentials.Sort( PotentialTarget<T>.prioSort );

			// For all the items in the potential list, we check if we can actually reach it.
			// find a item follower can reach
			int count = potentials.Count;
			for ( int i = 0; i < count; i++ )
			{
				var potentialTarget = potentials[ i ];

				// Pathfinding runs only here, in priority order, and stops at the first success,
				// so lower-ranked candidates are never path-checked.
				potentialTarget.path = new List<Point>();
				follower.island.FindPath( lastTile, potentialTarget.item.centerTile, potentialTarget.path, false );

				// An empty path means the target cannot be reached from lastTile.
				if ( potentialTarget.path.Count == 0 ) continue;
				// Scales the path cost by the negated per-tile modification and rounds. E.g. a
				// cost of 40 with -0.25 gives 10 units.
				potentialTarget.pathCost = Mathf.RoundToInt(TimeUnitCosts.GetCostForPath(potentialTarget.path) * -Values.follower.staminaModificationPerWalkedTile);

				// Targets whose walk alone exceeds the remaining stamina are skipped in favour of
				// the next candidate.
				if ( potentialTarget.pathCost > timeUnitsAvailable )
				{
					continue;
				}

				// The pooled list goes back before returning; the struct returned is a copy, so
				// the release does not affect it.
				ListPool<PotentialTarget<T>>.Instance.Release( potentials );

				return potentialTarget;
			}

			// Reached when no candidate was reachable within budget; callers test the default item
			// for null.
			ListPool<PotentialTarget<T>>.Instance.Release( potentials );
			return new PotentialTarget<T> { item = default( T ) };
		}
	}
}
