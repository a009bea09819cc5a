// Stands in for spine-unity's SkeletonAnimation (global namespace): plays the named animation on track 0, its time advancing each frame by timeScale.
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
    public Spine.Skeleton skeleton = new Spine.Skeleton(new Spine.SkeletonData());
    public Spine.AnimationState state;
    public float timeScale = 1f;
    public bool loop;
    string _animationName;

    public SkeletonAnimation()
    {
        state = new Spine.AnimationState(skeleton.Data);
    }

    public string AnimationName
    {
        get
        {
            Spine.TrackEntry entry = state.GetCurrent(0);
            return entry == null ? null : entry.Animation.Name;
        }
        set
        {
            if (value == AnimationName) return;
            _animationName = value;
            if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
            else state.SetAnimation(0, value, loop);
        }
    }

    public void Reset()
    {
        skeleton = new Spine.Skeleton(skeleton.Data);
        state = new Spine.AnimationState(skeleton.Data);
        if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
    }

    // a copy made by Instantiate gets its own skeleton and state, as on load
    void Awake()
    {
        Reset();
    }

    void Update()
    {
        state.Update(Time.deltaTime * timeScale);
    }
}
