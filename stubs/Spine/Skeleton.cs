// Stand-in for the Spine runtime's core types (namespace Spine): a skeleton of named slots with a
// colour, and an animation state whose tracks play set and queued animations for their durations.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    /// <summary>
    /// Named slots, a colour and animation durations. The host adds slots with AddSlot and puts
    /// durations in seconds by animation name in Durations; others last DefaultDuration seconds.
    /// </summary>
    public class Skeleton
    {
        public static float DefaultDuration = 1f;

        internal Color Color = Color.white;
        internal object Owner;

        public List<Slot> Slots { get; } = new List<Slot>();
        public Dictionary<string, float> Durations { get; } = new Dictionary<string, float>();

        /// <summary>
        /// The colour's alpha, as SetColor left it (for the host to read).
        /// </summary>
        public float A => Color.a;

        /// <summary>
        /// Host API: adds a white slot named <paramref name="name"/>.
        /// </summary>
        public Slot AddSlot(string name)
        {
            var slot = new Slot { Data = new SlotData { Name = name } };
            Slots.Add(slot);
            return slot;
        }

        internal Skeleton Copy()
        {
            var copy = new Skeleton();
            foreach (var slot in Slots) copy.AddSlot(slot.Data.Name);
            foreach (var pair in Durations) copy.Durations.Add(pair.Key, pair.Value);
            return copy;
        }

        internal Animation FindAnimation(string name)
        {
            var duration = Durations.TryGetValue(name, out var given) ? given : DefaultDuration;
            return new Animation { Name = name, Duration = duration };
        }
    }

    public class SlotData
    {
        public string Name { get; internal set; }
    }

    public class Slot
    {
        internal Color Color = Color.white;

        public float A
        {
            get => Color.a;
            set => Color.a = value;
        }

        public SlotData Data { get; internal set; }
    }

    public class Animation
    {
        public string Name { get; internal set; }
        public float Duration { get; internal set; }
    }

    public class TrackEntry
    {
        internal bool Loop;
        internal float Delay;
        internal float TrackTime;

        public Animation Animation { get; internal set; }
    }

    /// <summary>
    /// Per track, a list whose first entry plays and whose others wait their turn. A waiting entry
    /// starts when the one before has played its duration plus the waiting one's delay (a delay
    /// above 0 counts from that one's start instead); a looping one gives way at a loop's end.
    /// </summary>
    public class AnimationState
    {
        private readonly Skeleton _skeleton;
        private readonly Dictionary<int, List<TrackEntry>> _tracks = new Dictionary<int, List<TrackEntry>>();

        internal AnimationState(Skeleton skeleton)
        {
            _skeleton = skeleton;
        }

        /// <summary>
        /// Plays the animation now, dropping the track's current and waiting entries.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            _tracks[trackIndex] = new List<TrackEntry>();
            return AddAnimation(trackIndex, animationName, loop, 0);
        }

        /// <summary>
        /// Queues the animation after the track's last entry; on an empty track it plays now.
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var entry = new TrackEntry { Animation = _skeleton.FindAnimation(animationName), Loop = loop, Delay = delay };
            if (!_tracks.ContainsKey(trackIndex)) _tracks[trackIndex] = new List<TrackEntry>();
            _tracks[trackIndex].Add(entry);
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return _tracks.TryGetValue(trackIndex, out var track) ? track[0] : null;
        }

        internal void ClearTrack(int trackIndex)
        {
            _tracks.Remove(trackIndex);
        }

        internal void Update(float delta)
        {
            foreach (var track in _tracks.Values)
            {
                var entry = track[0];
                var before = entry.TrackTime;
                entry.TrackTime += delta;
                if (track.Count == 1) continue;

                var duration = entry.Animation.Duration;
                var delay = track[1].Delay;
                bool done = entry.Loop && duration > 0
                    ? Math.Floor(entry.TrackTime / duration) > Math.Floor(before / duration)
                    : entry.TrackTime >= (delay > 0 ? delay : duration + delay);
                if (done) track.RemoveAt(0);
            }
        }
    }
}
