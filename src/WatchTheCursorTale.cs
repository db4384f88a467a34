/*
 * Nudges a bone toward the cursor like the other cursor watcher, but uses a factor of 0.13, swaps
 * x and y, and mirrors the cursor's x. ChangeAnimationMode puts the Spine bone into Override mode
 * so that the position set here drives it.
 */
using Spine.Unity;
using UnityEngine;

public class WatchTheCursorTale : MonoBehaviour {

    Vector3 _startPosition;

	void Awake () {
        var pos = transform.localPosition;
        // The start is stored with x and y swapped; Update swaps them back, so the result lines up
        // with the original axes.
        _startPosition = new Vector3( pos.y, pos.x, pos.z );
    }

    void Update () {
        var cursorPoint = (Vector2)GameManager.Inventory.GetComponent<Camera>().ScreenToWorldPoint( Input.mousePosition );

        Vector3 norm = Vector2.Lerp( _startPosition, new Vector2(-cursorPoint.x, cursorPoint.y).normalized, 0.13f );

        // Swaps the blended x and y back before assigning them, and keeps the start z.
        transform.localPosition = new Vector3 (norm.y, norm.x, _startPosition.z);
    }

    public void ChangeAnimationMode() {
        GetComponent<SkeletonUtilityBone>().mode = SkeletonUtilityBone.Mode.Override;
    }
}
