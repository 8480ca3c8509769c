/*
 * Writes modules, hard keys, jump and key-alias actions, IR codes, embedded files and IP settings
 * into the shared CFbuffer as fixed-layout interop structures. Each visit fills a structure from
 * the configuration model and places it with WriteStructure. Running cursors (fontOffset,
 * actionOffset, settingsOffset) mark where appended data goes, and each visit moves its cursor
 * past what it wrote. Fixed bases (itemOffset, moduleOffset, pageOffset, deviceOffset,
 * extenderOffset) are added to an element's relative Offset to get its absolute position.
 * Cross-references are stored as absolute buffer offsets, so every referenced element must already
 * have its Offset assigned. Variable-length data goes directly after its owning structure and is
 * padded to four bytes, and when logFile is set each written range is dumped as hex with a tag.
 */
#define USE_MODSPEED
#define MOVE_FONTS_LAST
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Schema;
using System.Runtime.InteropServices;
using System.Text;
using DebugSupport;

namespace Zentevik.Pronto.Editor.BinaryTranslate
{
    /// <summary>
    /// C# implementation of the binary writer component.
    /// </summary>
    public partial class ConfigBinaryWriter
    {
        public partial class StoreVisitor : Visitor
        {
            /// <summary>
            /// Writes a file element only once: its S_CFFILE header goes at the current fontOffset
            /// and the raw file bytes follow right after it. fontOffset then moves past both. The
            /// AllreadyStored flag makes later visits of the same element do nothing, so the Offset
            /// other structures point at stays the one assigned on the first visit.
            /// </summary>
            public override void VisitFileElement(ConfigData.FileElement fileElement)
            {
                try
                {
                    if (!fileElement.AllreadyStored)
                    {
                        S_CFFILE s_cfFile = new S_CFFILE();
                        // The Offset is recorded before anything is written so other structures
                        // can refer to this header. It is an absolute buffer position with no base
                        // added, unlike hard keys and modules, which store positions relative to
                        // their area.
                        fileElement.Offset = fontOffset;
                        VisitObject(ref s_cfFile.Object, fileElement);
                        // Bit 0 is set even when the raw file turns out to be missing. In that
                        // case cfData is written as 0 while the extension bit still claims raw
                        // data.
                        s_cfFile.Object.ExtensionCount |= 1;     // raw data is active.
                        // The raw data sits immediately after the header. For example, with
                        // fontOffset 0x100 and a 0x18-byte header, the data starts at 0x118.
                        int dataOffset = fontOffset + Marshal.SizeOf(s_cfFile);
                        // WriteRawFile returns false only when the file path does not exist. The
                        // header is still written in that case, and Size bytes are still reserved
                        // below.
                        if (WriteRawFile(dataOffset, fileElement))
                        {
                            s_cfFile.cfData = dataOffset;
                        }
                        else
                        {
                            s_cfFile.cfData = 0;
                        }
                        // A negative FilenameId means there is no name label, so cfFilename keeps
                        // its default value.
                        if (fileElement.FilenameId >= 0)
                        {
                            s_cfFile.cfFilename = Writer.configData.GetLabel(fileElement.FilenameId).Offset;
                        }
                        s_cfFile.Size = (uint)fileElement.Size;
                        s_cfFile.cfFileType = (ushort)fileElement.type;

                        // The returned offset is used as the end of the header, so fontOffset now
                        // equals dataOffset. The padded data length is added on top of it below.
                        fontOffset = WriteStructure(s_cfFile, fontOffset);
                        int size = fileElement.Size;
                        // Worked example: Size 10 gives 10 % 4 = 2, so the size becomes 10 + 2 =
                        // 12. Size 8 is left unchanged. This must match the padding WriteRawFile
                        // copies, or the next file would overlap or leave a gap.
                        if (size % 4 > 0)  // Font data has to be aligned to four bytes.
                        {
                            size = size + (4 - size % 4);
                        }
                        fontOffset += size;

                        // Only the header bytes are dumped here. The raw contents are logged
                        // separately by WriteRawFile under the FONTDATA tag.
                        if (logFile != null)
                        {
                            int start = fileElement.Offset;
                            int length = Marshal.SizeOf(s_cfFile);

                            logFile.Write("{0:X8}:{1,3}:", start, length);
                            for (int i = start; i < start + length; i++)
                            {
                                logFile.Write("{0:X2} ", CFbuffer[i]);
                            }
                            logFile.WriteLine(":{0}:FILEDATA", fileElement.XmlID);
                        }
                        // The flag is set only after the whole write succeeded. If an exception is
                        // thrown, it stays false and a later visit tries again.
                        fileElement.AllreadyStored = true;
                    }
                }
                catch (Exception ex)
                {
                    // Failures from WriteRawFile arrive here already wrapped, so their message is
                    // wrapped a second time and names both functions.
                    throw new ConfigBinaryWriterException("{0}\nException in {1}", ex.Message, Trace.Function(this));
                }
            }

