// Stand-in for UnityEngine.Animator: remembers the state it was told to play; nothing is animated.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private string _stateName;

        public void Play(string stateName) { _stateName = stateName; }

        public void Stop() { _stateName = null; }

        /// <summary>
        /// Does nothing here; in Unity it ends the recorder's playback mode.
        /// </summary>
        public void StopPlayback() { }
    }
}
