/*
 * Keeps a per-frame idle timer that raises InActiveEvent after more than 60 seconds without a left
 * mouse button release. Stop raises StopEvent only while IsInProgress, and SetTextBackSize scales
 * a text background.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Logic
{
    public class TaskManager : MonoBehaviour
    {
        public UnityEvent StopEvent;
        public UnityEvent InActiveEvent;
        public bool IsInProgress { get; set; }
        public GameObject TextBackground;
        public SpriteRenderer[] useItemPics;

        private float _inActiveTime;

        private void Update()
        {
            if (Input.GetMouseButtonUp(0))
            {
                _inActiveTime = 0;
            }

            if (_inActiveTime > 60)
            {
                InActiveEvent.Invoke();
                // The timer restarts after firing, so with no input InActiveEvent repeats about
                // every 60 seconds.
                _inActiveTime = 0;
            }

            _inActiveTime += Time.deltaTime;
        }

        public void Stop()
        {
            if (IsInProgress)
            {
                StopEvent.Invoke();
            }
        }

        public void SetTextBackSize(TextMesh textMesh)
        {
            Vector2 size = textMesh.GetComponent<Renderer>().bounds.size;
            // Example: text bounds of 2 by 0.5 world units give a scale of 0.8 by 1.25.
            TextBackground.transform.localScale = new Vector3(size.x * 0.4f, size.y * 2.5f, 1);
        }
    }
}
