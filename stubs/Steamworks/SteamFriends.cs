// Stand-in for Steamworks.NET's SteamFriends (plugin): there is no Steam overlay here, so nothing opens.
namespace Steamworks
{
	public static class SteamFriends
	{
		public static void ActivateGameOverlayToWebPage(string pchURL)
		{
		}
	}
}