            /// <summary>
            /// Copies the file's contents into CFbuffer at rawDataOffset, padded with zero bytes to
            /// a multiple of four. Returns false without touching the buffer when the file is
            /// absent, and true after a copy.
            /// </summary>
            private bool WriteRawFile(int rawDataOffset, ConfigData.FileElement file)
            {
                try
                {
                    if (!File.Exists(file.FilePath))
                    {
                        return false;
                    }
                    // The length comes from the model's Size, not from the file on disk. The read
                    // asks for exactly Size bytes, and the rest of the array is padding.
                    int rawLength = file.Size;
                    if (rawLength % 4 > 0)
                    {
                        rawLength = rawLength + (4 - rawLength % 4);
                    }
                    // A new byte array is zero-filled, so the padding bytes copied into the buffer
                    // are zeros.
                    byte[] rawData = new byte[rawLength];
                    using (FileStream rawFile = File.OpenRead(file.FilePath))
                    {
                        rawFile.Read(rawData, 0, file.Size);
                    }
                    // The whole padded array is copied, so CFbuffer needs room for rawLength bytes
                    // from rawDataOffset onward; CopyTo throws if it does not have it.
                    rawData.CopyTo(CFbuffer, rawDataOffset);

                    if (logFile != null)
                    {
                        int start = rawDataOffset;
                        int length = rawLength;

                        logFile.Write("{0:X8}:{1,3}:", start, length);
                        for (int i = start; i < start + length; i++)
                        {
                            logFile.Write("{0:X2} ", CFbuffer[i]);
                        }
                        logFile.WriteLine(":{0}:FONTDATA", file.XmlID);
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}", ex.Message, Trace.Function(this));
                }
            }
            /// <summary>
            /// Writes a hard key at itemOffset plus the key's relative Offset. This matches the
            /// element VisitModule stores in its key array. There is no stored flag and no cursor
            /// is moved, so a repeated visit simply rewrites the same bytes.
            /// </summary>
            public override void VisitHardKey(ConfigData.HardKey hardKey)
            {
                try
                {

                    S_CFHARDKEY s_cfHardKey = new S_CFHARDKEY();

                    int offset = itemOffset + hardKey.Offset;
                    // FillHardKey resets ExtensionCount to 0, so the bit set below is the only
                    // extension bit in the written key.
                    FillHardKey(ref s_cfHardKey, hardKey);
                    // The script reference is filled only when scripting is active and the id is
                    // valid. Otherwise cfScript keeps its default, while extension bit 0 is still
                    // set below.
                    if (hardKey.IsProntoScriptActive && hardKey.ProntoScriptId >= 0)
                    {
                        s_cfHardKey.cfScript = Writer.configData.GetScriptObject(hardKey.ProntoScriptId).Offset;
                    }

                    s_cfHardKey.Object.ExtensionCount |= 1;
                    // The return value is not needed because the key's position is fixed by its
                    // own Offset rather than by a running cursor.
                    WriteStructure(s_cfHardKey, offset);
                    if (logFile != null)
                    {
                        int length = GetStructureSize(s_cfHardKey);

                        logFile.Write("{0:X8}:{1,3}:", offset, length);
                        for (int i = offset; i < offset + length; i++)
                        {
                            logFile.Write("{0:X2} ", CFbuffer[i]);
                        }
                        logFile.WriteLine(":{0}:HARDKEY", hardKey.XmlID);
                    }
                }
                catch (Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}", ex.Message, Trace.Function(this));
                }
            }

            /// <summary>
            /// Fills the fields shared by the key layout. KeyID is cast to a byte and GID to a
            /// ushort, so only the low 8 and 16 bits survive. Without an action list, cfActionList
            /// stays at its default.
            /// </summary>
            private void FillHardKey(ref S_CFHARDKEY s_cfHardKey, ConfigData.HardKey hardKey)
            {
                VisitObject(ref s_cfHardKey.Object, hardKey);
                s_cfHardKey.Object.ExtensionCount = 0;
                s_cfHardKey.KeyID = (byte)hardKey.KeyID;
                s_cfHardKey.unAlloc = 0;
                if (hardKey.actionList != null)
                {
                    s_cfHardKey.cfActionList = hardKey.actionList.Offset;
                }
                s_cfHardKey.Gid = (ushort)hardKey.GID;
            }
            /// <summary>
            /// Does the same filling for the layout without a script field. The two overloads carry
            /// identical steps, so a field added to one must be added to the other.
            /// </summary>
            private void FillHardKey(ref S_CFHARDKEY_WITHOUTSCRIPT s_cfHardKey, ConfigData.HardKey hardKey)
            {
                VisitObject(ref s_cfHardKey.Object, hardKey);
                s_cfHardKey.Object.ExtensionCount = 0;
                s_cfHardKey.KeyID = (byte)hardKey.KeyID;
                s_cfHardKey.unAlloc = 0;
                if (hardKey.actionList != null)
                {
                    s_cfHardKey.cfActionList = hardKey.actionList.Offset;
                }
                s_cfHardKey.Gid = (ushort)hardKey.GID;
            }

