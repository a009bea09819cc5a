/*
 * Tests the protected value types and PlayerPrefsProtected against the cheat detector's static
 * events. Each test hooks a handler before acting and unhooks it in a finally block, so a failed
 * assertion leaves no handler behind for later tests. The value tests round-trip operators and
 * parsing and expect no report, then rewrite private fields through reflection and expect a report
 * on the next read. The preferences tests save, copy the JSON file into a fresh data directory and
 * read it back as a later run would.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using AntiCheatTools.CheatDetection;
using AntiCheatTools.ProtectedTypes;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit runs the classes of one named collection one after another, so these two classes never
/// hook the static events at the same time.
/// </summary>
[Collection("CheatDetector")]
public class ProtectedTypesTests
{
	/// <summary>
	/// Worked values: 41 + 1 = 42, and ! then gives ~42 = -43. For sbyte, ~112 = -113, and for
	/// byte, ~223 = 32. Each other row is one +1, -1 or operator step on a plain value.
	/// </summary>
	public static TheoryData<string, Func<object>, object> RoundTrips => new TheoryData<string, Func<object>, object>
	{
		{ "int", () => { intProtected p = intProtected.Parse("41"); p++; p = !p; return (int)p; }, -43 },
		{ "float", () => { floatProtected p = 1.5f; p++; return (float)p; }, 2.5f },
		{ "double", () => { doubleProtected p = doubleProtected.Parse("2.25"); p--; return (double)p; }, 1.25 },
		{ "long", () => { longProtected p = 8888888888888888888L; p++; return (long)p; }, 8888888888888888889L },
		{ "sbyte", () => { sbyteProtected p = (sbyte)111; p++; p = !p; return (sbyte)p; }, (sbyte)-113 },
		{ "short", () => { shortProtected p = (short)22222; p--; return (short)p; }, (short)22221 },
		{ "uint", () => { uintProtected p = 2222222222u; p++; return (uint)p; }, 2222222223u },
		{ "byte", () => { byteProtected p = byteProtected.Parse("222"); p++; p = !p; return (byte)p; }, (byte)32 },
		{ "ushort", () => { ushortProtected p = ushortProtected.Parse("44444"); p++; return (ushort)p; }, (ushort)44445 },
		{ "ulong", () => { ulongProtected p = ulongProtected.Parse("17777777777777777776"); p++; return (ulong)p; }, 17777777777777777777UL },
		{ "decimal", () => { decimalProtected p = decimalProtected.Parse("222222.555"); p++; return (decimal)p; }, 222223.555m },
		{ "char", () => { charProtected p = charProtected.Parse("g"); p++; return charProtected.IsLetter(p) ? (char)p : '?'; }, 'h' },
		{ "bool", () => { boolProtected p = boolProtected.Parse(bool.FalseString); p = !p; return (bool)p; }, true },
		{ "string", () => { stringProtected s = "Basic"; return (string)stringProtected.Concat(s, (stringProtected)"Tester"); }, "BasicTester" },
		{ "Vector2", () => { Vector2Protected v = new Vector2(1f, 2f); v += Vector2.up; return (Vector2)v; }, new Vector2(1f, 3f) },
		{ "Vector3", () => { Vector3Protected v = new Vector3Protected(1f, 2f, 3f); v = v * 2f; return (Vector3)v; }, new Vector3(2f, 4f, 6f) },
		{ "Vector4", () => { Vector4Protected v = new Vector4(2f, 3f, 4f, 5f); v = v - Vector4.one; return (Vector4)v; }, new Vector4(1f, 2f, 3f, 4f) },
		{ "Quaternion", () => { QuaternionProtected q = new QuaternionProtected(1f, 2f, 3f, 4f); q[0] = 5f; return (Quaternion)q; }, new Quaternion(5f, 2f, 3f, 4f) },
	};

	[Theory]
	[MemberData(nameof(RoundTrips))]
	public void GivesBackWhatWasWritten(string type, Func<object> writeAndRead, object expected)
	{
		CheatDetectorCollection.EnsureDetector();
		int reports = 0;
		CheatDetector.CheatDetectedHandler onDetect = o => reports++;
		CheatDetector.OnDetectMemoryModification += onDetect;
		try
		{
			Assert.Equal(expected, writeAndRead());
			// Nothing outside the type touched its fields, so any report here fails the row.
			Assert.True(reports == 0, type + " reported a memory modification");
		}
		finally
		{
			CheatDetector.OnDetectMemoryModification -= onDetect;
		}
	}

	// Whatever key a value gets when it is stored (ten in a row get each one, by the constructor or by a setter), its hidden
	// copy does not hold it in clear: a memory editor that changes every copy holding the value (the visible one only) is
	// reported when the game reads it. An unset field reads 0, unreported.
	[Fact]
	public void StoredValueChangedInMemoryIsReported()
	{
		CheatDetectorCollection.EnsureDetector();
		int reports = 0;
		CheatDetector.CheatDetectedHandler onDetect = o => reports++;
		CheatDetector.OnDetectMemoryModification += onDetect;
		try
		{
			Assert.Equal(0, (int)default(intProtected));
			// Values are boxed into a list of objects so FieldInfo.SetValue below changes the box
			// itself and the following read sees the change; on an unboxed struct it would change
			// a throwaway copy.
			List<object> stored = new List<object>();
			for (int i = 0; i < 10; i++)
				stored.Add((intProtected)1234);
			for (int i = 0; i < 10; i++)
			{
				// The second ten reach 1234 through ++ from 1233, the setter path.
				intProtected stepped = 1233;
				stepped++;
				stored.Add(stepped);
			}
			FieldInfo[] copies = { typeof(intProtected).GetField("mValue", BindingFlags.NonPublic | BindingFlags.Instance), typeof(intProtected).GetField("mFake", BindingFlags.NonPublic | BindingFlags.Instance) };
			foreach (object value in stored)
			{
				// The private mValue field must never hold 1234 as is.
				Assert.NotEqual(1234, copies[0].GetValue(value));
				// Either field found equal to 1234 is set to 9999, as a memory editor writing
				// every match would.
				foreach (FieldInfo copy in copies)
					if ((int)copy.GetValue(value) == 1234)
						copy.SetValue(value, 9999);
				// Only the conversion back to int runs the check; the value read is not used.
				int read = (intProtected)value;
			}
			// One report per tampered read: 20 in all.
			Assert.Equal(stored.Count, reports);
		}
		finally
		{
			CheatDetector.OnDetectMemoryModification -= onDetect;
		}
	}

	// a's hidden (encrypted) copy is overwritten with b's, as a memory editor would
	static T Tampered<T>(T a, T b, string field)
	{
		// The value is boxed first so SetValue writes into this box, and the cast back at the end
		// unboxes the changed value.
		object boxed = a;
		FieldInfo f = typeof(T).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance);
		// GetValue(b) boxes b and takes its private field, so a now carries b's stored form in
		// that field.
		f.SetValue(boxed, f.GetValue(b));
		return (T)boxed;
	}

	/// <summary>
	/// Each row stores two different plain values, moves the second's field into the first and
	/// reads the result by implicit conversion; the vector and quaternion rows change only mX.
	/// </summary>
	public static TheoryData<Type, Action> Tamperings => new TheoryData<Type, Action>
	{
		{ typeof(intProtected), () => { int v = Tampered<intProtected>(1, 2, "mValue"); } },
		{ typeof(floatProtected), () => { float v = Tampered<floatProtected>(1f, 2f, "mValue"); } },
		{ typeof(doubleProtected), () => { double v = Tampered<doubleProtected>(1.0, 2.0, "mValue"); } },
		{ typeof(longProtected), () => { long v = Tampered<longProtected>(1L, 2L, "mValue"); } },
		{ typeof(uintProtected), () => { uint v = Tampered<uintProtected>(1u, 2u, "mValue"); } },
		{ typeof(ulongProtected), () => { ulong v = Tampered<ulongProtected>(1UL, 2UL, "mValue"); } },
		{ typeof(decimalProtected), () => { decimal v = Tampered<decimalProtected>(1m, 2m, "mValue"); } },
		{ typeof(stringProtected), () => { string v = Tampered<stringProtected>("gold", "lots of gold", "mValue"); } },
		{ typeof(Vector3Protected), () => { Vector3 v = Tampered<Vector3Protected>(new Vector3(1f, 1f, 1f), new Vector3(9f, 9f, 9f), "mX"); } },
		{ typeof(QuaternionProtected), () => { Quaternion v = Tampered<QuaternionProtected>(new QuaternionProtected(0f, 0f, 0f, 1f), new QuaternionProtected(1f, 0f, 0f, 0f), "mX"); } },
	};

	[Theory]
	[MemberData(nameof(Tamperings))]
	public void ChangedHiddenCopyIsReported(Type type, Action tamperAndRead)
	{
		CheatDetectorCollection.EnsureDetector();
		object reported = null;
		CheatDetector.CheatDetectedHandler onDetect = o => reported = o;
		CheatDetector.OnDetectMemoryModification += onDetect;
		try
		{
			tamperAndRead();
			// The handler keeps the last argument it gets. With no report, reported stays null and
			// this fails; otherwise it must be the protected type itself.
			Assert.Equal(type, reported);
		}
		finally
		{
			CheatDetector.OnDetectMemoryModification -= onDetect;
		}
	}
}

// PlayerPrefsProtected: a later run on the same device reads back what was saved; a value changed in the file
// reads as the default and is reported as forged, and a file from another device reads as the default.
[Collection("CheatDetector")]
public class PlayerPrefsProtectedTests : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance per test, so this captures the security type each test starts
	/// with, for Dispose to put back.
	/// </summary>
	private readonly PlayerPrefsProtected.SecurityType _security = PlayerPrefsProtected.sCurrentSecurityType;

	public void Dispose()
	{
		PlayerPrefsProtected.sCurrentSecurityType = _security;
		PlayerPrefsProtected.SetCustomDeviceID(SystemInfo.deviceUniqueIdentifier.Replace("-", string.Empty));
	}

	// Saves "stones" = 1200 with the game's security type, then starts the next run with the saved file (each value edited).
	private static void SaveThenNextRun(Func<byte[], byte[]> edit)
	{
		TestEngine.Fresh();
		PlayerPrefsProtected.sCurrentSecurityType = PlayerPrefsProtected.SecurityType.InternalOnly;
		PlayerPrefsProtected.SetInt("stones", 1200);
		PlayerPrefsProtected.Save();
		// The file is a JSON map of key to base64 text; each value is decoded, passed to edit and
		// encoded again.
		Dictionary<string, string> saved = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")));
		foreach (string key in new List<string>(saved.Keys))
			saved[key] = Convert.ToBase64String(edit(Convert.FromBase64String(saved[key])));
		// The second Fresh call returns the directory the file goes into, so reads from here on
		// find it as left by an earlier run.
		File.WriteAllText(Path.Combine(TestEngine.Fresh(), "PlayerPrefs.json"), JsonSerializer.Serialize(saved));
		CheatDetectorCollection.EnsureDetector();
	}

	[Theory]
	[InlineData(PlayerPrefsProtected.SecurityType.InternalOnly)]
	[InlineData(PlayerPrefsProtected.SecurityType.InternalAndExternal)]
	[InlineData(PlayerPrefsProtected.SecurityType.ExternalOnly)]
	public void NextRunReadsBackWhatWasSaved(PlayerPrefsProtected.SecurityType security)
	{
		TestEngine.Fresh();
		PlayerPrefsProtected.sCurrentSecurityType = security;
		PlayerPrefsProtected.SetInt("stones", 1200);
		PlayerPrefsProtected.SetFloat("volume", 0.75f);
		PlayerPrefsProtected.SetString("name", "Tester");
		PlayerPrefsProtected.SetVector3("camera", new Vector3(1f, 2f, 3f));
		PlayerPrefsProtected.Save();
		string saved = File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"));
		File.WriteAllText(Path.Combine(TestEngine.Fresh(), "PlayerPrefs.json"), saved);

		Assert.Equal(1200, PlayerPrefsProtected.GetInt("stones"));
		Assert.Equal(0.75f, PlayerPrefsProtected.GetFloat("volume"));
		Assert.Equal("Tester", PlayerPrefsProtected.GetString("name"));
		Assert.Equal(new Vector3(1f, 2f, 3f), PlayerPrefsProtected.GetVector3("camera"));
		// For each security type, the saved file must not hold the string value in clear.
		Assert.DoesNotContain("Tester", saved);
	}

	[Fact]
	public void ForgedValueReadsAsDefaultAndIsReported()
	{
		// Flips bit 0x10 of the second byte of every saved value.
		SaveThenNextRun(bytes => { bytes[1] ^= 0x10; return bytes; });
		object reported = null;
		CheatDetector.CheatDetectedHandler onForging = o => reported = o;
		CheatDetector.OnDetectPreferencesForging += onForging;
		try
		{
			// The read falls back to the given default -1 instead of 1200.
			Assert.Equal(-1, PlayerPrefsProtected.GetInt("stones", -1));
			Assert.NotNull(reported);
		}
		finally
		{
			CheatDetector.OnDetectPreferencesForging -= onForging;
		}
	}

	[Fact]
	public void AnotherDevicesFileReadsAsDefault()
	{
		// The file is left unedited, so only the device ID differs from the save.
		SaveThenNextRun(bytes => bytes);
		// The ID is set after the file is in place and before the read; Dispose puts the system's
		// ID back.
		PlayerPrefsProtected.SetCustomDeviceID(Convert.ToBase64String(new byte[20]));
		Assert.Equal(-1, PlayerPrefsProtected.GetInt("stones", -1));
	}
}
