/*
 * Invokes a MyEvent when its SaveKey conditions hold, with an optional delay. It can start from
 * Awake, from Start, from the StateСhange broadcast, from a chosen named event via
 * InvokeByTrigger, or from InvokeEvent. Every delayed path runs Wait, which passes false to the
 * event. The Awake key check and InvokeEvent(true) pass true and skip the delay. _started stops a
 * met condition from starting a second wait, and _time with _finished lets OnEnable resume a delay
 * that disabling cut off.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Logic
{
    public class State : MonoBehaviour
    {
        public bool InvokeOnAwake;

        [Tooltip("All other condition are ignored")]
        public bool InvokeOnStart;

        public float TimeBeforeInvoke;

        [Tooltip("Conditions key to check before invoke")]
        public SaveKey[] KeyList;
        public MyEventType TriggeredEventType;
        public MyEvent UnityEvent;
        public bool once;

        /// <summary>
        /// This is true only during Awake's key check, so keys already set at load invoke at once
        /// with true instead of going through the delay.
        /// </summary>
        private bool _instancyFlag;
        /// <summary>
        /// Set when a wait starts or a condition is met; after that, StateСhange ignores
        /// broadcasts.
        /// </summary>
        private bool _started;
        private bool _finished;
        /// <summary>
        /// Delay time already elapsed, kept across disabling so a resumed wait continues; it is
        /// reset to zero after the event fires.
        /// </summary>
        private float _time;
        /// <summary>
        /// Passing true invokes at once and leaves _started unchanged; the default waits
        /// TimeBeforeInvoke and marks the state started.
        /// </summary>
        public void InvokeEvent(bool instancyFlag = false)
        {
            if (instancyFlag)
            {
                UnityEvent.Invoke(true);
            }
            else
            {
                _started = true;
                StartCoroutine(Wait(TimeBeforeInvoke));
            }
        }

        private void Awake()
        {
            if (InvokeOnStart)
            {
                return;
            }

            // Both this wait and the key check below can run; the _started set here makes
            // StateСhange return early, so only the wait fires.
            if (InvokeOnAwake)
            {
                _started = true;
                StartCoroutine(Wait(TimeBeforeInvoke));
            }

            if (KeyList.Length == 0)
            {
                return;
            }

            _instancyFlag = true;
            StateСhange();
            // The flag is cleared right away, so later broadcasts take the delayed path.
            _instancyFlag = false;
        }

        private void Start()
        {
            if (InvokeOnStart)
            {
                _started = true;
                StartCoroutine(Wait(TimeBeforeInvoke));
            }
        }

        private void OnEnable()
        {
            // Resumes a delay cut off by disabling, or takes over the one Awake started, so one wait
            // runs; _time keeps the time already elapsed.
            if (TimeBeforeInvoke > 0 && _started && !_finished)
            {
                // StopAllCoroutines also stops a pending WaitAndSet started by SetKey.
                StopAllCoroutines();
                StartCoroutine(Wait(TimeBeforeInvoke));
            }

            if (KeyList.Length != 0)
            {
                EventManager.StartListening(MyEventType.StateСhange.ToString(), StateСhange);
            }

            // When TriggeredEventType is StateСhange, no extra listener is added, because key
            // changes already reach StateСhange above.
            if (!TriggeredEventType.Equals(MyEventType.StateСhange))
            {
                EventManager.StartListening(TriggeredEventType.ToString(), InvokeByTrigger);
            }
        }

        private void OnDisable()
        {
            if (KeyList.Length != 0)
            {
                EventManager.StopListening(MyEventType.StateСhange.ToString(), StateСhange);
            }
            if (!TriggeredEventType.Equals(MyEventType.StateСhange))
            {
                EventManager.StopListening(TriggeredEventType.ToString(), InvokeByTrigger);
            }
        }

        private void StateСhange()
        {
            if (KeyList.Length == 0)
            {
                return;
            }

            // A state that has begun, or a once state whose condition was already met, ignores
            // further broadcasts.
            if (_started)
            {
                return;
            }

            var flag = true;
            // Every key must read true. For example, with keys A and B, setting only A leaves flag
            // false and nothing happens.
            foreach (var key in KeyList)
            {
                if (!Utils.GetBool(key.ToString()))
                {
                    flag = false;
                }
            }

            if (flag)
            {
                if (_instancyFlag)
                {
                    UnityEvent.Invoke(true);
                }
                else
                {
                    _started = true;
                    StartCoroutine(Wait(TimeBeforeInvoke));
                }

                if (once)
                {
                    _started = true;
                    // Calling OnDisable directly removes both listeners while the component stays
                    // enabled; they come back only if OnEnable runs again.
                    OnDisable();
                }
            }
        }

        private void InvokeByTrigger()
        {
            // Unlike StateСhange, this does not check _started, so each trigger can start another
            // wait.
            if (KeyList.Length != 0)
            {
                var flag = true;
                foreach (var key in KeyList)
                {
                    if (!Utils.GetBool(key.ToString()))
                    {
                        flag = false;
                    }
                }

                if (flag)
                {
                    _started = true;
                    StartCoroutine(Wait(TimeBeforeInvoke));
                }
            }
            else
            {
                _started = true;
                StartCoroutine(Wait(TimeBeforeInvoke));
            }
        }

        private IEnumerator Wait(float t)
        {
            // With t zero or less there is no yield, so the event fires inside the StartCoroutine
            // call.
            if (t > 0) {
                while (_time < t)
                {
                    // Example: t = 2 at 60 frames per second takes about 120 frames. Progress is
                    // kept in _time rather than a local, so a restarted Wait continues from it.
                    _time += Time.deltaTime;
                    yield return null;
                }
            }

            UnityEvent.Invoke(false);
            _time = 0;
            // _finished stops OnEnable from restarting a wait that has already fired.
            _finished = true;
        }

        /// <summary>
        /// Waits the same delay in scaled time, then marks the first key true; KeyList must have at
        /// least one entry.
        /// </summary>
        public void SetKey()
        {
            StartCoroutine(WaitAndSet(TimeBeforeInvoke));
        }

        private IEnumerator WaitAndSet(float t)
        {
            yield return new WaitForSeconds(t);
            Utils.SetBool(KeyList[0].ToString(), true);
        }
    }
}
