/*
 * Wraps a Farseer physics Body in the world from Phy.GetWorld and exposes it through Unity vectors
 * and degree angles, converting on each access. Create builds the body, links it back to the
 * wrapper and attaches the shape's fixtures with shared friction and restitution. ReimportShape
 * rebuilds the fixtures with a new density or a new box.
 */
using System.Collections.Generic;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics;
using UnityEngine;

public class B2Body
{
    public Body body;

    public static B2Body Create(B2Shape shape)
    {
        B2Body b = new B2Body();
        b.body = new Body(Phy.GetWorld().world);
        // This back-reference lets code that holds only the Body find its wrapper.
        b.body.UserBody = b;
        b.AttachShapes(shape.Shapes, shape.Friction, shape.Restitution);
        return b;
    }

    void AttachShapes(IEnumerable<Shape> shapes, float friction, float restitution)
    {
        foreach (Shape s in shapes)
        {
            Fixture f = body.CreateFixture(s);
            f.Friction = friction;
            f.Restitution = restitution;
        }
    }

    public Vector2 Position
    {
        get { return body.Position.ToV2(); }
        set { body.Position = value.ToFV2(); }
    }

    // Degrees, between -180 and 180.
    public float Angle
    {
        // DeltaAngle normalizes the angle: a rotation of about 7.33 rad (420°) reads as 60. The
        // setter stores any degree value without normalizing it.
        get { return Mathf.DeltaAngle(0f, body.Rotation * Mathf.Rad2Deg); }
        set { body.Rotation = value * Mathf.Deg2Rad; }
    }

    public object UserData
    {
        get { return body.UserData; }
        set { body.UserData = value; }
    }

    public BodyType BodyType
    {
        get { return body.BodyType; }
        set { body.BodyType = value; }
    }

    public Vector2 LinearVelocity
    {
        get { return body.LinearVelocity.ToV2(); }
        set { body.LinearVelocity = value.ToFV2(); }
    }

    public bool Enabled
    {
        get { return body.Enabled; }
        set { body.Enabled = value; }
    }

    public bool Awake
    {
        get { return body.Awake; }
        set { body.Awake = value; }
    }

    public float GravityScale
    {
        get { return body.GravityScale; }
        set { body.GravityScale = value; }
    }

    public float Friction
    {
        get { return body.Friction; }
        set { body.Friction = value; }
    }

    public float Restitution
    {
        get { return body.Restitution; }
        set { body.Restitution = value; }
    }

    public void ResetPhysics(bool awake)
    {
        body.ResetDynamics();
        body.Awake = awake;
    }

    public void ReimportShape(float density, float friction, float restitution)
    {
        List<Shape> shapes = new List<Shape>();
        // The list is copied with ToArray because DestroyFixture changes FixtureList during the
        // loop.
        foreach (Fixture f in body.FixtureList.ToArray())
        {
            // Every fixture must hold a PolygonShape, or the cast throws; its vertices are reused
            // with the new density.
            shapes.Add(new PolygonShape(((PolygonShape)f.Shape).Vertices, density));
            body.DestroyFixture(f);
        }
        AttachShapes(shapes, friction, restitution);
    }

    public void ReimportShape(float width, float height, float density, float friction, float restitution)
    {
        foreach (Fixture f in body.FixtureList.ToArray())
        {
            body.DestroyFixture(f);
        }
        // Replaces all fixtures with a single width × height box.
        AttachShapes(new Shape[] { BoxShape.Create(density, new Vector2(width, height)) }, friction, restitution);
    }

    public void AddOnCollisionStartHandler(OnCollisionEventHandler handler)
    {
        // Handlers accumulate; nothing here removes them.
        body.OnCollision += handler;
    }
}
