/*
 * Shows a follower with no needs of its own as a model prefab under its own transform, chosen by
 * its Model and, for children, by tier, and replaced each time SpawnModel runs. Init sets up a new
 * follower: it sets the fields, places it on the tile, spawns the model, initialises the agent and
 * registers in Map.current.simpleFollowers. OnDestroy undoes that registration. After a load,
 * Create spawns the prefab, protobuf fills the members, OnDeserializedPreCity spawns the model,
 * and OnDeserializedPostCity reparents under the city and lets the agent restore itself.
 * Highlights are kept as a set of requesters, and the select notification stays on while any
 * remain.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;
using Skynet;
using UnityEngine;

/// <summary>
/// A follower without needs or a hut of its own: priests, diplomats, war leaders, warriors, traders with their cow
/// or boat, socialising partners and the children living in their parents' huts. It only carries out the orders
/// given to its agent.
/// </summary>
[ProtoContract(AsReferenceDefault = true)]
public class SimpleFollower : MonoBehaviour, IFollower, IActionPerformer, IWalkable, ITarget, IClaimable
{
	public enum Model
	{
		Priest,
		Diplomat,
		General,
		Warrior,
		Cow,
		Trader,
		TradeBoat,
		Child,
		Socialiser
	}

	[Header("Models")]
	[SerializeField]
	private GameObject priestPrefab;
	[SerializeField]
	private GameObject diplomatPrefab;
	[SerializeField]
	private GameObject generalPrefab;
	[SerializeField]
	private GameObject warriorPrefab;
	[SerializeField]
	private GameObject cowPrefab;
	[SerializeField]
	private GameObject traderPrefab;
	[SerializeField]
	private GameObject tradeBoatPrefab;
	[SerializeField]
	private GameObject socialiserPrefab;
	[Tooltip("The child models by tier: baby, child")]
	[SerializeField]
	private GameObject[] childTierPrefabs;

	[Header("Identity")]
	[SerializeField]
	private string nameKeyPrefix = "SIMPLEFOLLOWER_NAME_";
	[SerializeField]
	private string actionKeyPrefix = "SIMPLEFOLLOWER_ACTION_";

	[SerializeField]
	private GameObject selectNotification;

	public Transform tutorialFocus;

	/// <summary>
	/// These properties map the save data straight onto the GameObject's name and transform, so a
	/// load restores them without separate fields.
	/// </summary>
	[ProtoMember(1)]
	private string objectName {
		set { gameObject.name = value; }
		get { return gameObject.name; }
	}
	[ProtoMember(2)]
	private Vector3 objectPosition {
		set { transform.position = value; }
		get { return transform.position; }
	}
	[ProtoMember(3)]
	private Quaternion objectRotation {
		set { transform.rotation = value; }
		get { return transform.rotation; }
	}

	[ProtoMember(4)]
	public Model model;

	[ProtoMember(5)]
	public Resource resource;

	[ProtoMember(6, AsReference = true)]
	private City city;

	[ProtoMember(7)]
	public Tile centerTile { get; set; }

	[ProtoMember(8)]
	public bool isClaimed { get; set; }

	/// <summary>
	/// NonSerialized keeps Unity's serializer away from this field, while ProtoMember(9) still
	/// writes it to the save.
	/// </summary>
	[NonSerialized, ProtoMember(9)]
	public SimpleFollowerAgent agent;

	[ProtoMember(10)]
	public ReasonForWar reasonForWar;

	/// <summary>
	/// protobuf-net does not write a value equal to DefaultValue, so a saved true is left out and
	/// the initializer's true stands after a load.
	/// </summary>
	[ProtoMember(11), DefaultValue(true)]
	public bool CanBeSelected { get; set; } = true;

	private GameObject modelInstance;
	private int modelTier;
	private bool active;
	private List<Follower.HighlightedBy> highlightedByObjects = Memory.New<List<Follower.HighlightedBy>>();

	public FollowerAnimation followerAnimation { get; private set; }

	public Island island => centerTile.island;

	AnimationBase IWalkable.animation => followerAnimation;

	GameObject IWalkable.gameObject => gameObject;

	public int GetMaxTimeUnits => 0;

	public int TimeUnits => 1;

	/// <summary>
	/// For example, Model.TradeBoat gives "SIMPLEFOLLOWER_NAME_TRADEBOAT".
	/// </summary>
	public string getNameKey => nameKeyPrefix + model.ToString().ToUpper();

	public string getActionKey => actionKeyPrefix + model.ToString().ToUpper();

	/// <summary>
	/// The setter also toggles the city highlight, so city must already be set. Clearing it removes
	/// only the FollowerSelection requester.
	/// </summary>
	public bool isActiveSimpleFollower {
		get { return active; }
		set {
			HighlightFollower(Follower.HighlightedBy.FollowerSelection, value);
			city.HighlightCity(City.HighlightedBy.SimpleFollowerPopup, value);
			active = value;
		}
	}

	/// <summary>
	/// Awake runs on Instantiate, so agent is found before Init calls agent.Init.
	/// </summary>
	void Awake()
	{
		agent = GetComponent<SimpleFollowerAgent>();
	}

	/// <summary>
	/// This is the protobuf factory for a loaded follower. It spawns the map's prefab under the map
	/// before the members are filled.
	/// </summary>
	public static SimpleFollower Create(SerializationContext context)
	{
		var saveContext = (SaveDataContext)context.Context;
		return PrefabHelper.Spawn<SimpleFollower>(saveContext.map.simpleFollowerPrefab, saveContext.map.transform);
	}

	public void Init(Model model, City city, Tile tile, Island island, Resource resource = Resource.Undefined)
	{
		// model and resource must be set before SpawnModel, because the prefab choice and the
		// cargo shown depend on them.
		this.model = model;
		this.city = city;
		this.resource = resource;
		centerTile = tile;
		transform.position = tile.point;
		name = string.Format("{0} of {1}", model, city.CityName);

		SpawnModel();
		agent.Init();

		Map.current.simpleFollowers.Add(this);
	}

	public void OnDeserializedPreCity()
	{
		SpawnModel();
	}

	public void OnDeserializedPostCity()
	{
		// This needs city to be resolved by the load, so it must run after the cities exist.
		transform.SetParent(city.transform, true);
		agent.OnDeserialized();
	}

	void OnDestroy()
	{
		// An open popup for this follower is closed through its city before the follower goes.
		if (active)
			city.feedbackControls.huts.OpenSimpleFollowerPopup(false, this);

		if (Map.current)
			Map.current.simpleFollowers.Remove(this);
	}

	public City GetCity()
	{
		return city;
	}

	public void SetCity(City city)
	{
		this.city = city;
	}

	/// <summary>
	/// Children grow from a baby model (tier 0) to a child model (tier 1).
	/// </summary>
	public void SetModelTier(int tier, bool silent)
	{
		// Since && binds tighter than ||, this returns for non-children, or when the tier is
		// unchanged and a model exists. A missing model forces a spawn even at the same tier.
		if (model != Model.Child || tier == modelTier && modelInstance)
			return;

		modelTier = tier;
		SpawnModel();

		if (!silent && followerAnimation)
			followerAnimation.Success();
	}

	void SpawnModel()
	{
		// The old model is destroyed so only one model sits under the follower, and
		// followerAnimation then points at the new one.
		if (modelInstance)
			Destroy(modelInstance);

		modelInstance = Instantiate(GetModelPrefab(), transform, false);
		followerAnimation = modelInstance.GetComponent<FollowerAnimation>();
		followerAnimation.Init(transform);

		if (model == Model.Cow || model == Model.TradeBoat)
		{
			// For cows and trade boats, a CowDetails on the model, if present, shows the carried
			// resource.
			var cargo = modelInstance.GetComponentInChildren<CowDetails>();
			if (cargo)
				cargo.SetCowTradeDetail(resource);
		}
	}

	GameObject GetModelPrefab()
	{
		switch (model)
		{
			case Model.Priest: return priestPrefab;
			case Model.Diplomat: return diplomatPrefab;
			case Model.General: return generalPrefab;
			case Model.Warrior: return warriorPrefab;
			case Model.Cow: return cowPrefab;
			case Model.Trader: return traderPrefab;
			case Model.TradeBoat: return tradeBoatPrefab;
			case Model.Socialiser: return socialiserPrefab;
			// Child and any unlisted model land here, with the tier clamped into the array. For
			// example, tier 5 with two prefabs gives index 1.
			default: return childTierPrefabs[Mathf.Clamp(modelTier, 0, childTierPrefabs.Length - 1)];
		}
	}

	public void SnapTo()
	{
		var camera = CameraController.instance;
		if (camera != null)
			camera.TeleportTo(transform.position);
	}

	public void HighlightFollower(Follower.HighlightedBy highlightingObject, bool highlight = true)
	{
		// An unknown requester being removed still triggers the count check. Adding shows the
		// notification only on a requester's first request.
		if (!highlight) {
			highlightedByObjects.Remove(highlightingObject);
			if (highlightedByObjects.Count == 0)
				selectNotification.SetActive(false);
		} else if (!highlightedByObjects.Contains(highlightingObject)) {
			highlightedByObjects.Add(highlightingObject);
			selectNotification.SetActive(true);
		}
	}
}
