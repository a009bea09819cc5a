// Stands in for the Live2D framework's live2d.framework.IPlatformManager (the platform hook Live2DFramework keeps).
namespace live2d.framework
{
    public interface IPlatformManager
    {
    }
}
