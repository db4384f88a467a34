/*
 * Mirrors one saved boolean into two MyEvents: TrueEvent while the key is true, FalseEvent while
 * it is false. Start and a profile change apply the current value at once, passing true. A
 * StateСhange broadcast applies it passing false, at most once per side until the next reapply.
 * DirectFire sets the key and applies it right away.
 */
using UnityEngine;

namespace Gameplay.Logic
{
    public class StateBool : MonoBehaviour
    {
        public SaveKey Key;
        public MyEvent TrueEvent;
        public MyEvent FalseEvent;

        /// <summary>
        /// The two done flags are separate, so after TrueEvent has fired, a key that turns false
        /// can still fire FalseEvent once.
        /// </summary>
        private bool _trueEventDone;
        private bool _falseEventDone;

        private void Start()
        {
            StateСhangeInstant();
        }

        private void OnEnable()
        {
            EventManager.StartListening(MyEventType.ProfileChange.ToString(), StateСhangeInstant);
            EventManager.StartListening(MyEventType.StateСhange.ToString(), StateСhange);
        }

        private void OnDisable()
        {
            EventManager.StopListening(MyEventType.ProfileChange.ToString(), StateСhangeInstant);
            EventManager.StopListening(MyEventType.StateСhange.ToString(), StateСhange);
        }

        public void DirectFire()
        {
            // Null is never written.
            if (Key == SaveKey.Null)
            {
                return;
            }
            Utils.SetBool(Key.ToString(), true);
            // Called directly so this object reacts even if no broadcast follows.
            StateСhange();
        }

        private void StateСhange()
        {
            if (Utils.GetBool(Key.ToString()))
            {
                if (_trueEventDone)
                {
                    return;
                }
                TrueEvent.Invoke(false);
                _trueEventDone = true;
                return;
            }
            
            if (_falseEventDone)
            {
                return;
            }
            FalseEvent.Invoke(false);
            _falseEventDone = true;
        }

        private void StateСhangeInstant()
        {
            // Both flags are cleared, then the side applied here is marked done, so a later
            // broadcast can fire only the other side.
            _trueEventDone = false;
            _falseEventDone = false;
            if (Utils.GetBool(Key.ToString()))
            {
                TrueEvent.Invoke(true);
                _trueEventDone = true;
                return;
            }
            FalseEvent.Invoke(true);
            _falseEventDone = true;
        }

    }
}
