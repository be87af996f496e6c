/*
 * A static set of flags shared by all callers: Set adds a flag, Clear removes it and IsSet tests
 * it. Setting a flag twice, or clearing one that is not set, changes nothing. There is no reset of
 * the whole set, so each flag stays until it is cleared by name.
 */
using System.Collections.Generic;

/// <summary>
/// What the player has seen and done so far, as the tutorial asks about it (see FlagRequirements).
/// </summary>
public static class TutorialFlags
{
	public enum Flag
	{
		ActionChosen,
		AdvisorsButtonPressed,
		AdvisorsShown,
		AssociationOnLivingCmdManifested,
		AssociationShown,
		BerryBushWithered,
		BulletinBoardShown,
		CalendarEverShown,
		CalendarShown,
		ChroniclerEverShown,
		ChroniclerShown,
		CityNeedsShown,
		CityReceivedDoctrine,
		CityWarShown,
		CityWithHarbourBuilt,
		CmdTabletOpen,
		CommandmentIsAboutToDie,
		ConditionChosen,
		DiplomacyShown,
		DoctrineCityIsSelected,
		ExpertiseCityIsSelected,
		FirstTradeRouteShown,
		FollowerCannibalized,
		FollowerDiedByAnimal,
		FollowerPopupShown,
		FollowerWithDoctrieDeath,
		FollowsCommandment,
		FreeWillShown,
		FriendlyAnimalLowPop,
		GlobalFaithShown,
		HasProclaimed,
		HavingTwoCities,
		ManyBabies,
		MonumentSelected,
		PriestConverts,
		ShowingAdvice,
		TargetChosen,
		UnderworldShown,
		WarStarted,
		WordDiscovered,
		WordDiscoveryProgressed,
		WordTabletOpen,
		WordTreeShown,
		WorldOverviewShown,
	}

	/// <summary>
	/// Held only in this static field, so the flags last as long as the type stays loaded.
	/// </summary>
	private static readonly HashSet<Flag> flags = new HashSet<Flag>();

	public static void Set(Flag flag)
	{
		flags.Add(flag);
	}

	public static void Clear(Flag flag)
	{
		flags.Remove(flag);
	}

	public static bool IsSet(Flag flag)
	{
		return flags.Contains(flag);
	}
}
