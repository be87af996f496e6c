/*
 * Holds baby and child models; Awake fills a missing FollowerAnimation from this GameObject.
 */
using UnityEngine;

public class Child : MonoBehaviour
{
	public GameObject babyModel;
	public GameObject childModel;
	public FollowerAnimation animation;

	void Awake()
	{
		if(!animation)
			animation = GetComponent<FollowerAnimation>();
	}
}
