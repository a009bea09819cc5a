/*
 * Collects Farseer shapes sharing one density, friction and restitution for B2Body.Create.
 * AddShape overwrites each shape's density, and the parameterless constructor leaves all three
 * values at zero.
 */
using System.Collections.Generic;
using FarseerPhysics.Collision.Shapes;

public class B2Shape
{
    List<Shape> _shapes = new List<Shape>();
    float _density;

    public float Friction;
    public float Restitution;

    public B2Shape()
    {
    }

    public B2Shape(float density, float friction, float restitution)
    {
        _density = density;
        Friction = friction;
        Restitution = restitution;
    }

    public IEnumerable<Shape> Shapes
    {
        get { return _shapes; }
    }

    public void AddShape(Shape shape)
    {
        shape.Density = _density;
        _shapes.Add(shape);
    }
}
