/*
 * Lets the player pick up a scene sprite onto the cursor and drop it on target colliders. Take
 * disables the collider and moves the sprite to the Inventory layer and the OnCursorItem sorting
 * layer. While the sprite is held, Update makes it follow the cursor, and a left click fires the
 * event paired with the first target that is hit. Otherwise the click returns the sprite unless it
 * landed on BlockMain. When ShownSprite is set, a separate sprite follows the cursor and the
 * original is hidden.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(BoxCollider2D))]
public class TakeAndUseObj : MonoBehaviour
{
    public Vector2 SpriteOffset = Vector2.zero;
    public Vector2 RaycastOffset = Vector2.zero;

    public SpriteRenderer ShownSprite;
    public SpriteRenderer SpriteToHide;
    public Collider2D[] CollidersToHit;
    /// <summary>
    /// Paired by index with CollidersToHit, so it needs at least as many entries.
    /// </summary>
    public UnityEvent[] OnHitEvent;
    public UnityEvent OnTakeEvent;
    public UnityEvent OnPutBackEvent;

    /// <summary>
    /// When true, the object stays on the cursor after a successful hit and can be used again.
    /// </summary>
    public bool MultiUseFlag = false;
    bool _onCursorFlag;

    public Camera _camera; 
    int _sortingLayer;
    int _layer;
    Vector3 _position;
    
    void Start()
    {
        if( _camera == null ) {
            _camera = GameManager.Inventory.inventoryCamera;
        }
        if( SpriteToHide == null ) {
            SpriteToHide = GetComponent<SpriteRenderer>();
        }
        // World position, layer and sorting layer are captured here so that PutBack can restore
        // them when there is no ShownSprite.
        _position = SpriteToHide.transform.position;
        _sortingLayer = SpriteToHide.sortingLayerID;
        _layer = SpriteToHide.gameObject.layer;
    }

    void Update() {

        // Nothing happens until Take has put the object on the cursor.
        if( !_onCursorFlag ) {
            return;
        }

        if ( Input.GetMouseButtonDown( 0 ) ) {
            // Targets are tested in array order, and only the first collider that is hit fires its
            // event.
            for( int i = 0; i < CollidersToHit.Length; i++ ) {
                if( Utils.Hit(CollidersToHit[i].name, RaycastOffset)) {
                    OnHitEvent[i].Invoke();
                    // For single use, both sprites are hidden and the object leaves the cursor.
                    // The collider stays disabled, so the object cannot be clicked again.
                    if ( !MultiUseFlag) {
                        _onCursorFlag = false;
                        if( ShownSprite ) {
                            ShownSprite.enabled = false;
                        }
                        SpriteToHide.enabled = false;
                    }
                    return;
                }
            }

            // A click on BlockMain keeps the object on the cursor; a click anywhere else that hits
            // no target puts it back.
            if( !Utils.Hit("BlockMain", RaycastOffset) ) {
                PutBack();
            }
            // The object is not moved in the frame of a click.
            return;
        }

        // Casting to Vector2 drops z, so the moved sprite ends up at z 0.
        var cursorPoint = (Vector2)_camera.ScreenToWorldPoint( Input.mousePosition );
        if( ShownSprite != null ) {
            ShownSprite.gameObject.transform.position = cursorPoint + SpriteOffset;
        }
        else {
            SpriteToHide.transform.position = cursorPoint + SpriteOffset;
        }
    }

    void OnMouseUpAsButton() {
        Take();
    }

    public bool IsOnCursor()
    {
        return _onCursorFlag;
    }

    public void PutBack()
    {
        // With a ShownSprite, the original is shown again and the cursor sprite is hidden, but the
        // cursor sprite's layer and sorting layer are not restored.
        if( ShownSprite != null ) {
            SpriteToHide.enabled = true;
            ShownSprite.enabled = false;
        }
        else {
            // Without a ShownSprite, the position, layer and sorting layer saved in Start are
            // restored.
            SpriteToHide.transform.position = _position;
            SpriteToHide.gameObject.layer = _layer;
            SpriteToHide.sortingLayerID = _sortingLayer;
        }
        _onCursorFlag = false;
        GetComponent<BoxCollider2D>().enabled = true;
        if( OnPutBackEvent != null ) {
            OnPutBackEvent.Invoke();
        }
    }

    void Take() {
        _onCursorFlag = true;
        GetComponent<BoxCollider2D>().enabled = false;
        if( ShownSprite != null ) {
            // The original sprite stays where it is and is hidden; only ShownSprite is moved onto
            // the cursor layers.
            SpriteToHide.enabled = false;
            ShownSprite.enabled = true;
            ShownSprite.gameObject.layer = LayerMask.NameToLayer("Inventory");
            ShownSprite.sortingLayerName = "OnCursorItem";
        }
        else {
            SpriteToHide.gameObject.layer = LayerMask.NameToLayer("Inventory");
            SpriteToHide.sortingLayerName = "OnCursorItem";
        }
        if( OnTakeEvent != null ) {
            OnTakeEvent.Invoke();
        }
    }
}
