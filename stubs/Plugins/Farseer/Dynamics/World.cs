// Farseer replacement: the physics world that holds and steps bodies, contacts and joints (FarseerPhysics.Dynamics.World).
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    public class World
    {
        public FVector2 Gravity;
        public bool Enabled = true;
        public List<Body> BodyList = new List<Body>();
        public List<Joint> JointList = new List<Joint>();
        public List<Contact> ContactList = new List<Contact>();

        private Dictionary<long, Contact> _contactMap = new Dictionary<long, Contact>();
        private List<Fixture> _fixtures = new List<Fixture>();
        private Island _island = new Island();
        private Stack<Body> _stack = new Stack<Body>();
        private float _invDt0;

        public World(FVector2 gravity) { Gravity = gravity; }

        internal void AddBody(Body body) { BodyList.Add(body); }

        /// <summary>
        /// Removes the body and its joints and contacts at once, whereas Farseer's RemoveBody
        /// queues the body, applies the removal at the start of the next step and also drops its
        /// fixtures from the broad phase.
        /// </summary>
        public void RemoveBody(Body body)
        {
            foreach (Joint j in body._joints.ToArray()) RemoveJoint(j);
            DestroyContacts(body);
            BodyList.Remove(body);
        }

        public void AddJoint(Joint joint)
        {
            JointList.Add(joint);
            joint.BodyA._joints.Add(joint);
            joint.BodyB._joints.Add(joint);
            joint.BodyA.Awake = true;
            joint.BodyB.Awake = true;
        }

        public void RemoveJoint(Joint joint)
        {
            if (joint == null || !JointList.Remove(joint)) return;
            joint.BodyA._joints.Remove(joint);
            joint.BodyB._joints.Remove(joint);
            joint.BodyA.Awake = true;
            joint.BodyB.Awake = true;
        }

        // Calls back each fixture of an enabled body whose box overlaps; the callback returns false to stop.
        public void QueryAABB(Func<Fixture, bool> callback, ref AABB aabb)
        {
            // Tests each fixture's exact box, computed on the spot, whereas Farseer queries its
            // broad-phase tree of fattened boxes and so can also report fixtures that are near but
            // not overlapping.
            foreach (Body b in BodyList.ToArray())
            {
                if (!b.Enabled) continue;
                foreach (Fixture f in b.FixtureList)
                {
                    AABB box;
                    f.Shape.ComputeAABB(out box, ref b._xf);
                    if (AABB.TestOverlap(ref box, ref aabb) && !callback(f)) return;
                }
            }
        }

        // One step of dt seconds; subStep is the index of the step within the caller's frame.
        // Returns the number of awake moving bodies that were solved.
        public int Step(float dt, int subStep = 0)
        {
            if (!Enabled) return 0;
            FindNewContacts();
            Collide();
            int moving = 0;
            if (dt > 0f)
            {
                // Only the discrete island solve runs here, with no continuous time-of-impact pass
                // like the one Farseer's Step makes when continuous physics is on.
                moving = Solve(dt, _invDt0 * dt);
                _invDt0 = 1f / dt;
            }
            foreach (Body b in BodyList)
            {
                b._force = FVector2.Zero;
                b._torque = 0f;
            }
            return moving;
        }

        private static bool ShouldCollide(Body a, Body b)
        {
            // Only body types and joints decide pairing here, while Farseer also checks fixture
            // collision categories, masks and group indices.
            if (a == b || (a.BodyType != BodyType.Dynamic && b.BodyType != BodyType.Dynamic)) return false;
            foreach (Joint j in b._joints)
                if (!j.CollideConnected && (j.BodyA == a || j.BodyB == a)) return false;
            return true;
        }

        private static long Key(Fixture a, Fixture b)
        {
            return a.Id < b.Id ? ((long)a.Id << 32) | (uint)b.Id : ((long)b.Id << 32) | (uint)a.Id;
        }

        private void FindNewContacts()
        {
            _fixtures.Clear();
            FVector2 margin = new FVector2(Settings.AABBExtension, Settings.AABBExtension);
            foreach (Body b in BodyList)
            {
                if (!b.Enabled) continue;
                foreach (Fixture f in b.FixtureList)
                {
                    f.Shape.ComputeAABB(out f.AABB, ref b._xf);
                    f.AABB.LowerBound -= margin;
                    f.AABB.UpperBound += margin;
                    _fixtures.Add(f);
                }
            }
            // Every pair of fixtures is tested on each step, an O(n²) loop, whereas Farseer's
            // dynamic-tree broad phase pairs only proxies that moved.
            for (int i = 0; i < _fixtures.Count; i++)
                for (int k = i + 1; k < _fixtures.Count; k++)
                {
                    Fixture fa = _fixtures[i], fb = _fixtures[k];
                    if (!AABB.TestOverlap(ref fa.AABB, ref fb.AABB) || !ShouldCollide(fa.Body, fb.Body)) continue;
                    long key = Key(fa, fb);
                    if (_contactMap.ContainsKey(key)) continue;
                    Contact c = new Contact(fa, fb);
                    _contactMap[key] = c;
                    ContactList.Add(c);
                    fa.Body._contacts.Add(c);
                    fb.Body._contacts.Add(c);
                }
        }

        private void Collide()
        {
            foreach (Contact c in ContactList.ToArray())
            {
                if (c._destroyed) continue;
                Body a = c.FixtureA.Body, b = c.FixtureB.Body;
                if (!a.Enabled || !b.Enabled || !ShouldCollide(a, b) || !AABB.TestOverlap(ref c.FixtureA.AABB, ref c.FixtureB.AABB))
                {
                    Destroy(c);
                    continue;
                }
                bool activeA = a.Awake && a.BodyType != BodyType.Static, activeB = b.Awake && b.BodyType != BodyType.Static;
                if (activeA || activeB) c.Update();
            }
        }

        private int Solve(float dt, float dtRatio)
        {
            foreach (Body b in BodyList) b._islandFlag = false;
            foreach (Contact c in ContactList) c._islandFlag = false;
            foreach (Joint j in JointList) j._islandFlag = false;
            int moving = 0;
            foreach (Body seed in BodyList)
            {
                if (seed._islandFlag || !seed.Awake || !seed.Enabled || seed.BodyType == BodyType.Static) continue;
                _island.Clear();
                _stack.Push(seed);
                seed._islandFlag = true;
                while (_stack.Count > 0)
                {
                    Body b = _stack.Pop();
                    _island.Bodies.Add(b);
                    if (b.BodyType == BodyType.Static) continue;
                    b._awake = true;
                    foreach (Contact c in b._contacts)
                    {
                        if (c._islandFlag || !c.Enabled || !c.IsTouching || c.FixtureA.IsSensor || c.FixtureB.IsSensor) continue;
                        _island.Contacts.Add(c);
                        c._islandFlag = true;
                        Visit(c.FixtureA.Body == b ? c.FixtureB.Body : c.FixtureA.Body);
                    }
                    foreach (Joint j in b._joints)
                    {
                        Body other = j.BodyA == b ? j.BodyB : j.BodyA;
                        if (j._islandFlag || !j.Enabled || !other.Enabled) continue;
                        _island.Joints.Add(j);
                        j._islandFlag = true;
                        Visit(other);
                    }
                }
                moving += _island.Solve(dt, dtRatio, Gravity);
                foreach (Body b in _island.Bodies)
                    if (b.BodyType == BodyType.Static) b._islandFlag = false;
            }
            return moving;
        }

        private void Visit(Body other)
        {
            if (other._islandFlag) return;
            _stack.Push(other);
            other._islandFlag = true;
        }

        internal void DestroyContacts(Body body)
        {
            foreach (Contact c in body._contacts.ToArray()) Destroy(c);
        }

        internal void DestroyContacts(Fixture fixture)
        {
            foreach (Contact c in fixture.Body._contacts.ToArray())
                if (c.FixtureA == fixture || c.FixtureB == fixture) Destroy(c);
        }

        private void Destroy(Contact c)
        {
            Body a = c.FixtureA.Body, b = c.FixtureB.Body;
            if (c.Manifold.PointCount > 0) { a.Awake = true; b.Awake = true; }
            c._destroyed = true;
            _contactMap.Remove(Key(c.FixtureA, c.FixtureB));
            ContactList.Remove(c);
            a._contacts.Remove(c);
            b._contacts.Remove(c);
        }
    }
}
