/*
 * Manages one city's part in the commandment system: boredom per commandment, shell associations
 * waiting to manifest, defied commandments, and the priests the city has sent out. Initialize must
 * run before Update, because it caches the city from cProps and sets the first random priest
 * delay. Each frame Update advances that timer and, when enough faith is stored, calls
 * AttemptSpawnPriest. AttemptSpawnPriest picks an association and a target city on the same
 * island, spawns a priest with an order to go there, convert and come back, and records the priest
 * in priestsOnMission so KillAllPriests and SendAllPriestsHome can reach it later.
 */
using System.Collections.Generic;
using UnityEngine;
using Smooth.Collections;
using Smooth.Pools;
using ProtoBuf;

[ProtoContract(AsReferenceDefault = true)]
public class CityAssociations : MonoBehaviour
{
	[ProtoMember(4, AsReference = true)]
	public CityProperties cProps;
	[System.NonSerialized]
	public CommandmentManager cmdManager;

	City city;

	[ProtoMember(1)]
	ProtoWrap.Dictionary<Commandment, float> commandmentBoredom = Memory.New<ProtoWrap.Dictionary<Commandment, float>>();
	[System.NonSerialized, ProtoMember(2)]
	public List<ShellAssociation> shellAssociations = Memory.New<List<ShellAssociation>>();
	[System.NonSerialized, ProtoMember(3)]
	public List<Commandment> defiedCommandments = Memory.New<List<Commandment>>();
	[ProtoMember(6)]
	Timer sendPriestTimer = new Timer(50f);
	[ProtoMember(7, AsReference = true)]
	List<SimpleFollower> priestsOnMission = Memory.New<List<SimpleFollower>>();

	public void Initialize()
	{
		this.city = this.cProps.ourCity;

		this.sendPriestTimer.delay = Values.commandment.sendPriestTimeRange.RandomValue();
	}

	[ProtoBeforeSerialization]
	public void OnSerialize()
	{
		// Removes null entries so destroyed priests are not written out.
		this.priestsOnMission.ClearNullsFromList();
	}

	void Update()
	{
		// A razed city stops sending priests.
		if (this.city && this.city.isRazed)
			return;

		// The delay is re-rolled only when a spawn is attempted. If maximumFaithUnits were 100 and
		// sendPriestFaithMinPercent 0.5, at least 50 faith units would be needed.
		if (this.sendPriestTimer.AddTime(GameTime.deltaTime) &&
			this.city.cProps.faith.GetCurrentFaithUnits() >= Values.cityFaith.maximumFaithUnits * Values.commandment.sendPriestFaithMinPercent)
		{
			AttemptSpawnPriest();
			this.sendPriestTimer.delay = Values.commandment.sendPriestTimeRange.RandomValue();
		}
	}

	public bool ShellAssociationExistsForCommandment(Commandment p_commandment)
	{
		for (int i = 0; i < this.shellAssociations.Count; i++)
		{
			if (this.shellAssociations[i].commandment == p_commandment)
				return true;
		}
		return false;
	}

	public ShellAssociation AddShellAssociationForCommandment(Commandment p_commandment)
	{
		// Duplicates are not checked here, so callers should test
		// ShellAssociationExistsForCommandment first. The new entry starts with the configured
		// number of checks before it manifests.
		this.shellAssociations.Add(
			new ShellAssociation(p_commandment, Values.commandment.associationChecksUntilManifestation)
		);
		return this.shellAssociations[this.shellAssociations.Count - 1];
	}

	public ShellAssociation GetShellAssociationByCommandment(Commandment p_commandment)
	{
		for (int i = 0; i < this.shellAssociations.Count; i++)
		{
			if (this.shellAssociations[i].commandment == null)
			{
				// if associated commandment is gone
				this.shellAssociations.RemoveAt(i--);
				continue;
			}

			if (this.shellAssociations[i].commandment == p_commandment)
				return this.shellAssociations[i];
		}
		return null;
	}

