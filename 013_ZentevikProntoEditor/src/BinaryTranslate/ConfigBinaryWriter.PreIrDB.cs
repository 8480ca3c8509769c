/*
 * Builds the in-memory configuration from an editor project and reports, through a static log,
 * each item that had to be dropped or flagged along the way. ReadFromProjectDataManager creates a
 * DataModelReader over this ConfigData and the project. Its Read loads pre-converted bitmaps
 * listed in images.xml, resets ErrorCount, runs the creation steps in a fixed order, and then
 * checks the extender and ProntoScript settings. Each Log* method adds one to ErrorCount and
 * formats a message that places the dropped item by activity, page, button label or key.
 * ErrorCount is the shared tally that reaches the caller through the out parameter.
 */
namespace Zentevik.Pronto.Editor.BinaryTranslate {
    using System;
    using System.Xml;
    using System.IO;
    using System.Collections.ObjectModel;

    using Zentevik.Pronto.Editor;
    using Zentevik.Pronto.Editor.CFInterfaces;


    public partial class ConfigBinaryWriter {
        public partial class ConfigData {

            /// <summary>
            /// Adds one to ErrorCount on every call, then picks a message in two steps: first by
            /// the exact runtime type of the action, then by where the action list sits. A non-null
            /// ParentKeyDescriptor means a key action list. Otherwise, ParentPageName and
            /// ParentButtonLabel both null means an activity macro, and anything else means a
            /// button action list. Types are matched by GetType equality, so a subclass of a listed
            /// type gets no message, but the count still rises.
            /// </summary>
            public void LogRemoveActionFromActionlist(ConfigBinaryWriter.ConfigData.Action action, ConfigBinaryWriter.ConfigData.ActionList actionList) {
                ErrorCount++;
                // A null action still reports its location, without naming what kind of action was
                // lost.
                if (action == null) {
                    if (actionList.ParentKeyDescriptor == null) {
                        if (actionList.ParentPageName == null && actionList.ParentButtonLabel == null) {
                            ShowError("Action removed from activity macro (activity = '{0}')", new object[] { actionList.ParentActivityName });
                        } else {
                            ShowError("Action removed from button action list (activity = '{0}', page = '{1}', button label = '{2}')", new object[] { actionList.ParentActivityName, actionList.ParentPageName, actionList.ParentButtonLabel });
                        }
                    } else {
                        // Key action lists quote ParentKeyDescriptor in place of page and button
                        // label.
                        ShowError("Action removed from key action list (activity = '{0}', key = '{1}')", new object[] { actionList.ParentActivityName, actionList.ParentKeyDescriptor });
                    }
                } else if (action.GetType() == typeof(ConfigIRcode)) {
                    ConfigIRcode irAction = action as ConfigIRcode;
                    // label stays null when NameId is negative, which selects the variants without
                    // a quoted name. A non-negative NameId is used directly as an index into
                    // labels, so it must be in range.
                    string label = null;
                    if (irAction.NameId >= 0)
                        label = this.labels[irAction.NameId].Label;
                    if (actionList.ParentKeyDescriptor == null) {
                        if (label == null) {
                            if (actionList.ParentPageName == null && actionList.ParentButtonLabel == null) {
                                ShowError("IR code removed from activity macro (activity = '{0}')", new object[] { actionList.ParentActivityName });
                            } else {
                                ShowError("IR code removed from button action list (activity = '{0}', page = '{1}', button label = '{2}')", new object[] { actionList.ParentActivityName, actionList.ParentPageName, actionList.ParentButtonLabel });
                            }
                        } else {
                            if (actionList.ParentPageName == null && actionList.ParentButtonLabel == null) {
                                ShowError("IR code '{1}' removed from activity macro (activity = '{0}')", new object[] { actionList.ParentActivityName, label });
                            } else {
                                // Placeholders follow the order of the argument array, so {3} is
                                // the label that comes after activity, page and button label.
                                ShowError("IR code '{3}' removed from button action list (activity = '{0}', page = '{1}', button label = '{2}')", new object[] { actionList.ParentActivityName, actionList.ParentPageName, actionList.ParentButtonLabel, label });
                            }
                        }
                    } else {
                        if (label == null) {
                            ShowError("IR code removed from key action list (activity = '{0}', key = '{1}')", new object[] { actionList.ParentActivityName, actionList.ParentKeyDescriptor });
                        } else {
                            ShowError("IR code '{2}' removed from key action list (activity = '{0}', key = '{1}')",
                                new object[] { actionList.ParentActivityName, actionList.ParentKeyDescriptor, label });
                        }
                    }
                } else if (action.GetType() == typeof(ConfigSerialAction)) {
                    if (actionList.ParentKeyDescriptor == null) {
                        if (actionList.ParentPageName == null && actionList.ParentButtonLabel == null) {
                            ShowError("Serial command removed from activity macro (activity = '{0}')", new object[] { actionList.ParentActivityName });
                        } else {
                            ShowError("Serial command removed from button action list (activity = '{0}', page = '{1}', button label = '{2}')",
                                new object[] { actionList.ParentActivityName, actionList.ParentPageName, actionList.ParentButtonLabel });
                        }
                    } else {
                        ShowError("Serial command removed from key action list (activity = '{0}', key = '{1}')", new object[] { actionList.ParentActivityName, actionList.ParentKeyDescriptor });
                    }
                } else if (action.GetType() == typeof(ConfigJump)) {
                    if (actionList.ParentKeyDescriptor == null) {
                        if (actionList.ParentPageName == null && actionList.ParentButtonLabel == null) {
                            ShowError("Jump removed from activity macro (activity = '{0}')", new object[] { actionList.ParentActivityName });
                        } else {
                            ShowError("Jump removed from button action list (activity = '{0}', page = '{1}', button label = '{2}')",
                                new object[] { actionList.ParentActivityName, actionList.ParentPageName, actionList.ParentButtonLabel });
                        }
                    } else {
                        ShowError("Jump removed from key action list (activity = '{0}', key = '{1}')", new object[] { actionList.ParentActivityName, actionList.ParentKeyDescriptor });
                    }
                } else if (action.GetType() == typeof(ConfigActivityJump)) {
                    if (actionList.ParentKeyDescriptor == null) {
                        if (actionList.ParentPageName == null && actionList.ParentButtonLabel == null) {
                            ShowError("Activity jump removed from activity macro (activity = '{0}')", new object[] { actionList.ParentActivityName });
                        } else {
                            ShowError("Activity jump removed from button action list (activity = '{0}', page = '{1}', button label = '{2}')",
                                new object[] { actionList.ParentActivityName, actionList.ParentPageName, actionList.ParentButtonLabel });
                        }
                    } else {
                        ShowError("Activity jump removed from key action list (activity = '{0}', key = '{1}')", new object[] { actionList.ParentActivityName, actionList.ParentKeyDescriptor });
                    }
                } else if (action.GetType() == typeof(ConfigSoundAction)) {
                    // Sound messages quote Filename in every placement.
                    ConfigSoundAction soundAction = action as ConfigSoundAction;
                    if (actionList.ParentKeyDescriptor == null) {
                        if (actionList.ParentPageName == null && actionList.ParentButtonLabel == null) {
                            ShowError("Sound '{1}' removed from activity macro (activity = '{0}')",
                                new object[] { actionList.ParentActivityName, soundAction.Filename });
                        } else {
                            ShowError("Sound '{3}' removed from button action list (activity = '{0}', page = '{1}', button label = '{2}')",
                                new object[] { actionList.ParentActivityName, actionList.ParentPageName, actionList.ParentButtonLabel, soundAction.Filename });
                        }
                    } else {
                        ShowError("Sound '{2}' removed from key action list (activity = '{0}', key = '{1}')", 
                            new object[] { actionList.ParentActivityName, actionList.ParentKeyDescriptor, soundAction.Filename });
                    }
                } else if (action.GetType() == typeof(ConfigRelayAction)) {
                    if (actionList.ParentKeyDescriptor == null) {
                        if (actionList.ParentPageName == null && actionList.ParentButtonLabel == null) {
                            ShowError("Relay action removed from activity macro (activity = '{0}')", new object[] { actionList.ParentActivityName });
                        } else {
                            ShowError("Relay action removed from button action list (activity = '{0}', page = '{1}', button label = '{2}')",
                                        new object[] { actionList.ParentActivityName, actionList.ParentPageName, actionList.ParentButtonLabel });
                        }
                    } else {
                        ShowError("Relay action removed from key action list (activity = '{0}', key = '{1}')", new object[] { actionList.ParentActivityName, actionList.ParentKeyDescriptor });
                    }
                } else if (action.GetType() == typeof(ConfigPowerSenseAction)) {
                    // Here the message also depends on whether Name is non-empty. With a name,
                    // placement is chosen as for the other types. With a null or empty Name and no
                    // key descriptor, the button action list text is shown whatever ParentPageName
                    // and ParentButtonLabel hold.
                    ConfigPowerSenseAction psenseAction = action as ConfigPowerSenseAction;
                    if (actionList.ParentKeyDescriptor == null) {
                        if (psenseAction.Name != null && psenseAction.Name.Length > 0) {
                            if (actionList.ParentPageName == null && actionList.ParentButtonLabel == null) {
                                ShowError("Power sense action removed from activity macro (activity = '{0}')", new object[] { actionList.ParentActivityName });
                            } else {
                                ShowError("Power sense action with invalid extender removed from button action list (activity = '{0}', page = '{1}', button label = '{2}', function = '{3}')", new object[] { actionList.ParentActivityName, actionList.ParentPageName, actionList.ParentButtonLabel, psenseAction.Name });
                            }
                        } else {
                            ShowError("Power sense action with invalid extender removed from button action list (activity = '{0}', page = '{1}', button label = '{2}')", new object[] { actionList.ParentActivityName, actionList.ParentPageName, actionList.ParentButtonLabel });
                        }
                    } else {
                        if (psenseAction.Name != null && psenseAction.Name.Length > 0) {
                            ShowError("Power sense action with invalid extender from key action list (activity = '{0}', key = '{1}', function = '{2}')", new object[] { actionList.ParentActivityName, actionList.ParentKeyDescriptor, psenseAction.Name });
                        } else {
                            ShowError("Power sense action with invalid extender from key action list (activity = '{0}', key = '{1}')", new object[] { actionList.ParentActivityName, actionList.ParentKeyDescriptor });
                        }
                    }
                } else if (action.GetType() == typeof(KeyAliasAction)) {
                    if (actionList.ParentKeyDescriptor == null) {
                        if (actionList.ParentPageName == null && actionList.ParentButtonLabel == null) {
                            ShowError("KeyAlias removed from activity macro (activity = '{0}')", new object[] { actionList.ParentActivityName });
                        } else {
                            ShowError("KeyAlias removed from button action list (activity = '{0}', page = '{1}', button label = '{2}')", new object[] { actionList.ParentActivityName, actionList.ParentPageName, actionList.ParentButtonLabel });
                        }
                    } else {
                        ShowError("KeyAlias removed from key action list (activity = '{0}', key = '{1}')", new object[] { actionList.ParentActivityName, actionList.ParentKeyDescriptor });
                    }
                }
            }

