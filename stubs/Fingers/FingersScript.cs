// Stand-in for the gesture library's FingersScript (namespace DigitalRubyShared): turns the
// engine stand-in's mouse (left button) into one touch for the gestures added to it.
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRubyShared
{
    /// <summary>
    /// Each frame: a press begins the touch, a held button that moved moves it, a release ends it.
    /// </summary>
    public class FingersScript : MonoBehaviour
    {
        private static FingersScript _instance;

        private readonly List<GestureRecognizer> _gestures = new List<GestureRecognizer>();
        private Vector3 _lastPosition;

        /// <summary>
        /// The one FingersScript; created on a new GameObject if none exists.
        /// </summary>
        public static FingersScript Instance
        {
            get
            {
                if (_instance == null) _instance = new GameObject("FingersScript").AddComponent<FingersScript>();
                return _instance;
            }
        }

        public void AddGesture(GestureRecognizer gesture)
        {
            if (!_gestures.Contains(gesture)) _gestures.Add(gesture);
        }

        private void Awake()
        {
            _instance = this;
        }

        private void Update()
        {
            var position = Input.mousePosition;
            var touch = new GestureTouch { X = position.x, Y = position.y };
            foreach (var gesture in new List<GestureRecognizer>(_gestures))
            {
                if (Input.GetMouseButtonDown(0)) gesture.TouchBegan(touch);
                else if (Input.GetMouseButtonUp(0)) gesture.TouchEnded(touch);
                else if (Input.GetMouseButton(0) && position != _lastPosition) gesture.TouchMoved(touch);
            }

            _lastPosition = position;
        }
    }
}
