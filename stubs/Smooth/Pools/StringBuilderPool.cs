// Replacement for Smooth.Foundations' StringBuilderPool (plugin): a pool that really reuses string builders, cleared on release; only the members Crest calls.
using System.Text;

namespace Smooth.Pools
{
	public static class StringBuilderPool
	{
		private static readonly Pool<StringBuilder> instance = new Pool<StringBuilder>(() => new StringBuilder(), builder => builder.Length = 0);

		public static Pool<StringBuilder> Instance
		{
			get { return instance; }
		}
	}
}
