using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using UnityEngine;
using AntiCheatTools.CheatDetection;

namespace AntiCheatTools.ProtectedTypes
{
    /// <summary>
    /// Vector2 ML protected.
    /// </summary>
    [Serializable]
    public struct Vector2Protected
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
        /// Fake value that will be used to check for memory modification.
        /// </summary>
        [SerializeField]
        private Vector2 mFake;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="Vector2Protected"/> struct.
        /// </summary>
        /// <param name="x">The x value.</param>
        /// <param name="y">The y value.</param>
        public Vector2Protected(float x, float y)
        {
            // When runtime key updates are allowed, each instance copies the key table so a later
            // UpdateKeys call leaves values already stored here decodable. Otherwise the shared
            // static table is used.
            if (sAllowRuntimeKeysUpdate)
            {
                this.mKeys = new float[KEYS.Length];
                KEYS.CopyTo(this.mKeys, 0);
            }
            else
            {
                this.mKeys = null;
            }
            // The shared counter is pre-incremented, so with 10 keys the first instance uses slot
            // 1 and the tenth wraps to slot 0.
            this.mIndex = ((++sIndex) % (sAllowRuntimeKeysUpdate ? this.mKeys : KEYS).Length);
            // The plain copy is what CheckFakeChange compares the decoded fields against.
            this.mFake = new Vector2(x, y);
            // Both components use the same key, the one GetKey returns until the next write.
            this.mX = CalcFloat(x, (sAllowRuntimeKeysUpdate ? this.mKeys : KEYS)[this.mIndex]);
            this.mY = CalcFloat(y, (sAllowRuntimeKeysUpdate ? this.mKeys : KEYS)[this.mIndex]);
        }

