// The client's build. VERSION is a number: the API sends it as "0.00" and signs it (versionKey), restore data made by
// another version is dropped (BootLoader), and ReturnJSONData compares it with 1.1. 2.2 is the release the source's
// comments name (v2.2.A).
public static class VersionConfig
{
	public const double VERSION = 2.2;
	public const string NAME_SPACE = "FSTower";
	public const string REVISION = "2.2.A";
	public const string BUILD_TIME = "";
	public static readonly string SERVER_DOMAIN = APIConfig.serverUrl;
}
