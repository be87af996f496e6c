// Stand-in for Steamworks.NET's SteamAPI (plugin): there is no Steam client and no licence here, so Init always refuses and
// Crest's launch check (Steam.Awake) quits, as an unlicensed copy does.
namespace Steamworks
{
	public static class SteamAPI
	{
		/// <summary>Never asks for a restart through Steam: the check goes on to Init.</summary>
		public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
		{
			return false;
		}

		/// <summary>Always false: there is no running Steam client to connect to.</summary>
		public static bool Init()
		{
			return false;
		}

		public static void RunCallbacks()
		{
		}

		public static void Shutdown()
		{
		}
	}
}
