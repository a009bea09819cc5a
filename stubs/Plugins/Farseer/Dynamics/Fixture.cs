// Farseer replacement: a shape attached to a body with its surface values (FarseerPhysics.Dynamics.Fixture).
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// Binds a shape, surface values and user data to a body, with ids from one static counter.
    /// </summary>
    public class Fixture
    {
        private static int _nextId;

        public Body Body { get; private set; }
        public Shape Shape { get; private set; }
        public bool IsSensor;
        public float Friction = 0.2f;
        public float Restitution;
        public object UserData;

        internal int Id;
        internal AABB AABB;

        internal Fixture(Body body, Shape shape, object userData)
        {
            Body = body;
            Shape = shape;
            UserData = userData;
            Id = ++_nextId;
        }
    }
}
