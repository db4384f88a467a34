/*
 * Drives a 2D orthographic camera: it fits the orthographic size to the screen aspect, glides to a
 * chosen location transform, and plays a scripted pull-back overview when a scene opens. Start
 * picks the resting position from Utils.LocationNo and, after 0.1 s, calls MoveAndZoom.
 * MoveAndZoom chains delayed coroutines that fade, jump to a per-scene overview framing,
 * optionally pan, and then return to the resting position and size. While the sequence runs it
 * sets _lockCameraSize, so Update's aspect-driven resizing cannot fight the zoom. MoveTo only sets
 * a target; Update performs the SmoothDamp glide and lifts the input blockers once the glide has
 * run long enough.
 */
using Gameplay.Inventory;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Gameplay.Animation
{
    [RequireComponent(typeof(Camera))]
    public class CameraNavigation : MonoBehaviour
    {
        /// <summary>
        /// Switched off, along with the inventory block, once a MoveTo glide has run long enough.
        /// </summary>
        public BoxCollider2D Block;
        /// <summary>
        /// Shown for the whole MoveAndZoom sequence and hidden at its end.
        /// </summary>
        public GameObject mainBlock;

        public UnityEvent onCompleteZoomEvent = null;

        /// <summary>
        /// Indexed by Utils.LocationNo - 1 to find the camera's resting position.
        /// </summary>
        public Transform[] locationsTransforms;

        private float _smoothTime = 1f;
        /// <summary>
        /// _time grows by deltaTime / _duration, so Update's 1.5 threshold is reached after 1.5 *
        /// 1.5 = 2.25 seconds of gliding.
        /// </summary>
        private float _duration = 1.5f;

        private float _time = 0;
        private Transform _locationToGo = null;

        private Vector2 _cameraPositionLast = Vector2.zero;
        private Vector2 _cameraPosition = Vector2.zero;
        private bool _isMoving = false;
        private bool _blockDisable = false;

        /// <summary>
        /// SmoothDamp's running velocity, carried between frames; MoveTo does not reset it, so a
        /// new glide starts with the current speed.
        /// </summary>
        private Vector2 _velocity = Vector2.zero;
        private Camera _camera = null;

        /// <summary>
        /// _startPosition is the resting point the intro returns to; _endPosition is the pan
        /// target, set by DefineCameraZoomSize for scenes 2 to 4 only.
        /// </summary>
        private Vector3 _startPosition;
        private Vector3 _endPosition;

        /// <summary>
        /// Resting orthographic size: 5.4 on wide screens, a per-scene value on low aspects.
        /// </summary>
        private float _cameraSize = 5.4f;

        /// <summary>
        /// These record which aspect branch was applied last, so the size is reset once per change
        /// rather than every frame.
        /// </summary>
        private bool _lowAspectInit;
        private bool _highAspectInit;
        private bool _lockCameraSize;

        private void Start()
        {
            _camera = GetComponent<Camera>();

            // LocationNo is treated as one-based; a number past the end of the array keeps the
            // camera's current position. z comes from the camera, so the camera never moves along
            // its view axis.
            var tempLocNo = Utils.LocationNo - 1;
            if (tempLocNo < locationsTransforms.Length)
            {
                _startPosition = locationsTransforms[tempLocNo].position;
                _startPosition = new Vector3(_startPosition.x, _startPosition.y, _camera.transform.position.z);
            }
            else
            {
                _startPosition = _camera.transform.position;
            }

            // Aspects wider than 1.78 are clamped to 16:9, about 1.778.
            if (_camera.aspect > 1.78f)
            {
                _camera.aspect = 16f / 9f;
            }

            // 1.34 separates 4:3-like screens (1.333) from wider ones.
            if (_camera.aspect <= 1.34)
            {
                DefineCameraSize4LowAspect();
                _camera.orthographicSize = _cameraSize;

                _lowAspectInit = true;
            }
            else
            {
                _highAspectInit = true;
            }

            // In Scene 1 the intro zoom plays only once the saved movie flag is set; every other
            // scene plays it 0.1 s after Start.
            if (SceneManager.GetActiveScene().name == "Scene 1 - Ann's House")
            {
                if (Utils.GetBool(SaveKey.S1L1Key04MovieIsDone.ToString()))
                {
                    StartCoroutine(Utils.DelayedAction(0.1f, () => { MoveAndZoom(true); }));
                }
            }
            else
            {
                StartCoroutine(Utils.DelayedAction(0.1f, () => { MoveAndZoom(true); }));
            }
        }

        private void Update()
        {
            // Re-applies the size when the aspect crosses 1.34 at runtime, for example on a window
            // resize; skipped while MoveAndZoom holds the lock.
            if (_camera.aspect <= 1.34 && !_lowAspectInit && !_lockCameraSize)
            {
                DefineCameraSize4LowAspect();
                _camera.orthographicSize = _cameraSize;

                _lowAspectInit = true;
                _highAspectInit = false;
            }
            else if (_camera.aspect > 1.34 && !_highAspectInit && !_lockCameraSize)
            {
                _cameraSize = 5.4f;
                _camera.orthographicSize = _cameraSize;

                _highAspectInit = true;
                _lowAspectInit = false;
            }

            if (_isMoving)
            {
                _time += Time.deltaTime / _duration;

                var position = transform.position;

                // Smooth time is 1 s and maximum speed 100 units per second.
                _cameraPosition = Vector2.SmoothDamp(position, _locationToGo.position, ref _velocity, _smoothTime, 100f, Time.deltaTime);
                position = new Vector3(_cameraPosition.x, _cameraPosition.y, position.z);
                transform.position = position;

                // Runs once per MoveTo, because _blockDisable is cleared only there.
                if (_time >= 1.5f && !_blockDisable)
                {
                    Block.enabled = false;
                    _blockDisable = true;
                
                    GameManager.Inventory.inventoryBlock.SetActive(false);
                }

                // Arrival compares coordinates rounded to hundredths: a target x of 3.456 and a
                // camera x of 3.459 both round to 346, so the glide ends before SmoothDamp fully
                // converges.
                if (Mathf.Approximately(Mathf.Round(_locationToGo.position.x * 100), Mathf.Round(transform.position.x * 100)) &&
                    Mathf.Approximately(Mathf.Round(_locationToGo.position.y * 100), Mathf.Round(transform.position.y * 100)))
                {
                    _isMoving = false;
                }
            }
        }

        /// <summary>
        /// locationToGo's position is read every frame until arrival, so the transform must stay
        /// alive while moving.
        /// </summary>
        public void MoveTo(Transform locationToGo)
        {
            _locationToGo = locationToGo;
            _time = 0;
            _isMoving = true;
            _blockDisable = false;
        }

        public bool IsMoving()
        {
            return _isMoving;
        }

        /// <summary>
        /// Returns the resting size the intro zooms back to, not the camera's current
        /// orthographicSize.
        /// </summary>
        public float GetCameraSize()
        {
            return _cameraSize;
        }

        /// <summary>
        /// With the default 3 s delay: dark at 0, overview framing at 0.5 s, move and resize back
        /// over 3 to 6 s, fade to dark at 6 s, controls restored and onCompleteZoomEvent at 6.5 s.
        /// Scenes 2 to 4 add a pan from 0.6 s to 4.9 s and push the return to 5 s, so they end at
        /// 8.5 s. onLoadFlag chooses an instant blackout instead of a fade.
        /// </summary>
        public void MoveAndZoom(bool onLoadFlag)
        {
            if (onLoadFlag)
            {
                GameManager.InstantDark();
            }
            else
            {
                GameManager.GoingDark(true);
            }
            _lockCameraSize = true;

            mainBlock.SetActive(true);

            float delay = 3f;

            StartCoroutine(Utils.DelayedAction(.5f, () =>
            {
                // Runs at 0.5 s, before the 0.6 s pan below reads _endPosition, so the pan target
                // is already set.
                DefineCameraZoomSize();
                GameManager.Inventory.inventoryCamera.enabled = false;

                GameManager.GoingDark(false);
            }));

            if (SceneManager.GetActiveScene().name == "Scene 2 - Misty Moor" ||
                SceneManager.GetActiveScene().name == "Scene 3 - Mountain of Secrets" ||
                SceneManager.GetActiveScene().name == "Scene 4 - Castle")
            {
                delay = 5f;
                StartCoroutine(Utils.DelayedAction(.6f, () =>
                {
                    StartCoroutine(Utils.MoveFromTo(transform.position, _endPosition, transform, 4.3f));
                }));
            }

            StartCoroutine(Utils.DelayedAction(delay, () =>
            {
                // Returns from wherever the pan stopped, moving to the resting position and size
                // together.
                StartCoroutine(Utils.MoveFromTo(transform.position, _startPosition, transform, 3f));
                StartCoroutine(Utils.CameraSizeTo(_camera, _cameraSize, 3f));

                StartCoroutine(Utils.DelayedAction(3f, () =>
                {    
                    GameManager.GoingDark(true);
                    
                    StartCoroutine(Utils.DelayedAction(.5f, () =>
                    {
                        GameManager.Inventory.inventoryCamera.enabled = true;
                        // Unlocked only after the zoom back ends, so Update's aspect check can
                        // resize again.
                        _lockCameraSize = false;
                        
                        mainBlock.SetActive(false);

                        onCompleteZoomEvent?.Invoke();

                        GameManager.GoingDark(false);
                    }));
                }));
            }));
        }

        /// <summary>
        /// Scenes not listed here leave _cameraSize unchanged.
        /// </summary>
        private void DefineCameraSize4LowAspect()
        {
            if (SceneManager.GetActiveScene().name == "Scene 1 - Ann's House")
            {
                _cameraSize = 5.8f;
            }

            if (SceneManager.GetActiveScene().name == "Scene 2 - Misty Moor")
            {
                _cameraSize = 5.4f;
            }

            if (SceneManager.GetActiveScene().name == "Scene 3 - Mountain of Secrets")
            {
                _cameraSize = 5.9f;
            }

            if (SceneManager.GetActiveScene().name == "Scene 4 - Castle")
            {
                _cameraSize = 7f;
            }

            if (SceneManager.GetActiveScene().name == "Scene 5 - Great Tree")
            {
                _cameraSize = 5.9f;
            }
        }

        /// <summary>
        /// Places the camera at each scene's overview framing while the screen is dark, with
        /// different values for low and wide aspects. For scenes 2 to 4, _endPosition mirrors the
        /// start across y = 0, for example 13.75 to -13.75, so the pan sweeps the whole level.
        /// Scenes 1 and 5 set no pan target. z is kept from _startPosition.
        /// </summary>
        private void DefineCameraZoomSize()
        {
            if (SceneManager.GetActiveScene().name == "Scene 1 - Ann's House")
            {
                transform.position = new Vector3(0f, 0f, _startPosition.z);
                _camera.orthographicSize = 16.8f;
            }

            if (SceneManager.GetActiveScene().name == "Scene 2 - Misty Moor")
            {
                if (_lowAspectInit)
                {
                    transform.position = new Vector3(0f, 10f, _startPosition.z);
                    _endPosition = new Vector3(0f, -10f, _startPosition.z);
                    _camera.orthographicSize = 15f;
                }
                else
                {
                    transform.position = new Vector3(0f, 13.75f, _startPosition.z);
                    _endPosition = new Vector3(0f, -13.75f, _startPosition.z);
                    _camera.orthographicSize = 11.28f;
                }
            }

            if (SceneManager.GetActiveScene().name == "Scene 3 - Mountain of Secrets" ||
                SceneManager.GetActiveScene().name == "Scene 4 - Castle")
            {
                if (_lowAspectInit)
                {
                    transform.position = new Vector3(0f, 15.4f, _startPosition.z);
                    _endPosition = new Vector3(0f, -15.4f, _startPosition.z);
                    _camera.orthographicSize = 15.3f;
                }
                else
                {
                    transform.position = new Vector3(0f, 19.2f, _startPosition.z);
                    _endPosition = new Vector3(0f, -19.2f, _startPosition.z);
                    _camera.orthographicSize = 11.5f;
                }
            }

            if (SceneManager.GetActiveScene().name == "Scene 5 - Great Tree")
            {
                if (_lowAspectInit)
                {
                    transform.position = new Vector3(0f, 0f, _startPosition.z);
                    _camera.orthographicSize = 20.4f;
                }
                else
                {
                    transform.position = new Vector3(0f, 2.87f, _startPosition.z);
                    _camera.orthographicSize = 17.28f;
                }
            }
        }
    }
}
