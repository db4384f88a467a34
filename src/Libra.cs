/*
 * Records the local position and rotation in Start and restores them in ResetTransform, so
 * ResetTransform depends on Start having run.
 */
using UnityEngine;

public class Libra : MonoBehaviour
{
    Vector3 startPosition;
    Quaternion startRotation;

	void Start () {
        startPosition = transform.localPosition;
        startRotation = transform.localRotation;
    }

    public void ResetTransform()
    {
        transform.localPosition = startPosition;
        transform.localRotation = startRotation;
    }
}
