// Stand-in for Steamworks.NET's SteamUserStats (plugin): Steam is not initialised, so every stat and achievement call fails.
namespace Steamworks
{
	public static class SteamUserStats
	{
		public static bool GetStat(string pchName, ref int pData)
		{
			return false;
		}

		public static bool SetStat(string pchName, int nData)
		{
			return false;
		}

		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			pbAchieved = false;
			return false;
		}

		public static bool SetAchievement(string pchName)
		{
			return false;
		}

		public static bool StoreStats()
		{
			return false;
		}
	}
}
