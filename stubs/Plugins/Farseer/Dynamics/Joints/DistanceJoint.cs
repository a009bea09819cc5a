// Farseer replacement: keeps two anchor points at a distance, rigid or as a spring (FarseerPhysics.Dynamics.Joints.DistanceJoint).
using System;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Joints
{
    /// <summary>
    /// Keeps two anchors at Length, which is set to their distance when the joint is built. Each
    /// velocity pass pushes equal and opposite impulses along the anchor line, after first
    /// reapplying the previous step's impulse scaled by dtRatio. A Frequency above zero makes the
    /// joint a spring through gamma and bias. Only rigid joints correct positions, with each
    /// correction clamped to MaxLinearCorrection.
    /// </summary>
    public class DistanceJoint : Joint
    {
        public FVector2 LocalAnchorA;
        public FVector2 LocalAnchorB;
        public float Length;
        // Spring frequency in Hz; 0 makes the joint rigid.
        public float Frequency;
        public float DampingRatio;

        private FVector2 _u, _rA, _rB;
        private float _mass, _impulse, _gamma, _bias;

        // Anchors in the bodies' local frames; the length is their present distance.
        public DistanceJoint(Body bodyA, Body bodyB, FVector2 localAnchorA, FVector2 localAnchorB) : base(bodyA, bodyB)
        {
            LocalAnchorA = localAnchorA;
            LocalAnchorB = localAnchorB;
            Length = (WorldAnchorB - WorldAnchorA).Length();
        }

        public FVector2 WorldAnchorA { get { return MathUtils.Mul(ref BodyA._xf, LocalAnchorA); } }
        public FVector2 WorldAnchorB { get { return MathUtils.Mul(ref BodyB._xf, LocalAnchorB); } }

        private void Anchors(out FVector2 rA, out FVector2 rB, out FVector2 u)
        {
            Body a = BodyA, b = BodyB;
            rA = MathUtils.Mul(new Rot(a._a), LocalAnchorA - a._localCenter);
            rB = MathUtils.Mul(new Rot(b._a), LocalAnchorB - b._localCenter);
            u = b._c + rB - a._c - rA;
        }

        internal override void InitVelocityConstraints(float dt, float dtRatio)
        {
            Body a = BodyA, b = BodyB;
            Anchors(out _rA, out _rB, out _u);
            float length = _u.Length();
            _u = length > Settings.LinearSlop ? _u / length : FVector2.Zero;
            float crA = MathUtils.Cross(_rA, _u), crB = MathUtils.Cross(_rB, _u);
            float invMass = a._invMass + a._invI * crA * crA + b._invMass + b._invI * crB * crB;
            _mass = invMass != 0f ? 1f / invMass : 0f;
            _gamma = _bias = 0f;
            if (Frequency > 0f)
            {
                float omega = 2f * (float)Math.PI * Frequency;
                float d = 2f * _mass * DampingRatio * omega, k = _mass * omega * omega;
                _gamma = dt * (d + dt * k);
                _gamma = _gamma != 0f ? 1f / _gamma : 0f;
                _bias = (length - Length) * dt * k * _gamma;
                invMass += _gamma;
                _mass = invMass != 0f ? 1f / invMass : 0f;
            }
            _impulse *= dtRatio;
            Apply(_impulse * _u);
        }

        private void Apply(FVector2 p)
        {
            BodyA._v -= BodyA._invMass * p;
            BodyA._w -= BodyA._invI * MathUtils.Cross(_rA, p);
            BodyB._v += BodyB._invMass * p;
            BodyB._w += BodyB._invI * MathUtils.Cross(_rB, p);
        }

        internal override void SolveVelocityConstraints()
        {
            FVector2 vpA = BodyA._v + MathUtils.Cross(BodyA._w, _rA);
            FVector2 vpB = BodyB._v + MathUtils.Cross(BodyB._w, _rB);
            float impulse = -_mass * (FVector2.Dot(_u, vpB - vpA) + _bias + _gamma * _impulse);
            _impulse += impulse;
            Apply(impulse * _u);
        }

        internal override bool SolvePositionConstraints()
        {
            if (Frequency > 0f) return true;
            Body a = BodyA, b = BodyB;
            FVector2 rA, rB, u;
            Anchors(out rA, out rB, out u);
            float length = u.Length();
            if (length > 0f) u /= length;
            float C = MathUtils.Clamp(length - Length, -Settings.MaxLinearCorrection, Settings.MaxLinearCorrection);
            FVector2 p = -_mass * C * u;
            a._c -= a._invMass * p;
            a._a -= a._invI * MathUtils.Cross(rA, p);
            b._c += b._invMass * p;
            b._a += b._invI * MathUtils.Cross(rB, p);
            return Math.Abs(C) < Settings.LinearSlop;
        }
    }
}
