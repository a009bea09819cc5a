/*
 * Lets a block's physics values be changed at run time and remembers the last value set for each.
 * Each value setter switches the body off if it was enabled, applies the value, and then switches
 * it back on.
 */
using UnityEngine;

namespace FSTower
{
    public class FSBlockValueTuner
    {
        private FSTowerBlock _block;
        private float lastInertia;
        private float lastFriction;
        private float lastRestitution;
        private float lastDensity;
        private float lastWidth;
        private bool _isEnabled;

        /// <summary>
        /// The getters return these remembered values rather than reading them from the body, and
        /// width stays 0 until it is first set.
        /// </summary>
        public FSBlockValueTuner(FSTowerBlock b)
        {
            _block = b;
            this.lastInertia = 0;
            this.lastFriction = 0.871f;
            this.lastRestitution = 0.1196f;
            this.lastDensity = 1f;
        }

        public int Version
        {
            set
            {
                if (FSTowerSettings.IsBasicBlock(_block))
                {
                    // skip, show default appearance.
                }
            }
        }

        public int ModelSize
        {
            set
            {
                if (FSTowerSettings.IsBasicBlock(_block))
                {
                    // skip, show default appearance.
                }
            }
        }


        public float Inertia 
        {
            get { return lastInertia; }
            set
            {
                _PresetValue();
                lastInertia = value;
                _block.InertiaScale = value;
                _PostsetValue();
            }
        }

        public float Friction
        {
            get { return lastFriction; }
            set
            {
                _PresetValue();
                lastFriction = value;
                _block.body.Friction = value;
                _PostsetValue();
            }
        }

        public float Restitution
        {
            get { return lastRestitution; }
            set
            {
                _PresetValue();
                lastRestitution = value;
                _block.body.Restitution = value;
                _PostsetValue();
            }
        }

        public float Density
        {
            get { return lastDensity; }
            set
            {
                _PresetValue();
                lastDensity = value;
                // Density, and Width below, rebuild the body's shape, passing the remembered
                // friction and restitution so those survive the rebuild.
                _block.body.ReimportShape(value, this.lastFriction, this.lastRestitution);
                _PostsetValue();
            }
        }

        public float Width
        {
            get { return lastWidth; }
            set
            {
                _PresetValue();
                lastWidth = value;
                _block.body.ReimportShape(value, 0.38536587f, this.lastDensity, this.lastFriction, this.lastRestitution);
                _PostsetValue();
            }
        }

        /// <summary>
        /// _isEnabled is shared, so each _PresetValue must be followed by its own _PostsetValue
        /// before another setter runs.
        /// </summary>
        private void _PresetValue()
        {
            _isEnabled = _block.body.Enabled;
            if (_isEnabled)
            {
                _block.body.Enabled = false;
            }
                
        }

        private void _PostsetValue()
        {
            if (_isEnabled)
            {
                _block.body.Enabled = true;
            }
        }
    }
}
