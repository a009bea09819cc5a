// Farseer replacement: the base of joints between two bodies (FarseerPhysics.Dynamics.Joints.Joint).
namespace FarseerPhysics.Dynamics.Joints
{
    /// <summary>
    /// Holds two bodies and flags; subclasses supply the three solver passes.
    /// </summary>
    public abstract class Joint
    {
        public Body BodyA { get; protected set; }
        public Body BodyB { get; protected set; }
        public bool CollideConnected;
        public bool Enabled = true;
        public object UserData;

        internal bool _islandFlag;

        protected Joint(Body bodyA, Body bodyB)
        {
            BodyA = bodyA;
            BodyB = bodyB;
        }

        internal abstract void InitVelocityConstraints(float dt, float dtRatio);
        internal abstract void SolveVelocityConstraints();
        internal abstract bool SolvePositionConstraints();
    }
}
