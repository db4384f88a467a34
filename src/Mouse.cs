/*
 * Switches a visual between two child objects, making one active and the other inactive. Reset
 * returns it to its start position and first state with no disk held.
 */
using UnityEngine;

public class Mouse : MonoBehaviour {

    [SerializeField]
    GameObject firstState;

    [SerializeField]
    GameObject secondState;

    public bool isEmpty = true;

    public Vector3 takingPosition;
    /// <summary>
    /// Public, but Start overwrites it with the current local position.
    /// </summary>
    public Vector3 startPosition;

    public Disk takenDisk;

    void Start()
    {
        startPosition = transform.localPosition;
    }

    public void Reset()
    {
        transform.localPosition = startPosition;
        EnableFirstState();
        isEmpty = true;
        // Clears the held disk and marks the object empty so it can take another.
        takenDisk = null;
    }

    public void EnableFirstState()
    {
        firstState.gameObject.SetActive( true );
        secondState.gameObject.SetActive( false );
    }

    public void EnableSecondState()
    {
        secondState.gameObject.SetActive( true );
        firstState.gameObject.SetActive( false );
    }
}
