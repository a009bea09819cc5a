/*
 * Touch contract: detect and drag checks, plus down, move and up handlers taking world positions.
 */
using UnityEngine;

namespace FSTower
{
    public interface FSITouch
    {
        bool IsDetechable();
        bool IsDragable();
        void OnTouchDown(Vector2 worldpos);
        void OnTouchMove(Vector2 worldpos, Vector2 speed);
        void OnTouchUp(Vector2 worldpos, Vector2 speed, bool isForce = false);
    }
}
