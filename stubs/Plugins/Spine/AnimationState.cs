// Stands in for Spine.AnimationState: the tracks of a skeleton; time runs on, queued entries follow, a finished non-looping entry leaves its track.
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        readonly SkeletonData _data;
        readonly List<TrackEntry> _tracks = new List<TrackEntry>();

        public AnimationState(SkeletonData data) { _data = data; }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < _tracks.Count ? _tracks[trackIndex] : null;
        }

        internal void ClearTrack(int trackIndex)
        {
            if (trackIndex < _tracks.Count) _tracks[trackIndex] = null;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            // An unknown name gets a new one-second animation from this stub's SkeletonData, where
            // Spine's SetAnimation throws an ArgumentException for it.
            return SetAnimation(trackIndex, _data.FindAnimation(animationName), loop);
        }

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            TrackEntry entry = new TrackEntry { Animation = animation, Loop = loop };
            while (_tracks.Count <= trackIndex) _tracks.Add(null);
            _tracks[trackIndex] = entry;
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null) return SetAnimation(trackIndex, animationName, loop);
            while (last.next != null) last = last.next;
            TrackEntry entry = new TrackEntry { Animation = _data.FindAnimation(animationName), Loop = loop };
            entry.delay = delay <= 0f ? last.Animation.Duration + delay : delay;
            last.next = entry;
            return entry;
        }

        internal void Update(float delta)
        {
            // A non-looping entry that runs past its duration is dropped from its track here,
            // while Spine keeps it current, holding its last pose; no events fire and nothing is
            // mixed.
            for (int i = 0; i < _tracks.Count; i++)
            {
                TrackEntry current = _tracks[i];
                if (current == null) continue;
                current.Time += delta;
                if (current.next != null)
                {
                    if (current.Time >= current.next.delay)
                    {
                        current.next.Time = current.Time - current.next.delay;
                        _tracks[i] = current.next;
                    }
                }
                else if (!current.Loop && current.Time >= current.Animation.Duration) _tracks[i] = null;
            }
        }
    }
}