            /// <summary>
            /// Adds one to ErrorCount. A null or empty name selects the generic text, so the
            /// message never shows empty quotes.
            /// </summary>
            public void LogRemoveBitmap(string bitmapName) {
                ErrorCount++;
                if (string.IsNullOrEmpty(bitmapName)) 
                    ShowError("Issue found with a bitmap. Removed bitmap from configuration.");
                else
                    ShowError("Issue found with bitmap: '{0}'. Removed bitmap from configuration.", new object[] { bitmapName });
            }

            /// <summary>
            /// Counts the action as an error whatever its type, but only an exact ConfigIRcode
            /// produces a message. Its label lookup and placement rules match
            /// LogRemoveActionFromActionlist. action must be non-null, since GetType is called on
            /// it without a check.
            /// </summary>
            public void LogRemoveActionForTSU9300(ConfigBinaryWriter.ConfigData.Action action, ConfigBinaryWriter.ConfigData.ActionList actionList) {
                ErrorCount++;
                if (action.GetType() == typeof(ConfigIRcode)) {
                    ConfigIRcode irAction = action as ConfigIRcode;
                    string label = null;
                    if (irAction.NameId >= 0)
                        label = this.labels[irAction.NameId].Label;
                    if (actionList.ParentKeyDescriptor == null) {
                        if (label == null) {
                            if (actionList.ParentPageName == null && actionList.ParentButtonLabel == null) {
                                ShowError("Incompatible IR code in the activity macro (activity = '{0}'). This IR code is outside the frequency range of this control panel.", new object[] { actionList.ParentActivityName });
                            } else {
                                ShowError("Incompatible IR code in the button action list (activity = '{0}', page = '{1}', button label = '{2}'). This IR code is outside the frequency range of this control panel.", new object[] { actionList.ParentActivityName, actionList.ParentPageName, actionList.ParentButtonLabel });
                            }
                        } else {
                            if (actionList.ParentPageName == null && actionList.ParentButtonLabel == null) {
                                ShowError("Incompatible IR code '{1}' in the activity macro (activity = '{0}'). This IR code is outside the frequency range of this control panel.", new object[] { actionList.ParentActivityName, label });
                            } else {
                                ShowError("Incompatible IR code '{3}' in the button action list (activity = '{0}', page = '{1}', button label = '{2}'). This IR code is outside the frequency range of this control panel.", new object[] { actionList.ParentActivityName, actionList.ParentPageName, actionList.ParentButtonLabel, label });
                            }
                        }
                    } else {
                        if (label == null) {
                            ShowError("Incompatible IR code in the key action list (activity = '{0}', key = '{1}'). This IR code is outside the frequency range of this control panel.", new object[] { actionList.ParentActivityName, actionList.ParentKeyDescriptor });
                        } else {
                            ShowError("Incompatible IR code '{2}' in the key action list (activity = '{0}', key = '{1}'). This IR code is outside the frequency range of this control panel.",
                                new object[] { actionList.ParentActivityName, actionList.ParentKeyDescriptor, label });
                        }
                    }
                }
            }

