/*
 * Translates the editor's activity data model into the binary configuration's module, page, action
 * and script objects. CreateActivityModules walks every activity in the order the data manager
 * returns it. For each one it fills a module, creates empty pages, builds hard keys and firm keys,
 * then fills the pages and finds the module's overlay page. The action helpers copy jump, serial,
 * relay and power-sense data into configuration actions and report whether the action should stay
 * in its list. All of them share the configData tables, the optional log, and the convention that
 * failures are rethrown as ConfigBinaryWriterException with the trace of the failing function
 * appended.
 */
using System;
using System.Xml;
using System.Xml.XPath;

using System.Collections.ObjectModel;
using System.Security.Cryptography;

using ICSharpCode.SharpZipLib.Zip;
using System.Runtime.Serialization.Formatters.Binary;

using Zentevik.Pronto.Editor.CFInterfaces;
using Zentevik.Pronto.Common;

// Datamodel -> ConfigData translator
namespace Zentevik.Pronto.Editor.BinaryTranslate
{
	public partial class ConfigBinaryWriter
	{
		public partial class ConfigData
		{
			// Datamodel -> ConfigData translator
			private partial class DataModelReader
			{

				#region MODULE
				// Create module
				private void CreateActivityModules()
				{
				    // Any exception in the loop, including those thrown by the helpers, is
				    // rewrapped here, so the message gains one more "Exception in" line for each
				    // nested level.
				    try
				    {
					    // Get activities
					    Collection<ICfActivity>         activities;
				        // The activity order decides the order of the module link list built
				        // below, and the order in which the system module's script includes become
				        // available.
				        dataManager.GetActivities( out activities );

					    // Create modules
					    Module lastModule       = null;			// used to link modules into a list
					    // Only non-system, non-home modules are chained through lastModule; it
					    // stays null until the first such module is stored as CFdeviceModule.
					    int activityCounter     = 0;			    // only used for progress indication
					    int totalActivities     = activities.Count;	// only used for progress indication

					    // On each pass, currentActivityName is updated first so error reporting
					    // elsewhere can name the activity being processed.
					    foreach( ICfActivity activity in activities )
					    {
						    // Keep track
						    currentActivityName = activity.Name;
                
						    // Get module from list (possibly generate a new one)
						    Module module = null;
						    bool generate = true;
						    bool alreadyInitialized;
						    // With generate set, GetModule creates the module when the id is
						    // unknown; alreadyInitialized comes back true only when the id was
						    // filled before.
						    module = configData.GetModule((int)activity.Id, generate, out alreadyInitialized);
						    if( alreadyInitialized )
						    {
							    // Two activities sharing one id would otherwise overwrite each
							    // other's module, so the whole translation stops here.
							    throw new ConfigBinaryWriterException("Module {0} is initialized again", activity.Id);
						    }

						    // Write activity type specific sections
                            module.activityType = ActivityType.ACTIVITY_TYPE_NORMAL;
						    // The module type was preset to normal, so the system and home cases
						    // keep it. Every case except the default either sets extra fields or
						    // checks the exact runtime class.
						    switch( activity.Type )
						    {
						    // The check compares exact types, so a class derived from
						    // SystemActivity would also be rejected.
						    case Zentevik.Pronto.Editor.ActivityType.System:
                                    // System activity
                                    if (activity.GetType() != typeof(SystemActivity))
                                    {
                                        throw new ConfigBinaryWriterException("system activity expected");
                                    }
                                    configData.configRoot.CFsystemModule = module;
							    break;
						
						    // Like the system case, the home module is stored directly on the
						    // configuration root and is not added to the device module chain.
						    case Zentevik.Pronto.Editor.ActivityType.Home:
                                    // Home activity
                                    if (activity.GetType() != typeof(HomeActivity))
                                    {
                                        throw new ConfigBinaryWriterException("home activity expected");
                                    }
                                    configData.configRoot.CFhomeModule = module;
							    break;
						    // The macro case only changes the activity type; labels, script, pages
						    // and keys are added by the shared code after the switch.
						    case Zentevik.Pronto.Editor.ActivityType.Macro:
                                    // Macro activity
                                    if (activity.GetType() != typeof(MacroActivity))
                                    {
                                        throw new ConfigBinaryWriterException("macro activity expected");
                                    }
                                    module.activityType = ActivityType.ACTIVITY_TYPE_MACRO;
							    break;
						    // A normal activity keeps the preset type; this case exists so it does
						    // not reach the throwing default.
						    case Zentevik.Pronto.Editor.ActivityType.Normal:
							    module.activityType = ActivityType.ACTIVITY_TYPE_NORMAL;
							    break;
						    // The lighting case turns the module into a lighting resource bound to
						    // an extender port and gives it parallel scene name and scene number
						    // lists.
						    case Zentevik.Pronto.Editor.ActivityType.LutronLighting:
                                {
                                    LutronLightingActivity lutronActivity = activity as LutronLightingActivity;

                                    module.CFtype = (int)S_CFOBJECTTYPE.RESOURCE_TYPE_LIGHTING_LUTRON;
                                    module.activityType = ActivityType.ACTIVITY_TYPE_LUTRON;
                                    module.ExtenderId = (int)lutronActivity.ExtenderId;
                                    
                                    // Check on extender ID, see SP63574
                                    bool generateExtender = true;
                                    bool alreadyInitializedExtender;
                                    // GetExtender is called with generate set, so a missing
                                    // extender is created here; alreadyInitializedExtender false
                                    // therefore means it did not exist before this call.
                                    configData.GetExtender(module.ExtenderId, generateExtender, out alreadyInitializedExtender);
                                    // The failure path removes the module and the extender that
                                    // was just generated. It counts an error and continues with
                                    // the next activity, skipping labels, pages, keys, linking and
                                    // the progress update for this one.
                                    if (!alreadyInitializedExtender)
                                    {
                                        // Log this problem
                                        if (log == null)
                                        {
                                            // With no log attached there is no way to report and
                                            // drop the activity, so a missing extender is fatal.
                                            throw new ConfigBinaryWriterException("Extender specified for lighting control activity does not exist in {0}", DebugSupport.Trace.Function(this));
                                        }
                                        else
                                        {
                                            // The message prefers the activity name, then its
                                            // script name, and falls back to generic text when
                                            // both are null or empty.
                                            string activityIdentifier = null;
                                            if ((activity.Name != null) && (activity.Name.Length > 0))
                                            {
                                                activityIdentifier = activity.Name;
                                            }
                                            else if ((activity.ProntoScriptName != null) && (activity.ProntoScriptName.Length > 0))
                                            {
                                                activityIdentifier = activity.ProntoScriptName;
                                            }
                                            if (activityIdentifier != null)
                                            {
                                                ConfigData.ShowError("No extender specified for Lutron activity '{0}'.", activityIdentifier);
                                                ConfigData.ShowError("Activity '{0}' has been removed from binary file.", activityIdentifier);
                                            }
                                            else
                                            {
                                                ConfigData.ShowError("No extender specified for Lutron activity.");
                                                ConfigData.ShowError("Activity has been removed from binary file.");
                                            }
                                        }

                                        // Remove module and extender
                                        configData.RemoveModule((int)activity.Id);
                                        configData.RemoveExtender((int)lutronActivity.ExtenderId);

                                        // Count it as an error
                                        this.configData.ErrorCount++;
                                        continue;
                                    }


                                    // Fill Lutron specific stuff (SP 35006)
                                    module.PortNumberId = (int)lutronActivity.ExtenderPort.Number;
                                    // The brand name is a fixed string literal written into the
                                    // module; it is not taken from the activity.
                                    module.LightingBrandName = "LUTRON";

                                    // Get lutron scenes an create extended name string lists
                                    Collection<LutronLightingActivityScene> lutronScenes = lutronActivity.GetScenes();
                                    // Each scene adds one entry to SceneNameList and one to
                                    // SceneNumberList, keeping the two lists index-aligned. Ids up
                                    // to 10 are kept as is and larger ids are shifted by 5, for
                                    // example 10 stays 10 and 11 becomes 16.
                                    foreach (LutronLightingActivityScene scene in lutronScenes)
                                    {
                                        // Create new name string
                                        CFstring nameString = new CFstring(this.configData);
                                        nameString.CFtype = (int)S_CFOBJECTTYPE.RESOURCE_TYPE_STRING;
                                        nameString.SetLabel(scene.Name);
                                        module.SceneNameList.Add(nameString);
                                    
                                        // Add scene id
                                        module.SceneNumberList.Add(scene.Id <= 10 ? scene.Id : scene.Id + 5);
                                    }
                                }
							    break;
                            case Zentevik.Pronto.Editor.ActivityType.EscientServer:
                                {
                                    EscientServerActivity escientActivity = (activity as EscientServerActivity);

                                    // All three media server cases share the same resource type.
                                    // They differ in activity type and in the string written to
                                    // EscientBrandName.
                                    module.CFtype = (int)S_CFOBJECTTYPE.RESOURCE_TYPE_MEDIA_SERVER;
                                    module.activityType = ActivityType.ACTIVITY_TYPE_ESCIENT;
                                    module.EscientBrandName = "ESCIENT";
                                
                                   // Any media type other than music or movies aborts the
                                   // translation through the outer catch.
                                   if( escientActivity.MediaType == EscientServerActivity.MediaServerType.Music )
                                   {
                                       module.MediaContentType = Module.CF_MediaContentTypes.MEDIA_CONTENTTYPE_MUSIC;
                                   }
                                   else if( escientActivity.MediaType == EscientServerActivity.MediaServerType.Movies )
                                   {
                                       module.MediaContentType = Module.CF_MediaContentTypes.MEDIA_CONTENTTYPE_MOVIES;
                                   }
                                   else
                                   {
                                       throw new ConfigBinaryWriterException("Unsupported MediaType {0}", escientActivity.MediaType);
                                   }

                                    // Prefer hostname above ip address (as before)
                                    NetworkAddress address = escientActivity.NetworkAddress;
                                   // An invalid address leaves both server name and IP address
                                   // unset. When valid, a non-empty host name wins and the IP
                                   // address is used only if the host name is null or empty.
                                   if( address.Valid )
                                   {
                                       if( (address.HostName != null)  &&  (address.HostName.Length > 0) )
                                       {
                                           module.EscientServerName = escientActivity.NetworkAddress.HostName;
                                       }
                                       else if( (address.IpAddress != null)  &&  (address.IpAddress.Length > 0) )
                                       {
                                           module.EscientIPaddress = escientActivity.NetworkAddress.IpAddress;
                                       }
                                   }
                                }
							    break;
                            case Zentevik.Pronto.Editor.ActivityType.IMergeServer:
                                {
                                    IMergeServerActivity imergeActivity = (activity as IMergeServerActivity);

                                    module.CFtype = (int)S_CFOBJECTTYPE.RESOURCE_TYPE_MEDIA_SERVER;
                                    module.activityType = ActivityType.ACTIVITY_TYPE_IMERGE;
                                    module.EscientBrandName = "IMERGE";
                                   // Zones below 10 get a leading zero so the player name always
                                   // has at least two digits, for example zone 3 gives "Z03" and
                                   // zone 12 gives "Z12".
                                   if( imergeActivity.OutputZone < 10 )
                                   {
                                       module.PlayerName = String.Format("Z0{0}", imergeActivity.OutputZone);
                                   }
                                   else
                                   {
                                       module.PlayerName = String.Format("Z{0}", imergeActivity.OutputZone);
                                   }

                                    // Prefer hostname above ip address (as before)
                                   NetworkAddress address = imergeActivity.NetworkAddress;
                                   if( address.Valid )
                                   {
                                       if( (address.HostName != null)  &&  (address.HostName.Length > 0) )
                                       {
                                           module.EscientServerName = imergeActivity.NetworkAddress.HostName;
                                       }
                                       else if( (address.IpAddress != null)  &&  (address.IpAddress.Length > 0) )
                                       {
                                           module.EscientIPaddress = imergeActivity.NetworkAddress.IpAddress;
                                       }
                                   }
                                }
							    break;
                            // This case fills the same brand and address fields as the other media
                            // server cases but sets no media content type and no player name.
                            case Zentevik.Pronto.Editor.ActivityType.WindowsMediaCenter:
                                {
                                    WindowsMediaCenterActivity wmcepcActivity = (activity as WindowsMediaCenterActivity);

                                    module.CFtype = (int)S_CFOBJECTTYPE.RESOURCE_TYPE_MEDIA_SERVER;
                                    module.activityType = ActivityType.ACTIVITY_TYPE_WMCEPC;
                                    module.EscientBrandName = "MCEPC";

                                    // Prefer hostname above ip address (as before)
                                    NetworkAddress address = wmcepcActivity.NetworkAddress;
                                    if (address.Valid)
                                    {
                                        if ((address.HostName != null) && (address.HostName.Length > 0))
                                        {
                                            module.EscientServerName = wmcepcActivity.NetworkAddress.HostName;
                                        }
                                        else if ((address.IpAddress != null) && (address.IpAddress.Length > 0))
                                        {
                                            module.EscientIPaddress = wmcepcActivity.NetworkAddress.IpAddress;
                                        }
                                    }
                                }
                                break;
                            // The error is logged before throwing, so an unknown activity type
                            // leaves a trace even though the outer catch rewraps the exception.
                            default:
                                Log.Error("Default case reached with value " + activity.Type);
                                throw new ConfigBinaryWriterException("Unsupported activity type {0} in {1}", activity.Type, DebugSupport.Trace.Function(this));
						    }

						    // Set label & script
						    module.NameId = configData.FindOrCreateLabel(activity.Name);
						    // Labels are created through FindOrCreateLabel, so identical names
						    // share one label entry. A script id of -1 means the activity has no
						    // script.
						    module.ProntoScriptId = FindOrCreateScriptObject(activity.ProntoScript);
                            module.ProntoScriptNameId = configData.FindOrCreateLabel(activity.ProntoScriptName);
						    // prontoScriptPresent is only ever set to true here and in page
						    // creation, never cleared, so one scripted activity or page marks the
						    // whole configuration.
						    if(  module.ProntoScriptId > -1  )
						    {
							    configData.prontoScriptPresent = true;
						    }

						    // Set background image
						    ICfImageElement backgroundImage;
						    activity.GetBackgroundImage(out backgroundImage);
						    if( backgroundImage != null )
						    {
							    // Zero width and height are passed unless the background is
							    // stretched; only then is the activity's background size handed to
							    // the bitmap creation.
							    int width=0,height=0;
							    if( activity.StretchBackground )
							    {
								    width = activity.BackgroundSize.Width;
								    height = activity.BackgroundSize.Height;
							    }
							    module.backgroundImageId = FindOrCreateBitmapForICfImage(backgroundImage, width, height);
						    }

						    // Get module action lists
						    ICfActionList cfActionList;
						    activity.GetActionList( out cfActionList );
						    // The action list object is only tested for presence;
						    // CreateHardKeyOrButtonActionList is given the activity itself and
						    // reads the actions from it.
						    if( cfActionList != null )
						    {
							    CreateHardKeyOrButtonActionList(module, activity);
						    }

                            // Set automatic script includes (before reading all key actions)
                            if ((activity.Type == Zentevik.Pronto.Editor.ActivityType.Home) || (activity.Type == Zentevik.Pronto.Editor.ActivityType.Normal))
                            {
                                // Home and normal modules first inherit the system module's
                                // automatic includes. This dereferences CFsystemModule, so the
                                // system activity must be processed before any home or normal
                                // activity or the loop fails through the outer catch.
                                foreach (ICfScriptInclude scriptInclude in configData.configRoot.CFsystemModule.automaticScriptIncludes)
                                {
                                    module.automaticScriptIncludes.Add(scriptInclude as ScriptInclude);
                                }
                            }
                            // The activity's own auto-include libraries are appended after the
                            // inherited ones, so the system includes come first in the list.
                            Collection<ICfScriptInclude> scriptIncludes;
                            activity.GetAutoIncludeScriptLibraries(out scriptIncludes);
                            foreach (ICfScriptInclude scriptInclude in scriptIncludes)
                            {
                                module.automaticScriptIncludes.Add(scriptInclude as ScriptInclude);
                            }

                            // Set page offset size, EDITNP3-195
                            module.width = activity.Dimension.Width;
                            // Width and height are copied from the activity dimension for every
                            // module, including system and home.
                            module.height = activity.Dimension.Height;

						    // Evaluate rotary CW/CCW
						    Collection<ICfKey> cfKeys;
						    activity.GetKeys( out cfKeys );
						    // Only rotary keys are handled in this loop; other key types are left
						    // to CreateModuleHardKeys and CreateModuleFirmKeys.
						    foreach( ICfKey key in cfKeys )
						    {
							    // Rotary CW/CCW
							    if( key.Type == KeyType.RotaryKey )
							    {
								    // Both rotary directions build an action list the same way;
								    // any other rotary key id is logged and skipped without
								    // stopping the translation.
								    switch( key.KeyId )
								    {
								    case KeyId.RotaryCW:
									    CreateHardKeyOrButtonActionList(module, key);
									    break;

								    case KeyId.RotaryCCW:
									    CreateHardKeyOrButtonActionList(module, key);
									    break;

								    default:
									    Log.Error("Default case reached with value " + key.KeyId);
									    break;
								    }
							    }
						    }

						    // Links needed for firmkeys & pages
						    if( (activity.Type != Zentevik.Pronto.Editor.ActivityType.System)  &&  (activity.Type != Zentevik.Pronto.Editor.ActivityType.Home) )
						    {
							    // The first chained module becomes the head of the device module
							    // list, and each later one is linked through the previous module's
							    // NextModuleId.
							    if (configData.configRoot.CFdeviceModule == null)
							    {
								    configData.configRoot.CFdeviceModule = module;
							    }
							    else
							    {
								    lastModule.NextModuleId = module.XmlID;
							    }
							    lastModule = module;
						    }

						    // First create all pages and firmkeys (for now only create the page objects, so we know all page id's in a module)
						    CreateEmptyModulePages(module, activity);
						    // Keys are built only after every page object of the module exists, so
						    // key actions that refer to pages in this module can resolve their
						    // ids. The pages themselves are filled after the keys.
						    CreateModuleHardKeys(module, activity);
                            CreateModuleFirmKeys(module, activity);

						    // Now fill the pages objects we just created
						    CreatePageItems(module, activity );

                            // Find overlay page for this module
                            int currentPageId = module.FirstPageId;
                            // The walk follows NextPageId from FirstPageId until a negative id.
                            // The first overlay page found wins, and a module without pages never
                            // enters the loop.
                            while( currentPageId >= 0 )
                            {
                                Page currentPage = configData.GetPage(currentPageId);
                                if( currentPage.IsOverlayPage )
                                {
                                    module.OverlayPageId = currentPageId;
                                    break;
                                }

                                // Get next page
                                currentPageId = currentPage.NextPageId;
                            }

						    // Update progress every step (1% of entire task total (9%-19%), EDITNP3-150, v3.0.19)
						    activityCounter++;
						    // Progress grows from 0 to 10 over the whole loop, for example with 4
						    // activities the values after each step are 2, 5, 7 and 10 after
						    // truncation.
						    int percentageDone = (int)(10f * activityCounter / totalActivities);
						    SetProgress(percentageDone);
					    }
				    }
				    catch( Exception ex )
				    {
					    // Only the message text of the inner exception is kept; its type and stack
					    // trace are not carried into the new exception.
					    throw new ConfigBinaryWriterException("{0}\nException in {1}", ex.Message, DebugSupport.Trace.Function(this));
				    }
				}

