/*
 * Drives one city's trading. On each age tick, AgeUpdate moves a 0–100 desire per resource up or
 * down depending on whether storage is below satisfied, then ConsiderTrading tries to set up at
 * most one purchase. A purchase first rebuilds the list of partners that both sides allow and
 * picks a seller. It then turns a capped wealth budget into a resource amount, removes both
 * amounts from storage in CreateTradeDeal and delivers them at once in ExecuteTradeDeal. Land
 * traders or a boat are then spawned to play the deal out on the map. Each TradeDeal object is
 * shared by both cities' activeTradeDeals lists, but only the initiating city counts it in
 * sendingTraders, so RemoveTradeDeal updates both sides.
 */
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using Smooth.Collections;
using Smooth.Pools;
using Skynet;
using Skynet.Actions;
using UnityEngine;

[ProtoContract()]
public class CityTrade : GameTimeSystem, IAgeUpdate {
    /// <summary>
    /// All the cities that this city is allowed to establish a trade partnership with.
    /// </summary>
    [ProtoMember(1, AsReference = true)]
    List<City> potentialTradePartners = Memory.New<List<City>>();

    /// <summary>
    /// Currently active trade deals
    /// </summary>
    [ProtoMember(2)]
    public List<TradeDeal> activeTradeDeals = Memory.New<List<TradeDeal>>();

    /// <summary>
    /// The current amount of traders.
    /// </summary>
    [ProtoMember(3)]
    int sendingTraders;

    [ProtoMember(4)]
    SimpleFollower tradeBoatFollower;

    /// <summary>
    /// Has no ProtoMember, so deserialization does not restore it; Awake fills it from the City
    /// component on the same GameObject.
    /// </summary>
    City myCity;

    /// <summary>
    /// When set, IsTradeAllowed refuses every partner, and partners that evaluate this city through
    /// it refuse as well.
    /// </summary>
    [ProtoMember(5)]
    public bool commandmentProhibitedTrade;

    /// <summary>
    /// The amount of trading desire bubbling up to look for a partner. higher numbers mean they'll try harder.
    /// </summary>
    [ProtoMember(6)]
    Dictionary<Resource, int> tradeDesires = new Dictionary<Resource, int>();

    private void Awake() {
        myCity = GetComponent<City>();
    }

    /// <summary>
    /// Must run once before AgeUpdate or ConsiderTrading. Dictionary.Add throws on a duplicate key,
    /// so a second call on the same instance fails. Wealth gets a desire entry, but
    /// WealthToResource has no case for it, so a Wealth desire always yields an amount of 0 and
    /// never produces a deal.
    /// </summary>
    public void Initialize() {
        tradeDesires.Add(Resource.Food, 0);
        tradeDesires.Add(Resource.Gems, 0);
        tradeDesires.Add(Resource.Gold, 0);
        tradeDesires.Add(Resource.Metal, 0);
        tradeDesires.Add(Resource.Obsidian, 0);
        tradeDesires.Add(Resource.Wealth, 0);
    }

    /// <summary>
    /// The dictionary indexer below throws KeyNotFoundException for any resource that Initialize
    /// did not add, so this relies on Initialize having run.
    /// </summary>
    public void AgeUpdate() {
        // For every resource, if we're anywhere below satisfied, increase our desire to trade. Otherwise, decrease our desire.
        foreach (Resource resource in Resource.GetValues(typeof(Resource))) {
            // Undefined is skipped so it never receives a desire.
            if (resource == Resource.Undefined) continue;

            // Each tick moves the desire by exactly 1. For example, a city short on Food for 30
            // ticks goes from 0 to 30, and the value drops back toward 0 once storage is above
            // satisfied.
            if (myCity.cProps.storage.IsResourceAboveSatisfied(resource) == false && tradeDesires[resource] < 100) {
                tradeDesires[resource]++;
            } else if (tradeDesires[resource] > 0) {
                tradeDesires[resource]--;
            }
        }

        // Runs after all desires are adjusted, so the trade decision sees this tick's values.
        ConsiderTrading();
    }

