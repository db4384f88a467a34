/*
 * Controls a Spine SkeletonAnimation: it plays and queues animations on track 0, fades the whole
 * skeleton or single slots, and keeps an object parented to a root while an animation runs. Calls
 * made before the skeleton's AnimationState exists are stored in _onStartAction and run at the end
 * of Start. That field holds one action, so a later deferred call replaces an earlier one.
 * _fadeFlag records the last Fade direction, so Start does not hide a skeleton that was already
 * asked to fade in.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Spine;
using Spine.Unity;

namespace Gameplay.Animation
{
    public class SimpleSpineAnimControl : MonoBehaviour
    {
        public SkeletonAnimation skeletonAnimation;
        public Transform objectToRoot;
        public Transform root;
        public bool startFadeFlag = true;
        /// <summary>
        /// Slot names hidden at Start; their order gives the index used by FadeInInvisibleSlot.
        /// </summary>
        public string[] invisibleSlotsNames;

        public string AnimAfterPlayAnim { get; set; }
        public string AdditionalAnim { get; set; }

        private UnityAction _onStartAction;
        private Coroutine _coroutine;

        private Spine.Slot[] _invisibleSlots;
        
        private bool _fadeFlag = false;

        private void Start()
        {
            // Hidden at start unless startFadeFlag is set or Fade(true) has already run.
            if (!startFadeFlag && !_fadeFlag)
            {
                InstantFade(false);
            }

            _invisibleSlots = new Slot[invisibleSlotsNames.Length];

            // Every slot matching a name is hidden; the array keeps the last match, and a name
            // with no match leaves a null entry.
            for (int i = 0; i < invisibleSlotsNames.Length; i++)
            {
                var name = invisibleSlotsNames[i];
                foreach (var slot in skeletonAnimation.Skeleton.Slots)
                {
                    if (slot.Data.Name == name)
                    {
                        slot.A = 0;
                        _invisibleSlots[i] = slot;
                    }
                }
            }

            _onStartAction?.Invoke();
        }

        /// <summary>
        /// Fades the slot to opaque white over 0.25 s.
        /// </summary>
        public void FadeInInvisibleSlot(int slotIndex)
        {
            StartCoroutine(Utils.FadeFromTo(_invisibleSlots[slotIndex], Color.white, .25f));
        }

        public void SetTimeScale(float time)
        {
            skeletonAnimation.timeScale = time;
        }

        public void PlayAnimation(string animName)
        {
            // Replaying the current animation name does nothing.
            if (animName.Equals(skeletonAnimation.AnimationName))
                return;

            if (skeletonAnimation.AnimationState != null)
            {
                skeletonAnimation.AnimationState.SetAnimation(0, animName, false);

                // The follow-up loop is queued once and then cleared, so it applies to this play
                // only.
                if (!string.IsNullOrEmpty(AnimAfterPlayAnim))
                {
                    skeletonAnimation.AnimationState.AddAnimation(0, AnimAfterPlayAnim, true, 0);
                    AnimAfterPlayAnim = "";
                }

                if (objectToRoot != null && root != null)
                {
                    // objectToRoot follows root for the length of the animation, then is detached
                    // to the scene root; a new play replaces the pending detach.
                    objectToRoot.SetParent(root);
                    // The detach delay is the one-shot animation's duration in seconds.
                    var duration = skeletonAnimation.AnimationState.GetCurrent(0).Animation.Duration;
                    if (_coroutine != null)
                        StopCoroutine(_coroutine);
                    _coroutine = StartCoroutine(Utils.DelayedAction(duration, () =>
                    {
                        objectToRoot.SetParent(null);
                    }));
                }
            }
            else
            {
                // Before the state exists, the name becomes the default animation applied at
                // Start.
                SetDefaultAnimation(animName);
            }
        }

        public void SetLoopAnimation(string animName)
        {
            skeletonAnimation.AnimationState.SetAnimation(0, animName, true);
        }

        public void AddLoopAnimation(string animName)
        {
            // A delay of 0 queues it to start when the previous entry ends.
            skeletonAnimation.AnimationState.AddAnimation(0, animName, true, 0);
        }
        
        public void AddAnimation(string animName)
        {
            skeletonAnimation.AnimationState.AddAnimation(0, animName, false, 0);
        }

        /// <summary>
        /// Only stored here; it takes effect when Start runs the pending action.
        /// </summary>
        public void SetDefaultAnimation(string animName)
        {
            _onStartAction = () => { skeletonAnimation.AnimationName = animName; };
        }

        /// <summary>
        /// Sets alpha to 1 or 0 on the whole skeleton at once.
        /// </summary>
        public void InstantFade(bool inFlag = true)
        {
            var fadeValue = 0f;
            if (inFlag)
                fadeValue = 1;
            skeletonAnimation.Skeleton.SetColor(new Color(1, 1, 1, fadeValue));
        }

        public void FadeOutAndDeactivated(bool instancyFlag = true)
        {
            if (instancyFlag)
            {
                gameObject.SetActive(false);
            }
            else
            {
                Fade(false);
                // Deactivates 0.5 s after the fade starts.
                StartCoroutine(Utils.DelayedAction(.5f, () => { gameObject.SetActive(false); }));
            }
        }

        public void Fade(bool inFlag = true)
        {
            float from = 0;
            float to = 1;
            _fadeFlag = true;
            if (!inFlag)
            {
                from = 1;
                to = 0;
                _fadeFlag = false;
            }

            if (skeletonAnimation.AnimationState != null)
            {
                // A coroutine cannot start on an inactive object, so in that case the final alpha
                // is set directly.
                if (gameObject.activeInHierarchy && gameObject.activeSelf)
                {
                    StartCoroutine(Utils.FadeFromTo(from, to, skeletonAnimation));
                }
                else
                {
                    skeletonAnimation.Skeleton.SetColor(new Color(1, 1, 1, to));
                }
            }
            else
            {
                // Deferred until Start, replacing any default animation stored by
                // SetDefaultAnimation.
                _onStartAction = () => { skeletonAnimation.Skeleton.SetColor(new Color(1, 1, 1, to)); };
            }
        }

        public void Loop(bool flag)
        {
            skeletonAnimation.loop = flag;
        }

        public void BlinkAndPlayAnimation(string animName)
        {
            Fade(false);
            
            // After 0.26 s, the animation is swapped and faded back in.
            StartCoroutine(Utils.DelayedAction(.26f, () =>
            {
                PlayAnimation(animName);
                Fade();
            }));
        }

        public void PlayOnLoad(bool load)
        {
            // On load, the queued follow-up animation becomes the default applied at Start;
            // otherwise AdditionalAnim plays now.
            if (load)
            {
                SetDefaultAnimation(AnimAfterPlayAnim);
            }
            else
            {
                PlayAnimation(AdditionalAnim);
            }
        }
    }
}
