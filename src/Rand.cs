using System;

// Seeded channels, saved with the battle (SaveSeeds) so that a resume draws the same numbers.
public static class Rand
{
	public const int NORMAL = 0;	// channels 1 and 2 are used by number in the tower code
	public const int SKILL = 3;
	private const int CHANNEL_COUNT = 4;
	private const string RESTORE_FILE = "Parse5";
	private const string RESTORE_KEY = "rs#[";

	private static readonly uint[] _states = new uint[CHANNEL_COUNT];

	static Rand()
	{
		System.Random seeder = new System.Random();
		for (int i = 0; i < CHANNEL_COUNT; i++)
			_states[i] = (uint)seeder.Next(1, int.MaxValue);
	}

	public static void SaveSeeds()
	{
		for (int i = 0; i < CHANNEL_COUNT; i++)
			Restore.GetInstance().AddData(RESTORE_FILE, RESTORE_KEY + i + "]", _states[i].ToString());
	}

	public static void LoadSeeds()
	{
		for (int i = 0; i < CHANNEL_COUNT; i++)
		{
			string s = Restore.GetInstance().LoadData<string>(RESTORE_FILE, RESTORE_KEY + i + "]", null);
			if (!string.IsNullOrEmpty(s))
				_states[i] = uint.Parse(s);
		}
	}

	// xorshift32
	private static uint Next(int channel)
	{
		uint x = _states[channel];
		x ^= x << 13;
		x ^= x >> 17;
		x ^= x << 5;
		_states[channel] = x;
		return x;
	}

	public static float Value(int channel = NORMAL)
	{
		return (Next(channel) >> 8) * (1f / 16777216f);
	}

	public static float Range(float min, float max, int channel = NORMAL)
	{
		return min + (max - min) * Value(channel);
	}

	// [min, max), as UnityEngine.Random.Range(int, int)
	public static int Range(int min, int max, int channel = NORMAL)
	{
		if (max <= min)
			return min;
		return min + (int)(Next(channel) % (uint)(max - min));
	}
}
