using System.Collections.Generic;

/// <summary>
/// Finds the edges of the areas set in a grid: the set cells that touch an unset cell or the border of the grid,
/// one list for each connected edge, its cells in the order they follow each other along the edge.
/// </summary>
public static class MarchingSquares
{
	// The eight directions, going round
	static readonly int[] stepX = { 1, 1, 0, -1, -1, -1, 0, 1 };
	static readonly int[] stepY = { 0, 1, 1, 1, 0, -1, -1, -1 };

	public static List<List<Point>> FindEdges(bool[] grid, int width, int height)
	{
		var edges = new List<List<Point>>();
		var visited = new bool[width * height];
		var stack = new Stack<Point>();

		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				if (visited[y * width + x] || !IsEdge(grid, width, height, x, y))
				{
					continue;
				}

				var edge = new List<Point>();
				stack.Push(new Point(x, y));

				while (stack.Count > 0)
				{
					var point = stack.Pop();
					int index = point.y * width + point.x;
					if (visited[index])
					{
						continue;
					}
					visited[index] = true;
					edge.Add(point);

					// Pushed backwards so that the walk goes on in the first direction that continues the edge
					for (int d = stepX.Length - 1; d >= 0; d--)
					{
						int nextX = point.x + stepX[d];
						int nextY = point.y + stepY[d];
						if (nextX >= 0 && nextX < width && nextY >= 0 && nextY < height
							&& !visited[nextY * width + nextX] && IsEdge(grid, width, height, nextX, nextY))
						{
							stack.Push(new Point(nextX, nextY));
						}
					}
				}

				edges.Add(edge);
			}
		}

		return edges;
	}

	static bool IsSet(bool[] grid, int width, int height, int x, int y)
	{
		return x >= 0 && x < width && y >= 0 && y < height && grid[y * width + x];
	}

	static bool IsEdge(bool[] grid, int width, int height, int x, int y)
	{
		return IsSet(grid, width, height, x, y)
			&& (!IsSet(grid, width, height, x - 1, y) || !IsSet(grid, width, height, x + 1, y)
			|| !IsSet(grid, width, height, x, y - 1) || !IsSet(grid, width, height, x, y + 1));
	}
}
