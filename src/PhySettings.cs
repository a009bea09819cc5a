/*
 * Static front for the physics settings. Gravity is kept here and read by Phy each step. Every
 * other property passes straight through to the library's global Settings, so a change applies to
 * every world. The static constructor runs before the first use of any member here. Because Phy
 * reads Gravity when it creates the world, the island factors are already set by then.
 */
using FarseerPhysics;
using UnityEngine;

public static class PhySettings
{
    /// <summary>
    /// Default gravity points straight down at 3.5 units per second squared; setting it while a
    /// world exists only takes effect from that world's next RunPhysics call.
    /// </summary>
    static Vector2 _gravity = new Vector2(0f, -3.5f);

    static PhySettings()
    {
        // the bricks above one pulled out drop straight; LuckyDrawPhysic sets 0.9 for its draw
        Settings.IslandUpVerticalFactor = 0.5f;
        // Both horizontal island factors get the same 0.8 value; the downward vertical and angular
        // factors keep the library's values unless set through this class.
        Settings.IslandUpHorizontalFactor = 0.8f;
        Settings.IslandDownHorizontalFactor = 0.8f;
    }

    public static Vector2 Gravity
    {
        get { return _gravity; }
        set { _gravity = value; }
    }

    public static float MaxDropVelocityY
    {
        get { return Settings.MaxDropVelocityY; }
        set { Settings.MaxDropVelocityY = value; }
    }

    public static int VelocityIterations
    {
        get { return Settings.VelocityIterations; }
        set { Settings.VelocityIterations = value; }
    }

    public static int PositionIterations
    {
        get { return Settings.PositionIterations; }
        set { Settings.PositionIterations = value; }
    }

    public static float IslandUpVerticalFactor
    {
        get { return Settings.IslandUpVerticalFactor; }
        set { Settings.IslandUpVerticalFactor = value; }
    }

    public static float IslandDownVerticalFactor
    {
        get { return Settings.IslandDownVerticalFactor; }
        set { Settings.IslandDownVerticalFactor = value; }
    }

    public static float IslandUpHorizontalFactor
    {
        get { return Settings.IslandUpHorizontalFactor; }
        set { Settings.IslandUpHorizontalFactor = value; }
    }

    public static float IslandDownHorizontalFactor
    {
        get { return Settings.IslandDownHorizontalFactor; }
        set { Settings.IslandDownHorizontalFactor = value; }
    }

    public static float IslandAngularFactor
    {
        get { return Settings.IslandAngularFactor; }
        set { Settings.IslandAngularFactor = value; }
    }
}
