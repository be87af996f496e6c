using UnityEngine.UI;

/// <summary>
/// A scrollbar whose value can also be moved by code without calling its listeners back
/// (the time map moves it to follow the spiral, the player moves the spiral with it).
/// </summary>
public class ScrollbarCustom : Scrollbar
{
    public float valueNoCallback
    {
        get { return value; }
        set
        {
            var listeners = onValueChanged;
            onValueChanged = new ScrollEvent();
            this.value = value;
            onValueChanged = listeners;
        }
    }
}