        /// <summary>
        /// Field initializers have already run, so the flag is set. With it on, the zero default
        /// table is filled with random keys once, before the first instance exists.
        /// </summary>
        static Vector2Protected()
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
            // Re-keying only affects instances built afterwards, since each one copied the table.
            // With the flag off, instances share the static table, so changing it would break
            // every stored value; the call just logs instead.
            if (sAllowRuntimeKeysUpdate)
            {
                PrivateUpdateKeys();
            }
            else
            {
                Debug.LogWarning("Runtime keys modification is disabled! Enable it within the script of " + typeof(Vector2Protected));
            }
        }

        /// <summary>
        /// Updates the keys.
        /// </summary>
        private static void PrivateUpdateKeys()
        {
            // 128 bytes per key are drawn, but only the first four of each block are used. With 10
            // keys the buffer is 1280 bytes, and key 2 comes from offsets 256 to 259.
            byte[] array = new byte[128 * KEYS.Length];

            RNGCryptoServiceProvider random = new RNGCryptoServiceProvider();
            random.GetBytes(array);
            for (int i = 0; i < KEYS.Length; i++)
            {
                // Random bytes reinterpreted as float bits, so a key can be any bit pattern.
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
                // This must select the same table the constructor used, or decoding would use a
                // different key than encoding.
                return (sAllowRuntimeKeysUpdate ? this.mKeys : KEYS);
            }
        }

        /// <summary>
        /// A default struct skipped the constructor, so its zero fields were never encoded. This
        /// shortcut returns zero instead of decoding them with a key and reporting a false
        /// modification.
        /// </summary>
        private bool IsDefault()
        {
            return this.mX == 0f && this.mY == 0f && this.mFake.x == 0f && this.mFake.y == 0f;
        }

        /// <summary>
        /// Check our fake value, to see if memory modification was found.
        /// </summary>
        /// <param name="key">Our key for our safeguard.</param>
        private void CheckFakeChange(float key)
        {
            // Decodes with the current key and compares against the plain copy. A mismatch means
            // one side changed outside the setters.
            if (this.mFake.x != CalcFloat(this.mX, key) || this.mFake.y != CalcFloat(this.mY, key))
            {
                // Reporting depends on the detector's switch, and the read still returns the
                // decoded value.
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
            // Only writes move the index, so every read until the next write decodes with the key
            // that write used. With 10 keys, 9 wraps to 0.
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
        private Vector2 Unprotected
        {
            // The check and both decodes use the same unmoved index, hence the same key the last
            // write encoded with.
            get { if (IsDefault()) return Vector2.zero; CheckFakeChange(GetKey()); return new Vector2(CalcFloat(mX, GetKey()), CalcFloat(mY, GetKey())); }
            set
            {
                // The plain copy is updated first. GetKey(true) then moves to the next key once,
                // and y reuses that key.
                this.mFake = value;
                this.mX = CalcFloat(value.x, GetKey(true));
                this.mY = CalcFloat(value.y, GetKey(false));
            }
        }

        /// <summary>
        /// Combine the specified values, and random keys into a final float ML protected value.
        /// </summary>
        /// <param name="value">Our float.</param>
        /// <param name="key">Our random key.</param>
        private static float CalcFloat(float value, float key)
        {
            // The two overlapping fields give the float's raw bits as an int so they can be XORed.
            floatAsIntStruct faciValue = new floatAsIntStruct();
            faciValue.f = value;
            floatAsIntStruct faciKey = new floatAsIntStruct();
            faciKey.f = key;
            // Applying the same key twice restores the original bits exactly, so this one method
            // serves for both encoding and decoding. The right shift is arithmetic and copies the
            // key's sign bit.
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
        public Vector2 Value
        {
            get
            {
                // A never-constructed value reads as zero rather than tripping the tamper check.
                if (IsDefault()) return Vector2.zero;
                // Every public read runs the check, so one change can be reported repeatedly.
                CheckFakeChange(GetKey());
                return new Vector2(CalcFloat(this.mX, GetKey()),
                    CalcFloat(this.mY, GetKey()));
            }
            set
            {
                // Resets to slot 0 instead of advancing like the Unprotected setter. Later reads
                // decode with Keys[0].
                this.mIndex = 0;
                this.mFake.x = value.x;
                this.mFake.y = value.y;
                // Keys[0] matches the reset index above, which keeps encode and decode on the same
                // key.
                this.mX = CalcFloat(value.x, this.Keys[0]);
                this.mY = CalcFloat(value.y, this.Keys[0]);
            }
        }

        /// <summary>
        /// Gets the magnitude of this vector (RO).
        /// </summary>
        /// <value>The magnitude.</value>
        public float magnitude
        {
            get
            {
                return this.Unprotected.magnitude;
            }
        }

        /// <summary>
        /// Gets the normalized ML protected version of this vector (RO).
        /// </summary>
        /// <value>The normalized.</value>
        public Vector2Protected normalized
        {
            get
            {
                // The normalized plain vector is wrapped into a new instance, which takes a fresh
                // key slot.
                return this.Unprotected.normalized;
            }
        }

        /// <summary>
        /// Gets the one.
        /// </summary>
        /// <value>The one.</value>
        public static Vector2Protected one
        {
            get
            {
                return new Vector2Protected(1, 1);
            }
        }

        /// <summary>
        /// Gets the right.
        /// </summary>
        /// <value>The right.</value>
        public static Vector2Protected right
        {
            get
            {
                return new Vector2Protected(1, 0);
            }
        }

        /// <summary>
        /// Gets the sqr magnitude (RO).
        /// </summary>
        /// <value>The sqr magnitude.</value>
        public float sqrMagnitude
        {
            get
            {
                return this.Unprotected.sqrMagnitude;
            }
        }

        /// <summary>
        /// Gets the up.
        /// </summary>
        /// <value>The up.</value>
        public static Vector2Protected up
        {
            get
            {
                return new Vector2Protected(0, 1);
            }
        }

        /// <summary>
        /// Gets the zero.
        /// </summary>
        /// <value>The zero.</value>
        public static Vector2Protected zero
        {
            get
            {
                return new Vector2Protected(0, 0);
            }
        }

        /// <summary>
        /// Gets the <see cref="Vector2Protected"/> at the specified index.
        /// </summary>
        /// <param name="index">Our index value.</param>
        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0:
                        return this.Value.x;
                    case 1:
                        return this.Value.y;
                    default:
                        throw new ArgumentOutOfRangeException("The index " + index + " is not allowed for accessing the components of a Vector2Protected");
                }
            }
            set
            {
                switch (index)
                {
                    case 0:
                        // Goes through the x setter, which decodes the whole vector and re-encodes
                        // both components under the next key.
                        this.x = value;
                        break;
                    case 1:
                        this.y = value;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("The index " + index + " is not allowed for accessing the components of a Vector2Protected");
                }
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
                // The read decodes with the old key before the assignment advances the index.
                this.Unprotected = new Vector2(value, this.Unprotected.y);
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
                this.Unprotected = new Vector2(this.Unprotected.x, value);
            }
        }

        /// <summary>
        /// Angle the specified from and to.
        /// </summary>
        /// <param name="from">Our first vector.</param>
        /// <param name="to">Our second vector.</param>
        public static float Angle(Vector2Protected from, Vector2Protected to)
        {
            // Both arguments are implicitly decoded to Vector2, each running its own tamper check.
            return Vector2.Angle(from, to);
        }

        /// <summary>
        /// Returns the vector with a maximum magnitude of maxLength.
        /// </summary>
        /// <param name="vector">Our vector.</param>
        /// <param name="maxLength">The max length.</param>
        public static Vector2Protected ClampMagnitude(Vector2Protected vector, float maxLength)
        {
            return Vector2.ClampMagnitude(vector, maxLength);
        }

        /// <summary>
        /// Returns the distance between a and b.
        /// </summary>
        /// <param name="a">The first vector.</param>
        /// <param name="b">The second vector.</param>
        public static float Distance(Vector2Protected a, Vector2Protected b)
        {
            return Vector2.Distance(a, b);
        }

        /// <summary>
        /// Dot product of two vectors.
        /// </summary>
        /// <param name="lhs">The left vector.</param>
        /// <param name="rhs">The right vector.</param>
        public static float Dot(Vector2Protected lhs, Vector2Protected rhs)
        {
            return Vector2.Dot(lhs, rhs);
        }

        /// <summary
        /// Returns a value indicating whether this instance is equal to a specified object.
        /// </summary>
        public override bool Equals(object other)
        {
            if (!(other is Vector2Protected)) return false;
            // Equality compares decoded values, so different keys or slots holding the same vector
            // still count as equal.
            return this == (Vector2Protected)other;
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            // Hashing the decoded vector keeps the hash consistent with ==, whatever key or slot
            // each instance uses.
            return this.Unprotected.GetHashCode();
        }

        public static Vector2Protected Lerp(Vector2Protected from, Vector2Protected to, float t)
        {
            return Vector2.Lerp(from, to, t);
        }

        /// <summary>
        /// Returns a vector that is made from the largest components of two vectors.
        /// </summary>
        /// <param name="lhs">Our first vector.</param>
        /// <param name="rhs">Our second vector.</param>
        public static Vector2Protected Max(Vector2Protected lhs, Vector2Protected rhs)
        {
            return Vector2.Max(lhs, rhs);
        }

        /// <summary>
        /// Returns a vector that is made from the smallest components of two vectors.
        /// </summary>
        /// <param name="lhs">Our first vector.</param>
        /// <param name="rhs">Our second vector.</param>
        public static Vector2Protected Min(Vector2Protected lhs, Vector2Protected rhs)
        {
            return Vector2.Min(lhs, rhs);
        }

        /// <summary>
        /// Moves the towards.
        /// </summary>
        /// <param name="current">The current.</param>
        /// <param name="target">The target.</param>
        /// <param name="maxDistanceDelta">The max delta distance.</param>
        public static Vector2Protected MoveTowards(Vector2Protected current, Vector2Protected target, float maxDistanceDelta)
        {
            return Vector2.MoveTowards(current, target, maxDistanceDelta);
        }

        /// <summary>
        /// Makes this vector have a magnitude of 1.
        /// </summary>
        public void Normalize()
        {
            // Reads and writes through Unprotected, so the normalized result is stored under the
            // next key rather than wrapped in a new instance.
            this.Unprotected = this.Unprotected.normalized;
        }

        /// <summary>
        /// Multiplies two vectors component-wise.
        /// </summary>
        /// <param name="scale">Our scale.</param>
        public void Scale(Vector2Protected scale)
        {
            // The static Scale returns a new protected instance, which is decoded again here and
            // stored under this instance's next key.
            this.Unprotected = Scale(this.Unprotected, scale);
        }

        /// <summary>
        /// Multiplies two vectors component-wise.
        /// </summary>
        /// <param name="a">Our first vector.</param>
        /// <param name="b">Our second vecor.</param>
        public static Vector2Protected Scale(Vector2Protected a, Vector2Protected b)
        {
            return Vector2.Scale(a, b);
        }

        /// <summary>
        /// Set x and y components of an existing Vector2.
        /// </summary>
        /// <param name="new_x">The new x.</param>
        /// <param name="new_y">The new y.</param>
        public void Set(float new_x, float new_y)
        {
            this.Unprotected = new Vector2(new_x, new_y);
        }

        /// <summary>
        /// Gradually changes a vector towards a desired goal over time.
        /// </summary>
        /// <param name="current">The current value.</param>
        /// <param name="target">The target value.</param>
        /// <param name="currentVelocity">The current velocity.</param>
        /// <param name="smoothTime">The smooth delta time.</param>
        public static Vector2Protected SmoothDamp(Vector2Protected current, Vector2Protected target, ref Vector2Protected currentVelocity, float smoothTime)
        {
            // Unity needs a plain ref Vector2, so the velocity is decoded into a local, updated by
            // Unity and then wrapped back into the caller's variable.
            Vector2 v = currentVelocity.Unprotected;
            Vector2Protected result = Vector2.SmoothDamp(current, target, ref v, smoothTime);
            // Re-wrapping builds a new instance with a new key slot, replacing whatever was in the
            // caller's variable.
            currentVelocity = v;
            return result;
        }

        /// <summary>
        /// Gradually changes a vector towards a desired goal over time.
        /// </summary>
        /// <param name="current">The current value.</param>
        /// <param name="target">The target value.</param>
        /// <param name="currentVelocity">The current velocity.</param>
        /// <param name="smoothTime">The smooth delta time.</param>
        /// <param name="maxSpeed">The current speed.</param>
        public static Vector2Protected SmoothDamp(Vector2Protected current, Vector2Protected target, ref Vector2Protected currentVelocity, float smoothTime, float maxSpeed)
        {
            // Same decode, update and re-wrap sequence for the ref velocity as in the overload
            // above.
            Vector2 v = currentVelocity.Unprotected;
            Vector2Protected result = Vector2.SmoothDamp(current, target, ref v, smoothTime, maxSpeed);
            currentVelocity = v;
            return result;
        }

        /// <summary>
        /// Gradually changes a vector towards a desired goal over time.
        /// </summary>
        /// <param name="current">The current value.</param>
        /// <param name="target">The target value.</param>
        /// <param name="currentVelocity">The current velocity.</param>
        /// <param name="smoothTime">The smooth delta time.</param>
        /// <param name="maxSpeed">The current speed.</param>
        /// <param name="deltaTime">The delta time.</param>
        public static Vector2Protected SmoothDamp(Vector2Protected current, Vector2Protected target, ref Vector2Protected currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
        {
            // Same decode, update and re-wrap sequence for the ref velocity, with an explicit
            // delta time.
            Vector2 v = currentVelocity.Unprotected;
            Vector2Protected result = Vector2.SmoothDamp(current, target, ref v, smoothTime, maxSpeed, deltaTime);
            currentVelocity = v;
            return result;
        }

        /// <summary>
        /// Returns the squared magnitude of this vector.
        /// </summary>
        public float SqrMagnitude()
        {
            return this.Unprotected.SqrMagnitude();
        }

        /// <summary>
        /// Returns the squared magnitude of a vector.
        /// </summary>
        /// <param name="a">Our vector.</param>
        public static float SqrMagnitude(Vector2Protected a)
        {
            return Vector2.SqrMagnitude(a);
        }

        /// <summary>
        /// Returns a nicely formatted string for this vector.
        /// </summary>
        public override string ToString()
        {
            return this.Unprotected.ToString();
        }

        /// <summary>
        /// Returns a nicely formatted string for this vector.
        /// </summary>
        /// <param name="format">A numeric format string.</param>
        public string ToString(string format)
        {
            return this.Unprotected.ToString(format);
        }

        /// <summary>
        /// Negates a vector.
        /// </summary>
        /// <param name="a">Our vector.</param>
        public static Vector2Protected operator -(Vector2Protected a)
        {
            return -a.Unprotected;
        }

        /// <summary>
        /// Subtracts vector b from a. Each component is subtracted separately.
        /// </summary>
        /// <param name="a">Our first vector.</param>
        /// <param name="b">Our second vector.</param>
        public static Vector2Protected operator -(Vector2Protected a, Vector2Protected b)
        {
            return a.Unprotected - b.Unprotected;
        }

        /// <summary>
        /// Subtracts vector b from a. Each component is subtracted separately.
        /// </summary>
        /// <param name="a">Our first vector.</param>
        /// <param name="b">Our second vector.</param>
        public static Vector2Protected operator -(Vector2 a, Vector2Protected b)
        {
            return a - b.Unprotected;
        }

        /// <summary>
        /// Subtracts vector b from a. Each component is subtracted separately.
        /// </summary>
        /// <param name="a">Our first vector.</param>
        /// <param name="b">Our second vector.</param>
        public static Vector2Protected operator -(Vector2Protected a, Vector2 b)
        {
            return a.Unprotected - b;
        }

        /// <summary>
        /// Are A and B equal?
        /// </summary>
        /// <param name="lhs">Our first vector.</param>
        /// <param name="rhs">Our second vector.</param>
        public static bool operator !=(Vector2Protected lhs, Vector2Protected rhs)
        {
            return lhs.Unprotected != rhs.Unprotected;
        }

        /// <summary>
        /// Are A and B equal?
        /// </summary>
        /// <param name="lhs">Our first vector.</param>
        /// <param name="rhs">Our second vector.</param>
        public static bool operator !=(Vector2 lhs, Vector2Protected rhs)
        {
            return lhs != rhs.Unprotected;
        }

        /// <summary>
        /// Are A and B equal?
        /// </summary>
        /// <param name="lhs">Our first vector.</param>
        /// <param name="rhs">Our second vector.</param>
        public static bool operator !=(Vector2Protected lhs, Vector2 rhs)
        {
            return lhs.Unprotected != rhs;
        }

        /// <summary>
        /// Multiplies all x and y components of a vector.
        /// </summary>
        /// <param name="d">Our value to multiply.</param>
        /// <param name="a">Our vector.</param>
        public static Vector2Protected operator *(float d, Vector2Protected a)
        {
            return d * a.Unprotected;
        }

        /// <summary>
        /// Multiplies all x and y components of a vector.
        /// </summary>
        /// <param name="d">Our value to multiply.</param>
        /// <param name="a">Our vector.</param>
        public static Vector2Protected operator *(Vector2Protected a, float d)
        {
            return a.Unprotected * d;
        }

        /// <summary>
        /// Divides each component of a vector by a number.
        /// </summary>
        /// <param name="a">Our vector.</param>
        /// <param name="d">Our divider number.</param>
        public static Vector2Protected operator /(Vector2Protected a, float d)
        {
            return a.Unprotected / d;
        }

        /// <summary>
        /// Adds two vectors component by component.
        /// </summary>
        /// <param name="a">Our first vector.</param>
        /// <param name="b">Our second vector.</param>
        public static Vector2Protected operator +(Vector2Protected a, Vector2Protected b)
        {
            return a.Unprotected + b.Unprotected;
        }

        /// <summary>
        /// Adds two vectors component by component.
        /// </summary>
        /// <param name="a">Our first vector.</param>
        /// <param name="b">Our second vector.</param>
        public static Vector2Protected operator +(Vector2 a, Vector2Protected b)
        {
            return a + b.Unprotected;
        }

        /// <summary>
        /// Adds two vectors component by component.
        /// </summary>
        /// <param name="a">Our first vector.</param>
        /// <param name="b">Our second vector.</param>
        public static Vector2Protected operator +(Vector2Protected a, Vector2 b)
        {
            return a.Unprotected + b;
        }

        /// <summary>
        /// Are A and B equal?
        /// </summary>
        /// <param name="lhs">Our first vector.</param>
        /// <param name="rhs">Our second vector.</param>
        public static bool operator ==(Vector2Protected lhs, Vector2Protected rhs)
        {
            return lhs.Unprotected == rhs.Unprotected;
        }

        /// <summary>
        /// Are A and B equal?
        /// </summary>
        /// <param name="lhs">Our first vector.</param>
        /// <param name="rhs">Our second vector.</param>
        public static bool operator ==(Vector2 lhs, Vector2Protected rhs)
        {
            return lhs == rhs.Unprotected;
        }

        /// <summary>
        /// Are A and B equal?
        /// </summary>
        /// <param name="lhs">Our first vector.</param>
        /// <param name="rhs">Our second vector.</param>
        public static bool operator ==(Vector2Protected lhs, Vector2 rhs)
        {
            return lhs.Unprotected == rhs;
        }

#pragma warning disable 618
        /// <summary>
        /// Warning 618 (use of an obsolete member) is silenced for the two conversions between here
        /// and the restore. Each decode here runs the tamper check.
        /// </summary>
        public static implicit operator Vector3Protected (Vector2Protected v)
        {
            return new Vector3Protected(v.Unprotected.x, v.Unprotected.y);
        }

        /// <summary>
        /// Only the first two components are taken, so any third component is dropped.
        /// </summary>
        public static implicit operator Vector2Protected (Vector3Protected v)
        {
            return new Vector2Protected(v[0], v[1]);
        }
#pragma warning restore 618

        /// <summary>
        /// Every conversion from a plain Vector2 builds a new instance and advances the shared slot
        /// counter. The static helpers above rely on this for their results.
        /// </summary>
        public static implicit operator Vector2Protected(Vector2 obj)
        {
            return new Vector2Protected(obj.x, obj.y);
        }

        /// <summary>
        /// Decoding runs the tamper check, so every implicit use as a plain Vector2 may report a
        /// modification.
        /// </summary>
        public static implicit operator Vector2(Vector2Protected obj)
        {
            return obj.Unprotected;
        }
    }
}
