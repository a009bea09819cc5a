// Farseer replacement: solves one group of bodies joined by touching contacts and joints (FarseerPhysics.Dynamics.Island).
using System;
using System.Collections.Generic;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    internal class Island
    {
        public List<Body> Bodies = new List<Body>();
        public List<Contact> Contacts = new List<Contact>();
        public List<Joint> Joints = new List<Joint>();

        public void Clear()
        {
            Bodies.Clear();
            Contacts.Clear();
            Joints.Clear();
        }

        // Returns the number of moving bodies solved.
        public int Solve(float dt, float dtRatio, FVector2 gravity)
        {
            foreach (Body b in Bodies)
            {
                if (b.BodyType != BodyType.Dynamic) continue;
                b._v += dt * (b.GravityScale * gravity + b._invMass * b._force);
                b._w += dt * b._invI * b._torque;
                b._v *= 1f / (1f + dt * b.LinearDamping);
                b._w *= 1f / (1f + dt * b.AngularDamping);
            }

            foreach (Contact c in Contacts) c.InitVelocityConstraints(dtRatio);
            foreach (Joint j in Joints) j.InitVelocityConstraints(dt, dtRatio);
            for (int i = 0; i < Settings.VelocityIterations; i++)
            {
                foreach (Joint j in Joints) j.SolveVelocityConstraints();
                foreach (Contact c in Contacts) c.SolveVelocityConstraints();
            }

            int moving = 0;
            foreach (Body b in Bodies)
            {
                if (b.BodyType == BodyType.Static) continue;
                moving++;
                // Farseer has no such step. Here every non-static body in an island with any
                // contact has its velocity scaled by factors chosen by the sign of its vertical
                // velocity, and its spin scaled by a fixed factor.
                if (Contacts.Count > 0)
                {
                    bool up = b._v.Y > 0f;
                    b._v.Y *= up ? Settings.IslandUpVerticalFactor : Settings.IslandDownVerticalFactor;
                    b._v.X *= up ? Settings.IslandUpHorizontalFactor : Settings.IslandDownHorizontalFactor;
                    b._w *= Settings.IslandAngularFactor;
                }
                // This floor on a dynamic body's downward speed is also not part of Farseer.
                if (b.BodyType == BodyType.Dynamic && b._v.Y < Settings.MaxDropVelocityY) b._v.Y = Settings.MaxDropVelocityY;
                float translation = dt * b._v.Length();
                if (translation > Settings.MaxTranslation) b._v *= Settings.MaxTranslation / translation;
                float rotation = dt * Math.Abs(b._w);
                if (rotation > Settings.MaxRotation) b._w *= Settings.MaxRotation / rotation;
                b._c += dt * b._v;
                b._a += dt * b._w;
            }

            bool positionSolved = false;
            for (int i = 0; i < Settings.PositionIterations; i++)
            {
                bool ok = true;
                foreach (Contact c in Contacts) ok &= c.SolvePositionConstraints();
                foreach (Joint j in Joints) ok &= j.SolvePositionConstraints();
                if (ok) { positionSolved = true; break; }
            }
            foreach (Body b in Bodies) b.SynchronizeTransform();

            if (!Settings.AllowSleep) return moving;
            float minSleepTime = float.MaxValue;
            float linTol = Settings.LinearSleepTolerance, angTol = Settings.AngularSleepTolerance;
            foreach (Body b in Bodies)
            {
                if (b.BodyType == BodyType.Static) continue;
                if (!b.SleepingAllowed || b._w * b._w > angTol * angTol || b._v.LengthSquared() > linTol * linTol)
                {
                    b._sleepTime = 0f;
                    minSleepTime = 0f;
                }
                else
                {
                    b._sleepTime += dt;
                    minSleepTime = Math.Min(minSleepTime, b._sleepTime);
                }
            }
            if (minSleepTime >= Settings.TimeToSleep && positionSolved)
                foreach (Body b in Bodies) b.Awake = false;
            return moving;
        }
    }
}
