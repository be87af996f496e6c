// Stand-in for Steamworks.NET's SteamClient (plugin): Steam is never initialised here, so no warning ever reaches the hook.
namespace Steamworks
{
	public static class SteamClient
	{
		public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction)
		{
		}
	}
}
