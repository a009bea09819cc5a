// Stand-in for UnityEngine.AnimationState: the play position of one clip, run on game time.
namespace UnityEngine
{
    public class AnimationState
    {
        private float _time;
        private float _startedAt = -1f;

        public AnimationClip clip { get; private set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
        private bool loop { get { return clip != null && (clip.wrapMode == WrapMode.Loop || clip.wrapMode == WrapMode.PingPong); } }

        internal AnimationState(AnimationClip clip) { this.clip = clip; }

        internal bool playing { get { return _startedAt >= 0f && (loop || time < length); } }

        public float time
        {
            // After a non-looping clip ends, this time keeps counting past its length, whereas
            // Unity stops a Once clip and rewinds it to the start.
            get { return _startedAt >= 0f ? _time + (Time.time - _startedAt) : _time; }
            set { _time = value; if (_startedAt >= 0f) _startedAt = Time.time; }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        internal void Start() { _time = 0f; _startedAt = Time.time; }

        internal void Stop() { _time = 0f; _startedAt = -1f; }
    }
}
