/*
 * Builds the binary configuration image in one byte array and writes it to a file. The constructor
 * takes the section sizes measured by the SizeVisitor and lays the sections out one after another,
 * starting each on a 4-byte boundary, then allocates a buffer of the total size. WriteStructure
 * serialises a struct at a given offset and returns the offset just past it. Some types are
 * written field by field in little-endian order through the WriteShort, WriteInteger and array
 * helpers, and the rest are copied as raw marshalled bytes. The Visit and Fill helpers fill struct
 * headers and resolve label, font and extender offsets. StoreBuffer then writes the finished
 * buffer out.
 */
using System;
using System.IO;
using CF_TYPE = Zentevik.Pronto.Editor.BinaryTranslate.ConfigBinaryWriter.S_CFOBJECTTYPE;

namespace Zentevik.Pronto.Editor.BinaryTranslate
{
    public unsafe partial class ConfigBinaryWriter
    {
        #region StoreVisitor

        public partial class StoreVisitor : Visitor
        {
            #region C'tor

            /// <summary>
            /// Lays the sections out in a fixed order: root, settings, module, page, item, bitmap,
            /// sound, font, device, action list, action, string, script, extender, variable data.
            /// Each section starts at the previous start plus the previous section's size, rounded
            /// up to a multiple of 4. These offsets stay fixed for the life of the visitor and
            /// serve as base addresses when structs and pointers are written.
            /// </summary>
            public StoreVisitor( ConfigBinaryWriter writer, ConfigBinaryWriter.SizeVisitor sizeVisitor, StreamWriter logFile )
                : base( writer )
            {
                // The root section always starts at byte 0 of the buffer.
                cfRootOffset = 0;
                settingsOffset = cfRootOffset + sizeVisitor.totalCFRootSize;

                // Round-up example: a root size of 10 gives 10 % 4 = 2, so 4 - 2 = 2 is added and
                // settings start at 12. A value already divisible by 4 is left unchanged, so no
                // gap is added.
                if ( ( settingsOffset % 4 ) != 0 )
                {
                    settingsOffset += ( 4 - ( settingsOffset % 4 ) ); // For memory alignment, as some integers will be stored at every 4th byte
                }
                moduleOffset = settingsOffset + sizeVisitor.totalSettingsSize;
                if ( ( moduleOffset % 4 ) != 0 )
                {
                    moduleOffset += ( 4 - ( moduleOffset % 4 ) );
                }
                pageOffset = moduleOffset + sizeVisitor.totalModuleSize;
                if ( ( pageOffset % 4 ) != 0 )
                {
                    pageOffset += ( 4 - ( pageOffset % 4 ) );
                }
                itemOffset = pageOffset + sizeVisitor.totalPageSize;
                if ( ( itemOffset % 4 ) != 0 )
                {
                    itemOffset += ( 4 - ( itemOffset % 4 ) );
                }
                bitmapOffset = itemOffset + sizeVisitor.totalItemSize;
                if ( ( bitmapOffset % 4 ) != 0 )
                {
                    bitmapOffset += ( 4 - ( bitmapOffset % 4 ) );
                }
                soundOffset = bitmapOffset + sizeVisitor.totalBitmapSize;
                if ( ( soundOffset % 4 ) != 0 )
                {
                    soundOffset += ( 4 - ( soundOffset % 4 ) );
                }
                fontOffset = soundOffset + sizeVisitor.totalSoundSize;
                if ( ( fontOffset % 4 ) != 0 )
                {
                    fontOffset += ( 4 - ( fontOffset % 4 ) );
                }
                // The span reserved after fontOffset is sizeVisitor.totalFileSize, so the font
                // section's extent is taken from that total.
                deviceOffset = fontOffset + sizeVisitor.totalFileSize;
                if ( ( deviceOffset % 4 ) != 0 )
                {
                    deviceOffset += ( 4 - ( deviceOffset % 4 ) );
                }
                actionListOffset = deviceOffset + sizeVisitor.totalDeviceSize;
                if ( ( actionListOffset % 4 ) != 0 )
                {
                    actionListOffset += ( 4 - ( actionListOffset % 4 ) );
                }
                actionOffset = actionListOffset + sizeVisitor.totalActionListSize;
                if ( ( actionOffset % 4 ) != 0 )
                {
                    actionOffset += ( 4 - ( actionOffset % 4 ) );
                }
                stringOffset = actionOffset + sizeVisitor.totalActionSize;
                if ( ( stringOffset % 4 ) != 0 )
                {
                    stringOffset += ( 4 - ( stringOffset % 4 ) );
                }
                scriptOffset = stringOffset + sizeVisitor.totalStringSize;
                if ( ( scriptOffset % 4 ) != 0 )
                {
                    scriptOffset += ( 4 - ( scriptOffset % 4 ) );
                }
                extenderOffset = scriptOffset + sizeVisitor.totalScriptSize;
                if ( ( extenderOffset % 4 ) != 0 )
                {
                    extenderOffset += ( 4 - ( extenderOffset % 4 ) );
                }
                variableDataOffset = extenderOffset + sizeVisitor.totalExtenderSize;
                if ( ( variableDataOffset % 4 ) != 0 )
                {
                    variableDataOffset += ( 4 - ( variableDataOffset % 4 ) );
                }
                // The end of the variable data, rounded up to 4, is the whole image length. Any
                // write at or beyond this index raises an out-of-range exception, which the writer
                // methods wrap in ConfigBinaryWriterException.
                totalCFSize = variableDataOffset + sizeVisitor.totalVariableDataSize;
                if ( ( totalCFSize % 4 ) != 0 )
                {
                    totalCFSize += ( 4 - ( totalCFSize % 4 ) ); // For memory alignment, as some integers will be stored at every 4th byte
                }

                // A new .NET byte array is zero-filled, so any byte that no writer touches, such
                // as a skipped padding byte, stays 0 in the output.
                CFbuffer = new byte[totalCFSize];
                this.logFile = logFile;
                // The root type measured by the SizeVisitor is stamped into every object header by
                // VisitObject and FillArrayObject.
                this.rootType = sizeVisitor.rootType;
                // Logging happens only when a log writer was passed in; a null logFile simply
                // skips it.
                if ( logFile != null )
                {
                    logFile.WriteLine( "TotalCFRootSize      = {0}", sizeVisitor.totalCFRootSize );
                    logFile.WriteLine( "TotalSettingsSize    = {0}", sizeVisitor.totalSettingsSize );
                    logFile.WriteLine( "TotalModuleSize      = {0}", sizeVisitor.totalModuleSize );
                    logFile.WriteLine( "TotalPageSize        = {0}", sizeVisitor.totalPageSize );
                    logFile.WriteLine( "TotalItemSize        = {0}", sizeVisitor.totalItemSize );
                    logFile.WriteLine( "TotalBitmapSize      = {0}", sizeVisitor.totalBitmapSize );
                    logFile.WriteLine( "TotalActionSize      = {0}", sizeVisitor.totalActionSize );
                    logFile.WriteLine( "TotalStringSize      = {0}", sizeVisitor.totalStringSize );
                    logFile.WriteLine( "TotalSoundSize       = {0}", sizeVisitor.totalSoundSize );
                    logFile.WriteLine( "TotalExtenderSize\t= {0}", sizeVisitor.totalExtenderSize );
                    logFile.WriteLine( "TotalVariableDataSize= {0}", sizeVisitor.totalVariableDataSize );
                    logFile.WriteLine( "TotalCFSize          = {0}", totalCFSize );
                }
            }