            /// <summary>
            /// These static helpers do nothing when log is null. Messages are then dropped, but the
            /// ErrorCount increments done by callers still happen.
            /// </summary>
            public static void ShowError(string msg) {
                if (log != null)
                    log.ShowError(msg);
            }

            public static void ShowInfo(string msg) {
                if (log != null)
                    log.ShowInfo(msg);
            }

            /// <summary>
            /// Formats with string.Format only when log is set, so braces in format must match the
            /// supplied arguments. Text that may contain literal braces should go through the
            /// single-argument overload.
            /// </summary>
            public static void ShowError(string format, params object[] list) {
                if (log != null)
                    log.ShowError(string.Format(format, list));
            }

            public static void ShowInfo(string format, params object[] list) {
                if (log != null)
                    log.ShowInfo(string.Format(format, list));
            }

            /// <summary>
            /// Runs one DataModelReader pass over this ConfigData and hands back ErrorCount as it
            /// stands afterwards. Any failure is written to the common log and rethrown as
            /// ConfigBinaryWriterException, carrying the original message and a trace of the
            /// current function. errorCount is therefore only meaningful on normal return.
            /// </summary>
            public void ReadFromProjectDataManager(Project project, out int errorCount) {
                try {
                    // The reader writes straight into this instance's collections and ErrorCount;
                    // Read returns nothing.
                    DataModelReader dataModelReader = new DataModelReader(this, project);
                    dataModelReader.Read();
                    // Read last, so the value includes counts added by every step, including the
                    // checks at the end of Read.
                    errorCount = this.ErrorCount;
                } catch (Exception ex) {
                    Zentevik.Pronto.Common.Log.Exception(ex);
                    throw new ConfigBinaryWriterException("{0}\nException in {1}", 
                    new object[]{ex.Message, DebugSupport.Trace.Function(this)});
                }
            }

