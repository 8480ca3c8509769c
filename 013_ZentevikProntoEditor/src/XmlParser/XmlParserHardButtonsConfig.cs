namespace Zentevik.Pronto.Editor.XmlParser {
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.Xml;
    using Zentevik.Pronto.Common;

    /// <summary>
    /// XML parser for the hard buttons configuration XML file. This file is used to configure the appearance and 
    /// functionality of the hard button panel.
    /// </summary>
    public class XmlParserHardButtonsConfig {
        /// <summary>
        /// Constructor.
        /// </summary>
        public XmlParserHardButtonsConfig() {
        }

        /// <summary>
        /// Read the hard buttons configuration XML file
        /// </summary>
        /// <param name="xmlFilePath">XML file to read from</param>
        /// <param name="hardButtonInfo">class containing all the needed XML data</param>
        /// <returns>True on succes</returns>
        [CLSCompliant(false)]
        public bool Load(string xmlFilePath, out HardButtonConfiguration hardButtonInfo) {
            // On every failure path the caller gets null.
            hardButtonInfo = null;
            // A well-formed file whose root element is not HardButtonsConfig still returns true,
            // with hardButtonInfo left null.
            bool success = true;
            XmlDocument xmlDoc = null;
            try {
                xmlDoc = new XmlDocument();
                // With no resolver, external entities and DTDs are not fetched while loading.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(xmlFilePath);

                // The outermost element has to be, and there should be only one, the HardButtonsConfig node.
                XmlElement outerElement = xmlDoc.DocumentElement;
                // The name match is case-sensitive and includes any namespace prefix.
                if ((outerElement != null) && outerElement.Name.Equals("HardButtonsConfig")) {
                    // Errors in the child elements, such as a missing node or an unreadable ID,
                    // throw here and are caught below as a load failure.
                    this.ReadHardButtonsConfig(outerElement, out hardButtonInfo);
                }
            }
            catch (Exception ex) {
                // Every exception is logged and turned into a false return. Nothing is rethrown.
                Log.Exception("Exception when loading XML file", ex);
                success = false;
            }
            finally {
                if (xmlDoc != null) {
                    xmlDoc = null;
                }
            }

            return success;
        }

        /// <summary>
        /// Takes a XML element and explores the elements within. Will translate everything into usable data from the XML information.
        /// </summary>
        /// <param name="element">An XML element containing the __hardbuttons information.</param>
        /// <param name="hardButtonsInfo">Out. Data containing all __hardbuttons related XML attributes.</param>
        private void ReadHardButtonsConfig(XmlElement element, out HardButtonConfiguration hardButtonsInfo) {
            //////////////////
            // Base image path
            //////////////////

            // Find the subnode that contains the information about the image to be used as the background for the whole __hardbuttons set
            XmlElement baseImagePathNode = (XmlElement)element.GetElementsByTagName("BaseImagePath").Item(0);
            // Read the image
            ImageSource __backgroundImage = this.ReadImage(baseImagePathNode);

            //////////
            // Zoom factor
            //////////

            // Find the subnode that contains the information about the image zoom ratio to be used
            XmlElement zoomFactorNode = (XmlElement)element.GetElementsByTagName("ZoomFactor").Item(0);
            // Read the ratio
            float zoomRatio = this.ReadFloat(zoomFactorNode);

            //////////
            // Activity background size
            //////////

            // Find the subnode that contains the information about the size of the selected key state background image
            XmlElement activityBackgroundSizeNode = (XmlElement)element.GetElementsByTagName("ActivityBackgroundSize").Item(0);
            // Read the size
            Size backgroundSize = this.ReadSize(activityBackgroundSizeNode);

            //////////
            // Activity rectangle
            //////////

            // Find the subnode that contains the information about the activity rectangle
            XmlElement activityRectangleNode = (XmlElement)element.GetElementsByTagName("ActivityRectangle").Item(0);
            // Read the rectangle
            Rectangle activityRectangle = this.ReadRectangle(activityRectangleNode);

            //////////
            // Default selected key
            //////////

            // Find the subnode that contains the information about the default selected key (if any)
            XmlElement defaultSelectedKeyIdNode = (XmlElement)element.GetElementsByTagName("DefaultSelectedKeyID").Item(0);
            // GetElementsByTagName searches all descendants, so a DefaultSelectedKeyID nested
            // deeper is also found. If it is missing, this throws a NullReferenceException. The
            // value must be an unsigned decimal integer.
            KeyId defaultSelectedKeyId = (KeyId)System.Xml.XmlConvert.ToUInt32(defaultSelectedKeyIdNode.InnerText);

            // Add the information to the __hardbuttons info class
            hardButtonsInfo = new HardButtonConfiguration(defaultSelectedKeyId, __backgroundImage, activityRectangle, backgroundSize, zoomRatio);

            /////////////////////
            // Hard buttons
            /////////////////////

            // Find the subnode that contains the buttons
            XmlElement __hardbuttonsNode = (XmlElement)element.GetElementsByTagName("HardButtons").Item(0);
            // Descendant search: HardButton elements at any depth under HardButtons are read, in
            // document order.
            XmlNodeList buttonList = __hardbuttonsNode.GetElementsByTagName("HardButton");
            // Read each of the __hardbuttons
            for (int i = 0; i < buttonList.Count; ++i) {
                // Each button is added to the configuration as soon as it is read. An exception
                // partway through discards the whole result.
                XmlElement button = (XmlElement)buttonList.Item(i);
                HardButtonInfo editorHardButton = this.ReadKey(button);
                hardButtonsInfo.AddKey(editorHardButton);
            }
        }

        /// <summary>
        /// Reads a hard button from an XML file
        /// </summary>
        /// <param name="element">XML structure</param>
        /// <returns>Class containing the hard button's information</returns>
        private HardButtonInfo ReadKey(XmlElement element) {
            // Find the subnode that contains the information about the ID of the logical key
            XmlElement buttonIdNode = (XmlElement)element.GetElementsByTagName("KeyID").Item(0);
            // Read the ID
            KeyId buttonId = (KeyId)System.Xml.XmlConvert.ToUInt32(buttonIdNode.InnerText);

            // Find the subnode that contains the information about the key background image
            XmlElement imageNode = (XmlElement)element.GetElementsByTagName("ImagePath").Item(0);
            // Read the image
            ImageSource button = this.ReadImage(imageNode);

            // Find the subnode that contains the information about the key's clickable area
            XmlElement clickRectangleNode = (XmlElement)element.GetElementsByTagName("ClickRectangle").Item(0);
            // Read the clickable area
            Rectangle clickableArea = this.ReadRectangle(clickRectangleNode);

            // Find the subnode that contains the information about the key's tool tip text
            XmlElement toolTipNode = (XmlElement)element.GetElementsByTagName("ToolTipText").Item(0);
            // Read the tool tip text
            string toolTip = toolTipNode.InnerText;

            // Now construct the button image from the information in the XML file
            HardButtonInfo hardButton = new HardButtonInfo(buttonId, button, clickableArea, toolTip);

            // Every child element is required. A missing one throws instead of falling back to a
            // default.
            return hardButton;
        }

        /// <summary>
        /// Takes an XML element and tries to read it in as a rectangle. If unsuccessful, a zero-sized rectangle is returned.
        /// </summary>
        /// <param name="element">XML element containing a string</param>
        /// <returns>[X, Y] position and Width and Height of the button</returns>
        private Rectangle ReadRectangle(XmlElement element) {
            // Parts that cannot be parsed stay 0, so "10 20 x 40" gives X=10, Y=20, Width=0,
            // Height=40.
            Rectangle ret = new Rectangle(0, 0, 0, 0);
            string content = element.InnerText;
            // Splitting on single spaces means a double space gives an empty part, and that part
            // parses as 0. Text such as "10  20 30 40" shifts the remaining values.
            string[] elements = content.Split(' ');
            // Fewer than four parts gives an all-zero rectangle. Extra parts are ignored.
            if (elements.Length >= 4) {
                int i = 0;
                if (Int32.TryParse(elements[0], out i)) {
                    ret.X = i;
                }

                if (Int32.TryParse(elements[1], out i)) {
                    ret.Y = i;
                }

                if (Int32.TryParse(elements[2], out i)) {
                    ret.Width = i;
                }

                if (Int32.TryParse(elements[3], out i)) {
                    ret.Height = i;
                }
            }

            // A missing element throws before this point instead of returning the zero rectangle.
            return ret;
        }

        /// <summary>
        /// Takes an XML element and tries to read it in as a point. If unsuccessful, a point (0, 0) is returned.
        /// </summary>
        /// <param name="element">XML element containing a string</param>
        /// <returns>[X, Y] position</returns>
        private Point ReadPoint(XmlElement element) {
            // This method has no caller in this class.
            Point ret = new Point(0, 0);
            string content = element.InnerText;
            string[] elements = content.Split(' ');
            // A single value gives (0, 0). It is not read as X alone.
            if (elements.Length >= 2) {
                int i = 0;
                if (Int32.TryParse(elements[0], out i)) {
                    ret.X = i;
                }

                if (Int32.TryParse(elements[1], out i)) {
                    ret.Y = i;
                }
            }

            return ret;
        }

        /// <summary>
        /// Takes an XML element and tries to read it in as a size. If unsuccessful, a size [0, 0] is returned.
        /// </summary>
        /// <param name="element">XML element containing a string</param>
        /// <returns>Width and Height of button</returns>
        private Size ReadSize(XmlElement element) {
            Size ret = new Size(0, 0);
            string content = element.InnerText;
            string[] elements = content.Split(' ');
            // Input "120 80" gives Width=120 and Height=80. "120" alone gives 0 by 0.
            if (elements.Length >= 2) {
                int i = 0;
                if (Int32.TryParse(elements[0], out i)) {
                    ret.Width = i;
                }

                if (Int32.TryParse(elements[1], out i)) {
                    ret.Height = i;
                }
            }

            return ret;
        }

        /// <summary>
        /// Takes an XML element and tries to read it in as a floating point number. If unsuccessful, 1 is
        /// returned.
        /// </summary>
        /// <param name="element">XML element containing a string</param>
        /// <returns>Floating point number</returns>
        private float ReadFloat(XmlElement element) {
            string content = element.InnerText;
            float ret = 1;
            // The value is read with the invariant culture, so "1.5" reads the same under
            // every locale. A failed parse gives a zoom of 1.
            if (!float.TryParse(content, NumberStyles.Float, CultureInfo.InvariantCulture, out ret)) {
                // TryParse sets its out value to 0 on failure, so the default of 1 has to be
                // assigned again.
                ret = 1;
            }

            return ret;
        }

        /// <summary>
        /// Takes an XML element and tries to read it in as an image from the temporary project folder.
        /// </summary>
        /// <param name="element">XML element containing a string</param>
        /// <returns>Image</returns>
        private ImageSource ReadImage(XmlElement element) {
            ImageSource ret = new ImageSource();
            // The element text (Windows separators, e.g. "\base.png") is appended, so it must not
            // begin with a separator if TempFolderPath already ends in one.
            string filename = Project.TempFolderPath;
            filename += element.InnerText.Replace('\\', System.IO.Path.DirectorySeparatorChar);
            // Whether a missing file throws or yields an empty image depends on
            // ImageSource.FromFile.
            ret.FromFile(filename);
            return ret;
    
        }
    } /* End class */
} /* End namespace */