            #endregion

            #region Public Methods

            /// <summary>
            /// Write-only property; the stored module is read by FillFunction when
            /// useModuleExtender is true, so it must be set before such a call.
            /// </summary>
            public override ConfigBinaryWriter.ConfigData.Module ParentModule
            {
                set
                {
                    parentModule = value;
                }
            }

            /// <summary>
            /// Stores the buffer to a file.
            /// </summary>
            /// <param name="filename"></param>
            public void StoreBuffer( string filename )
            {
                // File.OpenWrite does not truncate an existing file, so an existing file is first
                // emptied with File.Create. Without that step, a shorter new image would leave
                // stale trailing bytes from the old file.
                try
                {
                    if ( File.Exists( filename ) )
                    {
                        using ( FileStream fs = File.Create( filename ) )
                        {
                        }
                    }
                    using ( FileStream fs = File.OpenWrite( filename ) )
                    {
                        fs.Write( CFbuffer, 0, CFbuffer.Length );
                    }
                    // Reports the file name and the number of bytes written, which equals
                    // totalCFSize.
                    ShowInfo( "{0} created, length = {1}", filename, CFbuffer.Length );
                }
                catch ( System.Exception x )
                {
                    // Any I/O failure is logged and rethrown as ConfigBinaryWriterException
                    // carrying the file name.
                    Zentevik.Pronto.Common.Log.Exception( x );
                    throw new ConfigBinaryWriterException( "{0}\nException in {2}('filename' = {1})", x.Message, filename, DebugSupport.Trace.Function( this ) );
                }
            }

