// The server sends the number.
public enum AssetsBundleType
{
	Monsters, CSV, Bytes, Texture, None, Scene,
}
