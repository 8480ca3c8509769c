/*
 * Turns integer status codes from the communication library into localized message text, and turns
 * ProntoType values into fixed model-name strings. The codes are split by sign: positive values
 * are editor-side conditions, zero is success, and -1 down to -46 are device or link failures.
 * Translate looks each code up in a switch and fetches its message through Program.RM.GetString
 * with a resource key, so the wording lives in resources rather than here. Any code without its
 * own case gets the communication-failure message. GetControlPanelStringFromProntoType does not
 * use the codes and returns an empty string for any type it does not list.
 */
namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// A static class to translate CommDll error codes to their appropriate error messages.
	/// </summary>
	public class CommDllErrorCodeTranslator
	{
        #region Constants

        /// <summary>
        /// Codes 1 and 2 sit above success, so a check that treats only negative results as
        /// failures lets them pass.
        /// </summary>
        public const int elementNotSupportedByBinaryTranslate = 2;
        public const int commDllNotFound = 1;

        /// <summary>
        /// Zero has no case in Translate, so Translate(0) falls to the default and returns the
        /// communication-failure text, not a success message.
        /// </summary>
        public const int success = 0;
        /// <summary>
        /// Negative codes run without gaps from -1 to -46. Each value must stay distinct, because
        /// Translate uses these constants as case labels and a repeated value would not compile.
        /// </summary>
        public const int CommunicationFailure = -1;
        public const int ControlPanelNotSupported = -2;
        public const int CompositeDeviceNotFound = -3;
        public const int MsdNotFound = -4;
        public const int HidNotFound = -5;
        public const int DriveletterNotFound = -6;
        public const int DownloadFailed = -7;
        public const int IncorrectFilepath = -8;
        public const int FileDeletionFailed = -9;
        public const int FileSearchFailed = -10;
        public const int TimedOut = -11;
        public const int GetHidEnumerationFailed = -12;
        public const int GetHidInterfaceFailed = -13;
        public const int GetHidAttributeFailed = -14;
        public const int HidOpenFailed = -15;
        public const int HidInvalidWriteHandle = -16;
        public const int HidInvalidReadHandle = -17;
        public const int InCorrectResponse = -18;
        public const int FileNotFound = -19;
        public const int InAppropriateFileSize = -20;
        public const int InAppropriateDiskCapacity = -21;
        public const int CrcCheckFailed = -22;
        public const int MismatchedProductID = -23;
        public const int InSufficientBatteryLevel = -24;
        public const int UnableToCommenceSession = -25;
        public const int OpeningDuplicateConnection = -26;
        public const int IncorrectCommandIssued = -27;
        public const int IncorrectCommandParameter = -28;
        public const int FunctionNotImplemented = -29;
        public const int NoActiveSession = -30;
        public const int InValidIrcode = -31;
        public const int InValidDuration = -32;
        public const int DeviceNotSendingIR = -33;
        public const int DeviceBusy = -34;
        public const int FileNotDownloaded = -35;
        public const int InValidDate = -36;
        public const int InValidTime = -37;
        public const int ResponseNoData = -38;
        /// <summary>
        /// Canceled has no case in Translate, so -39 yields the same text as CommunicationFailure.
        /// </summary>
        public const int Canceled = -39;
        public const int NotLearning = -40;
        public const int ActiveSession = -41;
        public const int UnableToCloseSession = -42;
        public const int LearnFailed = -43;
        public const int UnableToPerformLearn = -44;
        public const int CannotSendIR = -45;
        public const int LearnTimeout = -46;

        #endregion

        #region Public Members

        /// <summary>
        /// Translates an error code returned from a CommDll function into a text message.
        /// </summary>
        /// <param name="errorCode">The error code to translate. This value should be one of the constants exposed in the \
        /// CommDllErrorCodeTranslator class.</param>
        /// <returns>The text message.</returns>
        public static string Translate(int errorCode)
        {
            // Each case returns at once. The resource key for a constant is CommMessage followed
            // by its name; for example, HidOpenFailed (-15) reads CommMessageHidOpenFailed. Adding
            // a code therefore needs a constant, a case here and a matching resource entry.
            switch (errorCode)
            {
                // The key for code 2 is BinTranslateUnsupportedElement, the one key outside the
                // CommMessage pattern.
                case elementNotSupportedByBinaryTranslate:
                    return Program.RM.GetString("BinTranslateUnsupportedElement");
                case commDllNotFound:
                    return Program.RM.GetString("CommMessageDllNotFound");
                // The default returns this same text, so the message alone cannot tell a real -1
                // from an unlisted code.
                case CommunicationFailure:
                    return Program.RM.GetString("CommMessageCommunicationFailure");
                case ControlPanelNotSupported:
                    return Program.RM.GetString("CommMessageControlPanelNotSupported");
                case CompositeDeviceNotFound:
                    return Program.RM.GetString("CommMessageCompositeDeviceNotFound");
                case MsdNotFound:
                    return Program.RM.GetString("CommMessageMsdNotFound");
                case HidNotFound:
                    return Program.RM.GetString("CommMessageHidNotFound");
                case DriveletterNotFound:
                    return Program.RM.GetString("CommMessageDriveletterNotFound");
                case DownloadFailed:
                    return Program.RM.GetString("CommMessageDownloadFailed");
                case IncorrectFilepath:
                    return Program.RM.GetString("CommMessageIncorrectFilepath");
                case FileDeletionFailed:
                    return Program.RM.GetString("CommMessageFileDeletionFailed");
                case FileSearchFailed:
                    return Program.RM.GetString("CommMessageFileSearchFailed");
                case TimedOut:
                    return Program.RM.GetString("CommMessageTimedOut");
                case GetHidEnumerationFailed:
                    return Program.RM.GetString("CommMessageGetHidEnumerationFailed");
                case GetHidInterfaceFailed:
                    return Program.RM.GetString("CommMessageGetHidInterfaceFailed");
                case GetHidAttributeFailed:
                    return Program.RM.GetString("CommMessageGetHidAttributeFailed");
                case HidOpenFailed:
                    return Program.RM.GetString("CommMessageHidOpenFailed");
                case HidInvalidWriteHandle:
                    return Program.RM.GetString("CommMessageHidInvalidWriteHandle");
                case HidInvalidReadHandle:
                    return Program.RM.GetString("CommMessageHidInvalidReadHandle");
                case InCorrectResponse:
                    return Program.RM.GetString("CommMessageInCorrectResponse");
                case FileNotFound:
                    return Program.RM.GetString("CommMessageFileNotFound");
                case InAppropriateFileSize:
                    return Program.RM.GetString("CommMessageInAppropriateFileSize");
                case InAppropriateDiskCapacity:
                    return Program.RM.GetString("CommMessageInAppropriateDiskCapacity");
                case CrcCheckFailed:
                    return Program.RM.GetString("CommMessageCrcCheckFailed");
                case MismatchedProductID:
                    return Program.RM.GetString("CommMessageMismatchedProductID");
                case InSufficientBatteryLevel:
                    return Program.RM.GetString("CommMessageInSufficientBatteryLevel");
                case UnableToCommenceSession:
                    return Program.RM.GetString("CommMessageUnableToCommenceSession");
                case OpeningDuplicateConnection:
                    return Program.RM.GetString("CommMessageOpeningDuplicateConnection");
                case IncorrectCommandIssued:
                    return Program.RM.GetString("CommMessageIncorrectCommandIssued");
                case IncorrectCommandParameter:
                    return Program.RM.GetString("CommMessageIncorrectCommandParameter");
                case FunctionNotImplemented:
                    return Program.RM.GetString("CommMessageFunctionNotImplemented");
                case NoActiveSession:
                    return Program.RM.GetString("CommMessageNoActiveSession");
                case InValidIrcode:
                    return Program.RM.GetString("CommMessageInValidIrcode");
                case InValidDuration:
                    return Program.RM.GetString("CommMessageInValidDuration");
				case DeviceNotSendingIR:
					return Program.RM.GetString("CommMessageDeviceNotSendingIR");
				case DeviceBusy:
					return Program.RM.GetString("CommMessageDeviceBusy");
                case FileNotDownloaded:
                    return Program.RM.GetString("CommMessageFileNotDownloaded");
                case InValidDate:
                    return Program.RM.GetString("CommMessageInValidDate");
                case InValidTime:
                    return Program.RM.GetString("CommMessageInValidTime");
                case ResponseNoData:
                    return Program.RM.GetString("CommMessageResponseNoData");
                // NotLearning (-40) follows ResponseNoData (-38) directly, because -39 has no case
                // between them.
                case NotLearning:
                    return Program.RM.GetString("CommMessageNotLearning");
                case ActiveSession:
                    return Program.RM.GetString("CommMessageActiveSession");
                case UnableToCloseSession:
                    return Program.RM.GetString("CommMessageUnableToCloseSession");
                case LearnFailed:
                    return Program.RM.GetString("CommMessageLearnFailed");
                case UnableToPerformLearn:
                    return Program.RM.GetString("CommMessageUnableToPerformLearn");
                case CannotSendIR:
                    return Program.RM.GetString("CommMessageCannotSendIR");
                // LearnTimeout (-46) is the lowest code with a case, so any value below it reaches
                // the default.
                case LearnTimeout:
                    return Program.RM.GetString("CommMessageLearnTimeout");
				// This is the fallback for 0, -39 and any value outside the listed constants; for
				// example, Translate(-47) or Translate(5) returns the same string as
				// Translate(-1).
				default:
					return Program.RM.GetString("CommMessageCommunicationFailure");
            }
        }

        /// <summary>
        /// Translates a ProntoType enumertion value into a string.
        /// </summary>
        /// <param name="prontoType">The pronto type.</param>
        /// <returns>The pronto type in string format</returns>
        public static string GetControlPanelStringFromProntoType(ProntoType prontoType)
        {
            // Maps six control-panel models to strings identical to their enum member names.
            // Unlike ProntoType.ToString(), this limits the output to these six.
            switch (prontoType)
            {
                case ProntoType.RC9001:
                    return "RC9001";
                case ProntoType.TSU9300:
                    return "TSU9300";
                case ProntoType.TSU9400:
                    return "TSU9400";
                case ProntoType.TSU9600:
                    return "TSU9600";
                case ProntoType.TSU9800:
                    return "TSU9800";
                case ProntoType.TSW9500:
                    return "TSW9500";
                // The empty result marks a type that has no control-panel name here.
                default:
                    return "";
            }
        }
        #endregion
	}
}
