// Stand-in for Steamworks.NET's SteamAPIWarningMessageHook_t (plugin): the shape of the warning hook Crest hands to SteamClient.
using System.Text;

namespace Steamworks
{
	public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);
}
