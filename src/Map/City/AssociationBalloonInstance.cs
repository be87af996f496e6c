/*
 * Holds the seven sprite renderers of one balloon, which AssociationBalloon fills with word
 * sprites, tints and sorts.
 */
using UnityEngine;

[AddComponentMenu("Feedback/Association Balloon Instance")]
public class AssociationBalloonInstance : MonoBehaviour
{
    public SpriteRenderer background = null;
    public SpriteRenderer conditionBackground = null;
    public SpriteRenderer condition = null;
    public SpriteRenderer actionBackground = null;
    public SpriteRenderer action = null;
    public SpriteRenderer targetBackground = null;
    public SpriteRenderer target = null;
}
