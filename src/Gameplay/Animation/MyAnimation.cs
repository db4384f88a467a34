/*
 * Plays one simple motion on its transform: a constant spin, a ping-pong rotation, an eased move
 * to EndPosition, an eased rotation to an angle, or an eased rotation by an amount. Update checks
 * the modes in that priority order, and the first enabled one wins. PlayAnimation starts a run and
 * captures the start angle for the rotation modes. The eased modes advance a normalized _time by
 * deltaTime / Duration through SmoothStep and fire OnCompleteAction when it reaches 1.
 * DependedTransform objects copy the rotation of the rotating modes.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Animation
{
    public class MyAnimation : MonoBehaviour
    {
        public bool Translate = true;
        
        public Vector2 EndPosition;
        public float Z;
        public bool Rotate = false;
        /// <summary>
        /// Rotate eases to the angle Z; RotateBy adds Z to the start angle.
        /// </summary>
        public bool RotateBy = false;
        public float Duration = 1;

        [Tooltip("Work only with ConstantRotate")]
        public bool IsTimeScaled = true;

        public Transform[] DependedTransform;

        [Tooltip("Rotate by Z, per second")]
        public bool ConstantRotate = false;
        [Tooltip("Swap start/end position on finish, for 'Translate' option")]
        public bool IsLift = false;
        [Tooltip("Loop rotation from 0 to Z")]
        public bool PingPongRotation = false;

        public UnityEvent OnCompleteAction;

        private Vector2 _startPosition;
        private float _startRotation;
        private bool _isAnimating = false;
        /// <summary>
        /// Set by PlayAnimation; with ConstantRotate and a positive Duration, it stops the run at
        /// once.
        /// </summary>
        private bool _instancyFlag = false;
        private float _time;

        private void Start()
        {
            // The translate start is captured once here; FlipTranslatePosition updates it
            // afterwards.
            _startPosition = transform.localPosition;
        }

        private void Update()
        {
            if (!_isAnimating)
                return;

            if (ConstantRotate)
            {
                if (_instancyFlag && Duration > 0)
                {
                    _isAnimating = false;
                    return;
                }

                // Unscaled time is used only while the game is paused and IsTimeScaled is off; the
                // Duration counter below still uses scaled time.
                var time = Time.timeScale == 0 && !IsTimeScaled ? Time.unscaledDeltaTime : Time.deltaTime;

                transform.Rotate(0, 0, Z * time);
                if (DependedTransform != null && DependedTransform.Length > 0)
                {
                    foreach (var tr in DependedTransform)
                    {
                        if (tr != null)
                        {
                            tr.Rotate(0, 0, Z * time);
                        }
                    }
                }

                // A Duration of 0 or less spins until Stop is called.
                if (Duration > 0)
                {
                    _time += Time.deltaTime;
                    if (_time >= Duration)
                    {
                        _isAnimating = false;
                    }
                }
                return;
            }

            if (PingPongRotation)
            {
                // An absolute angle that rises one degree every Duration seconds up to Z, then
                // falls back: with Duration 1 and Z 30, each way takes 30 s. This mode never ends
                // by itself.
                transform.eulerAngles = new Vector3(0, 0, Mathf.PingPong(Time.time/Duration, Z));
                return;
            }

            if (!Translate && !Rotate && !RotateBy)
            {
                _isAnimating = false;
            }

            if (Translate)
            {
                // Only x and y are eased; z is kept.
                transform.localPosition = new Vector3(Mathf.SmoothStep(_startPosition.x, EndPosition.x, _time),
                    Mathf.SmoothStep(_startPosition.y, EndPosition.y, _time), transform.localPosition.z);
            }
            else if (Rotate)
            {
                var rotation = Quaternion.Euler(0f, 0f, Mathf.SmoothStep(_startRotation, Z, _time));
                transform.localRotation = rotation;
                if (DependedTransform != null && DependedTransform.Length > 0)
                {
                    foreach (var tr in DependedTransform)
                    {
                        if (tr != null)
                        {
                            tr.localRotation = rotation;
                        }
                    }
                }
            }
            else if (RotateBy)
            {
                // With a start of 90 and Z of 45, the rotation eases from 90 to 135.
                var rotation = Quaternion.Euler(0f, 0f, Mathf.SmoothStep(_startRotation, _startRotation + Z, _time));
                transform.localRotation = rotation;
                if (DependedTransform != null && DependedTransform.Length > 0)
                {
                    foreach (var tr in DependedTransform)
                    {
                        if (tr != null)
                        {
                            tr.localRotation = rotation;
                        }
                    }
                }
            }

            // The frame that applied time 1 completes; a step that would pass 1 stops at 1, so the
            // end value is always applied.
            if (_time >= 1f)
            {
                _isAnimating = false;
                OnCompleteAction?.Invoke();
                // With IsLift, the next PlayAnimation after a move goes back the other way, and so
                // on.
                if (Translate && IsLift)
                {
                    FlipTranslatePosition();
                }
            }
            else
            {
                // For example, Duration 2 at 60 fps adds about 0.0083 per frame.
                _time = Mathf.Clamp01(_time + Time.deltaTime / Duration);
            }
        }

        public void ResetTranslatePosition()
        {
            transform.localPosition = _startPosition;
        }

        /// <summary>
        /// Sets world eulerAngles to zero, not the local rotation, and rewinds _time.
        /// </summary>
        public void ResetRotation()
        {
            Stop();
            
            transform.eulerAngles = Vector3.zero;
            _time = 0;
        }

        /// <summary>
        /// Ignored while a run is active. instancyFlag sets _time to 1, so the first Update applies
        /// the end value and completes in one frame.
        /// </summary>
        public void PlayAnimation(bool instancyFlag = false)
        {
            if (_isAnimating)
                return;

            _time = instancyFlag ? 1 : 0;
            _instancyFlag = instancyFlag;
            
            if (RotateBy || Rotate)
            {
                // eulerAngles.z lies in 0 to 360 and is rounded to whole degrees, so 89.99 becomes
                // 90.
                _startRotation = Mathf.Round(transform.localRotation.eulerAngles.z); 
            }

            _isAnimating = true;
        }

        /// <summary>
        /// Ignored while animating or when RotateBy is off.
        /// </summary>
        public void RotateByValue(float eulerAngleZ)
        {
            if (_isAnimating)
                return;

            if (RotateBy)
            {
                Z = eulerAngleZ;
                PlayAnimation();
            }
        }
        
        /// <summary>
        /// Ignored while animating or when Rotate is off.
        /// </summary>
        public void RotateToValue(float eulerAngleZ)
        {
            if (_isAnimating)
                return;

            if (Rotate)
            {
                Z = eulerAngleZ;
                _startRotation = Mathf.Round(transform.localRotation.eulerAngles.z);
                PlayAnimation();
            }
        }

        public void Stop()
        {
            _isAnimating = false;
        }
        
        /// <summary>
        /// Swaps the ends: the old start becomes the target, and the position just reached becomes
        /// the new start.
        /// </summary>
        private void FlipTranslatePosition()
        {
            EndPosition = _startPosition;
            _startPosition = transform.localPosition;
        }
    }
}