            /// <summary>
            /// Generic method to write an object (struct).
            /// </summary>
            /// <param name="CFstruct">Struct to write</param>
            /// <param name="offset">Write offset</param>
            /// <returns>New write offset</returns>
            public int WriteStructure( object CFstruct, int offset )
            {
                // result starts as the incoming offset, and each case replaces it with the offset
                // just past the bytes it wrote. Callers chain calls by passing that return value
                // as the next offset.
                int result = offset;
                try
                {
                    // Dispatch is by the runtime type's simple name, so only exactly these struct
                    // names are accepted; any other type reaches the default case.
                    string cfType = CFstruct.GetType().Name;
                    switch ( cfType )
                    {
                        // Layout: object header, one dhcp byte, then address, netmask, gateway and
                        // dns at whatever length each array has, then three zero bytes.
                        case "S_CFIP_CONF_EXT":
                            S_CFIP_CONF_EXT cfIp_ext = (S_CFIP_CONF_EXT)CFstruct;
                            offset = WriteStructure( cfIp_ext.Object, offset );
                            CFbuffer[offset++] = cfIp_ext.dhcp;
                            offset = WriteByteArray( cfIp_ext.address, offset );
                            offset = WriteByteArray( cfIp_ext.netmask, offset );
                            offset = WriteByteArray( cfIp_ext.gateway, offset );
                            offset = WriteByteArray( cfIp_ext.dns, offset );
                            CFbuffer[offset++] = 0; // pad
                            CFbuffer[offset++] = 0; // pad
                            CFbuffer[offset++] = 0; // pad
                            result = offset;
                            break;
                        case "S_CFETHERNETCONFIG":
                            S_CFETHERNETCONFIG cfEth = (S_CFETHERNETCONFIG)CFstruct;
                            // The nested header struct is written by a recursive call, which
                            // dispatches on its own type name.
                            offset = WriteStructure( cfEth.Object, offset );
                            // ip_config is stored as a 4-byte little-endian value, followed by two
                            // single bytes and two zero pad bytes.
                            offset = WriteInteger( cfEth.ip_config, offset );
                            CFbuffer[offset++] = cfEth.interfaceIndex;
                            CFbuffer[offset++] = cfEth.enabled;
                            CFbuffer[offset++] = 0; // pad
                            CFbuffer[offset++] = 0; // pad
                            result = offset;
                            break;
                        case "S_CFWIFITUNING":
                            S_CFWIFITUNING cfWifiTuning = (S_CFWIFITUNING)CFstruct;
                            offset = WriteStructure( cfWifiTuning.Object, offset );
                            CFbuffer[offset++] = cfWifiTuning.interfaceIndex;
                            CFbuffer[offset++] = cfWifiTuning.wifiBitmask;
                            // The explicit casts keep only the low 16 or 32 bits of each value, so
                            // a wider value is cut down rather than rejected.
                            offset = WriteShort( (short)cfWifiTuning.scanTime, offset );
                            offset = WriteInteger( (int)cfWifiTuning.channelMask, offset );
                            offset = WriteInteger( (int)cfWifiTuning.rescanInterval, offset );
                            // The bssid is copied at its array length, so the struct instance
                            // decides how many bytes this field takes.
                            offset = WriteByteArray( cfWifiTuning.bssid, offset );
                            CFbuffer[offset++] = cfWifiTuning.roamingMode;
                            CFbuffer[offset++] = cfWifiTuning.region;
                            result = offset;
                            break;
                        case "S_CFIP_CONF":
                            S_CFIP_CONF cfIp = (S_CFIP_CONF)CFstruct;
                            offset = WriteStructure( cfIp.Object, offset );
                            offset = WriteByteArray( cfIp.address, offset );
                            offset = WriteByteArray( cfIp.netmask, offset );
                            // The last helper's return value is the end of this struct, so it goes
                            // straight into result.
                            result = WriteByteArray( cfIp.gateway, offset );
                            break;
                        case "S_CFWIFI":
                            S_CFWIFI cfWifi = (S_CFWIFI)CFstruct;
                            offset = WriteStructure( cfWifi.Object, offset );
                            offset = WriteByteArray( cfWifi.essid, offset );
                            CFbuffer[offset++] = cfWifi.channel;
                            CFbuffer[offset++] = cfWifi.dhcp;
                            CFbuffer[offset++] = cfWifi.mode;
                            CFbuffer[offset++] = cfWifi.encryption;
                            CFbuffer[offset++] = cfWifi.encryptionKeyType;
                            // Two zero bytes follow the five single-byte fields, ahead of the
                            // passkey and passphrase arrays.
                            CFbuffer[offset++] = 0; // pad
                            CFbuffer[offset++] = 0; // pad
                            offset = WriteByteArray( cfWifi.passkey, offset );
                            offset = WriteByteArray( cfWifi.passphrase, offset );
                            // The embedded IP configuration is written by recursion as a full
                            // S_CFIP_CONF, including its own object header.
                            result = WriteStructure( cfWifi.ip_config, offset );
                            break;
                        case "S_CFSETTINGS":
                            S_CFSETTINGS cfSetting = (S_CFSETTINGS)CFstruct;
                            offset = WriteStructure( cfSetting.Object, offset );
                            // HeaderInfo is narrowed to 16 bits and is followed by fourteen
                            // single-byte settings in a fixed order.
                            offset = WriteShort( (short)cfSetting.HeaderInfo, offset );
                            CFbuffer[offset++] = cfSetting.LCDTimeOut;
                            CFbuffer[offset++] = cfSetting.LCDBacklightBrightness;
                            CFbuffer[offset++] = cfSetting.KeyBacklightTimeOut;
                            CFbuffer[offset++] = cfSetting.KeyBacklightBrightness;
                            CFbuffer[offset++] = cfSetting.GeneralVolume;
                            CFbuffer[offset++] = cfSetting.ButtonVolume;
                            CFbuffer[offset++] = cfSetting.TimeFormat;
                            CFbuffer[offset++] = cfSetting.TimeZone;
                            CFbuffer[offset++] = cfSetting.DayLightSavingTime;
                            CFbuffer[offset++] = cfSetting.TiltSensorMode;
                            CFbuffer[offset++] = cfSetting.AnimationMode;
                            CFbuffer[offset++] = cfSetting.CurrentLanguageIndex;
                            CFbuffer[offset++] = cfSetting.FirmKeysBehaviour;
                            CFbuffer[offset++] = cfSetting.CursorKeysBehaviour;
                            // Each point is written with y before x, two bytes each, eight bytes
                            // in total for the user area.
                            offset = WriteShort( (short)cfSetting.UserAreaTop.y, offset );
                            offset = WriteShort( (short)cfSetting.UserAreaTop.x, offset );
                            offset = WriteShort( (short)cfSetting.UserAreaBottom.y, offset );
                            offset = WriteShort( (short)cfSetting.UserAreaBottom.x, offset );
                            // The nested Wi-Fi structure is serialised recursively in the middle
                            // of the settings record, so its size shifts every field that follows.
                            offset = WriteStructure( cfSetting.WiFiNetworkConfig, offset );
                            offset = WriteInteger( cfSetting.WiFiTimeOut, offset );
                            offset = WriteInteger( cfSetting.ProjectName, offset );
                            offset = WriteByteArray( cfSetting.WiFiNetworkConfig_dns, offset );
                            offset = WriteInteger( cfSetting.EthernetConfig, offset );
                            offset = WriteInteger( cfSetting.WifiTuning, offset );
                            CFbuffer[offset++] = cfSetting.DimBehaviour;
                            CFbuffer[offset++] = cfSetting.unAlloc1;
                            // The final two fields are written as they are; together with
                            // DimBehaviour they fill out the end of the record.
                            result = WriteShort( cfSetting.unAlloc2, offset );
                            break;
                        case "S_CFARRAY":
                            S_CFARRAY cfArray = (S_CFARRAY)CFstruct;
                            offset = WriteStructure( cfArray.Object, offset );
                            // The element type and count are each stored as 16-bit values after
                            // the array's object header.
                            offset = WriteShort( (short)cfArray.TypeOfData, offset );
                            offset = WriteShort( (short)cfArray.NrOfElements, offset );
                            // An empty array still takes two bytes, a zero short, where the
                            // elements would go. Otherwise each element takes 4 bytes: three
                            // elements give 2 + 2 + 12 bytes after the header.
                            if ( cfArray.NrOfElements == 0 )
                            {
                                result = WriteShort( 0, offset );
                            }
                            else
                            {
                                result = WriteIntegerArray( cfArray.Element, offset );
                            }
                            break;
                        case "S_CFEXTENDER":
                            S_CFEXTENDER cfExtender = (S_CFEXTENDER)CFstruct;
                            // The extender begins with a labelled-object header, which recurses
                            // and goes through the marshalled path.
                            offset = WriteStructure( cfExtender.LabelledObject, offset );
                            offset = WriteByteArray( cfExtender.IpAddress, offset );
                            offset = WriteInteger( cfExtender.cfPorts, offset );
                            CFbuffer[offset++] = cfExtender.SubType;
                            // The three bytes after SubType are skipped, not written, so they keep
                            // their current buffer value, which is 0 unless something else wrote
                            // there.
                            result = offset + 3;
                            break;
                        case "S_CFCESERVER":
                            S_CFCESERVER cfCeServer = (S_CFCESERVER)CFstruct;
                            offset = WriteStructure( cfCeServer.Activity, offset );
                            offset = WriteByteArray( cfCeServer.IpAddress, offset );
                            // The port is narrowed to 16 bits and followed by two zero bytes, so
                            // the four 4-byte values that follow start four bytes after the port
                            // field.
                            offset = WriteShort( (short)cfCeServer.PortNumber, offset );
                            CFbuffer[offset++] = 0; // pad
                            CFbuffer[offset++] = 0; // pad
                            offset = WriteInteger( cfCeServer.ServerName, offset );
                            offset = WriteInteger( cfCeServer.Brand, offset );
                            offset = WriteInteger( cfCeServer.PlayerName, offset );
                            result = WriteInteger( cfCeServer.cfActionList, offset );
                            break;
                        // These types are copied byte for byte from their marshalled memory form.
                        // Their layout in the file is therefore whatever their struct definitions
                        // and marshalling attributes produce.
                        case "S_CFOBJECT":
                        case "S_CFACTION":
                        case "S_CFSTRING":
                        case "S_CFFUNCTION":
                        case "S_CFDELAY":
                        case "S_CFVISUALOBJECT":
                        case "S_CFACTIVITY":
                        case "S_CFACTIVITY_WITHOUTSCRIPT":
                        case "S_CFROOT":
                        case "S_CFUSERROOT":
                        case "S_CFSYSTEMROOT":
                        case "S_CFHARDKEY":
                        case "S_CFHARDKEY_WITHOUTSCRIPT":
                        case "S_CFFIRMKEY":
                        case "S_CFACTIONLIST":
                        case "S_CFPAGE":
                        case "S_CFPANEL":
                        case "S_CFBUTTON":
                        case "S_CFBUTTON_WITHOUTSCRIPT":
                        case "S_CFFONT":
                        case "S_CFPNG":
                        case "S_CFSTATUSFIELD":
                        case "S_CFSPECIALACTION":
                        case "S_CFJUMPALIAS":
                        case "S_CFACTIVITYALIAS":
                        case "S_CFPORT":
                        case "S_CFLABELLEDOBJECT":
                        case "S_CFIRCODE":
                        case "S_CFSOUND":
                        case "S_CFFILE":
                        case "S_CFSOUNDACTION":
                        case "S_CFSERIALCOMMAND":
                        case "S_CFCONTROLFLOW":
                        case "S_CFBOOLEANSTATEMENT":
                        case "S_CFIOCOMMAND":
                        case "S_CFLIGHTING":
                        case "S_CFSCRIPT":
                        case "S_CFDEVICE":
                        case "S_CFBUTTONALIAS":
                        case "S_CFKEYALIAS":
                            result = WriteMarshallableStructure( CFstruct, offset );
                            break;
                        // The exception thrown here is caught by the handler below and wrapped
                        // again, so its message ends up nested inside the outer message.
                        default:
                            throw new ConfigBinaryWriterException( "Exception in {1}(). Type '{0}' not supported", CFstruct.GetType().Name,
                                                                   DebugSupport.Trace.Function( this ) );
                    }
                }
                catch ( System.Exception x )
                {
                    // Because offset is advanced as fields are written, the reported offset is
                    // where the failure happened, not where the struct began. Nested recursive
                    // failures are wrapped once per level.
                    Zentevik.Pronto.Common.Log.Exception( x );
                    throw new ConfigBinaryWriterException( "{0}\nException in {3}() for struct of type '{1}' at offset {2}",
                                                           x.Message, CFstruct.GetType().Name, offset, DebugSupport.Trace.Function( this ) );
                }
                return result;
            }
            #endregion

