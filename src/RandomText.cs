/*
 * Shows a randomly chosen entry from keys on the attached Text, optionally run through
 * localization.
 */
using Smooth.Collections;
using UnityEngine.UI;
using UnityEngine;

[RequireComponent(typeof(Text))]
public class RandomText : MonoBehaviour {

    [SerializeField]
    bool localize;
    [SerializeField]
    string[] keys;

    void Start()
    {
        SetRandom();
    }

    public void SetRandom()
    {
        var option = keys.Random();

        // An empty keys array gives no option, leaving the text unchanged.
        if (option.isSome)
        {
            string textValue = localize ? LocalizationUtility.GetTextValue(option.value): option.value;
            GetComponent<Text>().text = textValue;
        }
    }
}
