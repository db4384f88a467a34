// Stand-in for the gesture library's recognizers (namespace DigitalRubyShared): pan and tap
// gestures fed the mouse as one touch by FingersScript, raising StateUpdated as their state changes.
using System.Collections.Generic;

namespace DigitalRubyShared
{
    public enum GestureRecognizerState
    {
        Possible,
        Began,
        Executing,
        Ended,
        Failed
    }

    public struct GestureTouch
    {
        public float X;
        public float Y;
    }

    public delegate void GestureRecognizerStateUpdatedDelegate(GestureRecognizer gesture);

    /// <summary>
    /// Tracks the touch and raises StateUpdated on each change. As a pan it begins on the press,
    /// executes on each move and ends on the release.
    /// </summary>
    public abstract class GestureRecognizer
    {
        public event GestureRecognizerStateUpdatedDelegate StateUpdated;

        public GestureRecognizerState State { get; private set; }
        public List<GestureTouch> CurrentTrackedTouches { get; } = new List<GestureTouch>();
        public int MaximumNumberOfTouchesToTrack { get; set; } = 1;
        public bool ClearTrackedTouchesOnEndOrFail { get; set; }

        /// <summary>
        /// The mouse is the only touch, so gestures never block each other: this does nothing.
        /// </summary>
        public void AllowSimultaneousExecution(GestureRecognizer other)
        {
        }

        internal virtual void TouchBegan(GestureTouch touch) => SetState(touch, GestureRecognizerState.Began);
        internal virtual void TouchMoved(GestureTouch touch) => SetState(touch, GestureRecognizerState.Executing);
        internal virtual void TouchEnded(GestureTouch touch) => SetState(touch, GestureRecognizerState.Ended);

        /// <summary>
        /// Tracks <paramref name="touch"/>, sets the state and raises StateUpdated. After Ended or
        /// Failed the gesture is Possible again, its touches cleared if ClearTrackedTouchesOnEndOrFail.
        /// </summary>
        protected void SetState(GestureTouch touch, GestureRecognizerState state)
        {
            CurrentTrackedTouches.Clear();
            CurrentTrackedTouches.Add(touch);
            State = state;
            StateUpdated?.Invoke(this);
            if (state != GestureRecognizerState.Ended && state != GestureRecognizerState.Failed) return;
            if (ClearTrackedTouchesOnEndOrFail) CurrentTrackedTouches.Clear();
            State = GestureRecognizerState.Possible;
        }
    }

    public class PanGestureRecognizer : GestureRecognizer
    {
    }

    /// <summary>
    /// On release: Ended within MoveThreshold pixels of the press, else Failed.
    /// </summary>
    public class TapGestureRecognizer : GestureRecognizer
    {
        private const float MoveThreshold = 10f;
        private GestureTouch _start;

        internal override void TouchBegan(GestureTouch touch) => _start = touch;

        internal override void TouchMoved(GestureTouch touch)
        {
        }

        internal override void TouchEnded(GestureTouch touch)
        {
            float dx = touch.X - _start.X, dy = touch.Y - _start.Y;
            var near = dx * dx + dy * dy <= MoveThreshold * MoveThreshold;
            SetState(touch, near ? GestureRecognizerState.Ended : GestureRecognizerState.Failed);
        }
    }
}
