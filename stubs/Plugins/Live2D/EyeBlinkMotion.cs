// Stands in for the Live2D SDK's live2d.EyeBlinkMotion: closes and opens both eyes once per interval on the user clock.
namespace live2d
{
    public class EyeBlinkMotion
    {
        const long BlinkMSec = 200;
        long _interval = 4000;
        long _start = -1;

        public void setInterval(int blinkIntervalMsec) { _interval = blinkIntervalMsec; }

        public void setParam(Live2DModelUnity model)
        {
            long now = UtSystem.getUserTimeMSec();
            if (_start < 0) _start = now;
            // The blink period is fixed at interval plus 200 ms, while the SDK waits a random time
            // between blinks.
            long t = (now - _start) % (_interval + BlinkMSec) - _interval;
            float open = t < 0 ? 1f : System.Math.Abs(t - BlinkMSec / 2) / (BlinkMSec / 2f);
            model.setParamFloat("PARAM_EYE_L_OPEN", open);
            model.setParamFloat("PARAM_EYE_R_OPEN", open);
        }
    }
}
