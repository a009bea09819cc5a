// Stands in for the Live2D framework's L2DPhysics: loads hair physics data and leaves the model's parameters as they are.
namespace live2d.framework
{
    public class L2DPhysics
    {
        public static L2DPhysics load(byte[] buf)
        {
            return new L2DPhysics();
        }

        public void updateParam(Live2DModelUnity model) { }
    }
}
