using Skynet;
using Skynet.Actions;
using UnityEngine;
using Action = Skynet.Action;

/// <summary>
/// Spawns simple followers with the orders that make up their errand.
/// </summary>
public class SimpleFollowerCreator
{
    /// <summary>
    /// The class keeps no state, so one shared instance serves all callers.
    /// </summary>
    public static readonly SimpleFollowerCreator instance = new SimpleFollowerCreator();

    /// <summary>
    /// A partner walks from the city center to the meeting tile, tells the follower it has arrived, waits for the
    /// follower, socialises with it for the given time units and walks back to vanish in the city.
    /// </summary>
    public void CreateSocialiserFollower(Follower follower, Map map, Island island, Tile from, Tile to,
        Semaphore triggerSemaphore, Semaphore waitingSemaphore, bool talking, int timeUnits)
    {
        // The partner belongs to the follower's home city and appears at the from tile.
        SimpleFollower partner = Spawn(map, SimpleFollower.Model.Socialiser, follower.homeCity, from, island);

        Order order = Order.Create().SetAndClear(Task.Socialise);
        order.AddAction(Action.Create<WalkToTarget>().Set(0, false, to));
        // Signalled only after the walk, so the follower learns of the partner's arrival, not its
        // departure.
        order.AddAction(Action.Create<SignalSemaphore>().Set(triggerSemaphore, false));
        // The partner faces the follower while waiting for the follower's signal.
        order.AddAction(Action.Create<WaitForSemaphore>().Set(waitingSemaphore, false, true, follower));
        // The partner then waits for the given time units, still facing the follower.
        order.AddAction(Action.Create<Wait>().Set(false, timeUnits, false, follower));
        order.AddAction(Action.Create<WalkToTarget>().Set(0, false, from));
        order.AddAction(Action.Create<DestroySelf>());
        partner.agent.AddOrder(order);
    }

    /// <summary>
    /// A diplomat of each city walks to its meeting tile; once both have arrived they negotiate and walk home.
    /// If an alliance is attempted, each side judges it and clears its city's envoy flag.
    /// </summary>
    public void CreateDiplomatFollowers(Map map, Island island, City ourCity, City theirCity, Tile ourTile, Tile theirTile, bool attemptAlliance)
    {
        SimpleFollower ourDiplomat = Spawn(map, SimpleFollower.Model.Diplomat, ourCity, ourCity.centerTile, island);
        SimpleFollower theirDiplomat = Spawn(map, SimpleFollower.Model.Diplomat, theirCity, theirCity.centerTile, island);

        // There is one semaphore per side. Each diplomat signals its own and waits on the other's,
        // so neither negotiates before both have arrived.
        Semaphore ourArrival = Memory.New<Semaphore>();
        Semaphore theirArrival = Memory.New<Semaphore>();

        Order ourOrder = Order.Create().SetAndClear(Task.CreateAlliance);
        ourOrder.AddAction(Action.Create<WalkToTarget>().Set(0, false, ourTile));
        ourOrder.AddAction(Action.Create<SignalSemaphore>().Set(ourArrival, false));
        // Skip-if-failure is false here, so if the other side's signal is skipped, this order
        // fails rather than negotiating alone.
        ourOrder.AddAction(Action.Create<WaitForSemaphore>().Set(theirArrival, false, true, theirDiplomat));
        // Without an alliance attempt, both cities are passed as null. Each side passes its own
        // city first; the mirrored call below swaps them.
        ourOrder.AddAction(Action.Create<Diplomat>().Set(attemptAlliance ? ourCity : null, attemptAlliance ? theirCity : null, theirDiplomat, 6, false, theirDiplomat));
        ourOrder.AddAction(Action.Create<WalkToTarget>().Set(0, false, ourCity));
        ourOrder.AddAction(Action.Create<DestroySelf>());
        ourDiplomat.agent.AddOrder(ourOrder);

        Order theirOrder = Order.Create().SetAndClear(Task.CreateAlliance);
        theirOrder.AddAction(Action.Create<WalkToTarget>().Set(0, false, theirTile));
        theirOrder.AddAction(Action.Create<SignalSemaphore>().Set(theirArrival, false));
        theirOrder.AddAction(Action.Create<WaitForSemaphore>().Set(ourArrival, false, true, ourDiplomat));
        theirOrder.AddAction(Action.Create<Diplomat>().Set(attemptAlliance ? theirCity : null, attemptAlliance ? ourCity : null, ourDiplomat, 6, false, ourDiplomat));
        theirOrder.AddAction(Action.Create<WalkToTarget>().Set(0, false, theirCity));
        theirOrder.AddAction(Action.Create<DestroySelf>());
        theirDiplomat.agent.AddOrder(theirOrder);
    }

    static SimpleFollower Spawn(Map map, SimpleFollower.Model model, City city, Tile tile, Island island)
    {
        // Parented under the city's transform and placed at the tile's point.
        SimpleFollower simpleFollower = PrefabHelper.Spawn<SimpleFollower>(map.simpleFollowerPrefab, tile.point, Quaternion.identity, city.transform);
        simpleFollower.Init(model, city, tile, island);
        return simpleFollower;
    }
}
