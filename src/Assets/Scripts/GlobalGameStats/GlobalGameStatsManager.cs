/*
 * A scene singleton holding gameplay toggles and a migration timer; it tracks pause state through
 * PauseEvent and offers a percentage roll.
 */
using UnityEngine;

public class GlobalGameStatsManager : MonoBehaviour
{
	public static GlobalGameStatsManager instance { get; private set; }

	public bool oldWaterSystem = false;
	public bool allChildFollowersMove = false;
    public bool instantCommandmentReaction = false;
    public bool showExactResourceNumbers = false;
	public bool drawCityBorders = false;
    public bool tileTypeTooltipEnabled = false;

	public GameObject terrainTooltip;

	public float migrationTimer = 0f;
	public float migrationCooldownTime = 0f;

	public bool isPaused;

	private void Awake()
	{
		instance = this;
		PauseEvent.OnPause += OnPause;
		PauseEvent.OnUnpause += UnPause;
	}

	private void OnDestroy()
	{
		PauseEvent.OnPause -= OnPause;
		PauseEvent.OnUnpause -= UnPause;
		instance = null;
	}

	private void OnPause()
	{
		isPaused = true;
	}

	private void UnPause()
	{
		isPaused = false;
	}

	private void Update()
	{
		// Counts down in scaled time only while positive, so it can end slightly below 0.
		if(migrationTimer > 0f) {
			migrationTimer -= Time.deltaTime;
		}
	}

	/// <summary>
	/// Random.Range's integer maximum is exclusive, so the roll is 1..100. It succeeds when the
	/// roll is at most likelyHood: 30 gives a 30% chance, 0 or less never succeeds and 100 or more
	/// always does.
	/// </summary>
	public bool RollD100(int likelyHood)
	{
		if (likelyHood <= 0)
			return false;

		int roll = Random.Range(1, 101);
		if (roll <= likelyHood)
			return true;

		return false;
	}
}
