/*
 * Picks the home city's harbour sea docking tile nearest the given position by straight-line
 * distance. With no docking tiles it returns a null tile and a distance of float.MaxValue.
 */
using UnityEngine;

public static class TileAndDistanceManager
{
    public static TileAndDistance FindCoastSpawnTile(
        City homeCity,
        Vector3 positionToFind)
    {
        float minDist = float.MaxValue;
        Tile att = null;
        
        foreach (var item in homeCity.harbour.seaDockingTiles)
        {
            var dist = Vector3.Distance(item.point, positionToFind);
            if (dist < minDist)
            {
                minDist = dist;
                att = item;
            }
        }

        return new TileAndDistance { distance = minDist, tile = att };
    }
    
}