    /// <summary>
    /// Only changes resources that already have a desire entry; others are ignored without error.
    /// Example with tradeDesireIncrease 10: 95 becomes min(105, 100) = 100. With setToMax, the
    /// value jumps straight to 100.
    /// </summary>
    public void IncreaseTradeDesire(Resource resource, bool setToMax = false) {
        int currentValue = 0;
        bool hasResult = tradeDesires.TryGetValue(resource, out currentValue);
        if (hasResult) {
            int newTradeDesire = (setToMax) ? 100 : (currentValue + TradeRules.instance.tradeDesireIncrease);
            tradeDesires[resource] = Mathf.Min(newTradeDesire, 100);
        }
    }

    public void ReduceTradeDesire(Resource resource) {
        int currentValue = 0;
        bool hasResult = tradeDesires.TryGetValue(resource, out currentValue);
        if (hasResult) {
            // Mirror of IncreaseTradeDesire, clamped at 0. Example with an increase of 10: 5
            // becomes max(-5, 0) = 0.
            int newTradeDesire = currentValue - TradeRules.instance.tradeDesireIncrease;
            tradeDesires[resource] = Mathf.Max(newTradeDesire, 0);
        }
    }

    /// <summary>
    /// For each resource, if we like, go get it. If not, get the next, if it makes enough sense. 
    /// </summary>
    private void ConsiderTrading() {
        // Compared alongside minimumDesireToTrade, so a desire must be strictly above both values
        // to be considered.
        int minimumDesire = 0;
        // Iterates in dictionary order, not by desire strength, so the first qualifying resource
        // that finds a seller wins.
        foreach (var desire in tradeDesires) {
            if (desire.Value <= TradeRules.instance.minimumDesireToTrade || desire.Value <= minimumDesire) {
                continue;
            }

            // Returns null when no partner is allowed, none has the resource at satisfied level,
            // or the budget converts to 0 units; the loop then tries the next resource.
            TradeDeal finalTradeDeal = FindTradePartnerAndCreateDeal(desire.Key);
            if (finalTradeDeal == null) {
                continue;
            }

            // Resources change hands here, immediately. The traders spawned below only carry the
            // deal visually and end by reporting TradeRouteCompleted.
            ExecuteTradeDeal(finalTradeDeal);
            // The route is by water whenever the two cities sit on different islands.
            // IsTradeAllowed only admits such partners when both cities have a harbor.
            finalTradeDeal.isByWater = finalTradeDeal.tradeCityA.island != finalTradeDeal.tradeCityB.island;
            if (finalTradeDeal.isByWater) {
                SpawnTraderBoats(finalTradeDeal.tradeCityB, finalTradeDeal);
            } else {
                SpawnTraderOnLand(finalTradeDeal.tradeCityB, finalTradeDeal);
            }
            // Stops after the first successful deal, so each AgeUpdate creates at most one trade.
            return;
        }
    }

    /// <summary>
    /// Inserts a string into a resource sorted by trade worthiness.
    /// We want the most desired resource to be at index 0.
    /// </summary>
    /// <param name="list">List of resources. </param>
    /// <param name="value">The new resource to add to the list.</param>
    private void AddToIndexSortedByValue(List<Resource> list, Resource value) {
        if (list.Count == 0) {
            list.Add(value);
            return;
        }

        for (int i = 0; i < list.Count; i++) {
            if (tradeDesires[value] <= tradeDesires[list[i]]) {
                list.Insert(i, value);
                break;
            }
        }
    }