				// Create an empty page for every page in this modules
				private void CreateEmptyModulePages( Module module, ICfActivity activity )
				{
					// Creating all pages before their contents is what lets CreateActivityModules
					// build keys that point at any page of the module.
					try
					{
						// Create all pages for this module
						Collection<ICfPage> pages;
						activity.GetPages(out pages);
						Page lastPage = null;
						// Pages are linked in the order GetPages returns them, and that order
						// becomes the module's page order in the chain.
						foreach( ICfPage cfPage in pages )
						{
							currentPageName = cfPage.Name;
							
							// Get page from list (possibly generate a new one)
							bool generate = true;
							bool alreadyInitialized;
							// As with modules, a page id that was already filled aborts the
							// translation instead of overwriting the earlier page.
							Page page = configData.GetPage((int)cfPage.Id, generate, out alreadyInitialized );
							if( alreadyInitialized )
							{
								throw new ConfigBinaryWriterException("Page {0} already initialized", cfPage.Id);
							}

							// Fill properties
							page.NameId = configData.FindOrCreateLabel(cfPage.Name);
							page.Hidden = cfPage.Hidden;

							// Create link list
							if( module.FirstPageId < 0 )
							{
								// FirstPageId is expected to be negative on a fresh module. The
								// first page fills it and later pages are linked from the previous
								// one, so lastPage is never dereferenced on the first pass.
								module.FirstPageId = (int)cfPage.Id;
							}
							else
							{
								lastPage.NextPageId = (int)cfPage.Id;
							}
							lastPage = page;

							// Attach script
							page.ProntoScriptId = FindOrCreateScriptObject(cfPage.ProntoScript);
							// The script is deduplicated through FindOrCreateScriptObject, and the
							// repeat interval is copied even when the page has no script.
							page.ProntoScriptNameId = configData.FindOrCreateLabel(cfPage.ProntoScriptName);
							page.RepeatTimerValue = cfPage.ProntoScriptRepeatInterval;
							if( page.ProntoScriptId > -1 )
							{
								configData.prontoScriptPresent = true;
							}
							// Overlay pages stay in the normal page chain; only the flag is set
							// here, and CreateActivityModules later picks the first flagged page
							// as the module's overlay.
							page.IsOverlayPage = cfPage.Type == PageType.Overlay;
						}
					}
					catch( Exception ex )
					{
						throw new ConfigBinaryWriterException("{0}\nException in {1}", ex.Message, DebugSupport.Trace.Function(this));
					}
				}

