/*
 * Sends Steam's inventory item-drop heartbeat every frame while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Steamworks;

public class SteamHeartbeat : MonoBehaviour
{
    void Update()
    {
        SteamInventory.SendItemDropHeartbeat();
    }
}