            /// <summary>
            /// Writes the IP configuration extension once at settingsOffset and advances
            /// settingsOffset past it. AlreadyStored keeps later visits from appending a second
            /// copy.
            /// </summary>
            public override void VisitIPconfig(ConfigData.CFipConfig cfIPconfig)
            {
                try
                {
                    if (!cfIPconfig.AlreadyStored)
                    {
                        S_CFIP_CONF_EXT s_cfIP_CONF_EXT = new S_CFIP_CONF_EXT();
                        s_cfIP_CONF_EXT.CreateObject();
                        cfIPconfig.Offset = settingsOffset;
                        VisitObject(ref s_cfIP_CONF_EXT.Object, cfIPconfig);
                        VisitObject(ref s_cfIP_CONF_EXT.Object, cfIPconfig);
                        // For a fixed IP, dhcp is 0 and the address, gateway, netmask and DNS
                        // strings are copied into the structure's byte arrays. For any other
                        // configuration type, dhcp is 1 and those arrays are left as created.
                        if (cfIPconfig.IPConfigurationType == IPConfiguration.FixedIP)
                        {
                            s_cfIP_CONF_EXT.dhcp = 0;
                            CopyStringToByteArray(s_cfIP_CONF_EXT.address, cfIPconfig.FixedIP);
                            CopyStringToByteArray(s_cfIP_CONF_EXT.gateway, cfIPconfig.GateWay);
                            CopyStringToByteArray(s_cfIP_CONF_EXT.netmask, cfIPconfig.NetMask);
                            CopyStringToByteArray(s_cfIP_CONF_EXT.dns, cfIPconfig.FixedIPDNS);
                        }
                        else
                        {
                            s_cfIP_CONF_EXT.dhcp = 1;
                        }
                        // WriteStructure's return value becomes the new cursor, so the next
                        // settings structure is appended right after this one.
                        settingsOffset = WriteStructure(s_cfIP_CONF_EXT, settingsOffset);
                        if (logFile != null)
                        {
                            int length = GetStructureSize(s_cfIP_CONF_EXT);

                            logFile.Write("{0:X8}:{1,3}:", cfIPconfig.Offset, length);
                            // The dump runs from the recorded start to the advanced
                            // settingsOffset, which is exactly the bytes just written.
                            for (int i = cfIPconfig.Offset; i < settingsOffset; i++)
                            {
                                logFile.Write("{0:X2} ", CFbuffer[i]);
                            }
                            int Id = 0;
                            logFile.WriteLine(":{0}:IPCONFIGEXT", Id);
                        }
                        cfIPconfig.AlreadyStored = true;
                    }
                }
                catch (Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}", ex.Message, Trace.Function(this));
                }
            }