            #region Private Methods

            /// <summary>
            /// Writes a string as an array to the current CFbuffer at specified offset
            /// </summary>
            /// <param name="str"></param>
            /// <param name="byteCount"></param>
            /// <param name="offset"></param>
            /// <returns></returns>
            private int WriteString( string str, int byteCount, int offset )
            {
                try
                {
                    // Always writes exactly byteCount bytes. Longer strings are cut off, and
                    // shorter ones are padded with zeros. Each char keeps only its low 8 bits. For
                    // example, "AB" with byteCount 4 gives 41 42 00 00. A null string throws and
                    // is rethrown wrapped.
                    char[] chars = str.ToCharArray();
                    int charCount = chars.Length;
                    for ( int i = 0; i < byteCount; i++ )
                    {
                        CFbuffer[offset + i] = ( i < charCount ) ? (byte)chars[i] : (byte)0;
                    }
                    // The returned offset moves by byteCount whatever the string length is, so
                    // fixed-width fields stay aligned.
                    return offset + byteCount;

                }
                catch ( System.Exception x )
                {
                    Zentevik.Pronto.Common.Log.Exception( x );
                    throw new ConfigBinaryWriterException( "{0}\nException in {1}()", x.Message, DebugSupport.Trace.Function( this ) );
                }
            }

