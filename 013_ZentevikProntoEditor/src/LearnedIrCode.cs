/*
 * Holds one learned IR code as four 16-bit header words and a 512-word data buffer, all zero after
 * construction.
 */
namespace Zentevik.Pronto.Editor
{
	public class LearnedIrCode
	{
		public ushort details;
        public ushort carrier;
        public ushort onceCtr;
        public ushort repeatCtr;
		public ushort[] data;

		public LearnedIrCode()
		{
			data = new ushort[512];

			details		= 0;
			carrier		= 0;
			onceCtr		= 0;
			repeatCtr	= 0;

			for (int i = 0; i < data.Length; ++i)
				data[i] = 0;

			return;
		}


	}
}
