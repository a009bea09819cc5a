// Stands in for the Live2D SDK's live2d.UtSystem: the user clock in milliseconds, here the game clock.
using UnityEngine;

namespace live2d
{
    public class UtSystem
    {
        public static long getUserTimeMSec()
        {
            return (long)(Time.time * 1000.0);
        }
    }
}
