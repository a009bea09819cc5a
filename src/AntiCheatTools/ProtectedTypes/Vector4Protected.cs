/*
 * Stores a four-component vector with each component masked, and keeps a plain copy; if the
 * decoded fields disagree with that copy, the difference is reported to CheatDetector as memory
 * modification. Construction and each write mask x, y, z and w with a single key, taken either
 * from the shared table of random floats or from the instance's snapshot of it, and reads decode
 * with that key after the check. Arithmetic, comparisons and the math helpers decode their
 * operands, call UnityEngine.Vector4, and rewrap vector results as new instances. Implicit
 * conversions link it to Vector2Protected and Vector3Protected, padding missing components with
 * zero or dropping extra ones.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using AntiCheatTools.CheatDetection;
using UnityEngine;

namespace AntiCheatTools.ProtectedTypes
{
    /// <summary>
    /// The masked components and the reference copy are the SerializeField members; the key slot
    /// and key snapshot are not.
    /// </summary>
    [Serializable]
    public struct Vector4Protected
    {
        /// <summary>
        /// Overlapping a float and an int at the same offset exposes a float's raw bits for the XOR
        /// masking.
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
        /// Each struct declares its own static, so this counter is separate from the one in
        /// Vector3Protected.
        /// </summary>
        private static int sIndex;
        /// <summary>
        /// Null unless runtime key updates were allowed when the instance was built.
        /// </summary>
        private float[] mKeys;
        /// <summary>
        /// Slot of the one key that masks all four components.
        /// </summary>
        private int mIndex;

        private static bool sOverrideKeysAutomatically = true;
	    /// <summary>
	    /// This flag is not changed anywhere in this struct, so with the initializer value every
	    /// instance shares KEYS.
	    /// </summary>
	    private static bool sAllowRuntimeKeysUpdate = false;

        /// <summary>
        /// Each holds the coordinate's bits XORed with the key's bits shifted right by two.
        /// </summary>
        [SerializeField] private float mX;
        [SerializeField] private float mY;
        [SerializeField] private float mZ;
        [SerializeField] private float mW;

        /// <summary>
        /// Reference copy checked on every decode.
        /// </summary>
        [SerializeField] private UnityEngine.Vector4 mFake;

        public Vector4Protected(float x, float y, float z, float w)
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
            // Because of the pre-increment, the first instance built gets slot 1 of the ten.
            mIndex = ++sIndex % (sAllowRuntimeKeysUpdate ? mKeys : KEYS).Length;

            // Set fake value
            mFake = new UnityEngine.Vector4(x, y, z, w);

            // Set real values
            mX = CalcFloat(x, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
            mY = CalcFloat(y, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
            mZ = CalcFloat(z, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
            mW = CalcFloat(w, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
        }

        /// <summary>
        /// Three-component form: UnityEngine.Vector4(x, y, z) sets w to 0, and mW masks 0 to match.
        /// </summary>
        public Vector4Protected(float x, float y, float z) {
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
		    mFake = new Vector4(x, y, z);

		    // Set real values
		    mX = CalcFloat(x, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
		    mY = CalcFloat(y, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
		    mZ = CalcFloat(z, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
		    mW = CalcFloat(0f, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
        }
        /// <summary>
        /// Two-component form with z and w encoded as 0; the conversion from Vector2Protected uses
        /// it.
        /// </summary>
        public Vector4Protected(float x, float y)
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
            mFake = new UnityEngine.Vector4(x, y);

            // Set real values
            mX = CalcFloat(x, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
            mY = CalcFloat(y, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
            mZ = CalcFloat(0f, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
            mW = CalcFloat(0f, (sAllowRuntimeKeysUpdate ? mKeys : KEYS)[mIndex]);
        }

        /// <summary>
        /// Runs before any constructor or other static member of this type is used, so keys exist
        /// before the first instance is masked.
        /// </summary>
        static Vector4Protected()
        {
            if (sOverrideKeysAutomatically)
            {
                PrivateUpdateKeys();
            }
        }
        
        /// <summary>
        /// With updates disabled this only logs a warning. Otherwise it refills the shared table,
        /// which affects only instances created afterwards, since each instance in that mode
        /// decodes with its own copy.
        /// </summary>
        public static void UpdateKeys(){
		if(sAllowRuntimeKeysUpdate){
			PrivateUpdateKeys();
		}else{
			Debug.LogWarning("Runtime keys modification is disabled! Enable it within the script of " + typeof(Vector4Protected));
		}
        }
        private static void PrivateUpdateKeys()
        {
            // Ten keys need 1280 random bytes. Key i comes from the four bytes starting at i *
            // 128, and the remaining bytes of each block are not read.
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
        /// The key source must be the one that was active when the fields were masked, or decoding
        /// yields garbage.
        /// </summary>
        private float[] Keys => sAllowRuntimeKeysUpdate ? mKeys : KEYS;
        
        /// <summary>
        /// An all-zero struct, such as default(Vector4Protected), reads as Vector4.zero without any
        /// key lookup or tamper check.
        /// </summary>
        private bool IsDefault()
        {
            return mX == 0f && mY == 0f && mZ == 0f && mW == 0f && mFake.x == 0f && mFake.y == 0f && mFake.z == 0f && mFake.w == 0f;
        }

        /// <summary>
        /// A single differing component out of four triggers the report; the read itself still
        /// proceeds.
        /// </summary>
        private void CheckFakeChange(float key)
        {
            // Check if the memory was modified
            if (!(mFake.x == CalcFloat(mX, key) && mFake.y == CalcFloat(mY, key) && mFake.z == CalcFloat(mZ, key) && mFake.w == CalcFloat(mW, key)))
            {
                if (CheatDetector.IsDetectingMemoryModifcation)
                {
                    // Cheat detected
                    CheatDetector.DetectMemoryModification(GetType());
                }
            }
        }

        /// <summary>
        /// Advancing wraps modulo the table length, so with ten keys slot 9 becomes slot 0.
        /// </summary>
        private float GetKey(bool onSet = false)
        {
            if (onSet) mIndex = (mIndex + 1) % Keys.Length;
            return Keys[mIndex];
        }

        private UnityEngine.Vector4 Unprotected
        {
            // The check and all four decodes share the unadvanced current key.
            get { if (IsDefault()) return UnityEngine.Vector4.zero; CheckFakeChange(GetKey()); return new UnityEngine.Vector4(CalcFloat(mX, GetKey()), CalcFloat(mY, GetKey()), CalcFloat(mZ, GetKey()), CalcFloat(mW, GetKey())); }
            // Each write moves one slot forward on the x line, and y, z and w reuse that key; from
            // slot 9 the whole vector is masked with Keys[0].
            set
            {
                // Save the faked value
                mFake = value;
                
                // Set real values
                mX = CalcFloat(value.x, GetKey(true));
                mY = CalcFloat(value.y, GetKey());
                mZ = CalcFloat(value.z, GetKey());
                mW = CalcFloat(value.w, GetKey());
            }
        }

        public UnityEngine.Vector4 Value
        {
            get
            {
                // Check and get actual value
                if (IsDefault()) return UnityEngine.Vector4.zero;
                CheckFakeChange(GetKey());
                return new UnityEngine.Vector4(CalcFloat(mX, GetKey()), CalcFloat(mY, GetKey()),
                    CalcFloat(mZ, GetKey()), CalcFloat(mW, GetKey()));
            }
            set
            {
                // Fixing the slot at 0 keeps the getter, which reads Keys[mIndex], consistent with
                // the Keys[0] masking below.
                mIndex = 0;
                
                // Set fake value
                mFake.x = value.x;
                mFake.y = value.y;
                mFake.z = value.z;
                mFake.w = value.w;

                // Set real value
                mX = CalcFloat(value.x, Keys[0]);
                mY = CalcFloat(value.y, Keys[0]);
                mZ = CalcFloat(value.z, Keys[0]);
                mW = CalcFloat(value.w, Keys[0]);
            }
        }

        /// <summary>
        /// Applying the same key twice restores the value. The shift is arithmetic, so a negative
        /// key fills the top bits with ones: key -2.0f (0xC0000000) shifts to 0xF0000000, 1.0f
        /// (0x3F800000) masks to bits 0xCF800000, and masking again gives back 0x3F800000.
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
        /// Static helpers decode every operand, with a tamper check for each, before calling
        /// UnityEngine.Vector4; vector results become new instances through the implicit
        /// conversion.
        /// </summary>
        public static float Distance(Vector4Protected a, Vector4Protected b)
        {
            return UnityEngine.Vector4.Distance(a.Unprotected, b.Unprotected);
        }

        public static float Dot(Vector4Protected lhs, Vector4Protected rhs)
        {
            // The decoding happens in the implicit conversion to UnityEngine.Vector4.
            return UnityEngine.Vector4.Dot(lhs, rhs);
        }

        public override bool Equals(object other)
        {
            // Equality compares decoded values, since equal vectors are generally stored under
            // different keys.
            return other is Vector4Protected && this == (Vector4Protected) other;
        }

        public override int GetHashCode()
        {
            return Unprotected.GetHashCode();
        }

        public static Vector4Protected Lerp(Vector4Protected from, Vector4Protected to, float t)
        {
            return UnityEngine.Vector4.Lerp(from.Unprotected, to.Unprotected, t);
        }

        public static float Magnitude(Vector4Protected value)
        {
            return UnityEngine.Vector4.Magnitude(value.Unprotected);
        }

        public static Vector4Protected Max(Vector4Protected lhs, Vector4Protected rhs)
        {
            return UnityEngine.Vector4.Max(lhs.Unprotected, rhs.Unprotected);
        }

        public static Vector4Protected Min(Vector4Protected lhs, Vector4Protected rhs)
        {
            return UnityEngine.Vector4.Min(lhs.Unprotected, rhs.Unprotected);
        }

        public static Vector4Protected MoveTowards(Vector4Protected current, Vector4Protected target, float maxDistanceDelta)
        {
            return UnityEngine.Vector4.MoveTowards(current.Unprotected, target.Unprotected, maxDistanceDelta);
        }

        public void Normalize()
        {
            // Writes back through the setter on this struct, so calling it on a copy does not
            // affect the original.
            Unprotected = Unprotected.normalized;
        }

        public static Vector4Protected Project(Vector4Protected vector, Vector4Protected onNormal)
        {
            return UnityEngine.Vector4.Project(vector.Unprotected, onNormal.Unprotected);
        }
        
        public void Scale(Vector4Protected scale)
        {
            // The decoded vector is converted into a temporary protected instance for the static
            // overload, and the result is then written back through the setter.
            Unprotected = Scale(Unprotected, scale);
        }

        /// <summary>
        /// Scales a vector by another vector
        /// </summary>
        /// <param name="a">Vector a</param>
        /// <param name="b">Vector b</param>
        /// <returns>Scaled vector</returns>
        public static Vector4Protected Scale(Vector4Protected a, Vector4Protected b)
        {
            return UnityEngine.Vector4.Scale(a.Unprotected, b.Unprotected);
        }

        public void Set(float new_x, float new_y, float new_z, float new_w)
        {
            // Replaces all four components in one write, with a single key advance.
            Unprotected = new Vector4(new_x, new_y, new_z, new_w);
        }

        public static float SqrMagnitude(Vector4Protected a)
        {
            return UnityEngine.Vector4.SqrMagnitude(a.Unprotected);
        }

        public override string ToString()
        {
            return Unprotected.ToString();
        }

        public string ToString(string format)
        {
            return Unprotected.ToString(format);
        }

        // Properties

        public float magnitude
        {
            get { return Unprotected.magnitude; }
        }

        public Vector4Protected normalized
        {
            // Returns a new instance with its own key slot.
            get { return Unprotected.normalized; }
        }

        public static Vector4Protected one
        {
            // Each read creates a new instance and advances the shared counter.
            get { return new UnityEngine.Vector4(1f, 1f, 1f, 1f); }
        }

        public float sqrMagnitude
        {
            get { return Unprotected.sqrMagnitude; }
        }

        public static Vector4Protected zero
        {
            get { return new UnityEngine.Vector4(0f, 0f, 0f, 0f); }
        }

        public float this[int index]
        {
            get
            {
                // Indices 0 to 3 map to x, y, z and w; anything else throws.
                switch(index)
                {
                    case 0: return x;
                    case 1: return y;
                    case 2: return z;
                    case 3: return w;
                    default:
                        throw new ArgumentOutOfRangeException("The index " + index + " is not allowed for accessing the components of a Vector4Protected");
                }
            }
            set
            {
                switch(index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    case 2: z = value; break;
                    case 3: w = value; break;
                    default:
                        throw new ArgumentOutOfRangeException("The index " + index + " is not allowed for accessing the components of a Vector4Protected");
                }
            }
        }

        public float x
        {
            get { return Unprotected.x; }
            // Updating one component decodes the other three and re-masks all four with the next
            // key.
            set { Unprotected = new Vector4(value, Unprotected.y, Unprotected.z, Unprotected.w); }
        }

        public float y
        {
            get { return Unprotected.y; }
            set { Unprotected = new Vector4(Unprotected.x, value, Unprotected.z, Unprotected.w); }
        }

        public float z
        {
            get { return Unprotected.z; }
            set { Unprotected = new Vector4(Unprotected.x, Unprotected.y, value, Unprotected.w); }
        }

        public float w
        {
            get { return Unprotected.w; }
            set { Unprotected = new Vector4(Unprotected.x, Unprotected.y, Unprotected.z, value); }
        }

        public static Vector4Protected operator -(Vector4Protected a)
        {
            // Each operator decodes its operands, applies the UnityEngine.Vector4 operator, and
            // wraps the result in a new instance.
            return -a.Unprotected;
        }

        public static Vector4Protected operator -(Vector4Protected a, Vector4Protected b)
        {
            return a.Unprotected - b.Unprotected;
        }

        public static Vector4Protected operator -(UnityEngine.Vector4 a, Vector4Protected b)
        {
            return a - b.Unprotected;
        }

        public static Vector4Protected operator -(Vector4Protected a, UnityEngine.Vector4 b)
        {
            return a.Unprotected - b;
        }

        public static bool operator !=(Vector4Protected lhs, Vector4Protected rhs)
        {
            // Comparisons use UnityEngine.Vector4's operators on decoded values.
            return (lhs.Unprotected != rhs.Unprotected);
        }

        public static bool operator !=(UnityEngine.Vector4 lhs, Vector4Protected rhs)
        {
            return (lhs != rhs.Unprotected);
        }

        public static bool operator !=(Vector4Protected lhs, UnityEngine.Vector4 rhs)
        {
            return (lhs.Unprotected != rhs);
        }

        public static Vector4Protected operator *(float d, Vector4Protected a)
        {
            return d * a.Unprotected;
        }

        public static Vector4Protected operator *(Vector4Protected a, float d)
        {
            return a.Unprotected * d;
        }

        public static Vector4Protected operator /(Vector4Protected a, float d)
        {
            return a.Unprotected / d;
        }

        public static Vector4Protected operator +(Vector4Protected a, Vector4Protected b)
        {
            return a.Unprotected + b.Unprotected;
        }

        public static Vector4Protected operator +(UnityEngine.Vector4 a, Vector4Protected b)
        {
            return a + b.Unprotected;
        }

        public static Vector4Protected operator +(Vector4Protected a, UnityEngine.Vector4 b)
        {
            return a.Unprotected + b;
        }

        public static bool operator ==(Vector4Protected lhs, Vector4Protected rhs)
        {
            return (lhs.Unprotected == rhs.Unprotected);
        }

        public static bool operator ==(UnityEngine.Vector4 lhs, Vector4Protected rhs)
        {
            return (lhs == rhs.Unprotected);
        }

        public static bool operator ==(Vector4Protected lhs, UnityEngine.Vector4 rhs)
        {
            return (lhs.Unprotected == rhs);
        }

        public static implicit operator Vector4Protected(Vector2Protected v)
        {
            // Reads the two components through Vector2Protected's indexer and passes them to the
            // two-argument constructor, which encodes z and w as 0.
            return new Vector4Protected(v[0], v[1]);
        }

        public static implicit operator Vector4Protected(Vector3Protected v){
            // Reads x, y and z through Vector3Protected's indexer; w becomes 0 through the
            // three-argument constructor.
            return new Vector4Protected(v[0], v[1], v[2]);
        }

        public static implicit operator Vector3Protected (Vector4Protected v){
            // Drops w; the new Vector3Protected takes its own key slot from that struct's counter.
            return new Vector3Protected(v[0], v[1], v[2]);
        }

        public static implicit operator Vector2Protected (Vector4Protected v){
            // Passes only the first two components, so z and w are dropped.
            return new Vector2Protected(v[0], v[1]);
        }

        public static implicit operator Vector4Protected(UnityEngine.Vector4 obj)
        {
            // Each conversion runs the four-argument constructor and takes a new slot from the
            // shared counter.
            return new Vector4Protected(obj.x, obj.y, obj.z, obj.w);
        }

        /// <summary>
        /// Cast from protected to value
        /// </summary>
        /// <param name="obj">Protected</param>
        /// <returns>Value</returns>
        public static implicit operator UnityEngine.Vector4(Vector4Protected obj)
        {
            // Decoding here performs the usual tamper check.
            return obj.Unprotected;
        }
    }
}
