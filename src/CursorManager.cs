/*
 * Holds the cursor textures and hot spots set in the inspector and applies them through Unity's
 * Cursor API. A lazily found scene instance backs the static members, CursorData maps a CursorType
 * to a texture, hot spot and mode, and Init applies either the default or the system cursor
 * depending on Utils.IsSystemCursor. Init runs when the instance is first found and again each
 * time the system-cursor change event fires while the component is enabled.
 */
using Gameplay.Logic;
using UnityEngine;
using Cursor = UnityEngine.Cursor;

public class CursorManager : MonoBehaviour
{
    public Texture2D DefaultCursor; public Vector2 DefaultHotSpot = Vector2.zero;
    public Texture2D DialogCursor; public Vector2 DialogHotSpot = Vector2.zero;
    public Texture2D LookCursor; public Vector2 LookHotSpot = Vector2.zero;
    public Texture2D PuzzleCursor; public Vector2 PuzzleHotSpot = Vector2.zero;
    public Texture2D TakeCursor; public Vector2 TakeHotSpot = Vector2.zero;

    public Texture2D MoveUpCursor; public Vector2 MoveUpHotSpot = Vector2.zero;
    public Texture2D MoveLeftCursor; public Vector2 MoveLeftHotSpot = Vector2.zero;
    public Texture2D MoveRightCursor; public Vector2 MoveRightHotSpot = Vector2.zero;
    public Texture2D MoveDownCursor; public Vector2 MoveDownHotSpot = Vector2.zero;

    public CursorMode CursorMode;

    /// <summary>
    /// Copy of Utils.IsSystemCursor taken at the last Init.
    /// </summary>
    public static bool IsSystemCursor;

    private static CursorManager _cursorManager;
    public static CursorManager Instance
    {
        get
        {
            if (_cursorManager == null)
            {
                // _cursorManager is assigned before Init, so Instance calls made inside Init
                // return it instead of searching again.
                _cursorManager = (CursorManager)FindObjectOfType(typeof(CursorManager));
                if (_cursorManager == null)
                    Debug.LogError("There needs to be one active CursorManger script on a GameObject in your scene.");
                else
                    Init();
            }
            return _cursorManager;
        }
    }

    private void OnDisable()
    {
        // Unsubscribes with the same key and handler as OnEnable so a disabled manager no longer
        // reapplies the cursor.
        EventManager.StopListening(MyEventType.SystemCursorСhange.ToString(), Init);
    }
    private void OnEnable()
    {
        EventManager.StartListening(MyEventType.SystemCursorСhange.ToString(), Init);
    }

    public static void Init()
    {
        IsSystemCursor = Utils.IsSystemCursor;

        // With custom cursors on, the default texture is applied; otherwise a null texture
        // restores the hardware cursor.
        if (!IsSystemCursor)
        {
            CursorData cursorData = CursorData(CursorType.Default);
            Cursor.SetCursor(cursorData.Texture, cursorData.HotSpot, cursorData.Mode);
        }
        else
        {
            CursorData cursorData = CursorData(CursorType.System);
            Cursor.SetCursor(cursorData.Texture, cursorData.HotSpot, cursorData.Mode);
        }
    }

    /// <summary>
    /// Builds a new CursorData on each call; every type but System reads its texture and hot spot
    /// from Instance, all sharing one CursorMode.
    /// </summary>
    public static CursorData CursorData(CursorType cursorType)
    {
        switch (cursorType)
        {
            case CursorType.Default:      return new CursorData(Instance.DefaultCursor,      Instance.DefaultHotSpot,      Instance.CursorMode);
            case CursorType.Dialog:       return new CursorData(Instance.DialogCursor,       Instance.DialogHotSpot,       Instance.CursorMode);
            case CursorType.Look:         return new CursorData(Instance.LookCursor,         Instance.LookHotSpot,         Instance.CursorMode);
            case CursorType.MoveUp:       return new CursorData(Instance.MoveUpCursor,       Instance.MoveUpHotSpot,       Instance.CursorMode);
            case CursorType.MoveLeft:     return new CursorData(Instance.MoveLeftCursor,     Instance.MoveLeftHotSpot,     Instance.CursorMode);
            case CursorType.MoveRight:    return new CursorData(Instance.MoveRightCursor,    Instance.MoveRightHotSpot,    Instance.CursorMode);
            case CursorType.MoveDown:     return new CursorData(Instance.MoveDownCursor,     Instance.MoveDownHotSpot,     Instance.CursorMode);
            case CursorType.Puzzle:       return new CursorData(Instance.PuzzleCursor,       Instance.PuzzleHotSpot,      Instance.CursorMode);
            case CursorType.Take:         return new CursorData(Instance.TakeCursor,         Instance.TakeHotSpot,         Instance.CursorMode);
            // Mode 0 is CursorMode.Auto, and a null texture makes SetCursor show the OS cursor.
            case CursorType.System:       return new CursorData(null,                        Vector2.zero,                 0                  );
            default:
                // Unknown types fall back to the system cursor after logging.
                Debug.LogError($"Not supportet cursor type: {cursorType.ToString()}. Switched to system cursor.");
                return        new CursorData(null,                        Vector2.zero,                 0                  );
        }
    }
}
