/*
 * Static helpers that read, write or tween float properties on a Unity Material and set its main
 * texture, with the block shader property names kept as constants. The get and set pair ignores a
 * null material or name, and reading then gives 0.
 */
using UnityEngine;

using FSTower;

namespace FSTower {
    internal class BlockMaterial {
        public const string ALPHA = "_Alpha";
        public const string SHINE = "_Shine";
        public const string OFFSET_X = "_OffsetX";
        public const string OFFSET_Y = "_OffsetY";
        public const string HEAL_SHINE = "_HealShineRate";

        public static void SetValue(Material mat, string attri, float value) {
            if (mat == null) { return; }
            if (attri == null) { return; }
            mat.SetFloat(attri, value);
        }

        public static float GetValue(Material mat, string attri) {
            if (mat == null) { return 0; }
            if (attri == null) { return 0; }
            return mat.GetFloat(attri);
        }

        /// <summary>
        /// "_MainTex" is Unity's standard name for a material's main texture property.
        /// </summary>
        public static void SetTexture(Material mat, Texture2D texture) {
            mat.SetTexture("_MainTex", texture);
        }

        /// <summary>
        /// Hands the tween to the floatTo extension, with the duration first, the target value
        /// second and the property name last.
        /// </summary>
        public static void ToValue(Material mat, string attri, float value, float duration) {
            mat.floatTo(duration, value, attri);
        }
    }
}