				// Fill page created in CreateEmptyModulePages
				private void CreatePageItems( Module module, ICfActivity activity )
				{
					try
					{
					    // Get pages
					    Collection<ICfPage> pages;
					    // GetPages is called again, and the pages are looked up by id in
					    // configData rather than recreated, so CreateEmptyModulePages must already
					    // have run for this activity.
					    activity.GetPages(out pages);

						// Fill the pages objects
						foreach( ICfPage cfPage in pages )
						{
							currentPageName = cfPage.Name;
							
							// Get existing page object
							Page page = configData.GetPage((int)cfPage.Id);

							// Create keys for this page
							CreatePageItems( page, cfPage );
						}
					}
					catch( Exception ex )
					{
						throw new ConfigBinaryWriterException("{0}\nException in {1}", ex.Message, DebugSupport.Trace.Function(this));
					}
                }

                /// <summary>
                /// Wraps a function action in a power-sense if-block: a start marker testing the
                /// port state, the function action, an optional delay, then an end marker. The
                /// actions are appended to the list in that order.
                /// </summary>
                private void AddPowerSenseSectionToActionList(ICfFunctionAction functionAction, ActionList cfActionList)
                {
                    try
                    {
                        // Create power sense action opening if section
                        int newActionId = configData.GetNewActionId();
                        // The start marker is created before any checks, so even a rejected action
                        // has a named object that LogRemoveActionFromActionlist can report.
                        bool   generate         = true;
                        bool   alreadyInitialized;
                        Action action           = configData.GetAction(newActionId, (int)S_CFOBJECTTYPE.RESOURCE_TYPE_POWERSENSE, generate, out alreadyInitialized);
                        ConfigPowerSenseAction psAction = action as ConfigPowerSenseAction;

                        // Retrieve relevant data from data model
                        ICfPowerSense cfPowerSense;
                        functionAction.GetPowerSense(out cfPowerSense);
                        ICfDevice cfDevice;
                        functionAction.GetDevice(out cfDevice);
                        // A missing device is fatal only without a log. With a log, the start
                        // marker is named after the function, empty when there is none, reported
                        // as removed, and nothing is added to the list.
                        if (cfDevice == null)
                        {
                            if (log == null)
                            {
                                throw new ConfigBinaryWriterException("ICfFunctionAction.GetDevice() failed for action {0}", functionAction.Id);
                            }

                            // Get function
                            ICfFunction cfFunction;
                            functionAction.GetFunction(out cfFunction);

                            // Set function name
                            psAction.Name = "";
                            if (cfFunction != null)
                            {
                                psAction.Name = cfFunction.Name;
                            }
                            configData.LogRemoveActionFromActionlist(psAction, cfActionList);
                            return;
                        }
                        ICfDelayAction cfDelayAction;
                        cfPowerSense.GetDelayAction(out cfDelayAction);

                        // Fill start object
                        psAction.powerSenseStatus = ConfigPowerSenseAction.enumPowerSenseStatus.POWERSENSE_START;
                        psAction.PortNumberId = (int)cfPowerSense.ExtenderPort.Number; // Added to make datamodel aware that this setting does not appear on the Advanced Extender  (DataModel > CF int portNumberId)

                        // Check function use on
                        if (!this.configData.ExtenderExists((int)cfDevice.ExtenderId) ||
                            (this.configData.GetExtender((int)cfDevice.ExtenderId).ExtenderType != enumExtenderType.EXTENDER_TYPE_ADVANCED))
                        {
                            // Remove function because of incorrect (=missing) extender id, or incorrect extender type
                            if (log == null)
                            {
                                // The extender must exist and be an advanced extender. Otherwise
                                // the action is thrown out without a log, or reported and dropped
                                // with one, and no part of the block is added.
                                throw new ConfigBinaryWriterException("Invalid extender (ID = {0}) for power sense action", cfDevice.ExtenderId);
                            }

                            // Get function
                            ICfFunction cfFunction;
                            functionAction.GetFunction(out cfFunction);

                            // Set function name
                            psAction.Name = "";
                            if (cfFunction != null)
                            {
                                psAction.Name = cfFunction.Name;
                            }
                            configData.LogRemoveActionFromActionlist(psAction, cfActionList);
                        }
                        else
                        {
                            // Fill start id
                            psAction.ExtenderId = (int)cfDevice.ExtenderId;

                            // Create action test
                            psAction.CreateTestObject(ConfigData.enumTestType.TEST_BOOLEAN);
                            // The start marker tests a boolean against the power-sense PortOn
                            // value, so the wrapped actions belong to that branch.
                            psAction.Test.TestCondition = cfPowerSense.PortOn;


                            // Put start object in action list
                            cfActionList.AddAction(psAction);

                            // Function
                            action = CreateAction(functionAction, cfActionList);
                            // Put action in actionlist
                            if (action != null) cfActionList.AddAction(action);

                            // Create delay, if needed
                            if (cfDelayAction != null)
                            {
                                // A delay is added only when the power-sense object has a delay
                                // action, and it is placed after the function action and before
                                // the end marker.
                                Action delayAction;
                                delayAction = CreateAction(cfDelayAction, cfActionList);
                                // Put action in actionlist
                                cfActionList.AddAction(delayAction);
                            }


                            // Create action close (end if)
                            newActionId = configData.GetNewActionId();
                            // The closing marker gets its own new action id and repeats the port
                            // and extender of the start marker, so both ends of the block refer to
                            // the same port.
                            generate = true;
                            action = configData.GetAction(newActionId, (int)S_CFOBJECTTYPE.RESOURCE_TYPE_POWERSENSE, generate, out alreadyInitialized);
                            ConfigPowerSenseAction psAction_Closing = action as ConfigPowerSenseAction;

                            psAction_Closing.powerSenseStatus = ConfigPowerSenseAction.enumPowerSenseStatus.POWERSENSE_END;

                            // Fill state objects
                            psAction_Closing.PortNumberId = (int)cfPowerSense.ExtenderPort.Number;
                            psAction_Closing.ExtenderId = (int)cfDevice.ExtenderId;

                            // Put end object in actionlist
                            cfActionList.AddAction(psAction_Closing);
                        }            
                    }
                    catch (Exception ex)
                    {
                        // Any failure, including a null power-sense object, is rewrapped with this
                        // function's trace.
                        throw new ConfigBinaryWriterException("{0}\nException in {1}", ex.Message, DebugSupport.Trace.Function(this));
                    }
                }

