/*
 * Extends the shared follower animation base with extra animator parameters, tool and particle
 * toggles, and travel by boat. The bool states exclude each other: each state method clears every
 * bool through DisableAllAnimationBools before it sets its own. Success, Fail and Declare fire
 * triggers instead. At sea, OnAnimatorMove takes the place of land movement: it walks the path
 * given to SetSeaPath point by point through BoatAnimation, and SeaPathDone reports when the last
 * point is reached. Init must run first, because it looks up boatAnim.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FollowerAnimation : AnimationBase
{
	public bool IsOnLand { get; set; }

	[Header("Travel by sea")]

	[SerializeField]
	private GameObject boat;
	[SerializeField]
	private Transform rotationTransform;
	[SerializeField]
	private Vector3 rotationOffsetAtSea;

	public Vector3 deathPosition;

	private BoatAnimation boatAnim;
	private List<Vector2> seaPath = null;
	private int pathIndex = 0;

	public override void Init(Transform target)
	{
		base.Init(target);
		// Because the follower starts on land, a later SetOnLand(true) does nothing and the sea
		// rotation offset is not applied at start.
		IsOnLand = true;
		if (boat)
			boatAnim = boat.GetComponent<BoatAnimation>();
		RotateWithTerrain = false;
	}

	[Header("Additional animator variable names")]

	[SerializeField]
	private string workingAnimName = "Working";
	/// <summary>
	/// An ID of 0 counts as an absent parameter, and every method below skips the animator call for
	/// it.
	/// </summary>
	private int workingID;
	[SerializeField]
	private string buildingAnimName = "Building";
	private int buildingID;
	[SerializeField]
	private string successAnimName = "Success";
	private int successID;
	[SerializeField]
	private string failAnimName = "Fail";
	private int failID;
	[SerializeField]
	private string declaringAnimName = "Declaring";
	private int declaringID;
	[SerializeField]
	private string loopingAnimName = "Looping";
	private int loopingID;
	[SerializeField]
	private string special1AnimName = "Special1";
	private int special1ID;
	[SerializeField]
	private string special2AnimName = string.Empty;
	private int special2ID;
	[SerializeField]
	private string special3AnimName = string.Empty;
	private int special3ID;
	[SerializeField]
	private string special4AnimName = string.Empty;
	private int special4ID;

	protected override void InitAnimatorIDs()
	{
		base.InitAnimatorIDs();
		workingID = SetUpAnimatorIDByString(workingAnimName);
		buildingID = SetUpAnimatorIDByString(buildingAnimName);
		successID = SetUpAnimatorIDByString(successAnimName);
		failID = SetUpAnimatorIDByString(failAnimName);
		declaringID = SetUpAnimatorIDByString(declaringAnimName);
		loopingID = SetUpAnimatorIDByString(loopingAnimName);
		special1ID = SetUpAnimatorIDByString(special1AnimName);
		special2ID = SetUpAnimatorIDByString(special2AnimName);
		special3ID = SetUpAnimatorIDByString(special3AnimName);
		special4ID = SetUpAnimatorIDByString(special4AnimName);
	}

	/// <summary>
	/// Success, fail and declaring are triggers, so they are not reset here.
	/// </summary>
	protected override void DisableAllAnimationBools()
	{
		base.DisableAllAnimationBools();
		if (loopingID != 0)
			animator.SetBool(loopingID, false);
		if (workingID != 0)
			animator.SetBool(workingID, false);
		if (buildingID != 0)
			animator.SetBool(buildingID, false);
		if (special1ID != 0)
			animator.SetBool(special1ID, false);
		if (special2ID != 0)
			animator.SetBool(special2ID, false);
		if (special3ID != 0)
			animator.SetBool(special3ID, false);
		if (special4ID != 0)
			animator.SetBool(special4ID, false);
	}

	public void Work()
	{
		DisableAllAnimationBools();
		if (workingID != 0)
			animator.SetBool(workingID, true);
	}

	public void Build()
	{
		DisableAllAnimationBools();
		if (buildingID != 0)
			animator.SetBool(buildingID, true);
	}

	public void Looping()
	{
		DisableAllAnimationBools();
		if (loopingID != 0)
			animator.SetBool(loopingID, true);
	}

	public void Special1()
	{
		DisableAllAnimationBools();
		if (special1ID != 0)
			animator.SetBool(special1ID, true);
	}

	public void Special2()
	{
		DisableAllAnimationBools();
		if (special2ID != 0)
			animator.SetBool(special2ID, true);
	}

	public void Special3()
	{
		DisableAllAnimationBools();
		if (special3ID != 0)
			animator.SetBool(special3ID, true);
	}

	public void Special4()
	{
		DisableAllAnimationBools();
		if (special4ID != 0)
			animator.SetBool(special4ID, true);
	}

	/// <summary>
	/// Unlike the bool states, this leaves the current bool untouched.
	/// </summary>
	public void Success()
	{
		if (successID != 0)
			animator.SetTrigger(successID);
	}

	public void Fail()
	{
		if (failID != 0)
			animator.SetTrigger(failID);
	}

	public void Declare()
	{
		if (declaringID != 0)
			animator.SetTrigger(declaringID);
	}

	/// <summary>
	/// An out-of-range index is ignored instead of throwing.
	/// </summary>
	public void EnableTool(int index, bool enable)
	{
		if (index >= 0 && index < tools.Length)
			tools[index].SetActive(enable);
	}

	public void EnableTool(int[] indexes, bool enable)
	{
		foreach (var index in indexes)
		{
			if (index >= 0 && index < tools.Length)
				tools[index].SetActive(enable);
		}
	}

	public void DisableAllTools()
	{
		for (int i = 0; i < tools.Length; i++)
		{
			tools[i].SetActive(false);
		}
	}

	/// <summary>
	/// Null slots in particles are skipped.
	/// </summary>
	public void DisableAllParticles()
	{
		for (int i = 0; i < particles.Length; i++)
		{
			if (particles[i] != null)
				particles[i].Stop();
		}
	}

	/// <summary>
	/// Passing true puts the follower at sea. The land flag changes even when there is no boat
	/// object to show.
	/// </summary>
	public void ActivateBoat(bool activate = true)
	{
		SetOnLand(!activate);
		if (HasBoat)
			boat.SetActive(activate);
	}

	public bool HasBoat
	{
		get { return boat != null; }
	}

	/// <summary>
	/// The guard applies the rotation offset once per change: going to sea multiplies in
	/// rotationOffsetAtSea, and coming back multiplies in its negation. For example, an offset of
	/// (0,90,0) turns +90 degrees about Y at sea and -90 on return.
	/// </summary>
	public void SetOnLand(bool onLand = true)
	{
		if (IsOnLand == onLand)
			return;
		IsOnLand = onLand;
		if (rotationTransform)
		{
			var offset = onLand ? -rotationOffsetAtSea : rotationOffsetAtSea;
			rotationTransform.rotation *= Quaternion.Euler(offset.x, offset.y, offset.z);
		}
	}

	/// <summary>
	/// Movement restarts at the first point. The list is held by reference, so later edits to it
	/// change the path.
	/// </summary>
	public void SetSeaPath(List<Vector2> path)
	{
		seaPath = path;
		pathIndex = 0;
	}

	/// <summary>
	/// True on land or once every point has been reached, and false at sea with no path set.
	/// </summary>
	public bool SeaPathDone
	{
		get { return IsOnLand || (seaPath != null && pathIndex >= seaPath.Count); }
	}

	protected override void OnAnimatorMove()
	{
		// Without a target nothing moves, on land or at sea.
		if (!target)
			return;
		if (IsOnLand)
		{
			base.OnAnimatorMove();
		}
		else if (seaPath != null)
		{
			IsOnLand = false;
			// This is the position before this frame's step, and the facing direction below is
			// measured from it rather than from the moved position.
			Vector3 targetPosition = target.position;
			if (pathIndex < seaPath.Count)
			{
				goalPos = seaPath[pathIndex].ToFlatV3();
				// Aims past the waypoint by half the remaining distance: from (0,0,0) toward a
				// goal at (4,0,0), the look goal is (6,0,0).
				lookGoal = target.position + (goalPos - target.position) * 1.5f;
				// Update boat position
				bool thereYet = false;
				target.position = boatAnim.UpdatePosition(target.position, goalPos, GameTime.deltaTime, out thereYet);
				// Each frame advances at most one waypoint.
				if (thereYet) pathIndex++;
			}

			// After the last waypoint, lookGoal stops updating, but the follower still turns
			// toward it.
			Vector3 towardYou = (lookGoal - targetPosition).ToFlat();
			if (towardYou.sqrMagnitude > 0.1f) // Be facing somewhere
			{
				// Each turn step is turnSpeed degrees per frame, scaled by Time.timeScale but not
				// by frame time.
				target.rotation = Quaternion.RotateTowards(target.rotation, Quaternion.LookRotation(towardYou), (turnSpeed * Time.timeScale));
			}
		}
	}

	/// <summary>
	/// There is no bounds check here, so index must lie within particles.
	/// </summary>
	public void PlayParticles(int index)
	{
		var particle = particles[index];
		if (particle != null)
			particle.Play();
	}

	private Follower follower;

	/// <summary>
	/// Looked up in the parents once and cached. A null result is looked up again on the next call.
	/// </summary>
	public Follower FindFollower()
	{
		if (!follower)
			follower = GetComponentInParent<Follower>();
		return follower;
	}

	private SimpleFollower simpleFollower;

	public SimpleFollower FindSimpleFollower()
	{
		if (!simpleFollower)
			simpleFollower = GetComponentInParent<SimpleFollower>();
		return simpleFollower;
	}

	/// <summary>
	/// Returns the first tool whose name matches exactly, or null.
	/// </summary>
	public GameObject FindToolByName(string name)
	{
		return tools.FirstOrDefault(go => go.name == name);
	}

	public void EnableToolByName(string name)
	{
		SetToolByNameActive(name, true);
	}

	public void DisableToolByName(string name)
	{
		SetToolByNameActive(name, false);
	}

	/// <summary>
	/// A missing tool logs an error with this component as context instead of throwing.
	/// </summary>
	public void SetToolByNameActive(string name, bool state)
	{
		var f = FindToolByName(name);
		if (f)
			f.SetActive(state);
		else
			Debug.LogErrorFormat(this, "Couldn't set tool with the name '{0}' activated to '{1}' because it's missing in the array 'tools'", name, state);
	}
}
