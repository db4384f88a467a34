// Stand-in for the Spine runtime's Unity side (namespace Spine.Unity): the SkeletonAnimation
// component that plays its skeleton's animations each frame, the colour extensions and
// SkeletonUtilityBone. Nothing is drawn.
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>
    /// Holds a Skeleton from the start (the host adds its slots and durations there) and creates
    /// the AnimationState in Awake; Update advances it by the scaled frame time times timeScale.
    /// </summary>
    public class SkeletonAnimation : MonoBehaviour
    {
        public Skeleton skeleton = new Skeleton();
        public bool loop;
        public float timeScale = 1;

        private AnimationState _state;
        private string _animationName;

        public Skeleton Skeleton => skeleton;

        /// <summary>
        /// Null until Awake.
        /// </summary>
        public AnimationState AnimationState => _state;

        /// <summary>
        /// Track 0's current animation. Setting a new name plays it with <see cref="loop"/>; an
        /// empty name clears the track. Set before Awake, it starts in Awake.
        /// </summary>
        public string AnimationName
        {
            get
            {
                if (_state == null) return _animationName;
                return _state.GetCurrent(0)?.Animation.Name;
            }
            set
            {
                _animationName = value;
                if (_state == null || value == AnimationName) return;
                if (string.IsNullOrEmpty(value)) _state.ClearTrack(0);
                else _state.SetAnimation(0, value, loop);
            }
        }

        private void Awake()
        {
            // A clone gets its own copy instead of sharing its original's skeleton.
            if (skeleton.Owner != null && !ReferenceEquals(skeleton.Owner, this)) skeleton = skeleton.Copy();

            skeleton.Owner = this;
            _state = new AnimationState(skeleton);
            if (!string.IsNullOrEmpty(_animationName)) _state.SetAnimation(0, _animationName, loop);
        }

        private void Update()
        {
            _state.Update(Time.deltaTime * timeScale);
        }
    }

    public class SkeletonUtilityBone : MonoBehaviour
    {
        public enum Mode
        {
            Follow,
            Override
        }

        public Mode mode;
    }

    public static class SkeletonExtensions
    {
        public static void SetColor(this Skeleton skeleton, Color color) => skeleton.Color = color;
        public static void SetColor(this Slot slot, Color color) => slot.Color = color;
        public static Color GetColor(this Slot slot) => slot.Color;
    }
}