    private TradeDeal FindTradePartnerAndCreateDeal(Resource resource) {
        // Buy what we can afford, if we have enough wealth
        potentialTradePartners.Clear();
        // The partner list is cleared and rebuilt from this city's opinions on every call, so it
        // reflects only the current tick's conditions.
        var opinions = myCity.cityRelations.opinionsOfOthers.Values;
        foreach (CityOpinion opinion in opinions) {
            // Trade needs consent from both sides. The partner's IsTradeAllowed reads the
            // partner's own commandment, trader count and wealth, plus the partner's opinion of
            // this city.
            CityOpinion otherCityOpinion = opinion.theirCity.cityRelations.GetOpinionByCity(myCity);
            if (IsTradeAllowed(opinion) && opinion.theirCity.cProps.trade.IsTradeAllowed(otherCityOpinion)) {
                // Opens the trade information panel whenever at least one allowed partner is
                // found.
                InformationPanel.instance.Open("Trade", false);
                if (potentialTradePartners.Contains(opinion.theirCity) == false) {
                    potentialTradePartners.Add(opinion.theirCity);
                }
            } else {
                // If the city has opinions set to block trade between us, the city cannot trade with us at all. Abandon hope.
                opinion.canTradeDirectly = false;
                if (potentialTradePartners.Contains(opinion.theirCity)) {
                    potentialTradePartners.Remove(opinion.theirCity);
                }
            }
        }

        TradeDeal tradeDeal = null;
        // With no allowed partners, tradeDeal stays null.
        if (potentialTradePartners.Count > 0) {
            // Find the trade option that is most advantageous to us.
            // So we trade first with the city that supplies our needs.
            // And then the city that don't but can fill our wealth.
            City tradeOption = FindCityWhoCanSell(resource);
            if (tradeOption != null) {
                // Check what we can afford with our current wealth.
                int amountWeCanAfford = GetAmountToBuyWithAvailableWealth(tradeOption, resource);
                if (amountWeCanAfford > 0) {
                    // How our available wealth will translate to their resource they sell.
                    int wealthAmountToTradeTheyWant = ResourceToWealth(amountWeCanAfford, resource);
                    // This city always pays in Wealth and receives the desired resource from the
                    // chosen seller.
                    tradeDeal = CreateTradeDeal(Resource.Wealth, resource, wealthAmountToTradeTheyWant, amountWeCanAfford, tradeOption);
                }
            }
        }

        return tradeDeal;
    }

    private bool IsTradeAllowed(CityOpinion opinion) {
        City theirCity = opinion.theirCity;
        TradeRules tradeRules = TradeRules.instance;
        // All conditions must hold. The wealth check is strict, so wealth equal to
        // minimumSpendAmount is refused here even though GetAmountToBuyWithAvailableWealth would
        // accept it. Cities on different islands qualify only if both have a harbor.
        return !commandmentProhibitedTrade && 
            myCity.cProps.trade.sendingTraders < tradeRules.maximumTradersActive &&
            myCity.cProps.storage.GetWealth() > tradeRules.minimumSpendAmount &&
            opinion.Concern > DiplomacyRules.instance.minimumConcernToTrade &&
            theirCity.isRazed == false &&
            opinion.atWar == false &&
            opinion.GetCurrentFeeling() != CityFeelings.Hate &&
            (theirCity.island == myCity.island || (theirCity.HasHarbor && myCity.HasHarbor));
    }

    /// <summary>
    /// Find the city that's most likely to be able to provide us with the trade we want.
    /// </summary>
    /// <param name="resource"></param>
    /// <returns></returns>
    private City FindCityWhoCanSell(Resource resource) {
        City seller = null;
        // Scans partners in list order.
        foreach (City partner in potentialTradePartners) {
            CityStorage cityStorage = partner.cProps.storage;
            // A partner above abundant is taken immediately and ends the search.
            if (cityStorage.IsResourceAboveAbundant(resource)) {
                seller = partner;
                break;
            }

            // Otherwise the first partner that is above satisfied is kept as a fallback, in case
            // no abundant seller appears later in the list. Null is returned when neither is
            // found.
            if (seller == null && cityStorage.IsResourceAboveSatisfied(resource)) {
                seller = partner;
            }
        }

        return seller;
    }

    /// <summary>
    /// This function takes in our current trade partner and determines how much of a resource we can buy
    /// with our available wealth.
    /// </summary>
    /// <param name="city"></param>
    /// <param name="resource"></param>
    /// <returns></returns>
    private int GetAmountToBuyWithAvailableWealth(City city, Resource resource) {
        int wealth = myCity.cProps.storage.GetWealth();
        TradeRules tradeRules = TradeRules.instance;

        // Below the minimum the purchase is skipped entirely (returns 0).
        if (wealth < tradeRules.minimumSpendAmount) {
            return 0;
        }

        int amount;

        // Limit how much we want to spend at most
        if (wealth >= tradeRules.maxSpendAmount) {
            // Caps the budget. For example, wealth 500 with maxSpendAmount 100 spends 100, while
            // wealth 60 spends all 60.
            amount = tradeRules.maxSpendAmount;
        } else {
            amount = wealth;
        }

        // The budget is converted to the seller's resource at the standard rate, without any
        // disposition multiplier.
        return WealthToResource(amount, resource);
    }

