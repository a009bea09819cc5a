/*
 * Checks four protected array types the same way: each theory row builds one and checks its
 * contents or sum. It then passes the array's StartCheck and EndCheck to a shared helper, which
 * runs one undisturbed check and one with a cell written between start and end. Only the second
 * check may set the cheating flag.
 */
using System;
using MH;
using Xunit;

public class ProtectedArrayTests
{
	/// <summary>
	/// These delegates are declared here because they need ref parameters, which the generic Action
	/// and Func types cannot take for the StartCheck and EndCheck method groups.
	/// </summary>
	delegate void StartCheck(ref int checkValueCounter);
	delegate void EndCheck(ref int checkValueCounter, ref bool haveCheating);

	// Start, a clean end, then start again and change a cell before the end (what a memory editor does mid-check).
	static void AssertCheckCatchesChange(StartCheck start, EndCheck end, Action changeCell, Func<object> read)
	{
		object before = read();
		int counter = 100, endCounter = 100;
		bool cheating = false;
		start(ref counter);
		end(ref endCounter, ref cheating);
		Assert.False(cheating);
		// The clean check must leave the stored values exactly as they were read before it.
		Assert.Equal(before, read());

		start(ref counter);
		changeCell();
		end(ref endCounter, ref cheating);
		Assert.True(cheating);
	}

	public static TheoryData<Action> Checked => new TheoryData<Action>
	{
		{ () => { // protectedIntArray
			var a = new protectedIntArray(new[] { 5, 6 });
			a.Add(7);
			a.Add(new[] { 8, 9 });
			// 5 + 6 + 7 + 8 + 9 = 35, so both Add overloads appended their values.
			Assert.Equal(35, a.Sum());
			AssertCheckCatchesChange(a.StartCheck, a.EndCheck, () => a[2] = 0, () => a.GetArray());
		} },
		{ () => { // protectedFloatArray
			var a = new protectedFloatArray(3);
			a.Set(new[] { 24f, 24f, 4f });
			// 24 + 24 + 4 = 52.
			Assert.Equal(52f, a.Sum());
			AssertCheckCatchesChange(a.StartCheck, a.EndCheck, () => a[0] = 99f, () => a.GetArray());
		} },
		{ () => { // protectedBoolArray
			var a = new protectedBoolArray(2);
			a.Set(new[] { true, false });
			AssertCheckCatchesChange(a.StartCheck, a.EndCheck, () => a[1] = true, () => a.GetArray());
		} },
		{ () => { // MxByte4Check
			var cells = new MxByte4[3];
			cells[0].setInt(-5);
			cells[1].setFloat(0.25f);
			var check = new MxByte4Check();
			check.Set(cells);
			AssertCheckCatchesChange(check.StartCheck, check.EndCheck, () => cells[2].setInt(1), () => new object[] { cells[0].getInt(), cells[1].getFloat(), cells[2].getInt() });
		} },
	};

	[Theory]
	[MemberData(nameof(Checked))]
	public void CheckDetectsAChangedCell(Action run)
	{
		run();
	}
}