            /// <summary>
            /// Writes a byte array to the current CFbuffer at specified offset
            /// </summary>
            /// <param name="array"></param>
            /// <param name="offset"></param>
            /// <returns></returns>
            private int WriteByteArray( byte[] array, int offset )
            {
                try
                {
                    // The field width is the array's own length, so a wrongly sized array shifts
                    // every later field. A null array throws and is rethrown wrapped.
                    for ( int i = 0; i < array.Length; i++ )
                    {
                        CFbuffer[offset + i] = array[i];
                    }
                    return offset + array.Length;
                }
                catch ( System.Exception x )
                {
                    Zentevik.Pronto.Common.Log.Exception( x );
                    throw new ConfigBinaryWriterException( "{0}\nException in {1}()", x.Message, DebugSupport.Trace.Function( this ) );
                }
            }

            /// <summary>
            /// Writes an integer array to the current CFbuffer at specified offset
            /// </summary>
            /// <param name="array"></param>
            /// <param name="offset"></param>
            /// <returns></returns>
            private int WriteIntegerArray( int[] array, int offset )
            {
                try
                {
                    // Each element takes 4 little-endian bytes, so the returned offset grows by 4
                    // times the length.
                    for ( int i = 0; i < array.Length; i++ )
                    {
                        offset = WriteInteger( array[i], offset );
                    }
                    return offset;
                }
                catch ( System.Exception x )
                {
                    Zentevik.Pronto.Common.Log.Exception( x );
                    throw new ConfigBinaryWriterException( "{0}\nException in {1}()", x.Message, DebugSupport.Trace.Function( this ) );
                }
            }

