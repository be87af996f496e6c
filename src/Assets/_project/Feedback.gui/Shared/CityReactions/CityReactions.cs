/*
 * Spawns faith reaction objects under a chosen parent. Each one receives the inspector's lifetime,
 * fade-out time and upward speed, together with the commandment like state, the unaffected flag
 * and the doctrine.
 */
using UnityEngine;

public class CityReactions : MonoBehaviour
{
	#region Vars
	#region Inspector
	[SerializeField] private Transform reactionsParent;
	[SerializeField] private GameObject faithReactionPrefab;
	[SerializeField] private float reactionsLifeTime = 5.0f;
	[SerializeField] private float reactionsFadeOutTime = 3.0f;
	[SerializeField] private float reactionsUpwardVelocity = 10.0f;
	#endregion
	#endregion


	#region Public
	public void CreateFaithReaction(CityFaith.CommandmentLikeState p_likeState, bool p_unaffected, DoctrineType p_doctrineType)
	{
		FaithReaction faithReaction = PrefabHelper.Spawn<FaithReaction>(faithReactionPrefab, reactionsParent);
		faithReaction.Init(reactionsLifeTime, reactionsFadeOutTime, reactionsUpwardVelocity, p_likeState, p_unaffected, p_doctrineType);
	}

	/// <summary>
	/// Only reactions spawned afterwards use the new parent; existing ones stay where they are.
	/// </summary>
	public void SetReactionsParent(Transform t)
	{
		reactionsParent = t;
	}
	#endregion
}
