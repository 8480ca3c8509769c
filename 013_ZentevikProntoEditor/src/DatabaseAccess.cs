/*
 * Gives the editor one shared gateway to a separate database service reached over .NET Remoting
 * IPC, plus static helpers that convert component and function settings to and from the text
 * stored in database columns. The singleton Instance registers an IPC client channel and gets a
 * proxy to the remote EditorDbServer the first time it is read. If that fails the proxy stays
 * null, and the methods that call the service check it first and return false or do nothing. Query
 * methods receive tables either directly or as BinaryFormatter byte arrays, deserialise them into
 * DataTables, and often narrow them with DataView row filters. Write methods blank DBNull cells,
 * send the table to the service and then raise DbComponentChanged or DbFunctionChanged so open
 * views can follow the change.
 */
namespace Zentevik.Pronto.Editor
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.IO;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Text;
    using System.Windows.Forms;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Channels;
    using System.Runtime.Remoting.Channels.Ipc;
    using System.Runtime.Serialization.Formatters.Binary;
    using Zentevik.Pronto.Common;
    using Zentevik.Pronto.DatabaseServer;
    using Zentevik.Pronto.Controls;

    /// <summary>
    /// Sealed with a private constructor, so Instance is the only way to obtain an object. The
    /// static converter methods need no instance, but they read numberFormatInfo, which only the
    /// constructor sets.
    /// </summary>
    public sealed class DatabaseAccess
    {
        #region Enumerations
        /// <summary>
        /// Selects which store a call targets and is translated to DatabaseConstants.DatabaseType
        /// before each service call. OtherDatabase is an extra database file opened through
        /// OpenOtherDbConnection in GetAllComponentsFromDbFile. Several methods only tell two cases
        /// apart, so OtherDatabase falls into that method's default branch: the factory database
        /// for brands and device types, the user database for properties and functions.
        /// </summary>
        public enum DatabaseType
        {
            MyDatabase = 0,
            FactoryDatabase = 1,
            OtherDatabase = 2
        }

        /// <summary>
        /// Names the tables and views whose schema GetTableSchema can fetch. Each member maps one
        /// to one onto a DatabaseConstants.DatabaseView value, with V_FunctionsGrid going to
        /// V_FunctionGrid.
        /// </summary>
        public enum DatabaseTable
        {
            AKACodeNames = 0,
            M_Brands = 1,
            M_Codelink = 2,
            M_Codes = 3,
            M_DeviceTypes = 4,
            M_SetOfCodes = 5,
            V_FunctionsGrid = 6,
            V_M_SetofCodes = 7
        }
        #endregion

        #region Variables
        /// <summary>
        /// Value sent to IsDBServiceAlive by the backup and restore paths; the service counts as
        /// ready only when the call returns this same value.
        /// </summary>
        private const short ackToken = 999;
        /// <summary>
        /// The single lazily created instance handed out by Instance; it stays set even when the
        /// connection attempt failed.
        /// </summary>
        private static DatabaseAccess dbAccess;
        /// <summary>
        /// Invariant-culture number format used to write and parse delays and durations, so the
        /// decimal separator is always a point: 0.25, never 0,25. It is assigned only in the
        /// constructor, so the static converters depend on Instance having been read once. Before
        /// that the provider is null, and float formatting and parsing fall back to the current
        /// culture.
        /// </summary>
        private static NumberFormatInfo numberFormatInfo;
        /// <summary>
        /// Remoting proxy to the database service; null means there is no usable connection and the
        /// service-calling methods take their early exit.
        /// </summary>
        private EditorDbServer databaseServer = null;
        /// <summary>
        /// IPC client channel registered in ConnectToDbService and unregistered in
        /// UnregisterDbChannel.
        /// </summary>
        private IpcClientChannel chIpcDbClient;
        #endregion

        #region Properties
        /// <summary>
        /// Creates the instance and connects on the first access only. Later reads return the same
        /// object without retrying, so a failed first connect leaves databaseServer null for the
        /// rest of the process.
        /// </summary>
        public static DatabaseAccess Instance
        {
            get
            {
                if (dbAccess == null)
                {
                    dbAccess = new DatabaseAccess();
                    if (dbAccess.ConnectToDbService() == false)
                    {
                        // On failure the proxy is cleared so every database method takes its
                        // early-exit branch.
                        dbAccess.databaseServer = null;
                    }
                }
                return dbAccess;
            }
        }
        #endregion

        #region Constructor
        private DatabaseAccess()
        {
            numberFormatInfo = CultureInfo.InvariantCulture.NumberFormat;
        }
        #endregion

        #region Functions
        /// <summary>
        /// Writes the control type column: Serial becomes "RS", and every other value, IR included,
        /// becomes "IR".
        /// </summary>
        public static string ConvertToDbStringControlType(DeviceControlType type)
        {
            if (type == DeviceControlType.Serial)
            {
                return "RS";
            }
            else
            {
                return "IR";
            }
        }

        /// <summary>
        /// Reads the control type column by comparing, ignoring case, with the StringEnum string
        /// value of DeviceControlType.Serial. Any other text, including null or empty, is read as
        /// IR.
        /// </summary>
        public static DeviceControlType InterpretDbStringControlType(string str)
        {
            if (string.Compare(str, StringEnum.GetStringValue(DeviceControlType.Serial), true) == 0)
            {
                return DeviceControlType.Serial;
            }
            else
            {
                return DeviceControlType.IR;
            }
        }

        /// <summary>
        /// Converts a general delay in milliseconds to seconds text, with a floor of 0.01 s.
        /// Example: 250 becomes 0.25 and is written "0.25"; 5 becomes 0.005, is raised to 0.01 and
        /// is written "0.01".
        /// </summary>
        public static string ConvertToDbStringGeneralDelay(uint val)
        {
            float msVal = (float)val / 1000;

            if (msVal < 0.01)
            {
                msVal = 0.01f;
            }
            return msVal.ToString(numberFormatInfo);
        }

        /// <summary>
        /// Parses seconds text back to whole milliseconds, clamped to 10..32000. Example: "0.25"
        /// gives 250, and "40" gives 40000, cut to 32000. Text that float.Parse rejects is logged
        /// as a warning; the fallback 0.01 converts to 0 and is then raised to 10, so unreadable
        /// input yields 10 ms.
        /// </summary>
        public static uint InterpretDbStringGeneralDelay(string str)
        {
            float val = 0;
            try
            {
                val = float.Parse(str, numberFormatInfo);
                // Scales to milliseconds and rounds to the nearest whole value before the uint
                // conversion, so "0.2504" gives 250.
                val = (float)Math.Round(val * 1000);
            }
            catch (Exception e)
            {
                val = 0.01f;
                Log.Warning(e.Message);
            }
            uint uintMs = Convert.ToUInt32(val);

            if (uintMs < 10)
            {
                uintMs = 10;
            }
            else if (uintMs > 32000)
            {
                uintMs = 32000;
            }

            return uintMs;
        }

        /// <summary>
        /// Writes the power-on delay as seconds text, with a floor of one second. Example: 2500 ms
        /// gives "2.5", while 500 ms gives 0.5, which is raised to "1".
        /// </summary>
        public static string ConvertToDbStringPowerOnDelay(uint val)
        {
            float msVal = (float)val / 1000;
            if (msVal < 1)
            {
                msVal = 1;
            }

            return msVal.ToString(numberFormatInfo);
        }

        /// <summary>
        /// Parses power-on delay seconds into milliseconds clamped to 10..32000, as the general
        /// delay parser does. Example: "1" gives 1000, and "33" gives 32000. On a parse failure the
        /// fallback 1 is below 10 once treated as milliseconds, so the result is 10.
        /// </summary>
        public static uint InterpretDbStringPowerOnDelay(string str)
        {
            float val = 0;
            try
            {
                val = float.Parse(str, numberFormatInfo);
                val = (float)Math.Round(val * 1000);
            }
            catch (Exception e)
            {
                val = 1;
                Log.Warning(e.Message);
            }
            uint uintMs = Convert.ToUInt32(val);

            if (uintMs < 10)
            {
                uintMs = 10;
            }
            else if (uintMs > 32000)
            {
                uintMs = 32000;
            }

            return uintMs;
        }

        /// <summary>
        /// Writes the data bit count as the enum member's numeric value. Any value outside the four
        /// listed members is written as the value of Databit8.
        /// </summary>
        public static string ConvertToDbStringDatabits(Rs232Databits val)
        {
            switch (val)
            {
                case Rs232Databits.Databit5:
                case Rs232Databits.Databit6:
                case Rs232Databits.Databit7:
                case Rs232Databits.Databit8:
                    return ((int)val).ToString();
                default:
                    return ((int)Rs232Databits.Databit8).ToString();
            }
        }

        /// <summary>
        /// Accepts numeric text only when it matches one of the four listed members. Non-numeric
        /// text and any other number give Databit8, the same default used when writing.
        /// </summary>
        public static Rs232Databits InterpretDbStringDatabits(string str)
        {
            int val;
            if (int.TryParse(str, out val) == true)
            {
                switch ((Rs232Databits)val)
                {
                    case Rs232Databits.Databit5:
                    case Rs232Databits.Databit6:
                    case Rs232Databits.Databit7:
                    case Rs232Databits.Databit8:
                        return (Rs232Databits)val;
                }
            }
            return Rs232Databits.Databit8;
        }

        /// <summary>
        /// Writes stop bits as the member's StringEnum string value; any unlisted value falls back
        /// to the string of Stopbit1.
        /// </summary>
        public static string ConvertToDbStringStopbits(Rs232Stopbits val)
        {
            switch (val)
            {
                case Rs232Stopbits.Stopbit1:
                case Rs232Stopbits.Stopbit1_5:
                case Rs232Stopbits.Stopbit2:
                    return StringEnum.GetStringValue(val);
                default:
                    return StringEnum.GetStringValue(Rs232Stopbits.Stopbit1);
            }
        }

        /// <summary>
        /// Matches the text, ignoring case, against the string value of each of the three members
        /// in turn. No match, null included, gives Stopbit1.
        /// </summary>
        public static Rs232Stopbits InterpretDbStringStopbits(string str)
        {
            if (string.Compare(StringEnum.GetStringValue(Rs232Stopbits.Stopbit1), str, true) == 0)
            {
                return Rs232Stopbits.Stopbit1;
            }
            if (string.Compare(StringEnum.GetStringValue(Rs232Stopbits.Stopbit1_5), str, true) == 0)
            {
                return Rs232Stopbits.Stopbit1_5;
            }
            if (string.Compare(StringEnum.GetStringValue(Rs232Stopbits.Stopbit2), str, true) == 0)
            {
                return Rs232Stopbits.Stopbit2;
            }
            return Rs232Stopbits.Stopbit1;
        }

        /// <summary>
        /// Writes the baud rate as the enum member's numeric value for the ten listed rates; any
        /// other value is written as the value of BaudRate9600.
        /// </summary>
        public static string ConvertToDbStringBaudRate(Rs232BaudRate val)
        {
            switch (val)
            {
                case Rs232BaudRate.BaudRate2400:
                case Rs232BaudRate.BaudRate4800:
                case Rs232BaudRate.BaudRate9600:
                case Rs232BaudRate.BaudRate14400:
                case Rs232BaudRate.BaudRate19200:
                case Rs232BaudRate.BaudRate28800:
                case Rs232BaudRate.BaudRate31250:
                case Rs232BaudRate.BaudRate38400:
                case Rs232BaudRate.BaudRate57600:
                case Rs232BaudRate.BaudRate115200:
                    return ((int)val).ToString();
                default:
                    return ((int)Rs232BaudRate.BaudRate9600).ToString();
            }
        }

        /// <summary>
        /// Accepts numeric text only when it equals one of the ten listed rates. A rate the enum
        /// does not list, or unparsable text, is read as BaudRate9600.
        /// </summary>
        public static Rs232BaudRate InterpretDbStringBaudRate(string str)
        {
            int val;
            if (int.TryParse(str, out val) == true)
            {
                switch ((Rs232BaudRate)val)
                {
                    case Rs232BaudRate.BaudRate2400:
                    case Rs232BaudRate.BaudRate4800:
                    case Rs232BaudRate.BaudRate9600:
                    case Rs232BaudRate.BaudRate14400:
                    case Rs232BaudRate.BaudRate19200:
                    case Rs232BaudRate.BaudRate28800:
                    case Rs232BaudRate.BaudRate31250:
                    case Rs232BaudRate.BaudRate38400:
                    case Rs232BaudRate.BaudRate57600:
                    case Rs232BaudRate.BaudRate115200:
                        return (Rs232BaudRate)val;
                }
            }
            return Rs232BaudRate.BaudRate9600;
        }

        /// <summary>
        /// Writes parity as the enum member name, so Rs232Parity.Even becomes "Even"; undefined
        /// values are written as "None".
        /// </summary>
        public static string ConvertToDbStringParity(Rs232Parity val)
        {
            switch (val)
            {
                case Rs232Parity.None:
                case Rs232Parity.Even:
                case Rs232Parity.Odd:
                case Rs232Parity.Mark:
                case Rs232Parity.Space:
                    return val.ToString();
                default:
                    return Rs232Parity.None.ToString();
            }
        }

        /// <summary>
        /// Compares the text, ignoring case, with each member name, so "even" and "EVEN" both read
        /// as Even; unmatched text gives None.
        /// </summary>
        public static Rs232Parity InterpretDbStringParity(string str)
        {
            if (string.Compare(Rs232Parity.None.ToString(), str, true) == 0)
            {
                return Rs232Parity.None;
            }
            if (string.Compare(Rs232Parity.Even.ToString(), str, true) == 0)
            {
                return Rs232Parity.Even;
            }
            if (string.Compare(Rs232Parity.Odd.ToString(), str, true) == 0)
            {
                return Rs232Parity.Odd;
            }
            if (string.Compare(Rs232Parity.Mark.ToString(), str, true) == 0)
            {
                return Rs232Parity.Mark;
            }
            if (string.Compare(Rs232Parity.Space.ToString(), str, true) == 0)
            {
                return Rs232Parity.Space;
            }
            return Rs232Parity.None;
        }

        /// <summary>
        /// The approved flag is stored as "1" for true and "0" for false.
        /// </summary>
        public static string ConvertToDbStringApproved(bool val)
        {
            if (val == true)
            {
                return "1";
            }
            else
            {
                return "0";
            }
        }

        /// <summary>
        /// Only "1" reads as true; "0", "true", empty or null all read as false.
        /// </summary>
        public static bool InterpretDbStringApproved(string str)
        {
            if (string.Compare("1", str, true) == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes an IR duration. A fixed Duration is written as its raw number with a floor of 10,
        /// so 5 gives "10" and 250 gives "250". Any other type, such as WhilePressed, is written as
        /// "0". Unlike the RS duration, nothing is divided by 1000.
        /// </summary>
        public static string ConvertToDbStringIRDuration(IrDuration val)
        {
            if (val.Type == IrDurationType.Duration)
            {
                if (val.Duration < 10)
                {
                    return (10).ToString();
                }
                return val.Duration.ToString();
            }
            return "0";
        }

        /// <summary>
        /// Reads an IR duration with float.TryParse under the current culture. Text equal to 0, or
        /// text that fails to parse, becomes WhilePressed with length 0. Any other value becomes a
        /// fixed Duration with a floor of 10, rounded to a whole number: "4" gives Duration 10 and
        /// "250" gives Duration 250.
        /// </summary>
        public static IrDuration InterpretDbStringIRDuration(string str)
        {
            float flVal;
            if (float.TryParse(str, out flVal) == false)
            {
                flVal = 0;
            }

            if (flVal == 0)
            {
                return new IrDuration(IrDurationType.WhilePressed, 0);
            }
            if (flVal < 10)
            {
                flVal = 10;
            }
            return new IrDuration(IrDurationType.Duration, Convert.ToUInt32(flVal));
        }

        /// <summary>
        /// Writes a serial repeat duration, given in milliseconds, as seconds text, so 1500 gives
        /// "1.5". Zero is written as the literal "0".
        /// </summary>
        public static string ConvertToDbStringRSDuration(uint val)
        {
            float flVal = (float)val / 1000;
            if (flVal < 0)
            {
                flVal = 0;
            }
            if (val == 0)
            {
                return "0";
            }
            return flVal.ToString(numberFormatInfo);
        }

        /// <summary>
        /// Parses seconds text into whole milliseconds, so "1.5" gives 1500. Unparsable text is
        /// logged and gives 0; no lower or upper clamp is applied here.
        /// </summary>
        public static uint InterpretDbStringRSDuration(string str)
        {
            float val = 0;
            try
            {
                val = float.Parse(str, numberFormatInfo);
                val = (float)Math.Round(val * 1000);
            }
            catch (Exception e)
            {
                val = 0;
                Log.Warning(e.Message);
            }
            return Convert.ToUInt32(val);
        }

        /// <summary>
        /// The repeat flag uses the same "1"/"0" encoding as the approved flag, and only "1" reads
        /// back as true.
        /// </summary>
        public static string ConvertToDbStringRepeatFlag(bool val)
        {
            if (val == true)
            {
                return "1";
            }
            else
            {
                return "0";
            }
        }

        public static bool InterpretDbStringRepeatFlag(string str)
        {
            if (string.Compare("1", str, true) == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The protected flag is stored inverted: true is written as "0" and false as "1".
        /// </summary>
        public static string ConvertToDbStringProtected(bool val)
        {
            if (val == true)
            {
                return "0";
            }
            else
            {
                return "1";
            }
        }

        /// <summary>
        /// Only "0" reads as protected; "1", empty or any other text reads as not protected.
        /// InsertNewFunctions and UpdateComponentFunctions apply this to the IsRCSCode column.
        /// </summary>
        public static bool InterpretDbStringProtected(string str)
        {
            if (string.Compare("0", str, true) == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hex commands are stored as "0" and every other type as "1". Reading maps "0" back to Hex
        /// and anything else to Ascii.
        /// </summary>
        public static string ConvertToDbStringSerialCommandType(SerialCommandType val)
        {
            if (val == SerialCommandType.Hex)
            {
                return "0";
            }
            else
            {
                return "1";
            }
        }

        public static SerialCommandType InterpretDbStringSerialCommandType(string str)
        {
            if (string.Compare("0", str, true) == 0)
            {
                return SerialCommandType.Hex;
            }
            return SerialCommandType.Ascii;

        }

        /// <summary>
        /// Formats an IR duration in seconds for the grid. A fixed Duration is clamped to 10..10000
        /// ms and divided by 1000, so 25000 becomes "10" and 5 becomes "0.01"; other types show
        /// "0". ToString takes no format provider here, so the current culture sets the decimal
        /// separator.
        /// </summary>
        public static string ConvertDBGridDurationForDisplay(IrDuration duration)
        {
            if (duration.Type == IrDurationType.Duration)
            {
                uint val = duration.Duration;
                if (val > 10000 || val < 10)
                {
                    if (val > 10000)
                    {
                        val = 10000;
                    }
                    if (val < 10)
                    {
                        val = 10;
                    }
                }
                return (((float)val) / 1000).ToString();
            }
            return "0";
        }
        #endregion
        #region Checking methods

        /// <summary>
        /// It will check if connected to DB service, using IsDBServiceAlive functions.
        /// </summary>
        /// <returns>true, if the the database server object is usable,
        ///          false, if the database server object can't be used.</returns>
        internal bool ConnectedToDb
        {
            // Probes the proxy with IsDBServiceAlive(0). The returned value is ignored; only a
            // RemotingException, which is logged, marks the connection as unusable. Exceptions of
            // other types are not caught here.
            get
            {
                if (this.databaseServer != null)
                {
                    try
                    {
                        this.databaseServer.IsDBServiceAlive(0);
                        return true;
                    }
                    catch (RemotingException rex)
                    {
                        Log.Exception(rex);
                        return false;
                    }
                }
                return false;
            }
        }
        #endregion

        #region Database Actions
        /// <summary>
        /// Unregisters the IPC client channel. It does nothing when no proxy exists, and security
        /// or remoting errors during unregistration are swallowed.
        /// </summary>
        internal void UnregisterDbChannel()
        {
            if (this.databaseServer == null)
            {
                return;
            }
            try
            {
                if (chIpcDbClient != null)
                {
                    ChannelServices.UnregisterChannel(chIpcDbClient);
                }
            }
            catch (System.Security.SecurityException) { }
            catch (RemotingException) { }
        }

        /// <summary>
        /// Asks the service to search MyDatabase or FactoryDatabase with the given criteria and
        /// deserialises the returned bytes into a DataTable. For OtherDatabase no call is made and
        /// returnValue stays -1, so false is returned. The buffer is deserialised before the status
        /// is checked, so a negative status returns false even after dataTable has been set.
        /// </summary>
        internal bool SearchRecordsInDb(DatabaseType dbType, string searchCriteria, out DataTable dataTable)
        {
            byte[] buffer = null;
            dataTable = null;
            if (this.databaseServer == null)
                return false;
            try
            {
                short returnValue = -1;
                if (dbType == DatabaseType.MyDatabase)
                {
                    returnValue = this.databaseServer.SearchForComponents(DatabaseConstants.DatabaseType.MyDatabase, out buffer, searchCriteria, "");
                    // Deserialise
                    using (MemoryStream mStreamData = new MemoryStream(buffer))
                    {
                        BinaryFormatter bFormatter = new BinaryFormatter();
                        dataTable = (DataTable)bFormatter.Deserialize(mStreamData);
                        buffer = null;
                    }
                }
                else if (dbType == DatabaseType.FactoryDatabase)
                {
                    returnValue = this.databaseServer.SearchForComponents(DatabaseConstants.DatabaseType.FactoryDatabase, out buffer, searchCriteria, "");
                    // Deserialise
                    using (MemoryStream mStreamData = new MemoryStream(buffer))
                    {
                        BinaryFormatter bFormatter = new BinaryFormatter();
                        dataTable = (DataTable)bFormatter.Deserialize(mStreamData);
                        buffer = null;
                    }
                }
                if (returnValue < 0)
                    return false;
            }
            //Handling Remoting exceptions
            catch (RemotingException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fetches the schema of one table or view into dataTable. An enum value with no matching
        /// case leaves returnValue at -1 and returns false. On a negative status, whatever the
        /// service placed in dataTable still reaches the caller.
        /// </summary>
        internal bool GetTableSchema(DatabaseTable dbTable, out DataTable dataTable)
        {
            short returnValue = -1;
            dataTable = null;

            if (this.databaseServer == null)
                return false;
            try
            {
                switch (dbTable)
                {
                    case DatabaseTable.AKACodeNames:
                        {
                            returnValue = this.databaseServer.GetTableSchema(DatabaseConstants.DatabaseView.AKACodeNames, out dataTable);
                            break;
                        }
                    case DatabaseTable.M_Brands:
                        {
                            returnValue = this.databaseServer.GetTableSchema(DatabaseConstants.DatabaseView.M_Brands, out dataTable);
                            break;
                        }
                    case DatabaseTable.M_Codelink:
                        {
                            returnValue = this.databaseServer.GetTableSchema(DatabaseConstants.DatabaseView.M_Codelink, out dataTable);
                            break;
                        }
                    case DatabaseTable.M_Codes:
                        {
                            returnValue = this.databaseServer.GetTableSchema(DatabaseConstants.DatabaseView.M_Codes, out dataTable);
                            break;
                        }
                    case DatabaseTable.M_DeviceTypes:
                        {
                            returnValue = this.databaseServer.GetTableSchema(DatabaseConstants.DatabaseView.M_DeviceTypes, out dataTable);
                            break;
                        }
                    case DatabaseTable.M_SetOfCodes:
                        {
                            returnValue = this.databaseServer.GetTableSchema(DatabaseConstants.DatabaseView.M_SetOfCodes, out dataTable);
                            break;
                        }
                    case DatabaseTable.V_FunctionsGrid:
                        {
                            returnValue = this.databaseServer.GetTableSchema(DatabaseConstants.DatabaseView.V_FunctionGrid, out dataTable);
                            break;
                        }
                    case DatabaseTable.V_M_SetofCodes:
                        {
                            returnValue = this.databaseServer.GetTableSchema(DatabaseConstants.DatabaseView.V_M_SetofCodes, out dataTable);
                            break;
                        }
                }
            }
            //Handling Remoting exceptions
            catch (RemotingException)
            {
                return false;
            }
            if (returnValue < 0)
                return false;
            return true;
        }

        /// <summary>
        /// Fetches all brands. MyDatabase queries the user database; every other value,
        /// OtherDatabase included, queries the factory database. The table arrives directly as an
        /// out parameter rather than as a serialized buffer.
        /// </summary>
        internal bool GetAllBrands(DatabaseType dbType, out DataTable dataTable)
        {
            dataTable = null;
            if (this.databaseServer == null)
                return false;
            try
            {
                short returnValue = -1;
                if (dbType == DatabaseType.MyDatabase)
                {
                    returnValue = this.databaseServer.GetAllBrands(DatabaseConstants.DatabaseType.MyDatabase, out dataTable);
                }
                else
                {
                    returnValue = this.databaseServer.GetAllBrands(DatabaseConstants.DatabaseType.FactoryDatabase, out dataTable);
                }
                if (returnValue < 0)
                    return false;
            }
            //Handling Remoting exceptions
            catch (RemotingException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same structure as GetAllBrands, for device types; again every non-MyDatabase value goes
        /// to the factory database.
        /// </summary>
        internal bool GetAllDeviceTypes(DatabaseType dbType, out DataTable dataTable)
        {
            dataTable = null;
            if (this.databaseServer == null)
                return false;
            try
            {
                short returnValue = -1;
                if (dbType == DatabaseType.MyDatabase)
                {
                    returnValue = this.databaseServer.GetAllDeviceTypes(DatabaseConstants.DatabaseType.MyDatabase, out dataTable);
                }
                else
                {
                    returnValue = this.databaseServer.GetAllDeviceTypes(DatabaseConstants.DatabaseType.FactoryDatabase, out dataTable);
                }
                if (returnValue < 0)
                    return false;
            }
            //Handling Remoting exceptions
            catch (RemotingException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fetches every component of the chosen database for the EditorCustomWide control type as
        /// a serialized buffer and deserialises it. Each branch checks the status before
        /// deserialising. An enum value matching no branch leaves returnValue at -1 and returns
        /// false.
        /// </summary>
        internal bool GetAllComponents(DatabaseType dbType, out DataTable dataTable)
        {
            byte[] buffer = null;
            dataTable = null;
            if (this.databaseServer == null)
                return false;
            try
            {
                short returnValue = -1;
                if (dbType == DatabaseType.MyDatabase)
                {
                    returnValue = this.databaseServer.GetAllComponents(DatabaseConstants.DatabaseType.MyDatabase,
                        DatabaseConstants.ApplicationControlType.EditorCustomWide, out buffer);
                    if (returnValue < 0)
                        return false;

                    // Deserialise
                    BinaryFormatter bFormatter = new BinaryFormatter();
                    MemoryStream mStreamData = new MemoryStream(buffer);
                    dataTable = (DataTable)bFormatter.Deserialize(mStreamData);
                }
                else if (dbType == DatabaseType.FactoryDatabase)
                {
                    buffer = null;
                    returnValue = this.databaseServer.GetAllComponents(DatabaseConstants.DatabaseType.FactoryDatabase,
                        DatabaseConstants.ApplicationControlType.EditorCustomWide, out buffer);
                    if (returnValue < 0)
                        return false;

                    // Deserialise
                    BinaryFormatter bFormatter = new BinaryFormatter();
                    MemoryStream mStreamData = new MemoryStream(buffer);
                    dataTable = (DataTable)bFormatter.Deserialize(mStreamData);
                }
                else if (dbType == DatabaseType.OtherDatabase)
                {
                    buffer = null;
                    returnValue = this.databaseServer.GetAllComponents(DatabaseConstants.DatabaseType.OtherDatabase,
                        DatabaseConstants.ApplicationControlType.EditorCustomWide, out buffer);
                    if (returnValue < 0)
                        return false;

                    // Deserialise
                    BinaryFormatter bFormatter = new BinaryFormatter();
                    MemoryStream mStreamData = new MemoryStream(buffer);
                    dataTable = (DataTable)bFormatter.Deserialize(mStreamData);
                }
                if (returnValue < 0)
                    return false;
            }
            //Handling Remoting exceptions
            catch (RemotingException e)
            {
                Log.Exception(e);
                return false;
            }
            //Hide IsModel Field
            if (dataTable.Columns.Contains(MyDbComponentProperties.IsModel.ToString()) == true)
            {
                // Runs only after a successful fetch, because every failure path has already
                // returned, so callers of this overload never see the IsModel column.
                dataTable.Columns.Remove(MyDbComponentProperties.IsModel.ToString());
            }

            return true;
        }

        /// <summary>
        /// Factory-only variant that loads either the Popular or the Regular component list. Any
        /// other dbType, or a missing proxy, returns false without a call. The IsModel column is
        /// removed here as well, inside the try block.
        /// </summary>
        internal bool GetAllComponents(DatabaseType dbType, out DataTable dataTable, bool popular)
        {
            byte[] buffer = null;
            dataTable = null;
            if (this.databaseServer == null || dbType != DatabaseType.FactoryDatabase)
            {
                return false;
            }
            try
            {
                buffer = null;

                if (popular == true)
                {
                    if (this.databaseServer.GetAllComponents(DatabaseConstants.DatabaseType.FactoryDatabase,
                            DatabaseConstants.ApplicationControlType.Popular, out buffer) < 0)
                        return false;
                }
                else
                {
                    if (this.databaseServer.GetAllComponents(DatabaseConstants.DatabaseType.FactoryDatabase,
                            DatabaseConstants.ApplicationControlType.Regular, out buffer) < 0)
                        return false;
                }

                // Deserialise
                BinaryFormatter bFormatter = new BinaryFormatter();
                MemoryStream mStreamData = new MemoryStream(buffer);
                dataTable = (DataTable)bFormatter.Deserialize(mStreamData);
                //Hide IsModel Field
                if (dataTable.Columns.Contains(MyDbComponentProperties.IsModel.ToString()) == true)
                {
                    dataTable.Columns.Remove(MyDbComponentProperties.IsModel.ToString());
                }
            }
            //Handling Remoting exceptions
            catch (RemotingException e)
            {
                Log.Exception(e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Filters an existing components table by set-of-codes id without contacting the service.
        /// The id goes into the filter unquoted, so "42" gives the expression SetOfCodesID = 42,
        /// and the id text must be numeric. The filter stays set on componentsTable's DefaultView
        /// afterwards. ToTable copies the matching rows into a new table, and no match returns
        /// false.
        /// </summary>
        internal bool GetComponents(DataTable componentsTable, string setOfCodesId, out DataTable dataTable)
        {
            dataTable = null;

            if (componentsTable == null || string.IsNullOrEmpty(setOfCodesId) == true)
                return false;

            componentsTable.DefaultView.RowFilter = MyDbColumnHeaders.SetOfCodesID.ToString() + " = " + setOfCodesId;
            dataTable = componentsTable.DefaultView.ToTable();

            if (dataTable.Rows.Count == 0)
                return false;

            return true;
        }

        /// <summary>
        /// Loads every component of dbType through GetAllComponents, then narrows to one id with
        /// the table overload, so each call fetches and deserialises the full component list.
        /// </summary>
        internal bool GetComponents(DatabaseType dbType, string setOfCodesId, out DataTable dataTable)
        {
            dataTable = null;

            DataTable dtComponents = null;
            bool ret = this.GetAllComponents(dbType, out dtComponents);

            if (ret == false || dtComponents.Rows.Count == 0)
                return false;
            return this.GetComponents(dtComponents, setOfCodesId, out dataTable);
        }

        /// <summary>
        /// Finds a component by brand, device type, model and control type names in the full
        /// component list. If nothing matches, the same filter is applied to the trash list. When a
        /// trashed component matches, the first match is restored so it can be opened, and
        /// dataTable then holds the trash rows found.
        /// </summary>
        internal bool GetComponents(DatabaseType dbType, string Brand, string DeviceType, string Model, string ControlType, out DataTable dataTable)
        {
            dataTable = null;

            DataTable dtComponents = null;
            bool ret = this.GetAllComponents(dbType, out dtComponents);

            if (ret == false || dtComponents.Rows.Count == 0)
                return false;

            // Single quotes are doubled because DataView filter expressions delimit text with
            // single quotes, so a value A'B appears in the expression as 'A''B'.
            Brand = Brand.Replace("'", "''");
            DeviceType = DeviceType.Replace("'", "''");
            Model = Model.Replace("'", "''");
            dtComponents.DefaultView.RowFilter =
                MyDbColumnHeaders.BrandName + " = '" + Brand + "' AND " +
                MyDbColumnHeaders.TypeName + " = '" + DeviceType + "' AND " +
                MyDbColumnHeaders.ModelName + " = '" + Model + "' AND " +
                MyDbColumnHeaders.ControlType + " = '" + ControlType + "'";
            dataTable = dtComponents.DefaultView.ToTable();

            if (dataTable.Rows.Count <= 0)
            {
                //Search table includes records in Trash Folder, need to restore it if a user is trying to open it
                DataTable dtDeleted = null;
                if (this.GetComponentsInTrash(out dtDeleted))
                {
                    dtDeleted.DefaultView.RowFilter = MyDbColumnHeaders.BrandName + " = '" + Brand + "' AND " +
                        MyDbColumnHeaders.TypeName + " = '" + DeviceType + "' AND " +
                        MyDbColumnHeaders.ModelName + " = '" + Model + "' AND " +
                        MyDbColumnHeaders.ControlType + " = '" + ControlType + "'";
                    dataTable = dtDeleted.DefaultView.ToTable();
                    if (dataTable.Rows.Count <= 0)
                    {
                        return false;
                    }
                    else
                    {
                        // RestoreComponentFromTrash works on the row's own table, here the copy
                        // made by ToTable, and raises DbComponentChanged when the service restores
                        // it.
                        RestoreComponentFromTrash(dataTable.Rows[0]);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a local two-row table listing the control types IR and then Serial by their
        /// StringEnum string values. No service call is made, and the result is always true.
        /// </summary>
        internal bool GetControlTypes(out DataTable dataTable)
        {
            dataTable = new DataTable();
            dataTable.Columns.Add(MyDbColumnHeaders.ControlType.ToString(), System.Type.GetType("System.String"));
            DataRow r = dataTable.NewRow();
            r[MyDbColumnHeaders.ControlType.ToString()] = StringEnum.GetStringValue(DeviceControlType.IR);
            dataTable.Rows.Add(r);
            r = dataTable.NewRow();
            r[MyDbColumnHeaders.ControlType.ToString()] = StringEnum.GetStringValue(DeviceControlType.Serial);
            dataTable.Rows.Add(r);

            return true;
        }

        /// <summary>
        /// Fetches a serialized properties table for one set-of-codes id. FactoryDatabase queries
        /// the factory store, and every other value, OtherDatabase included, queries MyDatabase. A
        /// negative status, a null buffer or an empty table returns false. The rows are then
        /// filtered to the requested id, unquoted as in GetComponents.
        /// </summary>
        internal bool GetComponentProperties(DatabaseType dbType, string setOfCodesId, out DataTable dataTable)
        {
            dataTable = null;
            byte[] propertiesTable = null;

            if (this.databaseServer == null)
                return false;

            DataTable tempTable = null;
            try
            {
                DatabaseConstants.DatabaseType databaseType = DatabaseConstants.DatabaseType.MyDatabase;
                if (dbType == DatabaseType.FactoryDatabase)
                {
                    databaseType = DatabaseConstants.DatabaseType.FactoryDatabase;
                }
                short returnValue = this.databaseServer.GetComponentProperties(databaseType, out propertiesTable, setOfCodesId);
                if (returnValue < 0 || propertiesTable == null)
                    return false;

                // Deserialise
                BinaryFormatter bFormatter = new BinaryFormatter();
                MemoryStream mStreamData = new MemoryStream(propertiesTable);
                tempTable = (DataTable)bFormatter.Deserialize(mStreamData);
            }
            //Handling Remoting exceptions
            catch (RemotingException)
            {
                return false;
            }

            if (tempTable.Rows.Count == 0)
                return false;

            MyDbColumnHeaders.SetOfCodesID.ToString();
            tempTable.DefaultView.RowFilter = MyDbColumnHeaders.SetOfCodesID.ToString() + " = " + setOfCodesId;
            dataTable = tempTable.DefaultView.ToTable();

            return true;
        }

        /// <summary>
        /// Builds the functions grid for one component by joining two service results: its
        /// functions, and the code details for the code ids they reference. Code-detail columns
        /// other than the code id are appended to the functions table, each function row is filled
        /// from its matching code row, and the result is sorted by function name. An empty function
        /// list returns true with only the V_FunctionsGrid schema.
        /// </summary>
        internal bool GetComponentFunctions(DatabaseType dbType, string setOfCodesId, out DataTable dataTable)
        {
            dataTable = null;

            if (this.databaseServer == null)
                return false;

            DatabaseConstants.DatabaseType databaseType = DatabaseConstants.DatabaseType.MyDatabase;
            if (dbType == DatabaseType.FactoryDatabase)
            {
                databaseType = DatabaseConstants.DatabaseType.FactoryDatabase;
            }

            DataTable dtSchema = null;
            DataTable dtFunctions = null;
            DataTable dtCodes = null;
            byte[] functionsTable = null;

            try
            {
                short returnValue = this.databaseServer.GetComponentFunctions(databaseType, out functionsTable, setOfCodesId);
                if (returnValue < 0)
                    return false;

                // Deserialise
                BinaryFormatter bFormatter = new BinaryFormatter();
                MemoryStream mStreamData = new MemoryStream(functionsTable);
                dtFunctions = (DataTable)bFormatter.Deserialize(mStreamData);
                if (dtFunctions != null && dtFunctions.Rows.Count == 0)
                {
                    // This early return still passes through the finally block, which disposes
                    // dtFunctions. dataTable here is the separate schema table, so it is
                    // unaffected.
                    GetTableSchema(DatabaseTable.V_FunctionsGrid, out dataTable);
                    return true;
                }
                if (dtFunctions == null)
                {
                    return false;
                }

                // prevCount marks the position where the appended code columns start, so later
                // writes can address them by index.
                int prevCount = dtFunctions.Columns.Count;
                StringBuilder sb = new StringBuilder();
                int count = dtFunctions.Rows.Count;
                string CODEIDTEXT = MyDbFunctionHeaders.CodeID.ToString().ToLower();
                // Collects the code id of every function row into a comma-separated list: rows
                // with ids 3, 7 and 9 give "3,7,9," before trimming.
                for (int i = 0; i < count; i++)
                {
                    sb.Append(dtFunctions.Rows[i][CODEIDTEXT].ToString());
                    sb.Append(',');
                }
                // Drops the trailing comma, leaving "3,7,9". The list is never empty at this point
                // because the zero-row case has already returned, so there is always a comma to
                // remove.
                sb.Remove(sb.Length - 1, 1);

                functionsTable = null;

                // The functionsTable buffer variable is reused for the code-details reply.
                this.databaseServer.GetCodeDetails(databaseType, out functionsTable, sb.ToString());

                // Deserialise
                BinaryFormatter bFormat = new BinaryFormatter();
                MemoryStream mStreamD = new MemoryStream(functionsTable);
                dtCodes = (DataTable)bFormat.Deserialize(mStreamD);

                // Each code-detail column except the code id is added to the functions table by
                // name only, which gives it the default string column type.
                for (int i = 0; i < dtCodes.Columns.Count; i++)
                {
                    if (dtCodes.Columns[i].ColumnName.ToLower() != CODEIDTEXT)
                    {
                        dtFunctions.Columns.Add(dtCodes.Columns[i].ColumnName);
                    }
                }

                count = dtFunctions.Rows.Count;
                for (int i = 0; i < count; i++)
                {
                    // DataRowCollection.Find searches by primary key, so the deserialised code
                    // table needs its primary key on the code id. A function whose id has no code
                    // row keeps DBNull in the added columns.
                    DataRow rw = dtCodes.Rows.Find(dtFunctions.Rows[i][CODEIDTEXT].ToString());
                    if (rw != null)
                    {
                        int column = 0;
                        int colHeaderNo = 0;
                        // Copies a code row into the appended columns, skipping its code id
                        // column. colHeaderNo is decremented on the code id column and incremented
                        // after every column, so it advances only for copied columns. Example:
                        // with prevCount 4 and code columns ordered code id, A, B, the code id
                        // leaves colHeaderNo at 0, A goes to column 4 and B to column 5.
                        while (column < dtCodes.Columns.Count)
                        {
                            if (rw.Table.Columns[column].ColumnName.ToLower() != CODEIDTEXT)
                                dtFunctions.Rows[i][prevCount + colHeaderNo] = rw[column];
                            else
                                colHeaderNo--;

                            column++;
                            colHeaderNo++;
                        }
                        // Commits the merged values on the row, clearing its modified state in
                        // dtFunctions.
                        dtFunctions.Rows[i].AcceptChanges();
                    }
                }

                // Sorting through the view and copying with ToTable produces a new table, so
                // dtFunctions can be disposed in finally without affecting the returned dataTable.
                dtFunctions.DefaultView.Sort = MyDbFunctionHeaders.FunctionName.ToString();
                dataTable = dtFunctions.DefaultView.ToTable();
            }
            //Handling Remoting exceptions
            catch (RemotingException)
            {
                return false;
            }
            finally
            {
                if (dtSchema != null) dtSchema.Dispose();
                dtSchema = null;
                if (dtCodes != null) dtCodes.Dispose();
                dtCodes = null;
                if (dtFunctions != null) dtFunctions.Dispose();
                dtFunctions = null;
            }

            if (dataTable.Rows.Count == 0)
                return false;

            return true;
        }

        /// <summary>
        /// Narrows a component's functions grid to the names listed in functions, or to all names
        /// outside that list when notInDb is true. functions is inserted verbatim into an IN
        /// clause, so it must already be a quoted, comma-separated list: "'Power','Mute'" gives
        /// FunctionName IN ( 'Power','Mute' ). An empty grid and an empty filtered result both
        /// return false.
        /// </summary>
        internal bool GetComponentFunctions(DatabaseType dbType, string setOfCodesId,
            string functions, bool notInDb, out DataTable dataTable)
        {
            dataTable = null;

            DataTable functionsTable = null;
            bool ret = this.GetComponentFunctions(dbType, setOfCodesId, out functionsTable);

            if (ret == false || functionsTable.Rows.Count == 0)
                return false;
            if (notInDb == true)
            {
                functionsTable.DefaultView.RowFilter = MyDbFunctionHeaders.FunctionName.ToString()
                    + " NOT IN ( " + functions + " )";
            }
            else
            {
                functionsTable.DefaultView.RowFilter = MyDbFunctionHeaders.FunctionName.ToString()
                    + " IN ( " + functions + " )";
            }

            dataTable = functionsTable.DefaultView.ToTable();

            if (dataTable.Rows.Count <= 0)
                return false;

            return true;
        }

        /// <summary>
        /// Replaces the caller's table with a new one holding the three alias columns, then lets
        /// the service fill it for the given function name through the ref parameter. The caller's
        /// table is replaced even when the service call then fails.
        /// </summary>
        internal bool GetFunctionAlias(string functionName, ref DataTable dataTable)
        {
            if (this.databaseServer == null)
                return false;
            try
            {
                dataTable = new DataTable();
                dataTable.Columns.Add(MyDbFunctionHeaders.AKACodeNameID.ToString());
                dataTable.Columns.Add(MyDbFunctionHeaders.UniversalNameID.ToString());
                dataTable.Columns.Add(MyDbFunctionHeaders.AKACodeName.ToString());
                short returnValue = this.databaseServer.GetFunctionAliasCodeName(ref dataTable, functionName);
                if (returnValue < 0)
                    return false;
            }
            //Handling Remoting exceptions
            catch (RemotingException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fetches every alias code name in one table returned directly by the service.
        /// </summary>
        internal bool GetAllFunctionAliases(out DataTable dataTable)
        {
            dataTable = null;
            if (this.databaseServer == null)
                return false;
            try
            {
                short returnValue = this.databaseServer.GetAllAliasCodeNames(out dataTable);
                if (returnValue < 0)
                    return false;
            }
            //Handling Remoting exceptions
            catch (RemotingException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends new component rows to MyDatabase. Every DBNull cell is first replaced with an
        /// empty string, as in the other insert and update methods. The table is passed by ref so
        /// the service can hand it back changed. No change event is raised here.
        /// </summary>
        internal bool InsertNewComponent(ref DataTable componentsTable)
        {
            if (this.databaseServer == null)
                return false;
            try
            {
                for (int i = 0; i < componentsTable.Rows.Count; i++)
                {
                    for (int j = 0; j < componentsTable.Columns.Count; j++)
                    {
                        if (componentsTable.Rows[i][j] == System.DBNull.Value)
                        {
                            componentsTable.Rows[i][j] = string.Empty;
                        }
                    }
                }

                short returnValue = this.databaseServer.CreateNewComponent(DatabaseConstants.DatabaseType.MyDatabase, ref componentsTable);
                if (returnValue < 0)
                    return false;
            }
            //Handling Remoting exceptions
            catch (RemotingException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Inserts function rows for one component into MyDatabase and raises an Insert event for
        /// each stored row. After DBNull cells are blanked, every row is stamped with setOfCodesId.
        /// Events take the SetOfCodesID of the first returned row and the CodeLinkID of each row. A
        /// non-numeric first id ends the method with true and no events, and rows without a numeric
        /// CodeLinkID are skipped.
        /// </summary>
        internal bool InsertNewFunctions(string setOfCodesId, ref DataTable dataTable)
        {
            if (this.databaseServer == null)
                return false;
            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    for (int j = 0; j < dataTable.Columns.Count; j++)
                    {
                        if (dataTable.Rows[i][j] == System.DBNull.Value)
                        {
                            dataTable.Rows[i][j] = string.Empty;
                        }
                    }
                    dataTable.Rows[i][MyDbFunctionHeaders.SetOfCodesID.ToString()] = setOfCodesId;
                }

                short returnValue = this.databaseServer.CreateFunctionsFromViewInComponent(DatabaseConstants.DatabaseType.MyDatabase, ref dataTable);
                if (returnValue < 0)
                    return false;

                int setOfCodesIdVal = -1;
                if (int.TryParse(dataTable.Rows[0][MyDbColumnHeaders.SetOfCodesID.ToString()].ToString(), out setOfCodesIdVal) == false)
                {
                    return true;
                }
                int codeLinkIdVal = -1;
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    if (int.TryParse(dataTable.Rows[i][MyDbFunctionHeaders.CodeLinkID.ToString()].ToString(), out codeLinkIdVal) == true)
                    {
                        DatabaseFunctionEventArgs e = new DatabaseFunctionEventArgs(setOfCodesIdVal, codeLinkIdVal, DatabaseFunctionEventArgs.FunctionChange.Insert);
                        e.FunctionName = dataTable.Rows[i][MyDbFunctionHeaders.FunctionName.ToString()].ToString();
                        e.IrCode = dataTable.Rows[i][MyDbFunctionHeaders.IRCode.ToString()].ToString();
                        e.SerialCommand = dataTable.Rows[i][MyDbFunctionHeaders.SerialCode.ToString()].ToString();
                        e.SerialType = InterpretDbStringSerialCommandType(dataTable.Rows[i][MyDbFunctionHeaders.SerialCodeType.ToString()].ToString());
                        e.RepeatFlag = InterpretDbStringRepeatFlag(dataTable.Rows[i][MyDbFunctionHeaders.RepeatFlag.ToString()].ToString());
                        // The one Duration column is read twice: as serial seconds for RepeatDelay
                        // and as a raw IR value for IrDuration. Example: "1.5" gives RepeatDelay
                        // 1500 and a fixed IrDuration of 10, while "0" gives RepeatDelay 0 and
                        // WhilePressed.
                        e.RepeatDelay = InterpretDbStringRSDuration(dataTable.Rows[i][MyDbFunctionHeaders.Duration.ToString()].ToString());
                        e.IsProtected = InterpretDbStringProtected(dataTable.Rows[i][MyDbFunctionHeaders.IsRCSCode.ToString()].ToString());
                        e.IrDuration = InterpretDbStringIRDuration(dataTable.Rows[i][MyDbFunctionHeaders.Duration.ToString()].ToString());

                        OnFunctionChanged(this, e);
                    }
                }
            }
            //Handling Remoting exceptions
            catch (RemotingException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes edited function rows to MyDatabase and raises one change event for each row with
        /// a numeric CodeLinkID, carrying the values read back from the returned table. As in
        /// InsertNewFunctions, a non-numeric SetOfCodesID in the first row returns true without
        /// raising events.
        /// </summary>
        internal bool UpdateComponentFunctions(ref DataTable dataTable)
        {
            if (this.databaseServer == null)
                return false;
            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    for (int j = 0; j < dataTable.Columns.Count; j++)
                    {
                        if (dataTable.Rows[i][j] == System.DBNull.Value)
                        {
                            dataTable.Rows[i][j] = string.Empty;
                        }
                    }
                }

                int returnValue = this.databaseServer.UpdateFunctionsFromViewInComponent(DatabaseConstants.DatabaseType.MyDatabase, ref dataTable);
                if (returnValue < 0)
                    return false;

                int setOfCodesIdVal = -1;
                if (int.TryParse(dataTable.Rows[0][MyDbColumnHeaders.SetOfCodesID.ToString()].ToString(), out setOfCodesIdVal) == false)
                {
                    return true;
                }
                int codeLinkIdVal = -1;
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    if (int.TryParse(dataTable.Rows[i][MyDbFunctionHeaders.CodeLinkID.ToString()].ToString(), out codeLinkIdVal) == true)
                    {
                        DatabaseFunctionEventArgs e = new DatabaseFunctionEventArgs(setOfCodesIdVal, codeLinkIdVal, DatabaseFunctionEventArgs.FunctionChange.NothingChanged);
                        // WhatChanged becomes NothingChanged combined with AllNew. The flags are
                        // combined as short values and cast back to the enum.
                        e.WhatChanged = (DatabaseFunctionEventArgs.FunctionChange)(short)((short)e.WhatChanged | (short)DatabaseFunctionEventArgs.FunctionChange.AllNew);

                        e.FunctionName = dataTable.Rows[i][MyDbFunctionHeaders.FunctionName.ToString()].ToString();
                        e.IrCode = dataTable.Rows[i][MyDbFunctionHeaders.IRCode.ToString()].ToString();
                        e.SerialCommand = dataTable.Rows[i][MyDbFunctionHeaders.SerialCode.ToString()].ToString();
                        e.IsProtected = InterpretDbStringProtected(dataTable.Rows[i][MyDbFunctionHeaders.IsRCSCode.ToString()].ToString());
                        e.IrDuration = InterpretDbStringIRDuration(dataTable.Rows[i][MyDbFunctionHeaders.Duration.ToString()].ToString());
                        e.RepeatDelay = InterpretDbStringRSDuration(dataTable.Rows[i][MyDbFunctionHeaders.Duration.ToString()].ToString());
                        e.RepeatFlag = InterpretDbStringRepeatFlag(dataTable.Rows[i][MyDbFunctionHeaders.RepeatFlag.ToString()].ToString());
                        e.SerialType = InterpretDbStringSerialCommandType(dataTable.Rows[i][MyDbFunctionHeaders.SerialCodeType.ToString()].ToString());

                        OnFunctionChanged(this, e);
                    }
                }
            }
            //Handling Remoting exceptions
            catch (RemotingException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Asks the service to copy a MyDatabase component. The new set-of-codes id and model name
        /// come back through the out parameters, and both stay null when there is no proxy.
        /// </summary>
        internal bool DuplicateComponent(string setOfCodesId, out string newSetOfCodesId, out string newModelName)
        {
            newSetOfCodesId = null;
            newModelName = null;
            if (this.databaseServer == null)
                return false;
            try
            {
                short returnValue = this.databaseServer.DuplicateComponent(DatabaseConstants.DatabaseType.MyDatabase,
                    setOfCodesId, out newSetOfCodesId, out newModelName);
                if (returnValue < 0)
                    return false;
            }
            //Handling Remoting exceptions
            catch (RemotingException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes a component's property row to MyDatabase and raises DbComponentChanged describing
        /// it. Row 0 is the component. Brand id, model name and type id are read before the call
        /// because the table is passed by ref and may come back altered. The event always flags
        /// brand, device type, model and control type; with componentProperties true it also flags
        /// and carries the delays, port settings and comments.
        /// </summary>
        internal bool UpdateComponent(ref DataTable dataTable, bool componentProperties)
        {
            if (this.databaseServer == null)
                return false;
            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    for (int j = 0; j < dataTable.Columns.Count; j++)
                    {
                        if (dataTable.Rows[i][j] == System.DBNull.Value)
                        {
                            dataTable.Rows[i][j] = string.Empty;
                        }
                    }
                }

                string DB_BRANDID = dataTable.Rows[0][MyDbColumnHeaders.BrandID.ToString()].ToString();
                string DB_MODELNAME = dataTable.Rows[0][MyDbColumnHeaders.ModelName.ToString()].ToString();
                string DB_TYPEID = dataTable.Rows[0][MyDbColumnHeaders.TypeID.ToString()].ToString();
                string DB_ISDELETE = dataTable.Rows[0][MyDbColumnHeaders.IsDelete.ToString()].ToString();

                if (this.databaseServer.UpdateComponentProperties(DatabaseConstants.DatabaseType.MyDatabase, ref dataTable) < 0)
                    return false;

                int setOfCodesIdVal = -1;
                // Unlike the function writes, a non-numeric SetOfCodesID here returns false, after
                // the service update has already been applied.
                if (int.TryParse(dataTable.Rows[0][MyDbColumnHeaders.SetOfCodesID.ToString()].ToString(), out setOfCodesIdVal) == false)
                {
                    return false;
                }
                DatabaseComponentEventArgs e = new DatabaseComponentEventArgs(setOfCodesIdVal, DatabaseComponentEventArgs.ComponentChange.NothingChanged);
                e.WhatChanged = (DatabaseComponentEventArgs.ComponentChange)(short)((short)e.WhatChanged | (short)(DatabaseComponentEventArgs.ComponentChange.BrandChanged
                    | DatabaseComponentEventArgs.ComponentChange.DeviceTypeChanged
                    | DatabaseComponentEventArgs.ComponentChange.ModelChanged
                    | DatabaseComponentEventArgs.ComponentChange.ControlTypeChanged));

                e.Brand = DB_BRANDID;
                e.DeviceType = DB_TYPEID;
                e.Model = dataTable.Rows[0][MyDbColumnHeaders.ModelName.ToString()].ToString();
                e.ControlType = InterpretDbStringControlType(dataTable.Rows[0][MyDbColumnHeaders.ControlType.ToString()].ToString());
                // When the returned model name differs from the one sent, the user is shown the
                // model-already-exists message; the event carries the returned name.
                if (string.Equals(DB_MODELNAME, e.Model) == false)
                {
                    MessageBox.Show(Program.RM.GetString("MyDatabase_Model_Already_Exists"),
                        Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                if (componentProperties == true)
                {
                    e.WhatChanged = (DatabaseComponentEventArgs.ComponentChange)(short)((short)e.WhatChanged
                        | (short)(DatabaseComponentEventArgs.ComponentChange.GeneralDelayChanged
                        | DatabaseComponentEventArgs.ComponentChange.PowerOnDelayChanged
                        | DatabaseComponentEventArgs.ComponentChange.PortSettingsChanged
                        | DatabaseComponentEventArgs.ComponentChange.CommentChanged));

                    e.GeneralDelay = InterpretDbStringGeneralDelay(dataTable.Rows[0][MyDbComponentProperties.GenericDelay.ToString()].ToString());
                    e.PowerOnDelay = InterpretDbStringPowerOnDelay(dataTable.Rows[0][MyDbComponentProperties.SpecificDelay.ToString()].ToString());
                    e.PortSettings = new DevicePortSettings();
                    e.PortSettings.BaudRate = InterpretDbStringBaudRate(dataTable.Rows[0][MyDbComponentProperties.BaudRate.ToString()].ToString());
                    // Data bits are read from the column named StartBits.
                    e.PortSettings.Databits = InterpretDbStringDatabits(dataTable.Rows[0][MyDbComponentProperties.StartBits.ToString()].ToString());
                    e.PortSettings.Stopbits = InterpretDbStringStopbits(dataTable.Rows[0][MyDbComponentProperties.StopBits.ToString()].ToString());
                    e.PortSettings.Parity = InterpretDbStringParity(dataTable.Rows[0][MyDbComponentProperties.Parity.ToString()].ToString());
                    // Comments are read under their own guard, so a failure there, such as a
                    // missing column, is only logged and the event is still raised.
                    try
                    {
                        e.Comments = dataTable.Rows[0][MyDbComponentProperties.Comments.ToString()].ToString().Trim();

                    }
                    catch (Exception excp)
                    {
                        Log.Exception(excp);
                    }
                }
                OnComponentChanged(this, e);
            }
            //Handling Remoting exceptions
            catch (RemotingException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds a MyDatabase component to the given project through its DbSyncManager. The proxy
        /// check and the RemotingException handler wrap that call, and its own result is returned.
        /// </summary>
        internal bool AddComponentFromMyDatabaseToProject(Project project, string setOfCodesId)
        {
            if (this.databaseServer == null || project == null)
                return false;
            bool res = false;
            try
            {
                res = project.DbSyncManager.AddComponentsFromDbToProject(DatabaseAccess.DatabaseType.MyDatabase, setOfCodesId);
            }
            //Handling Remoting exceptions
            catch (RemotingException)
            {
                return false;
            }
            return res;
        }

        /// <summary>
        /// Keeps a most-recent-last list of up to ten set-of-codes ids in the application
        /// configuration as comma-separated text. An existing entry is moved to the end rather than
        /// duplicated, and when ten entries remain the first, oldest one is dropped. Example: with
        /// ids 1..10 stored, adding 11 gives 2,...,11, while adding 5 gives 1,2,3,4,6,...,10,5.
        /// </summary>
        internal void AddComponentToRecentList(string setOfCodesId)
        {
            string value;
            AppConfiguration.GetValue(Program.RM.GetString("Database_Recent_Components"), out value);
            // An empty stored value splits into one empty item. It counts as an entry until the
            // list is rejoined, and leading empty items add nothing to the joined text: "" plus 42
            // gives the list ["", "42"] and the stored text "42".
            string[] ssValues = value.Split(new char[] { ',' });

            //Build values in list
            LinkedList<string> lsValues = new LinkedList<string>();
            for (int i = 0; i < ssValues.Length; i++)
            {
                lsValues.AddLast(ssValues[i]);
            }
            if (lsValues.Contains(setOfCodesId) == true)
            {
                // LinkedList.Remove removes only the first node holding this id.
                lsValues.Remove(setOfCodesId);
            }

            //Remove oldest id if it is more than 10
            if (lsValues.Count >= 10)
            {
                lsValues.RemoveFirst();
            }
            lsValues.AddLast(setOfCodesId);

            string appconfigValue = "";
            // Joins the list back with commas; an item is appended without a separator while the
            // accumulated text is still empty.
            foreach (string s in lsValues)
            {
                if (appconfigValue == "")
                    appconfigValue += s;
                else
                    appconfigValue = appconfigValue + "," + s;
            }

            AppConfiguration.SetValue(Program.RM.GetString("Database_Recent_Components"), appconfigValue);
        }

        /// <summary>
        /// Removes one id from the recent list with the same split and join steps as
        /// AddComponentToRecentList, and writes the list back even when the id was absent.
        /// </summary>
        internal void RemoveComponentToRecentList(string setOfCodesId)
        {
            string value;
            AppConfiguration.GetValue(Program.RM.GetString("Database_Recent_Components"), out value);
            string[] ssValues = value.Split(new char[] { ',' });

            //Build values in list
            LinkedList<string> lsValues = new LinkedList<string>();
            for (int i = 0; i < ssValues.Length; i++)
            {
                lsValues.AddLast(ssValues[i]);
            }
            if (lsValues.Contains(setOfCodesId) == true)
            {
                lsValues.Remove(setOfCodesId);
            }

            string appconfigValue = "";
            foreach (string s in lsValues)
            {
                if (appconfigValue == "")
                    appconfigValue += s;
                else
                    appconfigValue = appconfigValue + "," + s;
            }

            AppConfiguration.SetValue(Program.RM.GetString("Database_Recent_Components"), appconfigValue);
        }

        /// <summary>
        /// Moves MyDatabase components to the trash rather than purging them. For each selected row
        /// the full property row is fetched and filtered to its id, brand and type ids are
        /// overwritten with the row's brand and type names, and IsDelete is set to "1". The row is
        /// then written back through UpdateComponentProperties and an event is raised with the flag
        /// true. The first failure returns false, leaving earlier components already trashed and
        /// announced.
        /// </summary>
        internal bool DeleteComponentsFromMyDatabase(DataRow[] dataRows)
        {
            if (this.databaseServer == null)
                return false;
            DataTable dataTable = null;
            DataTable componentsTable = null;

            byte[] propertiesTable = null;
            try
            {
                foreach (DataRow dataRow in dataRows)
                {
                    //First Get component table for the selected setofcodes Id
                    propertiesTable = null;
                    string setOfCodesIdStr = dataRow[MyDbColumnHeaders.SetOfCodesID.ToString()].ToString();
                    short returnValue = this.databaseServer.GetComponentProperties(DatabaseConstants.DatabaseType.MyDatabase, out propertiesTable, setOfCodesIdStr);
                    if (returnValue < 0 || propertiesTable == null)
                        return false;

                    // Deserialise
                    BinaryFormatter bFormatter = new BinaryFormatter();
                    MemoryStream mStreamData = new MemoryStream(propertiesTable);
                    dataTable = (DataTable)bFormatter.Deserialize(mStreamData);

                    dataTable.DefaultView.RowFilter = MyDbColumnHeaders.SetOfCodesID.ToString() + " = " + setOfCodesIdStr;
                    componentsTable = dataTable.DefaultView.ToTable();
                    if (componentsTable.Rows.Count == 0)
                        return false;
                    //Required for Delete
                    componentsTable.Rows[0][MyDbColumnHeaders.BrandID.ToString()] = dataRow[MyDbColumnHeaders.BrandName.ToString()].ToString();
                    componentsTable.Rows[0][MyDbColumnHeaders.TypeID.ToString()] = dataRow[MyDbColumnHeaders.TypeName.ToString()].ToString();
                    componentsTable.Rows[0][MyDbColumnHeaders.IsDelete.ToString()] = "1";

                    for (int i = 0; i < componentsTable.Rows.Count; i++)
                    {
                        for (int j = 0; j < componentsTable.Columns.Count; j++)
                        {
                            if (componentsTable.Rows[i][j] == System.DBNull.Value)
                            {
                                componentsTable.Rows[i][j] = string.Empty;
                            }
                        }
                    }

                    if (this.databaseServer.UpdateComponentProperties(DatabaseConstants.DatabaseType.MyDatabase, ref componentsTable) < 0)
                        return false;

                    int setOfCodesIdVal = -1;
                    if (int.TryParse(setOfCodesIdStr, out setOfCodesIdVal) == false)
                    {
                        return false;
                    }
                    //Event for Trashed Component
                    DatabaseComponentEventArgs e = new DatabaseComponentEventArgs(setOfCodesIdVal, true);

                    OnComponentChanged(this, e);
                }
            }
            //Handling Remoting exceptions
            catch (RemotingException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Deletes a component's function rows from MyDatabase and raises a deletion event for each
        /// row with a numeric CodeLinkID. Six code-related columns are first removed from the
        /// caller's table, which is passed by ref, so the caller keeps the reduced table
        /// afterwards.
        /// </summary>
        internal bool DeleteFunctionsInComponent(ref DataTable dataTable)
        {
            if (this.databaseServer == null)
                return false;
            int prevCount = dataTable.Columns.Count;
            // Walks the columns from last to first so that each removal does not shift the indexes
            // still to be visited; names are compared ignoring case.
            for (int i = prevCount - 1; i >= 0; i--)
            {
                string headername = dataTable.Columns[i].ColumnName;
                if (string.Compare(headername, MyDbFunctionHeaders.Source.ToString(), true) == 0
                    || string.Compare(headername, MyDbFunctionHeaders.IRCode.ToString(), true) == 0
                    || string.Compare(headername, MyDbFunctionHeaders.SerialCode.ToString(), true) == 0
                    || string.Compare(headername, MyDbFunctionHeaders.EthernetCode.ToString(), true) == 0
                    || string.Compare(headername, MyDbFunctionHeaders.IsRCSCode.ToString(), true) == 0
                    || string.Compare(headername, MyDbFunctionHeaders.SerialCodeType.ToString(), true) == 0)
                {
                    dataTable.Columns.Remove(headername);
                }
            }
            try
            {
                if (this.databaseServer.DeleteFunctionsInComponent(DatabaseConstants.DatabaseType.MyDatabase, ref dataTable) < 0)
                    return false;

                int setOfCodesIdVal = -1;
                // A non-numeric SetOfCodesID in the first row ends the method with true after the
                // deletion, without events.
                if (int.TryParse(dataTable.Rows[0][MyDbColumnHeaders.SetOfCodesID.ToString()].ToString(), out setOfCodesIdVal) == false)
                {
                    return true;
                }
                int functionIdVal;
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    functionIdVal = -1;
                    if (int.TryParse(dataTable.Rows[i][MyDbFunctionHeaders.CodeLinkID.ToString()].ToString(), out functionIdVal) == true)
                    {
                        DatabaseFunctionEventArgs e = new DatabaseFunctionEventArgs(setOfCodesIdVal, functionIdVal, true);
                        OnFunctionChanged(this, e);
                    }
                }
            }
            //Handling Remoting exceptions
            catch (RemotingException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fetches the trashed MyDatabase components in the EditorCustomWide list as a serialized
        /// table; a negative status or a null buffer returns false.
        /// </summary>
        internal bool GetComponentsInTrash(out DataTable dataTable)
        {
            dataTable = null;

            if (this.databaseServer == null)
                return false;

            try
            {
                byte[] buffer = null;
                short returnValue = this.databaseServer.GetAllComponentsInTrash(DatabaseConstants.DatabaseType.MyDatabase,
                    DatabaseConstants.ApplicationControlType.EditorCustomWide, out buffer);
                if (returnValue < 0 || buffer == null)
                    return false;

                // Deserialise
                BinaryFormatter bFormatter = new BinaryFormatter();
                MemoryStream mStreamData = new MemoryStream(buffer);
                dataTable = (DataTable)bFormatter.Deserialize(mStreamData);
            }
            catch (RemotingException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Permanently purges one trashed component. The row's table filter is swapped for one
        /// selecting the row's id, the matching rows are copied with ToTable and sent to the
        /// service, and the previous filter is put back so views of that table show what they
        /// showed before.
        /// </summary>
        internal bool DeleteComponentFromTrash(DataRow dataRow)
        {
            if (this.databaseServer == null)
                return false;
            try
            {
                string setOfCodesId = dataRow[MyDbColumnHeaders.SetOfCodesID.ToString()].ToString();

                string filter = dataRow.Table.DefaultView.RowFilter;
                dataRow.Table.DefaultView.RowFilter = MyDbColumnHeaders.SetOfCodesID.ToString() + " = " + setOfCodesId;
                DataTable dataTable = dataRow.Table.DefaultView.ToTable();
                short returnValue = this.databaseServer.PurgeDeletedComponent(DatabaseConstants.DatabaseType.MyDatabase, ref dataTable);
                dataRow.Table.DefaultView.RowFilter = filter;
                if (returnValue < 0)
                    return false;
            }
            catch (RemotingException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Purges every trashed MyDatabase component in one service call; no events are raised.
        /// </summary>
        internal bool DeleteAllTrashComponents()
        {
            if (this.databaseServer == null)
                return false;

            try
            {
                short returnValue = this.databaseServer.PurgeAllDeletedComponents(DatabaseConstants.DatabaseType.MyDatabase);
                if (returnValue < 0)
                    return false;
            }
            catch (RemotingException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Restores one trashed component with the same filter swap as DeleteComponentFromTrash,
        /// then raises DbComponentChanged with the flag false, where trashing passes true. A
        /// non-numeric id returns false after the restore has already been done.
        /// </summary>
        internal bool RestoreComponentFromTrash(DataRow dataRow)
        {
            if (this.databaseServer == null)
                return false;

            try
            {
                string setOfCodesId = dataRow[MyDbColumnHeaders.SetOfCodesID.ToString()].ToString();

                string filter = dataRow.Table.DefaultView.RowFilter;
                dataRow.Table.DefaultView.RowFilter = MyDbColumnHeaders.SetOfCodesID.ToString() + " = " + setOfCodesId;
                DataTable dataTable = dataRow.Table.DefaultView.ToTable();
                short returnValue = this.databaseServer.RestoreDeletedComponent(DatabaseConstants.DatabaseType.MyDatabase, ref dataTable);
                dataRow.Table.DefaultView.RowFilter = filter;

                if (returnValue < 0)
                    return false;

                int setOfCodesIdVal = -1;
                if (int.TryParse(setOfCodesId, out setOfCodesIdVal) == false)
                {
                    return false;
                }
                DatabaseComponentEventArgs e = new DatabaseComponentEventArgs(setOfCodesIdVal, false);
                OnComponentChanged(this, e);
            }
            catch (RemotingException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Restores all trashed components with one service call, then raises a change event for
        /// each row of componentTable with a numeric id, so the caller's table decides which
        /// components are announced.
        /// </summary>
        internal bool RestoreAllTrashComponents(DataTable componentTable)
        {
            if (this.databaseServer == null)
                return false;
            try
            {
                if (this.databaseServer.RestoreAllDeletedComponents(DatabaseConstants.DatabaseType.MyDatabase) < 0)
                    return false;

                int val = -1;
                foreach (DataRow tgDataRow in componentTable.Rows)
                {
                    if (int.TryParse(tgDataRow[MyDbColumnHeaders.SetOfCodesID.ToString()].ToString(), out val) == true)
                    {
                        OnComponentChanged(this, new DatabaseComponentEventArgs(val, false));
                    }
                }
            }
            catch (RemotingException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies a factory component into MyDatabase. The new id comes back through
        /// newSetOfCodesId, which stays empty when no call is made.
        /// </summary>
        internal bool AddComponentFromFactoryDatabaseToMyDatabase(string setOfCodesId, out string newSetOfCodesId)
        {
            newSetOfCodesId = "";
            if (this.databaseServer == null)
                return false;

            try
            {
                short returnValue = this.databaseServer.AddComponentToMyDatabaseFromFactoryDatabase(setOfCodesId, out newSetOfCodesId);
                if (returnValue < 0)
                    return false;
            }
            catch (RemotingException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens a connection to another database file on the service side and reads its components
        /// through GetAllComponents with OtherDatabase. The connection is not closed here;
        /// CloseOtherDbConnection asks the service to close it.
        /// </summary>
        internal bool GetAllComponentsFromDbFile(string dbFilePath, out DataTable dataTable)
        {
            dataTable = null;
            if (this.databaseServer == null)
                return false;

            try
            {
                short ret = this.databaseServer.OpenOtherDbConnection(dbFilePath);
                bool retVal = false;
                if (ret < 0)
                {
                    return false;
                }
                retVal = this.GetAllComponents(DatabaseType.OtherDatabase, out dataTable);
                if (retVal == false)
                {
                    return false;
                }
            }
            catch (RemotingException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Asks the service to copy a component from the other database into MyDatabase, returning
        /// the new id through newSetOfCodesId.
        /// </summary>
        internal bool AddComponentFromOtherDatabaseToMyDatabase(string setOfCodesId, out string newSetOfCodesId)
        {
            newSetOfCodesId = "";
            if (this.databaseServer == null)
                return false;

            try
            {
                short returnValue = this.databaseServer.AddComponentFromOtherDatabase(setOfCodesId, out newSetOfCodesId);
                if (returnValue < 0)
                    return false;
            }
            catch (RemotingException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false for a negative status, a missing proxy or a remoting failure.
        /// </summary>
        internal bool CloseOtherDbConnection()
        {
            if (this.databaseServer == null)
                return false;
            try
            {
                if (this.databaseServer.CloseOtherDbConnection() < 0)
                {
                    return false;
                }
            }
            catch (RemotingException)
            {
                return false;
            }
            return true;
        }

        #endregion
        /// <summary>
        /// Backs up MyDatabase to a file the user picks. The service writes the backup to a
        /// temporary file beside the configured database; the client copies it to the chosen name,
        /// deletes the temporary file and shows one message for success or failure. The backup runs
        /// only when IsDBServiceAlive returns ackToken.
        /// </summary>
        internal void BackupMyDatabase(IWin32Window owner)
        {
            if (this.databaseServer == null)
            {
                return;
            }
            try
            {
                if (this.databaseServer.IsDBServiceAlive((short)(ackToken)) == ackToken)
                {
                    SaveFileDialog sfd = new SaveFileDialog();
                    //value used for the backedup Database Name
                    string value = DateTime.Today.Year + "_" + DateTime.Today.Month + "_" + DateTime.Today.Day;
                    string path = null;
                    AppConfiguration.GetValue("Last File Open Path", out path);
                    sfd.InitialDirectory = path;
                    // The default name fills the resource pattern with year_month_day, and the
                    // parts are not zero-padded.
                    sfd.FileName = string.Format(Program.RM.GetString("Database_BackUp_FileName"), value);
                    sfd.Filter = Program.RM.GetString("Database_File_Filter");
                    if (sfd.ShowDialog(owner) == DialogResult.OK)
                    {
                        // An existing target is made writable and deleted first, so a read-only
                        // file there does not block the later copy.
                        if (File.Exists(sfd.FileName))
                        {
                            File.SetAttributes(sfd.FileName, FileAttributes.Normal);
                            File.Delete(sfd.FileName);
                        }
                        int bOK = -1;
                        string fileToBeMoved = "";
                        AppConfiguration.GetValue("Database Path", out fileToBeMoved);
                        // The temporary path is made by cutting the configured database path at
                        // ComponentDatabase.db, matched in any case, and appending
                        // TempBackedUpDB.db, so the file lands in the database's folder.
                        int index = fileToBeMoved.IndexOf("ComponentDatabase.db", StringComparison.OrdinalIgnoreCase);
                        fileToBeMoved = fileToBeMoved.Remove(index);
                        fileToBeMoved += "TempBackedUpDB.db";
                        bOK = this.databaseServer.BackUpDatabase(fileToBeMoved, DatabaseConstants.DatabaseType.MyDatabase);
                        if (bOK >= 0)
                        {
                            //file is backed-up, DataService Id Dispatched
                            try
                            {
                                // A failed copy or delete makes bOK negative so that the failure
                                // message is shown.
                                File.Copy(fileToBeMoved, sfd.FileName, true);
                                File.Delete(fileToBeMoved);
                            }
                            catch (Exception)
                            {
                                bOK = -1;
                            }
                        }

                        //Check for success in backup or not
                        if (bOK < 0)
                        {
                            MessageBox.Show(Program.RM.GetString("Database_BackUp_Failed"),
                                Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            //BackUp Successful
                            MessageBox.Show(Program.RM.GetString("Database_BackUp_Successful"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }
            }
            catch (RemotingException)
            {
            }
            catch (IOException ioexp)
            {
                // IO errors are shown with their own message text, while remoting errors end the
                // backup without a message.
                MessageBox.Show(ioexp.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2, (MessageBoxOptions)0);
            }
        }

        /// <summary>
        /// Replaces MyDatabase with a file the user picks. The file is copied to TempRestoreDB.db
        /// beside the configured database, decrypted if it carries the encrypted attribute, and
        /// handed to the service. The temporary copy is deleted after the encrypted-file abort and
        /// after either service result.
        /// </summary>
        internal void RestoreMyDatabase(IWin32Window owner)
        {
            if (this.databaseServer == null)
            {
                return;
            }
            try
            {
                if (this.databaseServer.IsDBServiceAlive((short)(ackToken)) == ackToken)
                {
                    string filename = "";
                    OpenFileDialog ofd = new OpenFileDialog();
                    ofd.FileName = filename;
                    string path = null;
                    AppConfiguration.GetValue("Last File Open Path", out path);

                    ofd.InitialDirectory = path;
                    ofd.Filter = Program.RM.GetString("Database_File_Filter");
                    if (ofd.ShowDialog(owner) == DialogResult.OK)
                    {
                        filename = ofd.FileName;

                        if (File.Exists(filename))
                        {
                            // Sets the chosen source file's own attributes to Normal before
                            // copying.
                            File.SetAttributes(filename, FileAttributes.Normal);

                            string replaceFileSourcePath = "";
                            AppConfiguration.GetValue("Database Path", out replaceFileSourcePath);
                            int index = replaceFileSourcePath.IndexOf("ComponentDatabase.db", StringComparison.OrdinalIgnoreCase);
                            replaceFileSourcePath = replaceFileSourcePath.Remove(index);
                            replaceFileSourcePath += "TempRestoreDB.db";
                            File.Copy(filename, replaceFileSourcePath, true);
                            // File.Decrypt works on the copy only. If the encrypted attribute is
                            // still set afterwards, the user is told the file cannot be opened,
                            // the copy is removed and the restore stops.
                            if ((File.GetAttributes(replaceFileSourcePath) & FileAttributes.Encrypted) == (FileAttributes.Encrypted))
                            {
                                //decrypt file
                                File.Decrypt(replaceFileSourcePath);
                                if ((File.GetAttributes(replaceFileSourcePath) & FileAttributes.Encrypted) == (FileAttributes.Encrypted))
                                {
                                    //we tried to decrypt we could'nt alert user and abort
                                    MessageBox.Show("The selected Database file is encrypted and cannot be opened by this application.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                                    if (File.Exists(replaceFileSourcePath))
                                        File.Delete(replaceFileSourcePath);
                                    return;
                                }
                            }
                            int bOK = this.databaseServer.RestoreDatabase(replaceFileSourcePath, DatabaseConstants.DatabaseType.MyDatabase);
                            if (bOK < 0)
                            {
                                MessageBox.Show(Program.RM.GetString("Database_Restore_Failed"),
                                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                if (File.Exists(replaceFileSourcePath))
                                    File.Delete(replaceFileSourcePath);
                                return;
                            }
                            else
                            {
                                //Database restored
                                DatabaseRestoreEventArgs e = new DatabaseRestoreEventArgs(DatabaseRestoreEventArgs.DbChanged.Restored);
                                // Listeners are notified before the success message box appears.
                                OnDbRestored(this, e);
                                MessageBox.Show(Program.RM.GetString("Database_Restore_Successful"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                                if (File.Exists(replaceFileSourcePath))
                                    File.Delete(replaceFileSourcePath);

                            }
                        }
                    }
                }
            }
            catch (RemotingException)
            {
            }
            catch (IOException ioexp)
            {
                MessageBox.Show(ioexp.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2, (MessageBoxOptions)0);
            }
            catch (UnauthorizedAccessException)
            {
                // Access, argument and unsupported-path errors from the file operations all
                // produce the generic restore-failed message.
                MessageBox.Show(Program.RM.GetString("Database_Restore_Failed"),
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (ArgumentException)
            {
                MessageBox.Show(Program.RM.GetString("Database_Restore_Failed"),
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (NotSupportedException)
            {
                MessageBox.Show(Program.RM.GetString("Database_Restore_Failed"),
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Registers an IPC client channel set up from resource strings and creates a proxy to the
        /// EditorDbServer singleton at an IPC address built from the port-name resource and the
        /// object name. Any failure is logged, clears databaseServer and returns false.
        /// Activator.GetObject only builds a proxy, so an unreachable service surfaces on the first
        /// remote call, which each method catches as a RemotingException.
        /// </summary>
        private bool ConnectToDbService()
        {
            #region Hash Channel Properties
            // Create hashtable to set the channel properties.
            IDictionary hashProperties = new Hashtable();
            // Channel name and port name come from resources; the same port-name resource also
            // forms the object address below.
            hashProperties["name"] = Program.RM.GetString("DBServiceName");
            hashProperties["portName"] = Program.RM.GetString("DBServicePortName");
            hashProperties["impersonate"] = false;
            hashProperties["includeVersions"] = false;
            hashProperties["strictBinding"] = false;
            // Secure transport is requested, while impersonation, version information and strict
            // binding are turned off for this channel.
            hashProperties["secure"] = true;

            #region ACL settings for the Database IPC channel
            // Create a SID for the well known Everyone identity
            SecurityIdentifier authUsersSid = new SecurityIdentifier(
                WellKnownSidType.WorldSid,
                (SecurityIdentifier)null);

            // Translate the SID to the local account name
            string strAuthUsers = ((NTAccount)authUsersSid.Translate(typeof(NTAccount))).ToString();

            // Use this string to set the name of the group that has access to the channel  
            hashProperties["authorizedGroup"] = strAuthUsers;

            // Create a new DACL containing full access for this identity
            DiscretionaryAcl authUsersAcl = new DiscretionaryAcl(false, false, 3);
            authUsersAcl.AddAccess(AccessControlType.Allow, authUsersSid, -1,
                InheritanceFlags.None, PropagationFlags.None);

            // Construct a new SecurityDescriptor containing this DACL  
            new CommonSecurityDescriptor(false, false, ControlFlags.OwnerDefaulted | ControlFlags.GroupDefaulted | ControlFlags.DiscretionaryAclPresent, null, null, null, authUsersAcl);


            #endregion

            // The channel gets the property table and no client sink provider. RegisterChannel's
            // false argument leaves its ensureSecurity option off; security is requested through
            // the secure property instead.
            chIpcDbClient = new IpcClientChannel(hashProperties, null);
            try
            {
                ChannelServices.RegisterChannel(chIpcDbClient, false);
            }
            catch (System.Security.SecurityException ex)
            {
                Log.Exception(ex);
                databaseServer = null;
                return false;
            }
            catch (RemotingException rex)
            {
                Log.Exception(rex);
                databaseServer = null;
                return false;
            }
            #endregion

            #region GetObject
            //Conect to remote DataServer Object and get a proxy
            //
            string uri;
            try
            {
                uri = "ipc://" + Program.RM.GetString("DBServicePortName") + "/EditorDbServer";
                databaseServer = (EditorDbServer)Activator.GetObject(typeof(EditorDbServer), uri, System.Runtime.Remoting.WellKnownObjectMode.Singleton);
            }
            catch (RemotingException rex)
            {
                Log.Exception(rex);
                databaseServer = null;
                return false;
            }
            catch (MemberAccessException ea)
            {
                Log.Exception(ea);
                databaseServer = null;
                return false;
            }
            #endregion
            return true;
        }

        #region Events
        /// <summary>
        /// Raised after function inserts, updates and deletions. Handlers run synchronously inside
        /// the caller's try block, so a RemotingException thrown by a handler turns the operation's
        /// result into false.
        /// </summary>
        public event EventHandler<DatabaseFunctionEventArgs> DbFunctionChanged;

        private void OnFunctionChanged(object sender, DatabaseFunctionEventArgs e)
        {
            if (DbFunctionChanged != null)
            {
                DbFunctionChanged(sender, e);
            }
        }

        /// <summary>
        /// Raised for component updates, trashing and restoring, on the thread that made the
        /// database call.
        /// </summary>
        public event EventHandler<DatabaseComponentEventArgs> DbComponentChanged;

        private void OnComponentChanged(object sender, DatabaseComponentEventArgs e)
        {
            if (DbComponentChanged != null)
            {
                DbComponentChanged(sender, e);
            }
        }

        /// <summary>
        /// Raised only by RestoreMyDatabase, after the service reports a successful restore.
        /// </summary>
        public event EventHandler<DatabaseRestoreEventArgs> DbRestored;

        private void OnDbRestored(object sender, DatabaseRestoreEventArgs e)
        {
            if (DbRestored != null)
            {
                DbRestored(sender, e);
            }
        }
        #endregion
    }
}
