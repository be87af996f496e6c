/// <summary>
/// Couples a tile with its float distance in a single value.
/// </summary>
public struct TileAndDistance
{
    public float distance;
    public Tile tile;
}
