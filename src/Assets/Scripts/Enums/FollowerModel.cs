/// <summary>
/// Type of a follower.
/// </summary>
public enum FollowerModel
{
    /// <summary>
    /// Keep and None are negative so that Farmer is 0 and the real models run from 0 to 13, which
    /// makes a default value Farmer.
    /// </summary>
    Keep = -2,
	None = -1,
	Farmer,     // - Agricultural Task
	Miner,	    // - Mining Task
	Lovemaker,  // - Reproduction Task
	Cannibal,   // - Eats up other followers
	Settler,    // - Moves around
	Hunter,     // - Kills off animals
	Warrior,    // - Protect their tribe
	Socialiser, // - Dances around other followers
	SpearFisher,//  - Fishes in the ocean
	FishFeeder, //  - Feeds the fishes
	Terraformer,//  - Terraforms Tiles
    Builder,	//  - Builds different projects
	TradeCow,   //  - does nothing or harms other followers
	Diplomat    //  - helps tribe make and manage Alliances
}
