/*
 * Saves a child's state by reference: the simple follower that shows it, its parent, its city, its
 * home tile, its age and whether it is migrating. It turns changes to that state into orders and
 * models on the follower.
 */
using ProtoBuf;
using Skynet;
using Skynet.Actions;
using Action = Skynet.Action;

/// <summary>
/// A child living in its parent's hut, shown by a simple follower, until it is old enough to get a hut of its own.
/// </summary>
[ProtoContract(AsReferenceDefault = true)]
public class ChildData
{
    [ProtoMember(1)] public SimpleFollower thisChildFollower;
    [ProtoMember(2)] public Follower myParent;
    [ProtoMember(3)] public City myCity;
    [ProtoMember(4)] public Tile myHomeTile;
    [ProtoMember(5)] public int myAge;
    [ProtoMember(6)] public bool migrating;

    public void InitializeData(Follower parent, SimpleFollower childFollower, Tile homeTile)
    {
        myParent = parent;
        myCity = parent.homeCity;
        thisChildFollower = childFollower;
        myHomeTile = homeTile;
        myAge = 0;
        migrating = false;
    }

    /// <summary>
    /// Tier 0 is the baby, tier 1 the child.
    /// </summary>
    public void ChangeModelTier(int tier, bool silent = false)
    {
        thisChildFollower.SetModelTier(tier, silent);
    }

    public void SetCity(City city)
    {
        myCity = city;
        thisChildFollower.SetCity(city);
    }

    public void SetParent(Follower parent)
    {
        myParent = parent;
    }

    public void GoToTileAndWait(Tile tile)
    {
        var agent = thisChildFollower.agent;
        // Existing orders are cancelled first so the walk starts at once. WaitForever then keeps
        // the child on the tile until another call cancels the order.
        agent.CancelAllOrders();

        var order = Order.Create().SetAndClear(Task.ChildMove);
        order.AddAction(Action.Create<WalkToTarget>().Set(0, false, tile));
        order.AddAction(Action.Create<WaitForever>().Set(false));
        agent.AddOrder(order);
    }

    /// <summary>
    /// The child dies with its parent.
    /// </summary>
    public void Die()
    {
        // The child leaves the parent's list before the follower is checked, so the entry is
        // removed even when the follower object is gone.
        myParent.children.Remove(this);

        if (thisChildFollower)
        {
            var agent = thisChildFollower.agent;
            agent.CancelAllOrders();

            var order = Order.Create().SetAndClear(Task.Unassigned);
            order.AddAction(Action.Create<Skynet.Actions.Die>().Set(true, 5, CauseOfDeath.Unassigned));
            order.AddAction(Action.Create<DestroySelf>().Set(false));
            agent.AddOrder(order);
        }
    }

    public void OnDeserialized()
    {
        // On load the model is restored silently: tier 1 once myAge reaches notBabyAge, otherwise
        // tier 0.
        ChangeModelTier(myAge >= Values.follower.notBabyAge ? 1 : 0, true);

        // A baby that was migrating when saved stays hidden.
        if (migrating && myAge < Values.follower.notBabyAge)
        {
            thisChildFollower.gameObject.SetActive(false);
        }
    }
}
