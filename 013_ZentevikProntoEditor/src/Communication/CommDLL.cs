/*
 * Static wrappers let managed code talk to remote-control devices through the native Comm.dll,
 * covering device discovery, status queries, IR code learning and sending, configuration download
 * and job or error descriptions. Each public wrapper swaps an empty device type for the shared
 * static currentDeviceType, calls the matching native export and passes back its Int32 return
 * code, copying any native buffer into managed strings or arrays. Most wrappers turn any exception
 * into their own exception type, which carries only the original message. currentDeviceType starts
 * at a built-in default and changes only when FindFirstConnectedDeviceType or IsConnected (called
 * with an empty type) finds connected devices. Configuration download reports progress through the
 * static DownloadProgress event, fed by a native callback.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Zentevik.Pronto.Editor.Communication
{
	public class CommDLL
	{
		public CommDLL()
		{
		}
		#region Interface to Comm.DLL
		#region DLL Import Functions
		/// <summary>
		/// Every native export returns an Int32 status; the wrappers treat 0 as success, and
		/// DLL-side codes can be turned into text with GetErrorDescriptor. Only the empty string
		/// picks the default device; a null device type is passed to the DLL unchanged.
		/// </summary>
		[DllImport("Comm.dll")]
		private static extern Int32 IsConnectedMFCexp2Cs(string strDeviceType, ref Int32 numberOfConnectedDevices);
        [DllImport("Comm.dll")]
        private static extern Int32 GetConnectedDeviceTypesMFCexp2Cs(byte[] deviceTypeNames, Int32 maxDeviceTypeNameLength, ref Int32 numberOfConnectedDeviceTypes);
        [DllImport("Comm.dll")]
        private static extern Int32 GetFreeStorageSpaceMFCexp2Cs(string strDeviceType, Int32 connection, ref UInt64 freeSpace);
        [DllImport("Comm.dll")]
        private static extern Int32 GetBootInformationMFCexp2Cs(string deviceType, Int32 connection, StringBuilder result, Int32 maxResultLen);
        [DllImport("Comm.dll")]
        private static extern Int32 GetProductApplicationVersionMFCexp2Cs(string deviceType, Int32 connection, StringBuilder result, Int32 maxResultLen);
        [DllImport("Comm.dll")]
        private static extern Int32 GetDriveAssignmentMFCexp2Cs(string deviceType, Int32 connection, StringBuilder driveLetter, Int32 maxDriveLetterLen, ref Int32 driveLetterIndex);
        [DllImport("Comm.dll")]
        private static extern Int32 GetBatteryLevelMFCexp2Cs(string deviceType, Int32 connection, ref Int32 batteryLevel);

        /// <summary>
        /// keyLength is in/out: it goes in as the buffer size and comes back as the number of key
        /// bytes written, which GetEncryptionKey uses to trim the result.
        /// </summary>
        [DllImport("Comm.dll")]
        private static extern Int32 GetEncryptionKeyMFCexp2Cs(string deviceType, Int32 connection, string hash, byte[] key, ref uint keyLength);
        
        /// <summary>
        /// length works the same way: buffer capacity in, bytes of learned IR data out.
        /// </summary>
        [DllImport("Comm.dll")]
        private static extern Int32 LearnIRCodeMFCexp2Cs(string deviceType, Int32 connection, byte[] data, ref uint length, bool rawLearn);
        [DllImport("Comm.dll")]
        private static extern Int32 StartFastLearnMFCexp2Cs(string deviceType, Int32 connection);
        [DllImport("Comm.dll")]
        private static extern Int32 FastLearnIRCodeMFCexp2Cs(string deviceType, Int32 connection, Int32 timeout, byte[] data, ref uint length, bool rawLearn);
        [DllImport("Comm.dll")]
        private static extern Int32 CancelFastLearnMFCexp2Cs(string deviceType, Int32 connection);
        [DllImport("Comm.dll")]
        private static extern Int32 StartDownloadSessionMFCexp2Cs(string deviceType, Int32 connection);
        [DllImport("Comm.dll")]
        private static extern Int32 CloseDownloadSessionMFCexp2Cs(string deviceType, Int32 connection);
        /// <summary>
        /// The callback is marshaled as a native function pointer, and nothing here keeps the
        /// delegate alive after the call starts, so callers must keep it reachable for the whole
        /// download (DownloadFile does this with GC.KeepAlive).
        /// </summary>
        [DllImport("Comm.dll")]
        private static extern Int32 DownloadConfigurationFileMFCexp2Cs(string deviceType, Int32 connection, string srcPath, PROGRESS_DELEGATE callback, IntPtr data);

        [DllImport("Comm.dll")]
        public static extern Int32 DownloadFirmwareMFCexp2Cs(string strDeviceType, Int32 connection, string srcPath);

        [DllImport("Comm.dll")]
        private static extern Int32 SendIRCodeMFCexp2Cs(string deviceType, Int32 connection, UInt32 duration, UInt32 sizeOfECF, byte[] data);
        [DllImport("Comm.dll")]
        private static extern Int32 StopIRCodeMFCexp2Cs(string deviceType, Int32 connection);
        [DllImport("Comm.dll")]
        private static extern Int32 GetJobDescriptorMFCexp2Cs(Int32 jobCode, StringBuilder descriptor, Int32 maxDescriptorLen);
        [DllImport("Comm.dll")]
        public static extern Int32 GetJob(ref Int32 jobCode);
        [DllImport("Comm.dll")]
        private static extern Int32 GetErrorDescriptorMFCexp2Cs(Int32 errorCode, StringBuilder descriptor, Int32 maxDescriptorLen);
        /// <summary>
        /// Used only by HandleQueryCancelAutoPlay to write the dialog result slot of a window.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern Int32 SetWindowLong(IntPtr hWnd, Int32 nIndex, Int32 dwNewLong);
		#endregion

        #region Exception Classes
        /// <summary>
        /// Each of these types is thrown only by its matching wrapper, and its constructor is
        /// internal, so code outside this assembly can catch them but not create them. The original
        /// exception is not attached as an inner exception; only its message survives.
        /// </summary>
        public class IsConnectedException : Exception
        {
            internal IsConnectedException(string msg) : base(msg) { }
        }
        public class GetConnectedDeviceTypesException : Exception
        {
            internal GetConnectedDeviceTypesException(string msg) : base(msg) { }
        }
        public class GetFreeStorageSpaceException : Exception
        {
            internal GetFreeStorageSpaceException(string msg) : base(msg) { }
        }
        public class GetBootInformationException : Exception
        {
            internal GetBootInformationException(string msg) : base(msg) { }
        }
        public class GetProductApplicationVersionException: Exception
        {
            internal GetProductApplicationVersionException(string msg) : base(msg) { }
        }
        public class GetDriveLetterAssignmentException : Exception
        {
            internal GetDriveLetterAssignmentException(string msg) : base(msg) { }
        }
        public class GetGetBatteryLevelException : Exception
        {
            internal GetGetBatteryLevelException(string msg) : base(msg) { }
        }
        public class LearnIRCodeException : Exception
        {
            internal LearnIRCodeException(string msg) : base(msg) { }
        }
        public class StartFastLearnException : Exception
        {
            internal StartFastLearnException(string msg) : base(msg) { }
        }
        public class FastLearnIRCodeException : Exception
        {
            internal FastLearnIRCodeException(string msg) : base(msg) { }
        }
        public class CancelFastLearnException : Exception
        {
            internal CancelFastLearnException(string msg) : base(msg) { }
        }
        public class StartDownloadSessionException : Exception
        {
            internal StartDownloadSessionException(string msg) : base(msg) { }
        }
        public class CloseDownloadSessionException : Exception
        {
            internal CloseDownloadSessionException(string msg) : base(msg) { }
        }
        public class DownloadConfigurationFileException : Exception
        {
            internal DownloadConfigurationFileException(string msg) : base(msg) { }
        }
        public class SendIRCodeException : Exception
        {
            internal SendIRCodeException(string msg) : base(msg) { }
        }
        public class StopIRCodeException : Exception
        {
            internal StopIRCodeException(string msg) : base(msg) { }
        }
        public class GetJobDescriptorException : Exception
        {
            internal GetJobDescriptorException(string msg) : base(msg) { }
        }
        #endregion
		/// <summary>
		/// Shared fallback device type for every wrapper that gets an empty device type. Both
		/// discovery methods overwrite it, so later calls all target whatever type was found last.
		/// </summary>
		private static string currentDeviceType = "TSU9600";
        public static int MINIMUM_DCLF_BATTERY_LEVEL = 2;
        /// <summary>
        /// Makes the first reported device type the default. If discovery fails, returns nonzero or
        /// reports zero types, the old value is kept. Any other exception is rethrown as
        /// IsConnectedException, not as GetConnectedDeviceTypesException.
        /// </summary>
        public static void FindFirstConnectedDeviceType()
        {
            try
            {
                string[] deviceTypes = null;
                // When the library is missing, deviceTypes is null and the type stays unchanged.
                if (GetConnectedDeviceTypes(out deviceTypes) == 0 && deviceTypes.Length > 0)
                {
                    currentDeviceType = deviceTypes[0];
                }
            }
            catch (Exception exp)
            {
                throw new IsConnectedException(exp.Message);
            }
        }
        /// <summary>
        /// Counts connected devices of one type. An empty type first runs discovery: a discovery
        /// failure returns 1 with a count of 0, no types returns -12 with a count of 0, and
        /// otherwise the first type is used and also stored as the new default. Any other case
        /// returns the native status with the count it filled in.
        /// </summary>
        public static Int32 IsConnected(string strDeviceType, out Int32 numberOfConnectedDevices)
        {
            try
            {
                if (strDeviceType == "")
                {
                    string[] deviceTypes = null;
                    if (GetConnectedDeviceTypes(out deviceTypes) != 0)
                    {
                        numberOfConnectedDevices = 0;
                        return 1;//Device not installed
                    }
                    if (deviceTypes.Length > 0)
                    {
                        strDeviceType = deviceTypes[0];
                        currentDeviceType = strDeviceType;
                    }
                    else
                    {
                        numberOfConnectedDevices = 0;
                        return -12;
                    }
                }
                Int32 devicesFound = 0;
                Int32 rc = IsConnectedMFCexp2Cs(strDeviceType, ref devicesFound);
                numberOfConnectedDevices = devicesFound;
                return rc;
            }
            catch (Exception e)
            {
                // The checks match exact types, so a missing Comm.dll or a missing export reports
                // 1 (not installed) instead of throwing. Subclasses of these exceptions fall
                // through to the wrapping branch.
                if (e.GetType() == typeof(System.DllNotFoundException))
                {
                    numberOfConnectedDevices = 0;
                    return 1;//Device not installed
                }
                else if (e.GetType() == typeof(System.EntryPointNotFoundException))
                {
                    numberOfConnectedDevices = 0;
                    return 1;//Device not installed
                }
                else
                {
                    throw new IsConnectedException(e.Message);
                }
            }
        }
        /// <summary>
        /// The native call fills a fixed grid of 10 slots, each 20 bytes wide, so the buffer is 200
        /// bytes. numberOfDeviceTypes goes in as the slot count and comes back as the number of
        /// names written.
        /// </summary>
        public static Int32 GetConnectedDeviceTypes(out string[] deviceTypes)
        {
            try
            {
                Int32 numberOfDeviceTypes = 10;
                Int32 maxDeviceTypeLength = 20;
                byte[] deviceTypeNames = new byte[numberOfDeviceTypes * maxDeviceTypeLength];
                // A nonzero status throws here. The catch below then wraps it again in a new
                // GetConnectedDeviceTypesException with the same message, so callers never see a
                // nonzero return from this path.
                if (GetConnectedDeviceTypesMFCexp2Cs(deviceTypeNames, maxDeviceTypeLength, ref numberOfDeviceTypes) != 0)
                {
                    throw new GetConnectedDeviceTypesException("GetConnectedDeviceTypes() failed");
                }
                UTF8Encoding encode = new UTF8Encoding();
                deviceTypes = new string[numberOfDeviceTypes];
                // Each name is decoded from its own 20-byte slot and cut at the first NUL. For
                // example, with a count of 2, the slots at byte offsets 0 and 20 are decoded. A
                // slot with no NUL inside its 20 bytes makes Substring throw, which is wrapped as
                // GetConnectedDeviceTypesException.
                for (int i = 0; i < numberOfDeviceTypes; i++)
                {
                    deviceTypes[i] = encode.GetString(deviceTypeNames, i * maxDeviceTypeLength, maxDeviceTypeLength);
                    deviceTypes[i] = deviceTypes[i].Substring(0, deviceTypes[i].IndexOf('\0'));
                }
                return 0;
            }
            catch (Exception e)
            {
                // Like IsConnected, a missing DLL or export gives status 1 and a null array
                // instead of an exception. Callers must check the status before touching
                // deviceTypes.
                if (e.GetType() == typeof(System.DllNotFoundException))
                {
                    deviceTypes = null;
                    return 1;//Device not installed
                }
                else if (e.GetType() == typeof(System.EntryPointNotFoundException))
                {
                    deviceTypes = null;
                    return 1;//Device not installed
                }
                else
                {
                    throw new GetConnectedDeviceTypesException(e.Message);
                }
            }
        }
        public static Int32 GetFreeStorageSpace(string strDeviceType, Int32 connection, out ulong freeSpace)
        {
            try
            {
                if (strDeviceType == "")
			    {
				    strDeviceType = currentDeviceType;
			    }
                // freeSpace must be assigned before it can be passed by ref; the native call
                // overwrites it.
                freeSpace = 0;
                return GetFreeStorageSpaceMFCexp2Cs(strDeviceType, connection, ref freeSpace);
            }
            catch (Exception exp)
            {
                throw new GetFreeStorageSpaceException(exp.Message);
            }
        }
        public static Int32 GetBootInformation(string deviceType, Int32 connection, out string result)
        {
            try
            {
                if (deviceType == "")
                {
                    deviceType = currentDeviceType;
                }
                // The builder's capacity of 256 is passed as the maximum result length, so the DLL
                // cannot write past the managed buffer. The same pattern appears in the other
                // string-returning wrappers.
                StringBuilder resultBuilder = new StringBuilder(256);
                Int32 rc = GetBootInformationMFCexp2Cs(deviceType, connection, resultBuilder, resultBuilder.Capacity);
                result = resultBuilder.ToString();
                return rc;
            }
            catch (Exception exp)
            {
                throw new GetBootInformationException(exp.Message);
            }
        }
        public static Int32 GetProductApplicationVersion(string deviceType, Int32 connection, out string result)
        {
            try
            {
                if (deviceType == "")
                {
                    deviceType = currentDeviceType;
                }
                StringBuilder resultBuilder = new StringBuilder(256);
                Int32 rc = GetProductApplicationVersionMFCexp2Cs(deviceType, connection, resultBuilder, resultBuilder.Capacity);
                result = resultBuilder.ToString();
                return rc;
            }
            catch (Exception exp)
            {
                throw new GetProductApplicationVersionException(exp.Message);
            }
        }
        /// <summary>
        /// Returns both the drive letter text and a numeric drive index. HandleQueryCancelAutoPlay
        /// compares that index with a window message's WParam.
        /// </summary>
        public static Int32 GetDriveAssignment(string deviceType, Int32 connection, out string driveLetter, out Int32 driveLetterIndex)
        {
            try
            {
                if (deviceType == "")
                {
                    deviceType = currentDeviceType;
                }
                StringBuilder resultBuilder = new StringBuilder(256);
                Int32 driveIndex = 0;
                Int32 rc = GetDriveAssignmentMFCexp2Cs(deviceType, connection, resultBuilder, resultBuilder.Capacity, ref driveIndex);
                driveLetter = resultBuilder.ToString();
                driveLetterIndex = driveIndex;
                return rc;
            }
            catch (Exception exp)
            {
                throw new GetDriveLetterAssignmentException(exp.Message);
            }
        }

        /// <summary>
        /// batteryLevel holds whatever number the DLL reports. This method applies no threshold.
        /// </summary>
        public static Int32 GetBatteryLevel(string deviceType, Int32 connection, out Int32 batteryLevel)
        {
            try
            {
                if (deviceType == "")
                {
                    deviceType = currentDeviceType;
                }
                Int32 battery = 0;
                Int32 rc = GetBatteryLevelMFCexp2Cs(deviceType, connection, ref battery);
                batteryLevel = battery;
                return rc;
            }
            catch (Exception exp)
            {
                throw new GetGetBatteryLevelException(exp.Message);
            }
        }
        /// <summary>
        /// Unlike the other wrappers, this one has no try block, so marshaling or DLL-load
        /// exceptions reach the caller unwrapped. The result array is trimmed to the length the DLL
        /// reports.
        /// </summary>
        public static Int32 GetEncryptionKey(string deviceType, Int32 connection, string hash, out byte[] key)
        {
            if (deviceType == "")
            {
                deviceType = currentDeviceType;
            }
            // The buffer is sized to the sum shown; the DLL reports the real key length back in
            // keyLength.
            uint keyLength = 100 + 64 + 40 + 100;
            byte[] tmpKey = new byte[keyLength];
            Int32 rc = GetEncryptionKeyMFCexp2Cs(deviceType, connection, hash, tmpKey, ref keyLength);
            key = new byte[keyLength];
            // If the reported length exceeded the buffer, Array.Copy would throw
            // ArgumentException. Within range, only the reported bytes are copied.
            Array.Copy(tmpKey, key, keyLength);
            return rc;
        }
        /// <summary>
        /// Learns one IR code into an 8200-byte scratch buffer and returns a copy trimmed to the
        /// length the DLL reports. The copy is made even when retCode is nonzero, so data is never
        /// null on return; it may be empty if the DLL sets len to 0.
        /// </summary>
        public static Int32 LearnIRCode(string deviceType, Int32 connection, out byte[] data, bool rawLearn)
        {
            try
            {
                if (deviceType == "")
                {
                    deviceType = currentDeviceType;
                }
                const uint bufferLen = 8200;
                byte[] localData = new byte[bufferLen];
                uint len = bufferLen;
                // len goes in as the capacity (8200) and comes back as the bytes written, which
                // sizes the output array.
                Int32 retCode = LearnIRCodeMFCexp2Cs(deviceType, connection, localData, ref len, rawLearn);
                data = new byte[len];
                for (int i = 0; i < len; i++)
                {
                    data[i] = localData[i];
                }
                return retCode;
            }
            catch (Exception exp)
            {
                throw new LearnIRCodeException(exp.Message);
            }
        }

        /// <summary>
        /// The learning wrappers keep no state between calls. Any start, learn and cancel
        /// sequencing is up to the caller and the DLL.
        /// </summary>
        public static Int32 StartFastLearn(string deviceType, Int32 connection)
        {
            try
            {
                if (deviceType == "")
                {
                    deviceType = currentDeviceType;
                }
                return StartFastLearnMFCexp2Cs(deviceType, connection);
            }
            catch (Exception exp)
            {
                throw new StartFastLearnException(exp.Message);
            }
        }
        /// <summary>
        /// Same buffer handling as LearnIRCode. timeout is passed to the DLL unchanged, in whatever
        /// unit the DLL expects.
        /// </summary>
        public static Int32 FastLearnIRCode(string deviceType, Int32 connection, Int32 timeout, out byte[] data, bool rawLearn)
        {
            try
            {
                if (deviceType == "")
                {
                    deviceType = currentDeviceType;
                }
                const uint bufferLen = 8200;
                byte[] localData = new byte[bufferLen];
                uint len = bufferLen;
                Int32 retCode = FastLearnIRCodeMFCexp2Cs(deviceType, connection, timeout, localData, ref len, rawLearn);
                data = new byte[len];
                for (int i = 0; i < len; i++)
                {
                    data[i] = localData[i];
                }
                return retCode;
            }
            catch (Exception exp)
            {
                throw new FastLearnIRCodeException(exp.Message);
            }
        }

        public static Int32 CancelFastLearn(string deviceType, Int32 connection)
        {
            try
            {
                if (deviceType == "")
                {
                    deviceType = currentDeviceType;
                }
                return CancelFastLearnMFCexp2Cs(deviceType, connection);
            }
            catch (Exception exp)
            {
                throw new CancelFastLearnException(exp.Message);
            }
        }
        /// <summary>
        /// Opens a download session on the device. DownloadFile assumes one is already open, and
        /// CloseDownloadSession ends it; this class does not track whether a session is open.
        /// </summary>
        public static Int32 StartDownloadSession(string deviceType, Int32 connection)
        {
            try
            {
                if (deviceType == "")
                {
                    deviceType = currentDeviceType;
                }
                return StartDownloadSessionMFCexp2Cs(deviceType, connection);
            }
            catch (Exception exp)
            {
                throw new StartDownloadSessionException(exp.Message);
            }
        }

        /// <summary>
        /// Static event, so subscribers stay attached for the life of the process unless they
        /// unsubscribe.
        /// </summary>
        public static event DownloadProgressHandler DownloadProgress;

        /// <summary>
        /// Application.DoEvents pumps pending window messages first, so the UI can repaint while a
        /// blocking native download runs on the UI thread. Handlers get a fresh object as sender
        /// and "Download" as the user state.
        /// </summary>
        static void SetProgress(int percentage)
        {
            Application.DoEvents();
            if (DownloadProgress != null)
            {
                System.ComponentModel.ProgressChangedEventArgs progress = new ProgressChangedEventArgs(percentage, @"Download");
                DownloadProgress(new object(), progress);

            }
        }
       
        /// <summary>
        /// The first 30 percent of the progress range is reported once the session is running. The
        /// transfer is then mapped onto the remaining 70.
        /// </summary>
        const Int32 downloadSessionStartedProgressPercentage = 30;

        /// <summary>
        /// Only progressInfo.progressValue is read; the file, stream and handle arguments are
        /// ignored. It is scaled into the 30 to 100 band: for example, a progressValue of 50 gives
        /// 30 + (int)(50 * 70 / 100) = 30 + 35 = 65, and 100 gives 100.
        /// </summary>
        public static void EventgeneratingCopyProgressRoutine(long totalFileSize, long totalBytesTransferred,
      long streamSize, long streamBytesTransferred, int streamNumber, int callbackReason, int sourceFileHandle,
      int destinationFileHandle, PROGRESS_INFO progressInfo)
        {
           int progressCoefficient= downloadSessionStartedProgressPercentage+(int)((progressInfo.progressValue*70.0f)/100d);         
            SetProgress(progressCoefficient);
          
        }
        public static Int32 CloseDownloadSession(string deviceType, Int32 connection)
        {
            try
            {
                if (deviceType == "")
                {
                    deviceType = currentDeviceType;
                }
                return CloseDownloadSessionMFCexp2Cs(deviceType, connection);
            }
            catch (Exception exp)
            {
                throw new CloseDownloadSessionException(exp.Message);
            }
        }
        /// <summary>
        /// Thin pass-through. The callback and the opaque data pointer go straight to the DLL, so
        /// keeping the callback alive is the caller's job.
        /// </summary>
        public static Int32 DownloadConfigurationFile(string deviceType, Int32 connection, string srcPath, PROGRESS_DELEGATE callback, IntPtr data)
        {
            try
            {
                if (deviceType == "")
                {
                    deviceType = currentDeviceType;
                }
                return DownloadConfigurationFileMFCexp2Cs(deviceType, connection, srcPath, callback, data);
            }
            catch (Exception exp)
            {
                throw new DownloadConfigurationFileException(exp.Message);
            }
        }
        /// <summary>
        /// Downloads a configuration file over the session already started, with DownloadProgress
        /// events: 30 once the session runs, then the transfer up to 100.
        /// </summary>
        public static Int32 DownloadFile(string srcPath, string deviceType)
        {
            // Reports 30 percent before the transfer starts, so the bar moves even if the DLL
            // never calls back.
            SetProgress(downloadSessionStartedProgressPercentage);
            PROGRESS_DELEGATE callback = new PROGRESS_DELEGATE(EventgeneratingCopyProgressRoutine);
            // The download always uses connection 0. An empty deviceType falls back to the current
            // default inside DownloadConfigurationFile.
            Int32 rc = DownloadConfigurationFile(deviceType, 0, srcPath, callback, IntPtr.Zero);
            // KeepAlive keeps the delegate from being collected until the native call has
            // returned. Without it, the garbage collector could reclaim the delegate while the DLL
            // still calls through its function pointer.
            GC.KeepAlive(callback);
            return rc;
        }
        /// <summary>
        /// The size sent to the DLL comes from data.Length, so the whole array is sent. A null
        /// array raises NullReferenceException here, which is rethrown as SendIRCodeException.
        /// </summary>
        public static Int32 SendIRCode(string deviceType, Int32 connection, UInt32 duration, byte[] data)
        {
            try
            {
                if (deviceType == "")
                {
                    deviceType = currentDeviceType;
                }
                return SendIRCodeMFCexp2Cs(deviceType, connection, duration, (UInt32)(data.Length), data);
            }
            catch (Exception exp)
            {
                throw new SendIRCodeException(exp.Message);
            }
        }
        public static Int32 StopIRCode(string deviceType, Int32 connection)
        {
            try
            {
                if (deviceType == "")
                {
                    deviceType = currentDeviceType;
                }
                return StopIRCodeMFCexp2Cs(deviceType, connection);
            }
            catch (Exception exp)
            {
                throw new StopIRCodeException(exp.Message);
            }
        }
        /// <summary>
        /// The descriptor buffer holds 255 characters, and that capacity is passed as the maximum
        /// length.
        /// </summary>
        public static Int32 GetJobDescriptor(Int32 jobCode, out string descriptor)
        {
            try
            {
                StringBuilder descriptorBuilder = new StringBuilder(255);
                Int32 rc = GetJobDescriptorMFCexp2Cs(jobCode, descriptorBuilder, descriptorBuilder.Capacity);
                descriptor = descriptorBuilder.ToString();
                return rc;
            }
            catch (Exception exp)
            {
                throw new GetJobDescriptorException(exp.Message);
            }
        }
        /// <summary>
        /// The native return code is discarded and there is no exception handling. If the DLL
        /// writes nothing, the result is an empty string, and a missing DLL raises
        /// DllNotFoundException to the caller.
        /// </summary>
        public static string GetErrorDescriptor(Int32 errorCode)
        {
            StringBuilder descriptorBuilder = new StringBuilder(200);
            GetErrorDescriptorMFCexp2Cs(errorCode, descriptorBuilder, descriptorBuilder.Capacity);
            return descriptorBuilder.ToString();
        }
        /// <summary>
        /// Meant to be called from a window procedure. It claims the message only when the device's
        /// drive index matches WParam, and any failure leaves the message untouched.
        /// </summary>
        public static void HandleQueryCancelAutoPlay(ref Message m, Form form)
        {
            try
            {
                Int32 driveLetterIndex;
                string driveLetter;
                string dummyDeviceType = "";
                Int32 dummyConnectedDeviceCount = 0;
                // The empty type picks the current default, and the zero variable is passed as the
                // connection argument.
                if (GetDriveAssignment(dummyDeviceType, dummyConnectedDeviceCount, out driveLetter, out driveLetterIndex) == 0)
                {
                    // WParam is compared as a drive index, so the device's index must use the same
                    // numbering the message uses.
                    if (driveLetterIndex == (Int32)(IntPtr)m.WParam)
                    {
                        const Int32 DWL_MSGRESULT = 0;
                        // Setting both the dialog result slot (DWL_MSGRESULT, index 0) and
                        // m.Result to 1 returns a nonzero result whether the form acts as a dialog
                        // or as an ordinary window. For a QueryCancelAutoPlay message, a nonzero
                        // result asks the shell to cancel AutoPlay for that drive.
                        SetWindowLong(form.Handle, DWL_MSGRESULT, 1);
                        m.Result = (IntPtr)1;
                    }
                }
            }
            catch (Exception)
            {
                //Ignore, this means that GetDriveAssignment fails
            }   
        }
		#endregion
    }
}
