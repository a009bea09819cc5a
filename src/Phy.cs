/*
 * Owns one Farseer World on a "[Phy]" GameObject that GetWorld creates on first use, with gravity
 * from PhySettings. FixedUpdate steps it only between StartPhysics and StopPhysics.
 */
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;
using UnityEngine;

public class Phy : MonoBehaviour
{
    const float MAX_STEP = 0.01f;

    static Phy _instance;
    static bool _isRunning;

    public static bool BombMode;

    public World world;

    public static Phy GetWorld()
    {
        if (_instance == null)
        {
            _instance = new GameObject("[Phy]").AddComponent<Phy>();
            _instance.world = new World(PhySettings.Gravity.ToFV2());
        }
        return _instance;
    }

    public static void StartPhysics()
    {
        GetWorld();
        _isRunning = true;
    }

    public static void StopPhysics()
    {
        _isRunning = false;
    }

    public static void RunPhysics(float dt)
    {
        World w = GetWorld().world;
        // Gravity is read again on every call, so changes to PhySettings.Gravity take effect on
        // the next step.
        w.Gravity = PhySettings.Gravity.ToFV2();
        // Splits dt into equal substeps of at most MAX_STEP, with at least one. For example, dt
        // 0.02 gives 2 steps of 0.01, dt 0.025 gives 3 steps of about 0.0083, and dt 0 gives one
        // step of 0.
        int count = Mathf.Max(1, Mathf.CeilToInt(dt / MAX_STEP));
        for (int i = 0; i < count; i++)
        {
            w.Step(dt / count, i);
        }
    }

    public static DistanceJoint CreateRebuildJoint(B2Body locator, B2Body block)
    {
        // Joins both bodies at their local origins; a damping ratio of 1 is critical damping, so
        // the joint pulls without oscillating.
        DistanceJoint joint = new DistanceJoint(locator.body, block.body, FVector2.Zero, FVector2.Zero);
        joint.DampingRatio = 1f;
        GetWorld().world.AddJoint(joint);
        return joint;
    }

    void FixedUpdate()
    {
        if (_isRunning)
        {
            RunPhysics(Time.fixedDeltaTime);
        }
    }

    void OnDestroy()
    {
        // Only the registered instance clears the static state, so a stray extra Phy being
        // destroyed does not stop the running world.
        if (_instance == this)
        {
            _instance = null;
            _isRunning = false;
        }
    }
}
