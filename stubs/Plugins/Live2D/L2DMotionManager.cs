// Stands in for the Live2D framework's L2DMotionManager: takes a motion by priority; with nothing to play, it is finished once applied.
namespace live2d.framework
{
    public class L2DMotionManager
    {
        AMotion _current;
        int _priority;

        public int startMotionPrio(AMotion motion, int priority)
        {
            if (_current != null && priority < _priority) return -1;
            _current = motion;
            _priority = priority;
            return 0;
        }

        /// <summary>
        /// The motion is dropped on its first update, while the framework plays it through to its
        /// end.
        /// </summary>
        public bool updateParam(Live2DModelUnity model)
        {
            if (_current == null) return false;
            _current = null;
            _priority = 0;
            return true;
        }

        public bool isFinished() { return _current == null; }
    }
}
