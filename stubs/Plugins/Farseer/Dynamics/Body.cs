// Farseer replacement: a rigid body of the world (FarseerPhysics.Dynamics.Body).
using System.Collections.Generic;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    public class Body
    {
        public World World { get; private set; }
        public List<Fixture> FixtureList = new List<Fixture>();
        public object UserData;
        // The game's own wrapper of this body.
        public object UserBody;
        public float LinearDamping;
        public float AngularDamping;
        public float GravityScale = 1f;

        internal Transform _xf;
        internal FVector2 _c;       // world centre of mass
        internal float _a;          // angle
        internal FVector2 _localCenter;
        internal FVector2 _v;
        internal float _w;
        internal FVector2 _force;
        internal float _torque;
        internal float _mass, _invMass, _I, _invI;
        internal float _sleepTime;
        internal bool _islandFlag;
        internal List<Contact> _contacts = new List<Contact>();
        internal List<Joint> _joints = new List<Joint>();

        private BodyType _type = BodyType.Static;
        private bool _enabled = true;
        internal bool _awake = true;
        private bool _sleepingAllowed = true;
        private bool _fixedRotation;

        public event OnCollisionEventHandler OnCollision;

        public Body(World world, object userData = null)
        {
            World = world;
            UserData = userData;
            _xf.q.Set(0f);
            world.AddBody(this);
        }

        public BodyType BodyType
        {
            get { return _type; }
            set
            {
                if (_type == value) return;
                _type = value;
                ResetMassData();
                if (_type == BodyType.Static) { _v = FVector2.Zero; _w = 0f; }
                Awake = true;
                _force = FVector2.Zero;
                _torque = 0f;
                World.DestroyContacts(this);
            }
        }

        public FVector2 Position
        {
            get { return _xf.p; }
            set { SetTransform(value, _a); }
        }

        public float Rotation
        {
            get { return _a; }
            set { SetTransform(_xf.p, value); }
        }

        /// <summary>
        /// Only the body's pose and world centre change here. Farseer also moves the fixtures'
        /// broad-phase bounds at once, which this stub does not.
        /// </summary>
        public void SetTransform(FVector2 position, float rotation)
        {
            _xf.Set(position, rotation);
            _a = rotation;
            _c = MathUtils.Mul(ref _xf, _localCenter);
        }

        public void GetTransform(out Transform transform) { transform = _xf; }

        public FVector2 WorldCenter { get { return _c; } }
        public FVector2 LocalCenter { get { return _localCenter; } }

        public FVector2 LinearVelocity
        {
            get { return _v; }
            set
            {
                if (_type == BodyType.Static) return;
                if (value.LengthSquared() > 0f) Awake = true;
                _v = value;
            }
        }

        public float AngularVelocity
        {
            get { return _w; }
            set
            {
                if (_type == BodyType.Static) return;
                if (value != 0f) Awake = true;
                _w = value;
            }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (!value) World.DestroyContacts(this);
            }
        }

        public bool Awake
        {
            get { return _awake; }
            set
            {
                // Setting true always zeroes the sleep timer here, even on a body that is already
                // awake; Farseer resets the timer only when it wakes a sleeping body.
                _sleepTime = 0f;
                if (value) { _awake = true; return; }
                _awake = false;
                _v = FVector2.Zero;
                _w = 0f;
                _force = FVector2.Zero;
                _torque = 0f;
            }
        }

        public bool SleepingAllowed
        {
            get { return _sleepingAllowed; }
            set
            {
                _sleepingAllowed = value;
                if (!value) Awake = true;
            }
        }

        public bool FixedRotation
        {
            get { return _fixedRotation; }
            set
            {
                if (_fixedRotation == value) return;
                _fixedRotation = value;
                _w = 0f;
                ResetMassData();
            }
        }

        public bool IsSensor
        {
            get { return FixtureList.Count > 0 && FixtureList[0].IsSensor; }
            set { foreach (Fixture f in FixtureList) f.IsSensor = value; }
        }

        public float Friction
        {
            get { return FixtureList.Count > 0 ? FixtureList[0].Friction : 0f; }
            set { foreach (Fixture f in FixtureList) f.Friction = value; }
        }

        public float Restitution
        {
            get { return FixtureList.Count > 0 ? FixtureList[0].Restitution : 0f; }
            set { foreach (Fixture f in FixtureList) f.Restitution = value; }
        }

        public float Mass { get { return _mass; } }

        // Rotational inertia about the body origin.
        public float Inertia
        {
            get { return _I + _mass * FVector2.Dot(_localCenter, _localCenter); }
            set
            {
                if (_type != BodyType.Dynamic || _fixedRotation || value <= 0f) return;
                _I = value - _mass * FVector2.Dot(_localCenter, _localCenter);
                _invI = _I > 0f ? 1f / _I : 0f;
            }
        }

        public Fixture CreateFixture(Shape shape, object userData = null)
        {
            Fixture f = new Fixture(this, shape, userData);
            FixtureList.Add(f);
            if (shape.Density > 0f) ResetMassData();
            return f;
        }

        public void DestroyFixture(Fixture fixture)
        {
            World.DestroyContacts(fixture);
            FixtureList.Remove(fixture);
            ResetMassData();
        }

        public void ResetDynamics()
        {
            _torque = 0f;
            _w = 0f;
            _force = FVector2.Zero;
            _v = FVector2.Zero;
        }

        public void ApplyForce(FVector2 force)
        {
            if (_type != BodyType.Dynamic) return;
            Awake = true;
            _force += force;
        }

        public void ApplyLinearImpulse(FVector2 impulse)
        {
            if (_type != BodyType.Dynamic) return;
            Awake = true;
            _v += _invMass * impulse;
        }

        public void ApplyLinearImpulse(FVector2 impulse, FVector2 point)
        {
            if (_type != BodyType.Dynamic) return;
            Awake = true;
            _v += _invMass * impulse;
            _w += _invI * MathUtils.Cross(point - _c, impulse);
        }

        public void ResetMassData()
        {
            _mass = _invMass = _I = _invI = 0f;
            _localCenter = FVector2.Zero;
            if (_type != BodyType.Dynamic)
            {
                _c = _xf.p;
                return;
            }
            foreach (Fixture f in FixtureList)
            {
                if (f.Shape.Density == 0f) continue;
                float m, I;
                FVector2 center;
                f.Shape.ComputeMass(out m, out center, out I);
                _mass += m;
                _localCenter += m * center;
                _I += I;
            }
            if (_mass > 0f)
            {
                _invMass = 1f / _mass;
                _localCenter *= _invMass;
            }
            else
            {
                _mass = 1f;
                _invMass = 1f;
            }
            if (_I > 0f && !_fixedRotation)
            {
                _I -= _mass * FVector2.Dot(_localCenter, _localCenter);
                _invI = 1f / _I;
            }
            else
            {
                _I = 0f;
                _invI = 0f;
            }
            FVector2 oldCenter = _c;
            _c = MathUtils.Mul(ref _xf, _localCenter);
            _v += MathUtils.Cross(_w, _c - oldCenter);
        }

        internal bool RaiseCollision(Fixture own, Fixture other, Contact contact)
        {
            if (OnCollision == null) return true;
            bool ok = true;
            foreach (OnCollisionEventHandler handler in OnCollision.GetInvocationList())
                ok &= handler(own, other, contact);
            return ok;
        }

        internal void SynchronizeTransform()
        {
            _xf.q.Set(_a);
            _xf.p = _c - MathUtils.Mul(_xf.q, _localCenter);
        }
    }
}
