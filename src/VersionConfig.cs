// 2.2: the release the source's comments name (v2.2.A).
public static class VersionConfig
{
	public const double VERSION = 2.2;
	public const string NAME_SPACE = "FSTower";
	public const string REVISION = "2.2.A";
	public const string BUILD_TIME = "";
	public static readonly string SERVER_DOMAIN = APIConfig.serverUrl;
}