	public void StopFollowingAllCommandments()
	{
		for (int i = 0; i < this.cmdManager.commandments.Count; i++)
		{
			Commandment commandment = this.cmdManager.commandments[i];
			// Each commandment drops the city entirely and then prunes associations that no city
			// follows any more.
			commandment.RemoveCityCompletelyFromFollowing(this.cProps.ourCity);
			commandment.OrderRemovalOfNotFollowedAssociations();
		}
	}

	public void RegisterFollowingOfAllOriginalCommandments()
	{
		for (int i = 0; i < this.cmdManager.commandments.Count; i++)
		{
			Commandment commandment = this.cmdManager.commandments[i];
			// The city is added as a follower of every commandment's original, and associations
			// that lose their followers are then pruned.
			commandment.AddCityToFollowingOriginal(this.cProps.ourCity, true, false);
			commandment.OrderRemovalOfNotFollowedAssociations();
		}
	}

	public void RemoveAllShellAssociations()
	{
		this.shellAssociations.Clear();
	}

	public void DefyCommandment(Commandment p_commandment)
	{
		// A commandment is recorded only once. The first defiance also registers the city as
		// following the original, with the third flag set.
		if (!this.defiedCommandments.Contains(p_commandment))
		{
			this.defiedCommandments.Add(p_commandment);
			p_commandment.AddCityToFollowingOriginal(this.cProps.ourCity, true, true);
			p_commandment.OrderRemovalOfNotFollowedAssociations();
		}
	}

	public void StopDefyingCommandment(Commandment p_commandment)
	{
		if (this.defiedCommandments.Contains(p_commandment))
		{
			this.defiedCommandments.Remove(p_commandment);
		}
	}

	public bool IsDefyingCommandment(Commandment p_commandment)
	{
		return this.defiedCommandments.Contains(p_commandment);
	}

	public float GetAndIncreaseBoredomByCommandment(Commandment p_commandment, bool p_followsOriginal)
	{
		float boredom;
		// The first call only records 0 and returns 0. Later calls add a random amount from the
		// range that matches the follow type; for example, a stored 2 plus a rolled 0.5 stores and
		// returns 2.5.
		if (this.commandmentBoredom.TryGetValue(p_commandment, out boredom))
		{
			float newBoredom = boredom + (
				(p_followsOriginal) ?
					Values.commandment.boredomIncreaseFollowingOriginal.RandomValue() :
					Values.commandment.boredomIncreaseFollowingAssociation.RandomValue()
			);
			this.commandmentBoredom[p_commandment] = newBoredom;
			return newBoredom;
		}
		else
		{
			this.commandmentBoredom.Add(p_commandment, 0f);
		}
		return 0f;
	}

	public void ResetBoredomOfCommandment(Commandment p_commandment)
	{
		// Only resets an existing entry and never creates a new one.
		if (this.commandmentBoredom.ContainsKey(p_commandment))
		{
			this.commandmentBoredom[p_commandment] = 0f;
		}
	}