            private partial class DataModelReader {
                #region fields
// -----------------------------
                private Project project;
                private DataManager dataManager;
                /// <summary>
                /// configData is the object being filled. project supplies paths and device specs,
                /// and dataManager supplies the activities.
                /// </summary>
                private ConfigData configData;
                private string currentActivityName = null;
                private string currentPageName = null;
                public bool hasBasicExtenders;
                public bool hasAdvancedExtenders;
// -----------------------------
                #endregion

                #region constructors
// -----------------------------
                public DataModelReader(ConfigData configData, Project project) {
                    this.configData = configData;
                    this.project = project;
                    // Taken from the project once; every later step reads activities through this
                    // reference.
                    this.dataManager = project.DataManager;
                }
// -----------------------------
                #endregion

                #region ctor work
// -----------------------------
                internal void Read() {
                    try {
                        // Bitmaps are optional. Without images.xml in TempImageConvPath this whole
                        // block is skipped and no bitmaps are added.
                        if (File.Exists(Path.Combine(project.TempImageConvPath, "images.xml"))) {
                            XmlDocument configDoc = new XmlDocument();
                            configDoc.Load(Path.Combine(project.TempImageConvPath, "images.xml"));
                            foreach (XmlNode configNode in configDoc.GetElementsByTagName("image")) {
                                // These field reads sit outside the per-image try. A missing
                                // element or a non-numeric value therefore reaches the outer catch
                                // and ends the whole Read, rather than skipping only that image.
                                int id = Convert.ToInt32(configNode.Attributes["id"].InnerText);
                                string filename = configNode.SelectSingleNode("filename").InnerText;
                                int hash = Convert.ToInt32(configNode.SelectSingleNode("hash").InnerText);
                                // The XPath names must match the element names in images.xml
                                // exactly, including the spelling of transparancy.
                                bool transparant = Convert.ToBoolean(configNode.SelectSingleNode("transparancy/mask").InnerText);
                                int transparentColor = Convert.ToInt32(configNode.SelectSingleNode("transparancy/color").InnerText);
                                int width = Convert.ToInt32(configNode.SelectSingleNode("size/width").InnerText);
                                int height = Convert.ToInt32(configNode.SelectSingleNode("size/height").InnerText);
                                // Everything from building the ConfigBitmap to registering it is
                                // guarded per image. A missing id.png or a failing Add is logged,
                                // that image is left out, and the loop moves on.
                                try {
                                    ConfigBitmap bitmap = new ConfigBitmap(configData);
                                    bitmap.XmlID = id;
                                    bitmap.DataFilename = filename;
                                    bitmap.ResizeWidth = width;
                                    bitmap.ResizeHeight = height;
                                    bitmap.TransparencyColor = transparentColor;
                                    bitmap.AlphaBlendedTransparency = transparant;
                                    bitmap.HashCodeBeforeResize = hash;
                                    // Pixel data comes from a file named after the id: id 12 reads
                                    // 12.png from the same folder as images.xml.
                                    using(FileStream file = new FileStream(Path.Combine(project.TempImageConvPath, id + ".png"), FileMode.Open)) {
                                        
                                        // Reads the whole file into a buffer of exactly
                                        // file.Length bytes, at most 100 bytes per Read call, and
                                        // count is cut to what remains after each call. For a
                                        // 250-byte file the reads return 100, 100 and 50; count
                                        // then becomes 0, the next Read returns 0 and the loop
                                        // ends. An empty file starts with count 0 and yields an
                                        // empty array.
                                        int readPos = 0;
                                        int readCount = 100;

                                        int count = readCount;
                                        if (count > file.Length)
                                            count = (int)file.Length;

                                        byte[] data = new byte[file.Length];

                                        int length;
                                        while ((length = file.Read(data, readPos, count)) > 0) {
                                            readPos += length;

                                            if (count > file.Length - file.Position)
                                                count = (int)(file.Length - file.Position);
                                        }

                                        bitmap.Data = data;
                                    }

                                    this.configData.bitmaps.Add(id, bitmap);
                                    this.configData.bitmapsInitialized.Add(id, true);
                                }
                                catch (Exception ex) {
                                    Zentevik.Pronto.Common.Log.Exception(ex);
                                }

                            }

                        }

                        // zacit generovat seznamy extenderu
                        configData.ErrorCount = 0;
                        // ErrorCount is cleared just before the creation steps, so the returned
                        // count covers only problems found from here on. Bitmap load failures
                        // above are logged but never counted.
                        CreateExtenders();
                        // zacit generovat seznamy zarizeni
                        CreateDevices();
                        // vytvorit root section
                        FillRoot();

                        // The extender and ProntoScript checks below read extender InUse flags,
                        // configRoot settings and prontoScriptPresent. They run only after every
                        // creation step and CheckActions have finished.
                        CreateScriptLibraries();
                        CreateActivityModules();
                        CheckActions();
                        // At most one of the two alerts can appear, because each branch breaks out
                        // of the loop right after reporting. The first in-use extender that
                        // matches either condition decides the message, and ErrorCount rises by
                        // one.
                        bool showAlert1 = false;
                        bool showAlert2 = false;
                        foreach (ConfigExtender extender in configData.extenders.Values) {
                            if (extender.InUse) {
                                // An advanced extender alerts only when WiFiModes is 0 and
                                // WiFiTimeOut is non-zero. A basic extender alerts when WiFiModes
                                // is 0 and its IPaddress is non-empty. Extenders that are not
                                // InUse are ignored.
                                if (extender.ExtenderType == enumExtenderType.EXTENDER_TYPE_ADVANCED && configData.configRoot.CFsettings.WiFiModes == 0 && configData.configRoot.CFsettings.WiFiTimeOut != 0 && !showAlert1) {
                                    ConfigData.ShowError("Your project contains one or more serial extenders.\nTo communicate with these extenders your panel should be in network mode.\nCurrently it is in stand-alone mode. \nPlease correct in 'System Activity Properties Wireless', or change extender type(s).\n");
                                    configData.ErrorCount++;
                                    showAlert1 = true;
                                    break;
                                } else if (extender.ExtenderType == enumExtenderType.EXTENDER_TYPE_BASIC && configData.configRoot.CFsettings.WiFiModes == 0 && extender.IPaddress != null && extender.IPaddress != "") {
                                    ConfigData.ShowError("Your project contains one or more wireless extenders with fixed IP-addresses.\nTo communicate with these extenders your panel should be in network mode.\nCurrently it is in stand-alone mode. \nPlease correct in 'System Activity Properties Wireless', or change extender configuration(s).\n");
                                    configData.ErrorCount++;
                                    showAlert2 = true;
                                    break;
                                }
                                if (showAlert1 && showAlert2) {
                                    break;
                                }
                            }
                        }

                        /*ProntoScript*/
                        if (!project.DeviceSpecs.SupportsProntoScript && configData.prontoScriptPresent) {
                            configData.ErrorCount++;
                            ConfigData.ShowError(Program.RM.GetString("ProntoScriptWarning"));
                        }

                    }
                    catch (Exception ex) {
                        // Exceptions from any step land here, including the XML field parsing and
                        // the library warning thrown when no log is set. They are logged and
                        // wrapped, and ReadFromProjectDataManager then wraps them a second time.
                        Zentevik.Pronto.Common.Log.Exception(ex);
                        throw new ConfigBinaryWriterException("{0}\nException in {1}",
                        new object[] { ex.Message, DebugSupport.Trace.Function(this) });
                    }
                }

