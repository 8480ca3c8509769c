/*
 * Wraps a native IR-code object from BasicIrCode.dll in a disposable managed class. The
 * constructor creates the native instance and keeps its pointer, and every public method passes
 * that pointer to a matching native export, so the object must not be used after Dispose deletes
 * the instance. Codes move in and out as text through FromString and ToString, and as raw bytes
 * through SetLearnIrData and GetIrCodeData.
 */
using System;
using System.Runtime.InteropServices;

namespace Zentevik.Pronto.Editor
{
	public class BasicIrCode : IDisposable
	{
		private const int MaxHexSize = 1248;
		/// <summary>
		/// Size in bytes of the unmanaged buffer that ToString hands to the native side for the
		/// text form.
		/// </summary>
		private const int MaxEcfSize = 32786;
		
		[DllImport ("BasicIrCode.dll")] private static extern unsafe IntPtr* CreateBasicIrCodeClass();
		[DllImport ("BasicIrCode.dll")] private static extern unsafe IntPtr* DeleteBasicIrCodeClass(IntPtr* instance);

		[DllImport ("BasicIrCode.dll")] private static extern unsafe bool   FromString(IntPtr* instance, string irCode);
		[DllImport ("BasicIrCode.dll")] private static extern unsafe bool   ToStringCode(IntPtr* instance, IntPtr code);

		[DllImport ("BasicIrCode.dll")] private static extern unsafe bool   ConvertToForm(IntPtr* instance, IrFormat irFormat);

		[DllImport ("BasicIrCode.dll")] private static extern unsafe bool   IsValid(IntPtr* instance);
		[DllImport ("BasicIrCode.dll")] private static extern unsafe bool   IsValidForTSU9300(IntPtr* instance);

		[DllImport ("BasicIrCode.dll")] private static extern unsafe IrFormat GetType(IntPtr* instance);

		[DllImport ("BasicIrCode.dll")] private static extern unsafe ushort GetIrCodeLength(IntPtr* instance);
		[DllImport ("BasicIrCode.dll")] private static extern unsafe void   GetIrCodeData(IntPtr* instance, byte[] irCodeData);
		
		[DllImport ("BasicIrCode.dll")] private static extern unsafe void   CopyFrom(IntPtr* instance, IntPtr* refInstance);
		[DllImport ("BasicIrCode.dll")] private static extern unsafe bool   IsSameAs(IntPtr* instance, IntPtr* refInstance);

		[DllImport ("BasicIrCode.dll")] private static extern unsafe void   SetLearnIrCodeData(IntPtr* instance, byte[] irCodeData, int irCodeLength);

		/// <summary>
		/// Native handle created once in the constructor and shared by every wrapper method below.
		/// </summary>
		unsafe private IntPtr* basicIrCodeInstance;

		public unsafe BasicIrCode()
		{
			basicIrCodeInstance = CreateBasicIrCodeClass();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private bool disposed = false;
		
		/// <summary>
		/// The disposed flag makes repeated Dispose calls delete the native instance only once.
		/// </summary>
		unsafe private void Dispose(bool disposing)
		{
			if (!disposed)
			{
				DeleteBasicIrCodeClass(basicIrCodeInstance);
			}
			disposed = true;
		}

		unsafe public void SetLearnIrData(byte[] irCode, int irCodeLength)
		{
			SetLearnIrCodeData(basicIrCodeInstance, irCode, irCodeLength);
		}

		unsafe public bool FromString(string irCode)
		{
			return FromString(basicIrCodeInstance, irCode);
		}

		unsafe public string ToString()
		{
			string ret = "";

			try
			{
				// The native code writes into this fixed buffer, which is then read as ANSI text
				// up to its first zero byte and freed.
				IntPtr pCode = Marshal.AllocHGlobal(MaxEcfSize);
		  
				ToStringCode(basicIrCodeInstance, pCode);
				ret = Marshal.PtrToStringAnsi(pCode);
				Marshal.FreeHGlobal(pCode);
				
				return ret;
			}
			catch (Exception)
			{
				// Any exception yields whatever ret holds, which is empty unless the text was
				// already read.
				return ret;
			}
		}

		unsafe public bool ConvertTo(IrFormat irFormat)
		{
			return ConvertToForm(basicIrCodeInstance, irFormat);
		}

		unsafe public bool IsValidIr()
		{
            return IsValid(basicIrCodeInstance);
		}

		unsafe public bool IsValidIrForTSU9300()
		{
			return IsValidForTSU9300(basicIrCodeInstance);
		}

		unsafe public IrFormat GetIrCodeType()
		{
			return GetType(basicIrCodeInstance);
		}

		unsafe public ushort GetIrCodeLength()
		{
			return GetIrCodeLength(basicIrCodeInstance);
		}

		unsafe public byte[] GetIrCodeData()
		{
			// The length is queried first so the array matches the native data; a length of 12
			// gives a 12-byte array that the native call fills in place.
			ushort irCodeLength = GetIrCodeLength();

			byte[] irCodeData = new byte[irCodeLength];
			GetIrCodeData(basicIrCodeInstance, irCodeData);

			return irCodeData;
		}

		unsafe public void CopyFrom(BasicIrCode other)
		{
			// The other object's native handle is the source, so other must be non-null.
			CopyFrom(basicIrCodeInstance, other.basicIrCodeInstance);
		}

		public unsafe virtual bool IsSameAs(BasicIrCode refBasicIrCode)
		{
			// Comparing an object with itself returns true without calling into native code.
			if (ReferenceEquals(this, refBasicIrCode))
				return true;

			return IsSameAs(basicIrCodeInstance, refBasicIrCode.basicIrCodeInstance);
		}
	}
}
