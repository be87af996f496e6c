using System;
using System.Collections.Generic;
using UnityEngine;
using Behaviors.Scaled;
using ProtoBuf;
using Random = UnityEngine.Random;

/// <summary>
/// Lays out the seasons of each cycle's periods and tells listeners when the season changes.
/// Puts a snow cloud over each island while the rain season lasts.
/// </summary>
[ProtoContract(AsReferenceDefault = true)]
public class SeasonManager : GameTimeSystem, IPeriodUpdate
{
	public static SeasonManager instance { get; private set; }

	private static SeasonValues _values;
	public static SeasonValues values
	{
		get
		{
			if (_values == null)
			{
				_values = Resources.Load<SeasonValues>("Values/SeasonValues");
			}
			return _values;
		}
	}

	public event Action<SeasonType> OnSeasonChange = season => { };

	[ProtoMember(1)]
	private List<SeasonType> periodSeasons = Memory.New<List<SeasonType>>();

	[ProtoMember(2)]
	private SeasonType currentSeason;

	public SeasonType CurrentSeasonType { get { return currentSeason; } }

	[Tooltip("The snow cloud put over each island in the rain season; its position is the cloud's height over the island")]
	[SerializeField]
	private SnowCloud snowCloudPrefab;

	private readonly List<SnowCloud> snowClouds = new List<SnowCloud>();

	private void Awake()
	{
		instance = this;
		OnSeasonChange += SetSnowClouds;
	}

	private void OnDestroy()
	{
		instance = null;
	}

	public void Init()
	{
		LayOutSeasons();
		currentSeason = GetSeasonInPeriod(CalendarProgressionSystem.instance.currentPeriod);
		OnSeasonChange(currentSeason);
	}

	/// <summary>
	/// After a load: the snow clouds of the loaded season.
	/// </summary>
	public void OnDeserialized()
	{
		SetSnowClouds(currentSeason);
	}

	public void OnNewCycle()
	{
		LayOutSeasons();
	}

	/// <summary>
	/// Returns the season of a period (1 to periodsPerCycle) of the current cycle.
	/// </summary>
	public SeasonType GetSeasonInPeriod(int period)
	{
		return periodSeasons[period - 1];
	}

	public void PeriodUpdate()
	{
		if (periodSeasons.Count == 0)
		{
			return;
		}

		SeasonType season = GetSeasonInPeriod(CalendarProgressionSystem.instance.currentPeriod);
		if (season != currentSeason)
		{
			currentSeason = season;
			OnSeasonChange(currentSeason);
		}
	}

	/// <summary>
	/// Puts a snow cloud over each island when the rain season begins and removes them when it ends.
	/// </summary>
	private void SetSnowClouds(SeasonType season)
	{
		foreach (SnowCloud cloud in snowClouds)
		{
			Destroy(cloud.gameObject);
		}
		snowClouds.Clear();

		if (season != SeasonType.Rain)
		{
			return;
		}

		foreach (Island island in World.GetInstance().islands)
		{
			Vector3 position = island.transform.position + snowCloudPrefab.transform.position;
			SnowCloud cloud = Instantiate(snowCloudPrefab, position, snowCloudPrefab.transform.rotation, transform);
			cloud.BaseScale = snowCloudPrefab.transform.localScale;
			cloud.ScaleScalar = island.size;
			cloud.SetScale(1f);
			cloud.SetPosition(Behavior.Constant(position));
			snowClouds.Add(cloud);
		}
	}

	private void LayOutSeasons()
	{
		int periods = CalendarProgressionSystem.periodsPerCycle;
		int rainPeriods = values.rainSeasonPeriods.RandomValue();
		int dryPeriods = values.drySeasonPeriods.RandomValue();
		int dryStart = periods / 2;
		int rainStart = Random.Range(0, periods);

		periodSeasons.Clear();
		for (int i = 0; i < periods; i++)
		{
			periodSeasons.Add(SeasonType.Temperate);
		}

		for (int i = 0; i < periods; i++)
		{
			if (i < rainPeriods)
			{
				periodSeasons[(rainStart + i) % periods] = SeasonType.Rain;
			}
			else if (i >= dryStart && i < dryStart + dryPeriods)
			{
				periodSeasons[(rainStart + i) % periods] = SeasonType.Dry;
			}
		}
	}
}
