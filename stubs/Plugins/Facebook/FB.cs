// Stands in for the Facebook SDK's Facebook.Unity.FB: no app is configured and nobody is signed in.
namespace Facebook.Unity
{
    public static class FB
    {
        public static string AppId { get { return string.Empty; } }
    }
}
