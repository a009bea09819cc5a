// Farseer replacement: a pair of fixtures whose boxes overlap, with its manifold and solver (FarseerPhysics.Dynamics.Contacts.Contact).
using System;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Contacts
{
    public class Contact
    {
        public Fixture FixtureA { get; private set; }
        public Fixture FixtureB { get; private set; }
        public Manifold Manifold = new Manifold();
        public bool Enabled = true;
        public float Friction;
        public float Restitution;

        public bool IsTouching { get; private set; }

        internal bool _islandFlag;
        internal bool _destroyed;

        private Manifold _old = new Manifold();
        private FVector2 _normal;
        private FVector2[] _rA = new FVector2[2], _rB = new FVector2[2];
        private float[] _normalMass = new float[2], _tangentMass = new float[2], _velocityBias = new float[2];

        internal Contact(Fixture a, Fixture b)
        {
            FixtureA = a;
            FixtureB = b;
            Friction = (float)Math.Sqrt(a.Friction * b.Friction);
            Restitution = Math.Max(a.Restitution, b.Restitution);
        }

        // Normal from A to B, the clip point and its separation (skins subtracted).
        private void PointAndNormal(ref Transform xfA, ref Transform xfB, int i, out FVector2 normal, out FVector2 point, out float separation)
        {
            float radii = FixtureA.Shape.Radius + FixtureB.Shape.Radius;
            if (Manifold.Type == ManifoldType.FaceA)
            {
                normal = MathUtils.Mul(xfA.q, Manifold.LocalNormal);
                FVector2 plane = MathUtils.Mul(ref xfA, Manifold.LocalPoint);
                point = MathUtils.Mul(ref xfB, Manifold.Points[i].LocalPoint);
                separation = FVector2.Dot(point - plane, normal) - radii;
            }
            else
            {
                normal = MathUtils.Mul(xfB.q, Manifold.LocalNormal);
                FVector2 plane = MathUtils.Mul(ref xfB, Manifold.LocalPoint);
                point = MathUtils.Mul(ref xfA, Manifold.Points[i].LocalPoint);
                separation = FVector2.Dot(point - plane, normal) - radii;
                normal = -normal;
            }
        }

        internal void Update()
        {
            Manifold m = _old; _old = Manifold; Manifold = m;
            bool wasTouching = IsTouching;
            bool touching;
            Body bodyA = FixtureA.Body, bodyB = FixtureB.Body;
            Enabled = true;
            // Only polygon pairs are handled: any other shape fails this cast. Farseer picks a
            // collider for each pair of shape types.
            Narrowphase.CollidePolygons(Manifold, (PolygonShape)FixtureA.Shape, ref bodyA._xf, (PolygonShape)FixtureB.Shape, ref bodyB._xf);
            touching = Manifold.PointCount > 0;
            // Sensors still run the polygon test here and then drop the points; Farseer tests
            // sensor overlap without building a manifold.
            if (FixtureA.IsSensor || FixtureB.IsSensor)
                Manifold.PointCount = 0;
            else
            {
                for (int i = 0; i < Manifold.PointCount; i++)
                    for (int j = 0; j < _old.PointCount; j++)
                        if (_old.Points[j].Id == Manifold.Points[i].Id)
                        {
                            Manifold.Points[i].NormalImpulse = _old.Points[j].NormalImpulse;
                            Manifold.Points[i].TangentImpulse = _old.Points[j].TangentImpulse;
                            break;
                        }
                if (touching != wasTouching) { bodyA.Awake = true; bodyB.Awake = true; }
            }
            IsTouching = touching;
            // Only the start of touching raises events here. Farseer also raises a separation
            // event when touching stops; this contact raises none.
            if (touching && !wasTouching)
            {
                bool ok = bodyA.RaiseCollision(FixtureA, FixtureB, this);
                ok &= bodyB.RaiseCollision(FixtureB, FixtureA, this);
                if (!ok)
                {
                    Enabled = false;
                    IsTouching = false;
                }
            }
        }

        internal void InitVelocityConstraints(float dtRatio)
        {
            Body a = FixtureA.Body, b = FixtureB.Body;
            FVector2 tangent = FVector2.Zero;
            for (int i = 0; i < Manifold.PointCount; i++)
            {
                FVector2 point;
                float separation;
                PointAndNormal(ref a._xf, ref b._xf, i, out _normal, out point, out separation);
                tangent = MathUtils.Cross(_normal, 1f);
                _rA[i] = point - a._c;
                _rB[i] = point - b._c;
                float rnA = MathUtils.Cross(_rA[i], _normal), rnB = MathUtils.Cross(_rB[i], _normal);
                float kNormal = a._invMass + b._invMass + a._invI * rnA * rnA + b._invI * rnB * rnB;
                _normalMass[i] = kNormal > 0f ? 1f / kNormal : 0f;
                float rtA = MathUtils.Cross(_rA[i], tangent), rtB = MathUtils.Cross(_rB[i], tangent);
                float kTangent = a._invMass + b._invMass + a._invI * rtA * rtA + b._invI * rtB * rtB;
                _tangentMass[i] = kTangent > 0f ? 1f / kTangent : 0f;
                float vRel = FVector2.Dot(_normal, b._v + MathUtils.Cross(b._w, _rB[i]) - a._v - MathUtils.Cross(a._w, _rA[i]));
                _velocityBias[i] = vRel < -Settings.VelocityThreshold ? -Restitution * vRel : 0f;

                // Warm start from the last step's impulses.
                Manifold.Points[i].NormalImpulse *= dtRatio;
                Manifold.Points[i].TangentImpulse *= dtRatio;
                ApplyImpulse(a, b, i, Manifold.Points[i].NormalImpulse * _normal + Manifold.Points[i].TangentImpulse * tangent);
            }
        }

        private void ApplyImpulse(Body a, Body b, int i, FVector2 p)
        {
            a._v -= a._invMass * p;
            a._w -= a._invI * MathUtils.Cross(_rA[i], p);
            b._v += b._invMass * p;
            b._w += b._invI * MathUtils.Cross(_rB[i], p);
        }

        private FVector2 RelativeVelocity(Body a, Body b, int i)
        {
            return b._v + MathUtils.Cross(b._w, _rB[i]) - a._v - MathUtils.Cross(a._w, _rA[i]);
        }

        internal void SolveVelocityConstraints()
        {
            Body a = FixtureA.Body, b = FixtureB.Body;
            FVector2 tangent = MathUtils.Cross(_normal, 1f);
            for (int i = 0; i < Manifold.PointCount; i++)
            {
                float vt = FVector2.Dot(RelativeVelocity(a, b, i), tangent);
                float maxFriction = Friction * Manifold.Points[i].NormalImpulse;
                float old = Manifold.Points[i].TangentImpulse;
                float impulse = MathUtils.Clamp(old - _tangentMass[i] * vt, -maxFriction, maxFriction);
                Manifold.Points[i].TangentImpulse = impulse;
                ApplyImpulse(a, b, i, (impulse - old) * tangent);
            }
            // Two-point manifolds are solved one point at a time here, without the block solver
            // Farseer uses.
            for (int i = 0; i < Manifold.PointCount; i++)
            {
                float vn = FVector2.Dot(RelativeVelocity(a, b, i), _normal);
                float old = Manifold.Points[i].NormalImpulse;
                float impulse = Math.Max(old - _normalMass[i] * (vn - _velocityBias[i]), 0f);
                Manifold.Points[i].NormalImpulse = impulse;
                ApplyImpulse(a, b, i, (impulse - old) * _normal);
            }
        }

        // Pushes the bodies apart along the normal; true when the overlap is small.
        internal bool SolvePositionConstraints()
        {
            Body a = FixtureA.Body, b = FixtureB.Body;
            float minSeparation = 0f;
            for (int i = 0; i < Manifold.PointCount; i++)
            {
                Transform xfA = new Transform(), xfB = new Transform();
                xfA.q.Set(a._a);
                xfB.q.Set(b._a);
                xfA.p = a._c - MathUtils.Mul(xfA.q, a._localCenter);
                xfB.p = b._c - MathUtils.Mul(xfB.q, b._localCenter);
                FVector2 normal, point;
                float separation;
                PointAndNormal(ref xfA, ref xfB, i, out normal, out point, out separation);
                FVector2 rA = point - a._c, rB = point - b._c;
                minSeparation = Math.Min(minSeparation, separation);
                float C = MathUtils.Clamp(Settings.Baumgarte * (separation + Settings.LinearSlop), -Settings.MaxLinearCorrection, 0f);
                float rnA = MathUtils.Cross(rA, normal), rnB = MathUtils.Cross(rB, normal);
                float K = a._invMass + b._invMass + a._invI * rnA * rnA + b._invI * rnB * rnB;
                FVector2 P = (K > 0f ? -C / K : 0f) * normal;
                a._c -= a._invMass * P;
                a._a -= a._invI * MathUtils.Cross(rA, P);
                b._c += b._invMass * P;
                b._a += b._invI * MathUtils.Cross(rB, P);
            }
            return minSeparation >= -3f * Settings.LinearSlop;
        }
    }
}