    /// <summary>
    /// Multiplies wealth by the resource's standard rate, for example 30 wealth at
    /// standardTradeFood 2 gives 60 food. Wealth and Undefined fall through every case and return
    /// 0.
    /// </summary>
    private int WealthToResource(int wealth, Resource resource) {
        TradeRules tradeRules = TradeRules.instance;
        int amount = 0;

        switch (resource) {
            case Resource.Food:
                amount = wealth * tradeRules.standardTradeFood;
                break;
            case Resource.Gems:
                amount = wealth * tradeRules.standardTradeGems;
                break;
            case Resource.Gold:
                amount = wealth * tradeRules.standardTradeGold;
                break;
            case Resource.Metal:
                amount = wealth * tradeRules.standardTradeMetal;
                break;
            case Resource.Obsidian:
                amount = wealth * tradeRules.standardTradeObsidian;
                break;
        }

        return amount;
    }

    /// <summary>
    /// Inverse of WealthToResource, using integer division, so a round trip can lose the remainder.
    /// Resources without a case return 0.
    /// </summary>
    private int ResourceToWealth(int resourceAmount, Resource resource) {
        TradeRules tradeRules = TradeRules.instance;
        int amount = 0;

        switch (resource) {
            case Resource.Food:
                amount = (resourceAmount / tradeRules.standardTradeFood);
                break;
            case Resource.Gems:
                amount = (resourceAmount / tradeRules.standardTradeGems);
                break;
            case Resource.Gold:
                amount = (resourceAmount / tradeRules.standardTradeGold);
                break;
            case Resource.Metal:
                amount = (resourceAmount / tradeRules.standardTradeMetal);
                break;
            case Resource.Obsidian:
                amount = (resourceAmount / tradeRules.standardTradeObsidian);
                break;
        }

        return amount;
    }

    /// <summary>
    /// Both withdrawals happen before the deal exists. The deal records what TakeResource actually
    /// returned, not the requested amounts, so a seller short on stock simply sells less.
    /// </summary>
    private TradeDeal CreateTradeDeal(Resource resourceWeSell, Resource resourceToBuy, int amountToSell, int amountToBuy, City theirCity) {
        var cityStorageA = myCity.cProps.storage;
        var cityStorageB = theirCity.cProps.storage;

        // Take the actual amounts they can give us.
        int actualAmountTakenA = cityStorageA.TakeResource(amountToSell, resourceWeSell);
        int actualAmountTakenB = cityStorageB.TakeResource(amountToBuy, resourceToBuy);

        // Create the deal with those exact amounts.
        TradeDeal tradeDeal = new TradeDeal {
            tradeCityA = myCity,
            tradeCityB = theirCity,
            resourceSold = resourceWeSell,
            resourceBought = resourceToBuy,
            soldAmount = actualAmountTakenA,
            boughtAmount = actualAmountTakenB
        };

        // The history event records A as the initiator and B as the partner, matching the deal's
        // fields.
        HistoryManager.AttemptAddHistoryEvent(new HistoryEvents.HistoryEventTwoCities(HistoryEvents.EventType.TradeEstablished, tradeDeal.tradeCityA, tradeDeal.tradeCityB));

        // The wealth that B will receive is raised twice after withdrawal: first by a flat 10%,
        // then by B's Trading expertise level. Example: 20 taken becomes 22, and at level 2 with
        // 0.05 per level it gains (int)2.2 = 2, giving 24.
        float extraWealthFromExpertise = tradeDeal.soldAmount * 0.1f;
        tradeDeal.soldAmount += (int)extraWealthFromExpertise;
        float wealthFromExpertise = theirCity.cProps.expertise.GetLevel(ExpertiseType.Trading) * TradeRules.instance.expertiseExtraWealthPerLevel * tradeDeal.soldAmount;
        tradeDeal.soldAmount += (int)wealthFromExpertise;

        // Add the deal to both cities
        activeTradeDeals.Add(tradeDeal);
        // The same TradeDeal instance goes into both cities' lists, so changes made through either
        // city affect both.
        theirCity.cProps.trade.activeTradeDeals.Add(tradeDeal);

        // Increase the sending traders
        sendingTraders++;

        // Reset the desire
        tradeDesires[resourceToBuy] = 0;

        return tradeDeal;
    }

