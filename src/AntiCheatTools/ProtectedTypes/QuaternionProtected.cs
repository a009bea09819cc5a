using System;
using UnityEngine;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using AntiCheatTools.CheatDetection;

namespace AntiCheatTools.ProtectedTypes
{
    /// <summary>
    /// Quaternion ML protected.
    /// </summary>
    [Serializable]
    public struct QuaternionProtected
    {
        #region Protection Client Values
        /// <summary>
        /// Our random keys.
        /// </summary>
        private static readonly float[] KEYS =
        {
            0f,
            0f,
            0f,
            0f,
            0f,
            0f,
            0f,
            0f,
            0f,
            0f
        };

        /// <summary>
        /// Our random keys index.
        /// </summary>
        private static int sIndex;

        /// <summary>
        /// Should be keys overridden automatically, from the default ones or at runtime?
        /// If you want to regenerate them, please call UpdateKeys() manually!
        /// </summary>
        private static bool sOverrideKeysAutomatically = true;

        /// <summary>
        /// Allow updating keys at runtime?
        /// </summary>
        private static bool sAllowRuntimeKeysUpdate = false;
        #endregion

        #region Protection ML Real Values
        /// <summary>
        /// Our random keys.
        /// </summary>
        private float[] mKeys;

        /// <summary>
        /// Our random key for current protection.
        /// </summary>
        private int mIndex;

        /// <summary>
        /// Safeguard 'x'.
        /// </summary>
        [SerializeField]
        private float mX;

        /// <summary>
        /// Safeguard 'y'.
        /// </summary>
        [SerializeField]
        private float mY;

        /// <summary>
        /// Safeguard 'z'.
        /// </summary>
        [SerializeField]
        private float mZ;

        /// <summary>
        /// Safeguard 'w'.
        /// </summary>
        [SerializeField]
        private float mW;

        /// <summary>
        /// Fake value that will be used to check for memory modification.
        /// </summary>
        [SerializeField]
        private Quaternion mFake;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="QuaternionProtected"/> struct.
        /// </summary>
        /// <param name="x">The x value.</param>
        /// <param name="y">The y value.</param>
        /// <param name="z">The z value.</param>
        /// <param name="w">The w value.</param>
        public QuaternionProtected(float x, float y, float z, float w)
        {
            // When runtime key updates are allowed, each instance keeps its own copy of the key
            // table. A later UpdateKeys call then cannot change how values already stored here
            // decode. Otherwise every instance reads the shared static table.
            if (sAllowRuntimeKeysUpdate)
            {
                this.mKeys = new float[KEYS.Length];
                KEYS.CopyTo(this.mKeys, 0);
            }
            else
            {
                this.mKeys = null;
            }
            // Each new instance starts on the next key slot. The shared counter is
            // pre-incremented, so with 10 keys the first instance uses slot 1, the ninth uses slot
            // 9 and the tenth wraps to slot 0.
            this.mIndex = ((++sIndex) % (sAllowRuntimeKeysUpdate ? this.mKeys : KEYS).Length);
            // The plain copy is kept beside the encoded fields so CheckFakeChange can tell whether
            // either side was edited outside these setters.
            this.mFake = new Quaternion(x, y, z, w);
            // All four components are encoded with the same key, which GetKey later returns for
            // decoding as long as mIndex is unchanged.
            this.mX = CalcFloat(x, (sAllowRuntimeKeysUpdate ? this.mKeys : KEYS)[this.mIndex]);
            this.mY = CalcFloat(y, (sAllowRuntimeKeysUpdate ? this.mKeys : KEYS)[this.mIndex]);
            this.mZ = CalcFloat(z, (sAllowRuntimeKeysUpdate ? this.mKeys : KEYS)[this.mIndex]);
            this.mW = CalcFloat(w, (sAllowRuntimeKeysUpdate ? this.mKeys : KEYS)[this.mIndex]);
        }

        /// <summary>
        /// Field initializers run before this body, so the flag is already set. With it on, the
        /// all-zero default table is replaced by random keys once, before any instance is built.
        /// </summary>
        static QuaternionProtected()
        {
            if (sOverrideKeysAutomatically)
            {
                PrivateUpdateKeys();
            }
        }

