/*
 * Builds an int with its low bitsReq bits set, or inverted when bitValues is false.
 */
namespace Lorletor.Utils
{
	public static class Bits
	{
		public static int sGenerateBitPatternInt32(int bitsReq, bool bitValues)
		{
			int val = 0;
			for(int j=0; j<bitsReq; j++)
				val |= 1<<j;
			if(!bitValues)
				val = ~val;
			return val;
		}

	}//class Bits
}
