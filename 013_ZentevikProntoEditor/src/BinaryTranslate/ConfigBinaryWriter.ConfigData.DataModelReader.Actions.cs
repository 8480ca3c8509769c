/*
 * Converts the editor's data model into ConfigBinaryWriter.ConfigData objects for pages, buttons,
 * keys and their action lists. CreatePageItems flattens grouped items and creates one config item
 * per page item; for each button it calls CreateHardKeyOrButtonActionList. That method reads or
 * builds the source action list, gets or creates the matching config action list by id, and links
 * it to its owner. Only on first creation does it convert each action through CreateAction.
 * CreateAction uses ConvertDataModelActionType for the numeric type code and drops actions that
 * cannot be copied. The methods share configData, dataManager, currentActivityName and
 * currentPageName, and log and rewrap every exception as ConfigBinaryWriterException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ICSharpCode.SharpZipLib.Zip;
using Zentevik.Pronto.Editor.CFInterfaces;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.BinaryTranslate;

namespace Zentevik.Pronto.Editor.BinaryTranslate
{
	public partial class ConfigBinaryWriter
	{
		public partial class ConfigData
		{
			private partial class DataModelReader
			{
				/// <summary>
				/// Fills the config owner (HardKey, FirmKey, Module or RealButton) with the config
				/// action list converted from keyOrButton. The action list is created in configData
				/// on first use. Later owners with the same data-model action list id reuse it
				/// without adding its actions again.
				/// </summary>
				private void CreateHardKeyOrButtonActionList(ConfigBinaryWriter.ConfigData.CFobject cfHardKeyOrButton, 
                                                             ICfElement keyOrButton) // keyOrButton = ICfLinkableObject / ICfButtonOwner = ICfHardKey / ICfButtonItem / ICfMacro / ICfRotaryKey / ICfActivity
				{
					try
					{
                        // read from datamodel
                        ICfActionList dataModelActionList = null;

                        // Exact runtime type comparisons are used, so a subclass of any listed
                        // type falls through to the final branch and is cast to ICfActivity.
                        if (keyOrButton.GetType() == typeof(Zentevik.Pronto.Editor.HardKey)) // Normal hardkey
                        {
                            ((ICfHardKey)keyOrButton).GetActionList(out dataModelActionList);
                        }
                        else if (keyOrButton.GetType() == typeof(ButtonItem))
                        {
                            // Check if button linked to hardkey
                            ICfButtonItem cfButtonItem = (ICfButtonItem)keyOrButton;
                            // A button linked to a hard key has no stored list of its own. A fresh
                            // single-action list is built holding a key alias that fake-presses
                            // the hard key with the button's KeyId, taken from the activity two
                            // parent levels up.
                            if (cfButtonItem.IsLinkedToHardKey)
                            {
                                // Recreate hardkeyid
                                // 1. Create actionlist
                                dataModelActionList = dataManager.CreateActionList();

                                // 2. Create an alias list
                                KeyAliasAction newLinkedToHardKeyAction = dataManager.CreateKeyAliasAction();
                                // Must be set before the hard-key lookup on the next step, which
                                // is called through this Activity property.
                                newLinkedToHardKeyAction.Activity = cfButtonItem.Parent.Parent as Activity;

                                // 3. Get Id of hardkey from buttonid
                                Zentevik.Pronto.Editor.HardKey hardKey = newLinkedToHardKeyAction.Activity.GetHardKeyFromID(cfButtonItem.KeyId);

                                // 4. Set hardkey to action list
                                newLinkedToHardKeyAction.HardKey = hardKey;

                                newLinkedToHardKeyAction.KeyAliasBehaviour = KeyAliasBehaviourType.PerformFakePress;

                                // 5. Add the action to the actionlist
                                ((Zentevik.Pronto.Editor.ActionList)dataModelActionList).AddAction(newLinkedToHardKeyAction);
                            }
                            else
                            {
                                // An unlinked button uses its own stored action list, which may
                                // come back null; that case is skipped below.
                                cfButtonItem.GetActionList(out dataModelActionList);
                            }
                        }
                        else if (keyOrButton.GetType() == typeof(Macro))
                        {
                            ((ICFMacro)keyOrButton).GetActionList(out dataModelActionList);
                        }
                        else if (keyOrButton.GetType() == typeof(RotaryKey))
                        {
                            ((ICfRotaryKey)keyOrButton).GetActionList(out dataModelActionList);
                        }
                        else
                        {
                            ((ICfActivity)keyOrButton).GetActionList(out dataModelActionList);
                        }

                        // Either a null list or a null action collection leaves the owner without
                        // an action list.
                        if (dataModelActionList != null)
                        {
                            Collection<ICfAction> actions;
                            dataModelActionList.GetActions(out actions);
                            if (actions != null)
                            {
                                // The data-model list id is the key into configData, so two owners
                                // that share a source list get the same config list object.
                                int actionListId = (int)dataModelActionList.Id;
                                bool createIfNotExist = true;
                                bool alreadyExists;
                                ConfigBinaryWriter.ConfigData.ActionList cfActionList = 
                                    configData.GetActionList(actionListId, createIfNotExist, out alreadyExists);
                                // Parent fields are overwritten each time the shared list is
                                // reached. The error messages below therefore name the latest
                                // owner.
                                cfActionList.ParentActivityName = this.currentActivityName;

                                // Dispatches on the exact type of the config owner. A FirmKey is
                                // filled like a HardKey, including the key descriptor taken from
                                // the ICfHardKey key id.
                                if (cfHardKeyOrButton.GetType() == typeof(ConfigBinaryWriter.ConfigData.HardKey))
                                {
                                    ((ConfigBinaryWriter.ConfigData.HardKey)cfHardKeyOrButton).actionList = cfActionList;
                                    // Add 'Parent' data
                                    cfActionList.ParentKeyDescriptor = 
                                        KeyIDtoString(((ICfHardKey)keyOrButton).KeyId);

                                }
                                else if (cfHardKeyOrButton.GetType() == typeof(ConfigBinaryWriter.ConfigData.FirmKey))
                                {
                                    ((ConfigBinaryWriter.ConfigData.FirmKey)cfHardKeyOrButton).actionList = cfActionList;
                                    // Add 'Parent' data
                                    cfActionList.ParentKeyDescriptor = 
                                        KeyIDtoString(((ICfHardKey)keyOrButton).KeyId);
                                }
                                else if (cfHardKeyOrButton.GetType() == typeof(ConfigBinaryWriter.ConfigData.Module))
                                {
                                    // A Module gets a rotary key's list as cwActionList or
                                    // ccwActionList, and only when the list has at least one
                                    // action. Any other element stores its list in actionList.
                                    RotaryKey rotaryKey = keyOrButton as RotaryKey;
                                    if(rotaryKey == null)
                                        ((ConfigBinaryWriter.ConfigData.Module)cfHardKeyOrButton).actionList = cfActionList;
                                    else if(cfActionList != null && actions.Count > 0)
                                    {
                                        // Only RotaryCW and RotaryCCW are accepted. Any other key
                                        // id throws, and the outer catch rewraps the exception.
                                        switch(rotaryKey.KeyId)
                                        {
                                            case KeyId.RotaryCW:
                                                ((ConfigBinaryWriter.ConfigData.Module)cfHardKeyOrButton).cwActionList = cfActionList;
                                                break;
                                            case KeyId.RotaryCCW:
                                                ((ConfigBinaryWriter.ConfigData.Module)cfHardKeyOrButton).ccwActionList = cfActionList;
                                                break;
                                            default:
                                                throw new ConfigBinaryWriterException("Invalid KeyID for rotary");
                                        }
                                    }
                                }
                                else 
                                {
                                 ((ConfigBinaryWriter.ConfigData.RealButton)cfHardKeyOrButton).actionList = cfActionList;
                                    // Add 'Parent' data
                                    cfActionList.ParentPageName = this.currentPageName;
                                    // The button label is optional. Without one, ParentButtonLabel
                                    // keeps whatever value it already had, and the error messages
                                    // print it as empty.
                                    ICfLabel label;
                                    ((ICfItem)keyOrButton).GetLabel(out label);
                                    if (label != null)
                                    {
                                        cfActionList.ParentButtonLabel = label.Text;
                                    }
                                }

                                // Actions are appended only when GetActionList created the list in
                                // this call. This keeps a shared list from being filled twice.
                                if (!alreadyExists)
                                {
                                    // Add actions to action list
                                    ConfigBinaryWriter.ConfigData.Action action;
                                    // Actions are appended in source order. Channel macros expand
                                    // into several entries, and invalid macro entries are left
                                    // out.
                                    foreach(ICfAction cfaction in actions)
                                    {
                                        // Handle powersense actionlist first!
                                        if (cfaction.GetType() == typeof(FunctionAction) && 
                                            ((ICfFunctionAction)cfaction).UsesPowerSense)
                                        {
                                            // A function action flagged as using PowerSense goes
                                            // to AddPowerSenseSectionToActionList instead of
                                            // CreateAction.
                                            AddPowerSenseSectionToActionList((ICfFunctionAction)cfaction, cfActionList);
                                        }
                                        else if (cfaction.GetType() == typeof(MacroAction))
                                        {
                                            // Reached only when the exact type is MacroAction, so
                                            // the null check below guards against that class not
                                            // implementing ICfMacroAction.
                                            ICfMacroAction cfMacroAction = cfaction as ICfMacroAction;
                                            
                                            if (cfMacroAction == null)
                                            {
                                                throw new ConfigBinaryWriterException("Null macro action");
                                            }
                                            // An invalid macro action is counted in ErrorCount and
                                            // reported, but it is not added to the list.
                                            if (cfMacroAction.GetValid() == false)
                                            {
                                                this.configData.ErrorCount ++;
                                                // Picks the message from the parent fields. A key
                                                // descriptor marks a key list, a page name or label
                                                // marks a button list, and neither marks an activity
                                                // list.
                                                if (cfActionList.ParentKeyDescriptor == null)
                                                {
                                                    if (cfActionList.ParentPageName == null && 
                                                        cfActionList.ParentButtonLabel == null) // Activity Action List
                                                    {
                                                        ShowError("Macro removed from activity action list (activity = '{0}')", 
                                                            cfActionList.ParentActivityName);
                                                    }
                                                    else
                                                    {
                                                        ShowError("Macro removed from button action list (activity = '{0}', page = '{1}', button label = '{2}')", 
                                                            cfActionList.ParentActivityName, 
                                                            ((ConfigBinaryWriter.ConfigData.ActionList)cfActionList).ParentPageName, 
                                                            ((ConfigBinaryWriter.ConfigData.ActionList)cfActionList).ParentButtonLabel);
                                                    }
                                                }
                                                else
                                                {
                                                    ShowError("Macro removed from key action list (activity = '{0}', key = '{1}')", 
                                                        ((ConfigBinaryWriter.ConfigData.ActionList)cfActionList).ParentActivityName, 
                                                        ((ConfigBinaryWriter.ConfigData.ActionList)cfActionList).ParentKeyDescriptor);
                                                }
                                            }
                                            else
                                            {
                                                // CreateAction returns null for actions it drops, so
                                                // only non-null results are appended.
                                                action = CreateAction(cfMacroAction, cfActionList);
                                                if (action != null)
                                                {
                                                    cfActionList.AddAction(action);
                                                }
                                            }
                                        }
                                        else if (cfaction.GetType() == typeof(ChannelMacroAction))
                                        {
                                            // A channel macro is expanded inline into function
                                            // actions with optional delays, not written as one
                                            // action.
                                            ICfChannelMacroAction cfChannelMacroAction = cfaction as ICfChannelMacroAction;

                                            if (cfChannelMacroAction == null)
                                            {
                                                throw new ConfigBinaryWriterException("Null channel macro action");
                                            }

                                            // An invalid channel macro is counted and reported
                                            // like an invalid macro, and continue skips its
                                            // expansion.
                                            if (cfChannelMacroAction.GetValid() == false)
                                            {
                                                this.configData.ErrorCount ++;
                                                if (cfActionList.ParentKeyDescriptor == null)
                                                {
                                                    if (cfActionList.ParentPageName == null && 
                                                        cfActionList.ParentButtonLabel == null) // Activity Action List
                                                    {
                                                        ShowError("Channel macro removed from activity macro (activity = '{0}')", 
                                                            cfActionList.ParentActivityName);
                                                    }
                                                    else
                                                    {
                                                        ShowError("Channel macro removed from button action list (activity = '{0}', page = '{1}', button label = '{2}')", 
                                                            cfActionList.ParentActivityName, 
                                                            ((ConfigBinaryWriter.ConfigData.ActionList)cfActionList).ParentPageName, 
                                                            ((ConfigBinaryWriter.ConfigData.ActionList)cfActionList).ParentButtonLabel);
                                                    }
                                                }
                                                else
                                                {
                                                    ShowError("Channel macro removed from key action list (activity = '{0}', key = '{1}')", 
                                                        ((ConfigBinaryWriter.ConfigData.ActionList)cfActionList).ParentActivityName, 
                                                        ((ConfigBinaryWriter.ConfigData.ActionList)cfActionList).ParentKeyDescriptor);
                                                }
                                                // Moves on to the next source action without
                                                // expanding this one.
                                                continue;
                                            }

                                            // All four parts are read before any of them is used.
                                            // The single delay action is inserted after every
                                            // function that is emitted.
                                            ICfFunctionAction cfStartAction;
                                            Collection<ICfFunctionAction> cfDigitsActions;
                                            ICfFunctionAction cfEndAction;
                                            ICfDelayAction cfDelayAction;
                                            cfChannelMacroAction.GetStartFunctionAction(out cfStartAction);
                                            cfChannelMacroAction.GetDigitFunctionActions(out cfDigitsActions);
                                            cfChannelMacroAction.GetEndFunctionAction(out cfEndAction);
                                            cfChannelMacroAction.GetDelayAction(out cfDelayAction);

                                            // The start function and its delay are optional. For
                                            // example, start, digits "1" and "2", end and a delay
                                            // yield 8 entries: start, delay, 1, delay, 2, delay,
                                            // end, delay.
                                            if (cfStartAction != null)
                                            {
                                                action = CreateAction(cfStartAction, cfActionList);
                                                if (action != null)
                                                {
                                                    cfActionList.AddAction(action);
                                                }
                                                if (cfDelayAction != null)
                                                {
                                                    action = CreateAction(cfDelayAction, cfActionList);
                                                    if (action != null)
                                                    {
                                                        cfActionList.AddAction(action);
                                                    }
                                                }
                                            }

                                            // The start function and delay are already appended
                                            // before this null check throws, so a failure here
                                            // leaves a partly filled list.
                                            if (cfDigitsActions == null)
                                            {
                                                throw new ConfigBinaryWriterException("Null digits function list for channel macro action");
                                            }
                                            // One function action per digit, each followed by the
                                            // shared delay when one exists. An empty digit
                                            // collection emits nothing here.
                                            foreach (ICfFunctionAction cfFunctionAction in cfDigitsActions)
                                            {
                                                action = CreateAction(cfFunctionAction, cfActionList);
                                                if (action != null)
                                                {
                                                    cfActionList.AddAction(action);
                                                }
                                                if (cfDelayAction != null)
                                                {
                                                    action = CreateAction(cfDelayAction, cfActionList);
                                                    if (action != null)
                                                    {
                                                        cfActionList.AddAction(action);
                                                    }
                                                }
                                            }

                                            // The end function and its trailing delay are
                                            // optional, the same as the start function.
                                            if (cfEndAction != null)
                                            {
                                                action = CreateAction(cfEndAction, cfActionList);
                                                if (action != null)
                                                {
                                                    cfActionList.AddAction(action);
                                                }
                                                if (cfDelayAction != null)
                                                {
                                                    action = CreateAction(cfDelayAction, cfActionList);
                                                    if (action != null)
                                                    {
                                                        cfActionList.AddAction(action);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Every other action type, including function actions
                                            // without PowerSense, is converted directly.
                                            action = CreateAction(cfaction, cfActionList);
                                            if (action != null)
                                            {
                                                cfActionList.AddAction(action);
                                            }
                                        }
                                    } // foreach (ICfAction action in cfActions)
                                }
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        // The original message is kept, and the function trace and the element's
                        // Id are added to it.
                        Log.Exception(ex);
                        throw new ConfigBinaryWriterException("{0}\nException in {1} for key or button xml id = {2}", ex.Message, DebugSupport.Trace.Function(this), keyOrButton.Id);
                    }
				}

				/// <summary>
				/// Converts one data-model action into a config action registered in configData. It
				/// returns null when the action is dropped: a zero type code, a copy helper that
				/// fails, a missing sound element or an invalid key alias. Dropped actions are
				/// removed from configData again.
				/// </summary>
				private ConfigBinaryWriter.ConfigData.Action CreateAction(ICfAction action, 
                                                                          ConfigBinaryWriter.ConfigData.ActionList actionList)
				{
					ConfigBinaryWriter.ConfigData.Action configAction = null;
					
                    try
					{
						// Create action					
						int actionId = (int)action.Id;
						// Ids must be unique in configData. A taken id, for example from the same
						// delay object reused across a channel macro expansion, is replaced by a
						// fresh one, so every call registers its own action.
						if (configData.ActionIdExists(actionId))
						{
							actionId = configData.GetNewActionId();
						}
						// A result of 0 comes only from a function action with FunctionId 0 while
						// ConfigData.log is set. Such an action is logged as removed and no config
						// action is created.
						int actionType = ConvertDataModelActionType(action);
                        if(actionType == 0)
                        {
                            configData.LogRemoveActionFromActionlist(null, actionList);
                        }
                        else 
                        {
                            // Handle each action type separately
						    bool createIfNotExist = true;
 						    bool alreadyExists;
						    // Creates the config object for this id and type code. Its concrete
						    // class is what the casts in each case below depend on.
						    configAction = configData.GetAction(actionId, actionType, createIfNotExist, out alreadyExists);
						 
						    // Switches on the data-model action type, not on the numeric code, to
						    // pick how attributes are copied into configAction.
						    switch(action.Type)
						    {
							// The object that GetAction returned for this type code is read as a
							// ConfigDelay, and only the delay value is copied.
							case ActionType.Delay:
								ConfigBinaryWriter.ConfigData.ConfigDelay configDelay = configAction as ConfigBinaryWriter.ConfigData.ConfigDelay;
                                ICfDelayAction cfDelayAction = action as ICfDelayAction;
                                configDelay.Delay = cfDelayAction.Delay;
                                break;
							case ActionType.Jump:
							case ActionType.Overlay:
                                // Jump and overlay share one copy helper. When it returns false,
                                // the just-registered action is removed so that no empty entry
                                // stays in configData.
                                if (CopyJumpAttributes(configAction, action, actionList) == false)
                                {
                                    configData.RemoveAction(actionId);
									configAction = null;
                                }
								break;
							// The function kind is looked up a second time here to pick the copy
							// helper. ConvertDataModelActionType has already rejected unsupported
							// kinds.
							case ActionType.Function:
                                ICfFunctionAction cfFunctionAction = action as ICfFunctionAction;
                                ICfFunction cfFunction;
                                cfFunctionAction.GetFunction(out cfFunction);
                                // A function action with FunctionId 0 never gets here, because it
                                // produced type code 0 above. A null function here therefore means
                                // a failed lookup.
                                if (cfFunction == null)
                                {
                                    throw new ConfigBinaryWriterException("ICfFunctionAction.GetFunction() failed in {0}", DebugSupport.Trace.Function(this));
                                }
                                switch (cfFunction.Type)
							    {
							    case FunctionType.IR:
                                    if (CopyIRcodeAttributes(configAction, action, actionList) == false)
                                    {
                                        configData.RemoveAction(actionId);
									    configAction = null;
                                    }
								    break;
							    case FunctionType.Serial:
                                    if (CopySerialCommandAttributes(configAction, action, actionList) == false)
                                    {
                                        configData.RemoveAction(actionId);
									    configAction = null;
                                    }
								    break;
							    // Only IR and Serial functions can be written. Any other kind
							    // throws.
							    default:
								    throw new ConfigBinaryWriterException("Unsupported function type '{0}' in {1}", 
									    cfFunction.Type, DebugSupport.Trace.Function(this));
							    }
								break;
							// The file name is copied first. A sound file that configData cannot
							// resolve by its full path drops the action.
							case ActionType.Sound:
								ConfigBinaryWriter.ConfigData.ConfigSoundAction soundAction = configAction as ConfigBinaryWriter.ConfigData.ConfigSoundAction;
								ICfSoundAction cfSoundAction = action as ICfSoundAction;
								soundAction.Filename = cfSoundAction.FileName;
								if((soundAction.soundElement = 
									configData.GetSoundElement(cfSoundAction.FileNameWithPath)) == null)
								{
									// With ConfigData.log unset, a missing sound element is fatal.
									// Otherwise the removal is logged and the action is dropped.
									if (ConfigBinaryWriter.ConfigData.log == null)
									{
										throw new ConfigBinaryWriterException("GetSoundElement() failed");
									}
									// Logged while configAction is still set, so the log entry can
									// describe the action before RemoveAction discards it.
									configData.LogRemoveActionFromActionlist(configAction, actionList);
									configData.RemoveAction(actionId);
									configAction = null;
								}
								break;
							case ActionType.Relay:
                                if (CopyRelayActionAttributes(configAction, action, actionList) == false)
                                {
                                    configData.RemoveAction(actionId);
									configAction = null;
                                }
								break;
							// A macro action becomes a ConfigButtonAlias that refers to another
							// activity's macro through ActivityId and MacroId.
							case ActionType.Macro:
								ConfigBinaryWriter.ConfigData.ConfigButtonAlias buttonAlias = configAction as ConfigBinaryWriter.ConfigData.ConfigButtonAlias;
								ICfMacroAction cfMacroAction = action as ICfMacroAction;
								buttonAlias.ActivityRef = (int)cfMacroAction.ActivityId;
								buttonAlias.ButtonRef = (int)cfMacroAction.MacroId;
								break;
							// A key alias must report Valid. An invalid one throws when
							// ConfigData.log is unset and is otherwise logged and dropped.
							case ActionType.KeyAlias:
								ICfKeyAliasAction cfKeyAliasAction = action as ICfKeyAliasAction;
								if (!cfKeyAliasAction.Valid)
								{
									if (ConfigBinaryWriter.ConfigData.log == null)
									{
										throw new ConfigBinaryWriterException("KeyAlias invalid");
									}
									configData.LogRemoveActionFromActionlist(configAction, actionList);
									configData.RemoveAction(actionId);
									configAction = null;
								}
								else
								{
									ConfigBinaryWriter.ConfigData.ConfigKeyAlias keyAlias = configAction as ConfigBinaryWriter.ConfigData.ConfigKeyAlias;
									keyAlias.ModuleRef = (int)cfKeyAliasAction.ActivityId;
									// KeyId and Behaviour are narrowed to bytes, so the binary
									// keeps one byte per field. ModuleRef takes the activity id.
									keyAlias.KeyId = (byte)cfKeyAliasAction.BinaryKeyId;
									keyAlias.Behaviour = (byte)cfKeyAliasAction.KeyAliasBehaviour;
								}
								break;
 							// Any action type without a case above is logged by name and then
 							// thrown, after its type code has already been assigned.
 							default:
                                Log.Error("Default case reached with value " + action.Type); // Print name of unsupported type
								throw new ConfigBinaryWriterException("Unsupported action type '{0}' in {1}", action.Type, DebugSupport.Trace.Function(this));
						    }
                        }
					}
					catch(Exception ex)
					{
						// Exceptions thrown inside this method are also rewrapped here, so their
						// messages gain a second trace line.
						Log.Exception(ex);
						throw new ConfigBinaryWriterException("{0}\nException in {1}", ex.Message, DebugSupport.Trace.Function(this));
					}

					// Null when the action was dropped; callers skip null results.
					return configAction;
				}

				/// <summary>
				/// Maps a data-model action to the numeric type code that configData.GetAction
				/// uses. Some types share a code, such as Special with the navigation jumps.
				/// Function actions get one code per function kind.
				/// </summary>
				private int ConvertDataModelActionType(ICfAction action)
				{
					// Stays 0 only when a function action with FunctionId 0 is tolerated while
					// ConfigData.log is set. CreateAction treats 0 as "drop this action".
					int cfActionType = 0;
					switch(action.Type)
					{
						case ActionType.Delay:
							cfActionType = 306;
							break;
						// Jump and overlay actions are told apart by JumpType, not by the action
						// type.
						case ActionType.Jump:
						case ActionType.Overlay:
							ICfJumpAction cfJumpAction = action as ICfJumpAction;
							switch(cfJumpAction.JumpType)
							{
								case JumpActionType.Page:
									cfActionType = 305;
									break;
								case JumpActionType.Activity:
									cfActionType = 308;
									break;
								// All five browse and navigation jumps map to the same code.
								case JumpActionType.BrowseBackward:
								case JumpActionType.BrowseForward:
								case JumpActionType.PageUp:
								case JumpActionType.PageDown:
								case JumpActionType.Home:
									cfActionType = 304;
									break;
								default:
									throw new ConfigBinaryWriterException("Unsupported jump type '{0}' in {1}", action.Type, DebugSupport.Trace.Function(this));
							}
							break;
						case ActionType.Function:
							ICfFunctionAction cfFunctionAction = action as ICfFunctionAction;
							// A zero FunctionId is accepted only when ConfigData.log is set. In
							// that case the method returns 0 without looking up the function.
							if (cfFunctionAction.FunctionId == 0)
							{
								if (ConfigBinaryWriter.ConfigData.log == null)
								{
									throw new ConfigBinaryWriterException("Zero 'FunctionId' for action {0} in {1}\nProbably the action refers to a non-existing function", action.Id, DebugSupport.Trace.Function(this));
								}
							}
							else
							{
								ICfFunction cfFunction;
								cfFunctionAction.GetFunction(out cfFunction);
                                if (cfFunction == null)
                                {
									throw new ConfigBinaryWriterException("ICfFunctionAction.GetFunction() failed for action {0} in {1}", action.Id, DebugSupport.Trace.Function(this));
                                }
								// Only IR and Serial functions have codes. Any other kind throws.
								switch(cfFunction.Type)
								{
									case FunctionType.IR:
										cfActionType = 351;
										break;
									case FunctionType.Serial:
										cfActionType = 354;
										break;
									default:
										throw new ConfigBinaryWriterException("Unsupported function type '{0}' in {1}", cfFunction.Type, DebugSupport.Trace.Function(this));
								}
							}
							break;
						case ActionType.Sound:
							cfActionType = 307;
							break;
						case ActionType.Relay:
							cfActionType = 355;
							break;
						case ActionType.Macro:
							cfActionType = 302;
							break;
						case ActionType.KeyAlias:
							cfActionType = 303;
							break;
						case ActionType.Special:
							cfActionType = 304;
							break;
						default:
                            Log.Error("Default case reached with value " + action.Type); // Print name of unsupported type
							throw new ConfigBinaryWriterException("Unsupported action type '{0}' in {1}", action.Type, DebugSupport.Trace.Function(this));
					}
					return cfActionType;
				}

				/// <summary>
				/// Returns the numeric config code for a key. Hard keys Firm1 through Firm5 get one
				/// code, and all other hard keys and rotary keys share a second code. For example,
				/// Firm3 gives 176 and a rotary key gives 175.
				/// </summary>
				private int ConvertDataModelKeyType(ICfKey key)
				{
					int cfKeyType = 0;

                    switch (key.Type)
					{
						case KeyType.HardKey:
							// Only the five firm key ids get the firm code. Every other hard key
							// id gets the ordinary key code.
							if (key.KeyId == KeyId.Firm1 ||
								key.KeyId == KeyId.Firm2 ||
								key.KeyId == KeyId.Firm3 ||
								key.KeyId == KeyId.Firm4 ||
								key.KeyId == KeyId.Firm5)
							{
								cfKeyType = 176;
							}
							else
							{
								cfKeyType = 175;
							}
							break;
                        case KeyType.RotaryKey:
                            cfKeyType = 175;
                            break;
						// Key types other than hard and rotary keys throw.
						default:
							throw new ConfigBinaryWriterException("unsupported key type {0} in {1}", cfKeyType, DebugSupport.Trace.Function(this));
					}

					return cfKeyType;
				}

				/// <summary>
				/// Adds every item shown on the data-model page to cfPage as config items. It
				/// copies visual attributes for each item, plus the action list and script data for
				/// buttons and the script name for panels.
				/// </summary>
				private void CreatePageItems(ConfigBinaryWriter.ConfigData.Page cfPage, ICfPage page)
				{
					try
					{
						Collection<ICfItem> items;
						page.GetItems(out items);
						if (items != null)
						{
							// Groups are flattened one level: a group's direct children take its
							// place, and other items are kept in order.
							Collection<ICfItem> realItems = new Collection<ICfItem>();
							// remove groupitems from collection, get direct items from groupitems
							foreach (ICfItem item in items)
							{
								if (item.ItemType == ItemType.Group) // unexpanded group - get direct items
								{
									ICfGroupItem cfGroup = item as ICfGroupItem;
									
									Collection<ICfItem> cfGroupItems;
									cfGroup.GetItems(out cfGroupItems);
									if (cfGroup != null)
									{
										foreach (ICfItem groupItem in cfGroupItems)
										{
											realItems.Add(groupItem);
										}
									}
								}
								else
								{
									realItems.Add(item);
								}
							}
							// Loop variables are shared by every item, so createIfNotExist and
							// itemType are reset for each one.
							int itemId;
							bool createIfNotExist; 
							bool alreadyExists;
							ItemType itemType;
                            foreach (ICfItem item in realItems)
							{
								// Handle each item type separately
								if (item.ItemType != ItemType.FirmKey && item.ItemType != ItemType.Unknown) // firmkeys are not included on page items in DataModel
								{
									itemId = (int)item.Id;
									createIfNotExist = true;
									itemType = item.ItemType;
									// A Settings system item is created with the button item type.
									// The button-specific block below tests the original ItemType,
									// so it does not receive button handling.
									if (item.ItemType == ItemType.SystemItem && ((ICfSystemItem)item).Type == SystemItemType.Settings)
									{
										itemType = ItemType.Button;
									}
									// A taken id gives back the existing item. That result is
									// thrown away, and a fresh id creates a new item, so two page
									// items never share one config item.
									ConfigBinaryWriter.ConfigData.Item cfItem = configData.GetItem(itemId, ConvertDataModelItemType(itemType), createIfNotExist, out alreadyExists);
									if (alreadyExists)
									{
										itemId = configData.GetNewItemId();
										cfItem = configData.GetItem(itemId, ConvertDataModelItemType(itemType), createIfNotExist, out alreadyExists);
									}
									// Added to the page before its attributes are filled, so items
									// keep their order on the page.
									cfPage.AddItem(cfItem);
									
									// Add shared item info
									CopyVisualItemAttributes(item, cfItem);
									
									// Add type specific information
									if (item.ItemType == ItemType.Button)
									{
										ICfButtonItem cfButtonItem = item as ICfButtonItem;
                                        ConfigBinaryWriter.ConfigData.RealButton realButton = cfItem as ConfigBinaryWriter.ConfigData.RealButton;
                                        // Copy actionlist
                                        CreateHardKeyOrButtonActionList(realButton, cfButtonItem);
										// A button linked to a hard key gets the fake-press key
										// alias list built in CreateHardKeyOrButtonActionList.
										realButton.ProntoScriptId = FindOrCreateScriptObject(cfButtonItem.ProntoScript);
                                        // A linked button gets no script name label, and its
                                        // script is marked inactive even when a script id was
                                        // found.
                                        if (!cfButtonItem.IsLinkedToHardKey)
                                        {
										    realButton.ProntoScriptNameId = configData.FindOrCreateLabel(cfButtonItem.ProntoScriptName);
                                            realButton.IsProntoScriptActive = cfButtonItem.IsProntoScriptActive;
                                        }
                                        else
                                        {
                                            realButton.IsProntoScriptActive = false;
                                        }
                                        // A script id above -1 means a script object exists, which
                                        // sets the page-wide prontoScriptPresent flag.
                                        if (realButton.ProntoScriptId > -1)
										{
											configData.prontoScriptPresent = true;
										}
									}
									else if (item.ItemType == ItemType.Panel)
									{
										// A panel only records its script name label; it has no
										// action list.
										ICfPanelItem cfPanelItem = item as ICfPanelItem;
										ConfigBinaryWriter.ConfigData.RealPanel realPanel = cfItem as ConfigBinaryWriter.ConfigData.RealPanel;
										realPanel.ProntoScriptNameId = configData.FindOrCreateLabel(cfPanelItem.ProntoScriptName);
									}
								}
							}
						}
					}
					catch(Exception ex)
					{
						// Any failure in the page is logged and rethrown with this function's
						// trace appended to the message.
						Log.Exception(ex);
						throw new ConfigBinaryWriterException("{0}\nException in {1}", ex.Message, DebugSupport.Trace.Function(this));
					}
				}
			}
		}
	}
}
