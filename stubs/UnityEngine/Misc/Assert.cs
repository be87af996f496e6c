// Stand-in for the UnityEngine.Assertions namespace (Unity engine): the game only imports it and calls nothing from it;
// this empty marker makes the namespace exist so that the usings compile.
namespace UnityEngine.Assertions
{
	internal static class AssertionsNamespace
	{
	}
}