	public void AttemptSpawnPriest(CommandmentAssociation certainAssociation = null)
	{
		bool hasCertain = certainAssociation != null;

		// A forced association must already be followed by this city; otherwise nothing is
		// spawned.
		if (hasCertain && !certainAssociation.followingCities.Contains(this.city))
		{
			Debug.LogWarningFormat(this.city, "{0}: does not follow the correct association. no sharing of the association will be done ({1})", city, certainAssociation);
			return;
		}
		// The pooled list must go back to the pool on every exit path after this point.
		var availAssociations = ListPool<CommandmentAssociation>.Instance.Borrow();
		var finalAssociation = default(CommandmentAssociation);
		var toCity = default(City);

		if (hasCertain)
		{
			finalAssociation = certainAssociation;
			// The map's city list is copied before shuffling so its own order stays unchanged. The
			// first eligible city in shuffled order becomes the target.
			var shuffledCities = new List<City>(this.cProps.ourCity.map.cities);
			shuffledCities.Shuffle();
			for (int i = 0; i < shuffledCities.Count; i++)
			{
				City readCity = shuffledCities[i];
				if (readCity && !readCity.isRazed && readCity != this.city &&
				    readCity.IsApplicable(finalAssociation.foundation) &&
				    !finalAssociation.IsFollowedByCity(readCity) &&
				    readCity.island == this.city.island)
				{
					toCity = readCity;
					break;
				}
			}
		}
		else
		{
			// After the first blessed association is found, the non-blessed candidates collected
			// so far are dropped and only blessed ones are kept. For example, non-blessed A,
			// blessed B, non-blessed C, blessed D gives [B, D].
			bool candidatesOnlyBlessed = false;
			CommandmentManager c_manager = CommandmentManager.GetInstance();
            System.Collections.Generic.List<Commandment> commandments = c_manager.commandments;

			for (int i = 0; i < commandments.Count; i++) {
				Commandment readCommandment = commandments[i];
				// Only commandments whose original this city does not follow contribute their
				// association.
				if (!readCommandment.CityFollowsOriginal(this.cProps.ourCity))
				{
					CommandmentAssociation cmdAssociation = readCommandment.GetAssociationByCity(this.cProps.ourCity);

					if (candidatesOnlyBlessed)
					{
						if (cmdAssociation.IsBlessed)
						{
							availAssociations.Add(cmdAssociation);
						}
					}
					else
					{
						if (cmdAssociation.IsBlessed)
						{
							availAssociations.Clear();
							availAssociations.Add(cmdAssociation);
							candidatesOnlyBlessed = true;
						}
						else
						{
							availAssociations.Add(cmdAssociation);
						}
					}
				}
			}

			if (availAssociations.Count == 0)
			{
				ListPool<CommandmentAssociation>.Instance.Release(availAssociations);
				return;
			}

			availAssociations.Shuffle();
			var availCities = new List<City>(this.cProps.ourCity.map.cities);
			availCities.Shuffle();
			for (int i = 0; i < availAssociations.Count; i++)
			{
				finalAssociation = availAssociations[i];
				// There is no break here, so the last eligible city in shuffled order wins.
				for (int j = 0; j < availCities.Count; j++)
				{
					City readCity = availCities[j];
					if (readCity && !readCity.isRazed && readCity != this.city &&
					    readCity.IsApplicable(finalAssociation.foundation) &&
					    !finalAssociation.IsFollowedByCity(readCity) &&
					    readCity.island == this.city.island)
					{
						toCity = readCity;
					}
				}
				// Stops at the first association in shuffled order that has any valid target.
				if (toCity != null)
					break;
			}
		}

		ListPool<CommandmentAssociation>.Instance.Release(availAssociations);

		if (toCity == null)
		{
			return;
		}

		Map map = this.city.map;
		Island island = this.city.island;
		Tile myCenterTile = this.cProps.ourCity.centerTile;
		Tile targetCenterTile = toCity.centerTile;

		List<Point> pathPoints = ListPool<Point>.Instance.Borrow();
		// An empty path means the target cannot be reached, so no priest is spawned.
		island.FindPath(myCenterTile, targetCenterTile, pathPoints);
		if (pathPoints.Count == 0)
		{
			ListPool<Point>.Instance.Release(pathPoints);
			return;
		}
		const int BACK_STEPS = 10;
		// The priest walks to a point that lies 10 path steps before the end of the path. With 25
		// points it uses index 15; with 4 points the value clamps to index 0.
		int stepBack = Mathf.Clamp(pathPoints.Count - BACK_STEPS, 0, pathPoints.Count);
		Tile walkTowardsTile = island.GetTile(pathPoints[stepBack]);
		ListPool<Point>.Instance.Release(pathPoints);

		// The priest is spawned at this city's center tile and parented under the city's
		// transform.
		SimpleFollower priest = map.simpleFollowerPrefab.Spawn<SimpleFollower>(this.cProps.ourCity.centerTile.point, Quaternion.identity, this.cProps.ourCity.transform);
		priest.Init(SimpleFollower.Model.Priest, this.cProps.ourCity, this.cProps.ourCity.centerTile, island);

		PriestConversionBalloon priestModel = priest.GetComponentInChildren<PriestConversionBalloon>();
		priestModel.Initialize(finalAssociation);
		// Points the tutorial focus at the new priest and raises the priest-conversion tutorial
		// flag.
		DynamicTargetFinder.instance.SetPriest(priest.tutorialFocus.gameObject);
		TutorialFlags.Set(TutorialFlags.Flag.PriestConverts);

		// The order is to walk near the target, wait, run the conversion with the balloon, wait,
		// walk back to this city and destroy itself.
		priest.agent.AddOrder(Skynet.Order.Create().SetAndClear(Skynet.Task.SpreadReligion)
			.AddAction(Skynet.Action.Create<Skynet.Actions.WalkToTarget>().Set(0, false, walkTowardsTile, false, false, false))
			.AddAction(Skynet.Action.Create<Skynet.Actions.Wait>().Set(false, 1))
			.AddAction(Skynet.Action.Create<Skynet.Actions.Priest>().Set(this.city, toCity, finalAssociation, priestModel, 6, true))
			.AddAction(Skynet.Action.Create<Skynet.Actions.Wait>().Set(false, 2))
			.AddAction(Skynet.Action.Create<Skynet.Actions.WalkToTarget>().Set(0, false, this.city))
			.AddAction(Skynet.Action.Create<Skynet.Actions.DestroySelf>().Set(false))
		);

		// Dead entries are pruned before the new priest is added, which keeps the list from
		// growing with destroyed priests.
		this.priestsOnMission.ClearNullsFromList();
		this.priestsOnMission.Add(priest);
	}