    /// <summary>
    /// Delivers each side the other's goods. traderCurrentlyActive is set first so a repeat call
    /// with the same deal gives nothing twice. Nothing is delivered if either city is razed; in
    /// that case the goods removed in CreateTradeDeal are not returned here.
    /// </summary>
    void ExecuteTradeDeal(TradeDeal tradeDeal) {
        // If we've come back through!
        if (tradeDeal.traderCurrentlyActive == false && tradeDeal.tradeCityA.isRazed == false && tradeDeal.tradeCityB.isRazed == false) {
            tradeDeal.traderCurrentlyActive = true;
            // Give the cities their resources
            myCity.cProps.storage.GiveResource(tradeDeal.boughtAmount, tradeDeal.resourceBought);
            tradeDeal.tradeCityB.cProps.storage.GiveResource(tradeDeal.soldAmount, tradeDeal.resourceSold);
        }
    }

    /// <summary>
    /// Maps the partner's feeling toward this city to the matching cost multiplier from TradeRules.
    /// Indifference, an unknown feeling and a missing opinion all give 1.0.
    /// </summary>
    private float CalculateDispositionMultiplier(City them) {
        float multiplier = 1.0f;

        CityOpinion theirOpinion = them.cityRelations.GetOpinionByCity(myCity);
        if (theirOpinion == null) {
            Debug.LogWarningFormat("{0}: Opinion of city {1} does not exist", myCity, them);
            return multiplier;
        }

        switch (them.cityRelations.GetOpinionByCity(myCity).GetCurrentFeeling()) {
            case CityFeelings.Hate:
                multiplier = TradeRules.instance.costMultiplierForHate;
                break;
            case CityFeelings.Dislike:
                multiplier = TradeRules.instance.costMultiplierForDislike;
                break;
            case CityFeelings.Indifference:
                multiplier = 1.0f;
                break;
            case CityFeelings.Like:
                multiplier = TradeRules.instance.costMultiplierForLike;
                break;
            case CityFeelings.Love:
                multiplier = TradeRules.instance.costMultiplierForLove;
                break;
            default:
                Debug.LogError("ERROR. Disposition between cities not set.");
                multiplier = 1.0f;
                break;
        }
        return multiplier;
    }

