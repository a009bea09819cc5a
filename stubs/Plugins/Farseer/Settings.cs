// Farseer replacement: the solver's knobs (FarseerPhysics.Settings), settable by the game's physics layer.
using System;

namespace FarseerPhysics
{
    public static class Settings
    {
        public static int VelocityIterations = 8;
        public static int PositionIterations = 3;
        public static bool AllowSleep = true;
        // Most a body may move or turn in one step.
        public static float MaxTranslation = 2.0f;
        public static float MaxRotation = 0.5f * (float)Math.PI;
        // Lowest vertical velocity of a dynamic body (a negative number; falling is clamped to it).
        public static float MaxDropVelocityY = float.NegativeInfinity;
        // Scales applied after the velocity solve to bodies of islands that have touching contacts:
        // vertical/horizontal velocity when moving up (Y > 0) or down, and the angular velocity.
        public static float IslandUpVerticalFactor = 1f;
        public static float IslandDownVerticalFactor = 1f;
        public static float IslandUpHorizontalFactor = 1f;
        public static float IslandDownHorizontalFactor = 1f;
        public static float IslandAngularFactor = 1f;
        public static float LinearSleepTolerance = 0.01f;
        public static float AngularSleepTolerance = 2f / 180f * (float)Math.PI;
        public static float TimeToSleep = 0.5f;

        public const float LinearSlop = 0.005f;
        public const float PolygonRadius = 2f * LinearSlop;
        public const float Baumgarte = 0.2f;
        public const float MaxLinearCorrection = 0.2f;
        public const float VelocityThreshold = 1f;
        public const float AABBExtension = 0.1f;
        public const int MaxPolygonVertices = 8;
    }
}
