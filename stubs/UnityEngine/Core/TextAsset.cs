// Stand-in for UnityEngine.TextAsset: the bytes of a text or binary resource file.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] _bytes;

		public TextAsset() : this("") { }
		public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(string name, byte[] bytes) { this.name = name; _bytes = bytes; }

		public byte[] bytes { get { return _bytes; } }
		public string text
		{
			get
			{
				int bom = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(_bytes, bom, _bytes.Length - bom);
			}
		}
		public override string ToString() { return text; }
	}
}
