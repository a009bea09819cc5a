// Stand-in for UnityEngine.Animation (legacy): keeps its clips and their play states over game time;
// nothing is animated.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        // Kept outside the component's fields, so that a cloned Animation starts with its own states.
        private static readonly ConditionalWeakTable<Animation, Dictionary<string, AnimationState>> _allStates =
            new ConditionalWeakTable<Animation, Dictionary<string, AnimationState>>();

        private Dictionary<string, AnimationState> _states { get { return _allStates.GetOrCreateValue(this); } }

        public AnimationClip clip { get; set; }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!_states.TryGetValue(name, out state) && clip != null && clip.name == name)
                    _states[name] = state = new AnimationState(clip);
                return state;
            }
        }

        public bool isPlaying
        {
            get { foreach (AnimationState s in _states.Values) if (s.playing) return true; return false; }
        }

        public bool Play() { return Play(PlayMode.StopSameLayer); }

        public bool Play(PlayMode mode)
        {
            if (clip == null) return false;
            // Every state stops whatever the mode; Unity's StopSameLayer stops only the states on
            // that layer.
            foreach (AnimationState s in _states.Values) s.Stop();
            this[clip.name].Start();
            return true;
        }
    }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
}
