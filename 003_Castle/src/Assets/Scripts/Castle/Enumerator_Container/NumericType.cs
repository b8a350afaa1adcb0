/*
 * Wraps one byte; each private constructor keeps only the low eight bits of its argument, so -1
 * becomes 255.
 */
namespace Castle
{
	public class NumericType
	{
		private NumericType(byte n)
		{
			this.val = n;
		}

		private NumericType(uint n)
		{
			this.val = (byte) n;
		}

		private NumericType(int n)
		{
			this.val = (byte) n;
		}
		
		private NumericType(ushort n)
		{
			this.val = (byte) n;
		}

		private NumericType(short n)
		{
			this.val = (byte) n;
		}

		private byte val;
	}
}
