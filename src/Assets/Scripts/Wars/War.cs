/*
 * Runs wars between two cities on the same island, from setup through a battle decided up front to
 * the final outcome. CreateAndAttack calls Create, which finds a path between the city centres and
 * lays out a battleground and formations. It then calls Attack, which spawns a warrior for each
 * follower plus one leader per side, rolls each duel against both sides' military power, and
 * queues every move, fight and death as agent orders. Update removes destroyed warriors from each
 * running war each frame; once a side is empty, CompleteWar applies the result, resets relations
 * and raises OnWarEnded.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using ProtoBuf;
using Skynet.Actions;
using Skynet.Interrupts;
using Skynet;
using Action = Skynet.Action;
using Order = Skynet.Order;
using Object = System.Object;

[ProtoContract(AsReferenceDefault = true)]
[RequireComponent(typeof(Map))]
public class War : MonoBehaviour
{
    /// <summary>
    /// Width and height in tiles of the rectangle that Create cuts around the chosen point on the
    /// path between the two cities.
    /// </summary>
    [SerializeField]int battlegroundRectWidth;
    [SerializeField]int battlegroundRectHeight;
    [SerializeField]int battlegroundRadius;
    /// <summary>
    /// Tiles from the defending city's centre to the defenders' line, used by CreateFormationLine
    /// along the dominant axis.
    /// </summary>
    [SerializeField]int battlegroundDistanceFromCity;
    /// <summary>
    /// Spacing between neighbouring warriors in a line; Create also uses it as the offset from each
    /// defender slot to its matching attacker slot.
    /// </summary>
    [SerializeField]public int distanceBetweenWarriorsInLine;
    /// <summary>
    /// Gap along the dominant axis between the defenders' line and the attackers' line in
    /// CreateFormationLine.
    /// </summary>
    [SerializeField]int distanceBetweenAttackersAndDefenders;
    [SerializeField]int defendersDistanceFromBorder;

	/// <summary>
	/// Set in Awake from the required Map component; Attack spawns every warrior and leader from
	/// its simpleFollowerPrefab.
	/// </summary>
	Map map;

    /// <summary>
    /// State of one running war, kept from Create until Update sees one side empty. Fields with
    /// ProtoMember tags go into protobuf data; the pillage counts, start counts, survivors, tile
    /// lines and power flags carry no tag, so protobuf-net leaves them out.
    /// </summary>
    [Serializable, ProtoContract(AsReferenceDefault = true)]
    public class Instance
    {
        [ProtoMember(1)]
        public City attackCity;
        [ProtoMember(2)]
        public City defendCity;

        [ProtoMember(3)]
        public bool attackerWin = true;
        [ProtoMember(4)]
        public Tile centerTile;

        // counts of destroyed/pillaged structures
        public int pillagedFarms;
        public int pillagedGemMines;
        public int pillagedMines;
        public int pillagedObsidianMines;
        public int pillagedGoldMines;

        //count vars are used to calculate final resources gained by winner/lost by loser update via starting and ending vars 
        public int survivors=0;
        public int defendersStart = 0;
        public int attackersStart = 0;

        [ProtoMember(5)]
        public List<Tile> battleground = Memory.New<List<Tile>>();
        [ProtoMember(6)]
        public List<Tile> defenderFormation = Memory.New<List<Tile>>();
        [ProtoMember(7)]
        public List<Tile> attackerFormation = Memory.New<List<Tile>>();
        [ProtoMember(8)]
        public List<SimpleFollower> attackers = Memory.New<List<SimpleFollower>>();
        [ProtoMember(9)]
        public List<SimpleFollower> defenders = Memory.New<List<SimpleFollower>>();
        [ProtoMember(10)]
        public List<SimpleFollower> queuedAttackers = Memory.New<List<SimpleFollower>>();
        [ProtoMember(11)]
        public List<SimpleFollower> queuedDefenders = Memory.New<List<SimpleFollower>>();
        // The tiles for the attacked and defender
        public List<Tile> attackerTiles = Memory.New<List<Tile>>();
        public List<Tile> defenderTiles = Memory.New<List<Tile>>();

        public ReasonForWar warReason = ReasonForWar.Hate;
        public bool equalMilitaryPower = true;
        public bool attackersHaveBestMilitary = true;
        /// <summary>
        /// Prunes both warrior lists. A destroyed SimpleFollower tests false through Unity's object
        /// check, and a razed city drops its whole side. The i-- runs after the index is read, so
        /// the element that shifts into the freed slot is checked on the next pass.
        /// </summary>
        public void UpdateWarriorsList()
        {
            for (int i = 0; i < attackers.Count; i++)
            {
                if (!attackers[i] || attackCity.isRazed)
                {
                    attackers.Remove(attackers[i--]);
                }
            }
            for (int i = 0; i < defenders.Count; i++)
            {
                if (!defenders[i] || defendCity.isRazed)
                {
                    defenders.Remove(defenders[i--]);
                }
            }
        }

    }

    /// <summary>
    /// NonSerialized keeps the list out of Unity and .NET serialization, while ProtoMember(1) still
    /// puts it into protobuf data.
    /// </summary>
    [NonSerialized, ProtoMember(1)]
    List<Instance> currentWars = Memory.New<List<Instance>>();
	
    /// <summary>
    /// Both events start with a no-op handler, so Invoke needs no null check even when nothing has
    /// subscribed.
    /// </summary>
    public static event Action<Instance> OnWarStarted = a => { };
    public static event Action<Instance> OnWarEnded = a => { };

	void Awake()
	{
		map = GetComponent<Map>();
	}

	/// <summary>
	/// Create returns null when no path joins the cities, and then nothing else happens. Otherwise
	/// Attack must run before the bulletin message is built, because instance.centerTile is only
	/// set inside Attack by CreateFormationLine. The defender's opinion of the attacker drops, and
	/// so does the opinion of every friendly city with an active alliance. The pooled ally list is
	/// returned after use.
	/// </summary>
	public void CreateAndAttack(City attacker, City defender, ReasonForWar reason = ReasonForWar.Religion)
	{
		Instance instance = Create(attacker, defender, reason);
		if (instance == null)
		{
			return;
		}
		Attack(instance);
		defender.cityRelations.ChangeOpinionOfCity(attacker, OpinionAffectedBy.WagedWarOnUs);
		List<CityOpinion> allyList = Smooth.Pools.ListPool<CityOpinion>.Instance.Borrow();
		defender.cityRelations.GetAllFriendlyOpinions(allyList);
		foreach (var i in allyList)
		{
	        if (i.allianceActive)
	        {
		        i.theirCity.cityRelations.ChangeOpinionOfCity(attacker, OpinionAffectedBy.WagedWarOnAllies);
	        }
		}
		currentWars.Add(instance);
		//send message to bulletin board for war 
		BulletinBoard.instance.AddMessage(new BulletinMessage(
			 BulletinMessage.MessageCategory.City,
			 KeyString.FromParams(
			 KeyString.Key("BULLETIN_MSG_WARSTARTED_TITLE")),
			 KeyString.FromParams(
				KeyString.Text(attacker.CityName), KeyString.Key("BULLETIN_MSG_WARSTARTED_TEXT"),KeyString.Text(defender.CityName),KeyString.Text("."))
				,CommandmentManager.instance.GetWordSprite(Word.War),BulletinBoard.instance.wordSpriteSize, instance.centerTile.SnapTo,GlobalSFXStore.StoreUI.notificationNegative));
		Smooth.Pools.ListPool<CityOpinion>.Instance.Release(allyList);
		TutorialFlags.Set(TutorialFlags.Flag.WarStarted);
		
		InformationPanel.instance.Open("War");
	}

    /// <summary>
    /// Power is (total food × food multiplier + total metal × metal multiplier) × (1 + warfare
    /// level × bonus percent / 100). Example: warfare level 2 with a bonus of 10 gives a modifier
    /// of 1.2, so a base of 250 becomes 300.
    /// </summary>
    public static float CalculateMilitaryPower(City city)
    {
        FollowerValues f = Values.follower;
        CityStorage s = city.cProps.storage;
        float modifier = 1 + (city.cProps.expertise.GetLevel(ExpertiseType.Warfare) * f.warfarePerExpertiseBonus / 100f);
        return (s.GetTotalFood() * f.warfareFoodMultiplier + (s.totalMetal * f.warfareMetalsMultiplier)) * modifier;
    }

	/// <summary>
	/// Builds the instance without spawning anyone. Only the path length and direction affect where
	/// the battleground sits. The defender formation is grown tile by tile inside the battleground,
	/// and the attacker formation mirrors it. The war-start sound plays and OnWarStarted fires only
	/// when the instance is returned.
	/// </summary>
	public Instance Create(City attacker, City defender, ReasonForWar reason = ReasonForWar.Hate)
	{
		var island = attacker.island;
		List<Point> path = Smooth.Pools.ListPool<Point>.Instance.Borrow();
		Tile attackerTile = attacker.centerTile;
		Tile defenderTile = defender.centerTile;

		island.FindPath(attackerTile, defenderTile, path);

		// An empty path means the cities are not connected, so the pooled list is released before
		// returning null.
		if (path.Count == 0)
		{
			Debug.LogWarning("Could not create war instance. No valid path found between cities.");
			Smooth.Pools.ListPool<Point>.Instance.Release(path);
			return null;
		}

		Instance inst = Memory.New<Instance>();
		inst.attackCity = attacker;
		inst.defendCity = defender;
		inst.warReason = reason;

		var battleground = inst.battleground;
		// Picks the point at least halfway along the path and no more than 10 steps from its end.
		// A path of 30 gives max(20, 15) = 20, and a path of 12 gives max(2, 6) = 6.
		int startIndex = Mathf.Max(path.Count - 10, (int)(path.Count / 2f));
		Point start = path[startIndex];
		Tile startTile = island.GetTile(start); 
		Smooth.Pools.ListPool<Point>.Instance.Release(path);

		IslandGetters.GetFilledRectangle(island, battleground, startTile.x, startTile.y, battlegroundRectWidth, battlegroundRectHeight);
		// Sea and mountain tiles are removed, so every formation tile tested against this list is
		// walkable height.
		battleground.RemoveAll(t => t.height == Tile.Height.BelowSea || t.height == Tile.Height.Mountain);

		// Works out a unit step from the battleground start towards the defender. The x threshold
		// is double the y threshold (6 against 3) to match the stretched hex coordinates.
		Point dir = new Point();
		int dir_distFromBorder = 3;
		int dir_differenceInX = defenderTile.x - startTile.x;
		int dir_differenceInY = defenderTile.y - startTile.y; 
		if (dir_differenceInX < -(dir_distFromBorder * 2))
		{
			dir.x = -1;
		}
		else if (dir_differenceInX > dir_distFromBorder * 2)
		{
			dir.x = 1;
		}
		if (dir_differenceInY < -dir_distFromBorder)
		{
			dir.y = -1;
		}
		else if (dir_differenceInY > dir_distFromBorder)
		{
			dir.y = 1;
		}
		// When neither offset clears its threshold, the larger of |dx/2| and |dy| picks the axis.
		// A tie is settled by a coin flip, so exactly one axis is set.
		if (dir.x == 0 && dir.y == 0)
		{
			if (Mathf.Abs(dir_differenceInX/2) == Mathf.Abs(dir_differenceInY))
			{
				if (UnityEngine.Random.Range(0, 2) == 1)
				{
					dir.x = dir_differenceInX < 0 ? -1 : 1;
				}
				else
				{
					dir.y = dir_differenceInY > 0 ? 1 : -1;
				}
			}
			else if (Mathf.Abs(dir_differenceInX/2) > Mathf.Abs(dir_differenceInY))
			{
				dir.x = dir_differenceInX < 0 ? -1 : 1;
			}
			else
			{
				dir.y = dir_differenceInY > 0 ? 1 : -1;
			}
		}
		// After doubling x and negating both components, dir points away from the defender and
		// back towards the attacker's side. The attacker formation below is shifted along it.
		dir.x *= 2; // hex grid inverts/stretches
		dir.x = -dir.x; // invert so everything works out
		dir.y = -dir.y; // invert so everything works out

		//start of formation lines
		Point dir_1 = new Point { x = -dir.x, y = -dir.y };
		// dir_1 runs sideways across the line, while dir_2 and dir_3 step forward and back along
		// it. Each is dir with one or both components mirrored.
		Point dir_2 = new Point { x = dir.x, y = -dir.y };
		Point dir_3 = new Point { x = -dir.x, y = dir.y };

		// Define columns
		Tile startBattleTile = battleground[UnityEngine.Random.Range(0, battleground.Count - 1)];
		// Random.Range with ints excludes the upper bound, so the start tile is drawn from every
		// battleground tile except the last.
		Point start_1 = new Point { x = startBattleTile.x, y = startBattleTile.y };

		int numForwards = 0;
		int numSideways = 0;
		// Places one tile per defending follower. Follower 0 takes the start tile. Each later
		// follower tries to extend forward, then back, then opens a new sideways column, and
		// otherwise jumps to the column on the opposite side of the start.
		for (int i = 0; i < defender.followers.Count; ++i)
		{
			if (i == 0)
			{
				inst.defenderFormation.Add(island.GetTile(start_1));
				continue;
			}
			else if (battleground.Contains(island.GetTile(new Point { x = start_1.x + (dir_2.x * (numForwards+1)) + (dir_1.x * numSideways), y = start_1.y + (dir_2.y * numForwards) + (dir_1.y * numSideways) })))
			{				numForwards++;
                // numForwards is incremented before the tile is rebuilt, so the tile added here is
                // one step beyond the one just tested.
                inst.defenderFormation.Add(island.GetTile(new Point { x = start_1.x + (dir_2.x * (numForwards+1)) + (dir_1.x * numSideways), y = start_1.y + (dir_2.y * numForwards) + (dir_1.y * numSideways) }));
				continue;
			}
			else if (battleground.Contains(island.GetTile(new Point { x = start_1.x + (dir_3.x * (numForwards-1)) + (dir_1.x * numSideways), y = start_1.y + (dir_3.y * numForwards) + (dir_1.y * numSideways) })))
			{
				numForwards--;
                inst.defenderFormation.Add(island.GetTile(new Point { x = start_1.x + (dir_3.x * (numForwards-1)) + (dir_1.x * numSideways), y = start_1.y + (dir_3.y * numForwards) + (dir_1.y * numSideways) }));
				continue;
			}
			else if (battleground.Contains(island.GetTile(new Point { x = start_1.x + (dir_1.x * (numSideways+1)), y = start_1.y + (dir_1.y * numSideways) })))
			{
                // Starting a new column resets numForwards, so the next follower begins again from
                // the column's base.
                inst.defenderFormation.Add(island.GetTile(new Point { x = start_1.x + (dir_1.x * (numSideways+1)), y = start_1.y + (dir_1.y * numSideways) }));
				numSideways += 1;
				numForwards = 0;
				continue;
			}
			else
			{
                // Setting numSideways to -1 makes later forward and back steps measure from the
                // column on the opposite side of the start.
                inst.defenderFormation.Add(island.GetTile(new Point { x = start_1.x + (dir_1.x * (-1)), y = start_1.y + (dir_1.y * (-1)) }));
				numSideways = -1;
				numForwards = 0;
				continue;
			}
		}
		// Each attacker slot is its defender slot shifted by dir × distanceBetweenWarriorsInLine.
		// The loop stops at the defender count, so extra attackers get no slot.
		for (int i = 0; i < attacker.followers.Count; ++i)
		{
			if (i >= defender.followers.Count)
			{
				break;
			}
			Point attackerPoint = new Point{x = inst.defenderFormation[i].x, y = inst.defenderFormation[i].y};
				attackerPoint.x += dir.x * distanceBetweenWarriorsInLine;
				attackerPoint.y += dir.y * distanceBetweenWarriorsInLine;
			inst.attackerFormation.Add(island.GetTile(attackerPoint));
		}

		AudioClip clip = GlobalSFXStore.Store.eventWarStarted;
		if (clip)
		{
			SFXPlayer.Instance.PlayOneShot(clip);
		}
		else
		{
			Debug.LogWarning("Audioclip: eventWarStarted is missing.");
		}
		OnWarStarted.Invoke(inst);
		return inst;
	}
	
	/// <summary>
	/// Religion wars are led by a Priest, Hate and BorderControl wars by a Diplomat, and every
	/// other reason by a General.
	/// </summary>
	SimpleFollower.Model GetWarLeaderFromWarReason(ReasonForWar reason)
	{
		switch (reason)
		{
			case ReasonForWar.Religion:
			return SimpleFollower.Model.Priest;
			case ReasonForWar.Hate:
			case ReasonForWar.BorderControl:
			return SimpleFollower.Model.Diplomat;
			default:
			return SimpleFollower.Model.General;
		}
	}
	/// <summary>
	/// Decides the whole battle in this call and turns it into queued agent orders that play out
	/// over the following frames. Update later finishes the war once one side's SimpleFollowers
	/// have destroyed themselves.
	/// </summary>
	void Attack(Instance instance)
	{
		FollowerValues v = Values.follower;
		Island island = instance.attackCity.island;
		City attacker = instance.attackCity,
			 defender = instance.defendCity;

		// The starting headcounts are the raw follower counts, taken before any warrior is
		// spawned.
		instance.defendersStart = defender.followers.Count;
		instance.attackersStart = attacker.followers.Count;

        float attackerMilitaryPower = CalculateMilitaryPower(attacker);
        float defenderMilitaryPower = CalculateMilitaryPower(defender);
		instance.equalMilitaryPower = attackerMilitaryPower == defenderMilitaryPower;
		instance.attackersHaveBestMilitary = attackerMilitaryPower > defenderMilitaryPower;

        // This is the attacker's chance of winning each duel. Powers of 300 against 100 give 300 /
        // 400 = 0.75. If both powers are zero, the division yields NaN, and every Random.value <
        // NaN comparison is false, so every duel goes to the defender.
        float fightWinChance = attackerMilitaryPower / (attackerMilitaryPower + defenderMilitaryPower);

		List<Follower> attackerWarriors = instance.attackCity.followers;
		List<Follower> defenderWarriors = instance.defendCity.followers;
		// max is the larger side's last index. Iterating down to 0 spawns a warrior for every
		// follower on each side, and the shorter side simply skips the high indexes.
		int max = defenderWarriors.Count < attackerWarriors.Count ? attackerWarriors.Count - 1 : defenderWarriors.Count - 1;

		for (int i = max; i >= 0; i--)
		{
			Follower attackerFollower = null;
			if (i < attackerWarriors.Count)
			{
				attackerFollower = attackerWarriors[i];
			}
			SimpleFollower attacker1 = null;

			if (attackerFollower)
			{
				// Each warrior is spawned at its follower's home hut and parented under its own
				// city. It is created as a Warrior model with no resource.
				attacker1 = PrefabHelper.Spawn<SimpleFollower>(map.simpleFollowerPrefab, attackerFollower.homeHut.transform.position, Quaternion.identity, instance.attackCity.transform);
                instance.attackers.Add(attacker1);
				attacker1.Init( SimpleFollower.Model.Warrior,
				                attackerFollower.homeCity,
				                attackerFollower.homeTile,
				                island,
				                Resource.Undefined
				              );
	            attacker1.reasonForWar = instance.warReason;
			}

			Follower defenderFollower = null;
			if (i < defenderWarriors.Count)
			{
				defenderFollower = defenderWarriors[i];
			}
			SimpleFollower defender1 = null;

			if (defenderFollower)
			{
				defender1 = PrefabHelper.Spawn<SimpleFollower>(map.simpleFollowerPrefab, defenderFollower.homeHut.transform.position, Quaternion.identity, instance.defendCity.transform);
                instance.defenders.Add(defender1);
				defender1.Init( SimpleFollower.Model.Warrior,
				                defenderFollower.homeCity,
				                defenderFollower.homeTile,
				                island,
				                Resource.Undefined
				               );
				// Only defenders are registered with DynamicTargetFinder, and each registration is
				// replaced by the next, so the last defender spawned stays registered.
				DynamicTargetFinder.instance.SetWarrior(defender1.tutorialFocus.gameObject);
			}
		}

		SimpleFollower attackerWarLeader = null;
		SimpleFollower defenderWarLeader = null;
		SimpleFollower.Model leaderModel = GetWarLeaderFromWarReason(instance.warReason);
		
		// Leaders are added after all warriors, so each side's leader is the last entry in its
		// list and is paired with whoever shares that index.
		attackerWarLeader = PrefabHelper.Spawn<SimpleFollower>(map.simpleFollowerPrefab, attacker.centerTile.point, Quaternion.identity, instance.attackCity.transform);
		instance.attackers.Add(attackerWarLeader);
		attackerWarLeader.Init( leaderModel,
				                attacker,
				                attacker.centerTile,
				                island,
				                Resource.Undefined
				              );
		defenderWarLeader = PrefabHelper.Spawn<SimpleFollower>(map.simpleFollowerPrefab, defender.centerTile.point, Quaternion.identity, instance.defendCity.transform);
		instance.defenders.Add(defenderWarLeader);
		defenderWarLeader.Init( leaderModel,
				                defender,
				                defender.centerTile,
				                island,
				                Resource.Undefined
				               );

		// The queued lists are copies. The duel loop removes losers from them while attackers and
		// defenders keep every spawned unit for Update to prune.
		instance.queuedAttackers = new List<SimpleFollower>(instance.attackers);
		instance.queuedDefenders = new List<SimpleFollower>(instance.defenders);
        #region Tile/formation generation and assignment
		Tile start = null;
		Tile attackTile = null;
		Tile defendTile = null;
		// Both counts include the leader. The three Tile arguments are passed by value, so only
		// instance receives the generated lines and centerTile.
		CreateFormationLine(instance, attacker, defender, start, attackTile, defendTile, attacker.followers.Count+1, defender.followers.Count+1);
		//End of formation line definitions
        #endregion

		// Do combat
		bool fightOver = false;
        // Synchronisation works like this: attacker 0 signals attackSemaphore when it reaches its
        // tile, each defender waits on that and then signals warriorContactSem, and every attacker
        // waits on warriorContactSem before fighting.
        Skynet.Actions.Semaphore attackSemaphore = Memory.New<Skynet.Actions.Semaphore>(); 
        Skynet.Actions.Semaphore warriorContactSem = Memory.New<Skynet.Actions.Semaphore>(); 
        Skynet.Actions.Semaphore defenderChargeSem = Memory.New<Skynet.Actions.Semaphore>(); 
		// Each pass pairs queued warriors by index, rolls each duel, queues another order on every
		// agent, and removes losers. The exit flag is checked at the top, so one extra pass runs
		// after a side empties, and in it the unpaired survivors are sent home.
		while (!fightOver)
		{
			if (instance.queuedDefenders.Count == 0 || instance.queuedAttackers.Count == 0)
			{
				fightOver = true;
			}
			// The loop descends from the larger list's last index, so RemoveAt(i) never shifts an
			// index still to be visited. Index 0, whose attacker signals attackSemaphore, is
			// handled last in each pass.
			for (int i = instance.queuedDefenders.Count < instance.queuedAttackers.Count ? instance.queuedAttackers.Count - 1 : instance.queuedDefenders.Count - 1; i >=0; --i)
			{
				SimpleFollower attackerWarrior = null;
				if (i < instance.queuedAttackers.Count)
				{
					attackerWarrior = instance.queuedAttackers[i];
				}

				SimpleFollower defenderWarrior = null;
				if (i < instance.queuedDefenders.Count)
				{
					defenderWarrior = instance.queuedDefenders[i];
				}
				
				if (attackerWarrior && defenderWarrior)
				{
					// attackerWin is overwritten by every duel. After the loop it holds the last
					// roll, until the final outcome code below sets it.
					instance.attackerWin = UnityEngine.Random.value < fightWinChance;
				}
				
				Order attackerOrder = Order.Create().SetAndClear(Task.Unassigned);
				Order defenderOrder = Order.Create().SetAndClear(Task.Unassigned);
				
                // Picks a random Warrior.Animation value from index 3 up to the last defined name,
                // and this value is shared by both sides of the duel.
                int warriorAnim = UnityEngine.Random.Range(3, System.Enum.GetNames(typeof(Warrior.Animation)).Length);
				if (attackerWarrior)
				{
					attackerOrder = Order.Create().SetAndClear(Task.WarAttacking);
					// attackerTiles has one entry per starting attacker plus one, so i, which is
					// bounded by the queued count, stays in range.
					attackerOrder.AddAction(Action.Create<WalkToTarget>().Set(0, false, instance.attackerTiles[i]));

                    if (i <= 0)
                    {
                        attackerOrder.AddAction(Action.Create<SignalSemaphore>().Set(attackSemaphore));
                    }

					attackerOrder.AddAction(Action.Create<WaitForSemaphore>().Set(warriorContactSem));
					if (defenderWarrior)
					{
						attackerOrder.AddAction(Action.Create<Wait>().Set(false, 2));
						attackerOrder.AddAction(Action.Create<Warrior>().Set((Warrior.Animation)warriorAnim, defenderWarrior, 6));
						attackerOrder.AddAction(Action.Create<Warrior>().Set(Warrior.Animation.Charge, defenderWarrior, 3));
						// A losing attacker signals defenderChargeSem, plays Defend, dies and is
						// destroyed. A winner's order simply ends after the charge.
						if (!instance.attackerWin)
						{
                            attackerOrder.AddAction(Action.Create<SignalSemaphore>().Set(defenderChargeSem, true));
							attackerOrder.AddAction(Action.Create<Warrior>().Set(Warrior.Animation.Defend, attackerWarrior, 1, true));
							attackerOrder.AddAction(Action.Create<Die>().Set(true, 5));
							attackerOrder.AddAction(Action.Create<DestroySelf>());
						}
					}
					else
					{
						// An attacker with no opponent at this index walks back to its city centre
						// and destroys itself.
						attackerOrder.AddAction(Action.Create<WalkToTarget>().Set(0, false, attacker.centerTile));
						attackerOrder.AddAction(Action.Create<DestroySelf>().Set(false));
					}
					attackerWarrior.agent.AddOrder(attackerOrder);
				}
				if (defenderWarrior)
				{
					// Defenders reach their line and hold until attacker 0 arrives, then release
					// the attackers by signalling warriorContactSem.
					defenderOrder = Order.Create().SetAndClear(Task.WarDefending);
					defenderOrder.AddAction(Action.Create<WalkToTarget>().Set(0, false, instance.defenderTiles[i]));
					defenderOrder.AddAction(Action.Create<WaitForSemaphore>().Set(attackSemaphore));
					defenderOrder.AddAction(Action.Create<SignalSemaphore>().Set(warriorContactSem));
                    defenderOrder.AddAction(Action.Create<Wait>().Set(false, 2));
                    defenderOrder.AddAction(Action.Create<Warrior>().Set((Warrior.Animation)warriorAnim, attackerWarrior, 6, true));
                    if (attackerWarrior)
                    {
	                    defenderOrder.AddAction(Action.Create<Warrior>().Set(Warrior.Animation.Defend, attackerWarrior, 6, true));
						// A defender that loses dies and is destroyed, while one that wins walks
						// home to its city centre and destroys itself.
						if (instance.attackerWin)
						{
	                        defenderOrder.AddAction(Action.Create<Die>().Set(true, 5));
							defenderOrder.AddAction(Action.Create<DestroySelf>().Set(false));
						}
						else
						{
							defenderOrder.AddAction(Action.Create<WalkToTarget>().Set(0, false, defender.centerTile));
							defenderOrder.AddAction(Action.Create<DestroySelf>().Set(false));
						}
                    }
                    else
                    {
						defenderOrder.AddAction(Action.Create<WalkToTarget>().Set(0, false, defender.centerTile));
						defenderOrder.AddAction(Action.Create<DestroySelf>().Set(false));
                    }
					defenderWarrior.agent.AddOrder(defenderOrder);
				}
				// Only the loser of a paired duel leaves the queue, so each winner stays and
				// fights again at its index on the next pass.
				if (attackerWarrior && defenderWarrior && instance.attackerWin)
				{
					instance.queuedDefenders.RemoveAt(i);
				}
				if (defenderWarrior && attackerWarrior && !instance.attackerWin)
				{
					instance.queuedAttackers.RemoveAt(i);
				}
			}
		}
		// Clears out anything already destroyed or belonging to a razed city before the final
		// orders are added.
		instance.UpdateWarriorsList();

		Order lastOrder = Order.Create().SetAndClear(Task.WarAttacking);

		// The defenders win only when fewer attackers than defenders remain queued. Any other
		// result, including equal counts, goes to the attackers below.
		if (instance.queuedAttackers.Count < instance.queuedDefenders.Count)
		{
			for (int i = 0; i < instance.defenders.Count; i++)
			{
				lastOrder = Order.Create().SetAndClear(Task.WarDefending);
				lastOrder.AddAction(Action.Create<Wait>().Set(false, 1));
				// Each defender walks to the home tile of the follower at the same index. Indexes
				// past the follower list reuse the last follower's tile.
				Tile target = i < instance.defendCity.followers.Count ? instance.defendCity.followers[i].homeTile : instance.defendCity.followers[instance.defendCity.followers.Count - 1].homeTile;
				lastOrder.AddAction(Action.Create<WalkToTarget>().Set(0, false, target));
                instance.survivors++;
				lastOrder.AddAction(Action.Create<DestroySelf>());
				instance.defenders[i].agent.AddOrder(lastOrder);
			}
		}
		else
		{
            // Forces the outcome that CompleteWar will read, replacing whatever the last duel roll
            // left here.
            instance.attackerWin = true;
			// Takes snapshot arrays of the defending city's farms and each kind of mine.
			Farm[] farms = Memory.NewArray<Farm>(instance.defendCity.influence.farms.Count);
			Mine[] metalMines = Memory.NewArray<Mine>(instance.defendCity.influence.metalMines.Count);
			Mine[] gemMines = Memory.NewArray<Mine>(instance.defendCity.influence.gemMines.Count);
            Mine[] goldMines = Memory.NewArray<Mine>(instance.defendCity.influence.goldMines.Count);
            Mine[] obsidianMines = Memory.NewArray<Mine>(instance.defendCity.influence.obsidianMines.Count);
			instance.defendCity.influence.farms.CopyTo(farms);
			instance.defendCity.influence.metalMines.CopyTo(metalMines);
			instance.defendCity.influence.gemMines.CopyTo(gemMines);
            instance.defendCity.influence.goldMines.CopyTo(goldMines);
            instance.defendCity.influence.obsidianMines.CopyTo(obsidianMines);
            int pf = 0;
            int pm = 0;
            int pgm = 0;
            int pomm = 0;
            int pgom = 0;

            // The pillage fields are written from the local tallies on each iteration. Each
            // attacker walks to the centre of a follower's home hut, clamped to the last follower
            // the same way as for defenders, and counts as a survivor.
            for (int i = 0; i < instance.attackers.Count; i++)
			{
                instance.pillagedFarms = pf;
                instance.pillagedGemMines = pgm;
                instance.pillagedMines = pm;
                instance.pillagedObsidianMines = pomm;
                instance.pillagedGoldMines = pgom;
				lastOrder = Order.Create().SetAndClear(Task.WarAttacking);
				Tile target = i < instance.attackCity.followers.Count ? instance.attackCity.followers[i].homeHut.centerTile : instance.attackCity.followers[instance.attackCity.followers.Count - 1].homeHut.centerTile;
				lastOrder.AddAction(Action.Create<WalkToTarget>().Set(0, false, target));
                instance.survivors++;
				lastOrder.AddAction(Action.Create<DestroySelf>());
				instance.attackers[i].agent.AddOrder(lastOrder);
			}
		}
	}

	//resolves the outcome once a war is over
    void CompleteWar(Instance p_instance)
	{
		// attacker won war
		 if(p_instance.attackerWin && p_instance.attackCity!=null && p_instance.defendCity!=null)
		{
			// The outcome is applied only when both cities still exist, and it follows attackerWin
			// as set at the end of Attack.
			p_instance.attackCity.WarWasWon();
			p_instance.defendCity.WarWasLost();
		}
		// defender won war
		else if (!p_instance.attackerWin && p_instance.attackCity!=null && p_instance.defendCity!=null)
		{
			p_instance.attackCity.WarWasLost();
			p_instance.defendCity.WarWasWon();
		}
        //reset relation at end of war
        CityOpinion attackOpinion = null;
        CityOpinion defendOpinion = null;
        // Both sides clear their war inclinations, drop the atWar flag and have their opinion of
        // the other overridden with -10.
        if (p_instance.attackCity != null && p_instance.defendCity != null)
        {
            attackOpinion = p_instance.attackCity.cityRelations.GetOpinionByCity(p_instance.defendCity);
            defendOpinion = p_instance.defendCity.cityRelations.GetOpinionByCity(p_instance.attackCity);
        }
        if (attackOpinion != null)
        {
            attackOpinion.ourCity.cityRelations.ResetAllWarInclinations();
			attackOpinion.atWar = false;
			attackOpinion.OverrideOpinion(-10);
        }
        if (defendOpinion != null)
        {
            defendOpinion.ourCity.cityRelations.ResetAllWarInclinations();
            defendOpinion.atWar = false;
			defendOpinion.OverrideOpinion(-10);
        }

	SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.Store.eventWarEnded);
	OnWarEnded.Invoke(p_instance);
	}
	
	/// <summary>
	/// Each frame, running wars are pruned. A war ends once either side has no live units left: it
	/// is completed, removed from the list, recorded in the history and announced.
	/// </summary>
	void Update()
	{
		for (int i = 0; i < currentWars.Count; i++)
		{
            Instance instance = currentWars[i];
            
			instance.UpdateWarriorsList();
			
			if (instance.attackers.Count <= 0 || instance.defenders.Count <= 0)
			{
                CompleteWar(instance);
				// The i-- keeps the loop on the war that shifts into this slot after the removal.
				currentWars.RemoveAt(i--);
				
				//save war history 
                HistoryManager.AttemptAddHistoryEvent(new HistoryEvents.HistoryEventWar(instance));

				//send message to bulletin board for war 
                City aCity = instance.attackerWin ? instance.attackCity : instance.defendCity;
				// The bulletin names the attacker, the defender and the winner, chosen by
				// attackerWin.
				BulletinBoard.instance.AddMessage(new BulletinMessage(
					 BulletinMessage.MessageCategory.City,
					 KeyString.FromParams(
						 KeyString.Key("BULLETIN_MSG_WARENDED_TITLE")),
					 KeyString.FromParams(
						 KeyString.Key("BULLETIN_MSG_WARENDED_TEXT1"),
						 KeyString.Text(instance.attackCity.CityName),
						 KeyString.Key("BULLETIN_MSG_WARENDED_TEXT2"),
						 KeyString.Text(instance.defendCity.CityName),
                         KeyString.Text(". "),
                         KeyString.Text(aCity.CityName),
                         KeyString.Key("BULLETIN_MSG_WARENDED_TEXT3")
						 ), CommandmentManager.instance.GetWordSprite(Word.War), BulletinBoard.instance.wordSpriteSize, instance.centerTile.SnapTo,GlobalSFXStore.StoreUI.notificationPositive));
			}
		}
	}

	/// <summary>
	/// Places straight lines of tiles on the side of the defending city (cityB) that faces the
	/// attacker, along whichever axis separates the centres more. Example: attacker at (40, 10) and
	/// defender at (20, 12) make x dominant with attacker x greater. With a distance from the city
	/// of 5, a gap of 4 and a spacing of 2, defenders start at (25, 12) and run (25, 14) and on,
	/// while attackers start at (29, 12) and run (29, 14) and on.
	/// </summary>
	void CreateFormationLine(Instance instance, City cityA, City cityB, Tile tile, Tile attackTile, Tile defendTile, int numberOfAttackers, int numberOfDefenders)
	{

		Island island = cityA.island;

		float xDifference = cityA.centerTile.x - cityB.centerTile.x;
		float yDifference = cityA.centerTile.y - cityB.centerTile.y;


		// Equal offsets fall to the y branch. Within the x branch the two x values always differ,
		// because |dx| is greater than |dy|, which is at least 0.
		if (Mathf.Abs(xDifference) > Mathf.Abs(yDifference))
		{
			if (cityA.centerTile.x > cityB.centerTile.x)
			{

				// tiles2D is indexed directly, so the anchor tile and every line tile are read
				// without a bounds check.
				tile = island.tiles2D[cityB.centerTile.x + battlegroundDistanceFromCity,cityB.centerTile.y];
				attackTile = tile.island.tiles2D[(tile.x + distanceBetweenAttackersAndDefenders), tile.y];
				for (int i = 0; i < numberOfAttackers; i++)
				{
					Tile attackerTile = tile.island.tiles2D[(attackTile.x), (attackTile.y + (distanceBetweenWarriorsInLine * i))];
					instance.attackerTiles.Add(attackerTile);
				}
				defendTile = tile;
				for (int i = 0; i < numberOfDefenders; i++)
				{
					Tile defenderTile = tile.island.tiles2D[(defendTile.x), (defendTile.y + (distanceBetweenWarriorsInLine * i))];
					instance.defenderTiles.Add(defenderTile);
				}
			}
			else if (cityA.centerTile.x < cityB.centerTile.x)
			{

				tile = island.tiles2D[cityB.centerTile.x - battlegroundDistanceFromCity,cityB.centerTile.y];
				attackTile = tile.island.tiles2D[(tile.x - distanceBetweenAttackersAndDefenders), tile.y];
				for (int i = 0; i < numberOfAttackers; i++)
				{
					Tile attackerTile = tile.island.tiles2D[(attackTile.x), (attackTile.y - (distanceBetweenWarriorsInLine * i))];
					instance.attackerTiles.Add(attackerTile);
				}
				defendTile = tile.island.tiles2D[(tile.x), (tile.y)];
				for (int i = 0; i < numberOfDefenders; i++)
				{
					Tile defenderTile = tile.island.tiles2D[(defendTile.x), (defendTile.y - (distanceBetweenWarriorsInLine * i))];
					instance.defenderTiles.Add(defenderTile);
				}
			}
		}
		else
		{
			// Along the y axis the lines run along x instead, and equal y centres take the else
			// branch, stepping towards smaller y.
			if (cityA.centerTile.y > cityB.centerTile.y)
			{
				tile = island.tiles2D[cityB.centerTile.x,cityB.centerTile.y + battlegroundDistanceFromCity];
				attackTile = tile.island.tiles2D[(tile.x), (tile.y + distanceBetweenAttackersAndDefenders)];
				for (int i = 0; i < numberOfAttackers; i++)
				{
					Tile attackerTile = tile.island.tiles2D[(attackTile.x + (distanceBetweenWarriorsInLine * i)), (attackTile.y)];
					instance.attackerTiles.Add(attackerTile);
				}
				defendTile = tile.island.tiles2D[(tile.x), (tile.y)];
				for (int i = 0; i < numberOfDefenders; i++)
				{
					Tile defenderTile = tile.island.tiles2D[(defendTile.x + (distanceBetweenWarriorsInLine * i)), (defendTile.y)];
					instance.defenderTiles.Add(defenderTile);
				}
			}
			else
			{
				tile = island.tiles2D[cityB.centerTile.x,cityB.centerTile.y - battlegroundDistanceFromCity];
				attackTile = tile.island.tiles2D[(tile.x), (tile.y - distanceBetweenAttackersAndDefenders)];
				for (int i = 0; i < numberOfAttackers; i++)
				{
					Tile attackerTile = tile.island.tiles2D[(attackTile.x - (distanceBetweenWarriorsInLine * i)), (attackTile.y)];
					instance.attackerTiles.Add(attackerTile);
				}
				defendTile = tile.island.tiles2D[(tile.x), (tile.y)];
				for (int i = 0; i < numberOfDefenders; i++)
				{
					Tile defenderTile = tile.island.tiles2D[(defendTile.x - (distanceBetweenWarriorsInLine * i)), (defendTile.y)];
					instance.defenderTiles.Add(defenderTile);
				}
			}
		}
		
		// The attackers' anchor becomes the war's centre, which the start and end bulletins use as
		// their snap target.
		instance.centerTile = attackTile;
	}
}
