/*
 * Creates the partner a follower socialises with. Begin passes the follower, its map and island,
 * its home city's center tile, the target tile, both semaphores, the talking flag and the
 * remaining time units to SimpleFollowerCreator, which spawns the partner. The action returns
 * Success from Begin as soon as the partner has been requested.
 */
namespace Skynet.Actions
{
	/// <summary>
    /// Spawn a follower from afar to spy on / talk to
	/// </summary>
	[ProtoBuf.ProtoContract]
	public class SpawnSocialisePartner : FollowerAction
	{
		#region Serialized
		[ProtoBuf.ProtoMember(1)]
		private Tile targetTile;

		[ProtoBuf.ProtoMember(2)]
		private Semaphore waitingSemaphore;
		
		[ProtoBuf.ProtoMember(3)]
		private Semaphore triggerSemaphore;

		[ProtoBuf.ProtoMember(5)]
		private bool isTalking;
		#endregion

		public SpawnSocialisePartner()
		{
		}
		
		public override FollowerActionType Type
		{
			get { return FollowerActionType.SpawnSocialisePartner; }
		}
		
		public override void OnClear()
		{
			targetTile				= null;
			waitingSemaphore		= null;
			triggerSemaphore		= null;
		}
		
		public SpawnSocialisePartner Set(bool skipIfFailure = false, Tile targetTile = null, Semaphore waitingSemaphore = null, Semaphore triggerSemaphore = null, bool isTalking = false)
		{
			this.skipIfFailure     = skipIfFailure;
			this.targetTile        = targetTile;
			this.waitingSemaphore  = waitingSemaphore;
			this.triggerSemaphore  = triggerSemaphore;
			this.isTalking         = isTalking;
			return this;
		}
		
		protected override Action.Status Begin()
		{
			// Both semaphores are needed for the partner; if either is missing, nothing is spawned
			// and the action fails.
			if (triggerSemaphore == null ||
				waitingSemaphore == null)
			{
				return Action.Status.Failure;
			}
			
			City city = follower.homeCity;
			Tile cityCenterTile = city.centerTile;
			
			SimpleFollowerCreator.instance.
                CreateSocialiserFollower(
				this.follower, 
				this.follower.map, 
				this.follower.island, 
				cityCenterTile, 
				this.targetTile, 
				this.triggerSemaphore, 
                this.waitingSemaphore, 
				this.isTalking, 
				TimeUnits
			);
			
			return Action.Status.Success;
		}
		
		public override Action.Status Update()
		{
			// Ends with Success on the first update where UpdateTimeUnits returns true, and keeps
			// running otherwise.
			if (UpdateTimeUnits())
			{
				return Action.Status.Success;
			}
			else
			{
				return Action.Status.Running;
			}
		}

		public override ITarget GetTarget()
		{
			return targetTile;
		}
	}
}