        /// <summary>
        /// Updates the keys.
        /// </summary>
        public static void UpdateKeys()
        {
            // This only re-keys instances created after the call, because each instance copied the
            // table when it was built. With the flag off it only logs, since all instances share
            // the static table and re-keying it would break every stored value.
            if (sAllowRuntimeKeysUpdate)
            {
                PrivateUpdateKeys();
            }
            else
            {
                Debug.LogWarning("Runtime keys modification is disabled! Enable it within the script of " + typeof(QuaternionProtected));
            }
        }

        /// <summary>
        /// Updates the keys.
        /// </summary>
        private static void PrivateUpdateKeys()
        {
            // 128 random bytes are drawn per key, but only the first four of each block are read.
            // With 10 keys this is a 1280-byte buffer, and key 3 comes from offsets 384 to 387.
            byte[] array = new byte[128 * KEYS.Length];

            RNGCryptoServiceProvider random = new RNGCryptoServiceProvider();
            random.GetBytes(array);
            for (int i = 0; i < KEYS.Length; i++)
            {
                // The four random bytes are reinterpreted as a float bit pattern, so any bit
                // pattern can become a key.
                KEYS[i] = BitConverter.ToSingle(array, i * 128);
            }
        }

        /// <summary>
        /// Gets the keys.
        /// </summary>
        /// <value>The keys.</value>
        private float[] Keys
        {
            get
            {
                // This must pick the same table the constructor picked, or decoding uses a
                // different key than encoding did.
                return (sAllowRuntimeKeysUpdate ? this.mKeys : KEYS);
            }
        }

        /// <summary>
        /// A default struct never ran the constructor, so its fields hold raw zeros that were never
        /// encoded. Treating all-zero fields as zero keeps such a value from being decoded with a
        /// key and reported as tampered.
        /// </summary>
        private bool IsDefault()
        {
            return this.mX == 0f && this.mY == 0f && this.mZ == 0f && this.mW == 0f && this.mFake.x == 0f && this.mFake.y == 0f && this.mFake.z == 0f && this.mFake.w == 0f;
        }

        /// <summary>
        /// Check our fake value, to see if memory modification was found.
        /// </summary>
        /// <param name="key">Our key for our safeguard.</param>
        private void CheckFakeChange(float key)
        {
            // Decodes each component with the current key and compares it to the plain copy. Any
            // mismatch means one of the two was changed without going through the setters.
            if (this.mFake.x != CalcFloat(this.mX, key) ||
                this.mFake.y != CalcFloat(this.mY, key) ||
                this.mFake.z != CalcFloat(this.mZ, key) ||
                this.mFake.w != CalcFloat(this.mW, key))
            {
                // A mismatch is only reported while the detector has memory-modification checks
                // enabled. Either way the caller still gets the decoded value.
                if (CheatDetector.IsDetectingMemoryModifcation)
                {
                    CheatDetector.DetectMemoryModification(this.GetType());
                }
            }
        }

        /// <summary>
        /// Gets a key (and moves on to the next one if desired).
        /// </summary>
        /// <returns>The key.</returns>
        private float GetKey(bool onSet = false)
        {
            // Only writes advance the index, so reads between two writes all decode with the key
            // the last write used. With 10 keys, index 9 advances to 0.
            if (onSet)
            {
                this.mIndex = (this.mIndex + 1) % this.Keys.Length;
            }
            return this.Keys[this.mIndex];
        }

        /// <summary>
        /// Sets the value without protection.
        /// </summary>
        /// <value>The value unprotected.</value>
        private Quaternion Unprotected
        {
            // The check and all four decodes share the same unmodified index, so they use the one
            // key the last write encoded with.
            get { if (IsDefault()) return new Quaternion(0f, 0f, 0f, 0f); CheckFakeChange(GetKey()); return new Quaternion(CalcFloat(mX, GetKey()), CalcFloat(mY, GetKey()), CalcFloat(mZ, GetKey()), CalcFloat(mW, GetKey())); }
            set
            {
                // The plain copy is written first. The first GetKey(true) moves to the next key,
                // and the remaining components reuse it so that one key decodes all four.
                this.mFake = value;
                this.mX = CalcFloat(value.x, GetKey(true));
                this.mY = CalcFloat(value.y, GetKey(false));
                this.mZ = CalcFloat(value.z, GetKey(false));
                this.mW = CalcFloat(value.w, GetKey(false));
            }
        }

