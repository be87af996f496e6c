// Stand-in for the MapMagic plugin: Crest only imports the namespace (CityExpertise.cs, `using MapMagic;`) and uses nothing
// from it; this empty marker makes the namespace exist so that the using compiles.
namespace MapMagic
{
	internal static class MapMagicNamespace
	{
	}
}
