// Replacement for Smooth.Foundations' Option<T> (plugin): a value that may be missing, only the members Crest reads.
namespace Smooth.Algebraics
{
	public struct Option<T>
	{
		public static readonly Option<T> None = new Option<T>();

		public readonly bool isSome;

		/// <summary>The value; default(T) when there is none.</summary>
		public readonly T value;

		public Option(T value)
		{
			this.isSome = true;
			this.value = value;
		}

		public T ValueOr(T noneValue)
		{
			return isSome ? value : noneValue;
		}
	}
}
