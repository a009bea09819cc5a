/// <summary>
/// Empty constructor leaves version at 0 and isForceNoRestore false.
/// </summary>
public class ForceNoRestore
{
    public double version = 0;
    public bool isForceNoRestore = false;

    public ForceNoRestore ()
    {
    }
}
