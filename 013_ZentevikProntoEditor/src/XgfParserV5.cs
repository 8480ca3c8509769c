/*
 * Reads and writes a version 5 XML configuration file holding images, devices with their functions
 * and delays, and one activity with its pages, keys and action lists. Load streams the file once
 * and passes each Images, Devices or Activities section to a reader method. Each reader method
 * loops until its own end tag, tracking a current object picked by an Id attribute and obtained
 * from dataManager by that id. Save writes the images and activity that xgfManager holds, plus
 * just the devices that activity's actions use. Each Read and Write pair must agree on element
 * names, since one parses what the other emits.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections.ObjectModel;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.CFInterfaces;
using Zentevik.Pronto.Editor.XmlParser;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Overrides the section readers and writers of XmlParserV5 for this file layout. Reading fills
    /// objects obtained from the inherited dataManager, while writing takes its starting points
    /// from xgfManager, so the same instance serves both directions but each direction uses a
    /// different source.
    /// </summary>
    public class XgfParserV5 : XmlParserV5
    {
        #region Fields

        /// <summary>
        /// Source of what Save writes: the image list, the one activity and, when that activity is
        /// null, the single page. None of the reading methods touch it, so loaded data goes only to
        /// dataManager.
        /// </summary>
        private XgfManager xgfManager;

        #endregion

        #region Constructors

        /// <summary>
        /// dataManager and minorVersion go to the base class; minorVersion is later written into
        /// the root Version attribute, so a value of 2 produces Version="5.2".
        /// </summary>
        public XgfParserV5(XgfManager xgfManager, DataManager dataManager, int minorVersion)
            : base(dataManager, minorVersion)
        {
            this.xgfManager = xgfManager;
        }

        #endregion

        #region XmlParserV5 Overrides

        /// <summary>
        /// Returns true once the whole file has been read, and false if any exception escapes a
        /// reader method, such as a missing file, malformed XML or a number XmlConvert cannot
        /// parse. Objects already updated through dataManager before the failure keep their new
        /// values, because nothing is rolled back. The root element and its Version attribute are
        /// not checked here; only the section names matter.
        /// </summary>
        public override bool Load(String xmlFilePath)
        {
            XmlTextReader xmlReader = null;
            bool retVal = true;
            try
            {
                xmlReader = new XmlTextReader(xmlFilePath);
                // WhitespaceHandling.None drops whitespace-only nodes so the name checks in every
                // loop meet elements and text directly, and a null XmlResolver keeps the reader
                // from fetching external DTDs or entities.
                xmlReader.WhitespaceHandling = WhitespaceHandling.None;
                xmlReader.XmlResolver = null;
                // Every node in the file passes through this loop except those consumed by a
                // section reader. A section reader returns after its matching end tag, so the loop
                // resumes at the next sibling; elements outside the three sections, including the
                // root, are stepped over.
                while (xmlReader.Read())
                {
                    switch (xmlReader.NodeType)
                    {
                    case XmlNodeType.Element:
                        // NameTable.Get returns the reader's atomized copy of the name, or null
                        // when that name never appeared in the document, in which case the string
                        // comparison is simply false and no section method is called.
                        if (xmlReader.Name == xmlReader.NameTable.Get("Images"))
                        {
                            ReadImages(xmlReader);
                        }
                        else if (xmlReader.Name == xmlReader.NameTable.Get("Devices"))
                        {
                            ReadDevices(xmlReader);
                        }
                        else if (xmlReader.Name == xmlReader.NameTable.Get("Activities"))
                        {
                            ReadActivities(xmlReader);
                        }
                        break;
                    }
                }
            }
            catch (FileNotFoundException)
            {
                retVal = false;
            }
            catch (DirectoryNotFoundException)
            {
                retVal = false;
            }
            catch (XmlException)
            {
                retVal = false;
            }
            catch (Exception)
            {
                retVal = false;
            }
            finally
            {
                // Closing in finally releases the file whether reading finished or stopped on an
                // exception.
                xmlReader.Close();
            }
            return retVal;
        }

        /// <summary>
        /// Writes the whole file in one pass and returns false if any step throws. Because the
        /// finally block flushes and closes the writer anyway, a failure part-way leaves the file
        /// with whatever had been written up to that point.
        /// </summary>
        public override bool Save(String xmlFilePath)
        {
            XmlTextWriter xmlWriter = null;
            bool retVal = true;
            try
            {
                // A UTF8Encoding built with no arguments does not emit a byte order mark, so the
                // file starts directly with the XML declaration written next.
                UTF8Encoding encoding = new UTF8Encoding();
                xmlWriter = new XmlTextWriter(xmlFilePath, encoding);
                xmlWriter.Formatting = Formatting.Indented;
                xmlWriter.WriteStartDocument();
                // The root element wraps all three sections; Load does not check its name, and
                // WriteEndDocument below closes it.
                xmlWriter.WriteStartElement("ConfigurationFile");
                // The major number is fixed at 5 to match this parser; only the minor part varies,
                // e.g. minorVersion 0 gives "5.0".
                xmlWriter.WriteAttributeString("Version", String.Format("{0}.{1}", 5, minorVersion));

                // Sections come out as images, devices, activities. Load finds sections by name,
                // so this order is not required for reading, but each writer must end its own
                // elements so the next section nests directly under the root.
                WriteImages(xmlWriter);
                WriteDevices(xmlWriter);
                WriteActivities(xmlWriter);

                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndDocument();
            }
            catch (FileNotFoundException)
            {
                retVal = false;
            }
            catch (DirectoryNotFoundException)
            {
                retVal = false;
            }
            catch (XmlException)
            {
                retVal = false;
            }
            catch (Exception)
            {
                retVal = false;
            }
            finally
            {
                if (xmlWriter != null)
                {
                    xmlWriter.Flush();
                    xmlWriter.Close();
                }
            }
            return retVal;
        }

        /// <summary>
        /// Writes each image as an Image element with an Id attribute and a FileName child. When
        /// the list is null or empty the whole Images element is left out, so a saved file may lack
        /// this section entirely.
        /// </summary>
        protected override void WriteImages(XmlTextWriter writer)
        {
            Collection<ImageElement> images = xgfManager.Images;
            if (images == null || images.Count == 0)
            {
                return;
            }

            writer.WriteStartElement("Images");
            ICfImageElement image = null;
            for (int i = 0; i < images.Count; ++i)
            {
                image = images[i];
                // Entries that are null or have Id 0 are skipped, so an Id of 0 never appears in
                // the output; with three images whose ids are 4, 0 and 9, only 4 and 9 are
                // written.
                if (image == null || image.Id == 0)
                {
                    continue;
                }

                writer.WriteStartElement("Image");
                writer.WriteAttributeString("Id", image.Id.ToString());
                writer.WriteElementString("FileName", image.FileName);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Walks the children of Devices and applies each field to the device selected by the last
        /// Device Id attribute. Fields that arrive while no device is selected, or whose id
        /// dataManager could not resolve, trigger the assertion and are dropped. The loop stops at
        /// the Devices end tag, or at end of file if that tag never appears.
        /// </summary>
        protected override void ReadDevices(XmlTextReader reader)
        {
            // An empty <Devices/> has no end tag, so without this early return the loop below
            // would keep reading past the section into the rest of the file. The same check opens
            // every reader method here for the same reason.
            if (reader.IsEmptyElement)
            {
                return;
            }

            ICfDevice device = null;
            UInt32 deviceId = 0;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Device"))
                {
                    // MoveToAttribute leaves the reader on the attribute so Value is the attribute
                    // text; the next Read still continues with the element's children. A Device
                    // without an Id leaves device at the null set when the previous Device ended,
                    // so its fields are all ignored.
                    if (reader.MoveToAttribute("Id"))
                    {
                        // XmlConvert.ToUInt32 throws on text that is not an unsigned 32-bit
                        // number, such as "-1" or "abc", and that exception ends the whole load
                        // with a false result.
                        deviceId = XmlConvert.ToUInt32(reader.Value);
                        device = dataManager.GetDevice(deviceId);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ControlType"))
                {
                    // ReadElement is used throughout as a gate: the code reads reader.Value only
                    // after it returns true, and in most places leaves the target untouched
                    // otherwise.
                    if (ReadElement(reader))
                    {
                        Log.Assert(device != null, "Null reference detected due to possible invalid Id.");
                        if (device != null)
                        {
                            // The match ignores case and uses the strings registered for the enum
                            // through StringEnum; any other text, including a value that matches
                            // neither Serial nor IR, sets Unknown rather than keeping the old
                            // control type.
                            if (String.Compare(reader.Value, StringEnum.GetStringValue(DeviceControlType.Serial), true) == 0)
                            {
                                device.ControlType = DeviceControlType.Serial;
                            }
                            else if (String.Compare(reader.Value, StringEnum.GetStringValue(DeviceControlType.IR), true) == 0)
                            {
                                device.ControlType = DeviceControlType.IR;
                            }
                            else
                            {
                                device.ControlType = DeviceControlType.Unknown;
                            }
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Brand"))
                {
                    if (ReadElement(reader))
                    {
                        Log.Assert(device != null, "Null reference detected due to possible invalid Id.");
                        if (device != null)
                        {
                            device.Brand = reader.Value;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("DeviceType"))
                {
                    if (ReadElement(reader))
                    {
                        Log.Assert(device != null, "Null reference detected due to possible invalid Id.");
                        if (device != null)
                        {
                            device.DeviceType = reader.Value;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Model"))
                {
                    if (ReadElement(reader))
                    {
                        Log.Assert(device != null, "Null reference detected due to possible invalid Id.");
                        if (device != null)
                        {
                            device.Model = reader.Value;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Location"))
                {
                    if (ReadElement(reader))
                    {
                        Log.Assert(device != null, "Null reference detected due to possible invalid Id.");
                        if (device != null)
                        {
                            device.Location = reader.Value;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ExtenderId"))
                {
                    if (ReadElement(reader))
                    {
                        Log.Assert(device != null, "Null reference detected due to possible invalid Id.");
                        if (device != null)
                        {
                            // ExtenderId is parsed as an unsigned number; the writer leaves the
                            // element out when the id is 0, so for such a device this branch never
                            // runs and the device keeps whatever ExtenderId it already had.
                            device.ExtenderId = XmlConvert.ToUInt32(reader.Value);
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ExtenderPort"))
                {
                    Log.Assert(device != null, "Null reference detected due to possible invalid Id.");
                    if (device != null)
                    {
                        // ReadExtenderPort fills a fresh ExtenderPort through ref and the result
                        // is then assigned to the device as a whole, so fields absent from the
                        // file take the defaults of a new ExtenderPort rather than the device's
                        // previous values.
                        ExtenderPort port = new ExtenderPort();
                        ReadExtenderPort(reader, ref port);
                        device.ExtenderPort = port;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("PortSettings"))
                {
                    Log.Assert(device != null, "Null reference detected due to possible invalid Id.");
                    if (device != null)
                    {
                        // Same pattern as the extender port: settings start from a new
                        // DevicePortSettings, so any Rs232 field the file omits ends up with that
                        // object's default, not the device's earlier setting.
                        DevicePortSettings settings = new DevicePortSettings();
                        ReadPortSettings(reader, ref settings);
                        device.PortSettings = settings;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Functions"))
                {
                    Log.Assert(device != null, "Null reference detected due to possible invalid Id.");
                    if (device != null)
                    {
                        // ReadFunctions consumes everything up to the Functions end tag, so the
                        // Function and Name elements inside never reach this loop.
                        ReadFunctions(reader, device);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Delays"))
                {
                    Log.Assert(device != null, "Null reference detected due to possible invalid Id.");
                    if (device != null)
                    {
                        ReadDelays(reader, device);
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Device"))
                {
                    // Clearing the current device here means fields of the next Device cannot land
                    // on this one if that next element lacks a valid Id.
                    device = null;
                    deviceId = 0;
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Devices"))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Reads the four serial port fields into settings until the PortSettings end tag. Parity
        /// text is compared case-sensitively to the five names the writer emits, and stop bits use
        /// the codes 0, 1 and 2 for one, one and a half and two bits. Text outside these sets
        /// leaves that field as it was in settings.
        /// </summary>
        protected override void ReadPortSettings(XmlTextReader reader, ref DevicePortSettings settings)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Rs232Parity"))
                {
                    if (ReadElement(reader))
                    {
                        String parity = reader.Value;
                        if (parity == "None")
                        {
                            settings.Parity = Rs232Parity.None;
                        }
                        else if (parity == "Even")
                        {
                            settings.Parity = Rs232Parity.Even;
                        }
                        else if (parity == "Odd")
                        {
                            settings.Parity = Rs232Parity.Odd;
                        }
                        else if (parity == "Mark")
                        {
                            settings.Parity = Rs232Parity.Mark;
                        }
                        else if (parity == "Space")
                        {
                            settings.Parity = Rs232Parity.Space;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Rs232Databits"))
                {
                    if (ReadElement(reader))
                    {
                        // Casting an int to an enum does not check that the value is a defined
                        // member, so any integer is accepted here; e.g. "8" is stored as the enum
                        // value 8, and WriteDevicePortSettings writes the same integer back.
                        settings.Databits = (Rs232Databits)XmlConvert.ToInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Rs232BaudRate"))
                {
                    if (ReadElement(reader))
                    {
                        settings.BaudRate = (Rs232BaudRate)XmlConvert.ToInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Rs232Stopbits"))
                {
                    if (ReadElement(reader))
                    {
                        // Example: the text "1" maps to Stopbit1_5, matching what
                        // WriteDevicePortSettings writes for one and a half stop bits; "3" matches
                        // no branch and the field is left unchanged.
                        UInt32 stopbits = XmlConvert.ToUInt32(reader.Value);
                        if (stopbits == 0)
                        {
                            settings.Stopbits = Rs232Stopbits.Stopbit1;
                        }
                        else if (stopbits == 1)
                        {
                            settings.Stopbits = Rs232Stopbits.Stopbit1_5;
                        }
                        else if (stopbits == 2)
                        {
                            settings.Stopbits = Rs232Stopbits.Stopbit2;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("PortSettings"))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Reads each Function of one device. The Id attribute is only remembered; the function
        /// object is obtained when the Ir or Serial child shows its kind, then it is added to the
        /// device and filled. A Name element applies to the function picked earlier in the same
        /// Function; the writer puts Name after the Ir or Serial body, and a Name placed first
        /// would find no function and be dropped.
        /// </summary>
        protected override void ReadFunctions(XmlTextReader reader, ICfDevice device)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            Log.Assert(device != null, "Null reference cannot be passed as parameter.");
            if (device == null)
            {
                return;
            }

            ICfFunction function = null;
            UInt32 functionId = 0;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Function"))
                {
                    if (reader.MoveToAttribute("Id"))
                    {
                        functionId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Ir"))
                {
                    // A Function without an Id attribute reaches this lookup with functionId 0,
                    // since the id is reset at each Function end tag.
                    ICfIrFunction irFunction = dataManager.GetIrFunction(functionId);
                    Log.Assert(irFunction != null, "Null reference detected due to possible invalid Id.");
                    if (irFunction != null)
                    {
                        // The function is attached to the device before its body is read, so it is
                        // added even if ReadIrFunction then throws and the load returns false.
                        device.AddFunction(irFunction);
                        ReadIrFunction(reader, irFunction);
                        function = irFunction;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Serial"))
                {
                    ICfSerialFunction serialFunction = dataManager.GetSerialFunction(functionId);
                    Log.Assert(serialFunction != null, "Null reference detected due to possible invalid Id.");
                    if (serialFunction != null)
                    {
                        device.AddFunction(serialFunction);
                        ReadSerialFunction(reader, serialFunction);
                        function = serialFunction;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Name"))
                {
                    if (ReadElement(reader))
                    {
                        Log.Assert(function != null, "Null reference detected due to possible invalid Id.");
                        if (function != null)
                        {
                            function.Name = reader.Value;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Function"))
                {
                    // Resetting both the function and its id keeps the Name of one Function from
                    // being applied to the previous one.
                    function = null;
                    functionId = 0;
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Functions"))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Reads the body of an Ir element into an existing IR function until the Ir end tag.
        /// Protected is a presence flag: its appearance sets ProtectedCode to true, and its absence
        /// leaves the current value alone. Duration is read by a nested loop that stops at its own
        /// end tag.
        /// </summary>
        protected override void ReadIrFunction(XmlTextReader reader, ICfIrFunction function)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            Log.Assert(function != null, "Null reference cannot be passed as parameter.");
            if (function == null)
            {
                return;
            }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Protected"))
                {
                    function.ProtectedCode = true;
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("IrCode"))
                {
                    if (ReadElement(reader))
                    {
                        function.IrCode = reader.Value;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Duration"))
                {
                    // A fresh IrDuration is built and assigned after the nested loop, so a
                    // Duration with neither child replaces the function's duration with a default
                    // one. WhilePressed forces the length to 0, while Normal takes its length from
                    // the element text, e.g. <Normal>250</Normal> gives type Duration and length
                    // 250.
                    IrDuration duration = new IrDuration();
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("WhilePressed"))
                        {
                            duration.Type = IrDurationType.WhilePressed;
                            duration.Duration = 0;
                        }
                        else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Normal"))
                        {
                            // The type is set before the value is read, so an empty Normal still
                            // marks the duration as timed while its length stays at the IrDuration
                            // default.
                            duration.Type = IrDurationType.Duration;
                            if (ReadElement(reader))
                            {
                                duration.Duration = XmlConvert.ToUInt32(reader.Value);
                            }
                        }
                        else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Duration"))
                        {
                            break;
                        }
                    }
                    function.IrDuration = duration;
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Ir"))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Reads a Serial body into an existing serial function until the Serial end tag.
        /// CommandType must be exactly "Ascii" or "Hex"; other text keeps the old command type.
        /// RepeatDelay is parsed as an unsigned number.
        /// </summary>
        protected override void ReadSerialFunction(XmlTextReader reader, ICfSerialFunction function)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            Log.Assert(function != null, "Null reference cannot be passed as parameter.");
            if (function == null)
            {
                return;
            }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Command"))
                {
                    if (ReadElement(reader))
                    {
                        function.Command = reader.Value;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("CommandType"))
                {
                    if (ReadElement(reader))
                    {
                        String commandType = reader.Value;
                        if (commandType == "Ascii")
                        {
                            function.CommandType = SerialCommandType.Ascii;
                        }
                        else if (commandType == "Hex")
                        {
                            function.CommandType = SerialCommandType.Hex;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Repeat"))
                {
                    if (ReadElement(reader))
                    {
                        // The comparison ignores case, and WriteFunctions writes bool.ToString(),
                        // which gives "True" and "False"; both those and lowercase forms are
                        // accepted, and anything else keeps the old setting.
                        if (String.Compare(reader.Value, "true", true) == 0)
                        {
                            function.CommandRepeat = true;
                        }
                        else if (String.Compare(reader.Value, "false", true) == 0)
                        {
                            function.CommandRepeat = false;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("RepeatDelay"))
                {
                    if (ReadElement(reader))
                    {
                        function.CommandRepeatDelay = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Serial"))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Reads a device's Delays, each a Delay with an Id attribute and one General or PowerOn
        /// child that sets both the kind and the value. The delay is looked up with the id and the
        /// kind together, given its value and added to the device.
        /// </summary>
        protected override void ReadDelays(XmlTextReader reader, ICfDevice device)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            Log.Assert(device != null, "Null reference cannot be passed as parameter.");
            if (device == null)
            {
                return;
            }

            ICfDeviceDelay deviceDelay = null;
            UInt32 deviceDelayId = 0;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Delay"))
                {
                    if (reader.MoveToAttribute("Id"))
                    {
                        deviceDelayId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("General"))
                {
                    if (ReadElement(reader))
                    {
                        // The lookup happens only after ReadElement succeeds, so an empty General
                        // or PowerOn element adds no delay to the device.
                        deviceDelay = dataManager.GetDeviceDelay(deviceDelayId, DelayType.General);
                        Log.Assert(deviceDelay != null, "Null reference detected due to possible invalid Id.");
                        if (deviceDelay != null)
                        {
                            deviceDelay.Delay = XmlConvert.ToUInt32(reader.Value);
                            device.AddDelay(deviceDelay);
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("PowerOn"))
                {
                    if (ReadElement(reader))
                    {
                        deviceDelay = dataManager.GetDeviceDelay(deviceDelayId, DelayType.PowerOn);
                        Log.Assert(deviceDelay != null, "Null reference detected due to possible invalid Id.");
                        if (deviceDelay != null)
                        {
                            deviceDelay.Delay = XmlConvert.ToUInt32(reader.Value);
                            device.AddDelay(deviceDelay);
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Delay"))
                {
                    deviceDelay = null;
                    deviceDelayId = 0;
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Delays"))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Writes each device that at least one function action of the current activity refers to,
        /// as decided by IsDeviceLinkedToActivity. Null entries are skipped. When dataManager has
        /// devices but xgfManager.Activity is null, the loop skips all of them and an empty Devices
        /// element is written, which ReadDevices then returns from at once.
        /// </summary>
        protected override void WriteDevices(XmlTextWriter writer)
        {
            Collection<ICfDevice> devices = null;
            dataManager.GetDevices(out devices);

            Log.Assert(devices != null, "Device collection reference cannot be null.");
            if (devices == null || devices.Count == 0)
            {
                return;
            }

            writer.WriteStartElement("Devices");
            ICfDevice device = null;
            for (int i = 0; i < devices.Count; ++i)
            {
                device = devices[i];
                // The device is cast to the concrete Device class because IsDeviceLinkedToActivity
                // takes that type.
                if (device == null || xgfManager.Activity == null || IsDeviceLinkedToActivity(device as Device, xgfManager.Activity) == false)
                {
                    continue;
                }

                writer.WriteStartElement("Device");
                writer.WriteAttributeString("Id", device.Id.ToString());
                // Serial devices are written as "RS" and IR devices as "IR"; every other control
                // type produces an empty ControlType element.
                string deviceControlType = String.Empty;
                if (device.ControlType == DeviceControlType.Serial)
                {
                    deviceControlType = "RS";
                }
                else if (device.ControlType == DeviceControlType.IR)
                {
                    deviceControlType = "IR";
                }
                writer.WriteElementString("ControlType", deviceControlType);
                writer.WriteElementString("Brand", device.Brand);
                writer.WriteElementString("DeviceType", device.DeviceType);
                writer.WriteElementString("Model", device.Model);
                writer.WriteElementString("Location", device.Location);
                // An ExtenderId of 0 is left out, so the element appears only for devices with a
                // non-zero extender id.
                if (device.ExtenderId != 0)
                {
                    writer.WriteElementString("ExtenderId", device.ExtenderId.ToString());
                }

                // Extender port, port settings, functions and delays follow in this order, but
                // ReadDevices accepts them in any order since it matches on element names.
                WriteExtenderPort(writer, device.ExtenderPort);
                WriteDevicePortSettings(writer, device);
                WriteFunctions(writer, device);
                WriteDelays(writer, device);

                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Always writes a PortSettings element holding parity, data bits, baud rate and stop bits.
        /// Parity and stop bits use the names and the 0, 1, 2 codes that ReadPortSettings parses; a
        /// value outside the listed cases writes no element for that field, which leaves it
        /// unchanged on reading. Data bits and baud rate are written as the integer value of their
        /// enums.
        /// </summary>
        protected override void WriteDevicePortSettings(XmlTextWriter writer, ICfDevice device)
        {
            Log.Assert(device != null, "Null reference cannot be passed as parameter.");
            if (device == null)
            {
                return;
            }

            writer.WriteStartElement("PortSettings");
            switch (device.PortSettings.Parity)
            {
            case Rs232Parity.None:
                writer.WriteElementString("Rs232Parity", "None");
                break;
            case Rs232Parity.Even:
                writer.WriteElementString("Rs232Parity", "Even");
                break;
            case Rs232Parity.Odd:
                writer.WriteElementString("Rs232Parity", "Odd");
                break;
            case Rs232Parity.Mark:
                writer.WriteElementString("Rs232Parity", "Mark");
                break;
            case Rs232Parity.Space:
                writer.WriteElementString("Rs232Parity", "Space");
                break;
            }
            writer.WriteElementString("Rs232Databits", ((int)(device.PortSettings.Databits)).ToString());
            writer.WriteElementString("Rs232BaudRate", ((int)(device.PortSettings.BaudRate)).ToString());
            switch (device.PortSettings.Stopbits)
            {
            case Rs232Stopbits.Stopbit1:
                writer.WriteElementString("Rs232Stopbits", "0");
                break;
            case Rs232Stopbits.Stopbit1_5:
                writer.WriteElementString("Rs232Stopbits", "1");
                break;
            case Rs232Stopbits.Stopbit2:
                writer.WriteElementString("Rs232Stopbits", "2");
                break;
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes each non-null function of a device as a Function with an Id attribute, an Ir or
        /// Serial body and a trailing Name. The whole Functions element is omitted when the device
        /// has none. Name goes last; ReadFunctions can name a function only after its Ir or Serial
        /// child has selected it.
        /// </summary>
        protected override void WriteFunctions(XmlTextWriter writer, ICfDevice device)
        {
            Log.Assert(device != null, "Device cannot be null");
            Collection<ICfFunction> functions = null;
            device.GetFunctions(out functions);

            Log.Assert(functions != null, "Functions collection reference cannot be null.");
            if (functions == null || functions.Count == 0)
            {
                return;
            }

            writer.WriteStartElement("Functions");
            ICfFunction function = null;
            for (int i = 0; i < functions.Count; ++i)
            {
                function = functions[i];
                if (function != null)
                {
                    writer.WriteStartElement("Function");
                    writer.WriteAttributeString("Id", function.Id.ToString());
                    switch (function.Type)
                    {
                    case FunctionType.IR:
                        writer.WriteStartElement("Ir");
                        ICfIrFunction irFunction = function as ICfIrFunction;
                        // ProtectedCode is written as an empty Protected marker and IrCode is
                        // skipped when null or empty, matching the presence-based reading in
                        // ReadIrFunction.
                        if (irFunction.ProtectedCode == true)
                        {
                            writer.WriteElementString("Protected", String.Empty);
                        }
                        if (String.IsNullOrEmpty(irFunction.IrCode) == false)
                        {
                            writer.WriteElementString("IrCode", irFunction.IrCode);
                        }

                        // Duration is always written; for a type other than WhilePressed or
                        // Duration it has no children.
                        writer.WriteStartElement("Duration");
                        if (irFunction.IrDuration.Type == IrDurationType.WhilePressed)
                        {
                            writer.WriteElementString("WhilePressed", String.Empty);
                        }
                        else if (irFunction.IrDuration.Type == IrDurationType.Duration)
                        {
                            writer.WriteElementString("Normal", irFunction.IrDuration.Duration.ToString());
                        }
                        writer.WriteEndElement(); // Function.Ir.Duration
                        writer.WriteEndElement(); // Function.Ir
                        break;
                    case FunctionType.Serial:
                        writer.WriteStartElement("Serial");
                        ICfSerialFunction serialFunction = function as ICfSerialFunction;
                        writer.WriteElementString("Command", serialFunction.Command);
                        if (serialFunction.CommandType == SerialCommandType.Ascii)
                        {
                            writer.WriteElementString("CommandType", "Ascii");
                        }
                        else if (serialFunction.CommandType == SerialCommandType.Hex)
                        {
                            writer.WriteElementString("CommandType", "Hex");
                        }
                        // bool.ToString yields "True" or "False", which ReadSerialFunction accepts
                        // through its case-insensitive comparison.
                        writer.WriteElementString("Repeat", serialFunction.CommandRepeat.ToString());
                        writer.WriteElementString("RepeatDelay", serialFunction.CommandRepeatDelay.ToString());
                        writer.WriteEndElement(); // Function.Serial
                        break;
                    }
                    // Functions of a type other than IR or Serial still get a Function element
                    // with just the Name.
                    writer.WriteElementString("Name", function.Name);
                    writer.WriteEndElement(); // Function
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes each non-null delay of a device as a Delay with an Id attribute and a General or
        /// PowerOn element holding the value, e.g. &lt;Delay
        /// Id="3"&gt;&lt;PowerOn&gt;1500&lt;/PowerOn&gt;&lt;/Delay&gt;. Devices without delays
        /// produce no Delays element.
        /// </summary>
        protected override void WriteDelays(XmlTextWriter writer, ICfDevice device)
        {
            Log.Assert(device != null, "Device cannot be null");
            Collection<ICfDeviceDelay> deviceDelays = null;
            device.GetDelays(out deviceDelays);

            Log.Assert(deviceDelays != null, "Delay collection reference cannot be null.");
            if (deviceDelays == null || deviceDelays.Count == 0)
            {
                return;
            }

            writer.WriteStartElement("Delays");
            ICfDeviceDelay deviceDelay = null;
            for (int i = 0; i < deviceDelays.Count; ++i)
            {
                deviceDelay = deviceDelays[i];
                if (deviceDelay != null)
                {
                    writer.WriteStartElement("Delay");
                    writer.WriteAttributeString("Id", deviceDelay.Id.ToString());
                    switch (deviceDelay.DelayType)
                    {
                    case DelayType.General:
                        writer.WriteElementString("General", deviceDelay.Delay.ToString());
                        break;
                    case DelayType.PowerOn:
                        writer.WriteElementString("PowerOn", deviceDelay.Delay.ToString());
                        break;
                    }
                    writer.WriteEndElement(); //Device.Delays.Delay
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the Activities section. An Activity Id attribute is remembered, and the kind
        /// marker that follows looks up the matching activity object by that id; the specialised
        /// kinds also read their own body right away. Name, action list, pages, keys, background
        /// image and script then apply to that activity until its end tag. It always returns true;
        /// errors surface as exceptions instead.
        /// </summary>
        protected override bool ReadActivities(XmlTextReader reader)
        {
            if (reader.IsEmptyElement)
            {
                return true;
            }

            ICfActivity activity = null;
            UInt32 activityId = 0;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Activity"))
                {
                    if (reader.MoveToAttribute("Id"))
                    {
                        activityId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Home"))
                {
                    ICfHomeActivity homeActivity = dataManager.GetHomeActivity(activityId);
                    Log.Assert(homeActivity != null, "Null reference detected due to possible invalid Id.");
                    if (homeActivity != null)
                    {
                        activity = homeActivity;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Normal"))
                {
                    // The Normal and Home markers carry no body, so only the lookup is needed; an
                    // Activity whose kind marker is missing or unknown keeps activity null, and
                    // all of its later fields are asserted and ignored.
                    ICfActivity normalActivity = dataManager.GetActivity(activityId);
                    Log.Assert(normalActivity != null, "Null reference detected due to possible invalid Id.");
                    if (normalActivity != null)
                    {
                        activity = normalActivity;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("LutronLighting"))
                {
                    ICfLutronLightingActivity lutronActivity = dataManager.GetLutronLightingActivity(activityId);
                    Log.Assert(lutronActivity != null, "Null reference detected due to possible invalid Id.");
                    if (lutronActivity != null)
                    {
                        ReadLutronLightingActivity(reader, lutronActivity);
                        activity = lutronActivity;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("EscientServer"))
                {
                    ICfEscientServerActivity escientActivity = dataManager.GetEscientServerActivity(activityId);
                    Log.Assert(escientActivity != null, "Null reference detected due to possible invalid Id.");
                    if (escientActivity != null)
                    {
                        ReadEscientServerActivity(reader, escientActivity);
                        activity = escientActivity;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("IMergeServer"))
                {
                    ICfIMergeServerActivity iMergeActivity = dataManager.GetIMergeServerActivity(activityId);
                    Log.Assert(iMergeActivity != null, "Null reference detected due to possible invalid Id.");
                    if (iMergeActivity != null)
                    {
                        ReadIMergeServerActivity(reader, iMergeActivity);
                        activity = iMergeActivity;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("WindowsMediaCenter"))
                {
                    ICfWindowsMediaCenterActivity mcActivity = dataManager.GetWindowsMediaCenterActivity(activityId);
                    Log.Assert(mcActivity != null, "Null reference detected due to possible invalid Id.");
                    if (mcActivity != null)
                    {
                        ReadWindowsMediaCenterActivity(reader, mcActivity);
                        activity = mcActivity;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Name"))
                {
                    // When ReadElement fails on an empty Name, the name is cleared to an empty
                    // string instead of being left as it was.
                    if (ReadElement(reader) == false)
                    {
                        activity.Name = String.Empty;
                    }
                    else
                    {
                        Log.Assert(activity != null, "Null reference detected due to possible invalid Id.");
                        if (activity != null)
                        {
                            activity.Name = reader.Value;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ActionList"))
                {
                    Log.Assert(activity != null, "Null reference detected due to possible invalid Id.");
                    if (activity != null)
                    {
                        // ReadActionList gives null for an empty ActionList, one without an Id, or
                        // an id dataManager cannot resolve, so in those cases the activity keeps
                        // its current action list.
                        ICfActionList actionList = ReadActionList(reader);
                        if (actionList != null)
                        {
                            activity.SetActionList(actionList);
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Pages"))
                {
                    Log.Assert(activity != null, "Null reference detected due to possible invalid Id.");
                    if (activity != null)
                    {
                        ReadPages(reader, activity);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Keys"))
                {
                    Log.Assert(activity != null, "Null reference detected due to possible invalid Id.");
                    if (activity != null)
                    {
                        ReadKeys(reader, activity);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("BackgroundImageId"))
                {
                    if (ReadElement(reader))
                    {
                        Log.Assert(activity != null, "Null reference detected due to possible invalid Id.");
                        if (activity != null)
                        {
                            activity.BackgroundImageId = XmlConvert.ToUInt32(reader.Value);
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ScriptName"))
                {
                    if (ReadElement(reader))
                    {
                        Log.Assert(activity != null, "Null reference detected due to possible invalid Id.");
                        if (activity != null)
                        {
                            activity.ProntoScriptName = reader.Value;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Script"))
                {
                    if (ReadElement(reader))
                    {
                        // Only script text stored as a CDATA section is taken; plain text inside
                        // Script is passed over. ReadString then reads the text content from that
                        // point.
                        if (reader.NodeType == XmlNodeType.CDATA)
                        {
                            Log.Assert(activity != null, "Null reference detected due to possible invalid Id.");
                            if (activity != null)
                            {
                                activity.ProntoScript = reader.ReadString();
                            }
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Activity"))
                {
                    // Resetting here stops fields of a later Activity from reaching this one if
                    // that later element has no usable kind marker.
                    activity = null;
                    activityId = 0;
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Activities"))
                {
                    // Returning at the Activities end tag hands control back to Load, which
                    // continues with the nodes after the section.
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes a single Activity: the one held by xgfManager, or, when that is null, a
        /// placeholder. The real activity gets its kind marker, name, optional action list, pages,
        /// keys, non-zero background image id, script name and script body.
        /// </summary>
        protected override void WriteActivities(XmlTextWriter writer)
        {
            writer.WriteStartElement("Activities");

            ICfActivity activity = xgfManager.Activity;
            if (activity != null)
            {
                writer.WriteStartElement("Activity");
                writer.WriteAttributeString("Id", activity.Id.ToString());

                // Normal and Home are empty markers; the other kinds go to their own writers after
                // an as-cast. A type matching no case writes no marker, and ReadActivities would
                // then find no activity for the rest of this element.
                switch (activity.Type)
                {
                case ActivityType.Normal:
                    writer.WriteStartElement("Normal");
                    writer.WriteEndElement();
                    break;
                case ActivityType.LutronLighting:
                    WriteLutronLightingActivity(writer, activity as ICfLutronLightingActivity);
                    break;
                case ActivityType.EscientServer:
                    WriteEscientServerActivity(writer, activity as ICfEscientServerActivity);
                    break;
                case ActivityType.IMergeServer:
                    WriteIMergeServerActivity(writer, activity as ICfIMergeServerActivity);
                    break;
                case ActivityType.WindowsMediaCenter:
                    WriteWindowsMediaCenterActivity(writer, activity as ICfWindowsMediaCenterActivity);
                    break;
                case ActivityType.Home:
                    writer.WriteStartElement("Home");
                    writer.WriteEndElement();
                    break;
                }

                // Name is always written; an empty one reads back as an empty string.
                writer.WriteElementString("Name", activity.Name);
                ICfActionList actionList = null;
                // The action list is fetched through an out parameter and written only when
                // present.
                activity.GetActionList(out actionList);
                if (actionList != null)
                {
                    WriteActionList(writer, actionList);
                }
                WritePages(writer, activity);
                WriteKeys(writer, activity);
                // A BackgroundImageId of 0 is left out, so the element appears only when an image
                // id is set.
                if (activity.BackgroundImageId != 0)
                {
                    writer.WriteElementString("BackgroundImageId", activity.BackgroundImageId.ToString());
                }
                // Both the script name and the script body are always handed to the writer; how an
                // empty script is written is left to the script writer.
                writer.WriteElementString("ScriptName", activity.ProntoScriptName);
                WriteProntoScript(writer, activity.ProntoScript);

                writer.WriteEndElement();
            }
            else
            {
                // The placeholder has the fixed Id 1, kind Normal and the name "Dummy Activity",
                // and carries no keys, action list or script. Passing null to WritePages makes
                // xgfManager.Page its only page.
                writer.WriteStartElement("Activity");
                writer.WriteAttributeString("Id", "1");
                writer.WriteStartElement("Normal");
                writer.WriteEndElement();
                writer.WriteElementString("Name", "Dummy Activity");
                WritePages(writer, null);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the Pages of one activity. Each Page Id attribute fetches the page from
        /// dataManager and adds it to the activity at once, before any of its fields are read;
        /// later children up to the Page end tag then fill that page. Hidden is a presence flag
        /// that can only set Hidden to true.
        /// </summary>
        protected override void ReadPages(XmlTextReader reader, ICfActivity activity)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            Log.Assert(activity != null, "Null reference cannot be passed as parameter.");
            if (activity == null)
            {
                return;
            }

            ICfPage page = null;
            UInt32 pageId = 0;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Page"))
                {
                    if (reader.MoveToAttribute("Id"))
                    {
                        pageId = XmlConvert.ToUInt32(reader.Value);
                        page = dataManager.GetPage(pageId);
                        activity.AddPage(page);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Name"))
                {
                    // An empty Name clears the page name to an empty string.
                    if (ReadElement(reader) == false)
                    {
                        page.Name = String.Empty;
                    }
                    else
                    {
                        Log.Assert(page != null, "Null reference detected due to possible invalid Id.");
                        if (page != null)
                        {
                            page.Name = reader.Value;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Hidden"))
                {
                    Log.Assert(page != null, "Null reference detected due to possible invalid Id.");
                    if (page != null)
                    {
                        page.Hidden = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ScriptName"))
                {
                    if (ReadElement(reader))
                    {
                        Log.Assert(page != null, "Null reference detected due to possible invalid Id.");
                        if (page != null)
                        {
                            page.ProntoScriptName = reader.Value;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Script"))
                {
                    if (ReadElement(reader))
                    {
                        if (reader.NodeType == XmlNodeType.CDATA)
                        {
                            Log.Assert(page != null, "Null reference detected due to possible invalid Id.");
                            if (page != null)
                            {
                                page.ProntoScript = reader.ReadString();
                            }
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ScriptRepeatInterval"))
                {
                    if (ReadElement(reader))
                    {
                        Log.Assert(page != null, "Null reference detected due to possible invalid Id.");
                        if (page != null)
                        {
                            // The repeat interval is parsed as a signed 32-bit value, unlike the
                            // unsigned ids elsewhere, so negative numbers are accepted here.
                            page.ProntoScriptRepeatInterval = XmlConvert.ToInt32(reader.Value);
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Items"))
                {
                    Log.Assert(page != null, "Null reference detected due to possible invalid Id.");
                    if (page != null)
                    {
                        ReadItems(reader, page);
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Page"))
                {
                    page = null;
                    pageId = 0;
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Pages"))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Writes the pages of an activity, or, for a null activity, a one-page list built from
        /// xgfManager.Page. Each page writes Name, an optional Hidden marker, ScriptName, the
        /// script, ScriptRepeatInterval and its items, in that order.
        /// </summary>
        protected override void WritePages(XmlTextWriter writer, ICfActivity activity)
        {
            Collection<ICfPage> pages = null;
            if (activity == null)
            {
                pages = new Collection<ICfPage>();
                pages.Add(xgfManager.Page);
            }
            else
            {
                activity.GetPages(out pages);
            }

            Log.Assert(pages != null, "Page collection reference cannot be null.");
            if (pages == null || pages.Count == 0)
            {
                return;
            }

            writer.WriteStartElement("Pages");
            for (int i = 0; i < pages.Count; ++i)
            {
                // An id of 0 marks a page that is not written; e.g. pages with ids 2, 0, 5 produce
                // two Page elements, for 2 and 5.
                if (pages[i].Id == 0)
                {
                    continue;
                }

                writer.WriteStartElement("Page");
                writer.WriteAttributeString("Id", pages[i].Id.ToString());
                writer.WriteElementString("Name", pages[i].Name);
                if (pages[i].Hidden == true)
                {
                    writer.WriteElementString("Hidden", String.Empty);
                }

                writer.WriteElementString("ScriptName", pages[i].ProntoScriptName);
                WriteProntoScript(writer, pages[i].ProntoScript);
                // The repeat interval is written even when 0, so every written page carries this
                // element.
                writer.WriteElementString("ScriptRepeatInterval", pages[i].ProntoScriptRepeatInterval.ToString());

                WriteItems(writer, pages[i]);

                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the Keys of one activity. The Key Id attribute, the KeyID value and the
        /// NoPunchThrough marker are collected in locals; the HardKey or FirmKey child then fetches
        /// the key by that id, adds it to the activity and reads its body. The collected KeyID and
        /// punch-through values are applied only at the Key end tag, so their position inside Key
        /// does not matter.
        /// </summary>
        protected override void ReadKeys(XmlTextReader reader, ICfActivity activity)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            Log.Assert(activity != null, "Null reference cannot be passed as parameter.l");
            if (activity == null)
            {
                return;
            }

            ICfKey key = null;
            UInt32 id = 0;
            KeyId keyId = KeyId.Invalid;
            // Punch-through defaults to true and becomes false only when a NoPunchThrough marker
            // appears, matching WriteKeys, which writes that marker only for hard keys that are
            // not punch-through.
            bool isPunchThrough = true;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Key"))
                {
                    if (reader.MoveToAttribute("Id"))
                    {
                        id = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("KeyID"))
                {
                    if (ReadElement(reader))
                    {
                        // The number is cast straight to KeyId with no check that it names a
                        // defined key; WriteKeys writes the same number back as an int.
                        keyId = (KeyId)XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("NoPunchThrough"))
                {
                    isPunchThrough = false;
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("HardKey"))
                {
                    ICfHardKey hardKey = dataManager.GetHardKey(id);
                    Log.Assert(hardKey != null, "Null reference detected due to possible invalid Id.");
                    if (hardKey != null)
                    {
                        activity.AddKey(hardKey);
                        ReadHardKey(reader, hardKey);
                        key = hardKey;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("FirmKey"))
                {
                    ICfFirmKey firmKey = dataManager.GetFirmKey(id);
                    Log.Assert(firmKey != null, "Null reference detected due to possible invalid Id.");
                    if (firmKey != null)
                    {
                        activity.AddKey(firmKey);
                        ReadFirmKey(reader, firmKey);
                        key = firmKey;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Key"))
                {
                    // Punch-through is stored only on hard keys; for a firm key the marker is
                    // collected but has no effect.
                    key.KeyId = keyId;
                    if (key is ICfHardKey)
                    {
                        (key as ICfHardKey).PunchThrough = isPunchThrough;
                    }
                    key = null;
                    id = 0;
                    // All collected values go back to their defaults so the next Key starts from
                    // KeyId.Invalid and punch-through true.
                    keyId = KeyId.Invalid;
                    isPunchThrough = true;
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Keys"))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Reads a HardKey body into an existing hard key until the HardKey end tag. ActiveScript
        /// is a presence flag that only sets the key's script-active flag to true. An empty
        /// HardKey, as WriteKeys writes for a punch-through key, returns at once and leaves the
        /// key's fields untouched.
        /// </summary>
        protected override void ReadHardKey(XmlTextReader reader, ICfHardKey key)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            Log.Assert(key != null, "Null reference cannot be passed as parameter.");
            if (key == null)
            {
                return;
            }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ActionList"))
                {
                    ICfActionList actionList = ReadActionList(reader);
                    // Unlike the activity and button readers, this passes the result on even when
                    // ReadActionList returns null, so an empty ActionList element sets a null list
                    // on the key.
                    key.SetActionList(actionList);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Script"))
                {
                    if (ReadElement(reader))
                    {
                        if (reader.NodeType == XmlNodeType.CDATA)
                        {
                            Log.Assert(key != null, "Null reference detected due to possible invalid Id.");
                            if (key != null)
                            {
                                key.ProntoScript = reader.ReadString();
                            }
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ActiveScript"))
                {
                    Log.Assert(key != null, "Null reference detected due to possible invalid Id.");
                    if (key != null)
                    {
                        key.IsProntoScriptActive = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("HardKey"))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Reads a FirmKey body until the FirmKey end tag: geometry and colours through the
        /// inherited ReadPoint, ReadSize and ReadColor helpers, image ids as unsigned numbers, and
        /// the label.
        /// </summary>
        protected override void ReadFirmKey(XmlTextReader reader, ICfFirmKey key)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            Log.Assert(key != null, "Null reference cannot be passed as parameter.");
            if (key == null)
            {
                return;
            }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Position"))
                {
                    key.Position = ReadPoint(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Dimension"))
                {
                    key.Dimension = ReadSize(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("BackgroundColor"))
                {
                    key.BackgroundColor = ReadColor(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("BackgroundColorPressed"))
                {
                    key.BackgroundColorPressed = ReadColor(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ImageId"))
                {
                    if (ReadElement(reader))
                    {
                        key.ImageId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ImagePressedId"))
                {
                    if (ReadElement(reader))
                    {
                        key.PressedImageId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Label"))
                {
                    ICfLabel label = null;
                    // The key's own label object is fetched and handed to ReadLabel to be filled,
                    // rather than a new label being set on the key.
                    key.GetLabel(out label);
                    ReadLabel(reader, label);
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("FirmKey"))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Writes the keys of an activity, skipping those with Id 0. A firm key is written only
        /// when it is not punch-through, with its geometry, colours, non-zero image ids and label.
        /// A hard key is always written, but gets a NoPunchThrough marker and a HardKey body only
        /// when it is not punch-through; a punch-through hard key is written as its Key header with
        /// an empty HardKey element.
        /// </summary>
        protected override void WriteKeys(XmlTextWriter writer, ICfActivity activity)
        {
            Log.Assert(activity != null, "Null reference cannot be passed as parameter.l");
            if (activity == null)
            {
                return;
            }

            Collection<ICfKey> keys = null;
            activity.GetKeys(out keys);

            Log.Assert(keys != null, "Key collection reference cannot be null.");
            if (keys == null || keys.Count == 0)
            {
                return;
            }

            writer.WriteStartElement("Keys");
            ICfKey key = null;
            for (int i = 0; i < keys.Count; ++i)
            {
                key = keys[i];
                if (key.Id != 0)
                {
                    switch (key.Type)
                    {
                    case KeyType.FirmKey:
                        ICfFirmKey firmKey = key as ICfFirmKey;
                        if (firmKey == null || firmKey.PunchThrough)
                        {
                            // Inside a switch, continue goes to the next pass of the enclosing for
                            // loop, so this skips the key without writing any part of a Key
                            // element.
                            continue;
                        }

                        writer.WriteStartElement("Key");
                        writer.WriteAttributeString("Id", key.Id.ToString());
                        writer.WriteElementString("KeyID", ((int)key.KeyId).ToString());
                        writer.WriteStartElement("FirmKey");
                        WritePoint(writer, "Position", firmKey.Position);
                        WriteSize(writer, "Dimension", firmKey.Dimension);
                        WriteColor(writer, "BackgroundColor", firmKey.BackgroundColor);
                        WriteColor(writer, "BackgroundColorPressed", firmKey.BackgroundColorPressed);

                        if (firmKey.ImageId != 0)
                        {
                            writer.WriteElementString("ImageId", firmKey.ImageId.ToString());
                        }
                        if (firmKey.PressedImageId != 0)
                        {
                            writer.WriteElementString("ImagePressedId", firmKey.PressedImageId.ToString());
                        }

                        ICfLabel label = null;
                        firmKey.GetLabel(out label);
                        WriteLabel(writer, label);
                        writer.WriteEndElement(); // FirmKey
                        writer.WriteEndElement(); // Key
                        break;
                    case KeyType.HardKey:
                        writer.WriteStartElement("Key");
                        writer.WriteAttributeString("Id", key.Id.ToString());
                        writer.WriteElementString("KeyID", ((int)key.KeyId).ToString());
                        ICfHardKey hardKey = key as ICfHardKey;
                        if (hardKey != null)
                        {
                            // Example: a hard key with punch-through false writes
                            // <NoPunchThrough/> before HardKey, and ReadKeys turns that marker
                            // into PunchThrough false when the Key ends; a key with punch-through
                            // true writes neither, and the default true is restored on reading.
                            if (hardKey.PunchThrough == false)
                            {
                                writer.WriteElementString("NoPunchThrough", String.Empty);
                            }

                            writer.WriteStartElement("HardKey");
                            if (hardKey.PunchThrough == false)
                            {
                                ICfActionList actionList = null;
                                hardKey.GetActionList(out actionList);
                                if (actionList != null)
                                {
                                    WriteActionList(writer, actionList);
                                }

                                writer.WriteElementString("ScriptName", hardKey.ProntoScriptName);
                                WriteProntoScript(writer, hardKey.ProntoScript);

                                if (hardKey.IsProntoScriptActive)
                                {
                                    writer.WriteStartElement("ActiveScript");
                                    writer.WriteEndElement();
                                }
                            }
                            writer.WriteEndElement(); // HardKey
                        }
                        writer.WriteEndElement(); // Key
                        break;
                    }
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads a Button body into an existing button item until the Button end tag. Geometry,
        /// colours and label go through the inherited helpers, image ids are unsigned numbers, and
        /// ActiveScript is a presence flag that only sets the script-active flag to true. A null
        /// result from ReadActionList leaves the button's list unchanged.
        /// </summary>
        protected override void ReadButtonItem(XmlTextReader reader, ICfButtonItem buttonItem)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            Log.Assert(buttonItem != null, "Button Item cannot be null");
            if (buttonItem == null)
            {
                return;
            }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Position"))
                {
                    buttonItem.Position = ReadPoint(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Dimension"))
                {
                    buttonItem.Dimension = ReadSize(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("BackgroundColor"))
                {
                    buttonItem.BackgroundColor = ReadColor(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("BackgroundColorPressed"))
                {
                    buttonItem.BackgroundColorPressed = ReadColor(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ImageId"))
                {
                    if (ReadElement(reader))
                    {
                        buttonItem.ImageId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ImagePressedId"))
                {
                    if (ReadElement(reader))
                    {
                        buttonItem.PressedImageId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Label"))
                {
                    ICfLabel label = null;
                    buttonItem.GetLabel(out label);
                    ReadLabel(reader, label);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ActionList"))
                {
                    ICfActionList actionList = ReadActionList(reader);
                    if (actionList != null)
                    {
                        buttonItem.SetActionList(actionList);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ScriptName"))
                {
                    if (ReadElement(reader))
                    {
                        buttonItem.ProntoScriptName = reader.Value;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Script"))
                {
                    if (ReadElement(reader))
                    {
                        // As with activities, only CDATA script content is read; plain text inside
                        // Script is skipped.
                        if (reader.NodeType == XmlNodeType.CDATA)
                        {
                            buttonItem.ProntoScript = reader.ReadString();
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ActiveScript"))
                {
                    buttonItem.IsProntoScriptActive = true;
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Button"))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Writes a button as a Button element with geometry, colours, non-zero image ids, label,
        /// script name and body, the ActiveScript marker when set, and its action list last.
        /// ReadButtonItem matches by element name, so this order is not needed for reading.
        /// </summary>
        protected override void WriteButtonItem(XmlTextWriter writer, ICfButtonItem button)
        {
            Log.Assert(button != null, "Button Item cannot be null");
            if (button == null)
            {
                return;
            }

            writer.WriteStartElement("Button");
            WritePoint(writer, "Position", button.Position);
            WriteSize(writer, "Dimension", button.Dimension);
            WriteColor(writer, "BackgroundColor", button.BackgroundColor);
            WriteColor(writer, "BackgroundColorPressed", button.BackgroundColorPressed);

            if (button.ImageId != 0)
            {
                writer.WriteElementString("ImageId", button.ImageId.ToString());
            }
            if (button.PressedImageId != 0)
            {
                writer.WriteElementString("ImagePressedId", button.PressedImageId.ToString());
            }

            ICfLabel label = null;
            button.GetLabel(out label);
            WriteLabel(writer, label);

            writer.WriteElementString("ScriptName", button.ProntoScriptName);
            WriteProntoScript(writer, button.ProntoScript);

            if (button.IsProntoScriptActive)
            {
                writer.WriteStartElement("ActiveScript");
                writer.WriteEndElement();
            }

            ICfActionList actionList = null;
            button.GetActionList(out actionList);
            if (actionList != null)
            {
                WriteActionList(writer, actionList);
            }

            writer.WriteEndElement(); // Button
        }

        /// <summary>
        /// Reads a Panel body into an existing panel item until the Panel end tag. Panels carry a
        /// single background colour, one image id, a label, a script name and a Transparent
        /// presence flag that only sets Transparent to true; no action list or script body is read.
        /// </summary>
        protected override void ReadPanelItem(XmlTextReader reader, ICfPanelItem panelItem)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            Log.Assert(panelItem != null, "Panel Item cannot be null");
            if (panelItem == null)
            {
                return;
            }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Position"))
                {
                    panelItem.Position = ReadPoint(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Dimension"))
                {
                    panelItem.Dimension = ReadSize(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("BackgroundColor"))
                {
                    panelItem.BackgroundColor = ReadColor(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ImageId"))
                {
                    if (ReadElement(reader))
                    {
                        panelItem.ImageId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Transparent"))
                {
                    panelItem.Transparent = true;
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Label"))
                {
                    ICfLabel label = null;
                    panelItem.GetLabel(out label);
                    ReadLabel(reader, label);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ScriptName"))
                {
                    if (ReadElement(reader))
                    {
                        panelItem.ProntoScriptName = reader.Value;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Panel"))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Writes a panel as a Panel element: geometry, background colour, non-zero ImageId, a
        /// Transparent marker when set, label and script name.
        /// </summary>
        protected override void WritePanelItem(XmlTextWriter writer, ICfPanelItem panel)
        {
            Log.Assert(panel != null, "Panel Item cannot be null");
            if (panel == null)
            {
                return;
            }

            writer.WriteStartElement("Panel");
            WritePoint(writer, "Position", panel.Position);
            WriteSize(writer, "Dimension", panel.Dimension);
            WriteColor(writer, "BackgroundColor", panel.BackgroundColor);

            if (panel.ImageId != 0)
            {
                writer.WriteElementString("ImageId", panel.ImageId.ToString());
            }

            if (panel.Transparent)
            {
                writer.WriteElementString("Transparent", String.Empty);
            }

            ICfLabel label = null;
            panel.GetLabel(out label);
            WriteLabel(writer, label);

            writer.WriteElementString("ScriptName", panel.ProntoScriptName);

            writer.WriteEndElement(); // Panel
        }

        /// <summary>
        /// Reads an ActionList whose Id attribute selects an action list in dataManager, then adds
        /// each child action in document order until the ActionList end tag. Null is returned for
        /// an empty element, a missing Id or an id that cannot be resolved. Child readers that
        /// return null add nothing to the list.
        /// </summary>
        protected override ICfActionList ReadActionList(XmlTextReader reader)
        {
            if (reader.IsEmptyElement)
            {
                return null;
            }

            if (reader.MoveToAttribute("Id") == false)
            {
                return null;
            }

            UInt32 actionListId = XmlConvert.ToUInt32(reader.Value);
            ICfActionList actionList = dataManager.GetActionList(actionListId);
            Log.Assert(actionList != null, "ActionList cannot be null. Invalid ID found.");
            if (actionList == null)
            {
                return null;
            }

            while (reader.Read())
            {
                // Each child reader stops at the end tag of its own element, so nested names such
                // as DeviceId or Delay inside a Function never reach this loop.
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Function"))
                {
                    ICfFunctionAction function = ReadFunctionAction(reader);
                    if (function != null)
                    {
                        actionList.AddAction(function);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Delay"))
                {
                    ICfDelayAction delay = ReadDelayAction(reader);
                    if (delay != null)
                    {
                        actionList.AddAction(delay);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Sound"))
                {
                    ICfSoundAction sound = ReadSoundAction(reader);
                    if (sound != null)
                    {
                        actionList.AddAction(sound);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Jump"))
                {
                    ICfJumpAction jump = ReadJumpAction(reader);
                    if (jump != null)
                    {
                        actionList.AddAction(jump);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ChannelMacro"))
                {
                    ICfChannelMacroAction channelMacro = ReadChannelMacroAction(reader);
                    if (channelMacro != null)
                    {
                        actionList.AddAction(channelMacro);
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("ActionList"))
                {
                    break;
                }
            }
            return actionList;
        }

        /// <summary>
        /// Writes an action list with its Id attribute and each action in order, dispatching on the
        /// action's type. A list with no actions is still written, as &lt;ActionList Id="..."/&gt;;
        /// ReadActionList sees that as an empty element and returns null, so reading yields no list
        /// for it.
        /// </summary>
        protected override void WriteActionList(XmlTextWriter writer, ICfActionList actionList)
        {
            Log.Assert(actionList != null, "ActionList cannot be null. Invalid object passed as parameter.");
            if (actionList == null)
            {
                return;
            }

            Collection<ICfAction> actions = null;
            actionList.GetActions(out actions);

            Log.Assert(actions != null, "Action collection cannot be null. Invalid return type.");
            if (actions == null)
            {
                return;
            }

            writer.WriteStartElement("ActionList");
            writer.WriteAttributeString("Id", actionList.Id.ToString());
            for (int i = 0; i < actions.Count; ++i)
            {
                switch (actions[i].Type)
                {
                case ActionType.Function:
                    WriteFunctionAction(writer, actions[i] as ICfFunctionAction);
                    break;
                case ActionType.Jump:
                    WriteJumpAction(writer, actions[i] as ICfJumpAction);
                    break;
                case ActionType.Delay:
                    WriteDelayAction(writer, actions[i] as ICfDelayAction);
                    break;
                case ActionType.ChannelMacro:
                    WriteChannelMacroAction(writer, actions[i] as ICfChannelMacroAction);
                    break;
                case ActionType.Sound:
                    WriteSoundAction(writer, actions[i] as ICfSoundAction);
                    break;
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads a Function action looked up by its Id attribute: device id, function id, optional
        /// power sense and the last valid function name, up to the Function end tag. Elements the
        /// writer omits, such as a DeviceId of 0, leave those fields as the lookup returned them.
        /// </summary>
        protected override ICfFunctionAction ReadFunctionAction(XmlTextReader reader)
        {
            if (reader.IsEmptyElement)
            {
                return null;
            }

            if (reader.MoveToAttribute("Id") == false)
            {
                return null;
            }

            UInt32 functionActionId = XmlConvert.ToUInt32(reader.Value);
            ICfFunctionAction function = dataManager.GetFunctionAction(functionActionId);
            Log.Assert(function != null, "Function Action cannot be null. Invalid ID found.");
            if (function == null)
            {
                return null;
            }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("DeviceId"))
                {
                    if (ReadElement(reader))
                    {
                        function.DeviceId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("FunctionId"))
                {
                    if (ReadElement(reader))
                    {
                        function.FunctionId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("PowerSense"))
                {
                    // An empty PowerSense or one without an Id makes the whole function action
                    // come back as null, so the caller adds no action at all.
                    if (reader.IsEmptyElement)
                    {
                        return null;
                    }

                    if (reader.MoveToAttribute("Id") == false)
                    {
                        return null;
                    }

                    ICfPowerSense powerSense = dataManager.GetPowerSense(XmlConvert.ToUInt32(reader.Value));
                    Log.Assert(powerSense != null, "Power Sense cannot be null.");
                    if (powerSense != null)
                    {
                        // UsesPowerSense is only ever set to true here; a Function without a
                        // PowerSense element leaves the flag as it was.
                        function.UsesPowerSense = true;
                        function.SetPowerSense(powerSense);

                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ExtenderPort"))
                            {
                                ExtenderPort port = new ExtenderPort();
                                ReadExtenderPort(reader, ref port);
                                powerSense.ExtenderPort = port;
                            }
                            else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("PortOn"))
                            {
                                if (ReadElement(reader))
                                {
                                    // Unlike the serial Repeat flag, these comparisons are
                                    // case-sensitive, which matches the lowercase "true" and
                                    // "false" that WriteFunctionAction writes.
                                    if (reader.Value == "true")
                                    {
                                        powerSense.PortOn = true;
                                    }
                                    else if (reader.Value == "false")
                                    {
                                        powerSense.PortOn = false;
                                    }
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Delay"))
                            {
                                ICfDelayAction delay = ReadDelayAction(reader);
                                if (delay != null)
                                {
                                    powerSense.SetDelayAction(delay);
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("PowerSense"))
                            {
                                break;
                            }
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("LastValidFunctionName"))
                {
                    if (ReadElement(reader))
                    {
                        function.LastValidFunctionName = reader.Value;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Function"))
                {
                    break;
                }
            }
            return function;
        }

        /// <summary>
        /// Writes a function action with its Id, non-zero DeviceId and FunctionId, the last valid
        /// function name, and, when power sense is in use, a PowerSense element with its own Id,
        /// extender port, PortOn value and optional delay.
        /// </summary>
        protected override void WriteFunctionAction(XmlTextWriter writer, ICfFunctionAction functionAction)
        {
            Log.Assert(functionAction != null, "Function action cannot be null. Invalid value passed as parameter");
            if (functionAction == null)
            {
                return;
            }

            writer.WriteStartElement("Function");
            writer.WriteAttributeString("Id", functionAction.Id.ToString());
            if (functionAction.DeviceId != 0)
            {
                writer.WriteElementString("DeviceId", functionAction.DeviceId.ToString());
            }
            if (functionAction.FunctionId != 0)
            {
                writer.WriteElementString("FunctionId", functionAction.FunctionId.ToString());
            }
            writer.WriteElementString("LastValidFunctionName", functionAction.LastValidFunctionName);

            if (functionAction.UsesPowerSense)
            {
                ICfPowerSense powerSense = null;
                functionAction.GetPowerSense(out powerSense);

                writer.WriteStartElement("PowerSense");
                writer.WriteAttributeString("Id", powerSense.Id.ToString());
                Log.Assert(powerSense != null, "Power Sense cannot be null when power sense is enabled");
                if (powerSense != null)
                {
                    WriteExtenderPort(writer, powerSense.ExtenderPort);

                    if (powerSense.PortOn == true)
                    {
                        writer.WriteElementString("PortOn", "true");
                    }
                    else
                    {
                        writer.WriteElementString("PortOn", "false");
                    }

                    ICfDelayAction delay = null;
                    powerSense.GetDelayAction(out delay);
                    if (delay != null)
                    {
                        WriteDelayAction(writer, delay);
                    }
                }
                writer.WriteEndElement(); // FunctionAction.PowerSense
            }
            writer.WriteEndElement(); // Action.Function
        }

        /// <summary>
        /// Reads a Delay action whose value is the element's text, e.g. &lt;Delay
        /// Id="7"&gt;500&lt;/Delay&gt; gives the delay looked up as 7 a value of 500. After taking
        /// the value the loop skips ahead to the Delay end tag so the caller resumes after this
        /// element. An element without text returns null.
        /// </summary>
        protected override ICfDelayAction ReadDelayAction(XmlTextReader reader)
        {
            if (reader.IsEmptyElement)
            {
                return null;
            }

            if (reader.MoveToAttribute("Id") == false)
            {
                return null;
            }

            UInt32 delayActionId = XmlConvert.ToUInt32(reader.Value);
            ICfDelayAction delay = dataManager.GetDelayAction(delayActionId);
            Log.Assert(delay != null, "Delay action cannot be null. Invalid ID found.");
            if (delay == null)
            {
                return null;
            }

            if (ReadElement(reader) == false)
            {
                return null;
            }
            delay.Delay = XmlConvert.ToUInt32(reader.Value);
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Delay"))
                {
                    break;
                }
            }
            return delay;
        }

        /// <summary>
        /// The value is written as element text rather than a child element, which is the form
        /// ReadDelayAction expects.
        /// </summary>
        protected override void WriteDelayAction(XmlTextWriter writer, ICfDelayAction delayAction)
        {
            Log.Assert(delayAction != null, "Delay action cannot be null.");
            if (delayAction == null)
            {
                return;
            }

            writer.WriteStartElement("Delay");
            writer.WriteAttributeString("Id", delayAction.Id.ToString());
            writer.WriteString(delayAction.Delay.ToString());
            writer.WriteEndElement(); // Action.Delay
        }

        /// <summary>
        /// Reads a Jump action looked up by its Id attribute. Each empty marker element such as
        /// PageJump or HomeJump sets the jump type, so if several appear the last one wins;
        /// ActivityId and PageId are parsed as unsigned numbers.
        /// </summary>
        protected override ICfJumpAction ReadJumpAction(XmlTextReader reader)
        {
            if (reader.IsEmptyElement)
            {
                return null;
            }

            if (reader.MoveToAttribute("Id") == false)
            {
                return null;
            }

            UInt32 jumpActionId = XmlConvert.ToUInt32(reader.Value);
            ICfJumpAction jump = dataManager.GetJumpAction(jumpActionId);
            Log.Assert(jump != null, "Jump action cannot be null. Invalid ID found.");
            if (jump == null)
            {
                return null;
            }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ActivityId"))
                {
                    if (ReadElement(reader))
                    {
                        jump.ActivityId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("PageId"))
                {
                    if (ReadElement(reader))
                    {
                        jump.PageId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ActivityJump"))
                {
                    jump.JumpType = JumpActionType.Activity;
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("PageJump"))
                {
                    jump.JumpType = JumpActionType.Page;
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("BrowseBackwardJump"))
                {
                    jump.JumpType = JumpActionType.BrowseBackward;
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("BrowseForwardJump"))
                {
                    jump.JumpType = JumpActionType.BrowseForward;
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("HomeJump"))
                {
                    jump.JumpType = JumpActionType.Home;
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("PageDownJump"))
                {
                    jump.JumpType = JumpActionType.PageDown;
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("PageUpJump"))
                {
                    jump.JumpType = JumpActionType.PageUp;
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Jump"))
                {
                    break;
                }
            }
            return jump;
        }

        /// <summary>
        /// Writes one empty marker for the jump type. ActivityId is written only for activity and
        /// page jumps and PageId only for page jumps, each left out when 0; the other kinds carry
        /// just the marker.
        /// </summary>
        protected override void WriteJumpAction(XmlTextWriter writer, ICfJumpAction jumpAction)
        {
            Log.Assert(jumpAction != null, "Jump action cannot be null.");
            if (jumpAction == null)
            {
                return;
            }

            writer.WriteStartElement("Jump");
            writer.WriteAttributeString("Id", jumpAction.Id.ToString());
            switch (jumpAction.JumpType)
            {
            case JumpActionType.Activity:
                writer.WriteElementString("ActivityJump", String.Empty);
                if (jumpAction.ActivityId != 0)
                {
                    writer.WriteElementString("ActivityId", jumpAction.ActivityId.ToString());
                }
                break;
            case JumpActionType.Page:
                writer.WriteElementString("PageJump", String.Empty);
                if (jumpAction.ActivityId != 0)
                {
                    writer.WriteElementString("ActivityId", jumpAction.ActivityId.ToString());
                }
                if (jumpAction.PageId != 0)
                {
                    writer.WriteElementString("PageId", jumpAction.PageId.ToString());
                }
                break;
            case JumpActionType.BrowseBackward:
                writer.WriteElementString("BrowseBackwardJump", String.Empty);
                break;
            case JumpActionType.BrowseForward:
                writer.WriteElementString("BrowseForwardJump", String.Empty);
                break;
            case JumpActionType.Home:
                writer.WriteElementString("HomeJump", String.Empty);
                break;
            case JumpActionType.PageDown:
                writer.WriteElementString("PageDownJump", String.Empty);
                break;
            case JumpActionType.PageUp:
                writer.WriteElementString("PageUpJump", String.Empty);
                break;
            }
            writer.WriteEndElement(); // Action.Jump
        }

        /// <summary>
        /// Reads a Sound action looked up by its Id attribute; only its FileName is read, up to the
        /// Sound end tag.
        /// </summary>
        protected override ICfSoundAction ReadSoundAction(XmlTextReader reader)
        {
            if (reader.IsEmptyElement)
            {
                return null;
            }

            if (reader.MoveToAttribute("Id") == false)
            {
                return null;
            }

            UInt32 soundActionId = XmlConvert.ToUInt32(reader.Value);
            ICfSoundAction sound = dataManager.GetSoundAction(soundActionId);
            Log.Assert(sound != null, "Sound Action cannot be null. Invalid ID found.");
            if (sound == null)
            {
                return null;
            }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("FileName"))
                {
                    if (ReadElement(reader))
                    {
                        sound.FileName = reader.Value;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Sound"))
                {
                    break;
                }
            }
            return sound;
        }

        /// <summary>
        /// Writes the sound's Id and FileName, the two values ReadSoundAction reads back.
        /// </summary>
        protected override void WriteSoundAction(XmlTextWriter writer, ICfSoundAction soundAction)
        {
            writer.WriteStartElement("Sound");
            writer.WriteAttributeString("Id", soundAction.Id.ToString());
            writer.WriteElementString("FileName", soundAction.FileName);
            writer.WriteEndElement(); // Action.Sound
        }

        /// <summary>
        /// Reads a ChannelMacro action looked up by its Id attribute: channel text, device id, a
        /// start and an end Function action each wrapped in its own element, and an optional Delay
        /// action, up to the ChannelMacro end tag.
        /// </summary>
        protected override ICfChannelMacroAction ReadChannelMacroAction(XmlTextReader reader)
        {
            if (reader.IsEmptyElement)
            {
                return null;
            }

            if (reader.MoveToAttribute("Id") == false)
            {
                return null;
            }

            UInt32 channelMacroActionId = XmlConvert.ToUInt32(reader.Value);
            ICfChannelMacroAction channelMacro = dataManager.GetChannelMacroAction(channelMacroActionId);
            Log.Assert(channelMacro != null, "Channel Macro Action cannot be null. Invalid ID found.");
            if (channelMacro == null)
            {
                return null;
            }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Channel"))
                {
                    if (ReadElement(reader))
                    {
                        channelMacro.Channel = reader.Value;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("DeviceId"))
                {
                    if (ReadElement(reader))
                    {
                        channelMacro.DeviceId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Start"))
                {
                    // The code expects ReadElement to leave the reader on the wrapped Function
                    // element; if it is on anything else, no function is set. ReadFunctionAction
                    // then consumes through the Function end tag, so the Function's own DeviceId
                    // never reaches the DeviceId branch of this loop.
                    if (ReadElement(reader))
                    {
                        if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Function"))
                        {
                            ICfFunctionAction function = ReadFunctionAction(reader);
                            if (function != null)
                            {
                                channelMacro.SetStartFunctionAction(function);
                            }
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("End"))
                {
                    if (ReadElement(reader))
                    {
                        if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Function"))
                        {
                            ICfFunctionAction function = ReadFunctionAction(reader);
                            if (function != null)
                            {
                                channelMacro.SetEndFunctionAction(function);
                            }
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Delay"))
                {
                    ICfDelayAction delay = ReadDelayAction(reader);
                    if (delay != null)
                    {
                        channelMacro.SetDelayAction(delay);
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("ChannelMacro"))
                {
                    break;
                }
            }
            return channelMacro;
        }

        /// <summary>
        /// Writes the channel and device id, then the start and end function actions each inside a
        /// Start or End wrapper when present, and the delay action when present. DeviceId is
        /// written even when 0, unlike in WriteFunctionAction.
        /// </summary>
        protected override void WriteChannelMacroAction(XmlTextWriter writer, ICfChannelMacroAction channelMacroAction)
        {
            Log.Assert(channelMacroAction != null, "Channel Macro action cannot be null.");
            if (channelMacroAction == null)
            {
                return;
            }

            writer.WriteStartElement("ChannelMacro");
            writer.WriteAttributeString("Id", channelMacroAction.Id.ToString());
            writer.WriteElementString("Channel", channelMacroAction.Channel);
            writer.WriteElementString("DeviceId", channelMacroAction.DeviceId.ToString());

            ICfFunctionAction start = null;
            channelMacroAction.GetStartFunctionAction(out start);
            if (start != null)
            {
                writer.WriteStartElement("Start");
                WriteFunctionAction(writer, start);
                writer.WriteEndElement(); // ChannelMacroAction.Start
            }
            ICfFunctionAction end = null;
            channelMacroAction.GetEndFunctionAction(out end);
            if (end != null)
            {
                writer.WriteStartElement("End");
                WriteFunctionAction(writer, end);
                writer.WriteEndElement(); // ChannelMacroAction.End
            }

            ICfDelayAction delay = null;
            channelMacroAction.GetDelayAction(out delay);
            if (delay != null)
            {
                WriteDelayAction(writer, delay);
            }

            writer.WriteEndElement(); // Action.ChannelMacro
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns true as soon as it finds a function action whose Device equals the given device,
        /// checking in turn the activity's own action list, buttons directly on each page, buttons
        /// directly inside groups on a page, hard keys and firm keys. Only these places are
        /// searched; for example a button inside a group inside another group is not examined.
        /// WriteDevices uses the result to decide which devices to write.
        /// </summary>
        private bool IsDeviceLinkedToActivity(Device device, Activity activity)
        {
            // Check if device is used in activity level action list.
            Collection<Action> actionList = activity.ActionList.GetActions();
            foreach (Action action in actionList)
            {
                // Only actions of type Function are checked, and their Device is compared with the
                // given device using ==.
                if (action.Type == ActionType.Function && (action as FunctionAction).Device == device)
                {
                    return true;
                }
            }

            // Check if device is used on activity pages.
            Collection<Page> pages = activity.GetPages();
            foreach (Page page in pages)
            {
                Collection<Item> items = page.GetItems();
                foreach (Item item in items)
                {
                    if (item.ItemType == ItemType.Button)
                    {
                        actionList = (item as ButtonItem).ActionList.GetActions();
                        foreach (Action action in actionList)
                        {
                            if (action.Type == ActionType.Function && (action as FunctionAction).Device == device)
                            {
                                return true;
                            }
                        }
                    }
                    else if (item.ItemType == ItemType.Group)
                    {
                        Collection<Item> groupItems = (item as GroupItem).GetItems();
                        foreach (Item groupItem in groupItems)
                        {
                            if (groupItem.ItemType == ItemType.Button)
                            {
                                actionList = (groupItem as ButtonItem).ActionList.GetActions();
                                foreach (Action action in actionList)
                                {
                                    if (action.Type == ActionType.Function && (action as FunctionAction).Device == device)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Check if device is used in hard keys.
            Collection<HardKey> hardKeys = activity.GetHardKeys();
            foreach (HardKey hardKey in hardKeys)
            {
                actionList = hardKey.ActionList.GetActions();
                foreach (Action action in actionList)
                {
                    if (action.Type == ActionType.Function && (action as FunctionAction).Device == device)
                    {
                        return true;
                    }
                }
            }

            // Check if device is used in firm keys.
            Collection<FirmKey> firmKeys = activity.GetFirmKeys();
            foreach (FirmKey firmKey in firmKeys)
            {
                actionList = firmKey.ActionList.GetActions();
                foreach (Action action in actionList)
                {
                    if (action.Type == ActionType.Function && (action as FunctionAction).Device == device)
                    {
                        return true;
                    }
                }
            }
            // False means none of the searched places referred to the device, so WriteDevices
            // leaves it out of the file.
            return false;
        }

        #endregion
    }
}
