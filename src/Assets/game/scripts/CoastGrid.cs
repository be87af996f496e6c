/*
 * Builds a grid of sea tiles centred on this transform, marks tiles over island colliders as
 * blocked, and answers path and position queries on that grid. Setup must run first: it sizes the
 * grid, box-casts each tile downward against the island layer, fills a distance-from-coast map,
 * builds the AStar instance from the cost grid and assigns isInside. The cell and position
 * converters, IsInside, GetClosest and FindPath all read the same costs grid, and grid y follows
 * the transform's local z axis.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoastGrid : MonoBehaviour 
{
	#region Fields
	
	//////////////////////
	// OUTSPECTOR
	//------------------------

	[SerializeField]
	private LayerMask islandLayer;
	
	[SerializeField]
	private float tileSize;
	
	[SerializeField]
	private float castY = 100;
	
	[SerializeField]
	private float castMultiplier = 2;

	[SerializeField]
	private int freeSeaMaxDistance = 10;

	
	
	//////////////////////
	// PRIVATE
	//------------------------
	
	private List2D<int> costs;
	
	private List2D<int> distanceFromCoast;
	
	private AStar astar;
	
	//--------------------------
	private enum SeaCost
	{
		/// <summary>
		/// Tile whose box cast hit the island layer; the distance map never writes it or steps
		/// through it.
		/// </summary>
		Blocked = -1,
		
		Free = 1,
	}

	/// <summary>
	/// Assigned to IsInside at the end of Setup, so it is null until Setup has run.
	/// </summary>
	public System.Predicate<Vector2> isInside;
	
	#endregion
	
	
	#region Private methods
	
	#region Grid generation and manipulation
	
	public void Setup(float worldWidth, float worldHeight)
	{
		// Rounding up lets the grid cover the whole world; with width 25 and tile 2 this gives 13
		// columns, and gridStartX of 13 centres them, so column 0's centre is at local x -12 and
		// column 12's at 12.
		int width = Mathf.CeilToInt(worldWidth / tileSize);
		int height = Mathf.CeilToInt(worldHeight / tileSize);
		
		float gridStartX = width * tileSize / 2;
		float gridStartY = height * tileSize / 2;
		
		costs = new List2D<int>(width, height, (int)SeaCost.Free);
		distanceFromCoast = new List2D<int>(width, height, 0);
		
		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				// The cast starts from the tile centre raised to castY in local space, and the box
				// half-extents cover the whole tile in x and z.
				Vector3 castFrom = transform.TransformPoint(x * tileSize - gridStartX + tileSize / 2, castY, y * tileSize - gridStartY + tileSize / 2);
				
				Vector3 castSize = new Vector3(tileSize / 2, 1, tileSize / 2);
				
				float distance = castY * castMultiplier;
				
				if (Physics.BoxCast(castFrom, castSize, Vector3.down, Quaternion.identity, distance, islandLayer)) 
				{
					// Anything on islandLayer under the tile blocks it; every other tile keeps
					// Free.
					costs[x, y] = (int)SeaCost.Blocked;
				}
			}
		}
		
		// Must come after the casts, because coast cells are found from the blocked tiles.
		GenerateDistanceMap(costs, distanceFromCoast);
		
		astar = new AStar(costs);
		
		isInside = IsInside;
	}
	
	/// <summary>
	/// Out-of-range cells return false with cost Free, so the grid edge never counts as coast, and
	/// searches skip cells beyond it.
	/// </summary>
	private static bool GetCost(List2D<int> costs, int x, int y, out int cost)
	{
		if (costs.IsInBounds(x, y)) 
		{
			cost = costs[x, y];
			return true;
		}
		else
		{
			cost = (int)SeaCost.Free;
			return false;
		}
	}
	
	/// <summary>
	/// Multi-source breadth-first fill: coast cells (open tiles with a blocked 4-neighbour) start
	/// at 0, and each open 8-neighbour gets one more, so a diagonal step counts the same as a
	/// straight one. Blocked tiles are never written and keep their earlier value; open tiles that
	/// no coast can reach stay int.MaxValue, and with no islands at all every open tile does.
	/// </summary>
	private static void GenerateDistanceMap(List2D<int> costs, List2D<int> map)
	{
		// Borrowed from the pool and handed back at the end of the method.
		Queue<Point> queue = Smooth.Pools.QueuePool<Point>.Instance.Borrow();
		
		// Pass 1: Initialize the map and find all coast cells
		for (int y = 0; y < costs.Height; y++)
		{
			for (int x = 0; x < costs.Width; x++)
			{
				int cost = costs[x, y];
				
				// Skip blocked tiles
				if (cost == (int)SeaCost.Blocked) continue;
				
				// Check adjacent tiles
				
				int adjacentCost = 0;
				
				bool left = GetCost(costs, x-1, y, out adjacentCost) && adjacentCost == (int)SeaCost.Blocked;
				bool right = GetCost(costs, x+1, y, out adjacentCost) && adjacentCost == (int)SeaCost.Blocked;
				bool top = GetCost(costs, x, y+1, out adjacentCost) && adjacentCost == (int)SeaCost.Blocked;
				bool bottom = GetCost(costs, x, y-1, out adjacentCost) && adjacentCost == (int)SeaCost.Blocked;
				
				// If no adjacent tile is blocked, then we're away from the coast
				bool isAlone = !(left || right || top || bottom);
				
				Point point = new Point { x = x, y = y };
				
				// If even one adjacent tile is blocked, then it's a coast cell
				if (!isAlone)
				{
					map[x, y] = 0;
					queue.Enqueue(point);
				}
				else
				{
					map[x, y] = int.MaxValue;
				}
			}
		}
		
		while (queue.Count > 0)
		{
			// Get the next point off the queue.
			Point point = queue.Dequeue();
			int x = point.x;
			int y = point.y;
			
			for (int j = -1; j <= 1; j++)
			{
				for (int i = -1; i <= 1; i++)
				{
					// Skip the center cell.
					if (i == 0 && j == 0) continue;
					
					// Don't push cells outside the bounds of the map.
					int newX = x + i;
					int newY = y + j;
					
					if (newX < 0 || costs.Width <= newX) continue;
					if (newY < 0 || costs.Height <= newY) continue;
					
					// If we're going through walls, reject it.
					if (costs[newX, newY] == (int)SeaCost.Blocked) continue;
					
					Point newPoint = new Point { x = newX, y = newY };
					
					// Only dequeued cells are expanded, and those already hold a finite value, so
					// this +1 cannot overflow from int.MaxValue.
					int accumulatedDistance = map[x, y] + 1;
					
					// A cell is queued again only when its distance drops, which is what ends the
					// loop.
					if (accumulatedDistance < map[newX, newY])
					{
						map[newX, newY] = accumulatedDistance;
						queue.Enqueue(newPoint);
					}
				}
			}
		}
		
		Smooth.Pools.QueuePool<Point>.Instance.Release(queue);
	}
	
	#endregion
	
	#region Helper methods
	
	/// <summary>
	/// Moves the point into local space, shifts it by half the grid so the corner is zero, divides
	/// by the tile size and floors; e.g. 13 columns of size 2 and local x 3 give (3+13)/2 = 8.
	/// Points off the grid are clamped to the nearest edge cell.
	/// </summary>
	public Point GetCellFromPosition(Vector2 position)
	{
		Vector3 bounds = new Vector3(costs.Width, 0, costs.Height) * tileSize / 2;
		
		Vector3 v = (transform.InverseTransformPoint(position.ToFlatV3()) + bounds) / tileSize;
		
		return new Point {
			x = Mathf.Clamp(Mathf.FloorToInt(v.x), 0, costs.Width-1), 
			y = Mathf.Clamp(Mathf.FloorToInt(v.z), 0, costs.Height-1)
		};
	}
	
	/// <summary>
	/// Inverse of GetCellFromPosition: the cell's corner is taken to world space, then half a tile
	/// is added to world x and z to reach the centre.
	/// </summary>
	public Vector2 GetPositionFromCell(Point cell)
	{
		Vector3 bounds = new Vector3(costs.Width, 0, costs.Height) * tileSize / 2;
		
		Vector3 v = transform.TransformPoint(new Vector3(cell.x, 0, cell.y) * tileSize - bounds);
		
		v.x += tileSize / 2;
		v.z += tileSize / 2;
		
		return v.ToFlatV2();
	}
	
	/// <summary>
	/// Points exactly on the edges count as inside; unlike GetCellFromPosition, nothing is clamped.
	/// </summary>
	public bool IsInside(Vector2 position)
	{
		Vector3 fullsize = new Vector3(costs.Width, 0, costs.Height) * tileSize;
		
		Vector3 localPt = transform.InverseTransformPoint(position.ToFlatV3()) + fullsize / 2;
		
		if (localPt.x < 0 || localPt.z < 0) return false;
		
		if (localPt.x > fullsize.x || localPt.z > fullsize.z) return false;
		
		return true;
	}
	
	/// <summary>
	/// Returns the first point that lies off the grid, with its clamped edge cell; if every point
	/// is inside or the list is empty, it returns false and a default Point.
	/// </summary>
	public bool FindFirstOutside(List<Vector2> points, out Point edgeCell)
	{
		foreach(Vector2 point in points)
		{
			if (!IsInside(point))
			{
				edgeCell = GetCellFromPosition(point);
				return true;
			}
		}
		
		edgeCell = new Point();
		return false;
	}
	
	#endregion
	
	#region Free sea calculations
	
	/// <summary>
	/// Walks an outward square spiral around cell, visiting offsets (0,0), (1,0), (1,1), (0,1),
	/// (-1,1), (-1,0), (-1,-1), (0,-1), (1,-1) and then the next ring, and returns the first cell
	/// whose cost equals withCost. Offsets are kept within -maxDistance/2+1 to maxDistance/2, and
	/// the walk runs maxDistance squared steps; cells off the grid are skipped, and a miss gives
	/// (-1,-1).
	/// </summary>
	public bool GetClosest(Point cell, int maxDistance, int withCost, out Point result)
	{
		int x = maxDistance;
		int y = maxDistance;
		int dx = -(x-y)/2;
		int dy = 0;
		int segment_length = 1;
		int segment_passed = 0;
		int k = (x-y)/2;
		int j = 0;
		
		for (int i = x*y; i > 0; i--)
		{
			if (-x/2 < dx && dx <= x/2 && -y/2 < dy && dy <= y/2)
			{
				Point point = new Point { x = cell.x + dx, y = cell.y + dy };
				
				int cost;
				
				if (GetCost(costs, point.x, point.y, out cost) && cost == withCost)
				{
					result = point;
					return true;
				}
			}
		
			// segment_length and segment_passed are the x and y steps; the walk turns when dx
			// passes k, dy passes j, dx passes -k and then dy passes -j, after which k and j grow
			// by one for the next ring.
			if (segment_length > 0) 
			{
				if (dx > k) 
				{
					segment_length = 0;
					segment_passed = 1;
				}
			}
			else if (segment_passed > 0) 
			{
				if (dy > j) 
				{
					segment_length = -1;
					segment_passed = 0;
				}
			}
			else if (segment_length < 0) 
			{
				if (dx < -1 * k) 
				{
					segment_length = 0;
					segment_passed = -1;
				}
			}
			else if (segment_passed < 0 && dy < -1 * j) 
			{
				segment_length = 1;
				segment_passed = 0;
				k++;
				j++;
			}
		
			dx += segment_length;
			dy += segment_passed;
		}
		
		result = new Point { x = -1, y = -1 };
		return false;
	}
	
	/// <summary>
	/// Snaps to the centre of the first Free tile in the spiral, which is the point's own tile when
	/// that tile is free; if none is in range, the point is returned unchanged.
	/// </summary>
	public Vector2 GetClosestFreeSea(Vector2 point)
	{
		Point cell = GetCellFromPosition(point);
		
		Point newClosestCell;
		if (GetClosest(cell, freeSeaMaxDistance, (int)SeaCost.Free, out newClosestCell))
		{
			return GetPositionFromCell(newClosestCell);
		}
		else
		{
			return point;
		}
	}
	
	#endregion
	
	#region Pubilic methods
	
	/// <summary>
	/// Delegates to the AStar instance that Setup built from costs.
	/// </summary>
	public void FindPath(Point fromCell, Point toCell, List<Point> path)
	{
		astar.FindPath(fromCell, toCell, path);
	}
	
	#endregion
	
	#endregion
}
