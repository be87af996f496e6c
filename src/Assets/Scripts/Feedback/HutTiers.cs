/*
 * Each frame, picks a tier index for a hut: 0, 1 or 2. The index comes from the follower's food or
 * from its home city's metals per follower. It is passed to the inherited SetIndex, and when
 * SetIndex returns true it is also copied into an Animator integer parameter.
 */
using System;
using UnityEngine;

[AddComponentMenu("Feedback/HutTiers")]
[RequireComponent(typeof(Hut))]
public class HutTiers : GameObjectArray
{
    /// <summary>
    /// Chooses which resource the tier is read from. Both branches compare against the follower's
    /// own satisfied and abundance levels.
    /// </summary>
    [SerializeField]
    private Type type;
    [Tooltip("Leave empty if not used")]
    [SerializeField]
    private string animatorName;

    private Hut hut;
    /// <summary>
    /// May be null, since no Animator is required; Update checks for this before writing to it.
    /// </summary>
    private Animator animator;
    private int animatorID;

    private enum Type
    {
        Food,
        Metal
    }

    //-----------------------------------

    private void Awake()
    {
        hut = GetComponent<Hut>();
        animator = GetComponent<Animator>();
        animatorID = Animator.StringToHash(animatorName);
    }

    private void Update()
    {
        Follower follower = hut.follower;

        // Stays 0 when the resource is below the satisfied level.
        int index = 0;

        switch (type)
        {
            case Type.Food:
                {
                    // Abundance is tested first, so reaching it gives 2. For example, food 5 with
                    // satisfied 3 and abundance 8 gives index 1.
                    if (follower.food >= follower.foodAbundanceLevel)
                    {
                        index = 2;
                    }
                    else if (follower.food >= follower.foodSatisfiedLevel)
                    {
                        index = 1;
                    }

                    break;
                }
            case Type.Metal:
                {
                    if (follower.homeCity.cProps.storage.GetMetalsPerFollower() >= follower.metalsAbundanceLevel)
                    {
                        index = 2;
                    }
                    else if (follower.homeCity.cProps.storage.GetMetalsPerFollower() >= follower.metalsSatisfiedLevel)
                    {
                        index = 1;
                    }

                    break;
                }
        }

        // SetIndex runs every frame because it comes first in the condition. The animator
        // parameter is written only when SetIndex returns true, an animator exists and the hash is
        // nonzero.
        if (SetIndex(index) && animator != null && animatorID != 0)
        {
            animator.SetInteger(animatorID, index);
        }
    }
}