            /// <summary>
            /// Writes an short to the current CFbuffer at specified offset, as 2 bytes.
            /// </summary>
            /// <param name="i"></param>
            /// <param name="offset"></param>
            /// <returns></returns>
            private int WriteShort( Int16 i, int offset )
            {
                try
                {
                    // Little-endian order puts the low byte first: 0x1234 becomes 34 12.
                    CFbuffer[offset++] = (byte)( i );
                    // The Int16 is promoted to int before masking, and the mask keeps bits 8 to 15
                    // even for negatives. For example, -2 (0xFFFE) becomes FE FF.
                    CFbuffer[offset++] = (byte)( ( i & 0xff00 ) >> 8 );
                    return offset;
                }
                catch ( System.Exception x )
                {
                    Zentevik.Pronto.Common.Log.Exception( x );
                    throw new ConfigBinaryWriterException( "{0}\nException in {1}()", x.Message, DebugSupport.Trace.Function( this ) );
                }
            }

            /// <summary>
            /// Writes an integer to the current CFbuffer at specified offset, as 4 bytes.
            /// </summary>
            /// <param name="i"></param>
            /// <param name="offset"></param>
            /// <returns></returns>
            private int WriteInteger( int i, int offset )
            {
                try
                {
                    // Four bytes go out, lowest first: 0x12345678 becomes 78 56 34 12.
                    CFbuffer[offset++] = (byte)( i );
                    CFbuffer[offset++] = (byte)( ( i & 0xff00 ) >> 8 );
                    CFbuffer[offset++] = (byte)( ( i & 0xff0000 ) >> 16 );
                    // 0xff000000 is an unsigned constant, so this expression is evaluated as long.
                    // Masking the sign-extended value still leaves bits 24 to 31, which the shift
                    // moves into the byte.
                    CFbuffer[offset++] = (byte)( ( i & 0xff000000 ) >> 24 );
                    return offset;
                }
                catch ( System.Exception x )
                {
                    Zentevik.Pronto.Common.Log.Exception( x );
                    throw new ConfigBinaryWriterException( "{0}\nException in {1}()", x.Message, DebugSupport.Trace.Function( this ) );
                }
            }