				// Copy the data model jump action attributes into the given CF action
				private bool CopyJumpAttributes(ConfigData.Action cfAction, ICfAction action, ConfigData.ActionList actionList)
				{
					// The return value tells the caller whether cfAction should be added to the
					// action list; false means it was already logged as removed.
					bool addAction = true;

					try
					{
						ICfJumpAction jumpAction = action as ICfJumpAction;
						// The cast target of cfAction depends on the jump type: page jumps use
						// ConfigJump, activity jumps use ConfigActivityJump, and the browse, home
						// and page up/down jumps use ConfigSpecialAction.
						switch( jumpAction.JumpType )
						{
						case JumpActionType.Page:
							ConfigData.ConfigJump pageAction = cfAction as ConfigData.ConfigJump;
							JumpAction pageJump = jumpAction as JumpAction;
							// Overlay jumps skip the reference check and keep their module and
							// page references unset, but still get transition and overlay mode
							// below.
							if( jumpAction.Type != ActionType.Overlay )
							{
								// EDITNP3-549, v3.0.22
								if( (pageJump.ActivityId == 0)  ||  (pageJump.PageId == 0)  ||  ! pageJump.Valid )
								{
									// Correct solution for the problem is not to have an activity or page jump action without a proper ActivityID or PageID in place.
									if( log == null )
									{
										throw new ConfigBinaryWriterException("Page jump with zero activity or page reference.Xml ID = {0}", jumpAction.Id);
									}
									// A zero activity id, a zero page id or an invalid jump is
									// reported and excluded. The break leaves the switch before
									// transition and overlay are set.
									configData.LogRemoveActionFromActionlist(cfAction, actionList);
									addAction = false;
									break;
								}
								pageAction.ModuleRef = (int)pageJump.ActivityId;
								pageAction.PageRef = (int)pageJump.PageId;
							}
							// For a page jump, transition and overlay display modes are copied as
							// integer casts of the data model enum values.
							pageAction.Transition = (int)pageJump.JumpTransitionMode;
							pageAction.Overlay = (int)pageJump.OverlayDisplayMode;
							break;

						case JumpActionType.Activity:
							ConfigData.ConfigActivityJump activityAction = cfAction as ConfigData.ConfigActivityJump;
							JumpAction activityJump = jumpAction as JumpAction;
							// A zero activity id throws without a log. With a log the action is
							// reported as removed and the method returns false; ModuleRef is still
							// written below.
							if( activityJump.ActivityId == 0  )
							{
								// EDITNP3-549, v3.0.22.
								// Correct solution for the problem is not to have an activity or page jump action without a proper ActivityID or PageID in place.
								if( log == null )
								{
									throw new ConfigBinaryWriterException("Activity jump with zero activity reference.Xml ID = {0}", jumpAction.Id);
								}
								configData.LogRemoveActionFromActionlist(cfAction, actionList);
								addAction = false;
							}
							activityAction.ModuleRef = (int)activityJump.ActivityId;
							break;

						case JumpActionType.BrowseBackward:
							ConfigData.ConfigSpecialAction browseBackAction = cfAction as ConfigData.ConfigSpecialAction;
							// The browse, home and page up/down jumps carry no reference; each
							// only stores a fixed SpecialAction code.
							browseBackAction.SpecialAction = (uint)SpecialAction.BrowseBackward;
							break;

						case JumpActionType.BrowseForward:
							ConfigData.ConfigSpecialAction browseForwardAction = cfAction as ConfigData.ConfigSpecialAction;
							browseForwardAction.SpecialAction = (uint)SpecialAction.BrowseForward;
							break;

						case JumpActionType.Home:
							ConfigData.ConfigSpecialAction homeAction = cfAction as ConfigData.ConfigSpecialAction;
							homeAction.SpecialAction = (uint)SpecialAction.ActivityHome;
							break;

						case JumpActionType.PageDown:
							ConfigData.ConfigSpecialAction pageDownAction = cfAction as ConfigData.ConfigSpecialAction;
							pageDownAction.SpecialAction = (uint)SpecialAction.PageDown;
							break;

						case JumpActionType.PageUp:
							ConfigData.ConfigSpecialAction pageUpAction = cfAction as ConfigData.ConfigSpecialAction;
							pageUpAction.SpecialAction = (uint)SpecialAction.PageUp;
							break;

						default:
							// Any jump type not listed aborts the translation through the catch
							// below.
							throw new ConfigBinaryWriterException("Unsupported jump type {0} in {1}", jumpAction.JumpType, DebugSupport.Trace.Function(this));
						}
					}
					catch( Exception ex )
					{
						throw new ConfigBinaryWriterException("{0}\nException in {1}", ex.Message, DebugSupport.Trace.Function(this));
					}

					// Only page and activity jumps with missing references return false; every
					// other supported type returns true.
					return addAction;
				}

