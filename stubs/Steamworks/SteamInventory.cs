// Stand-in for Steamworks.NET's SteamInventory (plugin): Steam is not initialised, so the heartbeat goes nowhere.
namespace Steamworks
{
	public static class SteamInventory
	{
		public static void SendItemDropHeartbeat()
		{
		}
	}
}
