/// <summary>
/// A grid of Width by Height values, also reachable by a single index (row by row).
/// </summary>
public class List2D<T>
{
    private readonly T[] data;

    public int Width { get; private set; }
    public int Height { get; private set; }

    public List2D(int width, int height)
    {
        Width = width;
        Height = height;
        // Count is always width * height; for example, 4 by 3 holds 12 values.
        data = Memory.NewArray<T>(width * height);
    }

    public List2D(int width, int height, T value) : this(width, height)
    {
        for (int i = 0; i < data.Length; i++)
        {
            data[i] = value;
        }
    }

    public int Count
    {
        get { return data.Length; }
    }

    public T this[int index]
    {
        get { return data[index]; }
        set { data[index] = value; }
    }

    /// <summary>
    /// Row by row: in a grid 4 wide, x = 2, y = 1 is index 1 * 4 + 2 = 6. Each axis is not checked,
    /// so an x past Width reaches the next row.
    /// </summary>
    public T this[int x, int y]
    {
        get { return data[y * Width + x]; }
        set { data[y * Width + x] = value; }
    }

    public T this[Point point]
    {
        get { return this[point.x, point.y]; }
        set { this[point.x, point.y] = value; }
    }

    public bool IsInBounds(int x, int y)
    {
        return x >= 0 && x < Width && y >= 0 && y < Height;
    }

    /// <summary>
    /// The value at x, y, or the default value outside the grid.
    /// </summary>
    public T Get(int x, int y)
    {
        // default(T) is null for reference types and 0 or false for numbers and bools.
        return IsInBounds(x, y) ? this[x, y] : default(T);
    }
}
