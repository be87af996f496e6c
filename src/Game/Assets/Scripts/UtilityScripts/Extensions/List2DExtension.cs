/*
 * Extension methods on List2D that copy one edge of the grid into a caller-supplied list, visit
 * every element, or fetch the middle cell. The border methods append without clearing the result.
 * They first reserve room through ListExtension.Reserve. Their shorter overloads cover the full
 * height or width. Left and top read x 0 and y 0, while right and bottom read Width-1 and
 * Height-1.
 */
using System;
using System.Collections.Generic;

public static class List2DExtension {

    public static void GetLeftBorder<T>(this List2D<T> grid, List<T> result, Int32 start, Int32 count) {

        result.Reserve(count);

        // Walks y from start to start+count-1 at x 0; start 2 with count 3 appends rows 2, 3 and
        // 4.
        for(int y = start, stop = start + count; y < stop; ++y)
            result.Add(grid[0, y]);
    }

    public static void GetLeftBorder<T>(this List2D<T> grid, List<T> result) {

        grid.GetLeftBorder(result, 0, grid.Height);
    }

    public static void GetRightBorder<T>(this List2D<T> grid, List<T> result, Int32 start, Int32 count) {

        result.Reserve(count);

        // Last column index, so a grid of Width 5 reads x 4.
        var x = grid.Width - 1;

        for(int y = start, stop = start + count; y < stop; ++y)
            result.Add(grid[x, y]);
    }

    public static void GetRightBorder<T>(this List2D<T> grid, List<T> result) {

        grid.GetRightBorder(result, 0, grid.Height);
    }

    public static void GetTopBorder<T>(this List2D<T> grid, List<T> result, Int32 start, Int32 count) {

        result.Reserve(count);

        for(int x = start, stop = start + count; x < stop; ++x)
            result.Add(grid[x, 0]);
    }

    public static void GetTopBorder<T>(this List2D<T> grid, List<T> result) {

        grid.GetTopBorder(result, 0, grid.Width);
    }

    public static void GetBottomBorder<T>(this List2D<T> grid, List<T> result, Int32 start, Int32 count) {

        result.Reserve(count);

        // Last row index, so a grid of Height 3 reads y 2.
        var y = grid.Height - 1;

        for(int x = start, stop = start + count; x < stop; ++x)
            result.Add(grid[x, y]);
    }

    public static void GetBottomBorder<T>(this List2D<T> grid, List<T> result) {

        grid.GetBottomBorder(result, 0, grid.Width);
    }

    public static void ForEach<T>(this List2D<T> list, Action<T> action) {

        // Uses the single-index indexer, so visiting order follows List2D's flat layout rather
        // than any row or column rule.
        for(int i = 0, count = list.Count; i < count; ++i)
            action(list[i]);
    }

    public static T Center<T>(this List2D<T> list) {

        // Integer division picks the higher of the two middle indices on even sizes, so Width 4
        // gives x 2 out of 0..3.
        return list[list.Width / 2, list.Height / 2];
    }
}
