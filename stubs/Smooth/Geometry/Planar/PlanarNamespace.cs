// Replacement for Smooth.Foundations' Smooth.Geometry.Planar (plugin): Crest only imports the namespace (AssociationGraphic.cs)
// and uses nothing from it; this empty marker makes the namespace exist so that the using compiles.
namespace Smooth.Geometry.Planar
{
	internal static class PlanarNamespace
	{
	}
}
