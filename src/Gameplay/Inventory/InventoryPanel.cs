/*
 * Slides the inventory panel down out of view and back up along y. Start records the raised height
 * _from and a lowered target 1.35 below it. While unlocked, the panel waits 2 after the mouse
 * leaves and then sinks over _duration, and it rises over half that when the mouse enters;
 * clicking toggles the lock, and a locked panel that is down is brought back up. GoingDown and
 * GoingUp let other code lower it even while locked, during which Update only continues the
 * descent. Each move is timed from _startTime, so changing direction restarts the timing.
 */
using System.Collections;
using UnityEngine;

namespace Gameplay.Inventory
{
    public class InventoryPanel : InventoryPanelBase
    {
        public Transform Panel;
        public Gameplay.Button.Button ScrollRightButton;
        public Gameplay.Button.Button ScrollLeftButton;

        private float _from;
        private float _to;

        private float _startTime;
        private readonly float _deltaY = 1.35f;
        private readonly float _duration = 2;
        private readonly float _waitingTime = 2;

        private bool _isLocked = true;
        private bool _isUp = true;
        private bool _isMovingDown;
        private bool _isMovingUp;
        private bool _isWaiting;
        private readonly float _itemHintY = -4.57f;

        // Controls to scroll them from another place
        private bool _isOuterControl;

        private void Start()
        {
            _from = Panel.position.y;
            _to = Panel.position.y - _deltaY;
        }

        private void Update()
        {
            // Under outer control only a descent is continued; hover and lock handling are
            // suspended until GoingUp.
            if (_isOuterControl)
            {
                if (_isMovingDown)
                {
                    HideInventory();
                }

                return;
            }

            if (!_isLocked)
            {
                if (_isMovingDown)
                {
                    HideInventory();
                }
                else if (_isMovingUp)
                {
                    ShowInventory();
                }
                else if (_isUp && !IsMouseOver && !_isWaiting)
                {
                    StartCoroutine(WaitBeforeMove(_waitingTime));
                }
            }
            else if (!_isUp)
            {
                ShowInventory();
            }
        }

        public void OnMouseEnter()
        {
            base.OnMouseEnter();
            if (_isLocked || _isUp || _isMovingUp) return;
            _startTime = Time.time;
            _isMovingUp = true;
            _isMovingDown = false;
            // The rise starts from wherever a partial descent stopped, since ShowInventory moves
            // from _to to _from.
            _to = Panel.position.y;
        }

        private void ShowInventory()
        {
            MoveInventory(_to, _from, _startTime, _duration / 2);

            var position = Panel.position;
            // Mathf.SmoothStep clamps its step to 1, so once the duration has passed y equals the
            // target exactly and this equality test succeeds.
            if (position.y.CompareTo(_from) != 0) return;
            
            // Restores the lowered target that the next descent will use.
            _to = Panel.position.y - _deltaY;
            _isMovingUp = false;
            _isUp = true;
        }

        private void HideInventory()
        {
            MoveInventory(_from, _to, _startTime, _duration);
            
            if (Panel.position.y.CompareTo(_to) != 0) return;
            
            _isMovingDown = false;
            _isUp = false;
        }

        private void MoveInventory(float from, float to, float startTime, float duration)
        {
            var timeStep = (Time.time - startTime) / duration;
            Panel.position = new Vector3(Panel.position.x, Mathf.SmoothStep(from, to, timeStep), Panel.position.z);
        }

        private IEnumerator WaitBeforeMove(float t)
        {
            _isWaiting = true;
            yield return new WaitForSeconds(t);
            if (!_isLocked && !IsMouseOver)
            {
                _startTime = Time.time;
                _isMovingDown = true;
                _isUp = false;
            }

            _isWaiting = false;
        }

        public void OnClick()
        {
            _isLocked = !_isLocked;
            // After toggling, only the case locked-and-down starts a rise; unlocking leaves the
            // auto-hide logic in Update to act.
            if (!_isLocked || _isUp) return;
            _startTime = Time.time;
            _isMovingUp = true;
            _isMovingDown = false;
            _to = Panel.position.y;
        }

        /// <summary>
        /// When the panel is down in unlocked mode, the first OnClick locks it and starts the rise,
        /// and the delayed second OnClick unlocks it again so it can hide later. The returned flag
        /// is read before the rise finishes, paired with the fixed hint height.
        /// </summary>
        public (bool, float) PickUp()
        {
            if (!_isUp)
            {
                OnClick();
                StartCoroutine(Utils.DelayedAction(1, OnClick));
            }

            return (_isUp, _itemHintY);
        }

        public void GoingDown()
        {
            if (!_isLocked) return;
            _isOuterControl = true;
            _startTime = Time.time;
            _isMovingDown = true;
            _isMovingUp = false;
            // Each call lowers the target a further 0.25 below the current one.
            _to += -0.25f;
        }

        public void GoingUp()
        {
            _isOuterControl = false;
            if (!_isLocked) return;
            _startTime = Time.time;
            // Marking the panel as down while locked makes Update's locked branch call
            // ShowInventory and bring it back up.
            _isUp = false;
            _isMovingUp = false;
            _isMovingDown = false;
        }
    }
}