	public override string ToString()
	{
		return this.cProps.ourCity.ToString() + " (associations)";
	}

	public void KillAllPriests()
	{
		this.priestsOnMission.ClearNullsFromList();
		for (int i = 0; i < this.priestsOnMission.Count; i++)
		{
			SimpleFollower priest = this.priestsOnMission[i];
			if (priest)
			{
				// Existing orders are cancelled first, so the die order runs right away instead of
				// after the current mission.
				priest.agent.CancelAllOrders();
				priest.agent.AddOrder(Skynet.Order.Create().SetAndClear(Skynet.Task.SpreadReligion)
					.AddAction(Skynet.Action.Create<Skynet.Actions.Die>().Set(true, 5, CauseOfDeath.Unassigned))
					.AddAction(Skynet.Action.Create<Skynet.Actions.DestroySelf>())
				);
			}
		}
	}

	public void SendAllPriestsHome()
	{
		this.priestsOnMission.ClearNullsFromList();
		for (int i = 0; i < this.priestsOnMission.Count; i++)
		{
			SimpleFollower p = this.priestsOnMission[i];
			if (p)
			{
				// Replaces whatever the priest was doing with a walk back to this city, after
				// which the priest destroys itself.
				p.agent.CancelAllOrders();
				p.agent.AddOrder(Skynet.Order.Create().SetAndClear(Skynet.Task.SpreadReligion)
					.AddAction(Skynet.Action.Create<Skynet.Actions.WalkToTarget>().Set(0, true, this.city))
					.AddAction(Skynet.Action.Create<Skynet.Actions.DestroySelf>())
				);
			}
		}
	}

	/// <summary>
	/// Returns false as soon as one commandment's original is not followed by this city, and true
	/// when the manager's list is empty.
	/// </summary>
	bool CityFollowsOnlyOriginalCommandments()
	{
		CommandmentManager c_manager = CommandmentManager.GetInstance();
		List<Commandment> commandments = c_manager.commandments;
		for (int i = 0; i < commandments.Count; i++)
		{
			Commandment commandment = commandments[i];

			if (!commandment.CityFollowsOriginal(this.city))
				return false;
		}
		return true;
	}
}