    void SpawnTraderOnLand(City partner, TradeDeal thisTradeDeal) {
        Map map = myCity.map;
        Island island = myCity.island;
        Tile ourCityCenterTile = myCity.centerTile;
        Tile theirCityCenterTile = partner.centerTile;

        // The list is borrowed from a pool. Both tiles are read before it is released, because the
        // pooled list may be reused once returned.
        List<Point> points = ListPool<Point>.Instance.Borrow();
        island.FindPath(ourCityCenterTile, theirCityCenterTile, points, false);
        // Example with a 30-point path: halfway is 15, the "your turf" index is max(22, 15) = 22
        // and the "their turf" index is max(18, 15) = 18. On paths of 20 points or fewer, both
        // indices equal the halfway point. The path must contain at least one point, or the
        // indexing throws.
        int halfwayIndex = points.Count / 2;
        int indexInYourTurf = Mathf.Max(points.Count - 8, halfwayIndex);
        int indexInTheirTurf = Mathf.Max(points.Count - 12, halfwayIndex);
        Tile tileInYourTurf = island.GetTile(points[indexInYourTurf]);
        Tile tileInTheirTurf = island.GetTile(points[indexInTheirTurf]);
        ListPool<Point>.Instance.Release(points);

        // The three semaphores link the two traders and the cow. Each trader waits for the other
        // to reach its meeting tile, and the cow waits for arrivedAtCity before it turns home.
        Semaphore leavingTerritory = Memory.New<Semaphore>();
        Semaphore arrivedInTerritory = Memory.New<Semaphore>();
        Semaphore arrivedAtCity = Memory.New<Semaphore>();

        // Spawning trader at our city
        SimpleFollower ourFollower
            = PrefabHelper.Spawn<SimpleFollower>(map.simpleFollowerPrefab, myCity.centerTile.point, Quaternion.identity, myCity.transform);

        // Spawning trader at their city
        SimpleFollower theirFollower
            = PrefabHelper.Spawn<SimpleFollower>(map.simpleFollowerPrefab, partner.centerTile.point, Quaternion.identity, partner.transform);

        // Spawning travelling cow that carries the goods
        SimpleFollower tradeCow = PrefabHelper.Spawn<SimpleFollower>(map.simpleFollowerPrefab, myCity.centerTile.point, Quaternion.identity, myCity.transform);
        // The cow is spawned at this city and carries the sold resource (Wealth for AI-made
        // deals).
        tradeCow.Init(SimpleFollower.Model.Cow, myCity, myCity.centerTile, island, thisTradeDeal.resourceSold);

        ourFollower.Init(SimpleFollower.Model.Trader, myCity, myCity.centerTile, island, Resource.Undefined);
        // Our trader walks to tileInTheirTurf, signals leavingTerritory and waits for
        // arrivedInTerritory. It then trades with their trader, signals arrivedAtCity, waits,
        // returns home and reports TradeRouteCompleted for the deal before destroying itself.
        var ourOrder
            = Order.Create().SetAndClear(Task.Trade)
                            .AddAction(Action.Create<WalkToTarget>().Set(0, false, tileInTheirTurf, false))
                            .AddAction(Action.Create<SignalSemaphore>().Set(leavingTerritory, false))
                            .AddAction(Action.Create<WaitForSemaphore>().Set(arrivedInTerritory, false, true, theirFollower))
                            .AddAction(Action.Create<Trader>().Set(true, theirFollower, 6, false, tradeCow, thisTradeDeal))
                            .AddAction(Action.Create<SignalSemaphore>().Set(arrivedAtCity, false))
                            .AddAction(Action.Create<Wait>().Set(false, 3, false))
                            .AddAction(Action.Create<WalkToTarget>().Set(0, false, myCity, false))
                            .AddAction(Action.Create<TradeRouteCompleted>().Set(thisTradeDeal))
                            .AddAction(Action.Create<DestroySelf>());
        ourFollower.agent.AddOrder(ourOrder);

        // Traders and cow walk a bit together before we take our separate ways
        Tile intermediateTile = null;
        List<Tile> closeTiles = ListPool<Tile>.Instance.Borrow();
        IslandGetters.GetCloseNeighbors(island, closeTiles, tileInTheirTurf.x, tileInTheirTurf.y);
        // Random.Range with integers excludes the upper bound, so this picks a valid index.
        // closeTiles must not be empty.
        intermediateTile = closeTiles[UnityEngine.Random.Range(0, closeTiles.Count)];
        ListPool<Tile>.Instance.Release(closeTiles);

        // The cow waits one unit, walks next to the meeting tile, waits for the trade to finish
        // (arrivedAtCity), then pauses and walks home.
        Order tradeCowOrder = Order.Create().SetAndClear(Task.Trade);
        tradeCowOrder.AddAction(Action.Create<Wait>().Set(false, 1, false));
        tradeCowOrder.AddAction(Action.Create<WalkToTarget>().Set(0, false, intermediateTile, false));
        tradeCowOrder.AddAction(Action.Create<WaitForSemaphore>().Set(arrivedAtCity, true, true, null));
        tradeCowOrder.AddAction(Action.Create<Wait>().Set(false, 6, false));
        tradeCowOrder.AddAction(Action.Create<WalkToTarget>().Set(0, false, myCity, false));
        tradeCowOrder.AddAction(Action.Create<DestroySelf>());
        tradeCow.agent.AddOrder(tradeCowOrder);

        theirFollower.Init(SimpleFollower.Model.Trader, partner, partner.centerTile, island, Resource.Undefined);
        // The partner's trader mirrors ours: it walks to tileInYourTurf, signals
        // arrivedInTerritory, then waits for leavingTerritory, so neither trader starts trading
        // until both have arrived. It does not report route completion.
        var theirOrder
            = Order.Create().SetAndClear(Task.Trade)
                            .AddAction(Action.Create<WalkToTarget>().Set(0, false, tileInYourTurf, false))
                            .AddAction(Action.Create<SignalSemaphore>().Set(arrivedInTerritory, false))
                            .AddAction(Action.Create<WaitForSemaphore>().Set(leavingTerritory, false, true, ourFollower))
                            .AddAction(Action.Create<Trader>().Set(true, ourFollower, 6, false))
                            .AddAction(Action.Create<Wait>().Set(false, 3, false))
                            .AddAction(Action.Create<WalkToTarget>().Set(0, false, partner, false))
                            .AddAction(Action.Create<DestroySelf>());
        theirFollower.agent.AddOrder(theirOrder);

        // Stores all three followers on the shared deal so other code can reach them.
        thisTradeDeal.trader1 = ourFollower;
        thisTradeDeal.trader2 = theirFollower;
        thisTradeDeal.tradeCow = tradeCow;
    }

