using UnityEngine;

/// <summary>
/// Behaviour for a single balloon separator.
/// </summary>
[AddComponentMenu("Feedback/Commandment Balloon Instance")]
public class CommandmentBalloonInstance : MonoBehaviour
{
    /// <summary>
    /// Nothing here assigns these references.
    /// </summary>
    public SpriteRenderer background;
    public SpriteRenderer verb;
    public SpriteRenderer word;

    public SpriteRenderer wordBackground;
    public MeshRenderer freeWillRenderer;
    public TextMesh freeWillText;
}