				// Copy the data model serial action attributes into the given CF action
				private bool CopySerialCommandAttributes(ConfigData.Action cfAction, ICfAction action, ConfigData.ActionList actionList)
				{
					try
					{
						// The result is false when no usable extender exists or when the extender
						// is not advanced; in the second case the action is still fully filled.
						bool foundSerialExtender = true;
						ConfigData.ConfigSerialAction serialAction = cfAction as ConfigData.ConfigSerialAction;
						ICfFunctionAction functionAction = action as ICfFunctionAction;

						// Get function for this action
						ICfFunction function;
						functionAction.GetFunction(out function);
						// The function must not be null here; its name becomes the action label
						// and its id is copied as SerialFunctionId.
						serialAction.NameId = configData.FindOrCreateLabel(function.Name);

						// Get used device
						ICfDevice device;
						functionAction.GetDevice(out device);
						// Without a log a missing device is fatal; with a log it falls through to
						// the extender check below, which reports and drops it.
						if( device == null  &&  log == null )
						{
							throw new ConfigBinaryWriterException("ICfFunctionAction.GetDevice() failed for action {0}, function {1}", action.Id, function.Id);
						}

						// Device hierarchy can change function to remote, while action is still "serial action"
						// so fix extender id as well
						ConfigData.ConfigExtender extender;
						// A null device, an extender id of 0, or an id absent from
						// configData.extenders all lead to the same early exit.
						if( (device == null) || (device.ExtenderId == 0) || ! configData.extenders.TryGetValue((int)device.ExtenderId, out extender) )
						{
							serialAction.ExtenderId = -1;	// -1 means don't send this
							if( log != null )
							{
								log.ShowError("No extender for serial function.");
								configData.LogRemoveActionFromActionlist(cfAction, actionList);
							}
							// Without a log this returns false silently, so the caller must not
							// add the action.
							return false;
						}

						serialAction.ExtenderId = (int)device.ExtenderId;
						serialAction.PortNumberId = (int)device.ExtenderPort.Number;
						// A non-advanced extender is reported and logged as removed, but the
						// remaining serial fields are still copied before false is returned.
						if( configData.GetExtender(serialAction.ExtenderId).ExtenderType != enumExtenderType.EXTENDER_TYPE_ADVANCED )
						{
							if( log != null )
							{
								log.ShowError("Serial extender required for serial function."); // SI 113541
								configData.LogRemoveActionFromActionlist(cfAction, actionList);
							}
							foundSerialExtender = false;
						}
						serialAction.DeviceId = (int)device.Id;
						serialAction.SerialFunctionId = (int)function.Id;

						// Serial specific stuff
						ICfSerialFunction serialFunction = function as ICfSerialFunction;

						// Port number
						if( device.ExtenderPort.Number != 0 )
						{
							serialAction.PortNumberId = (int)device.ExtenderPort.Number;
						}

						// Command string
						serialAction.CmdStringType = ConfigData.ConfigSerialAction.enumSerialCommandStringType.COMMAND_ASCII;
						// The command string type defaults to ASCII and becomes hex only when the
						// function's command type is Hex.
						if( serialFunction.CommandType == SerialCommandType.Hex )
						{
							serialAction.CmdStringType = ConfigData.ConfigSerialAction.enumSerialCommandStringType.COMMAND_HEX;
						}
						// The repeat flag and repeat delay come from the serial function, not the
						// device.
						serialAction.WhilePressed = serialFunction.CommandRepeat;
						serialAction.RepeatDelay = (int)serialFunction.CommandRepeatDelay;

						serialAction.SerialCommandString = serialFunction.Command;


						// Port settings
						DevicePortSettings deviceSettings = device.PortSettings;
						// Parity and stop bits are cast straight from the device port settings, so
						// the two enums must keep matching values; speed and data bits go through
						// conversion helpers instead.
						serialAction.Parity = (ConfigData.ConfigSerialAction.CF_SerialParity)deviceSettings.Parity;
						serialAction.StopBits = (ConfigData.ConfigSerialAction.CF_SerialStopbits)deviceSettings.Stopbits;
						serialAction.Speed = ConvertDataModelSerialSpeed(deviceSettings.BaudRate);
						serialAction.DataBits = ConvertDataModelSerialDataLength(deviceSettings.Databits);

						// Reaching this line means the extender exists; the value is false only
						// when it is not an advanced extender.
						return foundSerialExtender;
					}
					catch( Exception ex )
					{
						throw new ConfigBinaryWriterException("{0}\nException in {1}", ex.Message, DebugSupport.Trace.Function(this));
					}
				}