            /// <summary>
            /// Writes a marshallable structure to the current CFbuffer at specified offset.
            /// </summary>
            /// <param name="CFstruct"></param>
            /// <param name="offset"></param>
            /// <returns></returns>
            private int WriteMarshallableStructure( object CFstruct, int offset )
            {
                // Pins the boxed struct so its address stays fixed while the loop reads from it.
                // Pinning fails for objects that are not blittable.
                System.Runtime.InteropServices.GCHandle stuctHandle = System.Runtime.InteropServices.GCHandle.Alloc( CFstruct, System.Runtime.InteropServices.GCHandleType.Pinned );
                try
                {
                    System.IntPtr structPtr = stuctHandle.AddrOfPinnedObject();
                    // Marshal.SizeOf sets how many bytes are read from the pinned address, and so
                    // how far the offset moves.
                    int structSize = System.Runtime.InteropServices.Marshal.SizeOf( CFstruct );

                    for ( int i = 0; i < structSize; i++ )
                    {
                        // The bytes are copied one at a time, so a struct running past the buffer
                        // end fails partway, after writing the bytes that fit.
                        CFbuffer[offset + i] = System.Runtime.InteropServices.Marshal.ReadByte( structPtr, i );
                    }
                    return ( offset + structSize );
                }
                catch ( System.Exception x )
                {
                    Zentevik.Pronto.Common.Log.Exception( x );
                    throw new ConfigBinaryWriterException( "{0}\nException in {3}() for struct of type '{1}' at offset {2}",
                                                           x.Message, CFstruct.GetType().Name, offset, DebugSupport.Trace.Function( this ) );
                }
                finally
                {
                    // The handle is freed even when the copy fails; otherwise the object would
                    // stay pinned.
                    stuctHandle.Free();
                }
            }

            /// <summary>
            /// Fills the common header from the model object. This resets ExtensionCount to 0, so
            /// any extension flags must be set after this call.
            /// </summary>
            private void VisitObject( ref S_CFOBJECT s_cfObject, ConfigBinaryWriter.ConfigData.CFobject cfObject )
            {
                s_cfObject.ObjectType = (ushort)cfObject.CFtype;
                s_cfObject.ExtensionCount = 0x00; // Local DLL cannot handle objects with extensions
                // Uses the root type taken from the SizeVisitor, the same value for every object
                // in this image.
                s_cfObject.RootType = (byte)rootType;
            }

            /// <summary>
            /// Same header as VisitObject, but with a fixed array type and no model object behind
            /// it.
            /// </summary>
            private void FillArrayObject( ref S_CFARRAY s_cfArray )
            {
                s_cfArray.Object.ObjectType = (ushort)CF_TYPE.CF_Array;
                s_cfArray.Object.ExtensionCount = 0x00; // Local DLL cannot handle objects with extensions
                s_cfArray.Object.RootType = (byte)rootType;
            }

            /// <summary>
            /// A LabelId of -1 means no label, and cfLabel is then left as it was. Otherwise the
            /// label's Offset is stored directly, without adding a section base, unlike the
            /// extender pointer in FillFunction.
            /// </summary>
            private void VisitLabelledObject( ref S_CFLABELLEDOBJECT s_cfObject, ConfigBinaryWriter.ConfigData.CFobject cfObject )
            {
                VisitObject( ref s_cfObject.Object, cfObject );
                if ( cfObject.LabelId != -1 )
                {
                    s_cfObject.cfLabel = Writer.configData.GetLabel( cfObject.LabelId ).Offset;
                }

            }

