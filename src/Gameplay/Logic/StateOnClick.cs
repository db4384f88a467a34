/*
 * Handles clicks on an object. Depending on IsOnMouseUp, it reacts to any mouse release or only to
 * a release over the same collider. It then sets StateKey, raises OnMouseUpEvent and plays a
 * sound. A GetItem on the object blocks clicks until it is ready to take, and Once limits it to
 * one successful click.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Logic
{
    public class StateOnClick : MonoBehaviour
    {
        public UnityEvent UnityEvent;
        public UnityEvent OnMouseUpEvent;
        public SaveKey StateKey;
        [Tooltip("Set to true if not as button logic needed")]
        public bool IsOnMouseUp;
        public bool Once;
        public ChapterOneSound sound;
        public ushort soundId;
        private bool _doneOnce;
        private GetItem _getItem;

        private void Start()
        {
            _getItem = GetComponent<GetItem>();
        }

        /// <summary>
        /// UnityEvent fires on every press, without the Once or GetItem checks.
        /// </summary>
        [System.Obsolete]
        private void OnMouseDown()
        {
            UnityEvent?.Invoke();
        }

        private void OnMouseUp()
        {
            if (!IsOnMouseUp)
            {
                return;
            }
        
            Click();
        }

        public void OnMouseUpAsButton()
        {
            if (IsOnMouseUp)
            {
                return;
            }
            Click();
        }

        private void Click()
        {
            if (Once && _doneOnce)
            {
                return;
            }
            if (_getItem != null && !_getItem.IsReadyToTake)
            {
                return;
            }
            if (StateKey != SaveKey.Null)
            {
                Utils.SetBool(StateKey.ToString(), true);
            }
            OnMouseUpEvent?.Invoke();
            // The sound is picked by adding soundId to the ChapterOneSound value, so it counts
            // forward from that enum member.
            GameManager.PlaySound(sound + soundId);
            // This is set only after the checks pass, so blocked clicks do not use up Once.
            _doneOnce = true;
        }
    }
}