				// Copy the data model relay action attributes into the given CF action
				private bool CopyRelayActionAttributes(ConfigData.Action cfAction, ICfAction action, ConfigData.ActionList actionList)
				{
					// Relay actions need an extender that is both present in configData.extenders
					// and advanced; otherwise found becomes false and no relay fields are written.
					bool found = true;

					try
					{
						ICfRelayAction relayAction = action as ICfRelayAction;
						ConfigData.ConfigRelayAction relayCFaction = cfAction as ConfigData.ConfigRelayAction;

						// Sanity check
						ConfigData.ConfigExtender extender;
						// TryGetValue is tested first, so the extender type is read only when the
						// extender exists.
						if( ! configData.extenders.TryGetValue((int)relayAction.ExtenderId, out extender)  ||  (extender.ExtenderType != enumExtenderType.EXTENDER_TYPE_ADVANCED) )
						{
							if( log != null )
							{
								log.ShowError("Invalid extender for relay action."); // SI 113541
								configData.LogRemoveActionFromActionlist(cfAction, actionList);
							}
							found = false;
						}
						else
						{
							// Create CF action
							relayCFaction.ExtenderId = (int)relayAction.ExtenderId;
							relayCFaction.PortNumberId = (int)relayAction.ExtenderPort.Number;
							// The relay command is cast directly between the data model and
							// configuration enums, relying on matching numeric values.
							relayCFaction.RelayCmdType = (ConfigData.ConfigRelayAction.enumRelayCommandType)relayAction.Command;
						}

						// Without a log an invalid extender just returns false; with a log it is
						// also reported and logged as removed.
						return found;
					}
					catch( Exception ex )
					{
						throw new ConfigBinaryWriterException("{0}\nException in {1}", ex.Message, DebugSupport.Trace.Function(this));
					}
				}

