/*
 * Fingerprints the running assembly's IL and lists assemblies loaded from outside the app and
 * runtime folders. GameIL joins the IL bodies of all methods and constructors of every type in the
 * manifest module into one byte array, ordered by metadata token, and caches it. iLCode hashes
 * that array with MD5 once. GetILCode2 hashes the whole array or one half of it, or the IL of a
 * single type's methods, together with a caller-given salt. GetAppList writes its list into
 * YPData.userData only when that object exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

public static class AntiCheat
{
	private static byte[] _il;
	private static uint? _ilCode;

	private static byte[] GameIL
	{
		get
		{
			if (_il == null)
			{
				MemoryStream stream = new MemoryStream();
				Module module = typeof(AntiCheat).Assembly.ManifestModule;
				List<MethodBase> methods = new List<MethodBase>();
				foreach (Type type in module.GetTypes())
				{
					methods.AddRange(type.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic));
					methods.AddRange(type.GetConstructors(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic));
				}
				// Sorting by metadata token gives a fixed order, so the joined bytes and their
				// hash do not depend on the order in which reflection returns members.
				methods.Sort((a, b) => a.MetadataToken.CompareTo(b.MetadataToken));
				foreach (MethodBase method in methods)
				{
					MethodBody body = method.GetMethodBody();
					// Abstract and extern methods have no body and add no bytes.
					if (body != null)
					{
						byte[] il = body.GetILAsByteArray();
						stream.Write(il, 0, il.Length);
					}
				}
				_il = stream.ToArray();
			}
			return _il;
		}
	}

	public static uint iLCode
	{
		get
		{
			if (_ilCode == null)
				_ilCode = BitConverter.ToUInt32(MD5.Create().ComputeHash(GameIL), 0);
			return _ilCode.Value;
		}
	}

	public static string GetILCode2(int part, string ptime, Type type)
	{
		byte[] il = GameIL;
		// A given type replaces the module-wide IL with that type's declared methods only, not its
		// constructors; a bodiless method adds zero bytes.
		if (type != null)
		{
			MemoryStream stream = new MemoryStream();
			foreach (MethodInfo method in type.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				MethodBody body = method.GetMethodBody();
				byte[] code = body != null ? body.GetILAsByteArray() : new byte[0];
				stream.Write(code, 0, code.Length);
			}
			il = stream.ToArray();
		}
		// With 11 bytes, half is 5: part 1 hashes bytes 0 to 4, part 2 hashes bytes 5 to 10, and
		// part 0 hashes all 11.
		int half = il.Length / 2;
		int start = part == 2 ? half : 0;
		int length = part == 0 ? il.Length : (part == 1 ? half : il.Length - half);
		// A null ptime acts as no salt; the result is 32 lowercase hex characters.
		byte[] salt = Encoding.UTF8.GetBytes(ptime ?? string.Empty);
		byte[] data = new byte[length + salt.Length];
		Buffer.BlockCopy(il, start, data, 0, length);
		Buffer.BlockCopy(salt, 0, data, length, salt.Length);
		return BitConverter.ToString(MD5.Create().ComputeHash(data)).Replace("-", string.Empty).ToLower();
	}

	public static void CheckAppList()
	{
		GetAppList();
	}

	public static void GetAppList()
	{
		string appDir = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
		string runtimeDir = Path.GetFullPath(Path.GetDirectoryName(typeof(object).Assembly.Location));
		StringBuilder list = new StringBuilder();
		foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			if (assembly.IsDynamic)
				continue;
			string location = assembly.Location;
			// Assemblies with an empty Location, such as those loaded from raw bytes, are always
			// listed.
			if (location.Length > 0 && (Path.GetFullPath(location).StartsWith(appDir) || Path.GetFullPath(location).StartsWith(runtimeDir)))
				continue;
			if (list.Length > 0)
				list.Append('|');
			// Names are joined with '|', for example "A|B".
			list.Append(assembly.GetName().Name);
		}
		if (YPData.userData != null)
			YPData.userData.AppList = list.ToString();
	}
}
