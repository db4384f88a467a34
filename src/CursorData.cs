/*
 * Bundles a cursor texture, its hot spot and its mode so one value can be passed to
 * Cursor.SetCursor.
 */
using UnityEngine;

public class CursorData
{
    public Texture2D Texture { get; set; }
    public Vector2 HotSpot { get; set; }
    public CursorMode Mode { get; set; }

    public CursorData(Texture2D cursorTexture, Vector2 cursorHotSpot, CursorMode cursorMode)
    {
        Texture = cursorTexture;
        HotSpot = cursorHotSpot;
        Mode = cursorMode;
    }
}
