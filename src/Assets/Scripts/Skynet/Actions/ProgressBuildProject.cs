/*
 * Works a follower's resources into a building project one update at a time. Gems, gold and
 * obsidian are spent one unit per update as long as the home city's storage still holds that
 * resource. Metal is spent in larger chunks sized from the project's metal cost. The action ends
 * with Success when the project completes, the time units run out, or the needed resource is no
 * longer available.
 */
namespace Skynet.Actions
{
	/// <summary>
	///	Progresses a building project over time, putting the required resources in as well.
	/// </summary>
	[ProtoBuf.ProtoContract]
	public class ProgressBuildProject : FollowerAction
	{
		#region Serializer
		/// <summary>
		///	Which building project is being worked on
		/// </summary>
		[ProtoBuf.ProtoMember(1)]
		public BuildingProject buildProject;
		
		/// <summary>
		///	What resource type is currently being worked in
		/// </summary>
		[ProtoBuf.ProtoMember(2)]
		public Resource resourceType;
		#endregion

		public ProgressBuildProject()
		{
		}
		
		public override FollowerActionType Type
		{
			get { return FollowerActionType.ProgressBuildProject; }
		}
		
		public override void OnClear()
		{
			this.buildProject = null;
		}
		
		public ProgressBuildProject Set(bool skipIfFailure = false, Resource resourceType = Resource.Undefined, BuildingProject buildProject = null)
		{
			this.skipIfFailure = skipIfFailure;
			this.resourceType  = resourceType;
			this.buildProject   = buildProject;
			return this;
		}
		
		protected override Action.Status Begin()
		{
			if (follower.followerAnimation)
			{
				(follower.followerAnimation).Build();
			}
			return Action.Status.Running;
		}
		
		public override void OnDeserialized(Order order, Agent agent)
		{
			base.OnDeserialized(order, agent);
			
			// The project's construction site gets its own post-load hook only when one exists.
			if (this.buildProject.constructionSite)
			{
				this.buildProject.constructionSite.OnDeserialized();
			}
		}

		public override Action.Status Update()
		{
			// A spent time budget ends the work as a success even if the project is unfinished.
			if (TimeUnits <= 0)
			{
				FollowerAnimation animation = follower.followerAnimation;
				if (animation)
				{
					animation.Stop();
				}

				return Action.Status.Success;
			}
			
			CityStorage storage = (follower.homeCity).cProps.storage;
			// Any other resource type, including Undefined, counts as unsupplied and falls through
			// to the final branch, which stops at once with Success.
			bool suppliedWithResources = ((resourceType == Resource.Gems && storage.totalGems > 0)||
			                              (resourceType == Resource.Gold && storage.totalGold > 0)||
			                              (resourceType == Resource.Obsidian && storage.totalObsidian > 0));
			if (suppliedWithResources && resourceType != Resource.Metal)
			{
				follower.SpendResource(resourceType, 1.0f);
				this.buildProject.Work(resourceType, 1);

				UpdateTimeUnits();

				if (this.buildProject.IsComplete)
				{
					if (follower.followerAnimation)
					{
						follower.followerAnimation.Stop();
					}

					(follower.homeCity).cProps.expertise.OnConstructionComplete(3);
					
					return Action.Status.Success;
				}
				else
				{
					return Action.Status.Running;
				}
			}
			else if (resourceType == Resource.Metal)
			{
				// This is integer division: a metal cost of 30 with expertiseBuildTime 10 gives 3
				// metal per update. That amount is spent in one go only if storage holds at least
				// that much; otherwise the action ends.
				int fullWorkCost				    = this.buildProject.GetCostByResource(Resource.Metal) / Values.follower.expertiseBuildTime;
				
				if ((follower.homeCity).cProps.storage.totalMetal < fullWorkCost)
				{
					return Action.Status.Success;
				}
				else
				{
					follower.SpendResource(Resource.Metal, fullWorkCost);
					this.buildProject.Work(Resource.Metal, fullWorkCost);
					
					// Decrement the time units manually here.
					ModifyTimeUnits(-1);

					if (this.buildProject.IsComplete)
					{
						if (follower.followerAnimation)
						{
							follower.followerAnimation.Stop();
						}

						return Action.Status.Success;
					}
					else
					{
						return Action.Status.Running;
					}
				}
			}
			else
			{				
				if (follower.followerAnimation)
				{
					follower.followerAnimation.Stop();
				}

				return Action.Status.Success;
			}
		}

		public override ITarget GetTarget()
		{
			return null;
		}
	}
}
