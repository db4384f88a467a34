/*
 * Plays the attached Animation's default or named clip after the configured delay using a
 * coroutine; Start caches the Animation, so Play needs Start to have run first.
 */
using UnityEngine;

public class AnimationController : MonoBehaviour {

    public float delay;
    Animation _animation;

    void Start()
    {
        if( _animation == null ) {
            _animation = GetComponent<Animation>();
        }
    }

    public void Play()
    {
        StartCoroutine( Utils.DelayedAction( delay, () => _animation.Play() ) );
    }

    public void Play( string animName )
    {
        StartCoroutine( Utils.DelayedAction( delay, () => _animation.Play( animName ) ) );
    }
}
