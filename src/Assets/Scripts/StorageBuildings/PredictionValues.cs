/*
 * A designer-tuned asset that holds the settings CityPredictions reads: the food history window,
 * the intervals between both checks, and the modifier and offset applied to the starvation
 * estimate.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Values/Prediction Values", fileName = "PredictionValues", order = 11)]
public class PredictionValues : ScriptableObject
{
    [Header("Starving prediction")]
    [Tooltip("Ingame time (in seconds) for saving food history, meaning history of lost and gained food. This history is used in the calculation of time until starvation. A shorter timespan means closer to NOW, a longer timespan means more accurate averages but it's less closer to NOW.")]
    public float foodHistoryTimespan = 400;
    [Tooltip("Ingame time (in seconds) between each starvation calculation.")]
    public float starvationCheckCooldown = 50;
    [Tooltip("Modifier to predicted time until starvation. It is multiplied with the actual prediction result. Example: Prediction result is starvation in 200 seconds, with a multiplier of 1.5, the final result is 300.")]
    public float starveTimeModifier = 1;
    [Tooltip("This offset is added to food gained vs lost ratio when calculating starvation prediction. Example: If food gained was 100 and lost was 200 the ratio is 0.5. If this value is 0.2 then the final result is: 0.5 + 0.2 = 0.7")]
    public float foodGainedVsLostRatioOffset;

    [Header("Death by age prediction")]
    [Tooltip("Ingame time (in seconds) between each death by age calculation.")]
    public float deathByageCheckCooldown = 50;
}
