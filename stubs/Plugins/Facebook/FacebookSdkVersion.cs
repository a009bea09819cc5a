// Stands in for the Facebook SDK's Facebook.Unity.FacebookSdkVersion.
namespace Facebook.Unity
{
    public class FacebookSdkVersion
    {
        public static string Build { get { return "stand-in"; } }
    }
}
