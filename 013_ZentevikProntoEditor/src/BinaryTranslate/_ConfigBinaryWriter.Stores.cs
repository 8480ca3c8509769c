/*
 * Turns configuration objects into one preallocated byte buffer, CFbuffer, by filling fixed-layout
 * structures and writing them at running offsets. Each Visit method handles one kind of object. It
 * records where the object lands in its Offset, copies fields into the matching S_CF structure,
 * and writes the structure. It then moves the cursor for its region forward and, when logFile is
 * set, dumps the written bytes in hex. Structures point at one another by offset, so a pointer
 * field copies whatever Offset the target object holds at the moment of the call. Some regions
 * share a cursor: settings and WiFi tuning both use settingsOffset, and sound and special actions
 * both use actionOffset. Every failure is rethrown as ConfigBinaryWriterException together with
 * the failing function's trace.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using ICSharpCode.SharpZipLib.Zip;
using static Zentevik.Pronto.Editor.BinaryTranslate.ConfigBinaryWriter.ConfigData;

namespace Zentevik.Pronto.Editor.BinaryTranslate
{
    public partial class ConfigBinaryWriter
    {
        public partial class StoreVisitor : ConfigBinaryWriter.Visitor
        {
            /// <summary>
            /// Builds one S_CFSETTINGS at the settings cursor. It fills the general fields, then
            /// the nested WiFi block, then the extension pointers. It writes the structure and
            /// moves settingsOffset past it. The pointers to the project name, Ethernet settings
            /// and WiFi tuning copy those objects' Offset values as they stand at this moment.
            /// </summary>
            public override void VisitSettings(ConfigBinaryWriter.ConfigData.ConfigRoot.Settings cfsettings)
            {
                try
                {
                    ConfigBinaryWriter.S_CFSETTINGS settingsStruct = new ConfigBinaryWriter.S_CFSETTINGS();
                    settingsStruct.CreateObject();

                    // The start position is recorded before writing; the log dump below uses it as
                    // the first byte of the range to print.
                    cfsettings.Offset = settingsOffset;
                    VisitObject(ref settingsStruct.Object, cfsettings);
                    // Only a true flag writes 1; otherwise DayLightSavingTime keeps the value it
                    // was given at construction.
                    if (cfsettings.DayLightSaving == true)
                    {
                        settingsStruct.DayLightSavingTime = 1;
                    }
                    settingsStruct.AnimationMode = (byte)cfsettings.Animationmode;
                    settingsStruct.CurrentLanguageIndex = (byte)cfsettings.Language;
                    settingsStruct.CursorKeysBehaviour = (byte)cfsettings.CursorKeyBehaviour;
                    settingsStruct.FirmKeysBehaviour = (byte)cfsettings.FirmKeyBehaviour;
                    // A level is turned into a percentage only when the user adjusted it;
                    // otherwise 0 is written. Example: Level2 with GeneralVolumeAdjusted true
                    // gives GeneralVolume 50, and the same level with the flag false gives 0.
                    if (cfsettings.GeneralVolumeAdjusted)
                    {
                        settingsStruct.GeneralVolume = GetVolumePercentageFromLevel(cfsettings.GeneralVolume);
                    }
                    else
                    {
                        settingsStruct.GeneralVolume = 0;
                    }
                    settingsStruct.HeaderInfo = 23131;      //FIXED
                    // Brightness follows the same rule. GetBrightnessPercentageFromLevel accepts
                    // only Level1 to Level4, so an adjusted brightness with any other value throws
                    // and aborts the whole settings write.
                    if (cfsettings.KeyBackLightBrightnessAdjusted)
                    {
                        settingsStruct.KeyBacklightBrightness = GetBrightnessPercentageFromLevel(cfsettings.KeyBackLightBrightness);
                    }
                    else
                    {
                        settingsStruct.KeyBacklightBrightness = 0;
                    }
                    settingsStruct.KeyBacklightTimeOut = (byte)cfsettings.KeyBackLightTimeOut;
                    if (cfsettings.KeyVolumeAdjusted)
                    {
                        // Button volume uses the same percentage table as the general volume,
                        // gated by its own KeyVolumeAdjusted flag.
                        settingsStruct.ButtonVolume = GetVolumePercentageFromLevel(cfsettings.KeyVolume);
                    }
                    else
                    {
                        settingsStruct.ButtonVolume = 0;
                    }
                    if (cfsettings.LCDBackLightBrightnessAdjusted)
                    {
                        settingsStruct.LCDBacklightBrightness = GetBrightnessPercentageFromLevel(cfsettings.LCDBackLightBrightness);
                    }
                    else
                    {
                        settingsStruct.LCDBacklightBrightness = 0;
                    }
                    settingsStruct.LCDTimeOut = (byte)cfsettings.LCDTimeOut;
                    settingsStruct.TiltSensorMode = (byte)(cfsettings.PickUpSensor ? 1 : 0);
                    settingsStruct.TimeFormat = (byte)cfsettings.TimeFormat;
                    // The stored time zone is the enum value plus one. Example: zone value 0 is
                    // written as 1 and value 5 as 6; because of the byte cast, a value of 255
                    // would wrap to 0.
                    settingsStruct.TimeZone = (byte)(cfsettings.TimeZone + 1);  //TimeZone has a strange number order
                    settingsStruct.UserAreaBottom = cfsettings.BottomPosition;
                    settingsStruct.UserAreaTop = cfsettings.TopPosition;
                    // Assignment of Wifi settings

                    if (cfsettings.CFprojectName != null)
                    {
                        // Only the offset of the project-name string is stored. When CFprojectName
                        // is null, the field keeps its default.
                        settingsStruct.ProjectName = cfsettings.CFprojectName.Offset;
                    }

                    // The nested WiFi block gets its own object header, filled from the same
                    // settings object as the outer header.
                    VisitObject(ref settingsStruct.WiFiNetworkConfig.Object, cfsettings);

                    // Channel conversion applies only in Managed mode. There, Channel1, Channel6
                    // and Channel11 are replaced by their NetworkSettingsChannel values, and any
                    // other channel falls through the switch unchanged. In every other mode the
                    // raw Channel value is written as it is.
                    int cftem = (int)cfsettings.Channel;
                    if (cfsettings.WiFiModes == WifiMode.Managed)
                    {
                        switch (cftem)
                        {
                            case (int)Channel.Channel1:
                              cftem = (int)(NetworkSettingsChannel.NetworkChannel1);
                              break;
                            case (int)Channel.Channel6:
                              cftem = (int)(NetworkSettingsChannel.NetworkChannel6);
                              break;
                            case (int)Channel.Channel11:
                              cftem = (int)(NetworkSettingsChannel.NetworkChannel11);
                              break;
                        }
                    }
                    settingsStruct.WiFiNetworkConfig.channel = (byte)cftem;

                    settingsStruct.WiFiNetworkConfig.mode = (byte)cfsettings.WiFiModes;

                    CopyStringToByteArray(settingsStruct.WiFiNetworkConfig.essid, cfsettings.SSID);
                    CopyStringToByteArray(settingsStruct.WiFiNetworkConfig.passkey, cfsettings.PassKey);

                   // A non-empty pass key selects TypeKey. The pass phrase is checked afterwards,
                   // and when non-empty it overwrites the key type with TypePhrase. So with both
                   // present the phrase wins, and with neither, encryptionKeyType keeps its
                   // default.
                   if ((cfsettings.PassKey != null)  && ((int)cfsettings.PassKey.Length != 0))
                   {
                       settingsStruct.WiFiNetworkConfig.encryptionKeyType = (Byte)(int)(EncryptionType.TypeKey);
                   }

                    CopyStringToByteArray(settingsStruct.WiFiNetworkConfig.passphrase, cfsettings.PassPhrase);

                    if ((cfsettings.PassPhrase != null) && ((int)cfsettings.PassPhrase.Length != 0))
                    {
                        settingsStruct.WiFiNetworkConfig.encryptionKeyType = (Byte)(int)(EncryptionType.TypePhrase);
                    }

                    // The encryption mode is stored separately from the key type, straight from
                    // EncryptionMode narrowed to a byte.
                    settingsStruct.WiFiNetworkConfig.encryption = (byte)cfsettings.EncryptionMode;

                    // Check type of IPCofiguration

                    if (cfsettings.WiFiIPConfigurationType == IPConfiguration.FixedIP)
                    {
                        // Fixed IP copies the address, gateway and netmask strings into the IP
                        // block, while DHCP only sets the dhcp flag. For any other configuration
                        // type neither branch runs, and ip_config and dhcp keep their defaults.
                        VisitObject(ref settingsStruct.WiFiNetworkConfig.ip_config.Object, cfsettings);

                        CopyStringToByteArray(settingsStruct.WiFiNetworkConfig.ip_config.address, cfsettings.FixedIP);
                        CopyStringToByteArray(settingsStruct.WiFiNetworkConfig.ip_config.gateway, cfsettings.GateWay);
                        CopyStringToByteArray(settingsStruct.WiFiNetworkConfig.ip_config.netmask, cfsettings.NetMask);
                    }
                    else if (cfsettings.WiFiIPConfigurationType == IPConfiguration.DHCP)
                    {
                        VisitObject(ref settingsStruct.WiFiNetworkConfig.ip_config.Object, cfsettings);

                        settingsStruct.WiFiNetworkConfig.dhcp = (byte)(IPConfigurationDhcp.SelectDhcp);
                    }

                    settingsStruct.WiFiTimeOut = (Int32)cfsettings.WiFiTimeOut;

                    // The DNS string is copied only when present, into a field that sits outside
                    // the nested WiFi block.
                    if (cfsettings.FixedIPDNS != null)
                        CopyStringToByteArray(settingsStruct.WiFiNetworkConfig_dns, cfsettings.FixedIPDNS);

                    // Each bit OR-ed into ExtensionCount marks one extension group as present. All
                    // four bits, 0x01, 0x02, 0x04 and 0x08, are set on every call, so the low four
                    // bits end as 0x0F whether or not Ethernet settings exist.
                    settingsStruct.Object.ExtensionCount |= 0x01;     
            
                    settingsStruct.Object.ExtensionCount |= 0x02;     
                    // Without Ethernet settings, EthernetConfig keeps its default even though its
                    // extension bit is set.
                    if ((cfsettings.ethernetSettings != null))
                    {
                        settingsStruct.EthernetConfig = cfsettings.ethernetSettings.Offset;
                    }

                    settingsStruct.Object.ExtensionCount |= 0x04;

                    // wifiTuning is read without a null check, so the settings object must carry a
                    // tuning object. A null here raises an exception that the catch below rewraps.
                    settingsStruct.WifiTuning = cfsettings.wifiTuning.Offset;

                    settingsStruct.Object.ExtensionCount |= 0x08; //  extended DimBehaviour

                    settingsStruct.DimBehaviour = cfsettings.DimBehaviour;


                    // Write the settings structure
                    settingsOffset = WriteStructure(settingsStruct, settingsOffset);


                    // The log line shows the start offset in eight hex digits, then the structure
                    // size right-aligned in three columns, then every byte from the start up to
                    // the new settingsOffset. Example: a 96-byte structure at 0x200 begins with
                    // "00000200: 96:".
                    if (logFile != null)
                    {
                        int size = GetStructureSize(settingsStruct);
                        logFile.Write("{0:X8}:{1,3}:", cfsettings.Offset, size);
                        for (int i = cfsettings.Offset; i < settingsOffset; i++)
                            logFile.Write("{0:X2} ", CFbuffer[i]);
                        int arrayCount = 0;           //If array was written, then "arrayCount" should be moved to the end of the array
                        logFile.WriteLine(":{0}:SETTINGS", arrayCount);
                    }
                }
                catch (Exception e)
                {
                    // Any failure, including one from a helper, becomes a
                    // ConfigBinaryWriterException. It carries only the original message text plus
                    // the function trace, and the original exception object is not attached.
                    throw new ConfigBinaryWriterException("{0}\nException in {1}", e.Message, DebugSupport.Trace.Function(this));
                }
            }
            /// <summary>
            /// Maps the five volume levels to percentages in steps of 25: Off gives 0, Level1 gives
            /// 25 and so on, up to Level4 at 100. Any other value throws rather than writing a
            /// guessed byte.
            /// </summary>
            private Byte GetVolumePercentageFromLevel(ControlPanelVolume level)
            {
                Byte value;
                switch (level)
                {
                    case ControlPanelVolume.Off:
                        value = 0;
                        break;
                    case ControlPanelVolume.Level1:
                        value = 25;
                        break;
                    case ControlPanelVolume.Level2:
                        value = 50;
                        break;
                    case ControlPanelVolume.Level3:
                        value = 75;
                        break;
                    case ControlPanelVolume.Level4:
                        value = 100;
                        break;
                    default:
                        throw new ConfigBinaryWriterException("Unsupported level {0} in {1}", level, DebugSupport.Trace.Function(this));
                }
                return value;
            }
            /// <summary>
            /// Uses the same steps as the volume table but starts at Level1. There is no zero
            /// entry, so a zero brightness can only come from leaving the Adjusted flag false in
            /// VisitSettings.
            /// </summary>
            private Byte GetBrightnessPercentageFromLevel(ControlPanelBrightness level)
            {
                Byte value;
                switch (level)
                {
                    case ControlPanelBrightness.Level1:
                        value = 25;
                        break;
                    case ControlPanelBrightness.Level2:
                        value = 50;
                        break;
                    case ControlPanelBrightness.Level3:
                        value = 75;
                        break;
                    case ControlPanelBrightness.Level4:
                        value = 100;
                        break;
                    default:
                        throw new ConfigBinaryWriterException("Unsupported level {0} in {1}", level, DebugSupport.Trace.Function(this));
                }
                return value;
            }
            /// <summary>
            /// Writes one S_CFSOUNDACTION at the shared action cursor. The Sound field copies the
            /// sound element's Offset as it is at this moment. With no sound element, the field
            /// keeps its default.
            /// </summary>
            public override void VisitSoundAction(ConfigBinaryWriter.ConfigData.ConfigSoundAction configSoundAction)
            {
                try
                {
                    ConfigBinaryWriter.S_CFSOUNDACTION actionStruct = new ConfigBinaryWriter.S_CFSOUNDACTION();
                    configSoundAction.Offset = actionOffset;
                    VisitObject(ref actionStruct.Action, configSoundAction);
                    actionStruct.Duration = (UInt32)configSoundAction.Duration;
                    if (configSoundAction.soundElement != null)
                    {
                        actionStruct.Sound = (Int32)configSoundAction.soundElement.Offset;
                    }
                    actionOffset = WriteStructure(actionStruct, actionOffset);
                    if (logFile != null)
                    {
                        // This log uses the marshalled size rather than the cursor difference, so
                        // it dumps exactly the bytes of the structure.
                        int size = Marshal.SizeOf(actionStruct);
                        int offset = configSoundAction.Offset;
                        logFile.Write("{0:X8}:{1,3}:", offset, size);
                        for (int i = offset; i < offset + size; i++)
                            logFile.Write("{0:X2} ", CFbuffer[i]);
                        logFile.WriteLine(":{0}:SOUNDACTION", configSoundAction.XmlID);
                    }
                }
                catch (Exception e)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}", e.Message, DebugSupport.Trace.Function(this));
                }
            }

            /// <summary>
            /// Writes a sound header followed directly by its raw data, once per sound element.
            /// AllreadyStored makes later visits of the same element do nothing, so several actions
            /// can refer to one stored copy at one Offset.
            /// </summary>
            public override void VisitSoundElement(ConfigBinaryWriter.ConfigData.SoundElement soundElement)
            {
                try
                {
                    if (soundElement.AllreadyStored == false)
                    {
                        ConfigBinaryWriter.S_CFSOUND soundStruct = new ConfigBinaryWriter.S_CFSOUND();

                        soundElement.Offset = soundOffset;
                        VisitObject(ref soundStruct.Object, soundElement);
                        // The raw data starts right after the header. If the file is missing,
                        // cfData is set to 0, but space for Size bytes is still reserved below.
                        // This way the positions of later sounds do not depend on whether the
                        // files exist.
                        int rawDataOffset = soundOffset + Marshal.SizeOf(soundStruct);
                        if (WriteRawSound(rawDataOffset, soundElement) == true)     //Length of sound file should not be prolongated
                        {
                            soundStruct.cfData = (Int32)rawDataOffset;
                        }
                        else
                        {
                            soundStruct.cfData = 0;
                        }
                        soundStruct.Size = (uint)soundElement.Size;
                        soundOffset = WriteStructure(soundStruct, soundOffset);
                        // The cursor skips the data length rounded up to a multiple of 4. Example:
                        // a 16-byte header at 0x1000 with Size 10 puts the data at 0x1010. Since
                        // 10 % 4 = 2, two pad bytes are added, and the next sound starts at 0x1010
                        // + 12 = 0x101C.
                        int size = soundElement.Size;
                        if (size % 4 > 0)
                            size = size + (4 - size % 4);
                        soundOffset += size;        //Prepare for next write
                        if (logFile != null)
                        {
                            int offset = soundElement.Offset;
                            int fullLength = Marshal.SizeOf(soundStruct);
                            logFile.Write("{0:X8}:{1,3}:", offset, fullLength);
                            for (int i = offset; i < offset + fullLength; i++)
                                logFile.Write("{0:X2} ", CFbuffer[i]);
                            logFile.WriteLine(":{0}:SOUND", soundElement.XmlID);
                        }
                        // The flag is set only after the writes succeed. If anything above throws,
                        // the element stays unmarked.
                        soundElement.AllreadyStored = true;
                    }
                }
                catch (Exception e)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}", e.Message, DebugSupport.Trace.Function(this));
                }
            }
            /// <summary>
            /// Copies the sound file into CFbuffer at rawDataOffset and reports whether it did. It
            /// reads at most sound.Size bytes, not the file's own length, into a buffer rounded up
            /// to a multiple of 4. The pad bytes, and any bytes the read did not fill, stay zero
            /// and are copied as well, so padding is written as zeros.
            /// </summary>
            private Boolean WriteRawSound(Int32 rawDataOffset, ConfigBinaryWriter.ConfigData.SoundElement sound)           //Raw data of the sound
            {
                try
                {
                    if (!(File.Exists(sound.FilePath)))
                    {
                        return false; //File does not exist
                    }
                    int num = sound.Size;
                    if (num % 4 > 0)
                        num = num + (4 - num % 4); //If sound length does not fall at border of 4 bytes, make it longer.
                    Byte[] soundByteArray = new Byte[num];
                    System.IO.FileStream fs = File.OpenRead(sound.FilePath);
                    try
                    {
                        fs.Read(soundByteArray, 0, sound.Size);
                    }
                    finally
                    {
                        // Closing in finally releases the file handle even when the read throws.
                        fs.Close();
                    }
                    // The copy throws if rawDataOffset plus the padded length runs past the end of
                    // CFbuffer, whose size is fixed in the constructor.
                    soundByteArray.CopyTo(CFbuffer, (int)rawDataOffset);
                    if (logFile != null)
                    {
                        int offset = rawDataOffset;
                        int fullLength = num;
                        logFile.Write("{0:X8}:{1,3}:", offset, fullLength);
                        for (int i = offset; i < offset + fullLength; i++)
                            logFile.Write("{0:X2} ", CFbuffer[i]);
                        logFile.WriteLine(":{0}:SOUNDDATA", sound.XmlID);
                    }
                    return true;
                }
                catch (Exception e)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}", e.Message, DebugSupport.Trace.Function(this));
                }
            }
            /// <summary>
            /// Writes one S_CFSPECIALACTION at actionOffset, the same cursor used by sound actions,
            /// so actions of both kinds are packed one after another in visit order.
            /// </summary>
            public override void VisitSpecialAction(ConfigBinaryWriter.ConfigData.ConfigSpecialAction specialAction)
            {
                try
                {
                    ConfigBinaryWriter.S_CFSPECIALACTION actionStruct = new ConfigBinaryWriter.S_CFSPECIALACTION();
                    specialAction.Offset = actionOffset;
                    VisitObject(ref actionStruct.Action, specialAction);
                    // The special action code is narrowed to 16 bits to fit the structure field.
                    actionStruct.SpecialAction = (UInt16)(specialAction.SpecialAction);

                    actionOffset = WriteStructure(actionStruct, actionOffset);
                    if (logFile != null)
                    {
                        int size = GetStructureSize(actionStruct);
                        int offset = specialAction.Offset;
                        logFile.Write("{0:X8}:{1,3}:", offset, size);
                        for (int i = offset; i < actionOffset; i++)
                            logFile.Write("{0:X2} ", CFbuffer[i]);
                        logFile.WriteLine(":{0}:SPECIALACTION", specialAction.XmlID);
                    }
                }
                catch (Exception e)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}", e.Message, DebugSupport.Trace.Function(this));
                }
            }

            /// <summary>
            /// Writes a status field and, when it has bitmaps, an offset array right behind it. The
            /// position comes from statusField.Offset relative to itemOffset, and itemOffset is not
            /// advanced here, so item positions are decided before this visit rather than by it.
            /// </summary>
            public override void VisitRealStatusField(ConfigBinaryWriter.ConfigData.RealStatusField statusField)
            {
                try
                {
                    S_CFSTATUSFIELD statusStruct = new S_CFSTATUSFIELD();
                    int realStatusFieldSize = Marshal.SizeOf(statusStruct);

                    VisitVisualObject(ref statusStruct.VisualObject, statusField);

                    // origItemOffset is the absolute start of this item. After the write below, it
                    // is reassigned to the first byte past the structure, which is where the
                    // bitmap array goes.
                    int origItemOffset = itemOffset + statusField.Offset;
                    VisitVisualObject(ref statusStruct.VisualObject, statusField);

                    int count = statusField.bitmapIds.Count;

                    // Each bitmap id is resolved through configData to its ConfigBitmap, and that
                    // bitmap's Offset is stored without a base. cfImages points just past the
                    // structure. Example: itemOffset 0x4000, field Offset 0x40 and a 32-byte
                    // structure give cfImages 0x4060.
                    S_CFARRAY arrayStruct = new S_CFARRAY(count);
                    if (count > 0)
                    {
                        FillArrayObject(ref arrayStruct);
                        arrayStruct.TypeOfData = (ushort)S_CFOBJECTTYPE.CF_BITMAP;
                        for (int i = 0; i < count; i++)
                            arrayStruct.Element[i] = ((ConfigBinaryWriter.ConfigData.ConfigBitmap)Writer.configData.GetBitmap(statusField.bitmapIds[i])).Offset;
                        statusStruct.VisualObject.cfImages = origItemOffset + realStatusFieldSize;      // Offset to bitmaparray pointers, The items are stored after the structure

                    }
                    statusStruct.SubType = (UInt16)(statusField.StatusSubtype);
                    // Gid is written only for fields that have a group id; otherwise it keeps the
                    // structure default.
                    if (statusField.HasGID == true)
                        statusStruct.Gid = (UInt16)statusField.GID;
                    origItemOffset = WriteStructure(statusStruct, origItemOffset);	// Write the element itself
                    if (logFile != null)
                    {
                        int offset = statusField.Offset + itemOffset;
                        int fullLength = realStatusFieldSize;
                        logFile.Write("{0:X8}:{1,3}:", offset, fullLength);
                        for (int i = offset; i < offset + fullLength; i++)
                            logFile.Write("{0:X2} ", CFbuffer[i]);
                        logFile.WriteLine(":{0}:STATUSFIELD", statusField.XmlID);
                    }
                    // With no bitmaps, no array is written and cfImages keeps its default.
                    if (count > 0)
                    {
                        WriteStructure(arrayStruct, origItemOffset);
                    }
                    if (logFile != null)
                    {
                        int offset = origItemOffset;
                        int fullLength = GetStructureSize(arrayStruct);
                        logFile.Write("{0:X8}:{1,3}:", offset, fullLength);
                        for (int i = offset; i < offset + fullLength; i++)
                            logFile.Write("{0:X2} ", CFbuffer[i]);
                        logFile.WriteLine(":{0}:BITMAPARRAY", statusField.XmlID);
                    }
                }
                catch (Exception e)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}", e.Message, DebugSupport.Trace.Function(this));
                }
            }

            /// <summary>
            /// Writes a string header followed by its label bytes, a terminating zero and padding
            /// to a 4-byte boundary, once per CFstring. alreadyStored is set at the end of every
            /// path that does not throw, so repeat visits skip the write.
            /// </summary>
            public override void VisitString(ConfigBinaryWriter.ConfigData.CFstring cfString)
            {
                try
                {
                    if (!(cfString.alreadyStored))
                    {
                        ConfigBinaryWriter.S_CFSTRING stringStruct = new ConfigBinaryWriter.S_CFSTRING();
                        int structSize = Marshal.SizeOf(stringStruct);
                        // len counts the terminator. Length is stored before padding, so it holds
                        // the unpadded size. Example: 5 label bytes give len 6 and Length 6, with
                        // the data at stringOffset + structSize. Eight bytes are then reserved, so
                        // the next string starts 2 bytes after the terminator.
                        int len = cfString.LabelBytes.Length + 1;
                        int displayLen = len;                   //But aligned
                        cfString.Offset = stringOffset;
                        VisitObject(ref stringStruct.Object, cfString);
                        if (cfString.LabelBytes != null)
                        {
                            stringStruct.Length = (UInt16)displayLen;
                            stringStruct.cfData = stringOffset + structSize;
                        }
                        stringOffset = WriteStructure(stringStruct, stringOffset);
                        if (cfString.LabelBytes != null)
                        {
                            // After WriteStructure, stringOffset already points past the header,
                            // so the label bytes land exactly at the cfData position computed
                            // above.
                            for (int i = 0; i < cfString.LabelBytes.Length; i++)
                                CFbuffer[stringOffset + i] = cfString.LabelBytes[i];
                            CFbuffer[stringOffset + (len - 1)] = 0;     //Terminal 0
                            if (displayLen % 4 != 0)
                                displayLen = displayLen + (4 - (displayLen % 4));
                            stringOffset += displayLen;
                        }
                        // The log prints the header bytes in hex, the label bytes as characters,
                        // and then the terminator and padding in hex.
                        if (logFile != null)
                        {
                            int fullLength = stringOffset - cfString.Offset;
                            logFile.Write("{0:X8}:{1,3}:", cfString.Offset, fullLength);
                            for (int i = cfString.Offset; i < cfString.Offset + structSize; i++)
                                logFile.Write("{0:X2} ", CFbuffer[i]);
                            for (int i = cfString.Offset + structSize; i < cfString.Offset + structSize + cfString.LabelBytes.Length; i++)
                                logFile.Write("{0,2} ", char.ConvertFromUtf32(CFbuffer[i]));
                            for (int i = cfString.Offset + structSize + cfString.LabelBytes.Length; i < stringOffset; i++)
                                logFile.Write("{0:X2} ", CFbuffer[i]);
                            logFile.WriteLine(":{0}:STRING", cfString.XmlID);
                        }
                    }
                    cfString.alreadyStored = true;
                }
                catch (Exception e)
                {
                    // Unlike the other handlers, this message also includes the string's label,
                    // which identifies the string that failed.
                    throw new ConfigBinaryWriterException("{0}\nException in {2}() for string '{1}'", e.Message, cfString.GetLabel(), DebugSupport.Trace.Function(this));
                }
            }
            /// <summary>
            /// The system root writes nothing here; it only reports the function name through
            /// ShowInfo.
            /// </summary>
            public override void VisitSystemRoot(ConfigBinaryWriter.ConfigData.ConfigRoot root)
            {
                ShowInfo("{0}", DebugSupport.Trace.Function(this));
            }

            /// <summary>
            /// Test elements produce no output when storing.
            /// </summary>
            public override void VisitTestElement(ConfigBinaryWriter.ConfigData.TestElement soundElement)
            {

            }
            /// <summary>
            /// Writes the user root followed by up to five offset arrays in a fixed order:
            /// activities, extenders, fonts, devices and script libraries. Each array pointer is
            /// the root's start plus the root size plus the sizes of all earlier non-empty arrays.
            /// The arrays are then written in that same order, so the write blocks below must stay
            /// in the order of these sums.
            /// </summary>
            public override void VisitUserRoot(ConfigBinaryWriter.ConfigData.ConfigRoot cfRoot)
            {
                try
                {
                    S_CFUSERROOT userRootStruct = new S_CFUSERROOT();
                    int userRootSize = Marshal.SizeOf(userRootStruct);

                    cfRoot.Offset = cfRootOffset;
                    VisitRoot(ref userRootStruct.Root, cfRoot);
                    // Module offsets are relative, so moduleOffset is added to turn them into
                    // buffer positions. A missing home or system module leaves its pointer at the
                    // default.
                    if (cfRoot.CFhomeModule != null)
                        userRootStruct.cfHomeActivity = (int)(cfRoot.CFhomeModule.Offset + moduleOffset); //Offset of home-module
                    if (cfRoot.CFsystemModule != null)
                        userRootStruct.cfSystemActivity = (int)(cfRoot.CFsystemModule.Offset + moduleOffset); //Offset of system-module

                    userRootStruct.Root.Object.ExtensionCount |= 0x01;     // indicate that this obect has an extention (title and info fields)
                    userRootStruct.Root.Object.ExtensionCount |= 0x02;     // indicate that this obect has an extention (activities and extender)

                    //Get the list of used activities (none activites ar included)
                    List<Module> activityList = new List<Module>();
                    // Only modules returned by GetActivityList go into the array. An empty list
                    // gives no array, a size of 0 in the later sums, and cfActivities left at its
                    // default.
                    cfRoot.GetActivityList(activityList);
                    int activities = activityList.Count;
                    int activityElementsSize = 0;

                    S_CFARRAY activityArrayStruct = new S_CFARRAY(activities);
                    if (activities > 0)
                    {
                        activityElementsSize = GetStructureSize(activityArrayStruct);
                        FillArrayObject(ref activityArrayStruct);
                        activityArrayStruct.TypeOfData = (ushort)S_CFOBJECTTYPE.CF_MODULE;
                        for (int i = 0; i < activities; i++)
                            activityArrayStruct.Element[i] = activityList[i].Offset + moduleOffset;
                        userRootStruct.cfActivities = cfRootOffset + userRootSize; //Offset to the array containing the offsets to the module structures
                    }

                    //Get the list of used extenders
                    List<ConfigExtender> extenderList = new List<ConfigExtender>();
                    Writer.configData.GetUsedExtenders(ref extenderList);
                    int extenders = extenderList.Count;
                    int extenderElementsSize = 0;

                    S_CFARRAY extenderArrayStruct = new S_CFARRAY(extenders);
                    if (extenders > 0)
                    {
                        extenderElementsSize = GetStructureSize(extenderArrayStruct);
                        FillArrayObject(ref extenderArrayStruct);
                        extenderArrayStruct.TypeOfData = (ushort)S_CFOBJECTTYPE.CF_EXTENDER;
                        // Extender offsets are relative to extenderOffset, the same base
                        // VisitExtender adds when it picks each extender's write position.
                        for (int i = 0; i < extenders; i++)
                            extenderArrayStruct.Element[i] = extenderList[i].Offset + extenderOffset;
                        userRootStruct.cfExtenders = cfRootOffset + userRootSize + activityElementsSize; //Offset to the array containing the offsets to the extender structures
                    }

                    //Get the list of used fonts
                    List<FontFileElement> fontList = new List<FontFileElement>();
                    Writer.configData.GetAllFontElements(ref fontList);
                    int fonts = fontList.Count;
                    int fontElementsSize = 0;

                    S_CFARRAY fontArrayStruct = new S_CFARRAY(fonts);
                    if (fonts > 0)
                    {
                        fontElementsSize = GetStructureSize(fontArrayStruct);
                        FillArrayObject(ref fontArrayStruct);
                        fontArrayStruct.TypeOfData = (ushort)S_CFOBJECTTYPE.CF_FONT;
                        // Font offsets are stored without a base, so they must already be absolute
                        // positions in the buffer.
                        for (int i = 0; i < fonts; i++)
                            fontArrayStruct.Element[i] = fontList[i].Offset;
                        // Example: a root at 0x100 of 80 bytes, three activities in a 20-byte
                        // array and no extenders. extenderElementsSize stays 0, so cfFonts = 0x100
                        // + 80 + 20 + 0 = 0x164.
                        userRootStruct.cfFonts = cfRootOffset + userRootSize + activityElementsSize + extenderElementsSize; //Offset to the array containing the offsets to the font structures
                    }

                    //Get the list of used devices
                    List<ConfigDevice> deviceList = new List<ConfigDevice>();
                    Writer.configData.GetAllDevices(ref deviceList); ;
                    int devices = deviceList.Count;
                    int deviceElementsSize = 0;

                    S_CFARRAY deviceArrayStruct = new S_CFARRAY(devices);
                    if (devices > 0)
                    {
                        deviceElementsSize = GetStructureSize(deviceArrayStruct);
                        FillArrayObject(ref deviceArrayStruct);
                        deviceArrayStruct.TypeOfData = (ushort)S_CFOBJECTTYPE.CF_DEVICE;
                        for (int i = 0; i < devices; i++)
                            deviceArrayStruct.Element[i] = deviceList[i].Offset + deviceOffset;
                        userRootStruct.cfDevices = cfRootOffset + userRootSize + activityElementsSize + extenderElementsSize + fontElementsSize; // Offset to the array containing the offsets
                    }

                    //Get the list of script libraries
                    List<ScriptFileElement> scriptLibraryList = new List<ScriptFileElement>();
                    Writer.configData.GetAllScriptLibraries(ref scriptLibraryList);                    
                    S_CFARRAY scriptLibraryArrayStruct = new S_CFARRAY(scriptLibraryList.Count);
                    int scriptLibraryCount = scriptLibraryList.Count;

                    if (scriptLibraryCount > 0)
                    {
                        int scriptLibraryElementsSize = GetStructureSize(scriptLibraryArrayStruct);
                        FillArrayObject(ref scriptLibraryArrayStruct);
                        scriptLibraryArrayStruct.TypeOfData = (ushort)S_CFOBJECTTYPE.CF_FONT;
                        for (int i = 0; i < scriptLibraryCount; i++)
                            scriptLibraryArrayStruct.Element[i] = scriptLibraryList[i].Offset;
                        // Script libraries come last, so their pointer adds all four earlier array
                        // sizes. Their own size is kept local because nothing is placed after
                        // them.
                        userRootStruct.cfScriptLibraries = cfRootOffset + userRootSize + activityElementsSize + extenderElementsSize + fontElementsSize + deviceElementsSize; //Offset to the array containing the offsets to the script library structures
                    }
                    // Assign pointer to System.Settings element

                    if (cfRoot.CFsettings == null)
                    {
                        userRootStruct.cfSettings = 0;
                    }
                    else
                    {
                        // The settings pointer copies CFsettings.Offset without a base, which is
                        // the position VisitSettings last assigned from settingsOffset.
                        userRootStruct.cfSettings = (Int32)cfRoot.CFsettings.Offset;
                    }

                    // The root is written first and the cursor moves past it. Each following write
                    // starts where the previous one ended, which is exactly the position the
                    // pointer sums above assumed.
                    cfRootOffset = WriteStructure(userRootStruct, cfRootOffset);     //Write the user-root struct
                    if (logFile != null)
                    {
                        int size = GetStructureSize(userRootStruct);
                        logFile.Write("{0:X8}:{1,3}:", cfRoot.Offset, size);
                        for (int i = cfRoot.Offset; i < cfRootOffset; i++)
                            logFile.Write("{0:X2} ", CFbuffer[i]);
                        int arrayCount = 0;           //If array was written, then "arrayCount" should be moved to the end of the array
                        logFile.WriteLine(":{0}:USERROOT", arrayCount);
                    }
                    if (activities > 0)      //Write the array of activity (module) offsets
                    {
                        cfRootOffset = WriteStructure(activityArrayStruct, cfRootOffset);
                        if (logFile != null)
                        {
                            int size = GetStructureSize(activityArrayStruct);
                            int offset = cfRoot.Offset + GetStructureSize(userRootStruct);
                            logFile.Write("{0:X8}:{1,3}:", offset, size);
                            for (int i = offset; i < offset + size; i++)
                                logFile.Write("{0:X2} ", CFbuffer[i]);
                            int arrayCount = 0;           //If array was written, then "arrayCount" should be moved to the end of the array
                            logFile.WriteLine(":{0}:USERROOTACTARRAY", arrayCount);
                        }
                    }
                    if (extenders > 0)      //Write the array of extender offsets
                    {
                        cfRootOffset = WriteStructure(extenderArrayStruct, cfRootOffset);
                        if (logFile != null)
                        {
                            int size = extenderElementsSize;
                            // The log offsets are recomputed the same way as the pointers, adding
                            // only the sizes of arrays that were not empty.
                            int offset = cfRoot.Offset + userRootSize;
                            if (activities > 0)
                                offset += GetStructureSize(activityArrayStruct);
                            logFile.Write("{0:X8}:{1,3}:", offset, size);
                            for (int i = offset; i < offset + size; i++)
                                logFile.Write("{0:X2} ", CFbuffer[i]);
                            logFile.WriteLine(":USERROOTEXTARRAY");
                        }
                    }
                    if (fonts > 0)      //Write the array of font offsets
                    {
                        cfRootOffset = WriteStructure(fontArrayStruct, cfRootOffset);
                        if (logFile != null)
                        {
                            int size = fontElementsSize;
                            int offset = cfRoot.Offset + userRootSize;
                            if (activities > 0)
                                offset += GetStructureSize(activityArrayStruct);
                            if (extenders > 0)
                                offset += GetStructureSize(extenderArrayStruct);
                            logFile.Write("{0:X8}:{1,3}:", offset, size);
                            for (int i = offset; i < offset + size; i++)
                                logFile.Write("{0:X2} ", CFbuffer[i]);
                            logFile.WriteLine(":USERROOTFONTARRAY");
                        }
                    }

                    if (devices > 0)                    //Write the array of device offsets
                    {
                        cfRootOffset = WriteStructure(deviceArrayStruct, cfRootOffset);
                        if (logFile != null)
                        {
                            int size = deviceElementsSize;
                            int offset = cfRoot.Offset + userRootSize;
                            if (activities > 0)
                                offset += GetStructureSize(activityArrayStruct);
                            if (extenders > 0)
                                offset += GetStructureSize(extenderArrayStruct);
                            if (fonts > 0)
                                offset += GetStructureSize(fontArrayStruct);
                            logFile.Write("{0:X8}:{1,3}:", offset, size);
                            for (int i = offset; i < offset + size; i++)
                                logFile.Write("{0:X2} ", CFbuffer[i]);
                            logFile.WriteLine(":USERROOTDEVICEARRAY");
                        }
                    }
                    // The script library array is written without a log entry, unlike the other
                    // arrays.
                    if (scriptLibraryCount > 0)                    //Write the array of scriptLibrary offsets
                    {
                        cfRootOffset = WriteStructure(scriptLibraryArrayStruct, cfRootOffset);
                    }
                }
                catch (Exception e)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}()", e.Message, DebugSupport.Trace.Function(this));
                }
            }
            /// <summary>
            /// Writes the WiFi tuning structure once, at the settings cursor, so it sits in the
            /// same region as the settings structure. AlreadyStored prevents a second copy when the
            /// tuning object is reached more than once.
            /// </summary>
            public override void VisitWifiTuning(ConfigBinaryWriter.ConfigData.CFwifiTuning cfWifiTuning)
            {
                try
                {
                    if (!cfWifiTuning.AlreadyStored)
                    {
                        S_CFWIFITUNING wifiTuningStruct = new S_CFWIFITUNING();

                        cfWifiTuning.Offset = settingsOffset;
                        VisitObject(ref wifiTuningStruct.Object, cfWifiTuning);

                        // interfaceIndex, scanTime and region are fixed values and are not taken
                        // from the configuration.
                        wifiTuningStruct.interfaceIndex = 0;
                        wifiTuningStruct.wifiBitmask = cfWifiTuning.wifiBitmask;       //WiFi Bitmask
                        wifiTuningStruct.scanTime = 100;                     //100 ms

                        // Only the first roaming-channel value is taken. A zero is replaced by
                        // 0x3FFF, and the value is shifted left one bit before it is stored.
                        // Example: 0 becomes 0x3FFF and is stored as 0x7FFE; 0x5 is stored as 0xA.
                        int[] ch = new int[1];
                        cfWifiTuning.roamingChannels.CopyTo(ch, 0);
                        if (ch[0] == 0)          //Roaming channels
                            ch[0] = 0x3FFF;
                        UInt32 channelList = (UInt32)(ch[0] << 1);
                        wifiTuningStruct.channelMask = channelList;

                        wifiTuningStruct.rescanInterval = cfWifiTuning.rescanInterval;
                        wifiTuningStruct.bssid = cfWifiTuning.bssid;
                        wifiTuningStruct.roamingMode = (byte)cfWifiTuning.roamingMode;
                        wifiTuningStruct.region = 0;

                        settingsOffset = WriteStructure(wifiTuningStruct, settingsOffset);
                        if (logFile != null)
                        {
                            int size = GetStructureSize(wifiTuningStruct);
                            logFile.Write("{0:X8}:{1,3}:", cfWifiTuning.Offset, size);
                            for (int i = cfWifiTuning.Offset; i < settingsOffset; i++)
                                logFile.Write("{0:X2} ", CFbuffer[i]);
                            int arrayCount = 0;           //If array was written, then "arrayCount" should be moved to the end of the array
                            logFile.WriteLine(":{0}:WIFITUNING", arrayCount);
                        }
                        cfWifiTuning.AlreadyStored = true;
                    }
                }
                catch (Exception e)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}", e.Message, DebugSupport.Trace.Function(this));
                }
            }
            /// <summary>
            /// Writes an extender structure and its port offset array, once per extender. The
            /// position is configExtender.Offset plus extenderOffset, the same sum VisitUserRoot
            /// uses when listing extenders. extenderOffset itself is not advanced here.
            /// </summary>
            public override void VisitExtender(ConfigBinaryWriter.ConfigData.ConfigExtender configExtender)
            {
                try
                {
                    if (!configExtender.AlreadyStored)
                    {
                        ConfigBinaryWriter.S_CFEXTENDER extenderStruct = new ConfigBinaryWriter.S_CFEXTENDER();
                        extenderStruct.CreateObject();
                        int structSize = GetStructureSize(extenderStruct);

                        int origExtenderOffset = configExtender.Offset + extenderOffset;
                        // VisitLabelledObject fills the label first. When an identifier string
                        // exists, its offset then replaces cfLabel, so the identifier takes
                        // precedence.
                        VisitLabelledObject(ref extenderStruct.LabelledObject, configExtender);
                        if (configExtender.CFextenderIdentifierString != null)
                            extenderStruct.LabelledObject.cfLabel = (Int32)(configExtender.CFextenderIdentifierString.Offset);
                        if (configExtender.IPaddress != null)
                        {
                            // Each character of the IP address text is cast to one byte, so the
                            // text must fit within IpAddress.
                            char[] ipChars = configExtender.IPaddress.ToCharArray();
                            for (int i = 0; i < ipChars.Length; i++)
                                extenderStruct.IpAddress[i] = (Byte) ipChars[i];
                        }

                        int ports = configExtender.Ports.Count;
                        S_CFARRAY arrayStruct = new S_CFARRAY(ports);
                        int arrayStructSize = GetStructureSize(arrayStruct);
                        if (ports > 0)
                        {
                            FillArrayObject(ref arrayStruct);
                            arrayStruct.TypeOfData = (ushort)S_CFOBJECTTYPE.CF_PORT;
                            for (int i = 0; i < ports; i++)
                                arrayStruct.Element[i] = configExtender.Ports[i].Offset;
                            // The ports array is placed directly after the extender structure.
                            // Example: an extender at 0x3000 of 48 bytes gives cfPorts 0x3030.
                            extenderStruct.cfPorts = origExtenderOffset + structSize; //The ports-array is included after all structures.
                        }

                        // Only EXTENDER_TYPE_BASIC maps to EX_NEXUS; every other type is written
                        // as EX_ONYX.
                        if (configExtender.ExtenderType == enumExtenderType.EXTENDER_TYPE_BASIC)
                            extenderStruct.SubType = (byte)S_EXTENDFLAGS.EX_NEXUS;
                        else
                            extenderStruct.SubType = (byte)S_EXTENDFLAGS.EX_ONYX;


                        origExtenderOffset = WriteStructure(extenderStruct, origExtenderOffset);
                        if (logFile != null)
                        {
                            int offset = configExtender.Offset + extenderOffset;
                            int fullLength = structSize;
                            logFile.Write("{0:X8}:{1,3}:", offset, fullLength);
                            for (int i = offset; i < offset + fullLength; i++)
                                logFile.Write("{0:X2} ", CFbuffer[i]);
                            logFile.WriteLine(":{0}:EXTENDER", configExtender.XmlID);
                        }
                        // The array goes at the position returned by the structure write, right
                        // after the extender, which matches cfPorts.
                        WriteStructure(arrayStruct, origExtenderOffset);
                        if (logFile != null)
                        {
                            int offset = origExtenderOffset;
                            int fullLength = arrayStructSize;
                            logFile.Write("{0:X8}:{1,3}:", offset, fullLength);
                            for (int i = offset; i < offset + fullLength; i++)
                                logFile.Write("{0:X2} ", CFbuffer[i]);
                            logFile.WriteLine(":EXTENDERPORTARRAY");
                        }
                        configExtender.AlreadyStored = true;
                    }
                }
                catch (Exception e)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}", e.Message, DebugSupport.Trace.Function(this));
                }
            }
            /// <summary>
            /// The buffer is allocated once, with the total size worked out before the visits.
            /// Every offset that any visit writes to must lie inside it.
            /// </summary>
            public StoreVisitor(ConfigBinaryWriter writer, int totalCFsize)
                : base(writer)
            {
                CFbuffer = new Byte[totalCFsize];  //A array with the size of the binary file
            }
        }

    }
}