        /// <summary>
        /// Combine the specified values, and random keys into a final float ML protected value.
        /// </summary>
        /// <param name="value">Our float.</param>
        /// <param name="key">Our random key.</param>
        private static float CalcFloat(float value, float key)
        {
            // The explicit layout places the float and int over the same four bytes, which lets
            // the float's bits be XORed as an integer.
            floatAsIntStruct faciValue = new floatAsIntStruct();
            faciValue.f = value;
            floatAsIntStruct faciKey = new floatAsIntStruct();
            faciKey.f = key;
            // XOR with the same shifted key is its own inverse: CalcFloat(CalcFloat(v, k), k)
            // gives back v bit for bit. That is why the same method both encodes and decodes. The
            // shift on a signed int is arithmetic, so it copies the key's sign bit into the top
            // bits.
            faciValue.i ^= faciKey.i >> 2;
            return faciValue.f;
        }

        /// <summary>
        /// Struct wrapper around a float and an int, which share the same memory address.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        struct floatAsIntStruct
        {
            /// <summary>
            /// The original float.
            /// </summary>
            [FieldOffset(0)]
            public float f;

            /// <summary>
            /// The float as an int.
            /// </summary>
            [FieldOffset(0)]
            public int i;
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public Quaternion Value
        {
            get
            {
                // Same zero shortcut as Unprotected, so a never-constructed value reads as all
                // zeros.
                if (IsDefault()) return new Quaternion(0f, 0f, 0f, 0f);
                // The check runs on every public read, so a mismatch can be reported many times
                // for one change.
                CheckFakeChange(this.GetKey());
                return new Quaternion(CalcFloat(this.mX, GetKey()),
                    CalcFloat(this.mY, GetKey()),
                    CalcFloat(this.mZ, GetKey()),
                    CalcFloat(this.mW, GetKey()));
            }
            set
            {
                // Unlike the Unprotected setter, this always returns to slot 0 rather than moving
                // to the next key. Subsequent reads decode with Keys[0].
                this.mIndex = 0;
                this.mFake.x = value.x;
                this.mFake.y = value.y;
                this.mFake.z = value.z;
                this.mFake.w = value.w;
                // Slot 0 is used directly here, matching the mIndex reset above.
                this.mX = CalcFloat(value.x, this.Keys[0]);
                this.mY = CalcFloat(value.y, this.Keys[0]);
                this.mZ = CalcFloat(value.z, this.Keys[0]);
                this.mW = CalcFloat(value.w, this.Keys[0]);
            }
        }

        /// <summary>
        /// Gets the identity.
        /// </summary>
        /// <value>The identity.</value>
        public static QuaternionProtected identity
        {
            get
            {
                // The identity rotation is (0, 0, 0, 1). Each call builds a fresh instance and
                // advances the shared slot counter.
                return new QuaternionProtected(0, 0, 0, 1);
            }
        }

        /// <summary>
        /// Gets the <see cref="QuaternionProtected"/> component at the specified index.
        /// </summary>
        /// <param name="index">Index.</param>
        public float this[int index]
        {
            get
            {
                if (index == 0)
                {
                    return this.Value.x;
                }
                if (index == 1)
                {
                    return this.Value.y;
                }
                if (index == 2)
                {
                    return this.Value.z;
                }
                if (index == 3)
                {
                    return this.Value.w;
                }
                throw new ArgumentOutOfRangeException("The index " + index + " is not allowed for accessing the components of a Vector4Protected");
            }
            set
            {
                // Each branch goes through a component setter, so one indexed write decodes the
                // current value and re-encodes all four components under the next key.
                if (index == 0)
                {
                    this.x = value;
                    return;
                }
                if (index == 1)
                {
                    this.y = value;
                    return;
                }
                if (index == 2)
                {
                    this.z = value;
                    return;
                }
                if (index == 3)
                {
                    this.w = value;
                    return;
                }
                throw new ArgumentOutOfRangeException("The index " + index + " is not allowed for accessing the components of a Vector4Protected");
            }
        }

        /// <summary>
        /// Gets or sets the x.
        /// </summary>
        /// <value>The x.</value>
        public float x
        {
            set
            {
                // All three reads decode with the old key before the assignment advances the
                // index. Each read also runs the tamper check.
                this.Unprotected = new Quaternion(value, this.Unprotected.y, this.Unprotected.z, this.Unprotected.w);
            }
        }

        /// <summary>
        /// Gets or sets the y.
        /// </summary>
        /// <value>The y.</value>
        public float y
        {
            set
            {
                this.Unprotected = new Quaternion(this.Unprotected.x, value, this.Unprotected.z, this.Unprotected.w);
            }
        }

        /// <summary>
        /// Gets or sets the z.
        /// </summary>
        /// <value>The z.</value>
        public float z
        {
            set
            {
                this.Unprotected = new Quaternion(this.Unprotected.x, this.Unprotected.y, value, this.Unprotected.w);
            }
        }

        /// <summary>
        /// Gets or sets the w.
        /// </summary>
        /// <value>The w.</value>
        public float w
        {
            set
            {
                this.Unprotected = new Quaternion(this.Unprotected.x, this.Unprotected.y, this.Unprotected.z, value);
            }
        }

        /// <summary>
        /// Gets or sets the euler angles.
        /// </summary>
        /// <value>The euler angles.</value>
        public Vector3Protected eulerAngles
        {
            get
            {
                // The returned rotation in degrees is converted to the protected vector type, so
                // the plain value only exists briefly here.
                return this.Unprotected.eulerAngles;
            }
            set
            {
                this.Unprotected = Quaternion.Euler(value);
            }
        }

        /// <summary>
        /// Calculate the angle (in degrees) between two rotations.
        /// </summary>
        /// <param name="a">Our first quaternion.</param>
        /// <param name="b">Our second quaternion.</param>
        public static float Angle(QuaternionProtected a, QuaternionProtected b)
        {
            return Quaternion.Angle(a.Unprotected, b.Unprotected);
        }

        /// <summary>
        /// Creates a rotation which rotates angle degrees around axis.
        /// </summary>
        /// <param name="angle">The angle.</param>
        /// <param name="axis">The axis.</param>
        public static QuaternionProtected AngleAxis(float angle, Vector3Protected axis)
        {
            return Quaternion.AngleAxis(angle, axis);
        }

        /// <summary>
        /// The dot product between two rotations.
        /// </summary>
        /// <param name="a">Our first quaternion.</param>
        /// <param name="b">Our second quaternion.</param>
        public static float Dot(QuaternionProtected a, QuaternionProtected b)
        {
            return Quaternion.Dot(a.Unprotected, b.Unprotected);
        }

        /// <summary
        /// Returns a value indicating whether this instance is equal to a specified object.
        /// </summary>
        public override bool Equals(object other)
        {
            if (!(other is QuaternionProtected)) return false;
            // Equality compares decoded values, so two instances holding the same rotation under
            // different keys or slots are equal.
            return this == (QuaternionProtected)other;
        }

        /// <summary>
        /// Returns a rotation that rotates z degrees around the z axis, x degrees around the x axis, and y degrees around the y axis.
        /// </summary>
        /// <param name="euler">The euler.</param>
        public static QuaternionProtected Euler(Vector3Protected euler)
        {
            return Quaternion.Euler(euler);
        }

        /// <summary>
        /// Returns a rotation that rotates z degrees around the z axis, x degrees around the x axis, and y degrees around the y axis.
        /// </summary>
        /// <param name="x">The rotation around the X axis in degrees (Rotating counter-clockwise when looking along the X Axis towards the origin).</param>
        /// <param name="y">The rotation around the Y axis in degrees (Rotating counter-clockwise when looking along the Y Axis towards the origin).</param>
        /// <param name="z">The rotation around the Z axis in degrees (Rotating counter-clockwise when looking along the Z Axis towards the origin).</param>
        public static QuaternionProtected Euler(float x, float y, float z)
        {
            return Quaternion.Euler(x, y, z);
        }

        /// <summary
        /// Creates a rotation which rotates from @fromDirection to toDirection.
        /// </summary>
        /// <param name="fromDirection">The direction to rotate from.</param>
        /// <param name="toDirection">The direction to rotate towards.</param>
        public static QuaternionProtected FromToRotation(Vector3Protected fromDirection, Vector3Protected toDirection)
        {
            return Quaternion.FromToRotation(fromDirection, toDirection);
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            // The hash comes from the decoded rotation, which keeps it consistent with ==.
            // Instances that differ only in key or slot hash alike.
            return this.Unprotected.GetHashCode();
        }

        /// <summary>
        /// Returns the inverse of rotation.
        /// </summary>
        /// <param name="rotation">The rotation.</param>
        public static QuaternionProtected Inverse(QuaternionProtected rotation)
        {
            return Quaternion.Inverse(rotation.Unprotected);
        }

        /// <summary>
        /// Interpolates between @from and @to by t and normalizes the result afterwards.
        /// </summary>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        /// <param name="t">The delta time.</param>
        public static QuaternionProtected Lerp(QuaternionProtected from, QuaternionProtected to, float t)
        {
            return Quaternion.Lerp(from.Unprotected, to.Unprotected, t);
        }

        /// <summary>
        /// Creates a rotation with the specified @forward direction.
        /// </summary>
        /// <param name="forward">The direction to look in.</param>
        public static QuaternionProtected LookRotation(Vector3Protected forward)
        {
            return Quaternion.LookRotation(forward);
        }

        /// <summary>
        /// Creates a rotation with the specified @forward and @upwards directions.
        /// </summary>
        /// <param name="forward">The direction to look in.</param>
        /// <param name="upwards">The vector that defines in which direction up is.</param>
        public static QuaternionProtected LookRotation(Vector3Protected forward, Vector3Protected upwards)
        {
            return Quaternion.LookRotation(forward, upwards);
        }

        /// <summary>
        /// Rotates a rotation from towards to.
        /// </summary>
        /// <param name="from">The direction.</param>
        /// <param name="to">The forward rotation vector.</param>
        /// <param name="maxDegreesDelta">The maximum degree of delta.</param>
        public static QuaternionProtected RotateTowards(QuaternionProtected from, QuaternionProtected to, float maxDegreesDelta)
        {
            return Quaternion.RotateTowards(from.Unprotected, to.Unprotected, maxDegreesDelta);
        }

        /// <summary>
        /// Sets x, y, z and w components of an existing Quaternion.
        /// </summary>
        /// <param name="new_x">The x.</param>
        /// <param name="new_y">The y.</param>
        /// <param name="new_z">The z.</param>
        /// <param name="new_w">The w.</param>
        public void Set(float new_x, float new_y, float new_z, float new_w)
        {
            this.Unprotected = new Quaternion(new_x, new_y, new_z, new_w);
        }

        /// <summary>
        /// Creates a rotation which rotates from @fromDirection to toDirection.
        /// </summary>
        /// <param name="fromDirection">The direction to rotate from.</param>
        /// <param name="toDirection">The direction to rotate towards.</param>
        public void SetFromToRotation(Vector3Protected fromDirection, Vector3Protected toDirection)
        {
            this.Unprotected = Quaternion.FromToRotation(fromDirection, toDirection);
        }

        /// <summary>
        /// Creates a rotation with the specified @forward direction.
        /// </summary>
        /// <param name="view">The direction to look in.</param>
        public void SetLookRotation(Vector3Protected view)
        {
            this.Unprotected = Quaternion.LookRotation(view);
        }

        /// <summary>
        /// Creates a rotation with the specified @forward and @upwards directions.
        /// </summary>
        /// <param name="view">The direction to look in.</param>
        /// <param name="up">The vector that defines in which direction up is.</param>
        public void SetLookRotation(Vector3Protected view, Vector3Protected up)
        {
            this.Unprotected = Quaternion.LookRotation(view, up);
        }

        /// <summary>
        /// Spherically interpolates between @from and @to by t.
        /// </summary>
        /// <param name="from">The direction.</param>
        /// <param name="to">Te forward rotation vector.</param>
        /// <param name="t">The delta time.</param>
        public static QuaternionProtected Slerp(QuaternionProtected from, QuaternionProtected to, float t)
        {
            return Quaternion.Slerp(from.Unprotected, to.Unprotected, t);
        }

        /// <summary>
        /// Converts a rotation to angle-axis representation (angles in degrees).
        /// </summary>
        /// <param name="angle">The angle.</param>
        /// <param name="axis">The axis.</param>
        public void ToAngleAxis(out float angle, out Vector3Protected axis)
        {
            Vector3 unprotectedAxis;
            // The axis comes back as a plain vector and is wrapped on assignment to the out
            // parameter.
            this.Unprotected.ToAngleAxis(out angle, out unprotectedAxis);
            axis = unprotectedAxis;
        }

        /// <summary>
        /// Returns a nicely formatted string for this rotation.
        /// </summary>
        public override string ToString()
        {
            return this.Unprotected.ToString();
        }

        /// <summary>
        /// Returns a nicely formatted string for this rotation.
        /// </summary>
        /// <param name="format">A numeric format string.</param>
        public string ToString(string format)
        {
            return this.Unprotected.ToString(format);
        }

        /// <summary>
        /// Are A and B equal?
        /// </summary>
        /// <param name="lhs">Lhs.</param>
        /// <param name="rhs">Rhs.</param>
        public static bool operator !=(QuaternionProtected lhs, QuaternionProtected rhs)
        {
            return lhs.Unprotected != rhs.Unprotected;
        }

        /// <summary>
        /// Are A and B equal?
        /// </summary>
        /// <param name="lhs">Lhs.</param>
        /// <param name="rhs">Rhs.</param>
        public static bool operator !=(Quaternion lhs, QuaternionProtected rhs)
        {
            return lhs != rhs.Unprotected;
        }

        /// <summary>
        /// Are A and B equal?
        /// </summary>
        /// <param name="lhs">Lhs.</param>
        /// <param name="rhs">Rhs.</param>
        public static bool operator !=(QuaternionProtected lhs, Quaternion rhs)
        {
            return lhs.Unprotected != rhs;
        }

        /// <summary>
        /// Combines rotations lhs and rhs.
        /// </summary>
        /// <param name="lhs">Lhs.</param>
        /// <param name="rhs">Rhs.</param>
        public static QuaternionProtected operator *(QuaternionProtected lhs, QuaternionProtected rhs)
        {
            return lhs.Unprotected * rhs.Unprotected;
        }

        /// <summary>
        /// Combines rotations lhs and rhs.
        /// </summary>
        /// <param name="lhs">Lhs.</param>
        /// <param name="rhs">Rhs.</param>
        public static QuaternionProtected operator *(Quaternion lhs, QuaternionProtected rhs)
        {
            return lhs * rhs.Unprotected;
        }

        /// <summary>
        /// Combines rotations lhs and rhs.
        /// </summary>
        /// <param name="lhs">Lhs.</param>
        /// <param name="rhs">Rhs.</param>
        public static QuaternionProtected operator *(QuaternionProtected lhs, Quaternion rhs)
        {
            return lhs.Unprotected * rhs;
        }

        /// <summary>
        /// Rotates the point point with rotation.
        /// </summary>
        /// <param name="rotation">The rotation.</param>
        /// <param name="point">The point.</param>
        public static Vector3Protected operator *(QuaternionProtected rotation, Vector3Protected point)
        {
            return rotation.Unprotected * point;
        }

        /// <summary>
        /// Are A and B equal?
        /// </summary>
        /// <param name="lhs">Lhs.</param>
        /// <param name="rhs">Rhs.</param>
        public static bool operator ==(QuaternionProtected lhs, QuaternionProtected rhs)
        {
            // Decodes both sides, each with its own tamper check, and compares them with Unity's
            // Quaternion equality.
            return lhs.Unprotected == rhs.Unprotected;
        }

        /// <summary>
        /// Are A and B equal?
        /// </summary>
        /// <param name="lhs">Lhs.</param>
        /// <param name="rhs">Rhs.</param>
        public static bool operator ==(Quaternion lhs, QuaternionProtected rhs)
        {
            return lhs == rhs.Unprotected;
        }

        /// <summary>
        /// Are A and B equal?
        /// </summary>
        /// <param name="lhs">Lhs.</param>
        /// <param name="rhs">Rhs.</param>
        public static bool operator ==(QuaternionProtected lhs, Quaternion rhs)
        {
            return lhs.Unprotected == rhs;
        }

        public static implicit operator QuaternionProtected(Quaternion obj)
        {
            // Every conversion from a plain Quaternion builds a new instance, takes the next key
            // slot and advances the shared counter. Results of the static helpers above go through
            // this.
            return new QuaternionProtected(obj.x, obj.y, obj.z, obj.w);
        }

        public static implicit operator Quaternion(QuaternionProtected obj)
        {
            // Decoding runs the tamper check, so every implicit use as a plain Quaternion may
            // report a modification.
            return obj.Unprotected;
        }
    }
}
