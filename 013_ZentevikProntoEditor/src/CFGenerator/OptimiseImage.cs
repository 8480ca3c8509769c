/*
 * Turns an image held in unmanaged memory into a managed byte array by calling the native
 * write_Optimal_Png. ConvertImage copies the returned native buffer, then releases it with
 * delete_memory, so callers never handle native output memory.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using CFGenerator;

namespace CFGenerator
{
	/// <summary>
	/// Handles all the Pronto core image tasks
	/// </summary>
	 public class OptimiseImage
	{
		public class ImageConversionException : Exception
		{ 
			public ImageConversionException(string format, params object[] list ):base(string.Format(format,list)){}
		}
		/// <summary>
		/// A negative return signals failure. ConvertImage always passes 1 for iBleeding.
		/// </summary>
		[DllImport("ImgConv.dll")]
		extern public static int write_Optimal_Png (IntPtr inputfileData, int inputfileSize, string inputfileExt, ref IntPtr outputBuffer, out int outputfileSize,int iBleeding, bool bStripAlpha);

		[DllImport("ImgConv.dll", SetLastError=true, CharSet=CharSet.Auto, ExactSpelling=true, 
            CallingConvention=CallingConvention.StdCall)]
        public static extern void delete_memory(IntPtr memeory);

        /// <summary>
        /// Not used by ConvertImage, which keeps its own buffer handle for each call.
        /// </summary>
        private static IntPtr outbuf = IntPtr.Zero;
		public static byte[] ConvertImage(IntPtr inputfileData, int inputfileSize, string inputfileExt,bool stripAlpha)
        {
            try
            {
                int outputfileSize = 0;
                IntPtr outbuf = IntPtr.Zero;
                byte[] obuf;
                // On failure the result is an empty array, not an exception, and delete_memory
                // still receives outbuf afterward.
                if (write_Optimal_Png(inputfileData, inputfileSize, inputfileExt, ref outbuf, out outputfileSize, 1,stripAlpha) < 0)
                {
                    obuf=new byte[0];
                }
                else
                {
                    obuf = new byte[outputfileSize];
                    Marshal.Copy(outbuf, obuf, 0, outputfileSize);
                }
                delete_memory(outbuf);
                return obuf;
            }
            catch (Exception ex)
            {
                // Only the message of the caught exception survives in the wrapper. This includes
                // a failure to load ImgConv.dll, whose inner exception and stack trace are
                // dropped.
                throw new ImageConversionException("{0}\nException in ConvertImage", ex.Message);
            }
        }
   
	}
}
