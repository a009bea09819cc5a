/*
 * Owns the physics world for the brick drop. PreparePhysic sets gravity, creates the world and a
 * static ground box, switches to a 50 Hz fixed step and raises the island up factor. ReealsePhysic
 * drops the world and restores the step and that factor. While SetRunning(true) is on, FixedUpdate
 * advances the world in two half steps and then moves every active brick from the manager's pool.
 * CreateBrickBody gives each brick a disabled, rotation-locked box body in this world. The
 * extension class converts body rotation between radians and degrees.
 */
using UnityEngine;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision.Shapes;

namespace LuckyDraw
{
    public class LuckyDrawPhysic : MonoBehaviour
    {
        /// <summary>
        /// Maximum drop speed; PreparePhysic stores it negated as PhySettings.MaxDropVelocityY.
        /// </summary>
        internal const float FALL_VELCOITY = 2.5f;
        internal const float MAX_VELOCITY = 5f;

        public LuckyDrawManager manager;

        public World world
        {
            get
            {
                return _world;
            }
        }

        private World _world;

        /// <summary>
        /// Holds the value returned by the first half step in FixedUpdate.
        /// </summary>
        private int _oc = 0;

        /// <summary>
        /// Fixed time step saved before PreparePhysic changes it, and put back by ReealsePhysic.
        /// </summary>
        private float _backupFixedDeltaTime;

        private Body _groundBody;

        private bool _running;

        #region Native
        void Awake()
        {
            PhySettings.VelocityIterations = PhySettings.VelocityIterations;
            PhySettings.PositionIterations = PhySettings.PositionIterations;
            PhySettings.IslandUpVerticalFactor = PhySettings.IslandUpVerticalFactor;
            PhySettings.IslandUpHorizontalFactor = PhySettings.IslandUpHorizontalFactor;
            PhySettings.IslandDownVerticalFactor = PhySettings.IslandDownVerticalFactor;
            PhySettings.IslandDownHorizontalFactor = PhySettings.IslandDownHorizontalFactor;
            PhySettings.IslandAngularFactor = PhySettings.IslandAngularFactor;
            PhySettings.MaxDropVelocityY = PhySettings.MaxDropVelocityY;

            _running = false;
        }
        #endregion


        public void PreparePhysic()
        {
            Vector2 gravity = PhySettings.Gravity;
            gravity.x = 0;
            // Gravity is set straight down at 7 units per second squared, whatever value it had
            // before.
            gravity.y = -7f;
            PhySettings.Gravity = gravity;
            _world = new World(PhySettings.Gravity.ToFV2());

            _backupFixedDeltaTime = Time.fixedDeltaTime;
            // Saves the current step before replacing it with 0.02 s, i.e. 50 physics updates per
            // second.
            Time.fixedDeltaTime = 1 / 50f;

            B2Shape groundFixtureShape = new B2Shape(0f, 0.3f, 0f);
            groundFixtureShape.AddShape(BoxShape.Create(0, new Vector2(100, 10), new Vector2(0, -5)));

            Fixture f;
            // The ground body is created static, so other bodies collide with it and it does not
            // move.
            _groundBody = new Body(_world);
            foreach (Shape s in groundFixtureShape.Shapes)
            {
                f = _groundBody.CreateFixture(s);
                f.Restitution = groundFixtureShape.Restitution;
                f.Friction = groundFixtureShape.Friction;
            }
            _groundBody.BodyType = BodyType.Static;
            _groundBody.Position = new Microsoft.Xna.Framework.FVector2(0, 0);
            LuckyDrawPhysicExtension.SetAngle(_groundBody, 0);
            _groundBody.Enabled = true;
            _groundBody.UserData = new object();

            PhySettings.IslandUpVerticalFactor = 0.9f;
            // Negating MAX_VELOCITY gives -5, a downward limit.
            PhySettings.MaxDropVelocityY = -MAX_VELOCITY;
        }

        public void ReealsePhysic()
        {
            // Nulling the world stops FixedUpdate from stepping even if _running were set again.
            _world = null;
            _running = false;
            Time.fixedDeltaTime = _backupFixedDeltaTime;
            _groundBody = null;

            PhySettings.IslandUpVerticalFactor = 0.5f;
        }

        /// <summary>
        /// Requires PreparePhysic first, because _world is dereferenced without a check.
        /// </summary>
        public void SetRunning(bool isRunning)
        {
            _running = isRunning;
            _world.Enabled = _running;
        }

        void Update()
        {
        }

        void FixedUpdate()
        {
            if (!_running)
            {
                return;
            }

            if (_world == null)
            {
                return;
            }

            int vi = PhySettings.VelocityIterations;

            // Each frame runs two steps of half the fixed time, e.g. 0.01 s each at 50 Hz.
            _oc = _world.Step(Time.fixedDeltaTime / 2.0f, 0);

            // A result of two or less halves the velocity iterations for the second step only,
            // e.g. 8 becomes 4, and the original value is restored right after.
            if (_oc <= 2)
            {
                PhySettings.VelocityIterations = vi >> 1;
            }

            _oc = _world.Step(Time.fixedDeltaTime / 2.0f, 1);

            PhySettings.VelocityIterations = vi;


            // Brick objects follow their bodies only after both steps have run.
            manager.resources.ActiveBrickInPool.ForEach((brick, i) =>
            {
                brick.UpdatePosition();
            });
        }

        /// <summary>
        /// Bodies start disabled, so they take no part in the simulation until enabled elsewhere.
        /// </summary>
        public Body CreateBrickBody()
        {
            Body b = new Body(_world);
            b.Enabled = false;
            b.BodyType = BodyType.Dynamic;
            b.FixedRotation = true;
            b.SleepingAllowed = true;
            b.LinearDamping = 0.0f;
            b.AngularDamping = 0.4f;
            // Scales the inertia the body has at this point, before the fixture is attached.
            b.Inertia *= 2.472f;
            b = AttendBrickShape(b);
            b.ResetDynamics();
            return b;
        }

        private Body AttendBrickShape(Body b)
        {
            // It's Box Shape
            B2Shape shape = new B2Shape(1f, 0.871f, 0.1196f);
            shape.AddShape(BoxShape.Create(1, new Vector2(1.1f,0.38536587f), new Vector2(0.0f, 0.0f)));


            Fixture f;
            foreach (Shape s in shape.Shapes)
            {
                f = b.CreateFixture(s);
                f.Restitution = shape.Restitution;
                f.Friction = shape.Friction;
            }
            return b;
        }

        public static void DrawDebugBox(Body _body, float width, float height, float offsetx, float offsety)
        {
        }
    }

    public static class LuckyDrawPhysicExtension
    {
        /// <summary>
        /// Get the actual angle of the body
        /// </summary>
        /// <param name="body"></param>
        /// <returns>The actual angle</returns>
        public static float GetAngle(this Body body)
        {
            // Wraps the angle into -180..180; e.g. 4 rad is about 229.18°, which becomes -130.82°.
            float angle = body.Rotation * Mathf.Rad2Deg;
            while (angle > 180.0f) angle -= 360;
            while (angle < -180.0f) angle += 360;
            return angle;
        }

        /// <summary>
        /// Set the angle of the body
        /// </summary>
        /// <param name="body"></param>
        /// <param name="value">The angle in degree</param>
        public static void SetAngle(this Body body, float value)
        {
            body.Rotation = value * Mathf.Deg2Rad;
        }
    }
}
