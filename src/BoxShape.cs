/*
 * Builds a Farseer box from a full width and height, halved for SetAsBox and centered at offset.
 */
using FarseerPhysics.Collision.Shapes;
using UnityEngine;

public static class BoxShape
{
    public static Shape Create(float density = 0f, Vector2 size = default(Vector2), Vector2 offset = default(Vector2))
    {
        PolygonShape shape = new PolygonShape(density);
        shape.SetAsBox(size.x * 0.5f, size.y * 0.5f, offset.ToFV2(), 0f);
        return shape;
    }
}
