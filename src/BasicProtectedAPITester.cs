/*
 * Runs the protected-type API side by side with the built-in types. When Unity awakens the
 * component, one method per type runs. Each method parses or builds the same value into a plain
 * field and its protected twin, applies the same operators to both, and logs through DebugMsgIfSet
 * when the two agree. Each method touches only its own pair of fields and the shared _shouldDebug
 * flag, so the calls in Awake do not depend on their order. Results of IsLetter, IndexOf, Concat,
 * Dot and Lerp are computed and discarded.
 */
using Types = AntiCheatTools.ProtectedTypes;

public class BasicProtectedAPITester : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Each plain field is paired with the protected type of the same kind so identical operations
	/// can run on both; Awake overwrites whatever values these public fields held beforehand.
	/// </summary>
	public sbyte _sbyte;
	public Types.sbyteProtected _sbyteP;

	public short _short;
	public Types.shortProtected _shortP;

	public int _int;
	public Types.intProtected _intP;

	public long _long;
	public Types.longProtected _longP;

	public byte _byte;
	public Types.byteProtected _byteP;

	public ushort _ushort;
	public Types.ushortProtected _ushortP;

	public uint _uint;
	public Types.uintProtected _uintP;

	public ulong _ulong;
	public Types.ulongProtected _ulongP;

	public float _float;
	public Types.floatProtected _floatP;

	public double _double;
	public Types.doubleProtected _doubleP;

	public decimal _decimal;
	public Types.decimalProtected _decimalP;

	public char _char;
	public Types.charProtected _charP;

	public string _string;
	public Types.stringProtected _stringP;

	public bool _bool;
	public Types.boolProtected _boolP;

	public UnityEngine.Vector2 _Vector2;
	public Types.Vector2Protected _Vector2P;

	public UnityEngine.Vector3 _Vector3;
	public Types.Vector3Protected _Vector3P;

	public UnityEngine.Vector4 _Vector4;
	public Types.Vector4Protected _Vector4P;

	public UnityEngine.Quaternion _Quaternion;
	public Types.QuaternionProtected _QuaternionP;

	/// <summary>
	/// Gates every DebugMsgIfSet call; as a public serialized field it can be switched off in the
	/// inspector to silence all output of this component.
	/// </summary>
	public bool _shouldDebug = true;
	
	void Awake()
	{
		SByteStuff();
		ShortStuf();
		IntStuff();
		LongStuff();
		ByteStuff();
		UShortStuff();
		UIntStuff();
		ULongStuff();
		FloatStuff();
		DoubleStuff();
		DecimalStuff();
		CharStuff();
		StringStuff();
		BoolStuff();
		Vector2Stuff();
		Vector3Stuff();
		Vector4Stuff();
		QuaternionStuff();		
	}

	private void SByteStuff()
	{
		_sbyte = sbyte.Parse("111");
		_sbyte++;
		_sbyteP = Types.sbyteProtected.Parse("111");
		_sbyteP++;
		// The explicit cast reads the protected value back as a plain sbyte, so the comparison
		// uses the built-in ==; the plain field holds 112 here, and the message logs if the
		// protected one matches.
		if (_sbyte == (sbyte)_sbyteP)
			DebugMsgIfSet("Both sbytes has the same value, so don't worry to use the protected one!");
		// The cast back to sbyte is needed because the product is int; 112 * 2 = 224 exceeds
		// sbyte's range and, unchecked by default, wraps to -32, which / 3 truncates toward zero
		// to -10.
		_sbyteP = (sbyte)((sbyte)_sbyteP * 2);
		_sbyteP = (sbyte)((sbyte)_sbyteP / 3);
		DebugMsgIfSet(!_sbyteP);
	}

	private void ShortStuf()
	{
		_short = short.Parse("22222");
		_short++;
		_shortP = Types.shortProtected.Parse("22222");
		_shortP++;
		if (_short == (short)_shortP)
			DebugMsgIfSet("Both shorts has the same value, so don't worry to use the protected one!");
		// 22223 * 2 = 44446 wraps to -21090 as a short, and / 3 gives -7030.
		_shortP = (short)((short)_shortP * 2);
		_shortP = (short)((short)_shortP / 3);
		DebugMsgIfSet(!_shortP);
	}

	private void IntStuff()
	{
		_int = int.Parse("1111111111");
		_int++;
		_intP = Types.intProtected.Parse("1111111111");
		_intP++;
		if (_int == (int)_intP)
			DebugMsgIfSet("Both ints has the same value, so don't worry to use the protected one!");
		// No cast is needed since int arithmetic already yields int; 1111111112 * 2 overflows and
		// wraps to -2072745072, and / 3 gives -690915024.
		_intP = (int)_intP * 2;
		_intP = (int)_intP / 3;
		DebugMsgIfSet(!_intP);
	}

	private void LongStuff()
	{
		_long = long.Parse("8888888888888888888");
		_long++;
		_longP = Types.longProtected.Parse("8888888888888888888");
		_longP++;
		if (_long == (long)_longP)
			DebugMsgIfSet("Both longs has the same value, so don't worry to use the protected one!");
		// 8888888888888888889 * 2 likewise exceeds long.MaxValue and wraps negative before the
		// division.
		_longP = (long)_longP * 2;
		_longP = (long)_longP / 3;
		DebugMsgIfSet(!_longP);
	}

	private void ByteStuff()
	{
		_byte = byte.Parse("222");
		_byte++;
		_byteP = Types.byteProtected.Parse("222");
		_byteP++;
		if (_byte == (byte)_byteP)
			DebugMsgIfSet("Both bytes has the same value, so don't worry to use the protected one!");
		// 223 * 2 = 446 wraps to 190 as a byte; / 3 gives 63.
		_byteP = (byte)((byte)_byteP * 2);
		_byteP = (byte)((byte)_byteP / 3);
		DebugMsgIfSet(!_byteP);
	}

	private void UShortStuff()
	{
		_ushort = ushort.Parse("44444");
		_ushort++;
		_ushortP = Types.ushortProtected.Parse("44444");
		_ushortP++;
		if (_ushort == (ushort)_ushortP)
			DebugMsgIfSet("Both ushorts has the same value, so don't worry to use the protected one!");
		// 44445 * 2 = 88890 wraps to 23354; / 3 gives 7784.
		_ushortP = (ushort)((ushort)_ushortP * 2);
		_ushortP = (ushort)((ushort)_ushortP / 3);
		DebugMsgIfSet(!_ushortP);
	}

	private void UIntStuff()
	{
		_uint = uint.Parse("2222222222");
		_uint++;
		_uintP = Types.uintProtected.Parse("2222222222");
		_uintP++;
		if (_uint == (uint)_uintP)
			DebugMsgIfSet("Both uints has the same value, so don't worry to use the protected one!");
		// 2222222223 * 2 wraps past uint.MaxValue to 149477150; / 3 gives 49825716.
		_uintP = (uint)_uintP * 2;
		_uintP = (uint)_uintP / 3;
		Types.uintProtected uintP1 = 25, uintP2 = 25;
		// Prefix operators compare the updated values: for plain uints, 25 becomes 26 and 24, so
		// the message logs when the protected operators follow the same rules.
		if (++uintP1 > --uintP2)
			DebugMsgIfSet("uintP1 is greater than uintP2");
		DebugMsgIfSet(!_uintP);
	}

	private void ULongStuff()
	{
		_ulong = ulong.Parse("17777777777777777776");
		_ulong++;
		_ulongP = Types.ulongProtected.Parse("17777777777777777776");
		_ulongP++;
		if (_ulong == (ulong)_ulongP)
			DebugMsgIfSet("Both ulongs has the same value, so don't worry to use the protected one!");
		// 17777777777777777777 * 2 wraps past ulong.MaxValue to 17108811481846003938; / 3 gives
		// 5702937160615334646.
		_ulongP = (ulong)_ulongP * 2;
		_ulongP = (ulong)_ulongP / 3;
		DebugMsgIfSet(!_ulongP);
	}

	private void FloatStuff()
	{
		_float = float.Parse("3.33333e+033");
		// Adding 1 to 3.33333e33 leaves the float unchanged, because 1 is far below its precision
		// at that magnitude; the value stays finite, so IsNaN logs False.
		_float++;
		DebugMsgIfSet(float.IsNaN(_float));
		_floatP = Types.floatProtected.Parse("3.33333e+033");
		_floatP++;
		// float.IsNaN takes the protected value through a conversion to float, while the next line
		// calls the protected type's own IsNaN.
		DebugMsgIfSet(float.IsNaN(_floatP));
		DebugMsgIfSet(Types.floatProtected.IsNaN(_floatP));
		if (_float == (float)_floatP)
			DebugMsgIfSet("Both floats has the same value, so don't worry to use the protected one!");
		_floatP = (float)_floatP * 2;
		_floatP = (float)_floatP / 3;
	}

	private void DoubleStuff()
	{
		_double = double.Parse("2.22222e+222");
		// As with float, 2.22222e222 + 1 rounds back to the same double.
		_double++;
		DebugMsgIfSet(double.IsNaN(_double));
		_doubleP = Types.doubleProtected.Parse("2.22222e+222");
		_doubleP++;
		DebugMsgIfSet(double.IsNaN(_doubleP));
		DebugMsgIfSet(Types.doubleProtected.IsNaN(_doubleP));
		if (_double == (double)_doubleP)
			DebugMsgIfSet("Both doubles has the same value, so don't worry to use the protected one!");
		_doubleP = (double)_doubleP * 2;
		_doubleP = (double)_doubleP / 3;
	}

	private void DecimalStuff()
	{
		_decimal = decimal.Parse("222222.555");
		_decimal++;
		_decimalP = Types.decimalProtected.Parse("222222.555");
		_decimalP++;
		if (_decimal == (decimal)_decimalP)
			DebugMsgIfSet("Both decimals has the same value, so don't worry to use the protected one!");
		// 222223.555 * 2 = 444447.110, and / 3 yields 148149.0366… rounded to decimal's precision
		// rather than to binary floating point.
		_decimalP = (decimal)_decimalP * 2;
		_decimalP = (decimal)_decimalP / 3;
	}

	private void CharStuff()
	{
		_char = char.Parse("g");
		// 'g' incremented becomes 'h'; the comparison below has no cast, so it relies on an
		// operator or conversion of charProtected.
		_char++;
		_charP = Types.charProtected.Parse("g");
		_charP++;
		if (_char == _charP)
			DebugMsgIfSet("Both chars has the same value, so don't worry to use the protected one!");
		// Both calls discard their result; the second passes a plain char, which compiles only
		// through a conversion to charProtected or an overload taking char.
		Types.charProtected.IsLetter(_charP);
		Types.charProtected.IsLetter(_char);
	}

	private void StringStuff()
	{
		_string = "Basic";
		// Index 2 of "Basic" is 's', logged once from the plain string and once through
		// stringProtected's indexer.
		DebugMsgIfSet(_string[2]);
		_stringP = "Basic";
		DebugMsgIfSet(_stringP[2]);
		if (_string == (string)_stringP)
			DebugMsgIfSet("Both strings has the same value, so don't worry to use the protected one!");
		// For the plain string, IndexOf('s') returns 2; this result and the Concat result are both
		// discarded.
		_stringP.IndexOf('s');
		Types.stringProtected.Concat(_stringP, _string);
	}

	private void BoolStuff()
	{
		// bool.FalseString is "False", so both fields parse to false and are negated to true; the
		// final && of two true values keeps _boolP true.
		_bool = bool.Parse(bool.FalseString);
		_bool = !_bool;
		_boolP = Types.boolProtected.Parse(bool.FalseString);
		_boolP = !_boolP;
		if (_bool == _boolP)
			DebugMsgIfSet("Both booleans has the same value, so don't worry to use the protected one!");
		_boolP = _bool && _boolP;
	}

	private void Vector2Stuff()
	{
		// (20, 30) plus Vector2.up gives (20, 31); the protected field is then set three ways in a
		// row and ends equal to the plain vector.
		_Vector2 = new UnityEngine.Vector2(20.0f, 30.0f);
		_Vector2 += UnityEngine.Vector2.up;
		_Vector2P = _Vector2;
		_Vector2P = new Types.Vector2Protected(20.0f, 30.0f);
		_Vector2P.Set(_Vector2.x, _Vector2.y);
		if (_Vector2 == _Vector2P)
			DebugMsgIfSet("Both Vector2 has the same value, so don't worry to use the protected one!");
		_Vector2P += UnityEngine.Vector2.up;
		// Each assignment replaces the last, covering protected + protected, protected + Unity,
		// and Unity + Unity followed by conversion, with sums (8, 6), (10, 6) and (7, 6);
		// normalizing (5, 3) then leaves about (0.857, 0.514).
		_Vector2P = new Types.Vector2Protected(5.0f, 1.0f) + new Types.Vector2Protected(3.0f, 5.0f);
		_Vector2P = new Types.Vector2Protected(5.0f, 3.0f) + new UnityEngine.Vector2(5.0f, 3.0f);
		_Vector2P = new UnityEngine.Vector2(5.0f, 3.0f) + new UnityEngine.Vector2(2.0f, 3.0f);
		_Vector2P = new Types.Vector2Protected(5.0f, 3.0f).normalized;
		// Indexer writes swap the plain components in: [1] gets 20 and [0] gets 31, giving (31,
		// 20).
		_Vector2P[1] = _Vector2[0];
		_Vector2P[0] = _Vector2[1];
		Types.Vector2Protected.Lerp(new UnityEngine.Vector2(5.0f, 3.0f), new Types.Vector2Protected(3.0f, 5.0f), 5.0f);
	}

	private void Vector3Stuff()
	{
		// (20, 30, 5) plus up gives (20, 31, 5), which Set copies into the protected field.
		_Vector3 = new UnityEngine.Vector3(20.0f, 30.0f, 5.0f);
		_Vector3 += UnityEngine.Vector3.up;
		_Vector3P = _Vector3;
		_Vector3P = new Types.Vector3Protected(20.0f, 30.0f, 5.0f);
		_Vector3P.Set(_Vector3.x, _Vector3.y, _Vector3.z);
		if (_Vector3 == _Vector3P)
			DebugMsgIfSet("Both Vector3 has the same value, so don't worry to use the protected one!");
		_Vector3P += UnityEngine.Vector3.up;
		_Vector3P = new Types.Vector3Protected(5.0f, 1.0f, 2.0f) + new Types.Vector3Protected(3.0f, 5.0f, 2.0f);
		_Vector3P = new Types.Vector3Protected(5.0f, 3.0f, 6.0f) + new UnityEngine.Vector3(5.0f, 3.0f, 4.0f);
		_Vector3P = new UnityEngine.Vector3(5.0f, 3.0f, 6.0f) + new UnityEngine.Vector3(2.0f, 3.0f, 1.0f);
		// (5, 3, 1) has length sqrt(35), about 5.92; the three indexer writes then place the plain
		// components as (5, 20, 31).
		_Vector3P = new Types.Vector3Protected(5.0f, 3.0f, 1.0f).normalized;
		_Vector3P[1] = _Vector3[0];
		_Vector3P[0] = _Vector3[2];
		_Vector3P[2] = _Vector3[1];
		Types.Vector3Protected.Lerp(new UnityEngine.Vector3(5.0f, 3.0f, 8.0f), new Types.Vector3Protected(3.0f, 5.0f, 2.0f), 5.0f);
	}

	private void Vector4Stuff()
	{
		// (20, 30, 5, 3) plus one gives (21, 31, 6, 4); the w of 7 from the protected constructor
		// is replaced by Set before the comparison.
		_Vector4 = new UnityEngine.Vector4(20.0f, 30.0f, 5.0f, 3.0f);
		_Vector4 += UnityEngine.Vector4.one;
		_Vector4P = _Vector4;
		_Vector4P = new Types.Vector4Protected(20.0f, 30.0f, 5.0f, 7.0f);
		_Vector4P.Set(_Vector4.x, _Vector4.y, _Vector4.z, _Vector4.w);
		if (_Vector4 == _Vector4P)
			DebugMsgIfSet("Both Vector4 has the same value, so don't worry to use the protected one!");
		_Vector4P += UnityEngine.Vector4.one;
		_Vector4P = new Types.Vector4Protected(5.0f, 1.0f, 2.0f, 6.0f) + new Types.Vector4Protected(3.0f, 5.0f, 2.0f, 4.0f);
		_Vector4P = new Types.Vector4Protected(5.0f, 3.0f, 6.0f, 2.0f) + new UnityEngine.Vector4(5.0f, 3.0f, 4.0f, 3.0f);
		_Vector4P = new UnityEngine.Vector4(5.0f, 3.0f, 6.0f, 1.0f) + new UnityEngine.Vector4(2.0f, 3.0f, 1.0f, 8.0f);
		_Vector4P = new Types.Vector4Protected(5.0f, 3.0f, 1.0f, 4.0f).normalized;
		// These writes swap components pairwise, producing (31, 21, 4, 6).
		_Vector4P[1] = _Vector4[0];
		_Vector4P[0] = _Vector4[1];
		_Vector4P[2] = _Vector4[3];
		_Vector4P[3] = _Vector4[2];
		Types.Vector4Protected.Lerp(new UnityEngine.Vector4(5.0f, 3.0f, 8.0f, 3.0f), new Types.Vector4Protected(3.0f, 5.0f, 2.0f, 9.0f), 5.0f);
	}

	private void QuaternionStuff()
	{
		// The components are set directly and not normalized.
		_Quaternion = new UnityEngine.Quaternion(20.0f, 30.0f, 5.0f, 3.0f);
		_QuaternionP = _Quaternion;
		_QuaternionP = new Types.QuaternionProtected(20.0f, 30.0f, 5.0f, 7.0f);
		_QuaternionP.Set(_Quaternion.x, _Quaternion.y, _Quaternion.z, _Quaternion.w);
		if (_Quaternion == _QuaternionP)
			DebugMsgIfSet("Both Quaternion has the same value, so don't worry to use the protected one!");
		// The Inverse result is then overwritten component by component, ending at (5, 20, 3, 5).
		Types.QuaternionProtected.Dot(new Types.QuaternionProtected(), Types.QuaternionProtected.identity);
		_QuaternionP = Types.QuaternionProtected.Inverse(_Quaternion);
		_QuaternionP[1] = _Quaternion[0];
		_QuaternionP[0] = _Quaternion[2];
		_QuaternionP[2] = _Quaternion[3];
		_QuaternionP[3] = _Quaternion[2];
		Types.QuaternionProtected.Lerp(new UnityEngine.Quaternion(5.0f, 3.0f, 8.0f, 3.0f), new Types.QuaternionProtected(3.0f, 5.0f, 2.0f, 9.0f), 5.0f);
	}

	/// <summary>
	/// Adds a fixed prefix; taking object lets bools, chars and protected values be passed
	/// directly, since string concatenation converts the argument with ToString.
	/// </summary>
	private void DebugMsgIfSet(object msg)
	{
		if(_shouldDebug)
			UnityEngine.Debug.Log("Basic Protected API Tester: " + msg);
	}
}
