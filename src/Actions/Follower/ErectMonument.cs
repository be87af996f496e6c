/*
 * Runs a follower building a monument. Begin spawns a construction site at the monument's center
 * tile and decorates it. Each Update then steps the decoration while time units remain. When they
 * run out, the monument is erected, the build animation stops and the site object is destroyed.
 * The site reference is serialized, so OnDeserialized rebuilds its decoration after a load.
 */
using System;
using ProtoBuf;

namespace Skynet.Actions
{
    [ProtoContract]
    public class ErectMonument : FollowerAction
    {
        [ProtoMember(1)]
        public CityMonument monument;

        [ProtoMember(2)]
        private ConstructionSite site;

        public override FollowerActionType Type { get { return FollowerActionType.ErectMonument; } }

        public override void OnClear()
        {
            monument = null;
            site = null;
        }

        public ErectMonument Set(bool skipIfFailure = false, CityMonument monument = null)
        {
            this.skipIfFailure = skipIfFailure;
            this.monument = monument;
            return this;
        }

        protected override Status Begin()
        {
            if (follower.followerAnimation)
                follower.followerAnimation.Build();

            // The site is spawned from the map's prefab under its construction-site folder.
            // Decorate receives the time units left at this point, the same count that Update
            // consumes one StepDecoration call at a time.
            site = follower.map.constructionSitePrefab.Spawn<ConstructionSite>(follower.map.constructionSiteFolder);
            site.Initialize(monument.centerTile, ConstructionSite.Type.Monument);
            site.AddDefaultDecorationTiles(follower.island);
            site.Decorate(TimeUnits);

            return Status.Running;
        }

        public override void OnDeserialized(Order order, Agent agent)
        {
            base.OnDeserialized(order, agent);

            // Only a site still in progress is restored, because a finished action has already
            // cleared site to null. Decoration tiles are re-added and Decorate is given the time
            // units that were left when the game was saved.
            if (site)
            {
                site.OnDeserialized();
                site.AddDefaultDecorationTiles(follower.island);
                site.Decorate(TimeUnits);
            }
        }

        public override Status Update()
        {
            if (TimeUnits > 0)
            {
                UpdateTimeUnits();
                site.StepDecoration();
                return Status.Running;
            }

            // Reached only once TimeUnits is zero or below. Afterwards site is destroyed and set
            // to null, so a later save or OnDeserialized never refers to the removed object.
            monument.Erect();

            if (follower.followerAnimation)
                follower.followerAnimation.Stop();

            UnityEngine.Object.Destroy(site.gameObject);
            site = null;

            return Status.Success;
        }

        public override ITarget GetTarget()
        {
            return monument;
        }
    }
}
