/*
 * Turns items from the editor's data model into the records that the binary config writer keeps in
 * its shared configData. CopyVisualItemAttributes branches on the kind of item. It copies label
 * text, font, alignment, colors, position and size, then attaches bitmaps through
 * FindOrCreateBitmapForICfImage, which reuses a bitmap only when the file name, target size and
 * source data hash all match. CreateDevices and CreateModuleHardKeys fill the device and hard key
 * tables. CopyIRcodeAttributes checks an IR function and converts it to an ECF code, and it either
 * throws or logs and drops the action, depending on whether the static ConfigData.log is set.
 * Small switch methods map model enums and colors to writer values, and failures are rewrapped as
 * ConfigBinaryWriterException with the current function name.
 */
namespace Zentevik.Pronto.Editor.BinaryTranslate {
    using System;
    
    
    public partial class ConfigBinaryWriter {
        
        public partial class ConfigData {
            private partial class DataModelReader {
                
                /// <summary>
                /// Fills the writer record cfItem from a data model button, firm key, panel or
                /// system item in three stages. A type switch reads the label, position and size
                /// and sets the background color on the matching record class. A label stage sets
                /// text, alignment, colors and font. A final stage attaches bitmaps and status
                /// data. cfItem must be the record class for the item kind: RealButton for buttons,
                /// firm keys and Settings items, RealPanel for panels, RealStatusField for other
                /// system items. A mismatch gives a null that fails inside the try and is reported
                /// with the item id.
                /// </summary>
                private void CopyVisualItemAttributes(Zentevik.Pronto.Editor.CFInterfaces.ICfItem item, ConfigBinaryWriter.ConfigData.Item cfItem) {
                    try {
                        // realItem carries the shared label, font, color and geometry fields,
                        // while the typed variables below carry per-kind fields such as bitmap ids
                        // and status data.
                        ConfigBinaryWriter.ConfigData.RealItem realItem = cfItem as ConfigBinaryWriter.ConfigData.RealItem;
                        Zentevik.Pronto.Editor.CFInterfaces.ICfLabel pLabel;
                        System.Drawing.Point position = new System.Drawing.Point();
                        System.Drawing.Size dimension = new System.Drawing.Size();
                        // Only the variables for the branch taken are set, and the later stages
                        // test them for null to know which kind of item they are copying.
                        Zentevik.Pronto.Editor.CFInterfaces.ICfButtonItem buttonItem = null;
                        Zentevik.Pronto.Editor.CFInterfaces.ICfFirmKey firmKey = null;
                        Zentevik.Pronto.Editor.CFInterfaces.ICfPanelItem panelItem = null;
                        Zentevik.Pronto.Editor.CFInterfaces.ICfSystemItem systemItem = null;
                        ConfigBinaryWriter.ConfigData.RealButton cfButton = null;
                        ConfigBinaryWriter.ConfigData.RealPanel cfPanel = null;
                        ConfigBinaryWriter.ConfigData.RealStatusField cfStatus = null;
                        ConfigBinaryWriter.ConfigData.RealButton cfSpecialButton = null;
                        string sText = "";
                        if ((item.ItemType == ItemType.Button)) {
                            buttonItem = (item as Zentevik.Pronto.Editor.CFInterfaces.ICfButtonItem);
                            buttonItem.GetLabel(out pLabel);
                            position = buttonItem.Position;
                            dimension = buttonItem.Dimension;
                            cfButton = (cfItem as ConfigBinaryWriter.ConfigData.RealButton);
                            // The background color goes on the typed record here, before the
                            // shared fields on realItem are written in the label stage.
                            cfButton.BGColor = this.ConvertDataModelColorToCFcolorRef(buttonItem.BackgroundColor);
                        }
                        else {
                            if ((item.ItemType == ItemType.FirmKey)) {
                                firmKey = (item as Zentevik.Pronto.Editor.CFInterfaces.ICfFirmKey);
                                firmKey.GetLabel(out pLabel);
                                position = firmKey.Position;
                                dimension = firmKey.Dimension;
                                cfButton = (cfItem as ConfigBinaryWriter.ConfigData.RealButton);
                                cfButton.BGColor = this.ConvertDataModelColorToCFcolorRef(firmKey.BackgroundColor);
                            }
                            else {
                                if ((item.ItemType == ItemType.Panel)) {
                                    panelItem = (item as Zentevik.Pronto.Editor.CFInterfaces.ICfPanelItem);
                                    panelItem.GetLabel(out pLabel);
                                    position = panelItem.Position;
                                    dimension = panelItem.Dimension;
                                    cfPanel = (cfItem as ConfigBinaryWriter.ConfigData.RealPanel);
                                    cfPanel.BGColor = this.ConvertDataModelColorToCFcolorRef(panelItem.BackgroundColor);
                                }
                                else {
                                    if ((item.ItemType == ItemType.SystemItem)) {
                                        systemItem = (item as Zentevik.Pronto.Editor.CFInterfaces.ICfSystemItem);
                                        systemItem.GetLabel(out pLabel);
                                        position = systemItem.Position;
                                        dimension = systemItem.Dimension;
                                        // Settings is the one system item written as a button, and
                                        // every other system item becomes a status field, so at
                                        // most one of cfSpecialButton and cfStatus is set.
                                        if ((systemItem.Type == SystemItemType.Settings)) {
                                            cfSpecialButton = (cfItem as ConfigBinaryWriter.ConfigData.RealButton);
                                            cfSpecialButton.BGColor = this.ConvertDataModelColorToCFcolorRef(systemItem.BackgroundColor);
                                        }
                                        else {
                                            cfStatus = (cfItem as ConfigBinaryWriter.ConfigData.RealStatusField);
                                            cfStatus.BGColor = this.ConvertDataModelColorToCFcolorRef(systemItem.BackgroundColor);
                                        }
                                    }
                                    else {
                                        // Any other item kind stops here, so pLabel has been
                                        // assigned on every path that reaches the label stage.
                                        throw new ConfigBinaryWriter.ConfigBinaryWriterException("Unsupported ICfItem type {0}", new object[] {
                                                    item.ItemType});
                                    }
                                }
                            }
                        }
                        // With no label the record keeps its default text, alignment, font and
                        // text color, and only geometry and images are written.
                        if ((pLabel != null)) {
                            sText = "";
                            // A font size of zero writes an empty string as the label text even
                            // when the label holds text or a symbol; a label entry is still found
                            // or created for that empty string.
                            if ((pLabel.FontSize != 0)) {
                                if (pLabel.UsesSymbol) {
                                    // A symbol label is stored as a one-character string holding
                                    // the symbol character.
                                    char[] symbol = new char[] {
                                            pLabel.Symbol};
                                    sText = new string(symbol);
                                }
                                else {
                                    sText = pLabel.Text;
                                }
                            }
                            // FindOrCreateLabel returns the id of an entry in the shared label
                            // table, so items with equal text share one label id.
                            realItem.labelId = this.configData.FindOrCreateLabel(sText);
                            // Both alignment fields come from the same combined value; for example
                            // BottomRight gives right horizontal and bottom vertical alignment.
                            realItem.HorizantalTextAlignment = this.ConvertDataModelTextAlignmentHorizontal(pLabel.TextAlignment);
                            realItem.VerticalTextAlignment = this.ConvertDataModelTextAlignmentVertical(pLabel.TextAlignment);
                            realItem.TextColor = this.ConvertDataModelColorToCFcolorRef(pLabel.TextColor);
                            // Buttons keep the same text color when pressed and take their own
                            // pressed background; firm keys get this later, outside the label
                            // stage, and panels and system items get no pressed colors.
                            if ((buttonItem != null)) {
                                realItem.TextColorPressed = realItem.TextColor;
                                realItem.BGColorPressed = this.ConvertDataModelColorToCFcolorRef(buttonItem.BackgroundColorPressed);
                                realItem.BGColor = this.ConvertDataModelColorToCFcolorRef(buttonItem.BackgroundColor);
                            }
                            // The file name is compared in upper case, so any casing of the symbol
                            // font file name matches. A regular font with its own file passes
                            // name, size, path and file name; the other two cases pass no path or
                            // file.
                            if (((pLabel.FontFileName.ToUpper() != "PRONTOMAESTRO.TTF") 
                                        && (pLabel.UsesSymbol != true))) {
                                realItem.SetFontObject(pLabel.FontName, ((int)(pLabel.FontSize)), pLabel.FontFilePath, pLabel.FontFileName);
                            }
                            else {
                                if ((pLabel.UsesSymbol == true)) {
                                    // Symbol labels always use the symbol font by name, whatever
                                    // font name the label itself holds.
                                    realItem.SetFontObject("PRONTOMAESTRO", ((int)(pLabel.FontSize)), null, null);
                                }
                                else {
                                    // Reached when the label names the symbol font file but shows
                                    // plain text; the label's own font name is kept, without path
                                    // or file.
                                    realItem.SetFontObject(pLabel.FontName, ((int)(pLabel.FontSize)), null, null);
                                }
                            }
                            // Bold and italic are copied only for text labels, so symbol labels
                            // keep the record's default style.
                            if ((pLabel.UsesSymbol != true)) {
                                realItem.Bold = pLabel.Bold;
                                realItem.Italic = pLabel.Italic;
                            }
                        }
                        // Coordinates and sizes are narrowed to ushort with no range check, so
                        // they must lie in 0 to 65535; in an unchecked context a negative X such
                        // as -1 would become 65535.
                        ConfigBinaryWriter.CF_Position configPosition = default(ConfigBinaryWriter.CF_Position);
                        configPosition.x = ((ushort)(position.X));
                        configPosition.y = ((ushort)(position.Y));
                        realItem.Position = configPosition;
                        ConfigBinaryWriter.CF_Dimension configDimension = default(ConfigBinaryWriter.CF_Dimension);
                        configDimension.Width = ((ushort)(dimension.Width));
                        configDimension.Height = ((ushort)(dimension.Height));
                        realItem.Dimensions = configDimension;
                        // Image stage: normal and pressed images are both scaled to the item's own
                        // size, so an 80 by 40 button asks for 80 by 40 bitmaps. A missing image
                        // leaves that bitmap id as it was, and a failed load stores -1.
                        if ((buttonItem != null)) {
                            Zentevik.Pronto.Editor.CFInterfaces.ICfImageElement img;
                            buttonItem.GetImage(out img);
                            Zentevik.Pronto.Editor.CFInterfaces.ICfImageElement imgPressed;
                            buttonItem.GetPressedImage(out imgPressed);
                            if ((img != null)) {
                                cfButton.BitmapNormalId = this.FindOrCreateBitmapForICfImage(img, buttonItem.Dimension.Width, buttonItem.Dimension.Height);
                            }
                            if ((imgPressed != null)) {
                                cfButton.BitmapPressedId = this.FindOrCreateBitmapForICfImage(imgPressed, buttonItem.Dimension.Width, buttonItem.Dimension.Height);
                            }
                        }
                        else {
                            // Firm keys get their pressed colors here; TextColorPressed copies
                            // whatever TextColor holds, which is the label color only when the
                            // firm key has a label.
                            if ((firmKey != null)) {
                                cfButton.TextColorPressed = realItem.TextColor;
                                cfButton.BGColorPressed = this.ConvertDataModelColorToCFcolorRef(firmKey.BackgroundColorPressed);
                                cfButton.BGColor = this.ConvertDataModelColorToCFcolorRef(firmKey.BackgroundColor);
                                Zentevik.Pronto.Editor.CFInterfaces.ICfImageElement imgFirmKey;
                                firmKey.GetImage(out imgFirmKey);
                                Zentevik.Pronto.Editor.CFInterfaces.ICfImageElement imgFirmKeyPressed;
                                firmKey.GetPressedImage(out imgFirmKeyPressed);
                                if ((imgFirmKey != null)) {
                                    cfButton.BitmapNormalId = this.FindOrCreateBitmapForICfImage(imgFirmKey, firmKey.Dimension.Width, firmKey.Dimension.Height);
                                }
                                if ((imgFirmKeyPressed != null)) {
                                    cfButton.BitmapPressedId = this.FindOrCreateBitmapForICfImage(imgFirmKeyPressed, firmKey.Dimension.Width, firmKey.Dimension.Height);
                                }
                            }
                            else {
                                if ((panelItem != null)) {
                                    Zentevik.Pronto.Editor.CFInterfaces.ICfImageElement image;
                                    panelItem.GetImage(out image);
                                    if ((image != null)) {
                                        cfPanel.BitmapId = this.FindOrCreateBitmapForICfImage(image, panelItem.Dimension.Width, panelItem.Dimension.Height);
                                    }
                                    // Transparency is copied whether or not the panel has an
                                    // image.
                                    cfPanel.IsTransparent = panelItem.Transparent;
                                }
                                else {
                                    if (((systemItem != null) 
                                                && (cfStatus != null))) {
                                        // The status subtype and the GID both come from the system
                                        // item type. Settings never reaches this branch, and that
                                        // matters because ConvertDataModelSystemItemType throws
                                        // for Settings.
                                        cfStatus.StatusSubtype = this.ConvertDataModelSystemItemType(systemItem.Type);
                                        cfStatus.GID = this.ConvertDataModelSystemItemTypeToGID(systemItem.Type);
                                        System.Collections.ObjectModel.Collection<Zentevik.Pronto.Editor.CFInterfaces.ICfImageElement> images;
                                        systemItem.GetImages(out images);
                                        // Each image of the status item is scaled to the item size
                                        // and appended to BitmapIds in the order GetImages returns
                                        // them. With no images the list gains nothing.
                                        foreach (Zentevik.Pronto.Editor.CFInterfaces.ICfImageElement img in images) {
                                            int resizeWidth = systemItem.Dimension.Width;
                                            int resizeHeight = systemItem.Dimension.Height;
                                            int bitmapId = this.FindOrCreateBitmapForICfImage(img, resizeWidth, resizeHeight);
                                            cfStatus.BitmapIds.Add(bitmapId);
                                        }
                                    }
                                    else {
                                        if (((systemItem != null) 
                                                    && (cfSpecialButton != null))) {
                                            System.Collections.ObjectModel.Collection<Zentevik.Pronto.Editor.CFInterfaces.ICfImageElement> images;
                                            systemItem.GetImages(out images);
                                            // The settings button needs at least two image
                                            // entries: the first becomes the normal bitmap and the
                                            // second the pressed one. With fewer entries the
                                            // collection indexer throws, and the catch below
                                            // reports it with the item id; a null entry just
                                            // leaves that bitmap id unset.
                                            Zentevik.Pronto.Editor.CFInterfaces.ICfImageElement img1 = images[0];
                                            Zentevik.Pronto.Editor.CFInterfaces.ICfImageElement img2 = images[1];
                                            int resizeWidth = systemItem.Dimension.Width;
                                            int resizeHeight = systemItem.Dimension.Height;
                                            if ((img1 != null)) {
                                                cfSpecialButton.BitmapNormalId = this.FindOrCreateBitmapForICfImage(img1, resizeWidth, resizeHeight);
                                            }
                                            if ((img2 != null)) {
                                                cfSpecialButton.BitmapPressedId = this.FindOrCreateBitmapForICfImage(img2, resizeWidth, resizeHeight);
                                            }
                                            // HasGID is set together with GID, and this settings
                                            // branch is the only place in this method that gives a
                                            // button a GID.
                                            cfSpecialButton.HasGID = true;
                                            cfSpecialButton.GID = ConfigBinaryWriter.enumDataGID.GID_SETTINGS;
                                        }
                                        else {
                                            // Fallback when none of the item variables set in the
                                            // type switch matches a typed record.
                                            throw new ConfigBinaryWriter.ConfigBinaryWriterException("Invalid item", new object[] {
                                                    });
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (System.Exception ex) {
                        // Every failure in this method, null references from mismatched records
                        // included, is logged and rethrown as a writer exception carrying the
                        // original message, the current function name and the item's xml id.
                        Common.Log.Exception(ex);
                        throw new ConfigBinaryWriter.ConfigBinaryWriterException("{0}\nException in {1}, xmlID = {2}", new object[] {
                                    ex.Message, 
                                    DebugSupport.Trace.Function(this), 
                                    item.Id});
                    }
                }
                
                /// <summary>
                /// Maps the model item kind to the numeric item type written to the binary file:
                /// Button gives 501, Panel gives 507 and SystemItem gives 508. Any other kind, firm
                /// keys included, throws with the kind and the function name.
                /// </summary>
                private int ConvertDataModelItemType(ItemType itemType) {
                    int iType = 0;
                    switch (itemType) {
                        case ItemType.Button:
                            iType = 501;
                            break;
                        case ItemType.Panel:
                            iType = 507;
                            break;
                        case ItemType.SystemItem:
                            iType = 508;
                            break;
                        default:
                            throw new ConfigBinaryWriter.ConfigBinaryWriterException("unsupported item type {0} in {1}", new object[] {
                                        itemType, 
                                        DebugSupport.Trace.Function(this)});
                    }
                    return iType;
                }
                
                /// <summary>
                /// Keeps only the left, center or right part of the nine-way alignment; for example
                /// TopLeft, MiddleLeft and BottomLeft all give left. A value outside the nine
                /// listed cases falls back to center.
                /// </summary>
                private ConfigBinaryWriter.ConfigHorizontalTextalignment ConvertDataModelTextAlignmentHorizontal(TextAlignment textAlignment) {
                    ConfigBinaryWriter.ConfigHorizontalTextalignment ceTextAlignment = ConfigBinaryWriter.ConfigHorizontalTextalignment.CF_TEXTALIGNMENT_CENTER;
                    switch (textAlignment) {
                        case TextAlignment.TopLeft:
                        case TextAlignment.BottomLeft:
                        case TextAlignment.MiddleLeft:
                            ceTextAlignment = ConfigBinaryWriter.ConfigHorizontalTextalignment.CF_TEXTALIGNMENT_LEFT;
                            break;
                        case TextAlignment.TopCenter:
                        case TextAlignment.MiddleCenter:
                        case TextAlignment.BottomCenter:
                            ceTextAlignment = ConfigBinaryWriter.ConfigHorizontalTextalignment.CF_TEXTALIGNMENT_CENTER;
                            break;
                        case TextAlignment.TopRight:
                        case TextAlignment.BottomRight:
                        case TextAlignment.MiddleRight:
                            ceTextAlignment = ConfigBinaryWriter.ConfigHorizontalTextalignment.CF_TEXTALIGNMENT_RIGHT;
                            break;
                    }
                    return ceTextAlignment;
                }
                
                /// <summary>
                /// Keeps only the top, middle or bottom part of the alignment; for example
                /// MiddleLeft gives center and TopRight gives top. Values outside the listed nine
                /// stay at center.
                /// </summary>
                private ConfigBinaryWriter.ConfigVerticalTextalignment ConvertDataModelTextAlignmentVertical(TextAlignment textAlignment) {
                    ConfigBinaryWriter.ConfigVerticalTextalignment ceTextAlignment = ConfigBinaryWriter.ConfigVerticalTextalignment.CF_TEXTALIGNMENT_CENTER;
                    switch (textAlignment) {
                        case TextAlignment.TopLeft:
                        case TextAlignment.TopCenter:
                        case TextAlignment.TopRight:
                            ceTextAlignment = ConfigBinaryWriter.ConfigVerticalTextalignment.CF_TEXTALIGNMENT_TOP;
                            break;
                        case TextAlignment.MiddleLeft:
                        case TextAlignment.MiddleCenter:
                        case TextAlignment.MiddleRight:
                            ceTextAlignment = ConfigBinaryWriter.ConfigVerticalTextalignment.CF_TEXTALIGNMENT_CENTER;
                            break;
                        case TextAlignment.BottomLeft:
                        case TextAlignment.BottomCenter:
                        case TextAlignment.BottomRight:
                            ceTextAlignment = ConfigBinaryWriter.ConfigVerticalTextalignment.CF_TEXTALIGNMENT_BOTTOM;
                            break;
                    }
                    return ceTextAlignment;
                }
                
                /// <summary>
                /// Maps a status item type to the integer subtype stored in the status field
                /// record; for example BatteryLevelStatus gives 7. Settings and any other unlisted
                /// type throw, so only status items may be passed in.
                /// </summary>
                private int ConvertDataModelSystemItemType(SystemItemType systemItemType) {
                    int eStatusType = 1;
                    switch (systemItemType) {
                        case SystemItemType.TimeStatus:
                            eStatusType = 1;
                            break;
                        case SystemItemType.DateStatus:
                            eStatusType = 2;
                            break;
                        case SystemItemType.BatteryLevelStatus:
                            eStatusType = 7;
                            break;
                        case SystemItemType.ActionPlayStatus:
                            eStatusType = 29;
                            break;
                        case SystemItemType.ActivityNameStatus:
                            eStatusType = 20;
                            break;
                        case SystemItemType.PageNrStatus:
                            eStatusType = 19;
                            break;
                        case SystemItemType.UsbStatus:
                            eStatusType = 9;
                            break;
                        case SystemItemType.WifiStatus:
                            eStatusType = 8;
                            break;
                        default:
                            throw new ConfigBinaryWriter.ConfigBinaryWriterException("Unsupported system item type {0} in {1}", new object[] {
                                        systemItemType, 
                                        DebugSupport.Trace.Function(this)});
                    }
                    return eStatusType;
                }
                
                /// <summary>
                /// Maps a system item type to the GID stored with it. Unlike the subtype mapping it
                /// covers Settings, which gives GID_SETTINGS; an unlisted type throws.
                /// </summary>
                private ConfigBinaryWriter.enumDataGID ConvertDataModelSystemItemTypeToGID(SystemItemType systemItemType) {
                    ConfigBinaryWriter.enumDataGID NO_GID = ConfigBinaryWriter.enumDataGID.GID_NONE;
                    switch (systemItemType) {
                        case SystemItemType.TimeStatus:
                            NO_GID = ConfigBinaryWriter.enumDataGID.GID_STATUS_TIME;
                            break;
                        case SystemItemType.DateStatus:
                            NO_GID = ConfigBinaryWriter.enumDataGID.GID_STATUS_DATE;
                            break;
                        case SystemItemType.BatteryLevelStatus:
                            NO_GID = ConfigBinaryWriter.enumDataGID.GID_STATUS_BATTERY;
                            break;
                        case SystemItemType.ActionPlayStatus:
                            NO_GID = ConfigBinaryWriter.enumDataGID.GID_STATUS_ACTIONPLAYSTATUS;
                            break;
                        case SystemItemType.ActivityNameStatus:
                            NO_GID = ConfigBinaryWriter.enumDataGID.GID_STATUS_MODULENAME;
                            break;
                        case SystemItemType.PageNrStatus:
                            NO_GID = ConfigBinaryWriter.enumDataGID.GID_STATUS_PAGENUMBER;
                            break;
                        case SystemItemType.Settings:
                            NO_GID = ConfigBinaryWriter.enumDataGID.GID_SETTINGS;
                            break;
                        case SystemItemType.UsbStatus:
                            NO_GID = ConfigBinaryWriter.enumDataGID.GID_USB;
                            break;
                        case SystemItemType.WifiStatus:
                            NO_GID = ConfigBinaryWriter.enumDataGID.GID_WIFI;
                            break;
                        default:
                            throw new ConfigBinaryWriter.ConfigBinaryWriterException("Unsupported system item type {0} in {1}", new object[] {
                                        systemItemType, 
                                        DebugSupport.Trace.Function(this)});
                    }
                    return NO_GID;
                }
                
                /// <summary>
                /// Packs red into the low byte, green into the next byte and blue into the third,
                /// and drops alpha. For example R 0x12, G 0x34, B 0x56 gives 0x563412.
                /// </summary>
                private int ConvertDataModelColorToCFcolorRef(System.Drawing.Color color) {
                    int colorRef = (((color.R + (color.G << 8)) 
                                + (color.B << 16)));
                    return colorRef;
                }
                
                /// <summary>
                /// Hands off to the shared configData, where the checking itself is done.
                /// </summary>
                private void CheckActions() {
                    this.configData.CheckActions();
                }
                
                /// <summary>
                /// Returns the key's name as text for the listed keys; any other key value yields
                /// an empty string rather than an exception.
                /// </summary>
                public string KeyIDtoString(Zentevik.Pronto.Editor.KeyId keyID) {
                    string keyDescription = "";
                    switch (keyID) {
                        case KeyId.Backlight:
                            keyDescription = "Backlight";
                            break;
                        case KeyId.PageUp:
                            keyDescription = "PageUp";
                            break;
                        case KeyId.PageDown:
                            keyDescription = "PageDown";
                            break;
                        case KeyId.Firm1:
                            keyDescription = "Firm1";
                            break;
                        case KeyId.Firm2:
                            keyDescription = "Firm2";
                            break;
                        case KeyId.Firm3:
                            keyDescription = "Firm3";
                            break;
                        case KeyId.Firm4:
                            keyDescription = "Firm4";
                            break;
                        case KeyId.VolumeUp:
                            keyDescription = "VolumeUp";
                            break;
                        case KeyId.VolumeDown:
                            keyDescription = "VolumeDown";
                            break;
                        case KeyId.ChannelUp:
                            keyDescription = "ChannelUp";
                            break;
                        case KeyId.ChannelDown:
                            keyDescription = "ChannelDown";
                            break;
                        case KeyId.CursorUp:
                            keyDescription = "CursorUp";
                            break;
                        case KeyId.CursorDown:
                            keyDescription = "CursorDown";
                            break;
                        case KeyId.CursorLeft:
                            keyDescription = "CursorLeft";
                            break;
                        case KeyId.CursorRight:
                            keyDescription = "CursorRight";
                            break;
                        case KeyId.CursorOk:
                            keyDescription = "CursorOk";
                            break;
                        case KeyId.Mute:
                            keyDescription = "Mute";
                            break;
                        case KeyId.RC95Exit:
                            keyDescription = "RC95Exit";
                            break;
                        case KeyId.RC95Navigate:
                            keyDescription = "RC95Navigate";
                            break;
                        case KeyId.Navigate:
                            keyDescription = "Navigate";
                            break;
                        case KeyId.SmartSurf_RC54Home:
                            keyDescription = "SmartSurf_RC54Home";
                            break;
                        case KeyId.Ok:
                            keyDescription = "Ok";
                            break;
                        case KeyId.Home_RC54Exit:
                            keyDescription = "Home_RC54Exit";
                            break;
                        case KeyId.Firm5:
                            keyDescription = "Firm5";
                            break;
                        case KeyId.Menu:
                            keyDescription = "Menu";
                            break;
                        case KeyId.Guide:
                            keyDescription = "Guide";
                            break;
                        case KeyId.Power:
                            keyDescription = "Power";
                            break;
                    }
                    return keyDescription;
                }
                
                /// <summary>
                /// Returns the id of a bitmap holding image scaled to resizeWidth by resizeHeight.
                /// An existing bitmap is reused only when the lookup by file name and target size
                /// finds one and its stored hash of the unscaled data matches the image's current
                /// data; otherwise a new bitmap is loaded and scaled. For example, the same file on
                /// two 80 by 40 buttons yields one id, but on a 100 by 40 panel it yields a second
                /// one.
                /// </summary>
                private int FindOrCreateBitmapForICfImage(Zentevik.Pronto.Editor.CFInterfaces.ICfImageElement image, int resizeWidth, int resizeHeight) {
                    try {
                        int newBitmapId;
                        // The second GetBitmap call uses the out id from the first; because of the
                        // short-circuit the hash comparison runs only when a bitmap was found.
                        if (((this.configData.GetBitmap(image.FileName, resizeWidth, resizeHeight, out newBitmapId) == null) 
                                    || (this.BitMapsHashBeforeResizeEqual(image, this.configData.GetBitmap(newBitmapId)) == false))) {
                            // The new id is handed out before any entry exists; the next GetBitmap
                            // call, with its add flag set, creates the entry and returns it for
                            // filling.
                            newBitmapId = this.configData.GetNewBitmpaId();
                            bool AddIfDoesNotExists = true;
                            bool NewBitmapCreated;
                            ConfigBinaryWriter.ConfigData.ConfigBitmap newBitmap = this.configData.GetBitmap(newBitmapId, AddIfDoesNotExists, out NewBitmapCreated);
                            newBitmap.AlphaBlendedTransparency = true;
                            // Transparency is carried by alpha blending, and the transparency
                            // color is set to 0.
                            newBitmap.TransparencyColor = 0;
                            newBitmap.DataFilename = image.FileName;
                            // The raw image bytes and the file extension are read straight into
                            // the bitmap's fields, and scaling follows only after a successful
                            // read. A false result records the unsupported image error in the
                            // static lastError before throwing.
                            if ((image.GetImageData(out newBitmap.inputdata, out newBitmap.inputFileExtension) != true)) {
                                ConfigBinaryWriter.lastError = ConfigBinaryWriter.enumConversionError.CONVERSION_ERROR_UNSUPPORTED_IMAGE;
                                throw new ConfigBinaryWriter.ConfigBinaryWriterException("{0}\nException thrown in {1}", new object[] {
                                            "GetImageData() failed", 
                                            DebugSupport.Trace.Function(this)});
                            }
                            newBitmap.Resize(resizeWidth, resizeHeight);
                        }
                        return newBitmapId;
                    }
                    catch (System.Exception ex) {
                        // Any failure here, the hash check included, logs removal of this file's
                        // bitmap, logs the exception and returns -1 instead of throwing, so
                        // callers store -1 as the bitmap id.
                        this.configData.LogRemoveBitmap(image.FileName);
                        Common.Log.Exception(ex);
                    }
                    return -1;
                }
                
                /// <summary>
                /// Reads the image data again and compares its GetHashCode value with the hash the
                /// stored bitmap kept from before scaling. A read failure sets lastError and is
                /// rethrown as a writer exception, which FindOrCreateBitmapForICfImage turns into
                /// -1.
                /// </summary>
                private bool BitMapsHashBeforeResizeEqual(Zentevik.Pronto.Editor.CFInterfaces.ICfImageElement image, ConfigBinaryWriter.ConfigData.ConfigBitmap configBitmap) {
                    try {
                        byte[] inputdata;
                        string inputFileExtension;
                        if ((image.GetImageData(out inputdata, out inputFileExtension) != true)) {
                            ConfigBinaryWriter.lastError = ConfigBinaryWriter.enumConversionError.CONVERSION_ERROR_UNSUPPORTED_IMAGE;
                            throw new ConfigBinaryWriter.ConfigBinaryWriterException("{0}\nException thrown in {1}", new object[] {
                                        "GetImageData() failed", 
                                        DebugSupport.Trace.Function(this)});
                        }
                        return (inputdata.GetHashCode() == configBitmap.HashCodeBeforeResize);
                    }
                    catch (System.Exception ex) {
                        throw new ConfigBinaryWriter.ConfigBinaryWriterException("{0}\nException in {1}", new object[] {
                                    ex.Message, 
                                    DebugSupport.Trace.Function(this)});
                    }
                }
                
                /// <summary>
                /// Copies each device from the data manager into configData's device table with a
                /// label, an extender id and port when an extender is attached, and the ids of its
                /// IR and serial functions. GetDevice is called with the create flag, and if it
                /// reports that it created the entry the method throws with the device id. Every
                /// device must therefore already be in configData when this runs.
                /// </summary>
                internal void CreateDevices() {
                    try {
                        System.Collections.ObjectModel.Collection<Zentevik.Pronto.Editor.CFInterfaces.ICfDevice> devices;
                        this.dataManager.GetDevices(out devices);
                        foreach (Zentevik.Pronto.Editor.CFInterfaces.ICfDevice device in devices) {
                            bool eCreateIfNotExists = true;
                            ConfigBinaryWriter.ConfigData.ConfigDevice cfDevice = this.configData.GetDevice(((int)(device.Id)), device.ControlType, eCreateIfNotExists, out bool eWasCreated);
                            if (eWasCreated) {
                                throw new ConfigBinaryWriter.ConfigBinaryWriterException("Device {0} is initialized again", new object[] {
                                            device.Id});
                            }
                            // Each device gets the label id that FindOrCreateLabel returns for
                            // null.
                            cfDevice.LabelId = this.configData.FindOrCreateLabel(null);
                            Zentevik.Pronto.Editor.CFInterfaces.ICfExtender extender;
                            device.GetExtender(out extender);
                            // Without an extender, ExtenderId and PortNumber keep the record's
                            // defaults.
                            if ((extender != null)) {
                                cfDevice.ExtenderId = ((int)(extender.Id));
                                cfDevice.PortNumber = (int)(device.ExtenderPort.Number);
                            }
                            System.Collections.ObjectModel.Collection<Zentevik.Pronto.Editor.CFInterfaces.ICfFunction> functions;
                            device.GetFunctions(out functions);
                            // Functions are split by type into two id lists, each keeping the
                            // model order; any other function type ends the whole run with an
                            // exception naming the type.
                            foreach (Zentevik.Pronto.Editor.CFInterfaces.ICfFunction function in functions) {
                                if ((function.Type == FunctionType.IR)) {
                                    // The as casts give null for an object of another class with
                                    // the same type value; reading .Id then fails, and the catch
                                    // below rewraps it.
                                    IrFunction irFunction = (function as IrFunction);
                                    cfDevice.IRcodeIDs.Add(((int)(irFunction.Id)));
                                }
                                else {
                                    if ((function.Type == FunctionType.Serial)) {
                                        SerialFunction serialXmlFunction = (function as SerialFunction);
                                        cfDevice.SerialFunctionIDs.Add(((int)(serialXmlFunction.Id)));
                                    }
                                    else {
                                        throw new ConfigBinaryWriter.ConfigBinaryWriterException("Unknown function type {0}", new object[] {
                                                    function.Type});
                                    }
                                }
                            }
                        }
                    }
                    catch (System.Exception ex) {
                        // Rewraps with the original message and this function's name; the original
                        // exception object is not passed on as an inner exception.
                        throw new ConfigBinaryWriter.ConfigBinaryWriterException("{0}\nException in {1}", new object[] {
                                    ex.Message, 
                                    DebugSupport.Trace.Function(this)});
                    }
                }
                
                /// <summary>
                /// Adds the activity's hard keys to module and skips every other key type. Each
                /// kept key gets its key code, no punch-through, its action list and its
                /// ProntoScript data before it is added.
                /// </summary>
                private void CreateModuleHardKeys(ConfigBinaryWriter.ConfigData.Module module, Zentevik.Pronto.Editor.CFInterfaces.ICfActivity activity) {
                    try {
                        System.Collections.ObjectModel.Collection<Zentevik.Pronto.Editor.CFInterfaces.ICfKey> keys;
                        activity.GetKeys(out keys);
                        foreach (Zentevik.Pronto.Editor.CFInterfaces.ICfKey key in keys) {
                            if ((key.Type == KeyType.HardKey)) {
                                // Every hard key of a non-system activity passes; for the system
                                // activity only key codes other than Firm1, Firm2, Firm4 and Firm5
                                // pass, so Firm3 is still written there.
                                if (((activity.Type != Zentevik.Pronto.Editor.ActivityType.System) 
                                            || ((key.KeyId != KeyId.Firm1) 
                                            && ((key.KeyId != KeyId.Firm2) 
                                            && ((key.KeyId != KeyId.Firm4) && (key.KeyId != KeyId.Firm5)))))) {
                                    // the following 4 buttons shall not be added as hardkeys 
                                    // to the system page
                                    bool eCreateIfNotExists = true;
                                    int keyId = ((int)(key.Id));
                                    // GetKey is asked for the key's own id with the create flag.
                                    // If that id already existed, the existing entry is reused. If
                                    // GetKey had to create it, a fresh id from GetNewKeyId is
                                    // taken, a second entry is created under that id, and the
                                    // second entry is the one configured and added.
                                    ConfigBinaryWriter.ConfigData.Item cfKey = this.configData.GetKey(keyId, ConvertDataModelKeyType(key), eCreateIfNotExists, out bool eWasCreated);
                                    if (eWasCreated) {
                                        keyId = this.configData.GetNewKeyId();
                                        cfKey = this.configData.GetKey(keyId, ConvertDataModelKeyType(key), eCreateIfNotExists, out eWasCreated);
                                    }
                                    // GetKey must return a HardKey for this key type; otherwise
                                    // the as cast gives null and the next line fails inside the
                                    // try.
                                    ConfigBinaryWriter.ConfigData.HardKey cfHardkey = (cfKey as ConfigBinaryWriter.ConfigData.HardKey);
                                    cfHardkey.KeyID = ((int)(key.KeyId));
                                    cfHardkey.NoPunchThrough = true;
                                    Zentevik.Pronto.Editor.CFInterfaces.ICfHardKey hardKey = (key as Zentevik.Pronto.Editor.CFInterfaces.ICfHardKey);
                                    // The action list is built before the script fields are set,
                                    // and the key joins the module only after both.
                                    this.CreateHardKeyOrButtonActionList(cfHardkey, hardKey);
                                    cfHardkey.ProntoScriptId = this.FindOrCreateScriptObject(hardKey.ProntoScript);
                                    cfHardkey.ProntoScriptNameId = this.configData.FindOrCreateLabel(hardKey.ProntoScriptName);
                                    cfHardkey.IsProntoScriptActive = hardKey.IsProntoScriptActive;
                                    // A script id above -1 means a script object was found or
                                    // created, which sets the config-wide flag that a ProntoScript
                                    // is present; nothing here clears that flag.
                                    if ((cfHardkey.ProntoScriptId > -1)) {
                                        this.configData.prontoScriptPresent = true;
                                    }
                                    module.AddKey(cfKey);
                                }
                            }
                        }
                    }
                    catch (System.Exception ex) {
                        throw new ConfigBinaryWriter.ConfigBinaryWriterException("{0}\nException in {1}", new object[] {
                                    ex.Message, 
                                    DebugSupport.Trace.Function(this)});
                    }
                }
                
                /// <summary>
                /// Fills an IR code action from a function action: device, extender, duration,
                /// protection and code bytes. Returns true when the action was copied and false
                /// after it was logged and removed from actionList. The static ConfigData.log
                /// decides how a bad action is handled: with no log every failure throws, and with
                /// a log the action is removed and the method carries on.
                /// </summary>
                private bool CopyIRcodeAttributes(ConfigBinaryWriter.ConfigData.Action cfAction, Zentevik.Pronto.Editor.CFInterfaces.ICfAction action, ConfigBinaryWriter.ConfigData.ActionList actionList) {
                    try {
                        bool copyResult = true;
                        // cfAction must be a ConfigIRcode, and action an ICfFunctionAction whose
                        // function is an IR function; any mismatch gives a null that fails inside
                        // the try.
                        ConfigBinaryWriter.ConfigData.ConfigIRcode cfIrCode = (cfAction as ConfigBinaryWriter.ConfigData.ConfigIRcode);
                        Zentevik.Pronto.Editor.CFInterfaces.ICfFunctionAction funcAction = (action as Zentevik.Pronto.Editor.CFInterfaces.ICfFunctionAction);
                        Zentevik.Pronto.Editor.CFInterfaces.ICfFunction function;
                        funcAction.GetFunction(out function);
                        // The function name is stored as a label id before the device check, so
                        // that label exists even if the action is removed afterwards.
                        cfIrCode.NameId = this.configData.FindOrCreateLabel(function.Name);
                        Zentevik.Pronto.Editor.CFInterfaces.ICfDevice device;
                        funcAction.GetDevice(out device);
                        if ((device == null)) {
                            if ((ConfigBinaryWriter.ConfigData.log == null)) {
                                throw new ConfigBinaryWriter.ConfigBinaryWriterException("ICfFunctionAction.GetDevice() failed for action {0}, function {1}", new object[] {
                                            action.Id, 
                                            function.Id});
                            }
                            else {
                                // When the device cannot be resolved in log mode, the action is
                                // dropped from actionList and its remaining fields stay unset.
                                this.configData.LogRemoveActionFromActionlist(cfAction, actionList);
                                copyResult = false;
                            }
                        }
                        else {
                            cfIrCode.DeviceId = ((int)(device.Id));
                            cfIrCode.CodeId = ((int)(function.Id));
                            // A device extender id of 0 is written as -1 and no port number is
                            // set; any other id is copied together with the device's port number.
                            if ((device.ExtenderId == 0)) {
                                cfIrCode.ExtenderId = -1;
                            }
                            else {
                                cfIrCode.ExtenderId = ((int)(device.ExtenderId));
                                cfIrCode.PortNumberId = ((int)(device.ExtenderPort.Number));
                            }
                            Zentevik.Pronto.Editor.CFInterfaces.ICfIrFunction ir = (function as Zentevik.Pronto.Editor.CFInterfaces.ICfIrFunction);
                            // The Duration type stores the duration and clears WhilePressed; the
                            // WhilePressed type sets the flag and leaves Duration untouched; any
                            // other type throws.
                            switch (ir.IrDuration.Type) {
                                case IrDurationType.Duration:
                                    cfIrCode.Duration = ((int)(ir.IrDuration.Duration));
                                    cfIrCode.WhilePressed = false;
                                    break;
                                case IrDurationType.WhilePressed:
                                    cfIrCode.WhilePressed = true;
                                    break;
                                default:
                                    throw new ConfigBinaryWriter.ConfigBinaryWriterException("Unsupported IrDuration type {0} in {1}", new object[] {
                                                ir.IrDuration, 
                                                DebugSupport.Trace.Function(this)});
                            }
                            cfIrCode.Protected = ir.ProtectedCode;
                            // An empty code string is handled like a parse failure, throwing or
                            // removing the action before any parsing is tried.
                            if ((ir.IrCode.Length == 0)) {
                                if ((ConfigBinaryWriter.ConfigData.log == null)) {
                                    throw new ConfigBinaryWriter.ConfigBinaryWriterException("Zero length IR code string", new object[] {
                                                });
                                }
                                else {
                                    this.configData.LogRemoveActionFromActionlist(cfAction, actionList);
                                    copyResult = false;
                                }
                            }
                            else {
                                BasicIrCode code = new BasicIrCode();
                                // FromString parses the stored code text, and a false result goes
                                // through the same throw-or-remove choice as an empty code.
                                if ((code.FromString(ir.IrCode) != true)) {
                                    if ((ConfigBinaryWriter.ConfigData.log == null)) {
                                        throw new ConfigBinaryWriter.ConfigBinaryWriterException("BasicIrCode.FromString() failed for code\n{0}", new object[] {
                                                    ir.IrCode});
                                    }
                                    else {
                                        this.configData.LogRemoveActionFromActionlist(cfAction, actionList);
                                        copyResult = false;
                                    }
                                }
                                else {
                                    // This check applies only when the config targets the TSU9300
                                    // and the device has no extender. On failure in log mode the
                                    // action goes through LogRemoveActionForTSU9300 and copying
                                    // continues.
                                    if (((this.configData.deviceType == ProntoType.TSU9300) 
                                                && ((device.ExtenderId == 0) 
                                                && (code.IsValidIrForTSU9300() != true)))) {
                                        if ((ConfigBinaryWriter.ConfigData.log == null)) {
                                            throw new ConfigBinaryWriter.ConfigBinaryWriterException("BasicIrCode.IsValidIrForTSU9300() failed for code\n{0}", new object[] {
                                                        ir.IrCode});
                                        }
                                        else {
                                            this.configData.LogRemoveActionForTSU9300(cfAction, actionList);
                                        }
                                    }
                                    // Protected codes skip conversion and keep their parsed form,
                                    // while every other code is converted to Ecf first; the
                                    // short-circuit means ConvertTo is not called for protected
                                    // codes.
                                    if (((cfIrCode.Protected != true) 
                                                && (code.ConvertTo(IrFormat.Ecf) != true))) {
                                        if ((ConfigBinaryWriter.ConfigData.log == null)) {
                                            throw new ConfigBinaryWriter.ConfigBinaryWriterException("BasicIrCode.ConvertTo() failed for code\n{0}", new object[] {
                                                        ir.IrCode});
                                        }
                                        else {
                                            this.configData.LogRemoveActionFromActionlist(cfAction, actionList);
                                            copyResult = false;
                                        }
                                    }
                                    // Only the first irCodeLength bytes of the code data are
                                    // copied, so a longer buffer is trimmed; for example a length
                                    // of 12 copies bytes 0 to 11 into a new 12-byte array.
                                    byte[] irCodeData = code.GetIrCodeData();
                                    int irCodeLength = code.GetIrCodeLength();
                                    cfIrCode.IRcode = new byte[irCodeLength];
                                    for (int i = 0; (i < irCodeLength); i = (i + 1)) {
                                        cfIrCode.IRcode[i] = irCodeData[i];
                                    }
                                    code.GetIrCodeType();
                                    // The record's code type is set to ECF whatever GetIrCodeType
                                    // returns.
                                    cfIrCode.IRcodeType = ConfigBinaryWriter.enumIRcodeType.IRTYPE_ECF;
                                }
                            }
                        }
                        return copyResult;
                    }
                    catch (System.Exception ex) {
                        // Every exception, including those thrown on purpose above, is rewrapped
                        // with its message and this function's name.
                        throw new ConfigBinaryWriter.ConfigBinaryWriterException("{0}\nException in {1}", new object[] {
                                    ex.Message, 
                                    DebugSupport.Trace.Function(this)});
                    }
                }
            }
        }
    }
}
