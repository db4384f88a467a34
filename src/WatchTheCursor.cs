/*
 * Each frame, sets the local position 2% of the way from the start position toward the unit
 * direction of the cursor's world point, keeping the start z. For example, a start of (0,0) and a
 * cursor at (10,0) give (0.02,0).
 */
using UnityEngine;

public class WatchTheCursor : MonoBehaviour {

    Vector3 _startPosition;

    void Start () {
        _startPosition = transform.localPosition;
    }

    void Update () {
        var cursorPoint = (Vector2)GameManager.Inventory.GetComponent<Camera>().ScreenToWorldPoint( Input.mousePosition );   
        Vector3 pos = Vector2.Lerp( _startPosition, cursorPoint.normalized, 0.02f );
        transform.localPosition = new Vector3( pos.x, pos.y, _startPosition.z );
    }
}