            private void VisitVisualObject( ref S_CFVISUALOBJECT s_cfObject, ConfigBinaryWriter.ConfigData.CFobject cfObject )
            {
                VisitLabelledObject( ref s_cfObject.cfObj, cfObject );
                // VisitLabelledObject has just cleared ExtensionCount, so after this OR it is
                // exactly 0x02.
                s_cfObject.cfObj.Object.ExtensionCount |= 0x02; // Visual object extender present
                // With no font object, cfFont keeps its existing value.
                if ( cfObject.GetFontObject() != null )
                {
                    s_cfObject.cfFont = cfObject.GetFontObject().Offset;
                }
                s_cfObject.Dimension = cfObject.Dimensions;
                s_cfObject.Position = cfObject.Position;
                s_cfObject.HTextAlignment = (byte)( cfObject.HorizantalTextAlignment );
                s_cfObject.VTextAlignment = (byte)( cfObject.VerticalTextAlignment );
                s_cfObject.Bold = cfObject.Bold;
                s_cfObject.Italic = cfObject.Italic;
                s_cfObject.TextBGColor = cfObject.BGColor;
                s_cfObject.TextColor = cfObject.TextColor;
            }

            /// <summary>
            /// Size is set only when bitmap data exists. The transparent flag is set when a
            /// transparency colour is given (any value other than -1) or alpha blending is on, and
            /// cleared otherwise.
            /// </summary>
            private void FillImage( ref S_CFIMAGE s_cfImage, ConfigBinaryWriter.ConfigData.ConfigBitmap bitmap )
            {
                VisitObject( ref s_cfImage.Object, bitmap );
                if ( bitmap.Data != null )
                {
                    s_cfImage.Size = bitmap.Data.Length;
                }
                if ( bitmap.TransparencyColor != -1 ||
                     bitmap.AlphaBlendedTransparency )
                {
                    s_cfImage.IsTransparent = 0x01;
                }
                else
                {
                    s_cfImage.IsTransparent = 0x00;
                }
            }

            /// <summary>
            /// Fills the whole array. At most Length - 1 characters are copied, so the last byte is
            /// always 0 as a terminator. For example, a 4-byte array and "ABCDE" give 41 42 43 00.
            /// A null string leaves the array untouched.
            /// </summary>
            private void CopyStringToByteArray( byte[] byteArray, string str )
            {
                if ( str != null )
                {
                    char[] chars = str.ToCharArray();

                    for ( int i = 0; i < byteArray.Length; i++ )
                    {
                        if ( i < chars.Length && ( i < byteArray.Length - 1 ) )
                        {
                            byteArray[i] = (byte)chars[i];
                        }
                        else
                        {
                            byteArray[i] = 0;
                        }
                    }
                }
            }

            /// <summary>
            /// useModuleExtender chooses whether the extender and port come from the parent module
            /// set through ParentModule, or from the action itself.
            /// </summary>
            private void FillFunction( ref S_CFFUNCTION s_cfFunction, ConfigBinaryWriter.ConfigData.CFobject cfAction, bool useModuleExtender )
            {
                try
                {
                    VisitObject( ref s_cfFunction.Action, cfAction );
                    if ( useModuleExtender )
                    {
                        // An ExtenderId of -1 leaves cfExtender and PortNumber untouched. A null
                        // parentModule fails here and is rethrown wrapped.
                        if ( parentModule.ExtenderId != -1 )
                        {
                            // The extender's Offset is added to extenderOffset, so the stored
                            // pointer is a buffer position inside the extender section. The port
                            // id is narrowed to a single byte.
                            s_cfFunction.cfExtender = Writer.configData.GetExtender( parentModule.ExtenderId ).Offset + extenderOffset; // extender ptr
                            s_cfFunction.PortNumber = (byte)parentModule.PortNumberId; // port number
                        }
                    }
                    else
                    {
                        if ( cfAction.ExtenderId != -1 )
                        {
                            // Same resolution as the module branch, but using the action's own
                            // extender and port ids.
                            s_cfFunction.cfExtender = Writer.configData.GetExtender( cfAction.ExtenderId ).Offset + extenderOffset; // extender ptr
                            s_cfFunction.PortNumber = (byte)cfAction.PortNumberId; // port number
                        }
                    }
                }
                catch ( System.Exception x )
                {
                    Zentevik.Pronto.Common.Log.Exception( x );
                    throw new ConfigBinaryWriterException( "{0}\nException in {1}", x.Message, DebugSupport.Trace.Function( this ) );
                }
            }

            #endregion
        }

        #endregion
    }
}
