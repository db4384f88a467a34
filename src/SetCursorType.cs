/*
 * Swaps the cursor while the pointer is over this object's collider and restores the default
 * cursor on exit or when the object is disabled while hovered. None of this happens when CursorManager reports
 * the system cursor.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class SetCursorType : MonoBehaviour
{
    public CursorType CursorType = CursorType.Take;

    private CursorData _cursorData;
    private CursorData _defaultCursorData;
    private bool _hovered;
    
    public void Set(CursorType type)
    {
        // Takes effect the next time the pointer enters.
        CursorType = type;
        _cursorData = CursorManager.CursorData(CursorType);
    }

    private void Start()
    {
        // Cached in Start, so a CursorType set right after AddComponent is still used.
        _cursorData = CursorManager.CursorData(CursorType);
        _defaultCursorData = CursorManager.CursorData(CursorType.Default);
    }

    void OnMouseEnter()
    {
        _hovered = true;
        if (!CursorManager.IsSystemCursor)
            Cursor.SetCursor(_cursorData.Texture, _cursorData.HotSpot, _cursorData.Mode);
    }

    void OnMouseExit()
    {
        _hovered = false;
        if (!CursorManager.IsSystemCursor)
            Cursor.SetCursor(_defaultCursorData.Texture, _defaultCursorData.HotSpot, _defaultCursorData.Mode);
    }

    private void OnDisable()
    {
        // The null check covers a disable that happens before Start ran; resetting here keeps the
        // cursor from staying changed when a hovered object is hidden.
        if (_hovered && !CursorManager.IsSystemCursor && _defaultCursorData != null)
            Cursor.SetCursor(_defaultCursorData.Texture, _defaultCursorData.HotSpot, _defaultCursorData.Mode);
        _hovered = false;
    }
}