    void SpawnTraderBoats(City partner, TradeDeal tradeDeal) {
        SimpleFollower ourFollower
            = PrefabHelper.Spawn<SimpleFollower>(Map.current.simpleFollowerPrefab, myCity.harbour.preferredDockTile.point, Quaternion.identity, myCity.transform);

        // The boat is spawned at the preferred dock tile but initialised at the first sea docking
        // tile, so the harbour needs at least one.
        ourFollower.Init(SimpleFollower.Model.TradeBoat, myCity, myCity.harbour.seaDockingTiles[0], myCity.island, tradeDeal.resourceSold);

        TileAndDistance startAndDist = TileAndDistanceManager.FindCoastSpawnTile(myCity, tradeDeal.tradeCityB.harbour.preferredDockTile.point);
        // The one-way travel time comes from the sea distance to the partner's preferred dock and
        // is reused for the return leg, so the trip takes about twice this plus the 10-unit wait.
        int travelUnits = TravelAtSea.GetTimeUnitsBySeaDistance(startAndDist.distance);
        tradeDeal.trader1 = ourFollower;

        Order ourOrder = Order.Create().SetAndClear(Task.Trade);
        // Outbound leg to the partner's dock. The return leg below starts from the partner's
        // island and ends at this city's dock.
        ourOrder.AddAction(Action.Create<TravelAtSea>().Set(false, travelUnits, default(Vector2), null, myCity.island, tradeDeal.tradeCityB.harbour.preferredDockTile, true, false));
        ourOrder.AddAction(Action.Create<Wait>().Set(false, 10, false));
        ourOrder.AddAction(Action.Create<TravelAtSea>().Set(false, travelUnits, default(Vector2), null, tradeDeal.tradeCityB.island, myCity.harbour.preferredDockTile, true, true));
        // Only one follower is created for sea trade, so only trader1 is set on the deal, and it
        // reports completion on return.
        ourOrder.AddAction(Action.Create<TradeRouteCompleted>().Set(tradeDeal));
        ourOrder.AddAction(Action.Create<DestroySelf>().Set(false));
        ourFollower.agent.AddOrder(ourOrder);
    }

    /// <summary>
    /// If another city initiated the deal, removal runs through tradeCityB's RemoveTradeDeal;
    /// otherwise it runs through this city's. Either way RemoveTradeDeal clears the deal from both
    /// cities' lists.
    /// </summary>
    private void RemoveTradeDealFromGame(TradeDeal toRemove) {
        if (toRemove.tradeCityA != myCity) {
            toRemove.tradeCityB.cProps.trade.RemoveTradeDeal(toRemove);
        } else if (toRemove.tradeCityA == myCity) {
            toRemove.tradeCityA.cProps.trade.RemoveTradeDeal(toRemove);
        }

        activeTradeDeals.Remove(toRemove);
    }

