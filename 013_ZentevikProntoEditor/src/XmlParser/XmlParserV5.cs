/*
 * Reads and writes a version 5 configuration XML document against an ICfDataManager. Load streams
 * the file and hands each top-level section (Images, Extenders, Devices, Activities) to a Read
 * method. Save emits the same sections in that order under a ConfigurationFile root. Each Read
 * method loops reader.Read(), matches child element names, and returns at its own closing tag, so
 * a nested reader uses up its subtree before the caller resumes. Objects come from dataManager
 * getters keyed by Id attributes, and child elements then fill their properties. The only state
 * kept across calls is the list of font names already found missing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Xml;

using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.CFInterfaces;

namespace Zentevik.Pronto.Editor.XmlParser
{
    /// <summary>
    /// Provides functionality to load and save configuration files in 5.x format.
    /// </summary>
    public class XmlParserV5 : XmlParser
    {
        #region Private Members

        /// <summary>
        /// Variable to store the list of the missing fonts.
        /// </summary>
        List<string> missingFontsList;

        #endregion Private Members

        #region Class Creation and Destruction

        /// <summary>
        /// Constructs an instance of XmlParserV5.
        /// </summary>
        /// <param name="dataManager">The reference to the data manager.</param>
        /// <param name="minorVersion"></param>
        public XmlParserV5(ICfDataManager dataManager, int minorVersion)
            : base(dataManager, minorVersion)
        {
            // Created once per instance and never cleared in this class. A font found missing
            // during one Load therefore stays marked missing for every later Load on the same
            // parser, and FontFamily is not probed for it again.
            missingFontsList = new List<string>();
        }

        #endregion Class Creation and Destruction

        #region XmlParser Members
        /// <summary>
        /// Loads the configuration project from the Xml file. 
        /// </summary>
        /// <param name="xmlFilePath">The full name(including path) of the configuration file.</param>
        /// <returns></returns>
        public override bool Load(string xmlFilePath)
        {
            // Declared outside the try so the finally block can close the reader whether parsing
            // finished, stopped early or threw.
            XmlTextReader xmlReader = null;
            // This flag holds success, not failure. It starts true, is replaced by the result of
            // ReadActivities, and drops to false only in the catch block. Load returns it
            // unchanged, so true means the document was read.
            bool error = true;

            try
            {
                // A missing file, a bad path or malformed XML all surface as exceptions from the
                // reader, and the catch below turns each of them into a false return.
                xmlReader = new XmlTextReader(xmlFilePath);
				// With whitespace nodes dropped, one Read after a start tag lands directly on the
				// first child element or on the text content. ReadElement and the nested Start and
				// End handling rely on that, because they inspect the very next node. Save writes
				// indented output, so this setting is what makes a saved file readable again.
				xmlReader.WhitespaceHandling = WhitespaceHandling.None;

                // Since we don't use DTD resolver, set it to null and avoid accessing online DTD schemas.
                xmlReader.XmlResolver = null;

                // Improve performance.
                this.AddNameTable(xmlReader);

                // The loop visits every node in the document, but only the four section names are
                // acted on here. Each section reader moves the cursor to its own closing tag, so
                // the child elements of a section are never seen at this level. Reading also stops
                // early once the flag turns false.
                while (xmlReader.Read() && error != false )
                {
                    XmlNodeType nType = xmlReader.NodeType;

                    if (nType == XmlNodeType.Element)
                    {
                        // NameTable.Get returns the atomized string for a name already in the
                        // table, or null if the name is absent. Names pre-added by AddNameTable
                        // always resolve. Other names resolve once the reader has parsed them into
                        // the same table, and a null result compares unequal to reader.Name, so
                        // the branch is skipped.
                        if (xmlReader.Name == xmlReader.NameTable.Get("Images"))
                        {
                            this.ReadImages(xmlReader);
                            // Progress uses fixed milestones on the read path: 4 after images, 6
                            // after extenders, 10 after devices and 100 once activities finish. A
                            // section missing from the file skips its report.
                            this.OnXmlProgress(new System.ComponentModel.ProgressChangedEventArgs(4, "Xml"));
                        }
                        else if (xmlReader.Name == xmlReader.NameTable.Get("Extenders"))
                        {
                            this.ReadExtenders(xmlReader);
                            this.OnXmlProgress(new System.ComponentModel.ProgressChangedEventArgs(6, "Xml"));
                        }
                        else if (xmlReader.Name == xmlReader.NameTable.Get("Devices"))
                        {
                            this.ReadDevices(xmlReader);
                            this.OnXmlProgress(new System.ComponentModel.ProgressChangedEventArgs(10, "Xml"));
                        }
                        else if (xmlReader.Name == xmlReader.NameTable.Get("Activities"))
                        {
                            // Activities is the only section whose reader returns a result. It
                            // replaces the success flag, so a false return would end the document
                            // loop and make Load return false.
                            error = this.ReadActivities(xmlReader);
                            this.OnXmlProgress(new System.ComponentModel.ProgressChangedEventArgs(100, "Xml"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception raised while reading lands here: XML syntax errors, an
                // XmlConvert failure on a malformed number, or a failed hex parse of an extender
                // ID. It is logged and Load returns false. Objects already filled in the data
                // manager before the failure keep the values they received.
                Log.Exception(ex);
                error = false;
            }
            finally
            {
                // Close releases the file even when the loop ended early or an exception was
                // thrown.
                if (xmlReader != null)
                    xmlReader.Close();
            }

            // True when the whole document was read without an exception, false otherwise.
            return error;
        }

        /// <summary>
        /// Saves the configuration project to an Xml file. 
        /// </summary>
        /// <param name="xmlFilePath">The full name(including path) of the configuration file to be saved.</param>
        /// <returns></returns>
        public override bool Save(string xmlFilePath)
        {
            XmlTextWriter xmlWriter = null;
            // Same convention as Load: the flag means success and stays true unless one of the
            // catch blocks runs.
            bool error = true;

            try
            {
                // A UTF8Encoding built without arguments emits no byte order mark, so the file
                // starts directly with the XML declaration.
                xmlWriter = new XmlTextWriter(xmlFilePath, new UTF8Encoding());
                // Indented output puts whitespace between elements. Load drops it again through
                // WhitespaceHandling.None. Script bodies are written raw inside CDATA, so their
                // own line breaks are not altered by the formatting.
                xmlWriter.Formatting = Formatting.Indented;

                //Start the document
                xmlWriter.WriteStartDocument();
                // The root element name is not checked by Load, which dispatches only on the four
                // section names it finds anywhere in the document.
                xmlWriter.WriteStartElement("ConfigurationFile");
                // The version text joins MajorVersion and the minorVersion field with a dot. For a
                // minorVersion of 2 the attribute reads "5.2".
                xmlWriter.WriteAttributeString("Version", String.Format("{0}.{1}", MajorVersion.ToString(), minorVersion.ToString()));

                // Sections are written in the order Images, Extenders, Devices, Activities. Load
                // dispatches by element name, so it would also accept another order.
                this.WriteImages(xmlWriter);
                this.OnXmlProgress(new System.ComponentModel.ProgressChangedEventArgs(4, "Xml"));

                this.WriteExtenders(xmlWriter);
                this.OnXmlProgress(new System.ComponentModel.ProgressChangedEventArgs(6, "Xml"));

                this.WriteDevices(xmlWriter);
                this.OnXmlProgress(new System.ComponentModel.ProgressChangedEventArgs(10, "Xml"));

                // WriteActivities reports its own progress, rising from 10 to 100 as each activity
                // is written, so no milestone follows here.
                this.WriteActivities(xmlWriter);
                
                //Finish the document
                xmlWriter.WriteEndElement();
                // WriteEndDocument closes any elements still open, so the single WriteEndElement
                // before it only needs to close the root.
                xmlWriter.WriteEndDocument();
            }
            catch (System.IO.FileNotFoundException)
            {
                // Each of the four catch blocks does the same thing: the exception is swallowed
                // without logging and Save returns false.
                error = false;
            }
            catch (System.IO.DirectoryNotFoundException)
            {
                error = false;
            }
            catch (XmlException)
            {
                error = false;
            }
            catch (Exception )
            {
                error = false;
            }
            finally
            {
                if (xmlWriter != null)
                {
                    // Flush and Close also run after a failure. Whatever was written before the
                    // exception is flushed to the target file, so a false return does not mean the
                    // file was left as it was.
                    xmlWriter.Flush();
                    xmlWriter.Close();
                }
            }

            return error;

        }

        /// <summary>
        /// This property represents the Xml format version.
        /// </summary>
        public override int MajorVersion
        {
            // Fixed at 5 for this class. WriteWiFiSettings compares against this value, so a
            // derived parser that reports a higher version writes WPA encryption differently.
            get { return 5; }
        }

        #endregion

        #region Image Methods

        /// <summary>
        /// The derived method that reads the image elements from the config file and populates the data manager.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        protected virtual void ReadImages(XmlTextReader reader)
        {
            // A self-closing <Images/> has no children and no closing tag. Entering the loop would
            // read past the section looking for an end tag that never comes, so the method returns
            // at once and leaves the cursor where Load expects it. Every reader in this class
            // starts with the same guard for the same reason.
            if (reader.IsEmptyElement)
                return;

            // Local variables
            ICfImageElement imageElement = null;
            uint imageId = 0;
			
            // The loop is a small state machine. An Image start tag selects the current element by
            // its Id, a FileName child fills it, the Image end tag clears it, and the Images end
            // tag returns control to Load. Unknown elements are skipped.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Image"))
                {
                    if (reader.MoveToAttribute("Id"))
                    {
                        // XmlConvert.ToUInt32 accepts only an unsigned decimal integer. Text such
                        // as "-1" or "abc" throws, which aborts the whole Load through its catch
                        // block.
                        imageId = XmlConvert.ToUInt32(reader.Value);
                        // The data manager supplies the object for this Id. The parser never
                        // constructs image elements itself; it only fills the ones it is given.
                        imageElement = dataManager.GetImageElement(imageId);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("FileName"))
                {
                    // ReadElement moves onto the element's text node, so reader.Value is the file
                    // name. For an empty <FileName /> it returns false and the image keeps its
                    // previous name.
                    if (this.ReadElement(reader) == true)
                    {
                        // A null current element means the Id lookup failed or a FileName appeared
                        // outside an Image. The assert logs it, and the value is dropped instead
                        // of throwing.
                        Log.Assert(imageElement != null, "Null reference detected due to possible invalid Id.");
                        if (imageElement != null)
                        {
                            imageElement.FileName = reader.Value;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Image"))
                {
                    // Clearing the state at the end tag keeps a stray FileName between two Image
                    // elements from overwriting the previous image.
                    imageElement = null;
                    imageId = 0;
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Images"))
                    return;
            }
        }

        /// <summary>
        /// The derived method that writes all image elements to the Config file
        /// </summary>
        /// <param name="writer">The low-level XML writer</param>
        protected virtual void WriteImages(XmlTextWriter writer)
        {
            // A valid pointer to image elements collection is obtained in all cases. 
            Collection<ICfImageElement> images = null;
            dataManager.GetImages(out images);

            Log.Assert(images != null, "Image collection reference cannot be null.");
            // With no images the whole Images section is left out rather than written empty. Load
            // copes with its absence because it only acts on sections it finds.
            if (images == null || images.Count == 0)
                return;

            writer.WriteStartElement("Images");

            ICfImageElement imageElement = null;
            for (int i = 0; i < images.Count; i++)
            {
                imageElement = images[i];
                // Id 0 is treated as unassigned, so such entries are left out of the file together
                // with null slots.
                if (imageElement != null && imageElement.Id != 0)
                {
                    writer.WriteStartElement("Image");
                    // The Id is written in decimal with ToString, which XmlConvert.ToUInt32 reads
                    // back on Load.
                    writer.WriteAttributeString("Id", imageElement.Id.ToString());
                    // WriteElementString with an empty or null file name produces a self-closing
                    // <FileName />. On reload ReadElement reports it as false, so the image's
                    // FileName is left as it was rather than set to empty.
                    writer.WriteElementString("FileName", imageElement.FileName);
                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();
        }

        #endregion Image Methods

        #region Extender Methods

        /// <summary>
        /// The derived method that reads all extender elements from the config file and populates the data manager.
        /// </summary>
        /// <param name="reader">The low-level XML reader</param>
        protected virtual void ReadExtenders(XmlTextReader reader)
        {
            if (reader.IsEmptyElement)
                return;

            // Local variables
            ICfExtender extender = null;
            uint extenderId = 0;

            // Same state machine as ReadImages. The current extender is selected by the Extender
            // Id attribute and filled by its Model, ExtenderID, Name and IPAddress children, which
            // may appear in any order.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Extender"))
                {
                    if (reader.MoveToAttribute("Id"))
                    {
                        extenderId = XmlConvert.ToUInt32(reader.Value);
                        // The extender object comes from the data manager. A lookup that returns
                        // null makes every following child of this Extender assert and be dropped.
                        extender = this.dataManager.GetExtender(extenderId);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Model"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        Log.Assert(extender != null, "Null reference detected due to possible invalid Id.");
                        if (extender != null)
                        {
                            string model = reader.Value;

                            // The comparison is exact and case-sensitive: only "Basic" and
                            // "Advanced", the two forms WriteExtenders emits, set the model. Any
                            // other text leaves Model unchanged.
                            if (model.CompareTo("Basic") == 0)
                                extender.Model = ExtenderModel.Basic;
                            else if (model.CompareTo("Advanced") == 0)
                                extender.Model = ExtenderModel.Advanced;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ExtenderID"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        Log.Assert(extender != null, "Null reference detected due to possible invalid Id.");
                        if (extender != null)
                        {
                            string extenderIdString = reader.Value;

                            // convert hex string to integer
                            int extId = int.Parse(extenderIdString, System.Globalization.NumberStyles.HexNumber);

                            // convert integer to ExtenderId enum
                            extender.ExtenderId = (ExtenderId)extId;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Name"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        Log.Assert(extender != null, "Null reference detected due to possible invalid Id.");
                        if (extender != null)
                        {
                            extender.Name = reader.Value;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("IPAddress"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        Log.Assert(extender != null, "Null reference detected due to possible invalid Id.");
                        if (extender != null)
                        {
                            // The IPAddress element is the only signal for a fixed address. Its
                            // presence sets UsesFixedIpAddress, and WriteExtenders writes the
                            // address back only when that flag is true, so the pair round-trips.
                            extender.IpAddress = reader.Value;
                            extender.UsesFixedIpAddress = true;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Extender"))
                {
                    // Both state variables reset at </Extender>, so properties of one extender
                    // never carry over into the next.
                    extender = null;
                    extenderId = 0;
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Extenders"))
                    return;
            }
        }

        /// <summary>
        /// The derived method that writes all extender elements to the Config file
        /// </summary>
        /// <param name="writer">The low-level XML writer</param>
        protected virtual void WriteExtenders(XmlTextWriter writer)
        {
            // A valid pointer to extender elements collection is obtained in all cases. 
            Collection<ICfExtender> extenders = null;
            dataManager.GetExtenders(out extenders);

            Log.Assert(extenders != null, "Extender collection reference cannot be null.");
            // An empty or missing collection leaves out the whole Extenders section, in the same
            // way as for images.
            if (extenders == null || extenders.Count == 0)
                return;

            writer.WriteStartElement("Extenders");

            ICfExtender extender = null;
            for (int i = 0; i < extenders.Count; i++)
            {
                extender = extenders[i];
                // Extenders are written whatever their Id value is; only null slots are skipped.
                if (extender != null)
                {
                    writer.WriteStartElement("Extender");
                    writer.WriteAttributeString("Id", extender.Id.ToString());

                    // Write the Model
                    switch (extender.Model)
                    {
                        // Models other than Basic and Advanced write no Model element.
                        // ReadExtenders then leaves Model at whatever value the data manager
                        // object starts with.
                        case ExtenderModel.Basic:
                            writer.WriteElementString("Model", "Basic");
                            break;

                        case ExtenderModel.Advanced:
                            writer.WriteElementString("Model", "Advanced");
                            break;

                        default:
                            break;
                    }

                    // Formatting an enum with "X" gives a fixed-width hex string sized to the
                    // enum's underlying type. For a 32-bit underlying type the value 10 becomes
                    // "0000000A".
                    string id = String.Format("{0:X}", extender.ExtenderId);
                    // Removing the first seven characters of an eight-digit string keeps only the
                    // last hex digit: "0000000A" becomes "A", which ReadExtenders parses back to
                    // 10. The round trip holds for values that fit in that single digit.
                    id = id.Remove(0, 7);
                    writer.WriteElementString("ExtenderID", id);
                    writer.WriteElementString("Name", extender.Name);

                    // Written only for a fixed address, so the reader's rule that an IPAddress
                    // element means a fixed address stays consistent.
                    if (extender.UsesFixedIpAddress)
                    {
                        writer.WriteElementString("IPAddress", extender.IpAddress);
                    }
                    
                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();
        }

        #endregion Extender Methods

        #region Device Methods
        /// <summary>
        /// The derived method that reads all the device elements from the config file and populates the data manager.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        protected virtual void ReadDevices(XmlTextReader reader)
        {
            if (reader.IsEmptyElement)
                return;

            // Local variables
            ICfDevice device = null;
            uint deviceId = 0;

            // The current device is selected by the Device Id attribute, and simple children set
            // its string properties. ExtenderPort, PortSettings, Functions and Delays go to helper
            // readers that read up to their own end tag. Their inner Name or Delay elements
            // therefore never reach this loop.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Device"))
                {
                    if (reader.MoveToAttribute("Id"))
                    {
                        deviceId = XmlConvert.ToUInt32(reader.Value);
                        device = this.dataManager.GetDevice(deviceId);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ControlType"))
                {
                    if (ReadElement(reader) == true)
                    {
                        Log.Assert(device != null, "Null reference detected due to possible invalid Id.");
                        if (device != null)
                        {
                            // Matching is case-insensitive against the string value StringEnum
                            // attaches to each DeviceControlType member. Unmatched text yields
                            // Unknown. An empty <ControlType />, which WriteDevices writes for any
                            // other type, is skipped by ReadElement and leaves ControlType as the
                            // data manager object had it.
                            if (string.Compare(reader.Value, StringEnum.GetStringValue(DeviceControlType.Serial), true) == 0)
                                device.ControlType = DeviceControlType.Serial;
                            else if (string.Compare(reader.Value, StringEnum.GetStringValue(DeviceControlType.IR), true) == 0)
                                device.ControlType = DeviceControlType.IR;
                            else
                                device.ControlType = DeviceControlType.Unknown;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Brand"))
                {
                    if (ReadElement(reader) == true)
                    {
                        Log.Assert(device != null, "Null reference detected due to possible invalid Id.");
                        if (device != null)
                        {
                            // Brand, DeviceType, Model and Location are plain text and are taken
                            // exactly as found.
                            device.Brand = reader.Value;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("DeviceType"))
                {
                    if (ReadElement(reader) == true)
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
                    if (ReadElement(reader) == true)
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
                    if (ReadElement(reader) == true)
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
                    if (ReadElement(reader) == true)
                    {
                        Log.Assert(device != null, "Null reference detected due to possible invalid Id.");
                        if (device != null)
                        {
                            // This ExtenderId is the decimal id of an extender, unlike the
                            // hexadecimal ExtenderID under Extender. The two names differ only in
                            // letter case, and the name lookup is case-sensitive, so they never
                            // collide.
                            device.ExtenderId = XmlConvert.ToUInt32(reader.Value);
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ExtenderPort"))
                {
                    // There is no ReadElement call here, because ReadExtenderPort needs the start
                    // tag itself to read its Number attribute.
                    Log.Assert(device != null, "Null reference detected due to possible invalid Id.");
                    if (device != null)
                    {
                        // A fresh port is filled through ref and then assigned. Fields missing
                        // from the XML therefore take ExtenderPort's default values rather than
                        // the device's previous ones.
                        ExtenderPort extPort = new ExtenderPort();
                        this.ReadExtenderPort(reader, ref extPort);
                        device.ExtenderPort = extPort;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("PortSettings"))
                {
                    Log.Assert(device != null, "Null reference detected due to possible invalid Id.");
                    if (device != null)
                    {
                        // A fresh settings object is filled and assigned as a whole. Settings
                        // absent from the XML take DevicePortSettings' defaults, not the device's
                        // earlier values.
                        DevicePortSettings portSettings = new DevicePortSettings();
                        this.ReadPortSettings(reader, ref portSettings);
                        device.PortSettings = portSettings;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Functions"))
                {
                    Log.Assert(device != null, "Null reference detected due to possible invalid Id.");
                    if (device != null)
                    {
                        // ReadFunctions attaches each function to this device itself, so nothing
                        // is returned.
                        this.ReadFunctions(reader, device);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Delays"))
                {
                    Log.Assert(device != null, "Null reference detected due to possible invalid Id.");
                    if (device != null)
                    {
                        // ReadDelays likewise adds each delay it reads to the device directly.
                        this.ReadDelays(reader, device);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Comments"))
                {
                    if (ReadElement(reader) == true)
                    {
                        Log.Assert(device != null, "Null reference detected due to possible invalid Id.");
                        if (device != null)
                        {
                            // Comments are written last by WriteDevices, but the reader accepts
                            // them anywhere inside the Device.
                            device.Comments = reader.Value;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Device"))
                {
                    // Reset at </Device> so that children after this point cannot reach the device
                    // just closed.
                    device = null;
                    deviceId = 0;
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Devices"))
                    return;
            }
        }

        /// <summary>
        /// The derived method that reads all the port settings elements from the config file and populates the data manager.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        /// <param name="settings">Contains all serial port settings.</param>
        protected virtual void ReadPortSettings(XmlTextReader reader, ref DevicePortSettings settings)
        {
            if (reader.IsEmptyElement)
                return;

            // Unknown children are skipped. Each setting is overwritten only when its text matches
            // a known form, so the passed-in object keeps its defaults for anything missing or
            // unmatched.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Rs232Parity"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        string parity = reader.Value;

                        // Exact, case-sensitive match against the five words
                        // WriteDevicePortSettings emits. Other text leaves Parity as it was.
                        if (parity == "None")
                            settings.Parity = Rs232Parity.None;
                        else if (parity == "Even")
                            settings.Parity = Rs232Parity.Even;
                        else if (parity == "Odd")
                            settings.Parity = Rs232Parity.Odd;
                        else if (parity == "Mark")
                            settings.Parity = Rs232Parity.Mark;
                        else if (parity == "Space")
                            settings.Parity = Rs232Parity.Space;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Rs232Databits"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        // The file stores the enum's integer value, because
                        // WriteDevicePortSettings writes (int)Databits. If a member has value 8,
                        // it is written as "8" and restored by this cast. A number with no
                        // matching member is stored without a check.
                        settings.Databits = (Rs232Databits)XmlConvert.ToInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Rs232BaudRate"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        // Same integer round trip as for data bits. If a member has value 9600, it
                        // is written as "9600" and cast back here.
                        settings.BaudRate = (Rs232BaudRate)XmlConvert.ToInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Rs232Stopbits"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        // Stop bits are stored as a code, not as a count: 0 means one stop bit, 1
                        // means one and a half, and 2 means two, matching WriteDevicePortSettings.
                        // Other numbers leave Stopbits unchanged.
                        uint stopbits = XmlConvert.ToUInt32(reader.Value);

                        if (stopbits == 0)
                            settings.Stopbits = Rs232Stopbits.Stopbit1;
                        else if (stopbits == 1)
                            settings.Stopbits = Rs232Stopbits.Stopbit1_5;
                        else if (stopbits == 2)
                            settings.Stopbits = Rs232Stopbits.Stopbit2;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("PortSettings"))
                    return;
            }
        }

        /// <summary>
        /// The derived method that reads all function elements from the config file and populates the data manager.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        /// <param name="device">The device to which functions are added or removed.</param>
        protected virtual void ReadFunctions(XmlTextReader reader, ICfDevice device)
        {
            if (reader.IsEmptyElement)
                return;

            Log.Assert(device != null, "Null reference cannot be passed as parameter.");
            if (device == null)
                return;

            ICfFunction function = null; 
            uint functionId = 0;

            // Each <Function Id> only records the Id. The object is fetched when the Ir or Serial
            // child appears, because the Id alone does not say which getter applies. A later Name
            // child is applied to whichever function was selected last.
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
                    // The IR function is added to the device before ReadIrFunction reads its body.
                    // The helper returns at </Ir>, and this loop then sees the Name element that
                    // follows.
                    ICfIrFunction irFunction = dataManager.GetIrFunction(functionId);
                    Log.Assert(irFunction != null, "Null reference detected due to possible invalid Id.");
                    if (irFunction != null)
                    {
                        device.AddFunction(irFunction);
                        this.ReadIrFunction(reader, irFunction);
                        function = irFunction;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Serial"))
                {
                    // Serial functions follow the same order as IR ones: fetch, attach to the
                    // device, then read the body up to </Serial>.
                    ICfSerialFunction serialFunction = dataManager.GetSerialFunction(functionId);
                    Log.Assert(serialFunction != null, "Null reference detected due to possible invalid Id.");
                    if (serialFunction != null)
                    {
                        device.AddFunction(serialFunction);
                        this.ReadSerialFunction(reader, serialFunction);
                        function = serialFunction;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Name"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        Log.Assert(function != null, "Null reference detected due to possible invalid Id.");
                        if (function != null)
                        {
                            // WriteFunctions puts Name after the Ir or Serial block, so the
                            // function reference is set by the time Name arrives. A Name placed
                            // before that block would find no function and be dropped by the null
                            // check.
                            function.Name = reader.Value;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Function"))
                {
                    // Resetting the Id at </Function> makes an Ir or Serial element outside a
                    // Function look up Id 0.
                    function = null;
                    functionId = 0;
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Functions"))
                    return;
            }
        }

        /// <summary>
        /// The derived method that reads all IR function elements from the config file and populates the data manager.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        /// <param name="function">The IR function which is being processed.</param>
        protected virtual void ReadIrFunction(XmlTextReader reader, ICfIrFunction function)
        {
            if (reader.IsEmptyElement)
                return;

            Log.Assert(function != null, "Null reference cannot be passed as parameter.");
            if (function == null)
                return;

            // Protected is a marker element: its presence alone sets ProtectedCode. Without it the
            // flag keeps whatever value the data manager object had.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Protected"))
                {
                    function.ProtectedCode = true;
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("IrCode"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        // The IR code is stored as the raw text of the element, unchanged.
                        function.IrCode = reader.Value;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Duration"))
                {
                    // A fresh duration is built and assigned once the inner loop reaches
                    // </Duration>. WhilePressed forces Duration to 0, while Normal carries the
                    // length as text; for example <Normal>500</Normal> gives type Duration with
                    // 500.
                    IrDuration duration = new IrDuration();

                    // This inner loop uses up the Duration subtree, so its Normal child is handled
                    // here and never seen by the Ir-level loop.
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("WhilePressed"))
                        {
                            duration.Type = IrDurationType.WhilePressed;
                            duration.Duration = 0;
                        }
                        else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Normal"))
                        {
                            duration.Type = IrDurationType.Duration;

                            if (this.ReadElement(reader) == true)
                            {
                                duration.Duration = XmlConvert.ToUInt32(reader.Value);
                            }
                        }
                        else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Duration"))
                        {
                            break;
                        }
                    }

                    // The duration object is assigned in one step, so type and length change
                    // together.
                    function.IrDuration = duration;
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Ir"))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// The derived method that reads all serial function elements from the config file and populates the data manager.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        /// <param name="function">The serial function which is being processed.</param>
        protected virtual void ReadSerialFunction(XmlTextReader reader, ICfSerialFunction function)
        {
            if (reader.IsEmptyElement)
                return;

            Log.Assert(function != null, "Null reference cannot be passed as parameter.");
            if (function == null)
                return;

            // Command, CommandType, Repeat and RepeatDelay each set one property and may come in
            // any order.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Command"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        function.Command = reader.Value;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("CommandType"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        string commandType = reader.Value;

                        // Case-sensitive match. Text other than "Ascii" or "Hex" leaves
                        // CommandType unchanged.
                        if (commandType == "Ascii")
                            function.CommandType = SerialCommandType.Ascii;
                        else if (commandType == "Hex")
                            function.CommandType = SerialCommandType.Hex;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Repeat"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        // The comparison ignores case so that bool.ToString's "True" and "False",
                        // which WriteFunctions emits, read back correctly. Other text leaves
                        // CommandRepeat unchanged.
                        if (string.Compare(reader.Value, "true", true) == 0)
                            function.CommandRepeat = true;
                        else if (string.Compare(reader.Value, "false", true) == 0)
                            function.CommandRepeat = false;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("RepeatDelay"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        // The repeat delay is an unsigned integer written with ToString.
                        function.CommandRepeatDelay = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Serial"))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// The derived method that reads all delays elements from the config file and populates the data manager.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        /// <param name="device">The device to which functions are added or removed.</param>
        protected virtual void ReadDelays(XmlTextReader reader, ICfDevice device)
        {
            if (reader.IsEmptyElement)
                return;

            Log.Assert(device != null, "Null reference cannot be passed as parameter.");
            if (device == null)
                return;

            ICfDeviceDelay delay = null;
            uint delayId = 0;

            // A Delay start tag records its Id. The General or PowerOn child that follows decides
            // which DelayType is passed to the data manager together with that Id, and its text
            // gives the delay value.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Delay"))
                {
                    if (reader.MoveToAttribute("Id"))
                    {
                        delayId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("General"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        // The lookup needs both the Id and the delay type. The returned object
                        // gets its value and is then added to the device.
                        delay = dataManager.GetDeviceDelay(delayId, DelayType.General);
                        Log.Assert(delay != null, "Null reference detected due to possible invalid Id.");
                        if (delay != null)
                        {
                            delay.Delay = XmlConvert.ToUInt32(reader.Value);
                            // Delays are added as they are read, in file order.
                            device.AddDelay(delay);
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("PowerOn"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        delay = dataManager.GetDeviceDelay(delayId, DelayType.PowerOn);
                        Log.Assert(delay != null, "Null reference detected due to possible invalid Id.");
                        if (delay != null)
                        {
                            delay.Delay = XmlConvert.ToUInt32(reader.Value);
                            device.AddDelay(delay);
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Delays"))
                    return;
            }
        }

        /// <summary>
        /// The derived method that writes all device elements to the Config file
        /// </summary>
        /// <param name="writer">The low-level XML writer.</param>
        protected virtual void WriteDevices(XmlTextWriter writer)
        {
            // A valid pointer to device elements collection is obtained in all cases. 
            Collection<ICfDevice> devices = null;
            dataManager.GetDevices(out devices);

            Log.Assert(devices != null, "Device collection reference cannot be null.");
            // A device collection that is null or empty leaves out the whole Devices section.
            if (devices == null || devices.Count == 0)
                return;

            writer.WriteStartElement("Devices");

            ICfDevice device = null;
            for (int i = 0; i < devices.Count; i++)
            {
                device = devices[i];
                if (device != null)
                {
                    writer.WriteStartElement("Device");
                    writer.WriteAttributeString("Id", device.Id.ToString());

                    // The empty string stands for every control type other than Serial and IR.
                    // Written through WriteElementString, it becomes a self-closing <ControlType
                    // />.
                    string dType = ""; // Default = unknown

                    if (device.ControlType == DeviceControlType.Serial)
                        dType = "RS";
                    else if (device.ControlType == DeviceControlType.IR)
                        dType = "IR";

                    // "RS" and "IR" are the written forms. ReadDevices matches them
                    // case-insensitively against StringEnum values, and an empty element is
                    // skipped by ReadElement.
                    writer.WriteElementString("ControlType", dType);
                    writer.WriteElementString("Brand", device.Brand);
                    writer.WriteElementString("DeviceType", device.DeviceType);
                    writer.WriteElementString("Model", device.Model);
                    writer.WriteElementString("Location", device.Location);

                    // Zero means no extender, so the element is left out and ReadDevices leaves
                    // ExtenderId untouched.
                    if (device.ExtenderId != 0)
                    {
                        writer.WriteElementString("ExtenderId", device.ExtenderId.ToString());
                    }

                    // The extender port and the port settings are written for every device,
                    // whatever its control type and whether or not an extender is set.
                    this.WriteExtenderPort(writer, device.ExtenderPort);
                    this.WriteDevicePortSettings(writer, device);
                    // Functions and Delays write their wrapper element only when there is
                    // something in them.
                    this.WriteFunctions(writer, device);
                    this.WriteDelays(writer, device);

                    // Comments are always written, as an empty element when there is no text.
                    writer.WriteElementString("Comments", device.Comments);
                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// The derived method that writes port settings element for a devices to the Config file.
        /// </summary>
        /// <param name="writer">The low-level XML writer.</param>
        /// <param name="device">The device whose port settings is to be written.</param>
        protected virtual void WriteDevicePortSettings(XmlTextWriter writer, ICfDevice device)
        {
            Log.Assert(device != null, "Null reference cannot be passed as parameter.");
            if (device == null)
                return;

            // Parity and stop-bit values not covered by the switches produce no element.
            // ReadPortSettings then keeps DevicePortSettings' default for that setting.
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

                default:
                    break;
            }

            // Data bits and baud rate are written as their enum integer values, which
            // ReadPortSettings casts back.
            writer.WriteElementString("Rs232Databits", ((int)device.PortSettings.Databits).ToString());
            writer.WriteElementString("Rs232BaudRate", ((int)device.PortSettings.BaudRate).ToString());

            switch (device.PortSettings.Stopbits)
            {
                case Rs232Stopbits.Stopbit1:
                    // Stop bits use the codes 0, 1 and 2 rather than counts; one and a half stop
                    // bits is code 1.
                    writer.WriteElementString("Rs232Stopbits", "0");
                    break;

                case Rs232Stopbits.Stopbit1_5:
                    writer.WriteElementString("Rs232Stopbits", "1");
                    break;

                case Rs232Stopbits.Stopbit2:
                    writer.WriteElementString("Rs232Stopbits", "2");
                    break;

                default:
                    break;
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// The derived method that writes functions for a devices to the Config file.
        /// </summary>
        /// <param name="writer">The low-level XML writer.</param>
        /// <param name="device">The device to whom function are to be written.</param>
        protected virtual void WriteFunctions(XmlTextWriter writer, ICfDevice device)
        {
            Collection<ICfFunction> functions = null;
            // The device hands out its function collection through an out parameter. A null or
            // empty collection means no Functions element is written.
            device.GetFunctions(out functions);

            Log.Assert(functions != null, "Functions collection reference cannot be null.");
            if (functions == null || functions.Count == 0)
                return;

            writer.WriteStartElement("Functions");
            
            ICfFunction function = null;
            for (int i = 0; i < functions.Count; i++)
            {
                function = functions[i];
                if (function != null)
                {
                    writer.WriteStartElement("Function");
                    writer.WriteAttributeString("Id", function.Id.ToString());

                    // Functions whose Type is neither IR nor Serial still get a Function element
                    // with Id and Name but no body. On reload ReadFunctions has no object for
                    // them, so their Name is dropped.
                    switch (function.Type)
                    {
                        case FunctionType.IR:
                        {
                            writer.WriteStartElement("Ir");

                            // The cast relies on Type matching the runtime interface. A mismatch
                            // would throw InvalidCastException, and Save would return false.
                            ICfIrFunction irFunction = (ICfIrFunction)function;
                            if (irFunction.ProtectedCode)
                                writer.WriteElementString("Protected", "");
                            
                            // An empty or null IR code writes nothing, and the reader then leaves
                            // IrCode as the data manager object had it.
                            if (!string.IsNullOrEmpty(irFunction.IrCode))
                                writer.WriteElementString("IrCode", irFunction.IrCode);

                            // Duration is always opened. Its child is either the WhilePressed
                            // marker or Normal carrying the length as text.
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
                            break;
                        }
                        case FunctionType.Serial:
                        {
                            writer.WriteStartElement("Serial");

                            ICfSerialFunction serialFunction = (ICfSerialFunction)function;
                            // Command text is written as is; WriteElementString escapes any markup
                            // characters in it.
                            writer.WriteElementString("Command", serialFunction.Command);

                            if (serialFunction.CommandType == SerialCommandType.Ascii)
                                writer.WriteElementString("CommandType", "Ascii");
                            else if (serialFunction.CommandType == SerialCommandType.Hex)
                                writer.WriteElementString("CommandType", "Hex");

                            // bool.ToString gives "True" or "False". ReadSerialFunction compares
                            // them case-insensitively, so they read back correctly.
                            writer.WriteElementString("Repeat", serialFunction.CommandRepeat.ToString());
                            writer.WriteElementString("RepeatDelay", serialFunction.CommandRepeatDelay.ToString());
                            writer.WriteEndElement();
                            break;
                        }
                    }
                    // Name comes after the type block because ReadFunctions only has a function
                    // object to name once it has seen Ir or Serial.
                    writer.WriteElementString("Name", function.Name);
                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// The derived method that writes Delays element for a devices to the Config file.
        /// </summary>
        /// <param name="writer">The low-level XML writer.</param>
        /// <param name="device">The device to whom delays are to be written.</param>
        protected virtual void WriteDelays(XmlTextWriter writer, ICfDevice device)
        {
            // A valid pointer to delays elements collection is obtained in all cases. 
            Collection<ICfDeviceDelay> delays = null;
            device.GetDelays(out delays);

            Log.Assert(delays != null, "Delay collection reference cannot be null.");
            // A null or empty delay collection leaves out the Delays element.
            if (delays == null || delays.Count == 0)
                return;

            writer.WriteStartElement("Delays");

            ICfDeviceDelay delay = null;
            for (int i = 0; i < delays.Count; i++)
            {
                delay = delays[i];
                if (delay != null)
                {
                    writer.WriteStartElement("Delay");
                    writer.WriteAttributeString("Id", delay.Id.ToString());

                    // Each delay is tagged by its type element. A delay of any other type becomes
                    // a self-closing Delay element carrying only its Id.
                    switch (delay.DelayType)
                    {
                        case DelayType.General:
                            writer.WriteElementString("General", delay.Delay.ToString());
                            break;

                        case DelayType.PowerOn:
                            writer.WriteElementString("PowerOn", delay.Delay.ToString());
                            break;

                        default:
                            break;
                    }

                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();
        }

        #endregion Device Methods

        #region Activity Methods

        /// <summary>
        /// The derived method that reads all activities elements from the config file and populates the data manager.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        protected virtual bool ReadActivities(XmlTextReader reader)
        {
            // An empty Activities section counts as success.
            if (reader.IsEmptyElement)
                return true;

            ICfActivity activity = null;
            uint activityId = 0;
            // Nothing in this method sets the flag to false, so it returns true whenever it
            // returns normally. Exceptions propagate to the catch block in Load.
            bool error = true;

            // State machine over Activity elements. The Id attribute is remembered, and the type
            // element fetches the object from the matching getter and makes it the current
            // activity. The shared children that follow fill it: Name, ActionList, Pages, Keys,
            // the script fields and BackgroundImageId. WriteActivities puts the type element
            // first, and this order depends on that.
            while (reader.Read() && error != false)
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Activity"))
                {
                    if (reader.MoveToAttribute("Id"))
                    {
                        activityId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("System"))
                {
                    // Type-specific readers run immediately and use up the type element's subtree
                    // before the current activity is set.
                    ICfSystemActivity systemActivity = dataManager.GetSystemActivity(activityId);
                    Log.Assert(systemActivity != null, "Null reference detected due to possible invalid Id.");
                    if (systemActivity != null)
                    {
                        this.ReadSystemActivity(reader, systemActivity);
                        activity = systemActivity;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Home"))
                {
                    // Home and Normal have no body of their own, so selecting the object is all
                    // that is needed.
                    ICfHomeActivity homeActivity = dataManager.GetHomeActivity(activityId);
                    Log.Assert(homeActivity != null, "Null reference detected due to possible invalid Id.");
                    if (homeActivity != null)
                    {
                        activity = homeActivity;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Normal"))
                {
                    ICfActivity normalActivity = dataManager.GetActivity(activityId);
                    Log.Assert(normalActivity != null, "Null reference detected due to possible invalid Id.");
                    if (normalActivity != null)
                    {
                        activity = normalActivity;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("LutronLighting"))
                {
                    // The lighting activity reader handles scenes, extender id and extender port
                    // before the shared children are read.
                    ICfLutronLightingActivity lightingActivity = dataManager.GetLutronLightingActivity(activityId);
                    Log.Assert(lightingActivity != null, "Null reference detected due to possible invalid Id.");
                    if (lightingActivity != null)
                    {
                        this.ReadLutronLightingActivity(reader, lightingActivity);
                        activity = lightingActivity;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("EscientServer"))
                {
                    // The media-server activity readers differ only in which address and zone
                    // fields they accept; all of them read up to their own end tag.
                    ICfEscientServerActivity escientServerActivity = dataManager.GetEscientServerActivity(activityId);
                    Log.Assert(escientServerActivity != null, "Null reference detected due to possible invalid Id.");
                    if (escientServerActivity != null)
                    {
                        this.ReadEscientServerActivity(reader, escientServerActivity);
                        activity = escientServerActivity;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("IMergeServer"))
                {
                    ICfIMergeServerActivity iMergeServerActivity = dataManager.GetIMergeServerActivity(activityId);
                    Log.Assert(iMergeServerActivity != null, "Null reference detected due to possible invalid Id.");
                    if (iMergeServerActivity != null)
                    {
                        this.ReadIMergeServerActivity(reader, iMergeServerActivity);
                        activity = iMergeServerActivity;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("WindowsMediaCenter"))
                {
                    ICfWindowsMediaCenterActivity windowsMediaCenterActivity = dataManager.GetWindowsMediaCenterActivity(activityId);
                    Log.Assert(windowsMediaCenterActivity != null, "Null reference detected due to possible invalid Id.");
                    if (windowsMediaCenterActivity != null)
                    {
                        this.ReadWindowsMediaCenterActivity(reader, windowsMediaCenterActivity);
                        activity = windowsMediaCenterActivity;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Name"))
                {
                    // An empty <Name /> comes from writing an empty or null name. It resets the
                    // name to empty rather than keeping the earlier value.
                    if (this.ReadElement(reader) == false)
                    {
                        activity.Name = "";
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
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ScriptName"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        Log.Assert(activity != null, "Null reference detected due to possible invalid Id.");
                        if (activity != null)
                        {
                            // The script name is plain text. WriteActivities always writes it, as
                            // an empty element when unset, and that empty form is skipped here.
                            activity.ProntoScriptName = reader.Value;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Script"))
                {
                    // After ReadElement the reader sits on the first child of Script. The script
                    // is read only when that node is a CDATA section, which is how the script
                    // writer produces it. ReadString then joins consecutive CDATA and text nodes,
                    // which rebuilds a script that was split around a "]]>" sequence.
                    if (this.ReadElement(reader) == true)
                    {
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
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ActionList"))
                {
                    Log.Assert(activity != null, "Null reference detected due to possible invalid Id.");
                    if (activity != null)
                    {
                        // ReadActionList returns null when the element is empty, has no Id, or its
                        // Id is unknown. The activity's current action list is then kept.
                        ICfActionList actionList = ReadActionList(reader);
                        if( actionList != null )
                            activity.SetActionList(actionList);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Pages"))
                {
                    Log.Assert(activity != null, "Null reference detected due to possible invalid Id.");
                    if (activity != null)
                    {
                        // ReadPages adds each page to the activity itself and reads up to
                        // </Pages>.
                        this.ReadPages(reader, activity);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Keys"))
                {
                    Log.Assert(activity != null, "Null reference detected due to possible invalid Id.");
                    if (activity != null)
                    {
                        // ReadKeys adds each key to the activity at its </Key> tag.
                        this.ReadKeys(reader, activity);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("BackgroundImageId"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        Log.Assert(activity != null, "Null reference detected due to possible invalid Id.");
                        if (activity != null)
                        {
                            // WriteActivities writes the background image Id only when it is
                            // nonzero, so a missing element leaves the activity's value as the
                            // data manager object had it.
                            activity.BackgroundImageId = XmlConvert.ToUInt32(reader.Value);
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Activity"))
                {
                    // Clearing at </Activity> keeps the next activity's children from being
                    // applied to this one before its type element arrives.
                    activity = null;
                    activityId = 0;
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Activities"))
                    return error;
            } //end while read

            // Reached only when the document ends before </Activities>.
            return error;
        }

        /// <summary>
        /// The derived method that writes all activity elements to the Config file
        /// </summary>
        /// <param name="writer">The low-level XML writer</param>
        protected virtual void WriteActivities(XmlTextWriter writer)
        {
            // A valid pointer to activity elements collection is obtained in all cases. 
            Collection<ICfActivity> activities = null;
            dataManager.GetActivities(out activities);

            Log.Assert(activities != null, "Activities collection reference cannot be null.");
            // An empty activity collection leaves out the Activities section, so no activity
            // progress is reported during Save.
            if (activities == null || activities.Count == 0)
                return;

            writer.WriteStartElement("Activities");
            ICfActivity activity = null;
            for (int i = 0; i < activities.Count; i++)
            {
                activity = activities[i];
                if (activity != null)
                {
                    writer.WriteStartElement("Activity");
                    writer.WriteAttributeString("Id", activity.Id.ToString());
                    // The type element is written first and decides which getter ReadActivities
                    // uses to fetch the object on reload. A type without a case writes no type
                    // element, and that activity then has no object to fill on reload.
                    switch (activity.Type)
                    {
                        case ActivityType.Normal:
                            // Normal and Home write only an empty marker element.
                            writer.WriteStartElement("Normal");
                            writer.WriteEndElement();
                            break;

                        case ActivityType.LutronLighting:
                            // These as-casts yield null when the runtime object does not implement
                            // the specific interface. Each writer then asserts, writes nothing and
                            // returns.
                            this.WriteLutronLightingActivity(writer, activity as ICfLutronLightingActivity);
                            break;

                        case ActivityType.EscientServer:
                            this.WriteEscientServerActivity(writer, activity as ICfEscientServerActivity);
                            break;

                        case ActivityType.System:
                            this.WriteSystemActivity(writer, activity as ICfSystemActivity);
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

                        default:
                            break;
                    }

                    // The shared children follow the type element in a fixed order, although
                    // ReadActivities accepts them in any order after the type element.
                    writer.WriteElementString("Name", activity.Name);

                    ICfActionList actionList = null;
                    // The action list is written only when the activity has one; its Id is written
                    // as an attribute so ReadActionList can fetch the same object.
                    activity.GetActionList(out actionList);
                    if (actionList != null)
                    {
                        this.WriteActionList(writer, actionList);
                    }

                    this.WritePages(writer, activity);
                    this.WriteKeys(writer, activity);

                    // Zero means no background image, so the element is left out.
                    if (activity.BackgroundImageId != 0)
                    {
                        writer.WriteElementString("BackgroundImageId", activity.BackgroundImageId.ToString());
                    }

                    // The script name is always written, as an empty element when unset. The
                    // Script element always follows, even for an empty script.
                    writer.WriteElementString("ScriptName", activity.ProntoScriptName);
                    this.WriteProntoScript(writer, activity.ProntoScript);

                    writer.WriteEndElement();
                    
                    // Progress is spread from 10 to 100 over the activities using integer
                    // division. With 4 activities the reports are 32, 55, 77 and 100; for the
                    // first, 1*90/4 = 22, plus 10. Null entries skip their report.
                    OnXmlProgress(new System.ComponentModel.ProgressChangedEventArgs((i + 1) * 90 / activities.Count + 10, "Xml"));
                }
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// The derived method that reads all system activity elements from the config file and populates the data manager.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        /// <param name="systemActivity">The system activity which is being processed.</param>
        protected virtual void ReadSystemActivity(XmlTextReader reader, ICfSystemActivity systemActivity)
        {
            if (reader.IsEmptyElement)
                return;

            Log.Assert(systemActivity != null, "System Activity cannot be null");
            if (systemActivity == null)
                return;

            // Only ControlPanelSettings and FontName are recognized inside System. The control
            // panel object comes from the activity, not from the data manager.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ControlPanelSettings"))
                {
                    ICfControlPanelSettings controlPanelSettings = null;
                    // The settings object belongs to the activity and is obtained through an out
                    // parameter. ReadControlPanelSettings fills it in place and asserts if it is
                    // null.
                    systemActivity.GetControlPanelSettings(out controlPanelSettings);
                    this.ReadControlPanelSettings(reader, controlPanelSettings);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("FontName"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        // The system font name is plain text. It is written only when non-empty,
                        // so a missing element keeps the earlier value.
                        systemActivity.FontName = reader.Value;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("System"))
                    return;
            }
        }

        /// <summary>
        /// The derived method that reads all control panel settings elements from the config file and populates the data manager.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        /// <param name="controlPanelSettings">The control panel settings which is being processed.</param>
        protected virtual void ReadControlPanelSettings(XmlTextReader reader, ICfControlPanelSettings controlPanelSettings)
        {
            if (reader.IsEmptyElement)
                return;

            Log.Assert(controlPanelSettings != null, "ControlPanelSettings cannot be null");
            if (controlPanelSettings == null)
                return;

            // Each child maps its text to one setting with exact, case-sensitive comparisons. Text
            // that matches no known form leaves the setting unchanged. WiFiSettings and
            // EthernetSettings are handed to readers that use up their own subtree.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("TimeFormat"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        string format = reader.Value;

                        // These strings are the exact forms WriteControlPanelSettings emits,
                        // including the slash in "AM/PM".
                        if (format == "NoTime")
                            controlPanelSettings.TimeFormat = ControlPanelTimeFormat.NoTime;
                        else if (format == "AM/PM")
                            controlPanelSettings.TimeFormat = ControlPanelTimeFormat.AMPM;
                        else if (format == "24H")
                            controlPanelSettings.TimeFormat = ControlPanelTimeFormat.TwentyFourHour;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("TimeZone"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        // The time zone is stored as its enum integer, because
                        // WriteControlPanelSettings writes (int)TimeZone. If a member has value 3,
                        // it is written as "3" and restored by this cast without a range check.
                        controlPanelSettings.TimeZone = (ControlPanelTimeZone)XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("DayLightSavingTime"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        string dayLightSaving = reader.Value;
                        // "On" and "Off" are the only accepted forms; anything else leaves
                        // DayLightSaving unchanged.
                        if (dayLightSaving == "On")
                            controlPanelSettings.DayLightSaving = true;
                        else if (dayLightSaving == "Off")
                            controlPanelSettings.DayLightSaving = false;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("WiFiSettings"))
                {
                    if (controlPanelSettings != null)
                    {
                        ICfWifiSettings wifiSettings = null;
                        // The Wi-Fi settings object comes from the control panel settings through
                        // an out parameter and is filled in place.
                        controlPanelSettings.GetWifiSettings(out wifiSettings);
                        this.ReadWiFiSettings(reader, wifiSettings);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("EthernetSettings"))
                {
                    if (controlPanelSettings != null)
                    {
                        ICfEthernetSettings ethernetSettings = null;
                        // The Ethernet settings are obtained and filled in the same way as the
                        // Wi-Fi ones.
                        controlPanelSettings.GetEthernetSettings(out ethernetSettings);
                        this.ReadEthernetSettings(reader, ethernetSettings);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Language"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        if (controlPanelSettings != null)
                        {
                            string language = reader.Value;

                            // Five languages are accepted, the same five WriteControlPanelSettings
                            // can write; other text leaves Language unchanged.
                            if (language == "Dutch")
                                controlPanelSettings.Language = ControlPanelLanguage.Dutch;
                            else if (language == "English")
                                controlPanelSettings.Language = ControlPanelLanguage.English;
                            else if (language == "French")
                                controlPanelSettings.Language = ControlPanelLanguage.French;
                            else if (language == "German")
                                controlPanelSettings.Language = ControlPanelLanguage.German;
                            else if (language == "Spanish")
                                controlPanelSettings.Language = ControlPanelLanguage.Spanish;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("PickUpSensor"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        string pickupSensor = reader.Value;
                        // Same "On"/"Off" convention as daylight saving.
                        if (pickupSensor == "On")
                            controlPanelSettings.PickupSensorState = true;
                        else if (pickupSensor == "Off")
                            controlPanelSettings.PickupSensorState = false;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("AnimationMode"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        string animation = reader.Value;

                        // Four animation modes are accepted, matching the four
                        // WriteControlPanelSettings writes.
                        if (animation == "ActivitiesOnly")
                            controlPanelSettings.AnimationMode = AnimationMode.ActivitiesOnly;
                        else if (animation == "Full")
                            controlPanelSettings.AnimationMode = AnimationMode.Full;
                        else if (animation == "None")
                            controlPanelSettings.AnimationMode = AnimationMode.None;
                        else if (animation == "PageOnly")
                            controlPanelSettings.AnimationMode = AnimationMode.PageOnly;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("GeneralVolume"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        string generalVolume = reader.Value;

                        // Volume accepts "Off" and "Level1" to "Level4", the same five forms
                        // written for both GeneralVolume and ButtonVolume.
                        if (generalVolume == "Off")
                            controlPanelSettings.GeneralVolume = ControlPanelVolume.Off;
                        else if (generalVolume == "Level1")
                            controlPanelSettings.GeneralVolume = ControlPanelVolume.Level1;
                        else if (generalVolume == "Level2")
                            controlPanelSettings.GeneralVolume = ControlPanelVolume.Level2;
                        else if (generalVolume == "Level3")
                            controlPanelSettings.GeneralVolume = ControlPanelVolume.Level3;
                        else if (generalVolume == "Level4")
                            controlPanelSettings.GeneralVolume = ControlPanelVolume.Level4;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ButtonVolume"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        string buttonVolume = reader.Value;

                        if (buttonVolume == "Off")
                            controlPanelSettings.ButtonVolume = ControlPanelVolume.Off;
                        else if (buttonVolume == "Level1")
                            controlPanelSettings.ButtonVolume = ControlPanelVolume.Level1;
                        else if (buttonVolume == "Level2")
                            controlPanelSettings.ButtonVolume = ControlPanelVolume.Level2;
                        else if (buttonVolume == "Level3")
                            controlPanelSettings.ButtonVolume = ControlPanelVolume.Level3;
                        else if (buttonVolume == "Level4")
                            controlPanelSettings.ButtonVolume = ControlPanelVolume.Level4;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("LCDTimeOut"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        // Timeouts are plain unsigned integers, written with ToString and read
                        // with XmlConvert.
                        controlPanelSettings.LCDTimeout = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("LCDBacklightBrightness"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        string lcdBrightness = reader.Value;

                        // Brightness has no Off form; only "Level1" to "Level4" are accepted.
                        if (lcdBrightness == "Level1")
                            controlPanelSettings.LCDBrightness = ControlPanelBrightness.Level1;
                        else if (lcdBrightness == "Level2")
                            controlPanelSettings.LCDBrightness = ControlPanelBrightness.Level2;
                        else if (lcdBrightness == "Level3")
                            controlPanelSettings.LCDBrightness = ControlPanelBrightness.Level3;
                        else if (lcdBrightness == "Level4")
                            controlPanelSettings.LCDBrightness = ControlPanelBrightness.Level4;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("KeyBacklightTimeOut"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        controlPanelSettings.KeyBacklightTimeout = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("FirmkeysBehaviour"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        string firmkey = reader.Value;

                        // Firm keys and cursor keys share the KeyBehaviour enum and the same three
                        // text forms.
                        if (firmkey == "SendIROnly")
                            controlPanelSettings.FirmKeyBehaviour = KeyBehaviour.SendIROnly;
                        else if (firmkey == "TurnDisplayOnAndSendIR")
                            controlPanelSettings.FirmKeyBehaviour = KeyBehaviour.TurnDisplayOnAndSendIR;
                        else if (firmkey == "TurnDisplayOnOnly")
                            controlPanelSettings.FirmKeyBehaviour = KeyBehaviour.TurnDisplayOnOnly;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("CursorkeysBehaviour"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        string cursorkey = reader.Value;

                        if (cursorkey == "SendIROnly")
                            controlPanelSettings.CursorKeyBehaviour = KeyBehaviour.SendIROnly;
                        else if (cursorkey == "TurnDisplayOnAndSendIR")
                            controlPanelSettings.CursorKeyBehaviour = KeyBehaviour.TurnDisplayOnAndSendIR;
                        else if (cursorkey == "TurnDisplayOnOnly")
                            controlPanelSettings.CursorKeyBehaviour = KeyBehaviour.TurnDisplayOnOnly;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ScrollAreaTop"))
                {
                    // ReadPoint expects "X Y" separated by one space, for example "0 40", which is
                    // the form WritePoint produces.
                    controlPanelSettings.ScrollAreaTop = this.ReadPoint(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ScrollAreaBottom"))
                {
                    controlPanelSettings.ScrollAreaBottom = this.ReadPoint(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ProjectName"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        // WriteControlPanelSettings writes an empty ProjectName when the name was
                        // never set. That empty element fails ReadElement here, so an unset name
                        // stays unset after a reload.
                        controlPanelSettings.ProjectName = reader.Value;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("ControlPanelSettings"))
                    return;
            }
        }

        /// <summary>
        /// The derived method that reads all WiFi settings elements from the config file and populates the data manager.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        /// <param name="wifiSettings">The WiFi settings which is being processed.</param>
        protected virtual void ReadWiFiSettings(XmlTextReader reader, ICfWifiSettings wifiSettings)
        {
            if (reader.IsEmptyElement)
                return;

            Log.Assert(wifiSettings != null, "WifiSettings cannot be null");
            if (wifiSettings == null)
                return;

            // Wi-Fi children map to settings one by one. IPConfiguration holds a nested structure
            // that the inner loops below read up to </IPConfiguration>.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Enabled"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        string data = reader.Value;
                        // Only the exact text "false" disables Wi-Fi; any other text, including
                        // "False", enables it.
                        if (data == "false")
                            wifiSettings.Enabled = false;
                        else
                            wifiSettings.Enabled = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("TimeOut"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        // int.Parse uses the current culture and throws on non-numeric text, which
                        // ends Load with false. The number is the enum's integer as written by
                        // (int)Timeout.
                        wifiSettings.Timeout = (WifiTimeout)int.Parse(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("SSID"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        wifiSettings.SSID = reader.Value;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Channel"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        wifiSettings.Channel = XmlConvert.ToInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Mode"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        string mode = reader.Value;
                        // The file uses "AdHoc" while the enum member is Adhoc; WriteWiFiSettings
                        // writes the same "AdHoc" text.
                        if (mode == "AdHoc")
                            wifiSettings.Mode = WifiMode.Adhoc;
                        else if (mode == "Managed")
                            wifiSettings.Mode = WifiMode.Managed;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Encryption"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        string encryption = reader.Value;
                        // "WPA" is accepted here, although WriteWiFiSettings writes WPA as "Off"
                        // while MajorVersion is 5.
                        if (encryption == "Off")
                            wifiSettings.Encryption = WifiEncryption.Off;
                        else if (encryption == "WEP128")
                            wifiSettings.Encryption = WifiEncryption.WEP128;
                        else if (encryption == "WEP64")
                            wifiSettings.Encryption = WifiEncryption.WEP64;
                        else if (encryption == "WPA")
                            wifiSettings.Encryption = WifiEncryption.WPA;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("PassKey"))
                {
                    // The element name, not its text, sets the key type: PassKey means a hex key
                    // and PassPhrase a pass phrase. The type is set even when the element is
                    // empty, while the key text is kept only when present.
                    wifiSettings.EncryptionKeyType = WifiEncryptionKeyType.HexKey;

                    if (this.ReadElement(reader) == true)
                    {
                        wifiSettings.EncryptionKey = reader.Value;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("PassPhrase"))
                {
                    wifiSettings.EncryptionKeyType = WifiEncryptionKeyType.PassPhrase;

                    if (this.ReadElement(reader) == true)
                    {
                        wifiSettings.EncryptionKey = reader.Value;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("IPConfiguration"))
                {
                    // An empty <IPConfiguration /> has no content and no end tag, so the nested
                    // loop is skipped to avoid reading into the elements that follow.
                    if (reader.IsEmptyElement)
                        continue;
                    while (reader.Read())
                    {
                        // FixedIP sets the mode, and its children supply address, net mask,
                        // gateway and DNS. DHCP is a marker that only sets the mode. A later
                        // choice overwrites an earlier one.
                        if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("FixedIP"))
                        {
                            wifiSettings.IPConfiguration = IPConfiguration.FixedIP;
                            // This continue goes back to the IPConfiguration loop, so an empty
                            // <FixedIP /> sets the mode and keeps the earlier address values.
                            if (reader.IsEmptyElement)
                                continue;
                            while (reader.Read())
                            {
                                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Address"))
                                {
                                    if (this.ReadElement(reader) == true)
                                    {
                                        wifiSettings.IPAddress = reader.Value;
                                    }
                                }
                                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("NetMask"))
                                {
                                    if (this.ReadElement(reader) == true)
                                    {
                                        wifiSettings.SubnetMask = reader.Value;
                                    }
                                }
                                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Gateway"))
                                {
                                    if (this.ReadElement(reader) == true)
                                    {
                                        wifiSettings.DefaultGateway = reader.Value;
                                    }
                                }
                                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("DNS"))
                                {
                                    if (this.ReadElement(reader) == true)
                                    {
                                        wifiSettings.DNS = reader.Value;
                                    }
                                }
                                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("FixedIP"))
                                    break;
                            } // end while read (FixedIP)

                        }
                        else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("DHCP"))
                        {
                            // DHCP keeps any address values already stored; only the mode changes.
                            wifiSettings.IPConfiguration = IPConfiguration.DHCP;
                        }
                        else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("IPConfiguration"))
                            break;
                    } // end while read (IPConfiguration)

                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("WiFiSettings"))
                    return;
            } // end while read

        }

        /// <summary>
        /// The derived method that reads all Ethernet settings elements from the config file and populates the data manager.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        /// <param name="ethernetSettings">The ethernet settings which is being processed.</param>
        protected virtual void ReadEthernetSettings(XmlTextReader reader, ICfEthernetSettings ethernetSettings)
        {
            if (reader.IsEmptyElement)
                return;

            Log.Assert(ethernetSettings != null, "EthernetSettings cannot be null");
            if (ethernetSettings == null)
                return;

            // Same structure as the Wi-Fi reader, limited to Enabled and IPConfiguration.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Enabled"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        string data = reader.Value;
                        // As for Wi-Fi, only the exact text "false" disables the interface.
                        if (data == "false")
                            ethernetSettings.Enabled = false;
                        else
                            ethernetSettings.Enabled = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("IPConfiguration"))
                {
                    if (reader.IsEmptyElement)
                        continue;
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("FixedIP"))
                        {
                            // Fixed addressing for Ethernet is read exactly like the Wi-Fi block,
                            // up to </FixedIP>.
                            ethernetSettings.IPConfiguration = IPConfiguration.FixedIP;
                            if (reader.IsEmptyElement)
                                continue;
                            while (reader.Read())
                            {
                                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Address"))
                                {
                                    if (this.ReadElement(reader) == true)
                                    {
                                        ethernetSettings.IPAddress = reader.Value;
                                    }
                                }
                                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("NetMask"))
                                {
                                    if (this.ReadElement(reader) == true)
                                    {
                                        ethernetSettings.SubnetMask = reader.Value;
                                    }
                                }
                                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Gateway"))
                                {
                                    if (this.ReadElement(reader) == true)
                                    {
                                        ethernetSettings.DefaultGateway = reader.Value;
                                    }
                                }
                                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("DNS"))
                                {
                                    if (this.ReadElement(reader) == true)
                                    {
                                        ethernetSettings.DNS = reader.Value;
                                    }
                                }
                                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("FixedIP"))
                                    break;
                            } // end while read (FixedIP)

                        }
                        else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("DHCP"))
                        {
                            ethernetSettings.IPConfiguration = IPConfiguration.DHCP;
                        }
                        else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("IPConfiguration"))
                            break;
                    } // end while read (IPConfiguration)

                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("EthernetSettings"))
                    return;
            } // end while read
        }

        /// <summary>
        /// The derived method that writes the system activity to the Config file.
        /// </summary>
        /// <param name="writer">The low-level XML writer.</param>
        /// <param name="systemActivity">The system activity to be written.</param>
        protected virtual void WriteSystemActivity(XmlTextWriter writer, ICfSystemActivity systemActivity)
        {
            Log.Assert(systemActivity != null, "System Activity cannot be null. Invalid ID found.");
            if (systemActivity == null)
                return;

            writer.WriteStartElement("System");

            ICfControlPanelSettings controlPanelSettings = null;
            systemActivity.GetControlPanelSettings(out controlPanelSettings);
            // Control panel settings are written before FontName. The font name is left out when
            // empty, so the earlier value is kept on reload.
            this.WriteControlPanelSettings(writer, controlPanelSettings);
            if (!string.IsNullOrEmpty(systemActivity.FontName))
            {
                writer.WriteElementString("FontName", systemActivity.FontName);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// The derived method that writes the WiFi settings of the control panel to the Config file.
        /// </summary>
        /// <param name="writer">The low-level XML writer.</param>
        /// <param name="controlPanelSettings">The control panel settings whose WiFi settings are written.</param>
        protected virtual void WriteWiFiSettings(XmlTextWriter writer, ICfControlPanelSettings controlPanelSettings)
        {
            // The caller passes the control panel settings, and the Wi-Fi settings object is
            // fetched from it here. WriteControlPanelSettings has already returned early for a
            // null settings object.
            writer.WriteStartElement("WiFiSettings");

            ICfWifiSettings wifiSettings = null;
            controlPanelSettings.GetWifiSettings(out wifiSettings);
            // Enabled is written as lowercase "true" or "false"; ReadWiFiSettings treats only
            // "false" as off.
            if (wifiSettings.Enabled)
            {
                writer.WriteElementString("Enabled", "true");
            }
            else
            {
                writer.WriteElementString("Enabled", "false");
            }
            // The timeout is written as its enum integer and read back with int.Parse and a cast.
            writer.WriteElementString("TimeOut", ((int)wifiSettings.Timeout).ToString());
            writer.WriteElementString("SSID", wifiSettings.SSID);
            // The channel is a signed integer read back with XmlConvert.ToInt32.
            writer.WriteElementString("Channel", wifiSettings.Channel.ToString());

            switch (wifiSettings.Mode)
            {
                case WifiMode.Adhoc:
                    writer.WriteElementString("Mode", "AdHoc");
                    break;

                case WifiMode.Managed:
                    writer.WriteElementString("Mode", "Managed");
                    break;

                default:
                    break;
            }

            switch (wifiSettings.Encryption)
            {
                case WifiEncryption.Off:
                    writer.WriteElementString("Encryption", "Off");
                    break;

                case WifiEncryption.WEP64:
                    writer.WriteElementString("Encryption", "WEP64");
                    break;

                case WifiEncryption.WEP128:
                    writer.WriteElementString("Encryption", "WEP128");
                    break;

                case WifiEncryption.WPA:
                    // MajorVersion is 5 in this class, so WPA is written as "Off". A derived
                    // parser reporting a version above 5 writes "WPA".
                    string sEncryption = "WPA";
                    if (MajorVersion <= 5)
                        sEncryption = "Off";
                    
                    writer.WriteElementString("Encryption", sEncryption);
                    break;

                default:
                    break;
            }

            // The key type decides the element name, which ReadWiFiSettings uses to restore the
            // key type. Other key types write no key element.
            switch (wifiSettings.EncryptionKeyType)
            {
                case WifiEncryptionKeyType.HexKey:
                    writer.WriteElementString("PassKey", wifiSettings.EncryptionKey);
                    break;

                case WifiEncryptionKeyType.PassPhrase:
                    writer.WriteElementString("PassPhrase", wifiSettings.EncryptionKey);
                    break;

                default:
                    break;
            }

            // IPConfiguration is always opened. For any configuration other than DHCP and FixedIP
            // it is closed with no content, giving a self-closing <IPConfiguration /> that the
            // readers skip.
            writer.WriteStartElement("IPConfiguration");

            switch (wifiSettings.IPConfiguration)
            {
                case IPConfiguration.DHCP:
                    writer.WriteElementString("DHCP", "");
                    break;

                case IPConfiguration.FixedIP:
                    // FixedIP always carries all four address fields, empty ones as self-closing
                    // elements that the reader skips.
                    writer.WriteStartElement("FixedIP");

                    // describes IP address
                    writer.WriteElementString("Address", wifiSettings.IPAddress);

                    // describes Netmask
                    writer.WriteElementString("NetMask", wifiSettings.SubnetMask);

                    // describes default gateway
                    writer.WriteElementString("Gateway", wifiSettings.DefaultGateway);

                    // describes DNS IP
                    writer.WriteElementString("DNS", wifiSettings.DNS);

                    writer.WriteEndElement();
                    break;

                default:
                    break;
            }

            // The first end tag closes IPConfiguration, the second WiFiSettings.
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// The derived method that writes control panel settings to the Config file.
        /// </summary>
        /// <param name="writer">The low-level XML writer.</param>
        /// <param name="controlPanelSettings">The control panel settings to be written.</param>
        protected virtual void WriteControlPanelSettings(XmlTextWriter writer, ICfControlPanelSettings controlPanelSettings)
        {
            Log.Assert(controlPanelSettings != null, "Control Panel Settings cannot be null. Invalid ID found.");
            if (controlPanelSettings == null)
                return;

            // Children are written in a fixed order; ReadControlPanelSettings accepts them in any
            // order.
            writer.WriteStartElement("ControlPanelSettings");
            
            // Write the time format
            switch (controlPanelSettings.TimeFormat)
            {
                // "AM/PM" contains a slash, which is ordinary element text and needs no escaping.
                case ControlPanelTimeFormat.AMPM:
                    writer.WriteElementString("TimeFormat", "AM/PM");
                    break;

                case ControlPanelTimeFormat.NoTime:
                    writer.WriteElementString("TimeFormat", "NoTime");
                    break;

                case ControlPanelTimeFormat.TwentyFourHour:
                    writer.WriteElementString("TimeFormat", "24H");
                    break;

                default:
                    break;
            }

            // The time zone is written as its integer value.
            writer.WriteElementString("TimeZone", ((int)controlPanelSettings.TimeZone).ToString());

            // Daylight saving is written as "On" or "Off", the only forms the reader accepts.
            if (controlPanelSettings.DayLightSaving)
                writer.WriteElementString("DayLightSavingTime", "On");
            else
                writer.WriteElementString("DayLightSavingTime", "Off");


            //Write WiFi settings
            this.WriteWiFiSettings(writer, controlPanelSettings);

            // Write Ethernet settings
            writer.WriteStartElement("EthernetSettings");

            ICfEthernetSettings ethernetSettings = null;
            controlPanelSettings.GetEthernetSettings(out ethernetSettings);
            // Ethernet settings are written inline here rather than through a separate virtual
            // method. A derived parser can only change them by overriding
            // WriteControlPanelSettings as a whole.
            if (ethernetSettings.Enabled)
            {
                writer.WriteElementString("Enabled", "true");
            }
            else
            {
                writer.WriteElementString("Enabled", "false");
            }

            writer.WriteStartElement("IPConfiguration");
            // Same address layout as the Wi-Fi block, so both readers share one structure.
            switch (ethernetSettings.IPConfiguration)
            {
                case IPConfiguration.DHCP:
                    writer.WriteElementString("DHCP", "");
                    break;

                case IPConfiguration.FixedIP:
                    writer.WriteStartElement("FixedIP");

                    // describes IP address
                    writer.WriteElementString("Address", ethernetSettings.IPAddress);

                    // describes Netmask
                    writer.WriteElementString("NetMask", ethernetSettings.SubnetMask);

                    // describes default gateway
                    writer.WriteElementString("Gateway", ethernetSettings.DefaultGateway);

                    // describes DNS IP
                    writer.WriteElementString("DNS", ethernetSettings.DNS);

                    writer.WriteEndElement();
                    break;

                default:
                    break;
            }
            // These two end tags close IPConfiguration and then EthernetSettings.
            writer.WriteEndElement();
            writer.WriteEndElement();

            //Write Language
            switch (controlPanelSettings.Language)
            {
                // Languages without a case write no Language element, and the reader then keeps
                // the default.
                case ControlPanelLanguage.Dutch:
                    writer.WriteElementString("Language", "Dutch");
                    break;

                case ControlPanelLanguage.English:
                    writer.WriteElementString("Language", "English");
                    break;

                case ControlPanelLanguage.French:
                    writer.WriteElementString("Language", "French");
                    break;

                case ControlPanelLanguage.German:
                    writer.WriteElementString("Language", "German");
                    break;

                case ControlPanelLanguage.Spanish:
                    writer.WriteElementString("Language", "Spanish");
                    break;

                default:
                    break;
            }

            // The pickup sensor uses the same "On"/"Off" pair as daylight saving.
            if (controlPanelSettings.PickupSensorState)
                writer.WriteElementString("PickUpSensor", "On");
            else
                writer.WriteElementString("PickUpSensor", "Off");

            switch (controlPanelSettings.AnimationMode)
            {
                case AnimationMode.ActivitiesOnly:
                    writer.WriteElementString("AnimationMode", "ActivitiesOnly");
                    break;

                case AnimationMode.Full:
                    writer.WriteElementString("AnimationMode", "Full");
                    break;

                case AnimationMode.PageOnly:
                    writer.WriteElementString("AnimationMode", "PageOnly");
                    break;

                case AnimationMode.None:
                    writer.WriteElementString("AnimationMode", "None");
                    break;

                default:
                    break;
            }

			switch (controlPanelSettings.GeneralVolume)
            {
                // General and button volume share one set of text forms written from
                // ControlPanelVolume.
                case ControlPanelVolume.Off:
                    writer.WriteElementString("GeneralVolume", "Off");
                    break;

                case ControlPanelVolume.Level1:
                    writer.WriteElementString("GeneralVolume", "Level1");
                    break;

                case ControlPanelVolume.Level2:
                    writer.WriteElementString("GeneralVolume", "Level2");
                    break;

                case ControlPanelVolume.Level3:
                    writer.WriteElementString("GeneralVolume", "Level3");
                    break;

                case ControlPanelVolume.Level4:
                    writer.WriteElementString("GeneralVolume", "Level4");
                    break;

                default:
                    break;
            }

            switch (controlPanelSettings.ButtonVolume)
            {
                case ControlPanelVolume.Off:
                    writer.WriteElementString("ButtonVolume", "Off");
                    break;

                case ControlPanelVolume.Level1:
                    writer.WriteElementString("ButtonVolume", "Level1");
                    break;

                case ControlPanelVolume.Level2:
                    writer.WriteElementString("ButtonVolume", "Level2");
                    break;

                case ControlPanelVolume.Level3:
                    writer.WriteElementString("ButtonVolume", "Level3");
                    break;

                case ControlPanelVolume.Level4:
                    writer.WriteElementString("ButtonVolume", "Level4");
                    break;

                default:
                    break;
            }

            // LCD and key backlight timeouts are written in decimal and read with
            // XmlConvert.ToUInt32.
            writer.WriteElementString("LCDTimeOut", controlPanelSettings.LCDTimeout.ToString());

            switch (controlPanelSettings.LCDBrightness)
            {
                case ControlPanelBrightness.Level1:
                    writer.WriteElementString("LCDBacklightBrightness", "Level1");
                    break;

                case ControlPanelBrightness.Level2:
                    writer.WriteElementString("LCDBacklightBrightness", "Level2");
                    break;

                case ControlPanelBrightness.Level3:
                    writer.WriteElementString("LCDBacklightBrightness", "Level3");
                    break;

                case ControlPanelBrightness.Level4:
                    writer.WriteElementString("LCDBacklightBrightness", "Level4");
                    break;

                default:
                    break;
            }

            writer.WriteElementString("KeyBacklightTimeOut", controlPanelSettings.KeyBacklightTimeout.ToString());

            switch (controlPanelSettings.FirmKeyBehaviour)
            {
                case KeyBehaviour.SendIROnly:
                    writer.WriteElementString("FirmkeysBehaviour", "SendIROnly");
                    break;

                case KeyBehaviour.TurnDisplayOnAndSendIR:
                    writer.WriteElementString("FirmkeysBehaviour", "TurnDisplayOnAndSendIR");
                    break;

                case KeyBehaviour.TurnDisplayOnOnly:
                    writer.WriteElementString("FirmkeysBehaviour", "TurnDisplayOnOnly");
                    break;

                default:
                    break;
            }

            switch (controlPanelSettings.CursorKeyBehaviour)
            {
                case KeyBehaviour.SendIROnly:
                    writer.WriteElementString("CursorkeysBehaviour", "SendIROnly");
                    break;

                case KeyBehaviour.TurnDisplayOnAndSendIR:
                    writer.WriteElementString("CursorkeysBehaviour", "TurnDisplayOnAndSendIR");
                    break;

                case KeyBehaviour.TurnDisplayOnOnly:
                    writer.WriteElementString("CursorkeysBehaviour", "TurnDisplayOnOnly");
                    break;

                default:
                    break;
            }

            // The scroll area corners are written as "X Y" text and read back by ReadPoint.
            WritePoint(writer, "ScrollAreaTop", controlPanelSettings.ScrollAreaTop);
            WritePoint(writer, "ScrollAreaBottom", controlPanelSettings.ScrollAreaBottom);
            
            string projectName = "";
            // isProjectNameSet decides the value. An unset name is written as an empty element,
            // which ReadControlPanelSettings skips, so the set or unset state survives a reload.
            if (controlPanelSettings.isProjectNameSet())
                projectName = controlPanelSettings.ProjectName;
            writer.WriteElementString("ProjectName", projectName);

            writer.WriteEndElement();
        }

        /// <summary>
        /// The derived method that reads all lighting control activity elements from the config file.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        /// <param name="lightingControlActivity">The lighting control activity which is being processed.</param>
        protected virtual void ReadLutronLightingActivity(XmlTextReader reader, ICfLutronLightingActivity lightingControlActivity)
        {
            if (reader.IsEmptyElement)
                return;

            Log.Assert(lightingControlActivity != null, "Null reference cannot be passed as parameter.");
            if (lightingControlActivity == null)
                return;

            // Each Scene holds a SceneId and a SceneName. The scene is added to the activity at
            // </Scene>, after its children were read; a scene missing a child is still added with
            // whatever it received.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Scene"))
                {
                    // A fresh scene is made for each Scene element; AddScene takes it by ref, and
                    // the next scene gets a new object.
                    LutronLightingActivityScene scene = new LutronLightingActivityScene();

                    if (reader.IsEmptyElement)
                        return;

                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("SceneId"))
                        {
                            if (this.ReadElement(reader) == true)
                            {
                                scene.Id = XmlConvert.ToUInt32(reader.Value);
                            }
                        }
                        else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("SceneName"))
                        {
                            if (this.ReadElement(reader) == true)
                            {
                                scene.Name = reader.Value;
                            }
                        }
                        else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Scene"))
                        {
                            lightingControlActivity.AddScene(ref scene);
                            break;
                        }
                    } 
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ExtenderId"))
                {
                    // ExtenderId and ExtenderPort are read the same way as for devices.
                    if (this.ReadElement(reader) == true)
                    {
                        lightingControlActivity.ExtenderId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ExtenderPort"))
                {
                    ExtenderPort extPort = new ExtenderPort();
                    this.ReadExtenderPort(reader, ref extPort);
                    lightingControlActivity.ExtenderPort = extPort;
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("LutronLighting"))
                    return;
            }
        }

        /// <summary>
        /// The derived method that writes lighting control activity to the Config file.
        /// </summary>
        /// <param name="writer">The low-level XML writer.</param>
        /// <param name="lightingControlActivity">The lighting control activity to be written.</param>
        protected virtual void WriteLutronLightingActivity(XmlTextWriter writer, ICfLutronLightingActivity lightingControlActivity)
        {
            Log.Assert(lightingControlActivity != null, "Null reference cannot be passed as parameter.");
            if (lightingControlActivity == null)
                return;

            writer.WriteStartElement("LutronLighting");

            // Scenes with Id 0 are skipped. Each written Scene always carries both SceneId and
            // SceneName.
            Collection<LutronLightingActivityScene> scenes = lightingControlActivity.GetScenes();
            LutronLightingActivityScene scene;
            for (int i = 0; i < scenes.Count; i++)
            {
                scene = scenes[i];
                if (scene.Id != 0)
                {
                    writer.WriteStartElement("Scene");
                    writer.WriteElementString("SceneId", scene.Id.ToString());
                    writer.WriteElementString("SceneName", scene.Name);
                    writer.WriteEndElement();
                }
            }

            // Zero means no extender, so the element is left out.
            if(lightingControlActivity.ExtenderId != 0)
                writer.WriteElementString("ExtenderId", lightingControlActivity.ExtenderId.ToString());

            // The extender port is always written, even when no extender is set.
            this.WriteExtenderPort(writer, lightingControlActivity.ExtenderPort);
            writer.WriteEndElement();
        }

        /// <summary>
        /// The derived method that reads all escient server activity elements from the config file.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        /// <param name="escientServerActivity">The escient server activity which is being processed.</param>
        protected virtual void ReadEscientServerActivity(XmlTextReader reader, ICfEscientServerActivity escientServerActivity)
        {
            if (reader.IsEmptyElement)
                return;

            Log.Assert(escientServerActivity != null, "Null reference cannot be passed as parameter.");
            if (escientServerActivity == null)
                return;

            // IPAddress and HostName each replace the whole NetworkAddress, so when both appear
            // the later one wins. The matching writer writes only one of them, chosen by the
            // address type.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("MediaType"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        // The media type text is matched exactly; other text leaves MediaType
                        // unchanged.
                        if (reader.Value == "Music")
                            escientServerActivity.MediaType = EscientServerActivity.MediaServerType.Music;
                        else if (reader.Value == "Movies")
                            escientServerActivity.MediaType = EscientServerActivity.MediaServerType.Movies;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("IPAddress"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        // A new NetworkAddress is built and assigned in one step, so the address
                        // type and the matching field are always set together.
                        NetworkAddress address = new NetworkAddress();
                        address.Type = NetworkAddressType.IpAddress;
                        address.IpAddress = reader.Value;
                        escientServerActivity.NetworkAddress = address;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("HostName"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        NetworkAddress address = new NetworkAddress();
                        address.Type = NetworkAddressType.HostName;
                        address.HostName = reader.Value;
                        escientServerActivity.NetworkAddress = address;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("EscientServer"))
                    return;
            }
        }

        /// <summary>
        /// The derived method that writes escient server activity to the Config file.
        /// </summary>
        /// <param name="writer">The low-level XML writer.</param>
        /// <param name="escientServerActivity">The escient server activity to be written.</param>
        protected virtual void WriteEscientServerActivity(XmlTextWriter writer, ICfEscientServerActivity escientServerActivity)
        {
            Log.Assert(escientServerActivity != null, "Null reference cannot be passed as parameter.");
            if (escientServerActivity == null)
                return;

            writer.WriteStartElement("EscientServer");

            // Write the media type
            switch (escientServerActivity.MediaType)
            {
                case EscientServerActivity.MediaServerType.Music:
                    writer.WriteElementString("MediaType", "Music");
                    break;

                case EscientServerActivity.MediaServerType.Movies:
                    writer.WriteElementString("MediaType", "Movies");
                    break;

                default:
                    break;
            }

            // Write network address
            switch (escientServerActivity.NetworkAddress.Type)
            {
                case NetworkAddressType.HostName:
                    writer.WriteElementString("HostName", escientServerActivity.NetworkAddress.HostName);
                    break;

                case NetworkAddressType.IpAddress:
                    writer.WriteElementString("IPAddress", escientServerActivity.NetworkAddress.IpAddress);
                    break;

                default:
                    break;
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// The derived method that reads all iMerge server activity elements from the config file.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        /// <param name="iMergeServerActivity">The iMerge server activity which is being processed.</param>
        protected virtual void ReadIMergeServerActivity(XmlTextReader reader, ICfIMergeServerActivity iMergeServerActivity)
        {
            if (reader.IsEmptyElement)
                return;

            Log.Assert(iMergeServerActivity != null, "Null reference cannot be passed as parameter.");
            if (iMergeServerActivity == null)
                return;

            // Same address handling as the previous activity reader, plus OutputZone as an
            // unsigned integer.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("IPAddress"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        NetworkAddress address = new NetworkAddress();
                        address.Type = NetworkAddressType.IpAddress;
                        address.IpAddress = reader.Value;
                        iMergeServerActivity.NetworkAddress = address;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("HostName"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        NetworkAddress address = new NetworkAddress();
                        address.Type = NetworkAddressType.HostName;
                        address.HostName = reader.Value;
                        iMergeServerActivity.NetworkAddress = address;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("OutputZone"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        iMergeServerActivity.OutputZone = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("IMergeServer"))
                    return;
            }
        }

        /// <summary>
        /// The derived method that writes iMerge server activity to the Config file.
        /// </summary>
        /// <param name="writer">The low-level XML writer.</param>
        /// <param name="iMergeServerActivity">The iMerge server activity to be written.</param>
        protected virtual void WriteIMergeServerActivity(XmlTextWriter writer, ICfIMergeServerActivity iMergeServerActivity)
        {
            Log.Assert(iMergeServerActivity != null, "Null reference cannot be passed as parameter.");
            if (iMergeServerActivity == null)
                return;

            writer.WriteStartElement("IMergeServer");

            // Write output zone
            writer.WriteElementString("OutputZone", iMergeServerActivity.OutputZone.ToString());

            // Write network address
            switch (iMergeServerActivity.NetworkAddress.Type)
            {
                case NetworkAddressType.HostName:
                    writer.WriteElementString("HostName", iMergeServerActivity.NetworkAddress.HostName);
                    break;

                case NetworkAddressType.IpAddress:
                    writer.WriteElementString("IPAddress", iMergeServerActivity.NetworkAddress.IpAddress);
                    break;

                default:
                    break;
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// The derived method that reads all Windows Media center activity elements from the config file.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        /// <param name="windowsMediaCenterActivity">The Windows Media center activity which is being processed.</param>
        protected virtual void ReadWindowsMediaCenterActivity(XmlTextReader reader, ICfWindowsMediaCenterActivity windowsMediaCenterActivity)
        {
            if (reader.IsEmptyElement)
                return;

            Log.Assert(windowsMediaCenterActivity != null, "Null reference cannot be passed as parameter.");
            if (windowsMediaCenterActivity == null)
                return;

            // Address-only activity: IPAddress and HostName replace the whole NetworkAddress, and
            // the later one wins.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("IPAddress"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        NetworkAddress address = new NetworkAddress();
                        address.Type = NetworkAddressType.IpAddress;
                        address.IpAddress = reader.Value;
                        windowsMediaCenterActivity.NetworkAddress = address;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("HostName"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        NetworkAddress address = new NetworkAddress();
                        address.Type = NetworkAddressType.HostName;
                        address.HostName = reader.Value;
                        windowsMediaCenterActivity.NetworkAddress = address;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("WindowsMediaCenter"))
                    return;
            }
        }

        /// <summary>
        /// The derived method that writes Windows Media center activity to the Config file.
        /// </summary>
        /// <param name="writer">The low-level XML writer.</param>
        /// <param name="windowsMediaCenterActivity">The Windows Media center activity to be written.</param>
        protected virtual void WriteWindowsMediaCenterActivity(XmlTextWriter writer, ICfWindowsMediaCenterActivity windowsMediaCenterActivity)
        {
            Log.Assert(windowsMediaCenterActivity != null, "Null reference cannot be passed as parameter.");
            if (windowsMediaCenterActivity == null)
                return;

            writer.WriteStartElement("WindowsMediaCenter");

            // Write network address
            switch (windowsMediaCenterActivity.NetworkAddress.Type)
            {
                case NetworkAddressType.HostName:
                    writer.WriteElementString("HostName", windowsMediaCenterActivity.NetworkAddress.HostName);
                    break;

                case NetworkAddressType.IpAddress:
                    writer.WriteElementString("IPAddress", windowsMediaCenterActivity.NetworkAddress.IpAddress);
                    break;

                default:
                    break;
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// The derived method that reads all page elements from the config file and populates the data manager.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        /// <param name="activity">The activity to which pages are added or removed.</param>
        protected virtual void ReadPages(XmlTextReader reader, ICfActivity activity)
        {
            if (reader.IsEmptyElement)
                return;

            Log.Assert(activity != null, "Null reference cannot be passed as parameter.");
            if (activity == null)
                return;

            ICfPage page = null;
            uint pageId = 0;

            // A Page Id attribute fetches the page from the data manager and adds it to the
            // activity at once, and the children that follow fill it. Items is handed to
            // ReadItems, which reads up to </Items>, so item children never reach this loop.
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
                    // An empty Name element resets the page name to empty, matching an empty name
                    // written by WritePages.
                    if (this.ReadElement(reader) == false)
                    {
                        page.Name = "";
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
                        // Hidden is a marker element: only its presence matters, so a page without
                        // it keeps its existing Hidden value.
                        page.Hidden = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ScriptName"))
                {
                    if (this.ReadElement(reader) == true)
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
                    if (this.ReadElement(reader) == true)
                    {
                        // As for activities, the script is read only when the first child of
                        // Script is a CDATA section.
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
                    if (this.ReadElement(reader) == true)
                    {
                        Log.Assert(page != null, "Null reference detected due to possible invalid Id.");
                        if (page != null)
                        {
                            // ScriptRepeatInterval is a signed integer. WritePages always writes
                            // it, so it is restored on every reload.
                            page.ProntoScriptRepeatInterval = XmlConvert.ToInt32(reader.Value);
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Items"))
                {
                    Log.Assert(page != null, "Null reference detected due to possible invalid Id.");
                    if (page != null)
                    {
                        this.ReadItems(reader, page);
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Page"))
                {
                    // Clearing at </Page> stops a stray child between pages from changing the
                    // previous page.
                    page = null;
                    pageId = 0;
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Pages"))
                    return;
            }
        }

        /// <summary>
        /// The derived method that writes pages elements to the Config file
        /// </summary>
        /// <param name="writer">The low-level XML writer.</param>
        /// <param name="activity">The activity to whom pages are to be written.</param>
        protected virtual void WritePages(XmlTextWriter writer, ICfActivity activity)
        {
            // A valid pointer to page elements collection is obtained in all cases. 
            Collection<ICfPage> pages = null;
            activity.GetPages(out pages);

            Log.Assert(pages != null, "Page collection reference cannot be null.");
            if (pages == null || pages.Count == 0)
                return;

            writer.WriteStartElement("Pages");

            for (int i = 0; i < pages.Count; i++)
            {
                // Pages with Id 0 are skipped, as images are.
                if (pages[i].Id != 0)
                {
                    writer.WriteStartElement("Page");
                    writer.WriteAttributeString("Id", pages[i].Id.ToString());
                    writer.WriteElementString("Name", pages[i].Name);

                    if (pages[i].Hidden)
                        writer.WriteElementString("Hidden","");

                    writer.WriteElementString("ScriptName", pages[i].ProntoScriptName);
                    this.WriteProntoScript(writer, pages[i].ProntoScript);

                    // The repeat interval is always written, even when it is zero.
                    writer.WriteElementString("ScriptRepeatInterval", pages[i].ProntoScriptRepeatInterval.ToString());

                    this.WriteItems(writer, pages[i]);

                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// The derived method that reads all key elements from the config file and populates the data manager.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        /// <param name="activity">The activity to whom keys are added.</param>
        protected virtual void ReadKeys(XmlTextReader reader, ICfActivity activity)
        {
            if (reader.IsEmptyElement)
                return;

            Log.Assert(activity != null, "Null reference cannot be passed as parameter.l");
            if (activity == null)
                return;

            // Per-key state: the Id attribute, the KeyID number, whether NoPunchThrough appeared,
            // and the key object fetched by the HardKey or FirmKey child. Everything is applied at
            // </Key> and then reset, so each key starts with punch-through on and an invalid key
            // identifier.
            ICfKey key = null;
            uint keyId = 0;
            KeyId keyIdentifier = KeyId.Invalid;
            bool punchthrough = true;

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Key"))
                {
                    if (reader.MoveToAttribute("Id"))
                    {
                        keyId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("KeyID"))
                {
                    // Reading "KeyID" element also makes us know that a key is associated with this activity.
                    if (this.ReadElement(reader) == true)
                    {
                        // KeyID is the enum's integer value, as WriteKeys writes it with
                        // (int)KeyId.
                        keyIdentifier = (KeyId)XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("NoPunchThrough"))
                {
                    // NoPunchThrough is a marker: its presence turns punch-through off for this
                    // key. Without it a hard key is stored with punch-through on.
                    punchthrough = false;
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("HardKey"))
                {
                    // The key object is fetched by the remembered Id once the HardKey element
                    // shows the key is a hard key.
                    ICfHardKey hardKey = dataManager.GetHardKey(keyId);
                    Log.Assert(hardKey != null, "Null reference detected due to possible invalid Id.");
                    if (hardKey != null)
                    {
                        this.ReadHardKey(reader, hardKey);
                        key = hardKey;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("FirmKey"))
                {
                    ICfFirmKey firmKey = dataManager.GetFirmKey(keyId);
                    Log.Assert(firmKey != null, "Null reference detected due to possible invalid Id.");
                    if (firmKey != null)
                    {
                        this.ReadFirmKey(reader, firmKey);
                        key = firmKey;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Key"))
                {
                    // The key is added only if HardKey or FirmKey produced an object. The
                    // collected KeyID is applied first, and punch-through only to hard keys.
                    if (key != null)
                    {
                        key.KeyId = keyIdentifier;

                        if (key is ICfHardKey)
                            (key as ICfHardKey).PunchThrough = punchthrough;

                        activity.AddKey(key);
                    }
                    // All per-key state resets here, including the punch-through default of true.
                    key = null;
                    keyId = 0;
                    keyIdentifier = KeyId.Invalid;
                    punchthrough = true;
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Keys"))
                    return;
            }
        }

        /// <summary>
        /// The derived method that reads all hard key elements from the config file and populates the data manager.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        /// <param name="key">The key object which is being processed.</param>
        protected virtual void ReadHardKey(XmlTextReader reader, ICfHardKey key)
        {
            if (reader.IsEmptyElement)
                return;

            Log.Assert(key != null, "Null reference cannot be passed as parameter.");
            if (key == null)
                return;

            // A hard key holds an action list, a CDATA script and an ActiveScript marker;
            // unrecognized children are skipped.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ActionList"))
                {
                    ICfActionList actionList = this.ReadActionList(reader);
                    key.SetActionList(actionList);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Script"))
                {
                    if (this.ReadElement(reader) == true)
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
                        // ActiveScript is a marker that WriteKeys writes when the key's script is
                        // active.
                        key.IsProntoScriptActive = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("HardKey"))
                    return;
            }
        }

        /// <summary>
        /// The derived method that reads all firm key elements from the config file and populates the data manager.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        /// <param name="key">The key object which is being processed.</param>
        protected virtual void ReadFirmKey(XmlTextReader reader, ICfFirmKey key)
        {
            if (reader.IsEmptyElement)
                return;

            Log.Assert(key != null, "Null reference cannot be passed as parameter.");
            if (key == null)
                return;

            // Firm keys use the same geometry, colour, image and label format as button items.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Position"))
                {
                    key.Position = this.ReadPoint(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Dimension"))
                {
                    key.Dimension = this.ReadSize(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("BackgroundColor"))
                {
                    // ReadColor expects "R G B" text. The alpha channel is not stored, so the
                    // colour comes back fully opaque.
                    key.BackgroundColor = this.ReadColor(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("BackgroundColorPressed"))
                {
                    key.BackgroundColorPressed = this.ReadColor(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ImageId"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        // Image Ids are written only when nonzero, so a missing element leaves the
                        // key's image unchanged.
                        key.ImageId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ImagePressedId"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        key.PressedImageId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Label"))
                {
                    ICfLabel label = null;
                    // The label belongs to the key and is obtained through an out parameter;
                    // ReadLabel fills it in place.
                    key.GetLabel(out label);
                    this.ReadLabel(reader, label);
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("FirmKey"))
                    return;
            }
        }

        /// <summary>
        /// The derived method that writes keys elements to the Config file
        /// </summary>
        /// <param name="writer">The low-level XML writer.</param>
        /// <param name="activity">The activity to whom keys are to be written.</param>
        protected virtual void WriteKeys(XmlTextWriter writer, ICfActivity activity)
        {
            Log.Assert(activity != null, "Null reference cannot be passed as parameter.l");
            if (activity == null)
                return;

            // A valid pointer to key elements collection is obtained in all cases. 
            Collection<ICfKey> keys = null;
            activity.GetKeys(out keys);

            Log.Assert(keys != null, "Key collection reference cannot be null.");
            if (keys == null || keys.Count == 0)
                return;

            writer.WriteStartElement("Keys");
            ICfKey key = null;
            for (int i = 0; i < keys.Count; i++)
            {
                key = keys[i];
                // Keys with Id 0 are skipped.
                if (key.Id != 0)
                {
                    switch (key.Type)
                    {
                        case KeyType.FirmKey:
                        {
                            ICfFirmKey fKey = (ICfFirmKey)key;
                            if (fKey == null)
                                break;

                            // A firm key with punch-through on is not written at all, so after a
                            // reload the activity has no entry for it.
                            if (fKey.PunchThrough == true)
                                break;

                            writer.WriteStartElement("Key");
                            writer.WriteAttributeString("Id", key.Id.ToString());
                            // KeyID is written as the enum's integer so ReadKeys can cast it back.
                            writer.WriteElementString("KeyID", ((int)key.KeyId).ToString());

                            writer.WriteStartElement("FirmKey");

                            this.WritePoint(writer, "Position", fKey.Position);
                            this.WriteSize(writer, "Dimension", fKey.Dimension);
                            this.WriteColor(writer, "BackgroundColor", fKey.BackgroundColor);
                            this.WriteColor(writer, "BackgroundColorPressed", fKey.BackgroundColorPressed);

                            if (fKey.ImageId != 0)
                            {
                                writer.WriteElementString("ImageId", fKey.ImageId.ToString());
                            }
                            if (fKey.PressedImageId != 0)
                            {
                                writer.WriteElementString("ImagePressedId", fKey.PressedImageId.ToString());
                            }

                            ICfLabel label = null;
                            fKey.GetLabel(out label);
                            this.WriteLabel(writer, label);

                            // Firm key content ends here, and the outer Key element follows.
                            writer.WriteEndElement(); // FirmKey
                            writer.WriteEndElement(); // Key

                            break;
                        }
                        case KeyType.HardKey:
                        {
                            writer.WriteStartElement("Key");
                            writer.WriteAttributeString("Id", key.Id.ToString());
                            writer.WriteElementString("KeyID", ((int)key.KeyId).ToString());

                            ICfHardKey hKey = (ICfHardKey)key;
                            if (hKey != null)
                            {
                                // A hard key with punch-through on gets an empty <HardKey /> and
                                // no NoPunchThrough marker; its action list and scripts are not
                                // written. On reload ReadHardKey returns at once for the empty
                                // element, and ReadKeys restores punch-through as on.
                                if (hKey.PunchThrough == false)
                                    writer.WriteElementString("NoPunchThrough", "");

                                writer.WriteStartElement("HardKey");

                                if (hKey.PunchThrough == false)
                                {
                                    ICfActionList actionList = null;
                                    hKey.GetActionList(out actionList);
                                    if (actionList != null)
                                    {
                                        this.WriteActionList(writer, actionList);
                                    }


                                    writer.WriteElementString("ScriptName", hKey.ProntoScriptName);
                                    this.WriteProntoScript(writer, hKey.ProntoScript);

                                    if (hKey.IsProntoScriptActive)
                                    {
                                        writer.WriteStartElement("ActiveScript");
                                        writer.WriteEndElement();
                                    }
                                }

                                writer.WriteEndElement(); //HardKey
                            }
                             // The Key element is closed for every hard key, whatever its
                             // punch-through state.
                             writer.WriteEndElement(); // Key
                            break;
                        }

                        default:
                            break;
                    }
                }
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// The derived method that reads all item elements from the config file and populates the data manager.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        /// <param name="page">The page whose items are read.</param>
        protected virtual void ReadItems(XmlTextReader reader, ICfPage page)
        {
            if (reader.IsEmptyElement)
                return;

            Log.Assert(page != null, "Null reference cannot be passed as parameter.");
            if (page == null)
                return;

            uint itemId = 0;

            // An Item Id attribute is remembered until the item's type element fetches the object:
            // Button, Panel, SystemItem or Group. Each item is added to the page before its body
            // is read.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Item"))
                {
                    if (reader.MoveToAttribute("Id"))
                    {
                        itemId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Button"))
                {
                    ICfButtonItem button = dataManager.GetButtonItem(itemId);
                    Log.Assert(button != null, "Null reference detected due to possible invalid Id.");
                    if (button != null)
                    {
                        page.AddItem(button);
                        this.ReadButtonItem(reader, button);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Panel"))
                {
                    ICfPanelItem panel = dataManager.GetPanelItem(itemId);
                    Log.Assert(panel != null, "Null reference detected due to possible invalid Id.");
                    if (panel != null)
                    {
                        page.AddItem(panel);
                        ReadPanelItem(reader, panel);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("SystemItem"))
                {
                    ICfSystemItem systemItem = dataManager.GetSystemItem(itemId);
                    Log.Assert(systemItem != null, "Null reference detected due to possible invalid Id.");
                    if (systemItem != null)
                    {
                        page.AddItem(systemItem);
                        ReadSystemItem(reader, systemItem);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Group"))
                {
                    ICfGroupItem group = dataManager.GetGroupItem(itemId);
                    Log.Assert(group != null, "Null reference detected due to possible invalid Id.");
                    if (group != null)
                    {
                        page.AddItem(group);
                        this.ReadGroupItem(reader, group);
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Item"))
                {
                    // Resetting at </Item> makes a type element outside an Item look up Id 0.
                    itemId = 0;
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Items"))
                    return;
            }
        }

        /// <summary>
        /// The derived method that writes item elements to the Config file
        /// </summary>
        /// <param name="writer">The low-level XML writer</param>
        /// <param name="page">The page whose items are to be written.</param>
        protected virtual void WriteItems(XmlTextWriter writer, ICfPage page)
        {
            Log.Assert(page != null, "Null reference cannot be passed as parameter.");
            if (page == null)
                return;

            // A valid pointer to item elements collection is obtained in all cases. 
            Collection<ICfItem> items = null;
            page.GetItems(out items);

            Log.Assert(items != null, "Page collection reference cannot be null.");
            if (items == null || items.Count == 0)
                return;

            writer.WriteStartElement("Items");
            
            for (int i = 0; i < items.Count; i++)
            {
                // Items with Id 0 are skipped.
                if (items[i].Id != 0)
                {
                    writer.WriteStartElement("Item");
                    writer.WriteAttributeString("Id", items[i].Id.ToString());

                    // The type element inside Item tells ReadItems which getter to use.
                    switch (items[i].ItemType)
                    {
                        case ItemType.Button:
                            this.WriteButtonItem(writer, items[i] as ICfButtonItem);
                            break;

                        case ItemType.Panel:
                            this.WritePanelItem(writer, items[i] as ICfPanelItem);
                            break;

                        case ItemType.SystemItem:
                            this.WriteSystemItem(writer, items[i] as ICfSystemItem);
                            break;

                        case ItemType.Group:
                            this.WriteGroup(writer, items[i] as ICfGroupItem);
                            break;

                        default:
                            break;
                    }

                    writer.WriteEndElement();
                }

            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// The derived method that reads all button elements from the config file and populates the data manager.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        /// <param name="buttonItem">The button item which is being processed.</param>
        protected virtual void ReadButtonItem(XmlTextReader reader, ICfButtonItem buttonItem)
        {
            if (reader.IsEmptyElement)
                return;

            Log.Assert(buttonItem != null, "Button Item cannot be null");
            if (buttonItem == null)
                return;

            // Button children may come in any order; unrecognized elements are skipped.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Position"))
                {
                    buttonItem.Position = this.ReadPoint(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Dimension"))
                {
                    buttonItem.Dimension = this.ReadSize(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("BackgroundColor"))
                {
                    buttonItem.BackgroundColor = this.ReadColor(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("BackgroundColorPressed"))
                {
                    buttonItem.BackgroundColorPressed = this.ReadColor(reader);

                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ImageId"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        // Image Ids are unsigned integers. Zero is never written, so a missing
                        // element keeps the earlier value.
                        buttonItem.ImageId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ImagePressedId"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        buttonItem.PressedImageId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Label"))
                {
                    ICfLabel label = null;
                    buttonItem.GetLabel(out label);
                    this.ReadLabel(reader, label);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ActionList"))
                {
                    // An action list is set only when ReadActionList produced one.
                    ICfActionList actionList = this.ReadActionList(reader);
                    if( actionList != null )
                        buttonItem.SetActionList(actionList);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ScriptName"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        buttonItem.ProntoScriptName = reader.Value;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Script"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        // The script is read only when the first child of Script is a CDATA
                        // section.
                        if (reader.NodeType == XmlNodeType.CDATA)
                        {
                            buttonItem.ProntoScript = reader.ReadString();
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ActiveScript"))
                {
                    // ActiveScript is a marker, and its presence sets the script-active flag.
                    buttonItem.IsProntoScriptActive = true;
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Button"))
                    return;
            }
        }

        /// <summary>
        /// The derived method that writes button elements to the Config file.
        /// </summary>
        /// <param name="writer">The low-level XML writer</param>
        /// <param name="button">The button whose settings are to be written.</param>
        protected virtual void WriteButtonItem(XmlTextWriter writer, ICfButtonItem button)
        {
            Log.Assert(button != null, "Button Item cannot be null");
            if (button == null)
                return;

            // The order of fields written here does not matter to ReadButtonItem, which accepts
            // any order.
            writer.WriteStartElement("Button");

            this.WritePoint(writer, "Position", button.Position);
            this.WriteSize(writer, "Dimension", button.Dimension);
            this.WriteColor(writer, "BackgroundColor", button.BackgroundColor);
            this.WriteColor(writer, "BackgroundColorPressed", button.BackgroundColorPressed);

            // Image Ids of 0 mean no image and are left out.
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
            this.WriteLabel(writer, label);

            // The script name is always written, and the script element always follows it.
            writer.WriteElementString("ScriptName", button.ProntoScriptName);
            this.WriteProntoScript(writer, button.ProntoScript);

            if (button.IsProntoScriptActive)
            {
                // An ActiveScript marker is written only when the script is active.
                writer.WriteStartElement("ActiveScript");
                writer.WriteEndElement();
            }


            ICfActionList actionList = null;
            button.GetActionList(out actionList);
            // The action list is written last and only when the button has one.
            if (actionList != null)
            {
                this.WriteActionList(writer, actionList);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// The derived method that reads all panel elements from the config file and populates the data manager.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        /// <param name="panelItem">The panel item which is being processed.</param>
        protected virtual void ReadPanelItem(XmlTextReader reader, ICfPanelItem panelItem)
        {
            if (reader.IsEmptyElement)
                return;

            Log.Assert(panelItem != null, "Panel Item cannot be null");
            if (panelItem == null)
                return;

            // Panels share position, size, colour, image and label handling with buttons, plus a
            // Transparent marker and a script name.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Position"))
                {
                    panelItem.Position = this.ReadPoint(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Dimension"))
                {
                    panelItem.Dimension = this.ReadSize(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("BackgroundColor"))
                {
                    panelItem.BackgroundColor = this.ReadColor(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ImageId"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        panelItem.ImageId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Transparent"))
                {
                    // Transparent is a marker; WritePanelItem writes it only when true.
                    panelItem.Transparent = true;
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Label"))
                {
                    ICfLabel label = null;
                    panelItem.GetLabel(out label);
                    this.ReadLabel(reader, label);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ScriptName"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        panelItem.ProntoScriptName = reader.Value;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Panel"))
                    return;
            }
        }

        /// <summary>
        /// The derived method that writes panel elements to the Config file.
        /// </summary>
        /// <param name="writer">The low-level XML writer</param>
        /// <param name="panel">The panel whose settings are to be written.</param>
        protected virtual void WritePanelItem(XmlTextWriter writer, ICfPanelItem panel)
        {
            Log.Assert(panel != null, "Panel Item cannot be null");
            if (panel == null)
                return;

            writer.WriteStartElement("Panel");
            this.WritePoint(writer, "Position", panel.Position);
            this.WriteSize(writer, "Dimension", panel.Dimension);
            this.WriteColor(writer, "BackgroundColor", panel.BackgroundColor);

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
            this.WriteLabel(writer, label);

            // The script name is always written, as an empty element when unset.
            writer.WriteElementString("ScriptName", panel.ProntoScriptName);

            writer.WriteEndElement();
        }

        /// <summary>
        /// The derived method that reads all generic button elements from the config file and populates the data manager.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        /// <param name="systemItem">The system item which is being processed.</param>
        protected virtual void ReadSystemItem(XmlTextReader reader, ICfSystemItem systemItem)
        {
            if (reader.IsEmptyElement)
                return;

            Log.Assert(systemItem != null, "System Item cannot be null");
            if (systemItem == null)
                return;

            // A system item may carry several ImageId elements, each appended through AddImageId
            // in file order, while DefaultImageId is a single value.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Type"))
                {
                    // The Type element is handed to ReadSystemItemType, which reads its text.
                    this.ReadSystemItemType(reader, systemItem);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Position"))
                {
                    systemItem.Position = this.ReadPoint(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Dimension"))
                {
                    systemItem.Dimension = this.ReadSize(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("BackgroundColor"))
                {
                    systemItem.BackgroundColor = this.ReadColor(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ImageId"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        systemItem.AddImageId(XmlConvert.ToUInt32(reader.Value));
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("DefaultImageId"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        systemItem.DefaultImageId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Transparent"))
                {
                    systemItem.Transparent = true;
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Label"))
                {
                    ICfLabel label = null;
                    systemItem.GetLabel(out label);
                    this.ReadLabel(reader, label);
                }

                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("SystemItem"))
                    return;
            }
        }

        /// <summary>
        /// The derived method that reads system item type from the config file.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        /// <param name="systemItem">The system item which is being processed.</param>
        protected virtual void ReadSystemItemType(XmlTextReader reader, ICfSystemItem systemItem)
        {
            // Called on the Type start tag. An empty Type element leaves the type unchanged.
            if (this.ReadElement(reader) == false)
            {
                return;
            }

            Log.Assert(systemItem != null, "System Item cannot be null");
            if (systemItem == null)
                return;

            // Exact match against the nine names WriteSystemItemType writes; unknown text leaves
            // the type unchanged.
            string typeName = reader.Value;
            if( typeName == "ActionPlayStatus")
            {
                systemItem.Type = SystemItemType.ActionPlayStatus;
            }
            else if (typeName == "ActivityNameStatus")
            {
                systemItem.Type = SystemItemType.ActivityNameStatus;
            }
            else if (typeName == "BatteryLevelStatus")
            {
                systemItem.Type = SystemItemType.BatteryLevelStatus;
            }
            else if (typeName == "DateStatus")
            {
                systemItem.Type = SystemItemType.DateStatus;
            }
            else if (typeName == "PageNrStatus")
            {
                systemItem.Type = SystemItemType.PageNrStatus;
            }
            else if (typeName == "Settings")
            {
                systemItem.Type = SystemItemType.Settings;
            }
            else if (typeName == "TimeStatus")
            {
                systemItem.Type = SystemItemType.TimeStatus;
            }
            else if (typeName == "UsbStatus")
            {
                systemItem.Type = SystemItemType.UsbStatus;
            }
            else if (typeName == "WifiStatus")
            {
                systemItem.Type = SystemItemType.WifiStatus;
            }
        }

        /// <summary>
        /// The derived method that writes all generic button elements to the Config file
        /// </summary>
        /// <param name="writer">The low-level XML writer</param>
        /// <param name="systemItem">The system item whose settings are to be written.</param>
        protected virtual void WriteSystemItem(XmlTextWriter writer, ICfSystemItem systemItem)
        {
            Log.Assert(systemItem != null, "System Item cannot be null");
            if (systemItem == null)
                return;

            writer.WriteStartElement("SystemItem");

            // The type is written first, before geometry and images.
            this.WriteSystemItemType(writer, systemItem.Type);
            this.WritePoint(writer, "Position", systemItem.Position);
            this.WriteSize(writer, "Dimension", systemItem.Dimension);
            this.WriteColor(writer, "BackgroundColor", systemItem.BackgroundColor);

            // A valid pointer to image IDs collection is obtained in all cases. 
            Collection<uint> imageIds = null;
            systemItem.GetImageIds(out imageIds);

            int count, i;
            // The count is taken once before the loop, and zero Ids are skipped.
            for (count = imageIds.Count, i = 0; i < count; i++)
            {
                if (imageIds[i] != 0)
                {
                    writer.WriteElementString("ImageId", imageIds[i].ToString());
                }
            }
            // Zero means no default image, so the element is left out.
            if (systemItem.DefaultImageId != 0)
            {
                writer.WriteElementString("DefaultImageId", systemItem.DefaultImageId.ToString());
            }
            if (systemItem.Transparent)
            {
                writer.WriteElementString("Transparent", "");
            }

            ICfLabel label = null;
            systemItem.GetLabel(out label);
            this.WriteLabel(writer, label);

            writer.WriteEndElement();
        }

        /// <summary>
        /// The derived method that writes system item type elements to the Config file
        /// </summary>
        /// <param name="writer">The low-level XML writer</param>
        /// <param name="type">The system item type which is to be written.</param>
        protected virtual void WriteSystemItemType(XmlTextWriter writer, SystemItemType type)
        {
            // Each enum member maps to the same text ReadSystemItemType matches. Other values
            // write no Type element.
            switch(type)
            {
                case SystemItemType.ActionPlayStatus:
                    writer.WriteElementString("Type", "ActionPlayStatus");
                    break;
                case SystemItemType.ActivityNameStatus:
                    writer.WriteElementString("Type", "ActivityNameStatus");
                    break;
                case SystemItemType.BatteryLevelStatus:
                    writer.WriteElementString("Type", "BatteryLevelStatus");
                    break;
                case SystemItemType.DateStatus:
                    writer.WriteElementString("Type", "DateStatus");
                    break;
                case SystemItemType.PageNrStatus:
                    writer.WriteElementString("Type", "PageNrStatus");
                    break;
                case SystemItemType.Settings:
                    writer.WriteElementString("Type", "Settings");
                    break;
                case SystemItemType.TimeStatus:
                    writer.WriteElementString("Type", "TimeStatus");
                    break;
                case SystemItemType.UsbStatus:
                    writer.WriteElementString("Type", "UsbStatus");
                    break;
                case SystemItemType.WifiStatus:
                    writer.WriteElementString("Type", "WifiStatus");
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// The derived method that reads all group elements from the config file and populates the data manager.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        /// <param name="groupItem">The group item which is being processed.</param>
        protected virtual void ReadGroupItem(XmlTextReader reader, ICfGroupItem groupItem)
        {
            if (reader.IsEmptyElement)
                return;

            Log.Assert(groupItem != null, "Group Item cannot be null");
            if (groupItem == null)
                return;

            uint itemId = 0;

            // Group members are Button, Panel and SystemItem items keyed by Item Id and read the
            // same way as page items. A Group element nested inside a group matches none of these
            // branches.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Item"))
                {
                    if (reader.MoveToAttribute("Id"))
                    {
                        itemId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Button"))
                {
                    ICfButtonItem button = dataManager.GetButtonItem(itemId);
                    Log.Assert(button != null, "Button Item cannot be null");
                    if (button != null)
                    {
                        // Members are added to the group before their bodies are read, in file
                        // order.
                        groupItem.AddItem(button);
                        this.ReadButtonItem(reader, button);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Panel"))
                {
                    ICfPanelItem panel = dataManager.GetPanelItem(itemId);
                    Log.Assert(panel != null, "Panel Item cannot be null");
                    if (panel != null)
                    {
                        groupItem.AddItem(panel);
                        this.ReadPanelItem(reader, panel);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("SystemItem"))
                {
                    ICfSystemItem systemItem = dataManager.GetSystemItem(itemId);
                    Log.Assert(systemItem != null, "System Item cannot be null");
                    if (systemItem != null)
                    {
                        groupItem.AddItem(systemItem);
                        this.ReadSystemItem(reader, systemItem);
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Item"))
                {
                    itemId = 0;
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Group"))
                    return;
            }
        }

        /// <summary>
        /// The derived method that writes group elements to the Config file
        /// </summary>
        /// <param name="writer">The low-level XML writer</param>
        /// <param name="groupItem">The group item whose settings are to be written.</param>
        protected virtual void WriteGroup(XmlTextWriter writer, ICfGroupItem groupItem)
        {
            Log.Assert(groupItem != null, "Group Item cannot be null");
            if (groupItem == null)
                return;

            writer.WriteStartElement("Group");

            // A valid pointer to sub item collection is obtained in all cases. 
            Collection<ICfItem> items = null;
            groupItem.GetItems(out items);

            int count, i;
            // The count is taken once before the loop; members with Id 0 are skipped.
            for (count = items.Count, i = 0; i < count; i++)
            {
                if (items[i].Id != 0)
                {
                    writer.WriteStartElement("Item");
                    writer.WriteAttributeString("Id", items[i].Id.ToString());

                    // Only three item types are written inside a group. A nested group produces an
                    // Item element carrying just its Id.
                    switch (items[i].ItemType)
                    {
                        case ItemType.Button:
                            this.WriteButtonItem(writer, items[i] as ICfButtonItem);
                            break;

                        case ItemType.Panel:
                            this.WritePanelItem(writer, items[i] as ICfPanelItem);
                            break;

                        case ItemType.SystemItem:
                            this.WriteSystemItem(writer, items[i] as ICfSystemItem);
                            break;

                        default:
                            break;
                    }

                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// The derived method that reads the ActionList element from the config file and populates the data manager.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        protected virtual ICfActionList ReadActionList(XmlTextReader reader)
        {
            // The ActionList start tag must carry an Id. When the element is empty or the Id is
            // missing, null is returned and the caller keeps its current list.
            if (reader.IsEmptyElement)
                return null;

            if (!reader.MoveToAttribute("Id"))
                return null;

            uint actionListId = XmlConvert.ToUInt32(reader.Value);
            // The data manager supplies the list object for this Id; actions read below are
            // appended to it.
            ICfActionList actionList = dataManager.GetActionList(actionListId);

            Log.Assert(actionList != null, "ActionList cannot be null. Invalid ID found.");
            if (actionList == null)
                return null;

            // Each child action type has its own reader, which reads up to the child's end tag and
            // returns the action object; actions are appended in file order. When the list is
            // found, this loop reads up to </ActionList>, so its Function and Delay children never
            // reach outer loops that use the same names.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Function"))
                {
                    ICfFunctionAction functionAction = this.ReadFunctionAction(reader);
                    if (functionAction != null)
                    {
                        actionList.AddAction(functionAction);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Relay"))
                {
                    ICfRelayAction relayAction = this.ReadRelayAction(reader);
                    if (relayAction != null)
                    {
                        actionList.AddAction(relayAction);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Delay"))
                {
                    ICfDelayAction delayAction = this.ReadDelayAction(reader);
                    if (delayAction != null)
                    {
                        actionList.AddAction(delayAction);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Sound"))
                {
                    ICfSoundAction soundAction = this.ReadSoundAction(reader);
                    if (soundAction != null)
                    {
                        actionList.AddAction(soundAction);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Jump"))
                {
                    ICfJumpAction jumpAction = this.ReadJumpAction(reader);
                    if (jumpAction != null)
                    {
                        actionList.AddAction(jumpAction);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ChannelMacro"))
                {
                    ICfChannelMacroAction channelMacroAction = this.ReadChannelMacroAction(reader);
                    if (channelMacroAction != null)
                    {
                        actionList.AddAction(channelMacroAction);
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("ActionList"))
                    break;
            }

            // The list is returned after the loop, including when the document ended before
            // </ActionList>.
            return actionList;
        }

        /// <summary>
        /// The derived method that writes the ActionList element to the config file.
        /// </summary>
        /// <param name="writer">The low-level XML writer.</param>
        /// <param name="actionList">The action list to write.</param>
        protected virtual void WriteActionList(XmlTextWriter writer, ICfActionList actionList)
        {
            Log.Assert(actionList != null, "ActionList cannot be null. Invalid object passed as parameter.");
            if (actionList == null)
                return;
            
            // A valid pointer to action elements collection is obtained in all cases. 
            Collection<ICfAction> actions = null;
            actionList.GetActions(out actions);

            Log.Assert(actions != null, "Action collection cannot be null. Invalid return type.");
            // A null action collection writes no ActionList element. An empty one still writes the
            // wrapper with its Id.
            if (actions == null)
                return;

            writer.WriteStartElement("ActionList");
            writer.WriteAttributeString("Id", actionList.Id.ToString());

            int count = 0;
            for (count = 0; count < actions.Count; count++)
            {
                // Action types without a case are left out of the file.
                switch (actions[count].Type)
                {
                    case ActionType.Function:
                        this.WriteFunctionAction(writer, actions[count] as ICfFunctionAction);
                        break;

                    case ActionType.Jump:
                        this.WriteJumpAction(writer, actions[count] as ICfJumpAction);
                        break;

                    case ActionType.Delay:
                        this.WriteDelayAction(writer, actions[count] as ICfDelayAction);
                        break;

                    case ActionType.ChannelMacro:
                        this.WriteChannelMacroAction(writer, actions[count] as ICfChannelMacroAction);
                        break;

                    case ActionType.Relay:
                        this.WriteRelayAction(writer, actions[count] as ICfRelayAction);
                        break;

                    case ActionType.Sound:
                        this.WriteSoundAction(writer, actions[count] as ICfSoundAction);
                        break;

                    default:
                        break;
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// The derived method that reads the FunctionAction element from the config file and populates the data.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        protected virtual ICfFunctionAction ReadFunctionAction(XmlTextReader reader)
        {
            // Same entry checks as ReadActionList: an empty element or a missing Id yields null.
            if (reader.IsEmptyElement)
                return null;

            if (!reader.MoveToAttribute("Id"))
                return null;

            uint actionId = XmlConvert.ToUInt32(reader.Value);
            ICfFunctionAction functionAction = dataManager.GetFunctionAction(actionId);

            Log.Assert(functionAction != null, "Function Action cannot be null. Invalid ID found.");
            if (functionAction == null)
                return null;

            // Children: DeviceId and FunctionId as unsigned integers, LastValidFunctionName as
            // text, and an optional PowerSense block.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("DeviceId"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        functionAction.DeviceId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("FunctionId"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        functionAction.FunctionId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("PowerSense"))
                {
                    // This returns from the whole method: an empty or Id-less PowerSense makes the
                    // function action come back null, so the caller does not add it.
                    if (reader.IsEmptyElement)
                        return null;

                    if (!reader.MoveToAttribute("Id"))
                        return null;

                    uint powerSenseId = XmlConvert.ToUInt32(reader.Value);
                    ICfPowerSense powerSense = dataManager.GetPowerSense(powerSenseId);

                    Log.Assert(powerSense != null, "Power Sense cannot be null.");
                    if (powerSense != null)
                    {
                        // UsesPowerSense is set and the power sense attached before its body is
                        // read; the loop below then fills the same object.
                        functionAction.UsesPowerSense = true;

                        // set the power sense reference.
                        functionAction.SetPowerSense(powerSense);

                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ExtenderPort"))
                            {
                                ExtenderPort port = new ExtenderPort();
                                this.ReadExtenderPort(reader, ref port);
                                powerSense.ExtenderPort = port;
                            }
                            else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("PortOn"))
                            {
                                if (this.ReadElement(reader) == true)
                                {
                                    // Only the exact lowercase "true" and "false" are accepted, as
                                    // WriteFunctionAction writes them.
                                    if (reader.Value == "true")
                                        powerSense.PortOn = true;
                                    else if (reader.Value == "false")
                                        powerSense.PortOn = false;
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Delay"))
                            {
                                // The power sense delay uses the same reader as a list-level delay
                                // action.
                                ICfDelayAction delayAction = this.ReadDelayAction(reader);
                                if (delayAction != null)
                                {
                                    powerSense.SetDelayAction(delayAction);
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("PowerSense"))
                                break;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("LastValidFunctionName"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        functionAction.LastValidFunctionName = reader.Value;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Function"))
                    break;
            }

            return functionAction;
        }

        /// <summary>
        /// The derived method that writes the FunctionAction element to the config file.
        /// </summary>
        /// <param name="writer">The low-level XML writer.</param>
        /// <param name="functionAction">The function action to write.</param>
        protected virtual void WriteFunctionAction(XmlTextWriter writer, ICfFunctionAction functionAction)
        {
            Log.Assert(functionAction != null, "Function action cannot be null. Invalid value passed as parameter");
            if (functionAction == null)
                return;

            writer.WriteStartElement("Function");
            writer.WriteAttributeString("Id", functionAction.Id.ToString());

            // Write function device id
            if (functionAction.DeviceId != 0)
            {
                // Zero ids mean unset and are left out.
                writer.WriteElementString("DeviceId", functionAction.DeviceId.ToString());
            }

            // Write function id
            if (functionAction.FunctionId != 0)
            {
                writer.WriteElementString("FunctionId", functionAction.FunctionId.ToString());
            }

            // Write function name.
            writer.WriteElementString("LastValidFunctionName", functionAction.LastValidFunctionName);

            // The PowerSense block is written only when UsesPowerSense is true. It holds the port,
            // PortOn and an optional delay action.
            if (functionAction.UsesPowerSense)
            {
                ICfPowerSense powerSense = null;
                functionAction.GetPowerSense(out powerSense);

                writer.WriteStartElement("PowerSense");
                writer.WriteAttributeString("Id", powerSense.Id.ToString());

                Log.Assert(powerSense != null, "Power Sense cannot be null when power sense is enabled");
                if (powerSense != null)
                {
                    this.WriteExtenderPort(writer, powerSense.ExtenderPort);
                    if (powerSense.PortOn)
                        writer.WriteElementString("PortOn", "true");
                    else
                        writer.WriteElementString("PortOn", "false");

                    ICfDelayAction delayAction = null;
                    powerSense.GetDelayAction(out delayAction);
                    if (delayAction != null)
                    {
                        this.WriteDelayAction(writer, delayAction);
                    }
                }

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// The derived method that reads the DelayAction element from the config file and populates the data.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        protected virtual ICfDelayAction ReadDelayAction(XmlTextReader reader)
        {
            // A delay action stores its value as element text rather than as a child element.
            if (reader.IsEmptyElement)
                return null;

            if (!reader.MoveToAttribute("Id"))
                return null;

            uint actionId = XmlConvert.ToUInt32(reader.Value);
            ICfDelayAction delayAction = dataManager.GetDelayAction(actionId);

            Log.Assert(delayAction != null, "Delay action cannot be null. Invalid ID found.");
            if (delayAction == null)
                return null;

            if (!this.ReadElement(reader))
                return null;

            // Empty content such as <Delay Id="3"></Delay> leaves Value empty, and
            // XmlConvert.ToUInt32 then throws, which ends Load with false.
            delayAction.Delay = XmlConvert.ToUInt32(reader.Value);

            // note: call read twice follows due to the fact that ReadElement will go past current element to its content
            // then contents will be read and element end is returned. only then normal read can be called until next element is hit.
            while (reader.Read())
            {
                // The reader sits on the text node here; the next Read reaches </Delay> and the
                // loop stops.
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Delay"))
                    break;
            }

            return delayAction;
        }

        /// <summary>
        /// The derived method that writes the DelayAction element to the config file.
        /// </summary>
        /// <param name="writer">The low-level XML writer.</param>
        /// <param name="delayAction">The delay action to write.</param>
        protected virtual void WriteDelayAction(XmlTextWriter writer, ICfDelayAction delayAction)
        {
            Log.Assert(delayAction != null, "Delay action cannot be null.");
            if (delayAction == null)
                return;

            writer.WriteStartElement("Delay");
            writer.WriteAttributeString("Id", delayAction.Id.ToString());
            // The delay is written as text content, for example <Delay Id="3">500</Delay>, which
            // ReadDelayAction reads back through ReadElement.
            writer.WriteString(delayAction.Delay.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// The derived method that reads the JumpAction element from the config file and populates the data.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        protected virtual ICfJumpAction ReadJumpAction(XmlTextReader reader)
        {
            if (reader.IsEmptyElement)
                return null;

            if (!reader.MoveToAttribute("Id"))
                return null;

            uint actionId = XmlConvert.ToUInt32(reader.Value);
            ICfJumpAction jumpAction = dataManager.GetJumpAction(actionId);

            Log.Assert(jumpAction != null, "Jump action cannot be null. Invalid ID found.");
            if (jumpAction == null)
                return null;

            // The jump type comes from a marker element and the targets from ActivityId and
            // PageId. The file writes the marker first, but this loop accepts any order.
            while(reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ActivityId"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        jumpAction.ActivityId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("PageId"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        jumpAction.PageId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ActivityJump"))
                {
                    jumpAction.JumpType = JumpActionType.Activity;
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("PageJump"))
                {
                    jumpAction.JumpType = JumpActionType.Page;
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("BrowseBackwardJump"))
                {
                    jumpAction.JumpType = JumpActionType.BrowseBackward;
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("BrowseForwardJump"))
                {
                    jumpAction.JumpType = JumpActionType.BrowseForward;
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("HomeJump"))
                {
                    jumpAction.JumpType = JumpActionType.Home;
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("PageDownJump"))
                {
                    jumpAction.JumpType = JumpActionType.PageDown;
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("PageUpJump"))
                {
                    jumpAction.JumpType = JumpActionType.PageUp;
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Jump"))
                    break;
            }

            return jumpAction;
        }

        /// <summary>
        /// The derived method that writes the JumpAction element to the config file.
        /// </summary>
        /// <param name="writer">The low-level XML writer.</param>
        /// <param name="jumpAction">The jump action to write.</param>
        protected virtual void WriteJumpAction(XmlTextWriter writer, ICfJumpAction jumpAction)
        {
            Log.Assert(jumpAction != null, "Jump action cannot be null.");
            if (jumpAction == null)
                return;

            writer.WriteStartElement("Jump");
            writer.WriteAttributeString("Id", jumpAction.Id.ToString());

            // Activity jumps record only the activity, page jumps record both activity and page,
            // and the other jump types need no target. Zero targets are left out.
            switch (jumpAction.JumpType)
            {
                case JumpActionType.Activity:
                    writer.WriteElementString("ActivityJump", "");
                    if (jumpAction.ActivityId != 0)
                    {
                        writer.WriteElementString("ActivityId", jumpAction.ActivityId.ToString());
                    }
                    break;

                case JumpActionType.Page:
                    writer.WriteElementString("PageJump", "");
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
                    writer.WriteElementString("BrowseBackwardJump", "");
                    break;

                case JumpActionType.BrowseForward:
                    writer.WriteElementString("BrowseForwardJump", "");
                    break;

                case JumpActionType.Home:
                    writer.WriteElementString("HomeJump", "");
                    break;

                case JumpActionType.PageDown:
                    writer.WriteElementString("PageDownJump", "");
                    break;

                case JumpActionType.PageUp:
                    writer.WriteElementString("PageUpJump", "");
                    break;

                default:
                    break;
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// The derived method that reads the RelayAction element from the config file and populates the data.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        protected virtual ICfRelayAction ReadRelayAction(XmlTextReader reader)
        {
            if (reader.IsEmptyElement)
                return null;

            if (!reader.MoveToAttribute("Id"))
                return null;

            uint actionId = XmlConvert.ToUInt32(reader.Value);
            ICfRelayAction relayAction = dataManager.GetRelayAction(actionId);

            Log.Assert(relayAction != null, "Relay action cannot be null. Invalid ID found.");
            if (relayAction == null)
                return null;

            // Children: ExtenderId as an unsigned integer, the ExtenderPort block and a Command
            // word.
            while(reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ExtenderId"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        relayAction.ExtenderId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("ExtenderPort"))
                {
                    ExtenderPort extPort = new ExtenderPort();
                    this.ReadExtenderPort(reader, ref extPort);
                    relayAction.ExtenderPort = extPort;
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Command"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        string relayCommand = reader.Value;

                        // Exact match; other text leaves Command unchanged.
                        if (relayCommand == "Open")
                            relayAction.Command = RelayCommand.Open;
                        else if (relayCommand == "Close")
                            relayAction.Command = RelayCommand.Close;
                        else if (relayCommand == "Toggle")
                            relayAction.Command = RelayCommand.Toggle;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Relay"))
                    break;
            }

            return relayAction;
        }

        /// <summary>
        /// The derived method that writes the RelayAction element to the config file.
        /// </summary>
        /// <param name="writer">The low-level XML writer.</param>
        /// <param name="relayAction">The relay action to write.</param>
        protected virtual void WriteRelayAction(XmlTextWriter writer, ICfRelayAction relayAction)
        {
            // A relay holds the extender id (left out when zero), the port and a Command word.
            writer.WriteStartElement("Relay");
            writer.WriteAttributeString("Id", relayAction.Id.ToString());

            if (relayAction.ExtenderId != 0)
            {
                writer.WriteElementString("ExtenderId", relayAction.ExtenderId.ToString());
            }

            this.WriteExtenderPort(writer, relayAction.ExtenderPort);

            switch (relayAction.Command)
            {
                case RelayCommand.Open:
                    writer.WriteElementString("Command", "Open");
                    break;

                case RelayCommand.Close:
                    writer.WriteElementString("Command", "Close");
                    break;

                case RelayCommand.Toggle:
                    writer.WriteElementString("Command", "Toggle");
                    break;

                default:
                    break;
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// The derived method that reads the SoundAction element from the config file and populates the data.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        protected virtual ICfSoundAction ReadSoundAction(XmlTextReader reader)
        {
            if (reader.IsEmptyElement)
                return null;

            if (!reader.MoveToAttribute("Id"))
                return null;

            uint actionId = XmlConvert.ToUInt32(reader.Value);
            ICfSoundAction soundAction = dataManager.GetSoundAction(actionId);

            Log.Assert(soundAction != null, "Sound Action cannot be null. Invalid ID found.");
            if (soundAction == null)
                return null;

            // Only FileName is recognized inside a Sound action.
            while(reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("FileName"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        soundAction.FileName = reader.Value;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Sound"))
                    break;
            }

            return soundAction;

        }

        /// <summary>
        /// The derived method that writes the SoundAction element to the config file.
        /// </summary>
        /// <param name="writer">The low-level XML writer.</param>
        /// <param name="soundAction">The sound action to write.</param>
        protected virtual void WriteSoundAction(XmlTextWriter writer, ICfSoundAction soundAction)
        {
            // Sound actions carry only a file name, as an empty element when unset.
            writer.WriteStartElement("Sound");
            writer.WriteAttributeString("Id", soundAction.Id.ToString());
            writer.WriteElementString("FileName", soundAction.FileName);
            writer.WriteEndElement();
        }

        /// <summary>
        /// The derived method that reads the ChannelMacroAction element from the config file and populates the data.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        protected virtual ICfChannelMacroAction ReadChannelMacroAction(XmlTextReader reader)
        {
            if (reader.IsEmptyElement)
                return null;

            if (!reader.MoveToAttribute("Id"))
                return null;

            uint actionId = XmlConvert.ToUInt32(reader.Value);
            ICfChannelMacroAction channelMacroAction = dataManager.GetChannelMacroAction(actionId);

            Log.Assert(channelMacroAction != null, "Channel Macro Action cannot be null. Invalid ID found.");
            if (channelMacroAction == null)
                return null;

            // Start and End each wrap one Function action. Channel is text and DeviceId an
            // unsigned integer.
            while(reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Channel"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        channelMacroAction.Channel = reader.Value;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("DeviceId"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        channelMacroAction.DeviceId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Start"))
                {
                    // ReadElement steps from <Start> onto its first child, and only when that
                    // child is a Function element is it read as the start action. The closing
                    // </Start> is then passed over by this loop as an unrecognized node.
                    if (this.ReadElement(reader) == true)
                    {
                        if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Function"))
                        {
                            ICfFunctionAction startFunctionAction = this.ReadFunctionAction(reader);
                            if (startFunctionAction != null)
                            {
                                channelMacroAction.SetStartFunctionAction(startFunctionAction);
                            }
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("End"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Function"))
                        {
                            ICfFunctionAction endFunctionAction = this.ReadFunctionAction(reader);
                            if (endFunctionAction != null)
                            {
                                channelMacroAction.SetEndFunctionAction(endFunctionAction);
                            }
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Delay"))
                {
                    // A delay inside the macro is read with the same delay reader and attached to
                    // the macro.
                    ICfDelayAction delayAction = this.ReadDelayAction(reader);
                    if (delayAction != null)
                    {
                        channelMacroAction.SetDelayAction(delayAction);
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("ChannelMacro"))
                    break;
            }

            return channelMacroAction;
        }

        /// <summary>
        /// The derived method that writes the ChannelMacroAction element to the config file.
        /// </summary>
        /// <param name="writer">The low-level XML writer.</param>
        /// <param name="channelMacroAction">The channel macro action to write.</param>
        protected virtual void WriteChannelMacroAction(XmlTextWriter writer, ICfChannelMacroAction channelMacroAction)
        {
            Log.Assert(channelMacroAction != null, "Channel Macro action cannot be null.");
            if (channelMacroAction == null)
                return;


            // Channel and DeviceId are always written. The start and end function actions are
            // wrapped in Start and End only when present, followed by the optional delay.
            writer.WriteStartElement("ChannelMacro");
            writer.WriteAttributeString("Id", channelMacroAction.Id.ToString());
            writer.WriteElementString("Channel", channelMacroAction.Channel);
            writer.WriteElementString("DeviceId", channelMacroAction.DeviceId.ToString());

            ICfFunctionAction startFunctionAction = null;
            channelMacroAction.GetStartFunctionAction(out startFunctionAction);
            if (startFunctionAction != null)
            {
                writer.WriteStartElement("Start");
                this.WriteFunctionAction(writer, startFunctionAction);
                writer.WriteEndElement();
            }

            ICfFunctionAction endFunctionAction = null;
            channelMacroAction.GetEndFunctionAction(out endFunctionAction);
            if (endFunctionAction != null)
            {
                writer.WriteStartElement("End");
                this.WriteFunctionAction(writer, endFunctionAction);
                writer.WriteEndElement();
            }

            ICfDelayAction delayAction = null;
            channelMacroAction.GetDelayAction(out delayAction);
            if (delayAction != null)
            {
                this.WriteDelayAction(writer, delayAction);
            }

            writer.WriteEndElement();
        }
        #endregion Activity Methods

        #region	XmlParserV50 uitilities

        /// <summary>
        /// This utility method reads port element from the config file and populates the port data struct.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        /// <param name="port">Contains port settings.</param>
        protected virtual void ReadExtenderPort(XmlTextReader reader, ref ExtenderPort port)
        {
            // The Number attribute is required; without it the method returns before reading the
            // port type, leaving the port at its defaults.
            if (reader.IsEmptyElement)
                return;

            if (!reader.MoveToAttribute("Number"))
                return;

            // Number is taken from the attribute first, so the loop's first Read moves into the
            // element's content.
            port.Number = XmlConvert.ToUInt32(reader.Value);

            // The port type is a marker child: IrPort, SerialPort, RelayPort, PowerSensePort or
            // EthernetPort. A later marker overwrites an earlier one.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("IrPort"))
                {
                    port.Type = PortType.IR;
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("SerialPort"))
                {
                    port.Type = PortType.Serial;
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("RelayPort"))
                {
                    port.Type = PortType.Relay;
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("PowerSensePort"))
                {
                    port.Type = PortType.PowerSense;
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("EthernetPort"))
                {
                    port.Type = PortType.Ethernet;
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("ExtenderPort"))
                    return;
            }
        }

        /// <summary>
        /// This utility method reads point element from the config file.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        protected virtual Point ReadPoint(XmlTextReader reader)
        {
            // An empty element yields Point(0, 0) through the default constructor.
            if (this.ReadElement(reader) == false)
                return new Point();

            string s = reader.Value;
            Point point = new Point(0, 0);

            try
            {
                // Text "12 34" splits into X 12 and Y 34. With only "12", X is set, then indexing
                // the missing second part throws and Y stays 0. With non-numeric text the parse
                // throws and the values parsed so far are kept. Two spaces in a row give an empty
                // part that fails to parse.
                string[] strValues = s.Split(' ');
                point.X = int.Parse(strValues[0]);
                point.Y = int.Parse(strValues[1]);
            }
            catch (Exception) { } // continue
            return point;
        }

        /// <summary>
        /// This utility method reads size element from the config file.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        protected virtual Size ReadSize(XmlTextReader reader)
        {
            if (this.ReadElement(reader) == false)
                return new Size();

            string s = reader.Value;
            Size size = new Size(0, 0);

            try
            {
                // Same parsing as ReadPoint: "100 40" gives width 100 and height 40, and a failure
                // keeps whatever was parsed before it.
                string[] strValues = s.Split(' ');
                size.Width = int.Parse(strValues[0]);
                size.Height = int.Parse(strValues[1]);
            }
            catch (Exception) { } //continue

            return size;
        }

        /// <summary>
        /// This utility method reads color element from the config file.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        protected virtual Color ReadColor(XmlTextReader reader)
        {
            // An empty element yields a default Color, which equals Color.Empty.
            if (this.ReadElement(reader) == false)
                return new Color();

            string s = reader.Value;
            Color color = new Color();

            try
            {
                string[] strValues = s.Split(' ');
                // FromArgb with three values makes an opaque colour: "255 0 128" gives alpha 255,
                // red 255, green 0 and blue 128. Values outside 0 to 255 make FromArgb throw
                // ArgumentException, which is swallowed, and Color.Empty is returned.
                color = Color.FromArgb(int.Parse(strValues[0]), int.Parse(strValues[1]), int.Parse(strValues[2]));
            }
            catch (Exception) { } //continue

            return color;
        }

        /// <summary>
        /// This utility method reads label element from the config file and sets various settings to the specified label.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        /// <param name="label">The label on which various settings are applied.</param>
        protected virtual void ReadLabel(XmlTextReader reader, ICfLabel label)
        {
            if (reader.IsEmptyElement)
                return;

            Log.Assert(label != null, "Label cannot be null");
            if (label == null)
                return;

            // Label children are Font (handed to ReadFont), Text, Symbol, UsesSymbol, TextColor
            // and TextAlignment, in any order.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Font"))
                {
                    this.ReadFont(reader, label);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Text"))
                {
                    // An empty Text element clears the label text, matching an empty text written
                    // by WriteLabel.
                    if (this.ReadElement(reader) == false)
                    {
                        label.Text = "";
                    }
                    else
                    {
                        label.Text = reader.Value;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Symbol"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        Char symbol = '0';

                        // Char.TryParse succeeds only for text of exactly one character; longer or
                        // empty text leaves Symbol unchanged.
                        if (Char.TryParse(reader.Value, out symbol))
                        {
                            label.Symbol = symbol;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("UsesSymbol"))
                {
                    // An empty UsesSymbol element turns the flag off.
                    if (this.ReadElement(reader) == false)
                    {
                        label.UsesSymbol = false;
                    }
                    else
                    {
                        string usesSymbol = reader.Value;

                        if (usesSymbol != null)
                        {
                            // Lowering the case lets "True" parse as well. XmlConvert.ToBoolean
                            // accepts "true", "false", "1" and "0" and throws on anything else,
                            // which ends Load with false.
                            usesSymbol = usesSymbol.ToLower();
                            label.UsesSymbol = XmlConvert.ToBoolean(usesSymbol);
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("TextColor"))
                {
                    label.TextColor = this.ReadColor(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("TextAlignment"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        string alignment = reader.Value;

                        // Alignment text has a space between the vertical and horizontal parts,
                        // for example "Middle Left". The match is exact, and other text leaves the
                        // alignment unchanged.
                        if (alignment == "Bottom Center")
                            label.TextAlignment = TextAlignment.BottomCenter;
                        else if (alignment == "Bottom Left")
                            label.TextAlignment = TextAlignment.BottomLeft;
                        else if (alignment == "Bottom Right")
                            label.TextAlignment = TextAlignment.BottomRight;
                        else if (alignment == "Middle Center")
                            label.TextAlignment = TextAlignment.MiddleCenter;
                        else if (alignment == "Middle Left")
                            label.TextAlignment = TextAlignment.MiddleLeft;
                        else if (alignment == "Middle Right")
                            label.TextAlignment = TextAlignment.MiddleRight;
                        else if (alignment == "Top Center")
                            label.TextAlignment = TextAlignment.TopCenter;
                        else if (alignment == "Top Left")
                            label.TextAlignment = TextAlignment.TopLeft;
                        else if (alignment == "Top Right")
                            label.TextAlignment = TextAlignment.TopRight;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Label"))
                    return;
            }
        }

        /// <summary>
        /// This utility method reads font element from the config file and sets various settings to the specified label font.
        /// </summary>
        ///<param name="reader">The low-level XML reader.</param>
        ///<param name="label">The label instance whose font is set to the specified font.</param>
        protected virtual void ReadFont(XmlTextReader reader, ICfLabel label)
        {
            if (reader.IsEmptyElement)
                return;

            Log.Assert(label != null, "Label cannot be null");
            if (label == null)
                return;

            // Font children are FontName, FontSize and a FontStyle block whose Bold and Italic
            // markers turn flags on.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("FontName"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        // A font already found missing is skipped at once, so FontFamily is not
                        // retried; the label then gets the default font name.
                        if (!missingFontsList.Contains(reader.Value))
                        {
                            bool fontFound = false;
                            // HACK: this strange block seems necessary to prevent silent exception when pronto font
                            // is not installed. normally no exception occurs due to comparison of requested font
                            // vs returned family font name that is 'Courier New'. however below block comparison
                            // fails silently if exception was created.
                            try
                            {
                                // The one reserved name compared case-insensitively here is never
                                // probed. fontFound stays false for it, so it is always replaced
                                // by the default font name and recorded as missing.
                                if (!reader.Value.Equals("Pronto", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    // Constructing a FontFamily for a name that is not installed
                                    // throws ArgumentException, which is caught below. The name
                                    // check that follows is case-sensitive, so asking for "arial"
                                    // when the installed family reports "Arial" counts as missing.
                                    System.Drawing.FontFamily font = new System.Drawing.FontFamily(reader.Value);
                                    if (font.Name == reader.Value)
                                    {
                                        fontFound = true;
                                    }
                                }
                            }
                            catch
                            {
                            }

                            finally
                            {
                                // finally runs after both the success path and a caught exception,
                                // so the label always receives a font name here: the requested
                                // one, or the default.
                                string fontName = reader.Value;

                                if (!fontFound)
                                {
                                    // Recording the name sends the next label that uses it
                                    // straight to the shorter else branch.
                                    missingFontsList.Add(reader.Value);
                                    fontName = "ProntoMaestro";     //set the default font
                                }
                                label.FontName = fontName;
                            }
                        }
                        else
                        {
                            label.FontName = "ProntoMaestro";     //set the default font
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("FontSize"))
                {
                    if (this.ReadElement(reader) == true)
                    {
                        // FontSize is an unsigned integer; WriteLabel writes it through an int
                        // cast.
                        label.FontSize = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("FontStyle"))
                {
                    // An empty <FontStyle /> has no end tag, so the inner loop is skipped.
                    // WriteLabel writes it that way for a label that is neither bold nor italic.
                    if (reader.IsEmptyElement)
                        continue;

                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Bold"))
                        {
                            // Bold and Italic can only be turned on while reading. A label object
                            // whose flags were already on keeps them on even without the markers.
                            label.Bold = true;
                        }
                        else if (reader.NodeType == XmlNodeType.Element && reader.Name == reader.NameTable.Get("Italic"))
                        {
                            label.Italic = true;
                        }
                        else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("FontStyle"))
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == reader.NameTable.Get("Font"))
                    return;
            }
        }

        /// <summary>
        /// This utility method writes port element to the config file.
        /// </summary>
        /// <param name="writer">The low-level XML writer</param>
        /// <param name="port">The port for which the settings are written.</param>
        protected virtual void WriteExtenderPort(XmlTextWriter writer, ExtenderPort port)
        {
            // The ExtenderPort element is always written with its Number, because ReadExtenderPort
            // needs that attribute before it reads anything else.
            writer.WriteStartElement("ExtenderPort");
            writer.WriteAttributeString("Number", port.Number.ToString());

            // Port types without a case write no marker, and ReadExtenderPort then leaves the type
            // at its default.
            switch (port.Type)
            {
                case PortType.Ethernet:
                    writer.WriteElementString("EthernetPort", "");
                    break;

                case PortType.IR:
                    writer.WriteElementString("IrPort", "");
                    break;

                case PortType.PowerSense:
                    writer.WriteElementString("PowerSensePort", "");
                    break;

                case PortType.Relay:
                    writer.WriteElementString("RelayPort", "");
                    break;

                case PortType.Serial:
                    writer.WriteElementString("SerialPort", "");
                    break;

                default:
                    break;
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// This utility method writes color element to the config file.
        /// </summary>
        /// <param name="writer">The low-level XML writer.</param>
        /// <param name="elementName">The name of the element.</param>
        /// <param name="color">The color to write.</param>
        protected virtual void WriteColor(XmlTextWriter writer, string elementName, Color color)
        {
            // Only R, G and B are written, separated by spaces, for example "255 0 128". Alpha is
            // dropped, so ReadColor restores an opaque colour. Color.Empty is written as "0 0 0"
            // and comes back as opaque black.
            StringBuilder sb = new StringBuilder();
            sb.Append(color.R);
            sb.Append(" ");
            sb.Append(color.G);
            sb.Append(" ");
            sb.Append(color.B);
            writer.WriteElementString(elementName, sb.ToString());
        }

        /// <summary>
        /// This utility method writes point element to the config file.
        /// </summary>
        /// <param name="writer">The low-level XML writer.</param>
        /// <param name="elementName">The name of the element.</param>
        /// <param name="point">The point to write.</param>
        protected virtual void WritePoint(XmlTextWriter writer, string elementName, Point point)
        {
            // Written as "X Y": the point (12, 34) gives "12 34". Negative values such as "-5 10"
            // also parse back with int.Parse.
            StringBuilder sb = new StringBuilder();
            sb.Append(point.X);
            sb.Append(" ");
            sb.Append(point.Y);
            writer.WriteElementString(elementName, sb.ToString());
        }

        /// <summary>
        /// This utility method writes size element to the config file.
        /// </summary>
        /// <param name="writer">The low-level XML writer.</param>
        /// <param name="elementName">The name of the element.</param>
        /// <param name="size">The size to write.</param>
        protected virtual void WriteSize(XmlTextWriter writer, string elementName, Size size)
        {
            // Written as "Width Height" in the form ReadSize splits on a single space.
            StringBuilder sb = new StringBuilder();
            sb.Append(size.Width);
            sb.Append(" ");
            sb.Append(size.Height);
            writer.WriteElementString(elementName, sb.ToString());
        }

        /// <summary>
        /// This utility method writes label's font element to the config file.
        /// </summary>
        /// <param name="writer">The low-level XML writer.</param>
        /// <param name="label">The label whose settings are written.</param>
        protected virtual void WriteLabel(XmlTextWriter writer, ICfLabel label)
        {
            Log.Assert(label != null, "Null reference to label cannot be passed as parameter.");
            if (label == null)
                return;

            // Structure: Label holds Font (FontName, FontSize, and FontStyle with optional Bold
            // and Italic markers), then Symbol, Text, UsesSymbol, TextColor and TextAlignment.
            writer.WriteStartElement("Label");

            // Font settings
            writer.WriteStartElement("Font");

            // Write font name
            writer.WriteElementString("FontName", label.FontName);

            // Write font size
            writer.WriteElementString("FontSize", ((int)label.FontSize).ToString());

            // Write font style settings
            writer.WriteStartElement("FontStyle");

            // Write bold
            if (label.Bold)
                writer.WriteElementString("Bold", "");

            //Write italic
            if (label.Italic)
                writer.WriteElementString("Italic", "");

            writer.WriteEndElement(); //FontStyle

            // Closes Font. Symbol, Text, UsesSymbol and TextColor follow unconditionally;
            // UsesSymbol is lowercase "true" or "false", so XmlConvert.ToBoolean reads it back.
            writer.WriteEndElement(); // FontSettings

            // Write label symbol
            writer.WriteElementString("Symbol", label.Symbol.ToString());

            // Write label text
            writer.WriteElementString("Text", label.Text);

            // Write label uses symbol
            writer.WriteElementString("UsesSymbol", label.UsesSymbol.ToString().ToLower());

            // Write label color
            this.WriteColor(writer, "TextColor", label.TextColor);

            // Write label text alignment
            switch (label.TextAlignment)
            {
                // Alignment text uses a space between the vertical and horizontal parts, the same
                // strings ReadLabel matches. Other values write no TextAlignment element.
                case TextAlignment.BottomCenter:
                    writer.WriteElementString("TextAlignment", "Bottom Center");
                    break;

                case TextAlignment.BottomLeft:
                    writer.WriteElementString("TextAlignment", "Bottom Left");
                    break;

                case TextAlignment.BottomRight:
                    writer.WriteElementString("TextAlignment", "Bottom Right");
                    break;

                case TextAlignment.MiddleCenter:
                    writer.WriteElementString("TextAlignment", "Middle Center");
                    break;

                case TextAlignment.MiddleLeft:
                    writer.WriteElementString("TextAlignment", "Middle Left");
                    break;

                case TextAlignment.MiddleRight:
                    writer.WriteElementString("TextAlignment", "Middle Right");
                    break;

                case TextAlignment.TopCenter:
                    writer.WriteElementString("TextAlignment", "Top Center");
                    break;

                case TextAlignment.TopLeft:
                    writer.WriteElementString("TextAlignment", "Top Left");
                    break;

                case TextAlignment.TopRight:
                    writer.WriteElementString("TextAlignment", "Top Right");
                    break;

                default:
                    break;
            }

            writer.WriteEndElement(); //Label
        }

        /// <summary>
        /// Utility method to write the script element.
        /// </summary>
        /// <param name="writer">The low-level XML writer.</param>
        /// <param name="script">The script to write.</param>
        protected virtual void WriteProntoScript(XmlTextWriter writer, string script)
        {
            // A null script gives an empty StringBuilder, so null and empty scripts both take the
            // early branch.
            StringBuilder proScript = new StringBuilder(script);

            if (proScript.Length == 0)
            {
                // An empty script still produces a Script element, written through WriteCData.
                writer.WriteStartElement("Script");
                writer.WriteCData(script);
                writer.WriteEndElement();

                return;
            }

            writer.WriteStartElement("Script");

			// replace invalid XML character with escape sequence
            proScript.Replace("]]>", "]]]]><![CDATA[>");

			// enclose script with CDATA
            proScript.Insert(0, "<![CDATA[");
            // "a]]>b" becomes "<![CDATA[a]]]]><![CDATA[>b]]>": two CDATA sections holding "a]]"
            // and ">b", which ReadString joins back into "a]]>b". Without the split, the first
            // "]]>" would end the section early.
            proScript.Append("]]>");

            // remove illegal characters from the Config
            char[] invalidFileNameChars = System.IO.Path.GetInvalidFileNameChars();
            // GetInvalidFileNameChars returns a platform-dependent set of characters. Codes listed
            // in the switch are kept, and every other character from that set is replaced by a
            // space throughout the wrapped text.
            foreach (char c in invalidFileNameChars)
            {
                switch (c)
                {
                    case (char)0: break;
                    //we need to keep these escape characters to keep the newline structures
                    case (char)7: break;
                    case (char)8: break;
                    case (char)9: break;
                    case (char)10: break;
                    case (char)11: break;
                    case (char)12: break;
                    case (char)13: break;
                    case (char)34: break;
                    case (char)42: break;
                    case (char)47: break;
                    case (char)58: break;
                    case (char)60: break;
                    case (char)62: break;
                    case (char)63: break;
                    case (char)92: break;
                    case (char)124: break;
                    default:
                        // StringBuilder.Replace changes every occurrence in the whole text,
                        // including inside string literals of the script.
                        proScript.Replace(c.ToString(), " ");
                        break;
                }
            }

            // WriteRaw emits the text without escaping. The CDATA markers built above are what
            // keep the script's characters from being parsed as markup.
            writer.WriteRaw(proScript.ToString());

            writer.WriteEndElement(); //ProntoScript
        }

        #endregion utilities

        #region helper methods

        /// <summary>
        /// This internal is used to improve parsing performance.
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        protected void AddNameTable(XmlTextReader reader)
        {
            // Common (Applicable to all versions)
            reader.NameTable.Add("Images");
            // Adding names up front lets NameTable.Get return them before the reader has met them.
            // Adding a name twice, as happens with Model, returns the same atomized string and
            // does no harm.
            reader.NameTable.Add("Extenders");
            reader.NameTable.Add("Devices");
            reader.NameTable.Add("Activities");

            // Images
            reader.NameTable.Add("Image");
            reader.NameTable.Add("FileName");

            // Extenders
            reader.NameTable.Add("Extender");
            reader.NameTable.Add("Model");
            reader.NameTable.Add("ExtenderID");
            reader.NameTable.Add("Name");
            reader.NameTable.Add("IPAddress");

            // Devices
            reader.NameTable.Add("Device");
            reader.NameTable.Add("Brand");
            reader.NameTable.Add("DeviceType");
            reader.NameTable.Add("Model");
            reader.NameTable.Add("ExtenderId");
            reader.NameTable.Add("Port");
            reader.NameTable.Add("IrPort");
            reader.NameTable.Add("SerialPort");
            reader.NameTable.Add("RelayPort");
            reader.NameTable.Add("PowerSensePort");
            reader.NameTable.Add("EthernetPort");
            reader.NameTable.Add("PortSettings");
            reader.NameTable.Add("BaudRate");
            reader.NameTable.Add("DataBits");
            reader.NameTable.Add("StopBits");
            reader.NameTable.Add("Parity");
            reader.NameTable.Add("Function");
            reader.NameTable.Add("IrCode");
        }

        /// <summary>
        /// This method reads the existence of next element (it is not an empty element and there is still content to read)
        /// </summary>
        /// <param name="reader">The low-level XML reader.</param>
        protected bool ReadElement(XmlTextReader reader)
        {
            // Returns false for a self-closing element, without moving. Otherwise Read moves past
            // the start tag onto the first child node. For <Name>abc</Name> that is the text node
            // whose Value is "abc"; for <Name></Name> it is the end tag, whose Value is empty; for
            // a parent it is the first child element. Called while on an attribute, it moves to
            // the element's first child the same way.
            return reader.IsEmptyElement == false && reader.Read();
        }

        #endregion helper methods

    }
}
