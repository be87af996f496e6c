/*
 * Builds the rich-text body of a happiness tooltip from a string whose characters each carry one
 * Reasons value, turning each into a configured label line. Lines before a Separator are wrapped
 * in the positive color and lines after it in the negative color. One StringBuilder is reused
 * across calls and the finished string is written to the inherited label.
 */
using UnityEngine;

public class TooltipGraphicHappiness : TooltipGraphic {

    /// <summary>
    /// Byte-sized codes read back from the characters of the SetLabel input; Food is 0 and
    /// Separator is 11, so a character of value 3 selects Metal.
    /// </summary>
    public enum Reasons : byte {
        Food,
        FoodOver,
        Metal,
        MetalOver,
        Sex,
        Offspring,
        Continuation,
        Exploration,
        MineJobs,
        FarmJobs,
        Move,
        Separator
    }

    [System.Serializable]
    private struct LabelIcon {
        public string text;
        public Sprite icon;
    }

    [Header("Labels")]
    [SerializeField]
    private LabelIcon food;
    [SerializeField]
    private LabelIcon foodOver;
    [SerializeField]
    private LabelIcon metal;
    [SerializeField]
    private LabelIcon metalOver;
    [SerializeField]
    private LabelIcon sex;
    [SerializeField]
    private LabelIcon offspring;
    [SerializeField]
    private LabelIcon continuation;
    [SerializeField]
    private LabelIcon exploration;
    [SerializeField]
    private LabelIcon mineJobs;
    [SerializeField]
    private LabelIcon farmJobs;
    [SerializeField]
    private LabelIcon move;
    [Header("Colors")]
    [SerializeField]
    private Color32 positiveColor;
    [SerializeField]
    private Color32 negativeColor;

    /// <summary>
    /// Shared across calls and emptied at the start of each SetLabel, so each result starts from an
    /// empty buffer.
    /// </summary>
    private System.Text.StringBuilder builder = Memory.New<System.Text.StringBuilder>();

    public override void SetLabel(string text) {
        builder.Length = 0;
        // Every output starts inside a positive-color span, so reasons that come before any
        // Separator use positiveColor.
        builder.Append("<color=#").Append(ColorExtension.ToHexStringRGB(positiveColor)).Append(">");
        int length = text.Length;
        for (int i = 0; i < length; i++) {
            // The cast keeps only the low 8 bits of each character; values of 12 or more match no
            // case and add nothing.
            Reasons reason = (Reasons)(byte)text[i];

            switch (reason) {

                case Reasons.Food:

                    builder.AppendLine(food.text);
                    break;

                case Reasons.FoodOver:

                    builder.AppendLine(foodOver.text);
                    break;

                case Reasons.Metal:

                    builder.AppendLine(metal.text);
                    break;

                case Reasons.MetalOver:

                    builder.AppendLine(metalOver.text);
                    break;

                case Reasons.Sex:

                    builder.AppendLine(sex.text);
                    break;

                case Reasons.Offspring:

                    builder.AppendLine(offspring.text);
                    break;

                case Reasons.Continuation:

                    builder.AppendLine(continuation.text);
                    break;

                case Reasons.Exploration:

                    builder.AppendLine(exploration.text);
                    break;

                case Reasons.MineJobs:

                    builder.AppendLine(mineJobs.text);
                    break;

                case Reasons.FarmJobs:

                    builder.AppendLine(farmJobs.text);
                    break;

                case Reasons.Move:

                    builder.AppendLine(move.text);
                    break;

                case Reasons.Separator:

                    // Closes the current span and opens a negative-color one, so every reason
                    // after this point uses negativeColor.
                    builder.Append("</color>");
                    builder.Append("<color=#").Append(ColorExtension.ToHexStringRGB(negativeColor)).Append(">");
                    break;
            }
        }

        // Drops the last two characters. To remove only line-break characters, the input must end
        // with a reason that appends a line rather than with a Separator.
        builder.Remove(builder.Length - 2, 2);
        builder.Append("</color>");

        // Nothing is written to label until the whole string is built.
        label.text = builder.ToString();
    }
}
