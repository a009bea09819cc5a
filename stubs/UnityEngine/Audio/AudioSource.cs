// Stand-in for UnityEngine.AudioSource: plays nothing; a clip counts as playing for its length of game time (a pause
// keeps what is left).
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private float _playingUntil = -1f;
        private float _pausedLeft = -1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying { get { return Time.time < _playingUntil; } }

        public void Play()
        {
            _playingUntil = Time.time + (clip != null ? clip.length : 0f);
            _pausedLeft = -1f;
        }

        public void Stop()
        {
            _playingUntil = -1f;
            _pausedLeft = -1f;
        }

        public void Pause()
        {
            if (isPlaying) _pausedLeft = _playingUntil - Time.time;
            _playingUntil = -1f;
        }

        public void UnPause()
        {
            if (_pausedLeft >= 0f) _playingUntil = Time.time + _pausedLeft;
            _pausedLeft = -1f;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null) _playingUntil = Mathf.Max(_playingUntil, Time.time + clip.length);
        }

        // Nothing is mixed: the output is silence.
        public void GetOutputData(float[] samples, int channel)
        {
            System.Array.Clear(samples, 0, samples.Length);
        }
    }
}
