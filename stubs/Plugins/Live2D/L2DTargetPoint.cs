// Stands in for the Live2D framework's L2DTargetPoint: a face point that moves toward the set target at a limited speed on the user clock.
using System;

namespace live2d.framework
{
    public class L2DTargetPoint
    {
        const float MaxSpeed = 5.33f;   // units per second
        float _targetX, _targetY, _x, _y;
        long _lastMSec = -1;

        public void Set(float x, float y)
        {
            _targetX = x;
            _targetY = y;
        }

        public void update()
        {
            long now = UtSystem.getUserTimeMSec();
            float dt = _lastMSec < 0 ? 0f : (now - _lastMSec) / 1000f;
            _lastMSec = now;
            float dx = _targetX - _x, dy = _targetY - _y;
            float d = (float)Math.Sqrt(dx * dx + dy * dy);
            // The point moves at a constant speed here, while the framework's L2DTargetPoint also
            // speeds up and slows down.
            float step = MaxSpeed * dt;
            if (d <= step) { _x = _targetX; _y = _targetY; return; }
            _x += dx / d * step;
            _y += dy / d * step;
        }

        public float getX() { return _x; }
        public float getY() { return _y; }
    }
}
