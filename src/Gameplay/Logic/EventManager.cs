/*
 * Event hub keyed by strings: listeners register under a name, and TriggerEvent calls all of them.
 * The static Instance finds the scene's EventManager on first use and builds its dictionary there.
 * A name gets its UnityEvent the first time anyone listens to it, so triggering a name that nobody
 * has listened to does nothing. CheckAndTriggerEvent reports that case as false.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Logic
{
    public class EventManager : MonoBehaviour
    {
        /// <summary>
        /// This is created by Init, not where it is declared, so it exists only after Instance has
        /// found this component.
        /// </summary>
        private Dictionary<string, UnityEvent> _eventDictionary;

        private static EventManager _eventManager;

        private static EventManager Instance
        {
            get
            {
                // Unity's bool test also treats a destroyed component as missing, so a new search
                // runs after the cached manager is destroyed.
                if (!_eventManager)
                {
                    _eventManager = FindObjectOfType(typeof(EventManager)) as EventManager;

                    if (!_eventManager)
                    {
                        // In this case Instance returns null.
                        Debug.LogError("There needs to be one active EventManger script on a GameObject in your scene.");
                    }
                    else
                    {
                        _eventManager.Init();
                    }
                }

                return _eventManager;
            }
        }

        private void Init()
        {
            // The guard keeps an existing dictionary, and its listeners, if Init runs again.
            if (_eventDictionary == null)
            {
                _eventDictionary = new Dictionary<string, UnityEvent>();
            }
        }

        public static void StartListening(string eventName, UnityAction listener)
        {
            if (Instance._eventDictionary.TryGetValue(eventName, out var thisEvent))
            {
                thisEvent.AddListener(listener);
            }
            else
            {
                thisEvent = new UnityEvent();
                thisEvent.AddListener(listener);
                Instance._eventDictionary.Add(eventName, thisEvent);
            }
        }

        public static void StopListening(string eventName, UnityAction listener)
        {
            // This reads the cached field directly so that removal never starts a scene search; if
            // no manager was ever found, nothing is removed.
            if (_eventManager == null) return;
            if (Instance._eventDictionary.TryGetValue(eventName, out var thisEvent))
            {
                thisEvent.RemoveListener(listener);
            }
        }

        //Use this function to simply fire an event
        public static void TriggerEvent(string eventName)
        {
            if (Instance._eventDictionary.TryGetValue(eventName, out var thisEvent))
            {
                // Listeners run synchronously, inside this call.
                thisEvent.Invoke();
            }
        }

        //Use this function to fire an event safely while returning event with demands true/false 
        //(no sells mode for example)
        public static bool CheckAndTriggerEvent(string eventName)
        {
            if (Instance._eventDictionary.TryGetValue(eventName, out var thisEvent))
            {
                thisEvent.Invoke();
                // Entries are never removed, so true only means the name was registered at some
                // point, even if every listener has since been removed.
                return true;
            }

            return false;
        }
    }
}
