/*
 * Reads and writes an XML configuration file with three top-level sections: Images, Devices and
 * Activities. Loading walks the file with one forward-only XmlTextReader that every Read method
 * shares as a cursor. Each Read method looks up an existing object in the data manager by its Id
 * attribute, fills it from the child elements, and returns once it reaches its own end tag, so the
 * caller's loop resumes after that tag. Saving first gathers every macro reachable from the
 * manager's activity into the shared macros dictionary. The Write methods then use that dictionary
 * to decide which devices, macro categories and macros are exported, so it must be filled before
 * any of them run.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.CFInterfaces;
using System.Collections.ObjectModel;



namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Overrides the section readers and writers of XmlParserV6 for this file format. The base
    /// class supplies the data manager, the version numbers and the shared helpers such as
    /// ReadElement, ReadPoint, WriteLabel and WriteProntoScript.
    /// </summary>
    public class XgfParserV6 : XmlParserV6
    {
        /// <summary>
        /// Supplies the activity, the placeholder page and the image list that Save exports; the
        /// Write methods read it but never change it.
        /// </summary>
        private XgfManager xgfManager;
        /// <summary>
        /// Fixed at construction; when true, WriteActivities emits the includes of every written
        /// activity, and when false that block is left out entirely.
        /// </summary>
        private bool addIncludes;
        /// <summary>
        /// Maps each macro category to the macros in it that the exported activity can reach. Save
        /// fills it, and WriteDevices, WriteActivities, WritePages and WriteItems read it. Nothing
        /// in this class clears it, so on one instance it keeps the macros gathered by every
        /// earlier Save call.
        /// </summary>
        private Dictionary<MacroCategory, Collection<Macro>> macros;

        /// <summary>
        /// The data manager and minor version go to the base class. The minor version appears later
        /// in the root Version attribute, so MajorVersion M and minorVersion 3 give "M.3".
        /// </summary>
        public XgfParserV6(XgfManager xgfManager, DataManager dataManager, int minorVersion, bool addIncludes)
            : base(dataManager, minorVersion)
        {
            this.xgfManager = xgfManager;
            this.addIncludes = addIncludes;
            this.macros = new Dictionary<MacroCategory, Collection<Macro>>();
        }

        /// <summary>
        /// Returns true when the whole file is read without an exception, including a file that has
        /// none of the three sections. Objects that were filled before an exception keep the values
        /// already assigned, because every reader writes straight into objects owned by the data
        /// manager.
        /// </summary>
        public override bool Load(string xmlFilePath)
        {
            XmlTextReader reader = null;
            bool success = true;

            try
            {
                reader = new XmlTextReader(xmlFilePath);
                // With whitespace dropped, the Read loops see only element, text, CDATA and
                // end-element nodes, never the whitespace nodes between the indented tags that
                // Save writes.
                reader.WhitespaceHandling = WhitespaceHandling.None;
                // With no resolver set, DTD and external entity references in the file are not
                // fetched.
                reader.XmlResolver = null;

                while (reader.Read())
                {
                    // Only elements named Images, Devices or Activities start a section reader;
                    // every other node is passed over. The reader then returns on that section's
                    // end tag, so this loop picks up at the next sibling.
                    XmlNodeType nType = reader.NodeType;
                    // Read Images.
                    if (nType == XmlNodeType.Element)
                    {
                        // NameTable.Get returns null for a name the reader has not seen, and the
                        // comparison is by string value, so a file without an Images element
                        // simply never matches here.
                        if (reader.Name == reader.NameTable.Get("Images"))
                        {
                            ReadImages(reader);
                        }
                        // Read Devices.
                        else if (reader.Name == reader.NameTable.Get("Devices"))
                        {
                            ReadDevices(reader);
                        }
                        // Read Activities.
                        else if (reader.Name == reader.NameTable.Get("Activities"))
                        {
                            ReadActivities(reader);
                        }
                    }
                }
            }
            catch (System.IO.FileNotFoundException)
            {
                success = false;
            }
            catch (System.IO.DirectoryNotFoundException)
            {
                success = false;
            }
            catch (System.Xml.XmlException)
            {
                success = false;
            }
            catch (Exception)
            {
                // Catches anything the more specific handlers above did not, such as a
                // FormatException or OverflowException from XmlConvert when an Id or number is not
                // a valid unsigned integer.
                success = false;
            }
            finally
            {
                // Closes the reader in every case so the file handle is released, whether or not
                // the read succeeded.
                reader.Close();
            }
            return success;
        }

        /// <summary>
        /// Writes the root ConfigurationFile element with its sections in the order Images,
        /// Devices, Activities. Any exception is logged and turns the result into false. The writer
        /// is still flushed and closed, so the file on disk can be left partly written.
        /// </summary>
        public override bool Save(string xmlFilePath)
        {
            XmlTextWriter writer = null;

            bool success = true;
            try
            {
                // UTF8Encoding built with its default constructor writes no byte order mark at the
                // start of the file.
                writer = new XmlTextWriter(xmlFilePath, new System.Text.UTF8Encoding());
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement("ConfigurationFile");
                // For example, MajorVersion M with minorVersion 3 gives Version="M.3".
                writer.WriteAttributeString("Version", string.Format("{0}.{1}", this.MajorVersion, this.minorVersion));

                // Get Macro Categories linked to the Activity
                if (this.xgfManager.Activity != null)
                {
                    // Groups the reachable macros by their parent category. Macros A and B in
                    // category X and C in category Y give {X: [A, B], Y: [C]}.
                    foreach (Macro macro in this.GetMacrosLinkedToActivity((Activity)this.xgfManager.Activity))
                    {
                        // A parent that is not a MacroCategory gives a null key, which Dictionary
                        // rejects with ArgumentNullException; the catch below then turns Save into
                        // false.
                        MacroCategory parent = macro.Parent as MacroCategory;
                        Collection<Macro> macroCollection;
                        if (this.macros.TryGetValue(parent, out macroCollection))
                        {
                            macroCollection.Add(macro);
                        }
                        else
                        {
                            macroCollection = new Collection<Macro>();
                            macroCollection.Add(macro);
                            this.macros.Add(parent, macroCollection);
                        }
                    }
                }

                // Write Images.
                WriteImages(writer);

                // Write Devices.
                WriteDevices(writer);

                // Write Activities.
                WriteActivities(writer);

                // Closes ConfigurationFile; WriteEndDocument then closes anything still open.
                writer.WriteEndElement();
                writer.WriteEndDocument();

            }
            catch (Exception e)
            {
                success = false;
                Log.Exception(e);
            }
            finally
            {
                if (writer != null)
                {
                    // Flushes buffered output before closing so everything written so far reaches
                    // the file, even when an exception ended the write early.
                    writer.Flush();
                    writer.Close();
                }
            }
            return success;
        }

        /// <summary>
        /// Leaves the Images section out completely when the manager has no images. Null entries
        /// and entries with Id 0 are skipped, so an image with Id 7 and file name a.png becomes one
        /// Image element with Id="7" and a FileName child.
        /// </summary>
        protected override void WriteImages(XmlTextWriter writer)
        {
            Collection<ImageElement> imgElements = xgfManager.Images;
            if (imgElements == null || imgElements.Count == 0)
            {
                return;
            }

            writer.WriteStartElement("Images");

            ICfImageElement imageElement = null;
            for (int i = 0; i < imgElements.Count; i++)
            {
                imageElement = imgElements[i];

                if (imageElement != null &&
                    imageElement.Id != 0)
                {
                    writer.WriteStartElement("Image");
                    writer.WriteAttributeString("Id", imageElement.Id.ToString());
                    writer.WriteElementString("FileName", imageElement.FileName);
                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();
        }

        //*** Devices ***
        protected override void ReadDevices(XmlTextReader reader)
        {
            // An empty <Devices/> has no end tag, so reading on would consume the sibling
            // sections; returning here leaves the reader on that element.
            if (reader.IsEmptyElement)
            {
                // Nothing to read.
                return;
            }

            // Holds the device whose child elements are being read. It is set from each Device
            // element's Id attribute and cleared at that Device's end tag. When the lookup finds
            // no device, the assert fires and the device's children are skipped one by one.
            ICfDevice device = null;
            uint deviceId = 0;

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get("Device"))
                {
                    // MoveToAttribute moves the reader onto the attribute node; the next Read
                    // moves on into the element's content.
                    if (reader.MoveToAttribute("Id"))
                    {
                        // A non-numeric or out-of-range Id throws from XmlConvert, ends the whole
                        // load, and makes Load return false.
                        deviceId = XmlConvert.ToUInt32(reader.Value);
                        device = this.dataManager.GetDevice(deviceId);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("ControlType"))
                {
                    // The base helper ReadElement decides whether reader.Value holds this
                    // element's text; when it returns false the device keeps its current control
                    // type.
                    if (ReadElement(reader))
                    {
                        Log.Assert(device != null, "Null reference detected due to possible invalid Id.");
                        if (device != null)
                        {
                            // The text is compared without regard to case against the enum's
                            // string values. Any text that matches neither value sets the control
                            // type to Unknown rather than leaving it unchanged.
                            if (string.Compare(reader.Value, StringEnum.GetStringValue(DeviceControlType.Serial), true) == 0)
                            {
                                device.ControlType = DeviceControlType.Serial;
                            }
                            else if (string.Compare(reader.Value, StringEnum.GetStringValue(DeviceControlType.IR), true) == 0)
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
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("Brand"))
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
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("DeviceType"))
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
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("Model"))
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
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("Location"))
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
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("ExtenderId"))
                {
                    if (ReadElement(reader))
                    {
                        Log.Assert(device != null, "Null reference detected due to possible invalid Id.");
                        if (device != null)
                        {
                            // Parsed as an unsigned integer. WriteDevices leaves this element out
                            // when the value is 0, so on reload the device keeps whatever
                            // ExtenderId it already had.
                            device.ExtenderId = XmlConvert.ToUInt32(reader.Value);
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("ExtenderPort"))
                {
                    Log.Assert(device != null, "Null reference detected due to possible invalid Id.");
                    if (device != null)
                    {
                        // A fresh port is passed by ref so the base reader can fill it in place,
                        // and only then is it assigned to the device.
                        ExtenderPort port = new ExtenderPort();
                        ReadExtenderPort(reader, ref port);
                        device.ExtenderPort = port;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("PortSettings"))
                {
                    Log.Assert(device != null, "Null reference detected due to possible invalid Id.");
                    if (device != null)
                    {
                        // The settings are built from defaults and then filled by ReadPortSettings
                        // below; any field with no element in the file keeps its default value.
                        DevicePortSettings settings = new DevicePortSettings();
                        ReadPortSettings(reader, ref settings);
                        device.PortSettings = settings;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("Functions"))
                {
                    Log.Assert(device != null, "Null reference detected due to possible invalid Id.");
                    if (device != null)
                    {
                        // ReadFunctions reads on until </Functions>, so this loop resumes after
                        // the whole function list.
                        ReadFunctions(reader, device);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("Delays"))
                {
                    Log.Assert(device != null, "Null reference detected due to possible invalid Id.");
                    if (device != null)
                    {
                        ReadDelays(reader, device);
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement &&
                         reader.Name == reader.NameTable.Get("Device"))
                {
                    // Resetting at </Device> stops children of the next Device from landing on
                    // this one if its own Id lookup fails.
                    device = null;
                    deviceId = 0;
                }
                else if (reader.NodeType == XmlNodeType.EndElement &&
                         reader.Name == reader.NameTable.Get("Devices"))
                {
                    // Returns while the reader sits on </Devices>, so Load's loop continues with
                    // the next section.
                    return;
                }
            }
        }

        /// <summary>
        /// Parity names are matched case-sensitively against the exact text that
        /// WriteDevicePortSettings emits, and an unknown name leaves Parity unchanged. Data bits
        /// and baud rate are stored as direct integer casts. Stop bits use the codes 0, 1 and 2.
        /// </summary>
        protected override void ReadPortSettings(XmlTextReader reader, ref DevicePortSettings settings)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get("Rs232Parity"))
                {
                    if (ReadElement(reader))
                    {
                        string parity = reader.Value;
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
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("Rs232Databits"))
                {
                    if (ReadElement(reader))
                    {
                        // The integer is cast straight to the enum, so a value the enum does not
                        // define is stored as it stands, with no check.
                        settings.Databits = (Rs232Databits)XmlConvert.ToInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("Rs232BaudRate"))
                {
                    if (ReadElement(reader))
                    {
                        settings.BaudRate = (Rs232BaudRate)XmlConvert.ToInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("Rs232Stopbits"))
                {
                    if (ReadElement(reader))
                    {
                        // Maps code 0 to one stop bit, 1 to one and a half, and 2 to two,
                        // mirroring WriteDevicePortSettings. Any other value leaves Stopbits
                        // unchanged.
                        uint stopbits = XmlConvert.ToUInt32(reader.Value);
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
                else if (reader.NodeType == XmlNodeType.EndElement &&
                         reader.Name == reader.NameTable.Get("PortSettings"))
                {
                    // Stops on </PortSettings> so the caller's device loop resumes after the whole
                    // settings block.
                    return;
                }
            }
        }

        /// <summary>
        /// Each Function element gives an Id. Its Ir or Serial child decides which data-manager
        /// lookup uses that Id, and the function is added to the device before its body is read.
        /// The Name element is handled only after the body, matching the order in which
        /// WriteFunctions writes it; a Name that comes before the body finds no current function
        /// and is skipped.
        /// </summary>
        protected override void ReadFunctions(XmlTextReader reader, ICfDevice device)
        {
            if (reader.IsEmptyElement)
            {
                // Nothing to read.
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
                if (reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get("Function"))
                {
                    if (reader.MoveToAttribute("Id"))
                    {
                        // The Id is only remembered here; it takes effect once the Ir or Serial
                        // child shows which kind of function to look up.
                        functionId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("Ir"))
                {
                    ICfIrFunction irFunction = this.dataManager.GetIrFunction(functionId);
                    Log.Assert(irFunction != null, "Null reference detected due to possible invalid Id.");
                    if (irFunction != null)
                    {
                        // The function is attached to the device before ReadIrFunction runs, so it
                        // is attached even if its body turns out to be empty.
                        device.AddFunction(irFunction);
                        ReadIrFunction(reader, irFunction);
                        function = irFunction;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                        reader.Name == reader.NameTable.Get("Serial"))
                {
                    ICfSerialFunction serialFunction = this.dataManager.GetSerialFunction(functionId);
                    Log.Assert(serialFunction != null, "Null reference detected due to possible invalid Id.");
                    if (serialFunction != null)
                    {
                        device.AddFunction(serialFunction);
                        ReadSerialFunction(reader, serialFunction);
                        function = serialFunction;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("Name"))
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
                else if (reader.NodeType == XmlNodeType.EndElement &&
                         reader.Name == reader.NameTable.Get("Function"))
                {
                    // Clearing at </Function> keeps a later Name element from renaming the
                    // previous function.
                    function = null;
                    functionId = 0;
                }
                else if (reader.NodeType == XmlNodeType.EndElement &&
                         reader.Name == reader.NameTable.Get("Functions"))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Reads the body of an Ir element. Protected is a presence flag, IrCode is text, and
        /// Duration holds either an empty WhilePressed element or a Normal element with a numeric
        /// duration.
        /// </summary>
        protected override void ReadIrFunction(XmlTextReader reader, ICfIrFunction function)
        {
            if (reader.IsEmptyElement)
            {
                // Nothing to read.
                return;
            }

            Log.Assert(function != null, "Null reference cannot be passed as parameter.");
            if (function == null)
            {
                return;
            }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get("Protected"))
                {
                    // Only the presence of the element matters; nothing here sets ProtectedCode
                    // back to false.
                    function.ProtectedCode = true;
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("IrCode"))
                {
                    if (ReadElement(reader))
                    {
                        function.IrCode = reader.Value;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get("Duration"))
                {
                    // Builds a fresh duration and reads until </Duration>. WhilePressed forces the
                    // value to 0, while Normal switches to a timed duration and takes its number,
                    // so <Normal>300</Normal> gives type Duration and value 300. A Duration with
                    // neither child assigns a default IrDuration.
                    IrDuration duration = new IrDuration();
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element &&
                            reader.Name == reader.NameTable.Get("WhilePressed"))
                        {
                            duration.Type = IrDurationType.WhilePressed;
                            duration.Duration = 0;
                        }
                        else if (reader.NodeType == XmlNodeType.Element &&
                            reader.Name == reader.NameTable.Get("Normal"))
                        {
                            duration.Type = IrDurationType.Duration;
                            if (ReadElement(reader))
                            {
                                duration.Duration = XmlConvert.ToUInt32(reader.Value);
                            }
                        }
                        else if (reader.NodeType == XmlNodeType.EndElement &&
                                 reader.Name == reader.NameTable.Get("Duration"))
                        {
                            break;
                        }
                    }
                    // Assigned even when no child matched, which replaces any duration the
                    // function had before.
                    function.IrDuration = duration;
                }
                else if (reader.NodeType == XmlNodeType.EndElement &&
                         reader.Name == reader.NameTable.Get("Ir"))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Reads the body of a Serial element. CommandType is matched case-sensitively against
        /// "Ascii" and "Hex". Repeat ignores case because WriteFunctions emits bool.ToString(),
        /// that is "True" or "False". Any other text leaves the property unchanged.
        /// </summary>
        protected override void ReadSerialFunction(XmlTextReader reader, ICfSerialFunction function)
        {
            if (reader.IsEmptyElement)
            {
                // Nothing to read.
                return;
            }

            Log.Assert(function != null, "Null reference cannot be passed as parameter.");
            if (function == null)
            {
                return;
            }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get("Command"))
                {
                    if (ReadElement(reader))
                    {
                        function.Command = reader.Value;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("CommandType"))
                {
                    if (ReadElement(reader))
                    {
                        string commandType = reader.Value;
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
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("Repeat"))
                {
                    if (ReadElement(reader))
                    {
                        // The case-insensitive compare lets the "True" written by bool.ToString()
                        // match "true".
                        if (string.Compare(reader.Value, "true", true) == 0)
                        {
                            function.CommandRepeat = true;
                        }
                        else if (string.Compare(reader.Value, "false", true) == 0)
                        {
                            function.CommandRepeat = false;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get("RepeatDelay"))
                {
                    if (ReadElement(reader))
                    {
                        function.CommandRepeatDelay = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement &&
                         reader.Name == reader.NameTable.Get("Serial"))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Each Delay element's Id attribute is remembered, and the General or PowerOn child then
        /// looks the delay up by that Id together with the delay type. The delay's value is set
        /// first and the delay is then added to the device, so &lt;Delay
        /// Id="4"&gt;&lt;General&gt;500&lt;/General&gt;&lt;/Delay&gt; adds delay 4 as a General
        /// delay of 500.
        /// </summary>
        protected override void ReadDelays(XmlTextReader reader, ICfDevice device)
        {
            if (reader.IsEmptyElement)
            {
                // Nothing to read.
                return;
            }

            Log.Assert(device != null, "Null reference cannot be passed as parameter.");
            if (device == null)
            {
                return;
            }

            ICfDeviceDelay delay = null;
            UInt32 delayId = 0;


            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get("Delay"))
                {
                    if (reader.MoveToAttribute("Id"))
                    {
                        delayId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("General"))
                {
                    if (ReadElement(reader))
                    {
                        delay = this.dataManager.GetDeviceDelay(delayId, DelayType.General);
                        Log.Assert(delay != null, "Null reference detected due to possible invalid Id.");
                        if (delay != null)
                        {
                            delay.Delay = XmlConvert.ToUInt32(reader.Value);
                            // The delay is added only after its value is set, and only when the
                            // lookup found it.
                            device.AddDelay(delay);
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("PowerOn"))
                {
                    if (ReadElement(reader))
                    {
                        delay = this.dataManager.GetDeviceDelay(delayId, DelayType.PowerOn);
                        Log.Assert(delay != null, "Null reference detected due to possible invalid Id.");
                        if (delay != null)
                        {
                            delay.Delay = XmlConvert.ToUInt32(reader.Value);
                            device.AddDelay(delay);
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement &&
                         reader.Name == reader.NameTable.Get("Delays"))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Writes only devices that the exported activity uses directly, or that a collected macro
        /// calls through a function action. Null entries are skipped, and the section is left out
        /// entirely when the data manager has no devices.
        /// </summary>
        protected override void WriteDevices(XmlTextWriter writer)
        {
            Collection<ICfDevice> devices = null;
            this.dataManager.GetDevices(out devices);

            Log.Assert(devices != null, "Device collection reference cannot be null.");
            if (devices == null || devices.Count == 0)
            {
                return;
            }

            writer.WriteStartElement("Devices");

            ICfDevice device = null;
            for (int i = 0; i < devices.Count; i++)
            {
                device = devices[i];

                if (device != null)
                {
                    bool writeDevice = false;

                    // check if device is linked to the activity
                    if (IsDeviceLinkedToActivity(device as Device, this.xgfManager.Activity as Activity))
                    {
                        writeDevice = true;
                    }
                    else
                    {
                        // check if device is linked to macros
                        foreach (KeyValuePair<MacroCategory, Collection<Macro>> kvp in this.macros)
                        {
                            foreach (Macro macro in kvp.Value)
                            {
                                if (IsDeviceLinkedToMacro(device as Device, macro))
                                {
                                    writeDevice = true;
                                    break;
                                }
                            }

                            if (writeDevice)
                            {
                                break;
                            }
                        }
                    }

                    if (writeDevice)
                    {
                        writer.WriteStartElement("Device");
                        writer.WriteAttributeString("Id", device.Id.ToString());

                        // A control type of Unknown is written as an empty ControlType element.
                        string s = "";
                        if (device.ControlType == DeviceControlType.Serial)
                        {
                            s = "RS";
                        }
                        else if (device.ControlType == DeviceControlType.IR)
                        {
                            s = "IR";
                        }
                        writer.WriteElementString("ControlType", s);
                        writer.WriteElementString("Brand", device.Brand);
                        writer.WriteElementString("DeviceType", device.DeviceType);
                        writer.WriteElementString("Model", device.Model);
                        writer.WriteElementString("Location", device.Location);
                        // An ExtenderId of 0 is left out, so a file without the element means no
                        // extender.
                        if (device.ExtenderId != 0)
                        {
                            writer.WriteElementString("ExtenderId", device.ExtenderId.ToString());
                        }
                        // The extender port, port settings, functions and delays are always
                        // written in this order for each exported device.
                        WriteExtenderPort(writer, device.ExtenderPort);

                        WriteDevicePortSettings(writer, device);
                        WriteFunctions(writer, device);
                        WriteDelays(writer, device);

                        writer.WriteEndElement();
                    }
                }
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Mirrors ReadPortSettings. Parity is written by name, data bits and baud rate as their
        /// integer enum values, and stop bits as the codes 0, 1 and 2. A parity or stop-bits value
        /// outside the listed cases leaves that element out.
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
                    {
                        writer.WriteElementString("Rs232Parity", "None");
                    }
                    break;
                case Rs232Parity.Even:
                    {
                        writer.WriteElementString("Rs232Parity", "Even");
                    }
                    break;
                case Rs232Parity.Odd:
                    {
                        writer.WriteElementString("Rs232Parity", "Odd");
                    }
                    break;
                case Rs232Parity.Mark:
                    {
                        writer.WriteElementString("Rs232Parity", "Mark");
                    }
                    break;
                case Rs232Parity.Space:
                    {
                        writer.WriteElementString("Rs232Parity", "Space");
                    }
                    break;
            }

            // Cast to int so the reader's integer cast gives back the same enum value.
            writer.WriteElementString("Rs232Databits", ((int)device.PortSettings.Databits).ToString());
            writer.WriteElementString("Rs232BaudRate", ((int)device.PortSettings.BaudRate).ToString());

            switch (device.PortSettings.Stopbits)
            {
                case Rs232Stopbits.Stopbit1:
                    {
                        writer.WriteElementString("Rs232Stopbits", "0");
                    }
                    break;
                case Rs232Stopbits.Stopbit1_5:
                    {
                        writer.WriteElementString("Rs232Stopbits", "1");
                    }
                    break;
                case Rs232Stopbits.Stopbit2:
                    {
                        writer.WriteElementString("Rs232Stopbits", "2");
                    }
                    break;
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes each non-null function with its Id, an Ir or Serial body chosen by its Type, and
        /// then its Name. A function of any other type gets a Function element with only a Name.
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
            for (int i = 0; i < functions.Count; i++)
            {
                function = functions[i];

                if (function != null)
                {
                    writer.WriteStartElement("Function");
                    writer.WriteAttributeString("Id", function.Id.ToString());

                    switch (function.Type)
                    {
                        case FunctionType.IR:
                            {
                                writer.WriteStartElement("Ir");
                                // The cast relies on a function of type IR implementing
                                // ICfIrFunction; an object that does not would throw
                                // InvalidCastException here.
                                ICfIrFunction irFunction = (ICfIrFunction)function;

                                if (irFunction.ProtectedCode)
                                {
                                    // An empty Protected element marks protected code, and
                                    // ReadIrFunction treats its presence as true.
                                    writer.WriteElementString("Protected", "");
                                }

                                // The IrCode element is left out when the code is null or empty.
                                if (!string.IsNullOrEmpty(irFunction.IrCode))
                                {
                                    writer.WriteElementString("IrCode", irFunction.IrCode);
                                }

                                // The Duration element is always written; it stays empty when the
                                // duration type is neither WhilePressed nor Duration.
                                writer.WriteStartElement("Duration");
                                if (irFunction.IrDuration.Type == IrDurationType.WhilePressed)
                                {
                                    writer.WriteElementString("WhilePressed", "");
                                }
                                else if (irFunction.IrDuration.Type == IrDurationType.Duration)
                                {
                                    writer.WriteElementString("Normal", irFunction.IrDuration.Duration.ToString());
                                }
                                writer.WriteEndElement();

                                writer.WriteEndElement();
                            }
                            break;
                        case FunctionType.Serial:
                            {
                                writer.WriteStartElement("Serial");
                                ICfSerialFunction serialFunction = (ICfSerialFunction)function;
                                writer.WriteElementString("Command", serialFunction.Command);

                                if (serialFunction.CommandType == SerialCommandType.Ascii)
                                {
                                    writer.WriteElementString("CommandType", "Ascii");
                                }
                                else if (serialFunction.CommandType == SerialCommandType.Hex)
                                {
                                    writer.WriteElementString("CommandType", "Hex");
                                }

                                // bool.ToString() writes "True" or "False", which
                                // ReadSerialFunction matches without regard to case.
                                writer.WriteElementString("Repeat", serialFunction.CommandRepeat.ToString());

                                writer.WriteElementString("RepeatDelay", serialFunction.CommandRepeatDelay.ToString());

                                writer.WriteEndElement();
                            }
                            break;
                        default:
                            break;
                    }

                    writer.WriteElementString("Name", function.Name);
                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes each non-null delay as a Delay element with its Id and one General or PowerOn
        /// child carrying the value. A delay of any other type gets an empty Delay element.
        /// </summary>
        protected override void WriteDelays(XmlTextWriter writer, ICfDevice device)
        {
            Log.Assert(device != null, "Device cannot be null");

            Collection<ICfDeviceDelay> delays = null;
            device.GetDelays(out delays);

            Log.Assert(delays != null, "Delay collection reference cannot be null.");
            if (delays == null || delays.Count == 0)
            {
                return;
            }

            writer.WriteStartElement("Delays");

            ICfDeviceDelay delay = null;
            for (int i = 0; i < delays.Count; i++)
            {
                delay = delays[i];

                if (delay != null)
                {
                    writer.WriteStartElement("Delay");
                    writer.WriteAttributeString("Id", delay.Id.ToString());

                    switch (delay.DelayType)
                    {
                        case DelayType.General:
                            {
                                writer.WriteElementString("General", delay.Delay.ToString());
                            }
                            break;
                        case DelayType.PowerOn:
                            {
                                writer.WriteElementString("PowerOn", delay.Delay.ToString());
                            }
                            break;
                    }

                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns false only when ReadActivityIncludes fails, and that result also ends the loop.
        /// Each Activity element's Id is kept until a type element (Home, Normal, Macros or one of
        /// the specialised kinds) looks the activity up, and the later children then apply to that
        /// activity. State resets at &lt;/Activity&gt;.
        /// </summary>
        protected override bool ReadActivities(XmlTextReader reader)
        {
            if (reader.IsEmptyElement)
            {
                // Nothing to read.
                return true;
            }

            ICfActivity activity = null;
            uint activityId = 0;
            bool success = true;
            // Read runs before success is tested, so after a failed include one more node is
            // consumed before the loop ends.
            while (reader.Read() && success)
            {
                if (reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get("Activity"))
                {
                    if (reader.MoveToAttribute("Id"))
                    {
                        activityId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("Home"))
                {
                    // Type elements only choose the lookup. Home, Normal and Macros have no body
                    // of their own, while the specialised kinds below hand their bodies to base
                    // readers.
                    ICfHomeActivity homeActivity = this.dataManager.GetHomeActivity(activityId);
                    Log.Assert(homeActivity != null, "Null reference detected due to possible invalid Id.");
                    if (homeActivity != null)
                    {
                        activity = homeActivity;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("Normal"))
                {
                    ICfActivity normalActivity = this.dataManager.GetActivity(activityId);
                    Log.Assert(normalActivity != null, "Null reference detected due to possible invalid Id.");
                    if (normalActivity != null)
                    {
                        activity = normalActivity;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("LutronLighting"))
                {
                    ICfLutronLightingActivity lutronActivity = this.dataManager.GetLutronLightingActivity(activityId);
                    Log.Assert(lutronActivity != null, "Null reference detected due to possible invalid Id.");
                    if (lutronActivity != null)
                    {
                        // The body is read before activity is set, so the activity becomes current
                        // only after its specialised settings have been read.
                        ReadLutronLightingActivity(reader, lutronActivity);
                        activity = lutronActivity;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("EscientServer"))
                {
                    ICfEscientServerActivity escentActivity = this.dataManager.GetEscientServerActivity(activityId);
                    Log.Assert(escentActivity != null, "Null reference detected due to possible invalid Id.");
                    if (escentActivity != null)
                    {
                        ReadEscientServerActivity(reader, escentActivity);
                        activity = escentActivity;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("IMergeServer"))
                {
                    ICfIMergeServerActivity iMergeServerActivity = this.dataManager.GetIMergeServerActivity(activityId);
                    Log.Assert(iMergeServerActivity != null, "Null reference detected due to possible invalid Id.");
                    if (iMergeServerActivity != null)
                    {
                        this.ReadIMergeServerActivity(reader, iMergeServerActivity);
                        activity = iMergeServerActivity;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("WindowsMediaCenter"))
                {
                    ICfWindowsMediaCenterActivity windowsMediaCenterActivity = this.dataManager.GetWindowsMediaCenterActivity(activityId);
                    Log.Assert(windowsMediaCenterActivity != null, "Null reference detected due to possible invalid Id.");
                    if (windowsMediaCenterActivity != null)
                    {
                        this.ReadWindowsMediaCenterActivity(reader, windowsMediaCenterActivity);
                        activity = windowsMediaCenterActivity;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get("Macros"))
                {
                    ICFMacroActivity macroActivity = this.dataManager.GetReusableMacrosActivity(activityId);
                    Log.Assert(macroActivity != null, "Null reference detected due to possible invalid Id.");
                    if (macroActivity != null)
                    {
                        activity = macroActivity;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("Name"))
                {
                    // When ReadElement reports no value, the name becomes empty rather than
                    // staying unchanged.
                    if (!ReadElement(reader))
                    {
                        activity.Name = string.Empty;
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
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("Includes"))
                {
                    // Includes are read for the current activity, and a failure here stops the
                    // rest of the Activities section.
                    success = ReadActivityIncludes(reader, activity);
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("ActionList"))
                {
                    Log.Assert(activity != null, "Null reference detected due to possible invalid Id.");
                    if (activity != null)
                    {
                        // A null result from ReadActionList leaves the activity's existing action
                        // list in place.
                        ICfActionList actionList = ReadActionList(reader);
                        if (actionList != null)
                        {
                            activity.SetActionList(actionList);
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("Pages"))
                {
                    Log.Assert(activity != null, "Null reference detected due to possible invalid Id.");
                    if (activity != null)
                    {
                        ReadPages(reader, activity);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("Keys"))
                {
                    Log.Assert(activity != null, "Null reference detected due to possible invalid Id.");
                    if (activity != null)
                    {
                        ReadKeys(reader, activity);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("BackgroundImageId"))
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
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("StretchBackground"))
                {
                    Log.Assert(activity != null, "Null reference detected due to possible invalid Id.");
                    if (activity != null)
                    {
                        // StretchBackground is a presence flag; it is never set back to false
                        // here.
                        activity.StretchBackground = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("ScriptName"))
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
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("Script"))
                {
                    if (ReadElement(reader))
                    {
                        // The script is taken only when ReadElement leaves the reader on a CDATA
                        // node; ReadString then returns the text content, and script stored as
                        // plain text is passed over.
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
                else if (reader.NodeType == XmlNodeType.EndElement &&
                         reader.Name == reader.NameTable.Get("Activity"))
                {
                    // Clearing the current activity stops the children of the next Activity from
                    // being applied to this one if its own lookup fails.
                    activity = null;
                    activityId = 0;
                }
                else if (reader.NodeType == XmlNodeType.EndElement &&
                         reader.Name == reader.NameTable.Get("Activities"))
                {
                    return success;
                }
            }

            // Reached when the input ends before </Activities>; the result so far is returned.
            return success;
        }

        /// <summary>
        /// Always writes an Activities element. When there is an activity, the reusable macros
        /// activity comes first if any macro was collected, followed by the activity itself.
        /// Otherwise a placeholder activity with Id 1 carries the manager's single page.
        /// </summary>
        protected override void WriteActivities(XmlTextWriter writer)
        {
            writer.WriteStartElement("Activities");

            // if there is an Activity
            if (this.xgfManager.Activity != null)
            {
                Collection<Activity> activities = new Collection<Activity>();
                // add the prototype macros activity if macros exist
                if (this.macros.Count > 0)
                {
                    // The reusable macros activity comes from the active project, not from the
                    // data manager, and its pages are cut down later to the categories in the
                    // macros dictionary.
                    activities.Add((Activity)SolutionManager.Instance.ActiveProject.GetReusableMacrosActivity());
                }
                activities.Add((Activity)this.xgfManager.Activity);

                ICfActionList actionList;
                foreach (Activity activity in activities)
                {
                    writer.WriteStartElement("Activity");
                    writer.WriteAttributeString("Id", activity.Id.ToString());
                    // Types with their own writers emit their own type element. Normal, Home and
                    // Macro get an empty marker element, and any other type gets none.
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
                            this.WriteIMergeServerActivity(writer, activity as ICfIMergeServerActivity);
                            break;
                        case ActivityType.WindowsMediaCenter:
                            this.WriteWindowsMediaCenterActivity(writer, activity as ICfWindowsMediaCenterActivity);
                            break;
                        case ActivityType.Home:
                            writer.WriteStartElement("Home");
                            writer.WriteEndElement();
                            break;
                        case ActivityType.Macro:
                            writer.WriteStartElement("Macros");
                            writer.WriteEndElement();
                            break;
                    }

                    writer.WriteElementString("Name", activity.Name);

                    // Includes are written only when requested at construction.
                    if (addIncludes)
                    {
                        WriteActivityIncludes(writer, activity);
                    }

                    // Reset on each pass so one activity's action list cannot leak into the next
                    // if GetActionList leaves the value unset.
                    actionList = null;
                    activity.GetActionList(out actionList);
                    if (actionList != null)
                    {
                        WriteActionList(writer, actionList);
                    }

                    WritePages(writer, activity);
                    WriteKeys(writer, activity);

                    // Background image Id 0 is left out; StretchBackground is written as an empty
                    // marker only when it is true.
                    if (activity.BackgroundImageId != 0)
                    {
                        writer.WriteElementString("BackgroundImageId", activity.BackgroundImageId.ToString());
                    }
                    if (activity.StretchBackground)
                    {
                        writer.WriteElementString("StretchBackground", "");
                    }
                    writer.WriteElementString("ScriptName", activity.ProntoScriptName);
                    WriteProntoScript(writer, activity.ProntoScript);

                    writer.WriteEndElement();
                }
            }
            // create a dummy one
            else
            {
                // The placeholder always uses Id "1", the type Normal and the name "Dummy
                // Activity". WritePages receives null so that it exports the manager's page, and
                // no keys are written.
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
        /// Chooses the pages by case. A null activity gives the manager's single page, a Macro
        /// activity gives only the categories that received a macro in Save, and any other activity
        /// gives its own pages. Pages with Id 0 are skipped, and each page's Type enum name becomes
        /// an empty element, so a type named T is written as &lt;T/&gt;.
        /// </summary>
        protected override void WritePages(XmlTextWriter writer, ICfActivity activity)
        {
            Collection<ICfPage> pages = null;
            // Dummy Page. Pass null as parameter.
            if (activity == null)
            {
                pages = new Collection<ICfPage>();
                pages.Add(this.xgfManager.Page);
            }
            else
            {
                if (activity.Type == ActivityType.Macro)
                {
                    pages = new Collection<ICfPage>();
                    MacroActivity macroActivity = activity as MacroActivity;
                    if (macroActivity != null)
                    {
                        // Categories keep the activity's order, filtered to the keys of the macros
                        // dictionary, so a category none of whose macros is reachable is not
                        // exported.
                        Collection<MacroCategory> categories = macroActivity.GetMacroCategories();
                        foreach (MacroCategory category in categories)
                        {
                            if (this.macros.ContainsKey(category))
                            {
                                pages.Add(category);
                            }
                        }
                    }
                }
                else
                {
                    activity.GetPages(out pages);
                }
            }

            Log.Assert(pages != null, "Page collection reference cannot be null.");
            if (pages == null || pages.Count == 0)
            {
                return;
            }

            writer.WriteStartElement("Pages");

            for (int i = 0; i < pages.Count; i++)
            {
                if (pages[i].Id != 0)
                {
                    writer.WriteStartElement("Page");
                    writer.WriteAttributeString("Id", pages[i].Id.ToString());

                    // The element name comes from the enum's ToString(), so renaming an enum
                    // member changes the file format.
                    writer.WriteElementString(pages[i].Type.ToString(), "");
                    writer.WriteElementString("Name", pages[i].Name);

                    if (pages[i].Hidden)
                    {
                        writer.WriteElementString("Hidden", "");
                    }

                    if (pages[i].Locked)
                    {
                        writer.WriteElementString("Locked", "");
                    }

                    writer.WriteStartElement("ScriptName");
                    // bool.ToString() gives "True" or "False" for the ReadOnly attribute.
                    writer.WriteAttributeString("ReadOnly", pages[i].ProntoScriptNameReadOnly.ToString());
                    writer.WriteString(pages[i].ProntoScriptName);
                    writer.WriteEndElement();

                    WriteProntoScript(writer, pages[i].ProntoScript);

                    writer.WriteElementString("ScriptRepeatInterval", pages[i].ProntoScriptRepeatInterval.ToString());

                    WriteItems(writer, pages[i]);

                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// For a macro category page, the items are the category's macros that are also in the
        /// collected set, in the category's order; other pages supply their own items. Items with
        /// Id 0 are skipped, and an item type outside the four handled ones gets an empty Item
        /// element.
        /// </summary>
        protected override void WriteItems(XmlTextWriter writer, ICfPage page)
        {
            Log.Assert(page != null, "Null reference cannot be passed as parameter.");
            if (page == null)
            {
                return;
            }

            Collection<ICfItem> items = null;
            if (page is ICFMacroCategory)
            {
                items = new Collection<ICfItem>();
                MacroCategory category = page as MacroCategory;
                if (category != null)
                {
                    foreach (Macro macro in category.GetMacros())
                    {
                        Collection<Macro> macroCollection = new Collection<Macro>();
                        // TryGetValue replaces the local collection with the stored one, so only
                        // macros gathered in Save pass the Contains test.
                        if (this.macros.TryGetValue(category, out macroCollection) && macroCollection.Contains(macro))
                        {
                            items.Add(macro);
                        }
                    }
                }
            }
            else
            {
                page.GetItems(out items);
            }                        

            Log.Assert(items != null, "Page collection reference cannot be null.");
            if (items == null || items.Count == 0)
            {
                return;
            }

            writer.WriteStartElement("Items");

            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].Id != 0)
                {
                    writer.WriteStartElement("Item");
                    writer.WriteAttributeString("Id", items[i].Id.ToString());

                    switch (items[i].ItemType)
                    {
                        case ItemType.Button:
                            {
                                WriteButtonItem(writer, items[i] as ICfButtonItem);
                            }
                            break;
                        case ItemType.Panel:
                            {
                                WritePanelItem(writer, items[i] as ICfPanelItem);
                            }
                            break;
                        case ItemType.SystemItem:
                            {
                                WriteSystemItem(writer, items[i] as ICfSystemItem);
                            }
                            break;
                        case ItemType.Group:
                            {
                                WriteGroup(writer, items[i] as ICfGroupItem);
                            }
                            break;
                    }

                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// KeyID and NoPunchThrough are written before the HardKey or FirmKey body, so their values
        /// are held until &lt;/Key&gt; and applied to the key found by then. For example, KeyID 12
        /// with NoPunchThrough and a HardKey body adds the hard key, reads its body, and at
        /// &lt;/Key&gt; sets KeyId to 12 and PunchThrough to false. All state then resets, with
        /// punchThrough back to true.
        /// </summary>
        protected override void ReadKeys(XmlTextReader reader, ICfActivity activity)
        {
            if (reader.IsEmptyElement)
            {
                // Nothing to read.
                return;
            }

            Log.Assert(activity != null, "Null reference cannot be passed as parameter.l");
            if (activity == null)
            {
                return;
            }


            ICfKey key = null;
            uint keyId = 0;
            KeyId keyIdEnum = KeyId.Invalid;
            // Defaults to true, so a Key without a NoPunchThrough element ends up as
            // punch-through.
            bool punchThrough = true;

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get("Key"))
                {
                    if (reader.MoveToAttribute("Id"))
                    {
                        keyId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("KeyID"))
                {
                    if (ReadElement(reader))
                    {
                        // The number is cast straight to KeyId with no check that the value is
                        // defined.
                        keyIdEnum = (KeyId)XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("NoPunchThrough"))
                {
                    punchThrough = false;
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("HardKey"))
                {
                    ICfHardKey hardKey = this.dataManager.GetHardKey(keyId);
                    Log.Assert(hardKey != null, "Null reference detected due to possible invalid Id.");
                    if (hardKey != null)
                    {
                        // The key is added to the activity before its body is read.
                        activity.AddKey(hardKey);
                        ReadHardKey(reader, hardKey);
                        key = hardKey;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                        reader.Name == reader.NameTable.Get("FirmKey"))
                {
                    ICfFirmKey firmKey = this.dataManager.GetFirmKey(keyId);
                    Log.Assert(firmKey != null, "Null reference detected due to possible invalid Id.");
                    if (firmKey != null)
                    {
                        activity.AddKey(firmKey);
                        ReadFirmKey(reader, firmKey);
                        key = firmKey;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement &&
                         reader.Name == reader.NameTable.Get("Key"))
                {
                    // A key whose lookup failed is null here, so the held KeyID is dropped.
                    if (key != null)
                    {
                        key.KeyId = keyIdEnum;
                    }
                    // Only hard keys receive the punch-through flag; for firm keys the
                    // NoPunchThrough element has no effect.
                    if (key is ICfHardKey)
                    {
                        ((ICfHardKey)key).PunchThrough = punchThrough;
                    }
                    key = null;
                    keyId = 0;
                    keyIdEnum = KeyId.Invalid;
                    punchThrough = true;
                }
                else if (reader.NodeType == XmlNodeType.EndElement &&
                         reader.Name == reader.NameTable.Get("Keys"))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Reads a HardKey body up to &lt;/HardKey&gt;. The action list is assigned even when
        /// ReadActionList returns null, and ActiveScript is a presence flag.
        /// </summary>
        protected override void ReadHardKey(XmlTextReader reader, ICfHardKey key)
        {
            if (reader.IsEmptyElement)
            {
                // Nothing to read.
                return;
            }

            Log.Assert(key != null, "Null reference cannot be passed as parameter.");
            if (key == null)
            {
                return;
            }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get("ActionList"))
                {
                    ICfActionList actionList = ReadActionList(reader);
                    key.SetActionList(actionList);
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("Script"))
                {
                    if (ReadElement(reader))
                    {
                        // The script is read only from a CDATA node, as in ReadActivities.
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
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("ActiveScript"))
                {
                    Log.Assert(key != null, "Null reference detected due to possible invalid Id.");
                    if (key != null)
                    {
                        key.IsProntoScriptActive = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement &&
                         reader.Name == reader.NameTable.Get("HardKey"))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Reads a FirmKey body through the base geometry, color and label helpers until
        /// &lt;/FirmKey&gt;. Image Ids are parsed as unsigned integers.
        /// </summary>
        protected override void ReadFirmKey(XmlTextReader reader, ICfFirmKey key)
        {
            if (reader.IsEmptyElement)
            {
                // Nothing to read.
                return;
            }

            Log.Assert(key != null, "Null reference cannot be passed as parameter.");
            if (key == null)
            {
                return;
            }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get("Position"))
                {
                    key.Position = ReadPoint(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("Dimension"))
                {
                    key.Dimension = ReadSize(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("BackgroundColor"))
                {
                    key.BackgroundColor = ReadColor(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("BackgroundColorPressed"))
                {
                    key.BackgroundColorPressed = ReadColor(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("ImageId"))
                {
                    if (ReadElement(reader))
                    {
                        key.ImageId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("ImagePressedId"))
                {
                    if (ReadElement(reader))
                    {
                        key.PressedImageId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("Label"))
                {
                    // The label is fetched from the key and filled in place, so the key must
                    // already own a label object.
                    ICfLabel label = null;
                    key.GetLabel(out label);
                    ReadLabel(reader, label);
                }
                else if (reader.NodeType == XmlNodeType.EndElement &&
                         reader.Name == reader.NameTable.Get("FirmKey"))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Writes an activity's keys, skipping any with Id 0. A firm key is written only when it is
        /// not punch-through. A hard key is always written, but its action list, script and active
        /// flag appear only when it is not punch-through. A punch-through hard key therefore gets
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
            for (int i = 0; i < keys.Count; i++)
            {
                key = keys[i];

                if (key.Id != 0)
                {
                    switch (key.Type)
                    {
                        case KeyType.FirmKey:
                            {
                                ICfFirmKey firmKey = key as ICfFirmKey;
                                // A punch-through firm key, or a key of type FirmKey that is not
                                // an ICfFirmKey, is skipped, and continue moves on to the next
                                // key.
                                if (firmKey == null || firmKey.PunchThrough)
                                {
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

                                writer.WriteEndElement();
                                writer.WriteEndElement();
                            }
                            break;
                        case KeyType.HardKey:
                            {
                                writer.WriteStartElement("Key");
                                writer.WriteAttributeString("Id", key.Id.ToString());

                                writer.WriteElementString("KeyID", ((int)key.KeyId).ToString());

                                ICfHardKey hardKey = key as ICfHardKey;
                                if (hardKey != null)
                                {
                                    // NoPunchThrough must come before the HardKey element, because
                                    // ReadKeys keeps the flag and applies it at </Key>.
                                    if (!hardKey.PunchThrough)
                                    {
                                        writer.WriteElementString("NoPunchThrough", "");
                                    }

                                    writer.WriteStartElement("HardKey");

                                    if (!hardKey.PunchThrough)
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

                                    writer.WriteEndElement();
                                }

                                writer.WriteEndElement();
                            }
                            break;
                        default:
                            break;
                    }
                }
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads a Panel body until &lt;/Panel&gt;. Transparent is a presence flag, and the label
        /// is filled in place on the panel's existing label object.
        /// </summary>
        protected override void ReadPanelItem(XmlTextReader reader, ICfPanelItem panelItem)
        {
            if (reader.IsEmptyElement)
            {
                // Nothing to read.
                return;
            }

            Log.Assert(panelItem != null, "Panel Item cannot be null");
            if (panelItem == null)
            {
                return;
            }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get("Position"))
                {
                    panelItem.Position = ReadPoint(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("Dimension"))
                {
                    panelItem.Dimension = ReadSize(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("BackgroundColor"))
                {
                    panelItem.BackgroundColor = ReadColor(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("ImageId"))
                {
                    if (ReadElement(reader))
                    {
                        panelItem.ImageId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                        reader.Name == reader.NameTable.Get("Transparent"))
                {
                    panelItem.Transparent = true;
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("Label"))
                {
                    ICfLabel label = null;
                    panelItem.GetLabel(out label);
                    ReadLabel(reader, label);
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("ScriptName"))
                {
                    if (ReadElement(reader))
                    {
                        panelItem.ProntoScriptName = reader.Value;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement &&
                         reader.Name == reader.NameTable.Get("Panel"))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Mirrors ReadPanelItem. Image Id 0 and a false Transparent are left out, and the label
        /// and ScriptName are always written.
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
                writer.WriteElementString("Transparent", "");
            }

            ICfLabel label = null;
            panel.GetLabel(out label);
            WriteLabel(writer, label);
            writer.WriteElementString("ScriptName", panel.ProntoScriptName);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns null, and reads nothing further, when the element is empty, has no Id, or names
        /// an Id the data manager does not know. Otherwise it fills the existing action from
        /// DeviceId, FunctionId, an optional PowerSense block and LastValidFunctionName, reading
        /// until &lt;/Function&gt;.
        /// </summary>
        protected override ICfFunctionAction ReadFunctionAction(XmlTextReader reader)
        {
            // Empty element Id of function action is not allowed. It is a programming error!
            if (reader.IsEmptyElement)
            {
                return null;
            }

            if (!reader.MoveToAttribute("Id"))
            {
                return null;
            }

            uint functionActionId = XmlConvert.ToUInt32(reader.Value);
            ICfFunctionAction functionAction = this.dataManager.GetFunctionAction(functionActionId);
            Log.Assert(functionAction != null, "Function Action cannot be null. Invalid ID found.");
            if (functionAction == null)
            {
                return null;
            }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get("DeviceId"))
                {
                    if (ReadElement(reader))
                    {
                        functionAction.DeviceId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("FunctionId"))
                {
                    if (ReadElement(reader))
                    {
                        functionAction.FunctionId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("PowerSense"))
                {
                    // An empty PowerSense element or one without an Id makes the whole function
                    // action read return null.
                    if (reader.IsEmptyElement)
                    {
                        // Power sense value is not allowed to be empty.
                        return null;
                    }

                    if (!reader.MoveToAttribute("Id"))
                    {
                        // Power sense value is not allowed to be empty.
                        return null;
                    }

                    ICfPowerSense powerSense = this.dataManager.GetPowerSense(XmlConvert.ToUInt32(reader.Value));
                    Log.Assert(powerSense != null, "Power Sense cannot be null.");
                    if (powerSense != null)
                    {
                        // Power sense is marked as used before its body is read, so it stays
                        // enabled even if the body is empty.
                        functionAction.UsesPowerSense = true;
                        functionAction.SetPowerSense(powerSense);

                        // The inner loop reads until </PowerSense> and then hands control back to
                        // the outer loop, which goes on towards </Function>.
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element &&
                                reader.Name == reader.NameTable.Get("ExtenderPort"))
                            {
                                ExtenderPort port;
                                port = new ExtenderPort();
                                ReadExtenderPort(reader, ref port);
                                powerSense.ExtenderPort = port;
                            }
                            else if (reader.NodeType == XmlNodeType.Element &&
                                    reader.Name == reader.NameTable.Get("PortOn"))
                            {
                                if (ReadElement(reader))
                                {
                                    // Matched case-sensitively against the literal "true" and
                                    // "false" that WriteFunctionAction writes; any other text
                                    // leaves PortOn unchanged.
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
                            else if (reader.NodeType == XmlNodeType.Element &&
                                     reader.Name == reader.NameTable.Get("Delay"))
                            {
                                ICfDelayAction delayAction = ReadDelayAction(reader);
                                if (delayAction != null)
                                {
                                    powerSense.SetDelayAction(delayAction);
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement &&
                                     reader.Name == reader.NameTable.Get("PowerSense"))
                            {
                                break;
                            }
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("LastValidFunctionName"))
                {
                    if (ReadElement(reader))
                    {
                        functionAction.LastValidFunctionName = reader.Value;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement &&
                         reader.Name == reader.NameTable.Get("Function"))
                {
                    break;
                }
            }

            return functionAction;
        }

        /// <summary>
        /// Device and function Ids of 0 are left out, while LastValidFunctionName is always
        /// written. The PowerSense block appears only when UsesPowerSense is set, and its delay
        /// action only when one exists.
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

                    if (powerSense.PortOn)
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

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Expects the format &lt;Delay Id="n"&gt;value&lt;/Delay&gt; that WriteDelayAction writes.
        /// It returns null for an empty element, a missing or unknown Id, or no readable value.
        /// Otherwise it sets the delay and reads on to &lt;/Delay&gt; so the caller resumes after
        /// it.
        /// </summary>
        protected override ICfDelayAction ReadDelayAction(XmlTextReader reader)
        {
            // Empty element Id of delay action is not allowed. It is a programming error!
            if (reader.IsEmptyElement)
            {
                return null;
            }

            if (!reader.MoveToAttribute("Id"))
            {
                return null;
            }

            uint delayActionId = XmlConvert.ToUInt32(reader.Value);
            ICfDelayAction delayAction = this.dataManager.GetDelayAction(delayActionId);
            Log.Assert(delayAction != null, "Delay action cannot be null. Invalid ID found.");
            if (delayAction == null)
            {
                return null;
            }

            if (!ReadElement(reader))
            {
                return null;
            }

            // The text is parsed as an unsigned integer, so a negative or non-numeric delay throws
            // up to Load.
            delayAction.Delay = XmlConvert.ToUInt32(reader.Value);

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement &&
                    reader.Name == reader.NameTable.Get("Delay"))
                {
                    break;
                }
            }
            return delayAction;
        }

        protected override void WriteDelayAction(XmlTextWriter writer, ICfDelayAction delayAction)
        {
            Log.Assert(delayAction != null, "Delay action cannot be null.");
            if (delayAction == null)
            {
                return;
            }

            writer.WriteStartElement("Delay");
            writer.WriteAttributeString("Id", delayAction.Id.ToString());
            // The delay value is written as the element's text, not as a child element, matching
            // ReadDelayAction.
            writer.WriteString(delayAction.Delay.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Looks up the sound action by its Id and takes FileName until &lt;/Sound&gt;. It returns
        /// null for an empty element, a missing Id or an unknown Id.
        /// </summary>
        protected override ICfSoundAction ReadSoundAction(XmlTextReader reader)
        {
            // Empty element Id of sound action is not allowed. It is a programming error!
            if (reader.IsEmptyElement)
            {
                return null;
            }

            if (!reader.MoveToAttribute("Id"))
            {
                return null;
            }

            uint soundActionId = XmlConvert.ToUInt32(reader.Value);
            ICfSoundAction soundAction = this.dataManager.GetSoundAction(soundActionId);
            Log.Assert(soundAction != null, "Sound Action cannot be null. Invalid ID found.");
            if (soundAction == null)
            {
                return null;
            }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get("FileName"))
                {
                    if (ReadElement(reader))
                    {
                        soundAction.FileName = reader.Value;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement &&
                         reader.Name == reader.NameTable.Get("Sound"))
                {
                    break;
                }
            }
            return soundAction;
        }

        /// <summary>
        /// Writes a Sound element with the action's Id and FileName; unlike the other writers it
        /// has no null check, so soundAction must not be null.
        /// </summary>
        protected override void WriteSoundAction(XmlTextWriter writer, ICfSoundAction soundAction)
        {
            writer.WriteStartElement("Sound");
            writer.WriteAttributeString("Id", soundAction.Id.ToString());
            writer.WriteElementString("FileName", soundAction.FileName);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Fills an existing channel macro action from Channel, DeviceId, optional Start and End
        /// function actions and a Delay, until &lt;/ChannelMacro&gt;. An empty element, a missing
        /// Id or an unknown Id gives null.
        /// </summary>
        protected override ICfChannelMacroAction ReadChannelMacroAction(XmlTextReader reader)
        {
            // Empty element Id of channel macro action is not allowed. It is a programming error!
            if (reader.IsEmptyElement)
            {
                return null;
            }

            if (!reader.MoveToAttribute("Id"))
            {
                return null;
            }

            uint channelMacroId = XmlConvert.ToUInt32(reader.Value);
            ICfChannelMacroAction channelMacroAction = this.dataManager.GetChannelMacroAction(channelMacroId);
            Log.Assert(channelMacroAction != null, "Channel Macro Action cannot be null. Invalid ID found.");
            if (channelMacroAction == null)
            {
                return null;
            }

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("Channel"))
                {
                    if (ReadElement(reader))
                    {
                        channelMacroAction.Channel = reader.Value;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("DeviceId"))
                {
                    if (ReadElement(reader))
                    {
                        channelMacroAction.DeviceId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("Start"))
                {
                    if (ReadElement(reader))
                    {
                        // The nested action is read only when ReadElement leaves the reader on a
                        // Function element; ReadFunctionAction then reads on to that function's
                        // end tag.
                        if (reader.NodeType == XmlNodeType.Element &&
                            reader.Name == reader.NameTable.Get("Function"))
                        {
                            ICfFunctionAction startFunctionAction = ReadFunctionAction(reader);
                            if (startFunctionAction != null)
                            {
                                channelMacroAction.SetStartFunctionAction(startFunctionAction);
                            }
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("End"))
                {
                    if (ReadElement(reader))
                    {
                        if (reader.NodeType == XmlNodeType.Element &&
                            reader.Name == reader.NameTable.Get("Function"))
                        {
                            ICfFunctionAction endFunctionAction = ReadFunctionAction(reader);
                            if (endFunctionAction != null)
                            {
                                channelMacroAction.SetEndFunctionAction(endFunctionAction);
                            }
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element &&
                         reader.Name == reader.NameTable.Get("Delay"))
                {
                    ICfDelayAction delayAction = ReadDelayAction(reader);
                    if (delayAction != null)
                    {
                        channelMacroAction.SetDelayAction(delayAction);
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement &&
                         reader.Name == reader.NameTable.Get("ChannelMacro"))
                {
                    break;
                }
            }
            return channelMacroAction;
        }

        /// <summary>
        /// Start and End wrap a full Function element and are written only when set. Channel and
        /// DeviceId are always written, even when the DeviceId is 0.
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

            ICfFunctionAction startFunction = null;
            channelMacroAction.GetStartFunctionAction(out startFunction);
            if (startFunction != null)
            {
                writer.WriteStartElement("Start");
                WriteFunctionAction(writer, startFunction);
                writer.WriteEndElement();
            }

            ICfFunctionAction endFunction = null;
            channelMacroAction.GetEndFunctionAction(out endFunction);
            if (endFunction != null)
            {
                writer.WriteStartElement("End");
                WriteFunctionAction(writer, endFunction);
                writer.WriteEndElement();
            }

            ICfDelayAction delayAction = null;
            channelMacroAction.GetDelayAction(out delayAction);
            if (delayAction != null)
            {
                WriteDelayAction(writer, delayAction);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns the macros called directly by one macro's action list, each listed once. The
        /// caller repeats this call to follow deeper chains.
        /// </summary>
        private Collection<Macro> GetMacrosLinkedToMacro(Macro macro)
        {
            Collection<Macro> macros = new Collection<Macro>();

            // Get List of Actions
            Collection<Action> actions = macro.ActionList.GetActions();
            foreach (Action action in actions)
            {
                if (action.Type == ActionType.Macro)
                {
                    Macro m = (action as MacroAction).Macro;
                    if (!macros.Contains(m))
                    {
                        macros.Add(m);
                    }
                }
            }

            return macros;
        }

        /// <summary>
        /// Collects the macros called from the activity's own actions, its page buttons, buttons
        /// one level down in groups, its hard keys and its firm keys, each listed once. The closing
        /// loop then adds the macros those macros call.
        /// </summary>
        private Collection<Macro> GetMacrosLinkedToActivity(Activity activity)
        {
            Collection<Macro> macros = new Collection<Macro>();

            // Get List of Actions
            Collection<Action> actions = activity.ActionList.GetActions();
            foreach (Action action in actions)
            {
                if (action.Type == ActionType.Macro)
                {
                    Macro m = (action as MacroAction).Macro;
                    if (!macros.Contains(m))
                    {
                        macros.Add(m);
                    }
                }
            }

            // Get List of Items
            Collection<Page> pages = activity.GetPages();
            foreach (Page page in pages)
            {
                Collection<Item> items = page.GetItems();
                foreach (Item item in items)
                {
                    // Buttons only has actions
                    if (item.ItemType == ItemType.Button)
                    {
                        actions = (item as ButtonItem).ActionList.GetActions();
                        foreach (Action action in actions)
                        {
                            if (action.Type == ActionType.Macro)
                            {
                                Macro m = (action as MacroAction).Macro;
                                if (!macros.Contains(m))
                                {
                                    macros.Add(m);
                                }
                            }
                        }
                    }
                    // Group contains action of buttons
                    else if (item.ItemType == ItemType.Group)
                    {
                        Collection<Item> buttons = (item as GroupItem).GetItems();
                        foreach (Item button in buttons)
                        {
                            if (button.ItemType == ItemType.Button)
                            {
                                actions = (button as ButtonItem).ActionList.GetActions();
                                foreach (Action action in actions)
                                {
                                    if (action.Type == ActionType.Macro)
                                    {
                                        Macro m = (action as MacroAction).Macro;
                                        if (!macros.Contains(m))
                                        {
                                            macros.Add(m);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Get List of HardKeys
            Collection<HardKey> hardkeys = activity.GetHardKeys();
            foreach (HardKey hardkey in hardkeys)
            {
                actions = hardkey.ActionList.GetActions();
                foreach (Action action in actions)
                {
                    if (action.Type == ActionType.Macro)
                    {
                        Macro m = (action as MacroAction).Macro;
                        if (!macros.Contains(m))
                        {
                            macros.Add(m);
                        }
                    }
                }
            }

            // Get List of FirmKeys
            Collection<FirmKey> firmkeys = activity.GetFirmKeys();
            foreach (FirmKey firmkey in firmkeys)
            {
                actions = firmkey.ActionList.GetActions();
                foreach (Action action in actions)
                {
                    if (action.Type == ActionType.Macro)
                    {
                        Macro m = (action as MacroAction).Macro;
                        if (!macros.Contains(m))
                        {
                            macros.Add(m);
                        }
                    }
                }
            }

            // Macros actions are linked to Macros. Traverse the Macros to look for Macro actions
            for (int i = 0; i < macros.Count; i++)
            {
                Collection<Macro> traverse = this.GetMacrosLinkedToMacro(macros[i]);
                foreach (Macro traverseMacro in traverse)
                {
                    if (!macros.Contains(traverseMacro))
                    {
                        macros.Add(traverseMacro);
                    }
                }
            }

            return macros;
        }

        /// <summary>
        /// Checks only this macro's own function actions. Nested macros need no check here because
        /// Save's dictionary already holds every reachable macro, and WriteDevices tries each of
        /// them.
        /// </summary>
        private bool IsDeviceLinkedToMacro(Device device, Macro macro)
        {
            foreach (Action action in macro.ActionList.GetActions())
            {
                if (action.Type == ActionType.Function && (action as FunctionAction).Device == device)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when any function action or channel macro action in the list targets the device; a
        /// null device or null list gives false. The device is compared with the == operator.
        /// </summary>
        private bool IsDeviceLinkedToActions(Device device, Collection<Action> actionlist)
        {
            if ((device == null) || (actionlist == null))
            {
                return false;
            }

            bool result = false;
            foreach (Action action in actionlist)
            {
                switch (action.Type)
                {
                    case ActionType.Function:
                        if ((action as FunctionAction).Device == device)
                        {
                            result = true;
                        }
                        break;
                    case ActionType.ChannelMacro:
                        if ((action as ChannelMacroAction).Device == device)
                        {
                            result = true;
                        }
                        break;
                    default:
                        break;
                }

                if (result)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Scans the page's buttons and the buttons inside its groups, and stops at the first
        /// match.
        /// </summary>
        private bool IsDeviceLinkedToPage(Device device, Page page)
        {
            if ((device == null) || (page == null))
            {
                return false;
            }

            bool result = false;
            Collection<Item> items = page.GetItems();
            foreach (Item item in items)
            {
                if (item.ItemType == ItemType.Button)
                {
                    Collection<Action> actionlist = (item as ButtonItem).ActionList.GetActions();
                    // Overwriting result is harmless because the loop below breaks as soon as it
                    // becomes true.
                    result = IsDeviceLinkedToActions(device, actionlist);
                }
                else if (item.ItemType == ItemType.Group)
                {
                    Collection<Item> buttons = (item as GroupItem).GetItems();
                    foreach (Item button in buttons)
                    {
                        if (button.ItemType == ItemType.Button)
                        {
                            Collection<Action> actionlist = (button as ButtonItem).ActionList.GetActions();
                            result = IsDeviceLinkedToActions(device, actionlist);
                            if (result)
                            {
                                break;
                            }
                        }
                    }
                }

                if (result)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Checks the activity's own actions first, then its pages, hard keys and firm keys, and
        /// stops at the first place that links the device. A null device or activity gives false.
        /// </summary>
        private bool IsDeviceLinkedToActivity(Device device, Activity activity)
        {
            if ((activity == null) || (device == null))
            {
                return false;
            }

            Collection<Action> actionlist = activity.ActionList.GetActions();
            bool result = IsDeviceLinkedToActions(device, actionlist);
            if (!result)
            {
                Collection<Page> pages = activity.GetPages();
                foreach (Page page in pages)
                {
                    result = IsDeviceLinkedToPage(device, page);
                    if (result)
                    {
                        break;
                    }
                }
            }

            if (!result)
            {
                Collection<HardKey> hardkeys = activity.GetHardKeys();
                foreach (HardKey hardkey in hardkeys)
                {
                    actionlist = hardkey.ActionList.GetActions();
                    result = IsDeviceLinkedToActions(device, actionlist);
                    if (result)
                    {
                        break;
                    }
                }
            }

            if (!result)
            {
                Collection<FirmKey> firmkeys = activity.GetFirmKeys();
                foreach (FirmKey firmkey in firmkeys)
                {
                    actionlist = firmkey.ActionList.GetActions();
                    result = IsDeviceLinkedToActions(device, actionlist);
                    if (result)
                    {
                        break;
                    }
                }
            }

            return result;
        }
    }
}
