using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Runs the action bound to each key (a cInput key name, see Startup.SetupInput) when it is pressed.
/// Disabled while the player types or while the game is being saved.
/// </summary>
public class Hotkeys : MonoBehaviour
{
    [Serializable]
    public class Hotkey
    {
        public string key;
        public UnityEvent action = new UnityEvent();
    }

    [SerializeField]
    List<Hotkey> hotkeys = new List<Hotkey>();

    void Update()
    {
        for (int i = 0; i < hotkeys.Count; i++)
        {
            if (cInput.GetKeyDown(hotkeys[i].key))
            {
                hotkeys[i].action.Invoke();
            }
        }
    }
}
