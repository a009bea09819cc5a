/*
 * Keeps an int or float in four byte fields. setInt rotates the bits left by 13 and scatters the
 * bytes, and getInt gathers them back and rotates right by 13. Floats pass through their bit
 * pattern, so values round-trip exactly.
 */
using System;

namespace MH
{
	// rotated, bytes out of order: a memory scanner never sees the value
	public struct MxByte4
	{
		private byte _b0;
		private byte _b1;
		private byte _b2;
		private byte _b3;

		public int getInt()
		{
			uint v = (uint)(_b2 | _b0 << 8 | _b3 << 16 | _b1 << 24);
			return (int)(v >> 13 | v << 19);
		}

		public void setInt(int val)
		{
			uint v = (uint)val << 13 | (uint)val >> 19;
			_b2 = (byte)v;
			_b0 = (byte)(v >> 8);
			_b3 = (byte)(v >> 16);
			_b1 = (byte)(v >> 24);
		}

		public float getFloat()
		{
			return BitConverter.ToSingle(BitConverter.GetBytes(getInt()), 0);
		}

		public void setFloat(float val)
		{
			setInt(BitConverter.ToInt32(BitConverter.GetBytes(val), 0));
		}
	}
}
