// Replacement for Smooth.Foundations' Tuple<T1, T2> (plugin): a pair read through _1 and _2, as Crest reads it.
namespace Smooth.Algebraics
{
	public struct Tuple<T1, T2>
	{
		public readonly T1 _1;
		public readonly T2 _2;

		public Tuple(T1 _1, T2 _2)
		{
			this._1 = _1;
			this._2 = _2;
		}
	}
}
