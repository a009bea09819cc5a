// Stand-in for UnityEngine.AnimationClip: a named clip with a length and no curves, so sampling moves nothing.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }

        public void SampleAnimation(GameObject go, float time) { }
    }

    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
}
