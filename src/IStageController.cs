/// <summary>
/// Contract for stage controllers to report whether initialization finished.
/// </summary>
public interface IStageController
{
	bool IsInited();
}
