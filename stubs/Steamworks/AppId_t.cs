// Stand-in for Steamworks.NET's AppId_t (plugin): the Steam application id Crest passes to the launch check.
namespace Steamworks
{
	public struct AppId_t
	{
		public uint m_AppId;

		public AppId_t(uint value)
		{
			m_AppId = value;
		}
	}
}