            /// <summary>
            /// Writes an IR code once: the S_CFIRCODE header at actionOffset, then the code bytes
            /// directly after it. actionOffset then moves past the data, padded to four bytes.
            /// alreadyStored keeps shared codes from being appended twice.
            /// </summary>
            public override void VisitIRcode(ConfigData.ConfigIRcode configIRcode)
            {
                try
                {
                    if (!configIRcode.alreadyStored)
                    {
                        S_CFIRCODE s_cfIRcode = new S_CFIRCODE();
                        configIRcode.Offset = actionOffset;
                        // Only an IR code with no extender of its own (ExtenderId -1) that is not
                        // cloned may inherit the parent's extender setting. In every other case
                        // false is passed.
                        if (configIRcode.ExtenderId == -1 && !configIRcode.IsCloned)
                        {
                            FillFunction(ref s_cfIRcode.Function, configIRcode, configIRcode.UseParentExtender);
                        }
                        else
                        {
                            FillFunction(ref s_cfIRcode.Function, configIRcode, false);
                        }
                        s_cfIRcode.Function.Action.ExtensionCount |= 1;     // Name is active, must be last extension!
                        if (configIRcode.NameId >= 0)
                        {
                            s_cfIRcode.Function.Name = Writer.configData.GetLabel(configIRcode.NameId).Offset;
                        }
                        // Worked examples: Duration 500 is stored as 500. Duration 0 with
                        // WhilePressed is stored as 0. Duration 0 without WhilePressed and with
                        // NumberOfRepeats 3 is stored as 3. The ushort cast keeps only the low 16
                        // bits of larger values.
                        if (configIRcode.Duration > 0)
                        {
                            s_cfIRcode.Duration = (ushort)configIRcode.Duration;
                        }
                        else if (configIRcode.WhilePressed)
                        {
                            s_cfIRcode.Duration = 0;
                        }
                        else
                        {
                            s_cfIRcode.Duration = (ushort)configIRcode.NumberOfRepeats;
                        }

                        // Size is the unpadded code length. Padding affects only how far
                        // actionOffset advances.
                        s_cfIRcode.Size = (ushort)configIRcode.IRcode.Length;
                        s_cfIRcode.IrType = (byte)configIRcode.IRcodeType;
                        // cfData points immediately past the header, which is where the code bytes
                        // are copied below once actionOffset has moved there.
                        s_cfIRcode.cfData = actionOffset + Marshal.SizeOf(s_cfIRcode);
                        // The device pointer is absolute: the deviceOffset base plus the device's
                        // relative Offset.
                        s_cfIRcode.cfDevice = deviceOffset + Writer.configData.GetDevice(configIRcode.DeviceId).Offset;

                        // After this call actionOffset is the end of the header, which equals
                        // cfData, so the copy below lands where cfData points.
                        actionOffset = WriteStructure(s_cfIRcode, actionOffset);

                        if (logFile != null)
                        {
                            int start = configIRcode.Offset;
                            int length = Marshal.SizeOf(s_cfIRcode);

                            logFile.Write("{0:X8}:{1,3}:", start, length);
                            for (int i = start; i < start + length; i++)
                            {
                                logFile.Write("{0:X2} ", CFbuffer[i]);
                            }
                            logFile.WriteLine(":{0}:IRCODE", configIRcode.XmlID);
                        }

                        // The copy must happen before actionOffset is advanced past the data,
                        // because it uses actionOffset as its destination.
                        configIRcode.IRcode.CopyTo(CFbuffer, actionOffset);

                        if (logFile != null)
                        {
                            int start = configIRcode.Offset + Marshal.SizeOf(s_cfIRcode);
                            int length = configIRcode.IRcode.Length;

                            logFile.Write("{0:X8}:{1,3}:", start, length);
                            for (int i = start; i < start + length; i++)
                            {
                                logFile.Write("{0:X2} ", CFbuffer[i]);
                            }
                            logFile.WriteLine(":{0}:IRCODEDATA", configIRcode.XmlID);
                        }
                        // Worked example: a 6-byte code gives 6 % 4 = 2, so 2 bytes are added and
                        // actionOffset advances by 8. This method does not write the padding
                        // bytes.
                        int skip = configIRcode.IRcode.Length;
                        if (skip % 4 != 0)
                        {
                            skip = skip + (4 - skip % 4);
                        }
                        actionOffset += skip;

                        configIRcode.alreadyStored = true;
                    }
                }
                catch (Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}, ID = {2}", ex.Message, Trace.Function(this), configIRcode.XmlID);
                }
            }

            /// <summary>
            /// Writes a jump action at actionOffset and advances actionOffset. There is no stored
            /// flag, so each visit appends a fresh copy and reassigns jump.Offset to it.
            /// </summary>
            public override void VisitJump(ConfigData.ConfigJump jump)
            {
                try
                {
                    S_CFJUMPALIAS s_cfJumpAlias = new S_CFJUMPALIAS();
                    jump.Offset = actionOffset;
                    VisitObject(ref s_cfJumpAlias.Action, jump);
                    // Targets are filled only when an overlay is set or the module exists.
                    // Otherwise only the action object from VisitObject is written, with the
                    // target fields, overlay, transition and extension bit left at their defaults.
                    if (jump.Overlay != 0 || Writer.configData.ModuleExists(jump.ModuleRef))    // Scrap jumps to deleted modules.
                    {
                        ConfigData.Module module = null;
                        // With an overlay but a negative ModuleRef, cfActivity stays at its
                        // default. A negative PageRef likewise leaves cfPage at its default.
                        if (jump.ModuleRef >= 0)
                        {
                            module = Writer.configData.GetModule(jump.ModuleRef);
                            // Module and page Offsets are relative to their areas, so moduleOffset
                            // and pageOffset are added to make absolute pointers.
                            s_cfJumpAlias.cfActivity = module.Offset + moduleOffset;
                        }
                        ConfigData.Page srcPage = null;
                        if (jump.PageRef >= 0)
                        {
                            srcPage = Writer.configData.GetPage(jump.PageRef);
                            s_cfJumpAlias.cfPage = srcPage.Offset + pageOffset;
                        }
                        // Overlay and Transition are cast to bytes, so only their low 8 bits are
                        // kept.
                        s_cfJumpAlias.overlay = (byte)jump.Overlay;
                        s_cfJumpAlias.transition = (byte)jump.Transition;
                        s_cfJumpAlias.Action.ExtensionCount |= 1;

                    }
                    actionOffset = WriteStructure(s_cfJumpAlias, actionOffset);
                    if (logFile != null)
                    {
                        int length = Marshal.SizeOf(s_cfJumpAlias);
                        int start = jump.Offset;

                        logFile.Write("{0:X8}:{1,3}:", start, length);
                        for (int i = start; i < start + length; i++)
                        {
                            logFile.Write("{0:X2} ", CFbuffer[i]);
                        }
                        logFile.WriteLine(":{0}:JUMP", jump.XmlID);
                    }
                }
                catch (Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}, xmlID = {2}", ex.Message, Trace.Function(this), jump.XmlID);
                }
            }
            /// <summary>
            /// Writes a key alias action at actionOffset in the same way as a jump and advances
            /// actionOffset. There is no stored flag, so repeated visits append repeated copies.
            /// </summary>
            public override void VisitKeyAlias(ConfigData.ConfigKeyAlias keyAlias)
            {
                try
                {
                    S_CFKEYALIAS s_cfKeyAlias = new S_CFKEYALIAS();
                    keyAlias.Offset = actionOffset;
                    VisitObject(ref s_cfKeyAlias.Action, keyAlias);
                    // Unlike jumps, there is no overlay exception: when the module check fails,
                    // KeyId and Behaviour stay at their defaults as well as the activity pointer.
                    if (Writer.configData.ModuleExists(keyAlias.ModuleRef))    // Scrap jumps to deleted modules.
                    {
                        ConfigData.Module module = null;
                        if (keyAlias.ModuleRef >= 0)
                        {
                            module = Writer.configData.GetModule(keyAlias.ModuleRef);
                            // The activity pointer is absolute, made from the moduleOffset base
                            // plus the module's relative Offset.
                            s_cfKeyAlias.cfActivity = module.Offset + moduleOffset;
                        }
                        s_cfKeyAlias.KeyId = keyAlias.KeyId;
                        s_cfKeyAlias.Behaviour = keyAlias.Behaviour;
                    }
                    actionOffset = WriteStructure(s_cfKeyAlias, actionOffset);
                    if (logFile != null)
                    {
                        int length = Marshal.SizeOf(s_cfKeyAlias);
                        int start = keyAlias.Offset;

                        logFile.Write("{0:X8}:{1,3}:", start, length);
                        for (int i = start; i < start + length; i++)
                        {
                            logFile.Write("{0:X2} ", CFbuffer[i]);
                        }
                        logFile.WriteLine(":{0}:JUMP", keyAlias.XmlID);
                    }
                }
                catch (Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}", ex.Message, Trace.Function(this));
                }
            }
            /// <summary>
            /// Converts the module's pixel size into units of eight and stores one byte of each.
            /// Integer division drops the remainder. Worked example: width 244 gives 244 / 8 = 30,
            /// and GetBytes yields 30,0,0,0 on a little-endian machine, so 30 is stored.
            /// </summary>
            private void SetWidthAndHeight(ref byte act_width, ref byte act_height, ConfigData.Module module)
            {
                byte[] tmpWidth = BitConverter.GetBytes(module.width / 8);
                byte[] tmpHeight = BitConverter.GetBytes(module.height / 8);

                // GetBytes follows machine byte order, so the low-order byte is first on
                // little-endian machines and last on big-endian ones. Only values up to 255
                // survive intact.
                if (BitConverter.IsLittleEndian)
                {
                    act_width = tmpWidth[0];
                    act_height = tmpHeight[0];
                }
                else
                {
                    act_width = tmpWidth[tmpWidth.Length - 1];
                    act_height = tmpHeight[tmpWidth.Length - 1];
                }
            }

            /// <summary>
            /// Dispatches on activity type. Normal and macro activities are written here, Lutron
            /// modules go to FillAndWriteLutron, and the three CE-server types share
            /// FillAndWriteCEServer. Any other type throws, and the catch rethrows with the
            /// module's xmlID added.
            /// </summary>
            public override void VisitModule(ConfigData.Module module)
            {
                try
                {
                    if (module.activityType == ConfigData.ActivityType.ACTIVITY_TYPE_NORMAL ||
                        module.activityType == ConfigData.ActivityType.ACTIVITY_TYPE_MACRO)
                    {
                        S_CFACTIVITY s_CFactivity = new S_CFACTIVITY();
                        // The absolute start is the moduleOffset base plus the relative Offset.
                        // The layout is: the activity structure, then the key array, the page
                        // array and the script library array. Each array is present only when
                        // non-empty, and its pointer is the start plus the sizes of the parts
                        // before it.
                        int offset = moduleOffset + module.Offset;
                        VisitLabelledObject(ref s_CFactivity.LabelledObject, module);
                        int hardKeyCount = module.Keys.Count;
                        // Array sizes come from GetStructureSize because the element count varies.
                        // The fixed activity structure uses Marshal.SizeOf.
                        S_CFARRAY s_cfHardKeyArray = new S_CFARRAY(hardKeyCount);
                        int hardKeySize = 0;
                        if (hardKeyCount > 0)
                        {
                            hardKeySize = GetStructureSize(s_cfHardKeyArray);
                            FillArrayObject(ref s_cfHardKeyArray);
                            // The type code is written into the array header as-is. The page and
                            // script arrays below use their own codes the same way.
                            s_cfHardKeyArray.TypeOfData = 175;

                            for (int hardKeyNumber = 0; hardKeyNumber < hardKeyCount; hardKeyNumber++)
                            {
                                // Entries are absolute: the itemOffset base plus the key's
                                // relative Offset. This is the same position VisitHardKey writes
                                // each key to.
                                s_cfHardKeyArray.Element[hardKeyNumber] = module.Keys[hardKeyNumber].Offset + itemOffset;
                            }
                            // Worked example: an activity at 0x400 with a 0x40-byte structure puts
                            // the key array at 0x440.
                            s_CFactivity.cfHardKeys = offset + Marshal.SizeOf(s_CFactivity);
                        }

                        // Pages form a linked list through NextPageId that ends at a negative id.
                        // This first pass only counts them so the array can be sized. For example,
                        // pages 3 then 7 then -1 give a count of 2.
                        int pageNumber = module.FirstPageId;
                        int pageCount = 0;
                        while (pageNumber >= 0)
                        {
                            pageCount++;
                            ConfigData.Page tmpPage = Writer.configData.GetPage(pageNumber);
                            pageNumber = tmpPage.NextPageId;
                        }
                        S_CFARRAY s_cfPageArray = new S_CFARRAY(pageCount);
                        int pageSize = 0;
                        if (pageCount > 0)
                        {
                            FillArrayObject(ref s_cfPageArray);
                            pageSize = GetStructureSize(s_cfPageArray);
                            s_cfPageArray.TypeOfData = 403;
                            pageNumber = module.FirstPageId;
                            int pageIndex = 0;
                            // The second walk fills entries in list order with absolute page
                            // positions (pageOffset plus the page's Offset).
                            while (pageNumber >= 0)
                            {
                                ConfigData.Page tmpPage = Writer.configData.GetPage(pageNumber);
                                s_cfPageArray.Element[pageIndex] = pageOffset + tmpPage.Offset;
                                pageIndex++;
                                pageNumber = tmpPage.NextPageId;
                            }
                            // Pages follow the key array. When there are no keys, hardKeySize is 0
                            // and the pages sit right after the activity structure.
                            s_CFactivity.cfPages = offset + Marshal.SizeOf(s_CFactivity) + hardKeySize;
                        }
                        S_CFARRAY cfScript_includes = new S_CFARRAY(module.automaticScriptIncludes.Count);
                        int cfScript_includesCount = module.automaticScriptIncludes.Count;
                        int cfScript_includesSize = 0;
                        if (cfScript_includesCount > 0)
                        {
                            cfScript_includesSize = GetStructureSize(cfScript_includes);
                            FillArrayObject(ref cfScript_includes);
                            cfScript_includes.TypeOfData = 108;
                            for (int pageIndex = 0; pageIndex < cfScript_includesCount; pageIndex++)
                            {
                                // Libraries are looked up by the include's full file path, and
                                // their Offset is stored with no base added.
                                cfScript_includes.Element[pageIndex] = Writer.configData.GetScriptLibrary(module.automaticScriptIncludes[pageIndex].FileInfo.FullName).Offset;
                            }
                            // The script library array follows the keys and pages. For example,
                            // with 0x40 of structure, 0x10 of keys and 0x0C of pages, it starts
                            // 0x5C bytes after the activity.
                            s_CFactivity.cfScriptLibraries = offset + Marshal.SizeOf(s_CFactivity) + hardKeySize + pageSize;
                        }
                        s_CFactivity.Hidden = (byte)(module.Hidden ? 1 : 0);
                        // Sets bits 0 and 3 through 7, which is 1+8+16+32+64+128 = 249 (0xF9). It
                        // is ORed onto whatever VisitLabelledObject set, and bits 1 and 2 are left
                        // alone.
                        s_CFactivity.LabelledObject.Object.ExtensionCount |= (1 << 0) | (1 << 3) | (1 << 4) | (1 << 5) | (1 << 6) | (1 << 7);
                        // Each optional reference below is filled only when its id is non-negative
                        // or its list is non-null; otherwise it keeps its default value.
                        if (module.ProntoScriptNameId >= 0)
                        {
                            s_CFactivity.cfScriptName = Writer.configData.GetLabel(module.ProntoScriptNameId).Offset;
                        }
                        if (module.ProntoScriptId >= 0)
                        {
                            s_CFactivity.cfScript = Writer.configData.GetScriptObject(module.ProntoScriptId).Offset;
                        }
                        if (module.backgroundImageId >= 0)
                        {
                            s_CFactivity.cfBackground = Writer.configData.GetBitmap(module.backgroundImageId).Offset;
                        }
                        if (module.actionList != null)
                        {
                            s_CFactivity.cfActionList = module.actionList.Offset;
                        }
                        if (module.cwActionList != null)
                        {
                            s_CFactivity.cfRotaryCWActionList = module.cwActionList.Offset;
                        }
                        if (module.ccwActionList != null)
                        {
                            s_CFactivity.cfRotaryCCWActionList = module.ccwActionList.Offset;
                        }
                        SetWidthAndHeight(ref s_CFactivity.width, ref s_CFactivity.height, module);

                        s_CFactivity.cfExtension |= 1;
                        // The overlay page pointer is absolute through pageOffset and is 0 when
                        // OverlayPageId is negative.
                        s_CFactivity.cfOverlay = module.OverlayPageId >= 0 ? (pageOffset + Writer.configData.GetPage(module.OverlayPageId).Offset) : 0;

                        // offset now marks the end of the activity structure, which equals
                        // cfHardKeys when keys exist.
                        offset = WriteStructure(s_CFactivity, offset);
                        if (logFile != null)
                        {
                            int length = GetStructureSize(s_CFactivity);
                            int start = module.Offset + moduleOffset;
                            logFile.Write("{0:X8}:{1,3}:", start, length);
                            for (int i = start; i < start + length; i++)
                            {
                                logFile.Write("{0:X2} ", CFbuffer[i]);
                            }
                            logFile.WriteLine(":{0}:ACTIVITY", module.XmlID);
                        }
                        if (hardKeyCount > 0)
                        {
                            // The key array is written at the running offset. The log then derives
                            // its start as offset minus length, since offset has moved past the
                            // array.
                            offset = WriteStructure(s_cfHardKeyArray, offset);
                            if (logFile != null)
                            {
                                int length = GetStructureSize(s_cfHardKeyArray);
                                logFile.Write("{0:X8}:{1,3}:", offset - length, length);
                                for (int i = offset - length; i < offset; i++)
                                {
                                    logFile.Write("{0:X2} ", CFbuffer[i]);
                                }
                                logFile.WriteLine(":{0}:ACTIVITYKEYARRAY", module.XmlID);
                            }
                        }
                        if (pageCount > 0)
                        {
                            // The page array is placed at the address already stored in the
                            // activity, so the pointer and the data agree whether or not a key
                            // array came first.
                            offset = WriteStructure(s_cfPageArray, s_CFactivity.cfPages);
                            if (logFile != null)
                            {
                                int length = GetStructureSize(s_cfPageArray);
                                logFile.Write("{0:X8}:{1,3}:", offset, length);
                                for (int i = offset; i < offset + length; i++)
                                {
                                    logFile.Write("{0:X2} ", CFbuffer[i]);
                                }
                                logFile.WriteLine(":{0}:ACTIVITYPAGEARRAY", module.XmlID);
                            }
                        }
                        if (cfScript_includesCount > 0)
                        {
                            // Likewise, the script array goes to the precomputed
                            // cfScriptLibraries. The returned offset is not used after this.
                            offset = WriteStructure(cfScript_includes, s_CFactivity.cfScriptLibraries);
                            if (logFile != null)
                            {
                                int length = GetStructureSize(cfScript_includes);
                                logFile.Write("{0:X8}:{1,3}:", s_CFactivity.cfScriptLibraries, length);
                                for (int i = s_CFactivity.cfScriptLibraries; i < s_CFactivity.cfScriptLibraries + length; i++)
                                {
                                    logFile.Write("{0:X2} ", CFbuffer[i]);
                                }
                                logFile.WriteLine(":{0}:ACTIVITYAUTOINCLUDEARRAY", module.XmlID);
                            }
                        }

                    }
                    else if (module.activityType == ConfigData.ActivityType.ACTIVITY_TYPE_LUTRON)
                    {
                        FillAndWriteLutron(module);
                    }
                    else if (module.activityType == ConfigData.ActivityType.ACTIVITY_TYPE_ESCIENT)
                    {
                        FillAndWriteCEServer(module);
                    }
                    else if (module.activityType == ConfigData.ActivityType.ACTIVITY_TYPE_IMERGE)
                    {
                        FillAndWriteCEServer(module);
                    }
                    else if (module.activityType == ConfigData.ActivityType.ACTIVITY_TYPE_WMCEPC)
                    {
                        FillAndWriteCEServer(module);
                    }
                    else
                    {
                        throw new ConfigBinaryWriterException("Unsupported activity type {0}", module.activityType);
                    }
                }
                catch (Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}(), xmlID = {2}", ex.Message, Trace.Function(this), module.XmlID);
                }
            }


            /// <summary>
            /// Writes a lighting module: an S_CFLIGHTING structure at moduleOffset plus Offset,
            /// followed by the key, page, scene-name and scene-number arrays in that order. Each
            /// array is present only when non-empty, and its pointer is the start plus the sizes of
            /// everything before it.
            /// </summary>
            private void FillAndWriteLutron(ConfigData.Module module)
            {
                try
                {
                    S_CFLIGHTING s_CFLighting = new S_CFLIGHTING();
                    int offset = moduleOffset + module.Offset;
                    VisitLabelledObject(ref s_CFLighting.Activity.LabelledObject, module);
                    // Only extension bit 1 is added here, unlike the 0xF9 mask used for normal
                    // activities.
                    s_CFLighting.Activity.LabelledObject.Object.ExtensionCount |= (1 << 1);
                    if (module.actionList != null)
                    {
                        s_CFLighting.cfActionList = module.actionList.Offset;
                    }
                    int hardKeyCount = module.Keys.Count;
                    S_CFARRAY s_cfHardKeyArray = new S_CFARRAY(hardKeyCount);
                    int hardKeySize = 0;
                    if (hardKeyCount > 0)
                    {
                        hardKeySize = GetStructureSize(s_cfHardKeyArray);
                        FillArrayObject(ref s_cfHardKeyArray);
                        s_cfHardKeyArray.TypeOfData = 175;

                        for (int hardKeyNumber = 0; hardKeyNumber < hardKeyCount; hardKeyNumber++)
                        {
                            s_cfHardKeyArray.Element[hardKeyNumber] = module.Keys[hardKeyNumber].Offset + itemOffset;
                        }
                        // Sizes use S_CFLIGHTING, which contains the Activity part, so the key
                        // array follows the whole lighting structure.
                        s_CFLighting.Activity.cfHardKeys = offset + Marshal.SizeOf(s_CFLighting);
                    }

                    int pageNumber = module.FirstPageId;
                    int pageCount = 0;
                    while (pageNumber >= 0)
                    {
                        pageCount++;
                        ConfigData.Page tmpPage = Writer.configData.GetPage(pageNumber);
                        pageNumber = tmpPage.NextPageId;
                    }
                    S_CFARRAY s_cfPageArray = new S_CFARRAY(pageCount);
                    int pageSize = 0;
                    if (pageCount > 0)
                    {
                        pageSize = GetStructureSize(s_cfPageArray);
                        FillArrayObject(ref s_cfPageArray);
                        s_cfPageArray.TypeOfData = 403;
                        pageNumber = module.FirstPageId;
                        int pageIndex = 0;
                        while (pageNumber >= 0)
                        {
                            ConfigData.Page tmpPage = Writer.configData.GetPage(pageNumber);
                            s_cfPageArray.Element[pageIndex] = pageOffset + tmpPage.Offset;
                            pageIndex++;
                            pageNumber = tmpPage.NextPageId;
                        }
                        s_CFLighting.Activity.cfPages = offset + Marshal.SizeOf(s_CFLighting) + hardKeySize;
                    }
                    int sceneNameCount = module.SceneNameList.Count;
                    S_CFARRAY s_cfSceneNameArray = new S_CFARRAY(sceneNameCount);
                    int sceneNameSize = 0;
                    if (sceneNameCount > 0)
                    {
                        sceneNameSize = GetStructureSize(s_cfSceneNameArray);
                        FillArrayObject(ref s_cfSceneNameArray);
                        s_cfSceneNameArray.TypeOfData = 406;

                        for (int sceneIndex = 0; sceneIndex < sceneNameCount; sceneIndex++)
                        {
                            s_cfSceneNameArray.Element[sceneIndex] = module.SceneNameList[sceneIndex].Offset;
                        }
                        // Scene names follow the keys and pages, and their entries are the name
                        // labels' own Offsets with no base added.
                        s_CFLighting.cfSceneNames = offset + Marshal.SizeOf(s_CFLighting) + pageSize + hardKeySize;
                    }
                    int sceneListCount = module.SceneNumberList.Count;
                    S_CFARRAY s_cfSceneListArray = new S_CFARRAY(sceneListCount);
                    int sceneListSize = 0;
                    if (sceneListCount > 0)
                    {
                        sceneListSize = GetStructureSize(s_cfSceneListArray);
                        FillArrayObject(ref s_cfSceneListArray);
                        s_cfSceneListArray.TypeOfData = 406;

                        for (int sceneIndex = 0; sceneIndex < sceneListCount; sceneIndex++)
                        {
                            // Scene numbers are stored as plain values cast to int, not as
                            // offsets, even though they share the array layout.
                            s_cfSceneListArray.Element[sceneIndex] = (int)module.SceneNumberList[sceneIndex];
                        }
                        // Worked example: structure 0x60, keys 0x10, pages 0x0C and names 0x14 put
                        // the scene numbers at start plus 0x90.
                        s_CFLighting.cfSceneNumbers = offset + Marshal.SizeOf(s_CFLighting) + sceneNameSize + pageSize + hardKeySize;
                    }
                    if (module.CFlightingBrandName != null)
                    {
                        s_CFLighting.Brand = module.CFlightingBrandName.Offset;
                    }
                    s_CFLighting.Activity.Hidden = (byte)(module.Hidden ? 1 : 0);
                    if (module.ExtenderId >= 0)
                    {
                        // The extender pointer is absolute through extenderOffset and keeps its
                        // default when ExtenderId is negative.
                        s_CFLighting.cfExtender = Writer.configData.GetExtender(module.ExtenderId).Offset + extenderOffset;
                    }
                    // The port number is cast to a ushort, keeping its low 16 bits.
                    s_CFLighting.PortNumber = (ushort)module.PortNumberId;
                    SetWidthAndHeight(ref s_CFLighting.Activity.width, ref s_CFLighting.Activity.height, module);
                    // From here the arrays are written at the running offset. Their positions
                    // match the precomputed pointers only while each WriteStructure return equals
                    // its start plus GetStructureSize.
                    offset = WriteStructure(s_CFLighting, offset);
                    if (logFile != null)
                    {
                        int length = GetStructureSize(s_CFLighting);
                        int start = module.Offset + moduleOffset;
                        logFile.Write("{0:X8}:{1,3}:", start, length);
                        for (int i = start; i < start + length; i++)
                        {
                            logFile.Write("{0:X2} ", CFbuffer[i]);
                        }
                        logFile.WriteLine(":{0}:LUTRONACTIVITY", module.XmlID);
                    }
                    if (hardKeyCount > 0)
                    {
                        offset = WriteStructure(s_cfHardKeyArray, offset);
                        if (logFile != null)
                        {
                            int length = GetStructureSize(s_cfHardKeyArray);
                            logFile.Write("{0:X8}:{1,3}:", offset - length, length);
                            for (int i = offset - length; i < offset; i++)
                            {
                                logFile.Write("{0:X2} ", CFbuffer[i]);
                            }
                            logFile.WriteLine(":{0}:LUTRONACTIVITYKEYARRAY", module.XmlID);
                        }
                    }
                    if (pageCount > 0)
                    {
                        offset = WriteStructure(s_cfPageArray, offset);
                        if (logFile != null)
                        {
                            int length = GetStructureSize(s_cfPageArray);
                            // Each array's start is recovered as the advanced offset minus its
                            // precomputed size.
                            int start = offset - pageSize;
                            logFile.Write("{0:X8}:{1,3}:", start, length);
                            for (int i = start; i < start + length; i++)
                            {
                                logFile.Write("{0:X2} ", CFbuffer[i]);
                            }
                            logFile.WriteLine(":{0}:LUTRONACTIVITYPAGEARRAY", module.XmlID);
                        }
                    }
                    if (sceneNameCount > 0)
                    {
                        offset = WriteStructure(s_cfSceneNameArray, offset);
                        if (logFile != null)
                        {
                            int length = GetStructureSize(s_cfSceneNameArray);
                            int start = offset - sceneNameSize;
                            logFile.Write("{0:X8}:{1,3}:", start, length);
                            for (int i = start; i < start + length; i++)
                            {
                                logFile.Write("{0:X2} ", CFbuffer[i]);
                            }
                            logFile.WriteLine(":{0}:LUTRONSCENENAMEARRAY", module.XmlID);
                        }
                    }
                    if (sceneListCount > 0)
                    {
                        // The last array, so the returned offset is not kept.
                        WriteStructure(s_cfSceneListArray, offset);
                        if (logFile != null)
                        {
                            int length = GetStructureSize(s_cfSceneListArray);
                            int start = offset;
                            logFile.Write("{0:X8}:{1,3}:", start, length);
                            for (int i = start; i < start + length; i++)
                            {
                                logFile.Write("{0:X2} ", CFbuffer[i]);
                            }
                            logFile.WriteLine(":{0}:LUTRONSCENENUMBERARRAY", module.XmlID);
                        }
                    }

                }
                catch (Exception ex)
                {
                    // This message lacks the xmlID, but VisitModule's catch wraps it again and
                    // adds it.
                    throw new ConfigBinaryWriterException("{0}\nException in {1}()", ex.Message, Trace.Function(this));
                }
            }
        }
    }
}