                /// <summary>
                /// Works in two passes: first every include of every activity is checked and
                /// existing files are registered, then the collected warnings are reported. A
                /// missing file is left out of the binary. An existing but invalid one is still
                /// registered by its full path, with a warning. Each warning adds one to
                /// ErrorCount.
                /// </summary>
                private void CreateScriptLibraries() {
                    Collection<string> scriptLibraryWarnings = new Collection<string>();

                    // Includes are processed per activity, so a library included by several
                    // activities is checked once for each and can produce the same warning more
                    // than once.
                    foreach (ICfActivity activity in dataManager.GetActivities()) {
                        foreach (ICfInclude include in activity.GetIncludes()) {
                            if (!include.FileInfo.Exists)
                                scriptLibraryWarnings.Add("Library '" + include.Filename + "' was removed from the binary file because it could not be found on your PC.");
                            else {
                                if (!include.Valid)
                                    scriptLibraryWarnings.Add("Library '" + include.Filename + "' was added to the binary file but is marked as invalid.");
                                configData.GetScriptLibrary(include.FileInfo.FullName);
                            }
                        }
                    }

                    foreach (string scriptLibraryWarning in scriptLibraryWarnings) {
                        this.configData.ErrorCount++;
                        // With no log, the first warning is counted and then thrown as
                        // ConfigBinaryWriterException. Any warnings after it are never counted or
                        // shown.
                        if (log == null) {
                            // for Unit Tests
                            throw new ConfigBinaryWriterException(scriptLibraryWarning, 
                                new object[] { DebugSupport.Trace.Function(this) });
                        }

                        // A single argument binds to the non-format ShowError overload, so braces
                        // in a library file name are printed as they are.
                        ShowError(scriptLibraryWarning);
                    }
                }
// -----------------------------
                #endregion

