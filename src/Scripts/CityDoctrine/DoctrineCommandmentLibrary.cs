/*
 * Holds an editor-built list of commandment evaluations that DoctrineManager matches against
 * commandments to work out their effect on city needs.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DoctrineCommandmentLibrary", menuName = "Values/Doctrine Commandment Library", order = 6)]
public class DoctrineCommandmentLibrary : ScriptableObject
{
    [Tooltip("How commandments affect city needs. Unassigned conditions/actions/verbs are wildcards, meaning they fit any word/verb in their respective slot.")]
    public DoctrineManager.DoctrineCommandmentEval[] commandmentEvaluations;
}
