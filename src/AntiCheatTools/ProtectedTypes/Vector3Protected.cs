/*
 * Keeps a 3D vector in memory only in masked form: each component is stored as its float bits
 * XORed with a key, next to a plain copy that acts as a tripwire. Reads go through the private
 * Unprotected property, which decodes the masked fields, compares them with the plain copy,
 * reports any mismatch to CheatDetector, and then returns the decoded vector. Writes store the
 * plain copy and re-mask all three components with one key from a table of ten random floats that
 * the static constructor fills. Each math helper and operator decodes its operands, delegates to
 * UnityEngine.Vector3, and wraps vector results back into new protected instances through the
 * implicit conversion.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using AntiCheatTools.CheatDetection;
using UnityEngine;


namespace AntiCheatTools.ProtectedTypes
{
    /// <summary>
    /// Only the masked components and the plain copy carry SerializeField; the key slot and key
    /// snapshot are private fields without that attribute.
    /// </summary>
    [Serializable]
    public struct Vector3Protected
    {
        /// <summary>
        /// Both fields sit at offset 0, so writing f and reading i reinterprets the same four bytes
        /// as an int with no numeric conversion; CalcFloat relies on this to XOR float bit
        /// patterns.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct floatAsIntStruct
        {
            [FieldOffset(0)]
            public float f;

            [FieldOffset(0)]
            public int i;
        }
        
        // Placeholder values; replaced by PrivateUpdateKeys when the type is first used
        private static readonly float[] KEYS = new float[10];

        /// <summary>
        /// Counter shared by all instances of this struct. Each constructor pre-increments it and
        /// takes it modulo the key count, so the first instance uses slot 1, the second slot 2, and
        /// the tenth wraps to slot 0.
        /// </summary>
        private static int sIndex;
        /// <summary>
        /// Snapshot of the key table, filled only when runtime key updates are allowed at
        /// construction; otherwise null, and the shared KEYS table is used instead.
        /// </summary>
        private float[] mKeys;
        /// <summary>
        /// Slot of the key that currently masks mX, mY and mZ; every write path masks all three
        /// components with this one key.
        /// </summary>
        private int mIndex;

        /// <summary>
        /// Both flags are set only by their initializers in this struct, so with these values the
        /// static constructor fills KEYS and UpdateKeys only logs a warning.
        /// </summary>
        private static bool sOverrideKeysAutomatically = true;
	    private static bool sAllowRuntimeKeysUpdate = false;

        /// <summary>
        /// Masked components: each holds the coordinate's bits XORed with the current key's bits
        /// shifted right by two, so the stored floats differ from the real ones.
        /// </summary>
        [SerializeField] private float mX;
        [SerializeField] private float mY;
        [SerializeField] private float mZ;

        /// <summary>
        /// Plain copy of the last value written; every decode compares against it to detect an edit
        /// to either the masked fields or this copy.
        /// </summary>
        [SerializeField] private UnityEngine.Vector3 mFake;

        public Vector3Protected(float x, float y, float z)
        {
            // Prepare key stuff
            if (sAllowRuntimeKeysUpdate)
	    {
		    // Copying the table means a later UpdateKeys call cannot change the key this instance
		    // was masked with.
		    mKeys = new float[KEYS.Length];
		    KEYS.CopyTo(mKeys, 0);
	    }
	    else 
	    {
		    mKeys = null; 
	    }
            // Picks this instance's key slot from the shared counter; with 10 keys, the 23rd
            // instance created gets slot 3.
            mIndex = ++sIndex % (sAllowRuntimeKeysUpdate ? mKeys : KEYS).Length;

            // Set fake value
            mFake = new UnityEngine.Vector3(x, y, z);

            // Set real values
            mX = CalcFloat(x, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
            mY = CalcFloat(y, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
            mZ = CalcFloat(z, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
        }
        /// <summary>
        /// Two-component form; z is encoded as 0, so it still matches the plain copy, whose z is
        /// also 0.
        /// </summary>
        public Vector3Protected(float x, float y)
        {
            // Prepare key stuff
            if (sAllowRuntimeKeysUpdate)
	    {
		    mKeys = new float[KEYS.Length];
		    KEYS.CopyTo(mKeys, 0);
	    }
	    else 
	    {
		    mKeys = null; 
	    }
            mIndex = ++sIndex % (sAllowRuntimeKeysUpdate ? mKeys : KEYS).Length;

            // Set fake value
            mFake = new UnityEngine.Vector3(x, y);

            // Set real values
            mX = CalcFloat(x, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
            mY = CalcFloat(y, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
            mZ = CalcFloat(0f, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
        }

        /// <summary>
        /// Static field initializers run before this body, so KEYS is already allocated and the
        /// flag is already true when the keys are generated.
        /// </summary>
        static Vector3Protected()
        {
            if (sOverrideKeysAutomatically)
            {
                PrivateUpdateKeys();
            }
        }
        
        /// <summary>
        /// Regenerates the shared table only when runtime updates are allowed. In that mode each
        /// instance decodes with its own snapshot, so existing instances keep their keys and only
        /// instances built afterwards copy the new ones.
        /// </summary>
        public static void UpdateKeys(){
		if(sAllowRuntimeKeysUpdate){
			PrivateUpdateKeys();
		}else{
			Debug.LogWarning("Runtime keys modification is disabled! Enable it within the script of " + typeof(Vector3Protected));
		}
        }
        private static void PrivateUpdateKeys()
        {
            // Draws 128 random bytes per key and reads each key from the first four bytes of its
            // block; for 10 keys they come from offsets 0, 128, …, 1152.
            var data = new Byte[128 * KEYS.Length];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(data);
            }
            
            for (var i = 0; i < KEYS.Length; i++)
            {
                KEYS[i] = System.BitConverter.ToSingle(data, i * 128);
            }
        }

        /// <summary>
        /// Chooses the table this instance decodes with: its own snapshot when runtime updates are
        /// on, otherwise the shared KEYS.
        /// </summary>
        private float[] Keys => sAllowRuntimeKeysUpdate ? mKeys : KEYS;
        
        /// <summary>
        /// True only when every field is zero, as in default(Vector3Protected). The getters then
        /// return the zero vector without running the check or reading keys. A constructed zero
        /// vector normally does not match, because encoding 0 yields the key's shifted bits.
        /// </summary>
        private bool IsDefault()
        {
            return mX == 0f && mY == 0f && mZ == 0f && mFake.x == 0f && mFake.y == 0f && mFake.z == 0f;
        }

        /// <summary>
        /// Decoding with the same key must reproduce the plain copy exactly, so any differing
        /// component means the fields were changed outside the setters. The mismatch is only
        /// reported, and only while detection is enabled; the caller still returns the decoded
        /// value.
        /// </summary>
        private void CheckFakeChange(float key)
        {
            // Check if the memory was modified
            if (!(mFake.x == CalcFloat(mX, key) && mFake.y == CalcFloat(mY, key) && mFake.z == CalcFloat(mZ, key)))
            {
                if (CheatDetector.IsDetectingMemoryModifcation)
                {
                    // Cheat detected
                    CheatDetector.DetectMemoryModification(GetType());
                }
            }
        }

        /// <summary>
        /// With onSet it first moves to the next slot, wrapping at the table length (slot 9 becomes
        /// 0 with 10 keys). Without it the current key is returned unchanged, so several reads
        /// inside one getter all use the same key.
        /// </summary>
        private float GetKey(bool onSet = false)
        {
            if (onSet) mIndex = (mIndex + 1) % Keys.Length;
            return Keys[mIndex];
        }

        private UnityEngine.Vector3 Unprotected
        {
            // The check and all three decodes call GetKey without advancing, so they all use the
            // key the fields were masked with.
            get { if (IsDefault()) return UnityEngine.Vector3.zero; CheckFakeChange(GetKey()); return new UnityEngine.Vector3(CalcFloat(mX, GetKey()), CalcFloat(mY, GetKey()), CalcFloat(mZ, GetKey())); }
            // Each write re-masks with the next key: if mIndex is 3, the x line advances it to 4,
            // and x, y and z are all masked with Keys[4]. Only the first component may advance the
            // slot, because decoding assumes a single key for all three.
            set
            {
                // Save the faked value
                mFake = value;
                
                // Set real values
                mX = CalcFloat(value.x, GetKey(true));
                mY = CalcFloat(value.y, GetKey());
                mZ = CalcFloat(value.z, GetKey());
            }
        }

        public UnityEngine.Vector3 Value
        {
            get
            {
                // Check and get actual value
                if (IsDefault()) return UnityEngine.Vector3.zero;
                CheckFakeChange(GetKey());
                return new UnityEngine.Vector3(CalcFloat(mX, GetKey()), CalcFloat(mY, GetKey()),
                    CalcFloat(mZ, GetKey()));
            }
            set
            {
                // Resets the slot to 0 and masks with Keys[0], so the getter, which reads
                // Keys[mIndex], decodes with the same key.
                mIndex = 0;
                
                // Set fake value
                mFake.x = value.x;
                mFake.y = value.y;
                mFake.z = value.z;

                // Set real value
                mX = CalcFloat(value.x, Keys[0]);
                mY = CalcFloat(value.y, Keys[0]);
                mZ = CalcFloat(value.z, Keys[0]);
            }
        }

        /// <summary>
        /// XORs the value's bit pattern with the key's bits shifted right by two, and returns the
        /// result reinterpreted as a float. XOR undoes itself, so the same call both masks and
        /// unmasks. Example: key 2.0f (bits 0x40000000) shifts to 0x10000000; 1.0f (0x3F800000)
        /// becomes bits 0x2F800000, and a second call restores 0x3F800000.
        /// </summary>
        private static float CalcFloat(float value, float key)
        {
            floatAsIntStruct floatAsInt = new floatAsIntStruct();
            floatAsInt.f = value;

            floatAsIntStruct floatAsIntKey = new floatAsIntStruct();
            floatAsIntKey.f = key;

            floatAsInt.i = floatAsInt.i ^ (floatAsIntKey.i >> 2);

            return floatAsInt.f;
        }

        /// <summary>
        /// Like the other static helpers, this decodes both operands, running the tamper check on
        /// each, and delegates to UnityEngine.Vector3. Helpers that return a vector convert the
        /// result into a new instance, which takes the next key slot.
        /// </summary>
        public static float Angle(Vector3Protected from, Vector3Protected to)
        {
            return UnityEngine.Vector3.Angle(from.Unprotected, to.Unprotected);
        }

        public static Vector3Protected ClampMagnitude(Vector3Protected vector, float maxLength)
        {
            return UnityEngine.Vector3.ClampMagnitude(vector.Unprotected, maxLength);
        }

        public static Vector3Protected Cross(Vector3Protected lhs, Vector3Protected rhs)
        {
            return UnityEngine.Vector3.Cross(lhs.Unprotected, rhs.Unprotected);
        }

        public static float Distance(Vector3Protected a, Vector3Protected b)
        {
            return UnityEngine.Vector3.Distance(a.Unprotected, b.Unprotected);
        }

        public static float Dot(Vector3Protected lhs, Vector3Protected rhs)
        {
            // The operands are converted implicitly to UnityEngine.Vector3, which decodes them
            // through Unprotected.
            return UnityEngine.Vector3.Dot(lhs, rhs);
        }

        public override bool Equals(object other)
        {
            // Compares decoded vectors, not stored fields, because equal vectors are usually
            // masked with different keys.
            return other is Vector3Protected && this == (Vector3Protected) other;
        }

        public override int GetHashCode()
        {
            // Hashes the decoded vector, because the stored fields depend on the key.
            return Unprotected.GetHashCode();
        }

        public static Vector3Protected Lerp(Vector3Protected from, Vector3Protected to, float t)
        {
            return UnityEngine.Vector3.Lerp(from.Unprotected, to.Unprotected, t);
        }

        public static float Magnitude(Vector3Protected value)
        {
            return UnityEngine.Vector3.Magnitude(value.Unprotected);
        }

        public static Vector3Protected Max(Vector3Protected lhs, Vector3Protected rhs)
        {
            return UnityEngine.Vector3.Max(lhs.Unprotected, rhs.Unprotected);
        }

        public static Vector3Protected Min(Vector3Protected lhs, Vector3Protected rhs)
        {
            return UnityEngine.Vector3.Min(lhs.Unprotected, rhs.Unprotected);
        }

        public static Vector3Protected MoveTowards(Vector3Protected current, Vector3Protected target, float maxDistanceDelta)
        {
            return UnityEngine.Vector3.MoveTowards(current.Unprotected, target.Unprotected, maxDistanceDelta);
        }

        public void Normalize()
        {
            // Writes back through the setter, which moves to the next key. Because this is a
            // struct, calling it on a copy such as a property result leaves the original
            // unchanged.
            Unprotected = Unprotected.normalized;
        }

        public static void OrthoNormalize(ref Vector3Protected normal, ref Vector3Protected tangent)
        {
            // Unity's method needs ref UnityEngine.Vector3 arguments, so the values are decoded
            // into locals and written back as newly masked instances.
            UnityEngine.Vector3 newNormal = normal.Unprotected;
            UnityEngine.Vector3 newTangent = tangent.Unprotected;
            UnityEngine.Vector3.OrthoNormalize(ref newNormal, ref newTangent);
            normal = newNormal;
            tangent = newTangent;
        }

        public static void OrthoNormalize(ref Vector3Protected normal, ref Vector3Protected tangent,
            ref Vector3Protected binormal)
        {
            UnityEngine.Vector3 newNormal = normal.Unprotected;
            UnityEngine.Vector3 newTangent = tangent.Unprotected;
            UnityEngine.Vector3 newBinormal = binormal.Unprotected;
            UnityEngine.Vector3.OrthoNormalize(ref newNormal, ref newTangent, ref newBinormal);
            normal = newNormal;
            tangent = newTangent;
            binormal = newBinormal;
        }

        public static Vector3Protected Project(Vector3Protected vector, Vector3Protected onNormal)
        {
            return UnityEngine.Vector3.Project(vector.Unprotected, onNormal.Unprotected);
        }

        public static Vector3Protected ProjectOnPlane(Vector3Protected vector, Vector3Protected planeNormal)
        {
            return UnityEngine.Vector3.ProjectOnPlane(vector.Unprotected, planeNormal.Unprotected);
        }

        public static Vector3Protected Reflect(Vector3Protected inDirection, Vector3Protected inNormal)
        {
            return UnityEngine.Vector3.Reflect(inDirection.Unprotected, inNormal.Unprotected);
        }

        public static Vector3Protected RotateTowards(Vector3Protected current, Vector3Protected target, float maxRadiansDelta, float maxMagnitudeDelta)
        {
            return UnityEngine.Vector3.RotateTowards(current.Unprotected, target.Unprotected, maxRadiansDelta, maxMagnitudeDelta);
        }

        public void Scale(Vector3Protected scale)
        {
            // The decoded vector is converted back into a protected instance to match the static
            // overload, and the result is assigned through the setter.
            Unprotected = Scale(Unprotected, scale);
        }

        /// <summary>
        /// Scales a vector by another vector
        /// </summary>
        /// <param name="a">Vector a</param>
        /// <param name="b">Vector b</param>
        /// <returns>Scaled vector</returns>
        public static Vector3Protected Scale(Vector3Protected a, Vector3Protected b)
        {
            return UnityEngine.Vector3.Scale(a.Unprotected, b.Unprotected);
        }

        public void Set(float new_x, float new_y, float new_z)
        {
            Unprotected = new UnityEngine.Vector3(new_x, new_y, new_z);
        }

        public static Vector3Protected Slerp(Vector3Protected from, Vector3Protected to, float t)
        {
            return UnityEngine.Vector3.Slerp(from.Unprotected, to.Unprotected, t);
        }

        public static Vector3Protected SmoothDamp(Vector3Protected current, Vector3Protected target, ref Vector3Protected currentVelocity, float smoothTime)
        {
            // Velocity is decoded into a local for Unity's ref parameter and written back as a new
            // instance, so the caller's velocity gets a fresh key slot on every call.
            UnityEngine.Vector3 newCurrentVelocity = currentVelocity.Unprotected;
            UnityEngine.Vector3 result = UnityEngine.Vector3.SmoothDamp(current.Unprotected, target.Unprotected, ref newCurrentVelocity, smoothTime);
            currentVelocity = newCurrentVelocity;
            return result;
        }

        public static Vector3Protected SmoothDamp(Vector3Protected current, Vector3Protected target, ref Vector3Protected currentVelocity, float smoothTime, float maxSpeed)
        {
            UnityEngine.Vector3 newCurrentVelocity = currentVelocity.Unprotected;
            UnityEngine.Vector3 result = UnityEngine.Vector3.SmoothDamp(current.Unprotected, target.Unprotected, ref newCurrentVelocity, smoothTime, maxSpeed);
            currentVelocity = newCurrentVelocity;
            return result;
        }

        public static Vector3Protected SmoothDamp(Vector3Protected current, Vector3Protected target, ref Vector3Protected currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
        {
            UnityEngine.Vector3 newCurrentVelocity = currentVelocity.Unprotected;
            UnityEngine.Vector3 result = UnityEngine.Vector3.SmoothDamp(current.Unprotected, target.Unprotected, ref newCurrentVelocity, smoothTime, maxSpeed, deltaTime);
            currentVelocity = newCurrentVelocity;
            return result;
        }

        public static float SqrMagnitude(Vector3Protected a)
        {
            return UnityEngine.Vector3.SqrMagnitude(a.Unprotected);
        }

        public override string ToString()
        {
            // Formats the decoded vector, so printing also runs the tamper check.
            return Unprotected.ToString();
        }

        public string ToString(string format)
        {
            return Unprotected.ToString(format);
        }

        // Properties
        public static Vector3Protected back
        {
            // Each read builds a fresh instance through the implicit conversion, which advances
            // the shared counter like any constructor call.
            get { return new UnityEngine.Vector3(0f, 0f, -1f); }
        }

        public static Vector3Protected down
        {
            get { return new UnityEngine.Vector3(0f, -1f, 0f); }
        }

        public static Vector3Protected forward
        {
            get { return new UnityEngine.Vector3(0f, 0f, 1f); }
        }

        public static Vector3Protected left
        {
            get { return new UnityEngine.Vector3(-1f, 0f, 0f); }
        }

        public float magnitude
        {
            get { return Unprotected.magnitude; }
        }

        public Vector3Protected normalized
        {
            get { return Unprotected.normalized; }
        }

        public static Vector3Protected one
        {
            get { return new UnityEngine.Vector3(1f, 1f, 1f); }
        }

        public static Vector3Protected right
        {
            get { return new UnityEngine.Vector3(1f, 0f, 0f); }
        }

        public float sqrMagnitude
        {
            get { return Unprotected.sqrMagnitude; }
        }

        public static Vector3Protected up
        {
            get { return new UnityEngine.Vector3(0f, 1f, 0f); }
        }

        public static Vector3Protected zero
        {
            get { return new UnityEngine.Vector3(0f, 0f, 0f); }
        }

        public float this[int index]
        {
            get
            {
                // Maps 0, 1 and 2 to x, y and z, and throws for any other index. The setter goes
                // through the component properties, so each write re-masks the whole vector.
                switch(index)
                {
                    case 0: return x;
                    case 1: return y;
                    case 2: return z;
                    default:
                        throw new ArgumentOutOfRangeException("The index " + index + " is not allowed for accessing the components of a Vector3Protected");
                }
            }
            set
            {
                switch(index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    case 2: z = value; break;
                    default:
                        throw new ArgumentOutOfRangeException("The index " + index + " is not allowed for accessing the components of a Vector3Protected");
                }
            }
        }

        public float x
        {
            get { return Unprotected.x; }
            // Changing one component decodes the other two, running a tamper check on each read,
            // then writes the whole vector through the setter with the next key.
            set { Unprotected = new UnityEngine.Vector3(value, Unprotected.y, Unprotected.z); }
        }

        public float y
        {
            get { return Unprotected.y; }
            set { Unprotected = new UnityEngine.Vector3(Unprotected.x, value, Unprotected.z); }
        }

        public float z
        {
            get { return Unprotected.z; }
            set { Unprotected = new UnityEngine.Vector3(Unprotected.x, Unprotected.y, value); }
        }

        public static Vector3Protected operator -(Vector3Protected a)
        {
            // Each operator decodes its operands, applies the UnityEngine.Vector3 operator, and
            // wraps the result in a new instance.
            return -a.Unprotected;
        }

        public static Vector3Protected operator -(Vector3Protected a, Vector3Protected b)
        {
            return a.Unprotected - b.Unprotected;
        }

        public static Vector3Protected operator -(UnityEngine.Vector3 a, Vector3Protected b)
        {
            return a - b.Unprotected;
        }

        public static Vector3Protected operator -(Vector3Protected a, UnityEngine.Vector3 b)
        {
            return a.Unprotected - b;
        }

        public static bool operator !=(Vector3Protected lhs, Vector3Protected rhs)
        {
            // Both comparison families delegate to UnityEngine.Vector3's operators on decoded
            // values.
            return (lhs.Unprotected != rhs.Unprotected);
        }

        public static bool operator !=(UnityEngine.Vector3 lhs, Vector3Protected rhs)
        {
            return (lhs != rhs.Unprotected);
        }

        public static bool operator !=(Vector3Protected lhs, UnityEngine.Vector3 rhs)
        {
            return (lhs.Unprotected != rhs);
        }
        
        public static Vector3Protected operator *(float d, Vector3Protected a)
        {
            return d * a.Unprotected;
        }

        public static Vector3Protected operator *(Vector3Protected a, float d)
        {
            return a.Unprotected * d;
        }

        public static Vector3Protected operator /(Vector3Protected a, float d)
        {
            return a.Unprotected / d;
        }

        public static Vector3Protected operator +(Vector3Protected a, Vector3Protected b)
        {
            return a.Unprotected + b.Unprotected;
        }

        public static Vector3Protected operator +(UnityEngine.Vector3 a, Vector3Protected b)
        {
            return a + b.Unprotected;
        }

        public static Vector3Protected operator +(Vector3Protected a, UnityEngine.Vector3 b)
        {
            return a.Unprotected + b;
        }

        public static bool operator ==(Vector3Protected lhs, Vector3Protected rhs)
        {
            return (lhs.Unprotected == rhs.Unprotected);
        }

        public static bool operator ==(UnityEngine.Vector3 lhs, Vector3Protected rhs)
        {
            return (lhs == rhs.Unprotected);
        }

        public static bool operator ==(Vector3Protected lhs, UnityEngine.Vector3 rhs)
        {
            return (lhs.Unprotected == rhs);
        }

        public static implicit operator Vector3Protected(UnityEngine.Vector3 obj)
        {
            // Goes through the three-argument constructor, so each conversion takes a new key slot
            // from the shared counter.
            return new Vector3Protected(obj.x, obj.y, obj.z);
        }

        /// <summary>
        /// Cast from protected to value
        /// </summary>
        /// <param name="obj">Protected</param>
        /// <returns>Value</returns>
        public static implicit operator UnityEngine.Vector3(Vector3Protected obj)
        {
            // Decoding here runs the same tamper check as every other read.
            return obj.Unprotected;
        }
    }
}
