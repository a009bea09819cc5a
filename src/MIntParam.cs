/// <summary>
/// Holds an int as its XOR with a key taken from a shared seed, which each construction advances by
/// a multiply-add step. Value and the implicit conversions unmask the value on read and mask it
/// again on write.
/// </summary>
[System.Serializable]
public struct MIntParam
{
	private static int _seed = System.Environment.TickCount;

	private int _key;
	private int _masked;

	public MIntParam(int value)
	{
		_seed = _seed * 1103515245 + 12345;
		_key = _seed;
		_masked = value ^ _key;
	}

	public int Value
	{
		get { return _masked ^ _key; }
		set { _masked = value ^ _key; }
	}

	public static implicit operator int(MIntParam param)
	{
		return param.Value;
	}

	public static implicit operator MIntParam(int value)
	{
		return new MIntParam(value);
	}

	public override string ToString()
	{
		return Value.ToString();
	}
}
