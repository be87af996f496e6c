/*
 * Steps a boat position toward a goal by speed times the frame delta, after pinning both points to
 * the sea height.
 */
using UnityEngine;

public class BoatAnimation : MonoBehaviour
{
	[SerializeField]
	private float speed = 2f;

	[SerializeField]
	private float seaHeight = -1.25f;

	public Vector3 UpdatePosition(Vector3 position, Vector3 goal, float deltaTime, out bool areWeThereYet)
	{
		position.y = seaHeight;
		goal.y = seaHeight;
		position = position.MoveTowards(goal, speed * deltaTime, out areWeThereYet);
		return position;
	}
}
