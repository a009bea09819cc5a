// Stand-in for UnityEngine.LogType (Unity's order).
namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }
}
