/*
 * Converts between Unity's Vector2 and the physics library's FVector2, component by component.
 */
using Microsoft.Xna.Framework;
using UnityEngine;

public static class PhyExtension
{
    public static FVector2 ToFV2(this Vector2 v)
    {
        return new FVector2(v.x, v.y);
    }

    public static Vector2 ToV2(this FVector2 v)
    {
        return new Vector2(v.X, v.Y);
    }
}