    /// <summary>
    /// Also removes the trade relation drawn for the deal.
    /// </summary>
    public void RemoveTradeDeal(TradeDeal td) {
        DrawTradeRelationsLine.instance.RemoveTradeRelation(td);
        // Only the initiator counts the deal in sendingTraders. If this city started it, its own
        // count drops. Otherwise the initiator's count drops, but only while the deal is still in
        // this city's list.
        if (td.tradeCityA == myCity && sendingTraders > 0) {
            sendingTraders--;
        } else if (activeTradeDeals.Contains(td) && td.tradeCityA.cProps.trade.sendingTraders > 0) {
            td.tradeCityA.cProps.trade.sendingTraders--;
        }

        // The deal leaves both lists only after the Contains check above, which needs it to still
        // be present.
        td.tradeCityA.cProps.trade.activeTradeDeals.Remove(td);
        td.tradeCityB.cProps.trade.activeTradeDeals.Remove(td);

        // Uses Unity's object truthiness, so a missing or already-destroyed line is skipped.
        if (td.tradeRelationsLine) {
            GameObject.Destroy(td.tradeRelationsLine.gameObject);
        }
    }

    /// <summary>
    /// Use this method when city has been razed. 
    /// </summary>
    public void RemoveAllTrades() {
        // Always removes index 0. The loop ends because RemoveTradeDealFromGame takes the deal out
        // of this list each time.
        while (activeTradeDeals.Count > 0) {
            RemoveTradeDealFromGame(activeTradeDeals[0]);
        }

        // Make sure this city is no longer in anybody's potential trade city pool.
        for (int i = 0; i < potentialTradePartners.Count; i++) {
            var pool = potentialTradePartners[i].cProps.trade.potentialTradePartners;
            for (int j = 0; j < pool.Count; j++) {
                if (pool[j] == myCity) {
                    // Decrementing j after the removal makes the next iteration check the element
                    // that shifted into this slot, so adjacent duplicates are also removed.
                    pool.Remove(pool[j--]);
                }
            }
        }
    }

    /// <summary>
    /// Is this city actively trading with another city?
    /// </summary>
    /// <param name="tradePartner"></param>
    /// <returns></returns>
    public bool IsTrading(City tradePartner) {
        // Matches the partner on either side, so deals started by either city count.
        foreach (TradeDeal tradeDeal in activeTradeDeals) {
            if (tradeDeal.tradeCityB == tradePartner || tradeDeal.tradeCityA == tradePartner) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Measure the desire for a certain resource
    /// </summary>
    /// <param name="resource"></param>
    /// <returns></returns>
    public int GetDesire(Resource resource) {
        // Returns 0 for resources without a desire entry instead of throwing.
        int returnVal = 0;
        if (tradeDesires.ContainsKey(resource)) {
            returnVal = tradeDesires[resource];
        }

        return returnVal;
    }

    /// <summary>
    /// Reset trade desire.
    /// </summary>
    public void ResetTradeDesires() {
        foreach (Resource resource in Resource.GetValues(typeof(Resource))) {
            if (resource == Resource.Undefined) continue;
            // Assigning through the indexer adds any missing key, so unlike AgeUpdate this does
            // not require Initialize.
            tradeDesires[resource] = 0;
        }
    }

    /// <summary>
    /// Cheats traders into the cityTrade system.
    /// </summary>
    /// <param name="tradePartner"></param>
    public void ForceStartTrade(City tradePartner) {
        // Skips partner selection, affordability checks and the island test. It trades a fixed 10
        // Wealth for 10 Metal and always spawns land traders.
        TradeDeal tradeDeal = CreateTradeDeal(Resource.Wealth, Resource.Metal, 10, 10, tradePartner);
        ExecuteTradeDeal(tradeDeal);
        SpawnTraderOnLand(tradePartner, tradeDeal);
    }

    public enum TradeDealType {
        Undefined,
        Buy,
        Sell
    }
}
