/*
 * Returns a moved copy of a Rect, with width and height unchanged.
 */
using UnityEngine;

public static class RectExtension {

    public static Rect GetOffset(this Rect rect, Vector2 offset) {

        var newRect = rect;

        newRect.x += offset.x;
        newRect.y += offset.y;

        return newRect;
    }
}
