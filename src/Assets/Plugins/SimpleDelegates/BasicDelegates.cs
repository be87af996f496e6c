/*
 * Generic void delegates taking zero to three contravariant parameters, shared under
 * Smooth.Delegates.
 */
namespace Smooth.Delegates
{
	public delegate void DelegateAction();
	public delegate void DelegateAction<in T1>(T1 _1);
	public delegate void DelegateAction<in T1, in T2>(T1 _1, T2 _2);
	public delegate void DelegateAction<in T1, in T2, in T3>(T1 _1, T2 _2, T3 _3);
}
