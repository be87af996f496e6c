/*
 * Task kinds a follower can hold. Most resource tasks come in groups for working, building and
 * destroying. Count is placed last, so it equals the number of tasks above it, and new tasks must
 * go above it.
 */
namespace Skynet
{
/// <summary>
/// The more recently reserved task for a follower.  There are others not 
/// managed like having a birthday.
/// </summary>
public enum Task 
{
    Unassigned,
    Move,
    /// <summary>
    /// Each resource row lists work, build and destroy in that order, and each mine row below
    /// repeats that pattern for one ore.
    /// </summary>
    Farm, BuildFarm, DestroyFarm,
    MineMetal, BuildMetalMine, DestroyMetalMine,
    MineGem, BuildGemMine, DestroyGemMine,
    MineGold, BuildGoldMine, DestroyGoldMine,
    MineObsidian, BuildObsidianMine, DestroyObsidianMine,
    HuntFriendly, HuntDangerous, DestroyAnimals,
    Reproduce,
    Distribute,
    EatFollower,
    FeedFriendly, FeedDangerous,
    Fast, Eat,
    Terraform, 
    Trade, DestroyTrade, DontTradeProperty,
    CreateAlliance, DestroyAlliance, CreateWar, DestroyWar, WarAttacking, WarDefending,
    KillFollower, KillHabitatIntruder,
    SpreadReligion,
    Socialise,
    FishAtSea, DestroyFish, FeedFish,
    Rest,
    GoingHome,
    DoNothing,
    CreateFollower,
    ChildMove,
    MoveIsland,
    BuildMonument,
    BuildExpertise,
    PickBerries, PlantBerries, DestroyBerries,
    ScareOffAnimals,
    FleeFromAnimal,
    Decide,
    Count
}
}
