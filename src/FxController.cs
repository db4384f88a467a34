/*
 * Wraps the ParticleSystem on this object: it can move the effect to a target and play it, fit the
 * box shape to a renderer's bounds and play it, or switch emission off.
 */
using UnityEngine;

public class FxController : MonoBehaviour {

    ParticleSystem _particleSystem;

    void Awake()
    {
        if( _particleSystem == null ) {
            _particleSystem = GetComponent<ParticleSystem>();
        }
    }

    public void RelocateAndPlay( Transform position )
    {
        // Takes the target's x and y but keeps this object's own z, so the effect's depth is
        // preserved.
        gameObject.transform.position = new Vector3( position.position.x, position.position.y, gameObject.transform.position.z);
        _particleSystem.Play( true );
    }

    public void StopEmission()
    {
        if( _particleSystem != null ) {
            var emission = _particleSystem.emission;
            emission.enabled = false;
        }
    }

    public void SetShapeBox( Renderer rend )
    {
        var size = rend.bounds.size;

        // A renderer with zero width leaves the shape unchanged and does not start playback.
        if( size.x <= 0) {
            return;
        }

        var shape = _particleSystem.shape;
        // Sets the shape scale to the renderer's world-space width and height, flat in z.
        shape.scale = new Vector3( size.x, size.y, 0 );
        _particleSystem.Play( true );
    }
}