				// Create a script object or return index of existing one with same script
				private int FindOrCreateScriptObject( string script )
				{
					try
					{
						// -1 is the "no script" result that callers compare against before setting
						// prontoScriptPresent.
						int scriptObjectIndex = -1;
						// A null or empty script never creates a script object and returns -1.
						if( (script != null)  &&  (script.Length > 0) )
						{
							// Find script
							bool alreadyFound = configData.GetScriptObject(script, out scriptObjectIndex) != null;

							// Generate a new one
							if( ! alreadyFound )
							{
								// Scripts are deduplicated by exact text, so two pages with
								// identical script text share one object and one index.
								scriptObjectIndex = configData.GetNewScriptId();
								bool generate = true;
								bool alreadyInitialized;
								ConfigData.ConfigScriptObject newScriptObject = configData.GetScriptObject(scriptObjectIndex, generate, out alreadyInitialized);
								newScriptObject.ScriptText = script;
							}
						}

						// The index is either the existing object's index found by text or the
						// newly allocated script id.
						return scriptObjectIndex;
					}
					catch( Exception ex )
					{
						throw new ConfigBinaryWriterException("{0}\nException in {1}", ex.Message, DebugSupport.Trace.Function(this));
					}
				}
				#endregion // MODULE
			}
		}
	}
}