                #region Firm, Aux, Soft keys
                private void CreateModuleFirmKeys(ConfigBinaryWriter.ConfigData.Module module, ICfActivity activity) {
                    // Attaches a button for each firm key to every page in the module's chain,
                    // starting at FirstPageId and following NextPageId until it is negative. Keys
                    // of other types, a SystemActivity (matched by exact type) and a module with a
                    // negative FirstPageId are skipped. Any exception is logged and rethrown,
                    // wrapped in ConfigBinaryWriterException.
                    try {
                        Collection<ICfKey> keys;
                        activity.GetKeys(out keys);

                        foreach (ICfKey key in keys) {
                            if (key.Type == Zentevik.Pronto.Editor.KeyType.FirmKey) {
                                if (activity.GetType() != typeof(SystemActivity)) {
                                    ICfFirmKey firmKey = key as ICfFirmKey;

                                    Page pageFirstPage = null;
                                    int i = module.FirstPageId;
                                    if (i >= 0) {
                                        pageFirstPage = this.configData.GetPage(i);

                                        bool newFirmKey;
                                        // The lookup by key.Id may report the item as new. In that
                                        // case a second item is fetched under a fresh id from
                                        // GetNewItemId, and that item becomes the button,
                                        // replacing the first result. The hard cast on that path
                                        // throws if the fresh item is not a RealButton.
                                        Item item = this.configData.GetItem((int)key.Id, (int)S_CFOBJECTTYPE.TYPE_BUTTON, true, out newFirmKey);
                                        ConfigData.RealButton firm = item as RealButton;

                                        if (newFirmKey) { //next time it's not new
                                            int id = this.configData.GetNewItemId();
                                            firm = (ConfigData.RealButton)this.configData.GetItem(id, (int)S_CFOBJECTTYPE.TYPE_BUTTON, true, out newFirmKey);
                                        }


                                        // firm is null when the item found under key.Id is not a
                                        // RealButton, and then nothing is attached for this key.
                                        if (firm != null) {
                                            CopyVisualItemAttributes(firmKey, firm);
                                            firm.ProntoScriptId = FindOrCreateScriptObject(firmKey.ProntoScript);
                                            firm.ProntoScriptNameId = this.configData.FindOrCreateLabel(firmKey.ProntoScriptName);
                                            firm.IsProntoScriptActive = firmKey.IsProntoScriptActive;
                                            // Any key with a script marks the configuration as
                                            // containing ProntoScript, which Read later checks
                                            // against the device specs.
                                            if (firm.ProntoScriptId > -1) {
                                                this.configData.prontoScriptPresent = true;
                                            }
                                            // GID is the numeric KeyId cast to enumDataGID, so the
                                            // two enums must keep matching values. Firm5 is the
                                            // one key mapped explicitly.
                                            firm.GID = (enumDataGID)firmKey.KeyId;
                                            if (firmKey.KeyId == KeyId.Firm5) // hack: firm5 is special
                                                firm.GID = enumDataGID.GID_FIRMKEY5;

                                            // set item parent page
                                            if (!activity.IsOverlayPage(i))
                                                pageFirstPage.AddItem(firm);
                                            // Example: for a chain 3 → 7 → -1 where page 7 is an
                                            // overlay, the button is added to page 3 only. The
                                            // loop still visits page 7 and stops at -1.
                                            Page childPage = pageFirstPage;
                                            while ((i = childPage.NextPageId) >= 0) {
                                                childPage = this.configData.GetPage(i);
                                                if (!activity.IsOverlayPage(i))
                                                    childPage.AddItem(firm);
                                            }

                                            // set firm key
                                            foreach (HardKey hardKey in module.Keys) {
                                                if (hardKey.GetType() == typeof(ConfigData.FirmKey) && hardKey.KeyID == (int)key.KeyId) {
                                                    ((ConfigData.FirmKey)hardKey).FirmKeyButton = firm;
                                                    pageFirstPage.FirmKeys.Add(hardKey);
                                                    // The loop above left i negative, so the chain walk
                                                    // restarts from the first page.
                                                    childPage = pageFirstPage;
                                                    while ((i = childPage.NextPageId) >= 0) {
                                                        childPage = this.configData.GetPage(i);
                                                        childPage.FirmKeys.Add(hardKey);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex) {
                        // Logged before wrapping, so the original stack trace is kept in the
                        // common log while callers see only the message and function trace.
                        Zentevik.Pronto.Common.Log.Exception(ex);
                        throw new ConfigBinaryWriterException("{0}\nException in {1}",
                            new object[] { ex.Message, DebugSupport.Trace.Function(this) });
                    }
                }

                #endregion
            }
        }
    }
}
