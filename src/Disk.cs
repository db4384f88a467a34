/*
 * Tracks a disk's slot number on a circular track of slots 1..mod and whether it is at its target
 * slot. It records its starting local transform and slot in Start so that Reset can restore them.
 * Skip only places the transform at the win pose.
 */
using UnityEngine;

public class Disk : MonoBehaviour {

    [SerializeField]
    Vector3 winPosition;

    [SerializeField]
    int startPositionId;

    [SerializeField]
    int targetPositionId;

    /// <summary>
    /// Slot ids run from 1 to mod; ChangePosition never leaves the value at 0 or above mod.
    /// </summary>
    int currentPositionId;

    Vector3 startPosition;
    Quaternion startRotation;

    public bool isTaken;

    void Start()
    {
        startPosition = transform.localPosition;
        startRotation = transform.localRotation;
        currentPositionId = startPositionId;
    }

    public bool CheckWinPosition()
    {
        // A disk that is currently taken never counts as being in its winning slot.
        return currentPositionId == targetPositionId && !isTaken;
    }

    public bool CheckPosition( int id )
    {
        return currentPositionId == id;
    }

    public void SetPositionId( int id )
    {
        currentPositionId = id;
    }

    public void Reset( Transform parent )
    {
        // The disk is reparented first, because the restored local position and rotation are
        // relative to the new parent.
        transform.SetParent( parent );
        transform.localPosition = startPosition;
        transform.localRotation = startRotation;
        currentPositionId = startPositionId;
        isTaken = false;
    }

    public void ChangePosition( bool direction, int mod )
    {
        // A taken disk ignores rotation of the track.
        if( isTaken ) {
            return;
        }

        currentPositionId += (direction ? 1 : -1);

        // Wraps around: with mod 4, moving forward from 4 gives 5 and becomes 1; moving back from
        // 1 gives 0 and becomes 4.
        if( currentPositionId > mod ) {
            currentPositionId = 1;
        }

        if( currentPositionId == 0 ) {
            currentPositionId = mod;
        }
    }

    public void Skip()
    {
        // Moves only the visual transform; currentPositionId and isTaken stay as they are.
        transform.localPosition = winPosition;
        transform.localRotation = Quaternion.identity;
    }
}
