/*
 * Serializes editor configuration objects (Escient server modules, pages, ports, power-sense,
 * relay and serial actions, buttons, panels, the root and scripts) into the binary buffer
 * CFbuffer. Each method fills a marshalled struct, works out where its follow-on data (key, page,
 * item and bitmap arrays, test and IO statements, command or script bytes) will sit directly after
 * it, and writes the struct with WriteStructure, whose return value is used as the next write
 * position. Modules, pages, buttons and panels land at a section base (moduleOffset, pageOffset,
 * itemOffset) plus the object's own Offset. Actions, ports and scripts are appended at the shared
 * running cursors actionOffset, variableDataOffset and scriptOffset, and their Offset is recorded
 * there. Stored-flags stop ports, buttons and serial actions from being written twice, an optional
 * hex dump goes to logFile, and every failure is rethrown as ConfigBinaryWriterException.
 */
using System;
using System.Runtime.InteropServices;
using Core = Zentevik.Pronto.Editor.BinaryTranslate;

namespace Zentevik.Pronto.Editor.BinaryTranslate
{
	public partial class ConfigBinaryWriter
	{
		public partial class StoreVisitor : Visitor
		{
			/// <summary>
			/// Fill the structure of the given module and write it to the buffer,
			/// followed by its hard key array and its page array.
			/// </summary>
			/// <param name="module">The module containing the Escient activity</param>
			private void FillAndWriteCEServer ( ConfigData.Module module )
			{
				// Layout written here is the server struct, then the hard key array if there are
				// keys, then the page array if there are pages, all back to back from
				// module_offset; the pointer fields below are computed on that exact order.
				try{
					
					S_CFCESERVER fillStruct = new S_CFCESERVER();
					fillStruct.CreateObject();
				
					// Absolute position of this module in the buffer, used both as the write
					// position and as the base for the array pointers.
					int module_offset = moduleOffset + module.Offset;

					VisitLabelledObject ( ref fillStruct.Activity.LabelledObject, module);

					// Without an action list the pointer field keeps its default value.
					if(module.actionList != null)
					{
						fillStruct.cfActionList = module.actionList.Offset;
					}

					// make activity extension
					fillStruct.Activity.LabelledObject.Object.ExtensionCount |= (byte)(S_CFOBJECT.enumExtensionFlags.HAS_PAGES | S_CFOBJECT.enumExtensionFlags.HAS_HARDKEYS);

					int hardKeyCount = module.Keys.Count;
					// The array is built for the key count even when that count is zero; it is
					// only filled and written when there are keys.
					S_CFARRAY hardKeyarray = new S_CFARRAY(hardKeyCount);
					int hardKeyArraySize = 0;
					
					if(hardKeyCount > 0)
					{
						//
						// write hard key array
						//
						hardKeyArraySize = GetStructureSize(hardKeyarray);
						FillArrayObject(ref hardKeyarray);
						
						hardKeyarray.TypeOfData = (ushort) S_CFOBJECTTYPE.CF_DT_HARD_KEY;
						for(int i=0; i<hardKeyCount; i++)
						{
							// Keys store offsets relative to the item section, so itemOffset is
							// added to get absolute buffer positions.
							hardKeyarray.Element[i] = module.Keys[i].Offset + itemOffset;
						}
						
						// The key array sits right after the struct; for example module_offset
						// 0x200 and a struct size of 0x40 give 0x240.
						fillStruct.Activity.cfHardKeys = module_offset + GetStructureSize(fillStruct);
					}

					// First pass only counts the pages on the chain that starts at FirstPageId and
					// follows NextPageId until an id below zero, so the page array can be sized
					// before it is filled.
					int pageId = module.FirstPageId;
					int pageCount = 0;
					while(pageId >= 0)
					{
						pageCount++;
						ConfigBinaryWriter.ConfigData.Page tempPage = Writer.configData.GetPage( pageId );
						pageId = tempPage.NextPageId;
					}

					S_CFARRAY pageArray = new S_CFARRAY(pageCount);
					
					if(pageCount > 0)
					{
						//
						// write page array
						//
						FillArrayObject(ref pageArray);
						
						pageArray.TypeOfData = (ushort) S_CFOBJECTTYPE.CF_DT_PAGE;

						pageId = module.FirstPageId;
						int elementIndex = 0;
						// Second pass walks the same chain again and stores each page's absolute
						// position in the order the pages are linked.
						while(pageId >= 0)
						{
							ConfigBinaryWriter.ConfigData.Page tempPage = Writer.configData.GetPage( pageId );
							pageArray.Element[elementIndex] = pageOffset + tempPage.Offset;
							elementIndex++;
							pageId = tempPage.NextPageId;
						}
					
						// hardKeyArraySize stays zero when the module has no keys, so the page
						// array then follows the struct directly.
						fillStruct.Activity.cfPages = module_offset + GetStructureSize(fillStruct) + hardKeyArraySize;
					}

					
					fillStruct.Activity.Hidden = (byte) (module.Hidden ? 1 : 0);

					SetWidthAndHeight(ref fillStruct.Activity.width, ref fillStruct.Activity.height, module);

					/************/
					/* Escient Activity  */
					/************/
					fillStruct.Activity.SubType = (byte)module.MediaContentType;
					
					if(module.activityType == ConfigData.ActivityType.ACTIVITY_TYPE_IMERGE)
					{
						fillStruct.PlayerName = module.CFplayerName.Offset;
					}

					if (module.EscientIPaddress != null)
					{
						// Each character is narrowed to its low byte and copied into IpAddress
						// from index 0 on.
						char[] chars = module.EscientIPaddress.ToCharArray();
						for (int i = 0; i < chars.Length; i++)
						{
							fillStruct.IpAddress[i] = (byte)chars[i];
						}
					}
					
					if (module.CFescientServerName != null)
					{
						fillStruct.ServerName = module.CFescientServerName.Offset;
					}

					if (module.CFescientBrandName != null)
					{
						fillStruct.Brand = module.CFescientBrandName.Offset;
					}

					// The port number is narrowed to 16 bits.
					fillStruct.PortNumber = (ushort)module.PortNumberId;

					/************/
					/* write Activity */
					/************/
					module_offset = WriteStructure ( fillStruct, module_offset);

					// log
					if(logFile != null)
					{
						// The start is recomputed from module.Offset because module_offset already
						// points past the written struct.
						int size = GetStructureSize(fillStruct);
						int offset = module.Offset + moduleOffset;
                        logFile.Write("{0:X8}:{1,3}:", offset, size);
						for(int i=offset; i<offset+size; i++)
						{
							logFile.Write("{0:X2} ",(byte)CFbuffer[i]);
						}
						logFile.WriteLine(":{0}:ESCIENTACTIVITY", module.XmlID);
					}

					/* Write hard key array */
					if(hardKeyCount > 0)
					{
						// The cursor moves past the key array so that the page array is written
						// right after it.
						module_offset = WriteStructure(hardKeyarray, module_offset);

						// log
						if(logFile != null)
						{
							int size = GetStructureSize(hardKeyarray);
							// The dump starts at module_offset minus the array size, since the
							// cursor has already moved past the array.
							logFile.Write("{0:X8}:{1,3}:", module_offset-size, size);
							for(int i=module_offset-size; i<module_offset; i++)
							{
								logFile.Write("{0:X2} ",(byte)CFbuffer[i]);
							}
							logFile.WriteLine(":{0}:ESCIENTACTIVITYKEYARRAY", module.XmlID);
						}
					}

					/* Write page array */
					if(pageCount > 0)
					{
						// Nothing follows the page array in this block, so the returned position
						// is not kept.
						WriteStructure(pageArray, module_offset);
						// log
						if(logFile != null)
						{
							int size = GetStructureSize(pageArray);
							logFile.Write("{0:X8}:{1,3}:", module_offset, size);
							for(int i=module_offset; i<module_offset+size; i++)
							{
								logFile.Write("{0:X2} ",(byte)CFbuffer[i]);
							}
							logFile.WriteLine(":{0}:ESCIENTACTIVITYPAGEARRAY", module.XmlID);
						}
					}

				}
				catch(Exception e)
				{
					// Any failure, including one raised by a helper, is rethrown as
					// ConfigBinaryWriterException carrying only the message and the function name.
					throw new ConfigBinaryWriterException("{0}\nException in {1}()", e.Message, DebugSupport.Trace.Function (this));
				}
			}	

			/// <summary>
			/// Writes the page struct at pageOffset plus page.Offset and, when the page has items,
			/// the item array right after it. Each item id is resolved through GetItem, and its
			/// relative offset is turned into an absolute one with itemOffset.
			/// </summary>
			public override void VisitPage(ConfigData.Page page)
			{
				try
				{
					S_CFPAGE fillStruct = new S_CFPAGE();
					
					// Page offset fixup
					int page_offset = pageOffset + page.Offset;

					VisitLabelledObject (ref fillStruct.LabelledObject, page);
					
					// make page extension
					fillStruct.LabelledObject.Object.ExtensionCount |= (byte)S_CFOBJECT.enumExtensionFlags.HAS_ITEMS;
					
					fillStruct.Hidden = (byte) (page.Hidden ? 1 : 0);

					int itemCount = page.ItemIDs.Count;
					S_CFARRAY itemArray = new S_CFARRAY(itemCount);
					
					if(itemCount > 0)
					{
						//
						// write item array
						//
						int itemArraySize = GetStructureSize(itemArray);
						FillArrayObject(ref itemArray);
						
						itemArray.TypeOfData = (ushort) S_CFOBJECTTYPE.CF_DT_ITEM;
						
						for(int i=0; i<itemCount; i++)
						{
							// An id that GetItem cannot resolve fails here and is reported through
							// the catch below.
							itemArray.Element[i] = Writer.configData.GetItem( page.ItemIDs[i] ).Offset + itemOffset;
						}
						
						// The item array sits directly after the page struct, at page_offset plus
						// the struct's marshalled size.
						fillStruct.cfItems = page_offset + System.Runtime.InteropServices.Marshal.SizeOf( fillStruct );
					}
						
					/************/
					/* Write extension objects */
					/***************/

					if (page.ProntoScriptNameId >= 0)
					{
						// A script name or script id below zero means there is none, and the
						// matching pointer keeps its default value.
						fillStruct.cfScriptName = Writer.configData.GetLabel(page.ProntoScriptNameId).Offset;
					}
					
					if (page.ProntoScriptId >= 0)
					{
						fillStruct.cfScript = Writer.configData.GetScriptObject(page.ProntoScriptId).Offset;
					}

					fillStruct.RepeatTimerValue = (uint)page.RepeatTimerValue;

					page_offset = WriteStructure ( fillStruct, page_offset);

					// log
					if(logFile != null)
					{
						int size = GetStructureSize(fillStruct);
						int offset = page.Offset + pageOffset;
                        logFile.Write("{0:X8}:{1,3}:", offset, size);
						for(int i=offset; i<offset+size; i++)
						{
							logFile.Write("{0:X2} ",(byte)CFbuffer[i]);
						}
						logFile.WriteLine(":{0}:PAGE", page.XmlID);
					}
					
					//----------------------------------------------------------
					/* Write item array */
					if(itemCount > 0)
					{
						// The cursor now points past the item array, so the dump below starts at
						// page_offset minus its size.
						page_offset = WriteStructure(itemArray, page_offset);
						// log
						if(logFile != null)
						{
							int size = GetStructureSize(itemArray);
							int offset = page_offset-size;
                            logFile.Write("{0:X8}:{1,3}:", offset, size);
							for(int i=offset; i<offset+size; i++)
							{
								logFile.Write("{0:X2} ",(byte)CFbuffer[i]);
							}
							logFile.WriteLine(":{0}:PAGEITEMARRAY", page.XmlID);
						}
					}
					//----------------------------------------------------------
				}
				catch(Exception e)
				{
					throw new ConfigBinaryWriterException("{0}\nException in {1}",e.Message, DebugSupport.Trace.Function (this));
				}
			}

			/// <summary>
			/// Ports are appended at the variableDataOffset cursor rather than at a precomputed
			/// position, so their Offset is only known once this visit has run. AlreadyStored makes
			/// later visits no-ops, so a port reached from several places is written once and every
			/// referrer shares the same offset.
			/// </summary>
			public override void VisitPort(ConfigData.CFport cfPort)
			{
				try
				{
					if(!cfPort.AlreadyStored)
					{
						S_CFPORT fillStruct = new S_CFPORT();

						// The start position is stored on the port before the write, and the dump
						// below reads it back from there.
						cfPort.Offset = variableDataOffset;
						VisitObject ( ref fillStruct.Object, cfPort);

						fillStruct.PortNumber = (ushort)cfPort.PortNumber;
						fillStruct.PortType = (byte)cfPort.PortType;

						// Advancing variableDataOffset reserves the struct's bytes for the next
						// variable-data object.
						variableDataOffset = WriteStructure ( fillStruct, variableDataOffset);

						// log
						if(logFile != null)
						{
							int offset = cfPort.Offset;
							int size = System.Runtime.InteropServices.Marshal.SizeOf( fillStruct );
							logFile.Write("{0:X8}:{1,3}:", offset, size);
							for(int i=offset; i<offset+size; i++)
							{
								logFile.Write("{0:X2} ",(byte)CFbuffer[i]);
							}
							logFile.WriteLine(":{0}:PORT", cfPort.XmlID);
						}
					
						cfPort.AlreadyStored = true;
					}
				}
				catch(Exception e)
				{
					throw new ConfigBinaryWriterException("{0}\nException in {1}",e.Message, DebugSupport.Trace.Function (this));
				}
			}
			
			/// <summary>
			/// Builds a small statement sequence at actionOffset. For POWERSENSE_START with a true
			/// test, an IF_THEN struct points straight at an IO command placed after it. With a
			/// false test it points at a boolean statement, which in turn points at the IO command
			/// after that. POWERSENSE_END writes an END_IF with a zero pointer. For START without a
			/// test only the control-flow struct is written, with its type left at the default.
			/// </summary>
			public override void VisitPowerSenseAction(ConfigData.ConfigPowerSenseAction configPowerSenseAction)
			{
				try
				{
					S_CFCONTROLFLOW fillStruct = new S_CFCONTROLFLOW();
					
					// The action's Offset is the position of the control-flow struct, and the
					// final dump reads it back.
					configPowerSenseAction.Offset  = actionOffset;
					FillFunction (ref fillStruct.Statement, configPowerSenseAction, false);
					
					// Zero means no such struct; the checks after the write use this to decide
					// what else to emit.
					int cfTargetIf = 0;
					int cfTestStructOffset = 0;
					
					switch(configPowerSenseAction.powerSenseStatus)
					{
						case ConfigData.ConfigPowerSenseAction.enumPowerSenseStatus.POWERSENSE_START:
						{
							if(configPowerSenseAction.Test != null && configPowerSenseAction.Test.TestCondition == true)
							{
								fillStruct.ControlFlowStatementType = (int) DebugSupport.enumAction.ACT_IF_THEN;
								cfTargetIf = actionOffset + System.Runtime.InteropServices.Marshal.SizeOf( fillStruct );
								fillStruct.cfConditionalStatement = cfTargetIf;
							}	
							else if(configPowerSenseAction.Test != null && configPowerSenseAction.Test.TestCondition == false)
							{
								fillStruct.ControlFlowStatementType = (int) DebugSupport.enumAction.ACT_IF_THEN;
								// Example: actionOffset 0x100, a control-flow size of 0x10 and a
								// boolean size of 0x0C put the test at 0x110 and the IO command at
								// 0x11C.
								cfTestStructOffset = actionOffset + System.Runtime.InteropServices.Marshal.SizeOf( fillStruct );
								cfTargetIf = cfTestStructOffset + System.Runtime.InteropServices.Marshal.SizeOf( typeof(S_CFBOOLEANSTATEMENT) );
								fillStruct.cfConditionalStatement = cfTestStructOffset;
							}
							
							break;
						}
						case ConfigData.ConfigPowerSenseAction.enumPowerSenseStatus.POWERSENSE_END:
						{
							fillStruct.ControlFlowStatementType = (int) DebugSupport.enumAction.ACT_END_IF;
							fillStruct.cfConditionalStatement = 0;
							break;
						}
						default:
						{
							// Any other status ends the method, and the catch below wraps this
							// exception a second time.
							throw new ConfigBinaryWriterException("Unsupported {0} in {1}", 
								configPowerSenseAction.powerSenseStatus, DebugSupport.Trace.Function (this));
						}
					}
							
					// After this the cursor equals cfTestStructOffset or cfTargetIf, so the manual
					// increments below keep it in step with what is written.
					actionOffset = WriteStructure ( fillStruct, actionOffset);
					
					// write test condition struct if there is one
					if(cfTestStructOffset != 0)
					{
						S_CFBOOLEANSTATEMENT testStruct = new S_CFBOOLEANSTATEMENT();
					
						testStruct.BooleanStatementType = 3;
					
						FillFunction (ref testStruct.Statement, configPowerSenseAction, false);
					
						// FillFunction fills the statement from the action, and its object type is
						// then replaced for the test.
						testStruct.Statement.Action.ObjectType = GlobalDefines.CF_DT_POWER_SENSE_ON;

						testStruct.cfFirstConditionalStatement = cfTargetIf;

						WriteStructure ( testStruct, cfTestStructOffset);
						// The cursor is advanced by hand because the struct was written at a fixed
						// position, not at the cursor.
						actionOffset += System.Runtime.InteropServices.Marshal.SizeOf( testStruct);
					
						// log
						if(logFile != null)
						{
							int offset = cfTestStructOffset;
							int size = System.Runtime.InteropServices.Marshal.SizeOf( testStruct );
							logFile.Write("{0:X8}:{1,3}:", offset, size);
							for(int i=offset; i<offset+size; i++)
							{
								logFile.Write("{0:X2} ",(byte)CFbuffer[i]);
							}
							logFile.WriteLine(":{0}:BOOLEANSTATEMENT", configPowerSenseAction.XmlID);
						}
					}
				
					// write IO command struct if there is one
					if(cfTargetIf != 0)
					{
						S_CFIOCOMMAND iocmd = new S_CFIOCOMMAND();
					
						iocmd.IOStatementType = (int) DebugSupport.enumControlType.CF_IO_COMMAND;
						
						FillFunction (ref iocmd.Statement, configPowerSenseAction, false);
						
						// The object type FillFunction set is replaced with the power-sense-on
						// action type.
						iocmd.Statement.Action.ObjectType = GlobalDefines.CF_DT_ACT_POWERSENSEON;

						WriteStructure ( iocmd, cfTargetIf);
						// Same manual advance as for the test struct, which leaves the cursor past
						// the IO command.
						actionOffset += System.Runtime.InteropServices.Marshal.SizeOf( iocmd);
					
						// log
						if(logFile != null)
						{
							int offset = cfTargetIf;
							int size = System.Runtime.InteropServices.Marshal.SizeOf( iocmd );
							logFile.Write("{0:X8}:{1,3}:", offset, size);
							for(int i=offset; i<offset+size; i++)
							{
								logFile.Write("{0:X2} ",(byte)CFbuffer[i]);
							}
							logFile.WriteLine(":{0}:IOCOMMAND", configPowerSenseAction.XmlID);
						}
					}
   
					// log
					if(logFile != null)
					{
						// The control-flow struct is dumped last, after the structs that follow
						// it, so the log order is not address order.
						int offset = configPowerSenseAction.Offset;
						int size = System.Runtime.InteropServices.Marshal.SizeOf( fillStruct );
						logFile.Write("{0:X8}:{1,3}:", offset, size);
						for(int i=offset; i<offset+size; i++)
						{
							logFile.Write("{0:X2} ",(byte)CFbuffer[i]);
						}
						logFile.WriteLine(":{0}:POWERSENSEACTION", configPowerSenseAction.XmlID);
					}
				}
				catch(Exception e)
				{
					throw new ConfigBinaryWriterException("{0}\nException in {1}",e.Message, DebugSupport.Trace.Function (this));
				}
			}
 
			/// <summary>
			/// Writes the button struct at itemOffset plus button.Offset and, when either bitmap id
			/// is set, a two-element bitmap array right after it. Toggle takes priority over
			/// Enumeration when choosing SubType, and alreadyStored makes repeated visits no-ops.
			/// </summary>
			public override void VisitRealButton(ConfigData.RealButton button)
			{
				try
				{
					if(!button.alreadyStored)
					{
						S_CFBUTTON buttonStruct = new S_CFBUTTON();

						// Despite its name this holds the size of the button struct, which is the
						// distance from the button's start to its bitmap array.
						int bitmapArraySize = Marshal.SizeOf(buttonStruct);

						VisitVisualObject(ref buttonStruct.VisualObject, button);
					
						int button_ofs = itemOffset + button.Offset;

						buttonStruct.VisualObject.cfObj.Object.ExtensionCount |= (byte)S_CFOBJECT.enumExtensionFlags.HAS_IMAGES;

						//set button subtype
						if (button.Toggle)
						{
							// Toggle button
							buttonStruct.SubType = 1;
						} 
						else if (button.Enumeration)
						{
							//enumeration button
							buttonStruct.SubType = 2;
						}
						else
						{	
							//normal button
							buttonStruct.SubType = 0;
						}

						buttonStruct.TextColorPressed = (int) ( button.TextColorPressed);
						buttonStruct.TextBGColorPressed = (int) ( button.BGColorPressed);

						//add actionlist only if we have any action.
						//buttons with empty action list is not nessesary
						if(button.actionList != null)
						{
							// The struct only points at the list; the actions themselves are
							// written by their own visits.
							buttonStruct.cfActionList = button.actionList.Offset;
						
							//If the only action is a special action of type ACTION_COMMAND_SETTING_DIALOG, 
							//this button is an autogenerated setting button.
							if(button.actionList.Actions.Count == 1)
							{
								// When the single action is the setting-dialog special action, GID
								// is set to GID_SETTINGS before Gid is written below, so this
								// write can already carry it.
								ConfigData.ConfigSpecialAction specialAction = button.actionList.Actions[0] as ConfigData.ConfigSpecialAction;
								if(specialAction != null && specialAction.SpecialAction == GlobalDefines.ACTION_COMMAND_SETTING_DIALOG)
								{
									button.GID = enumDataGID.GID_SETTINGS;
								}
							}
						}

						if (button.HasGID)
						{
							buttonStruct.Gid = (ushort)button.GID;	
						} 
						
						//add array of bitmaps
						int arraySize = 2;
						S_CFARRAY bitmapArray = new S_CFARRAY(arraySize);

						// Element 0 is the normal bitmap and element 1 the pressed one; a slot
						// whose id is below zero keeps its default value.
						if ((button.BitmapNormalId >= 0) || (button.BitmapPressedId >= 0))
						{
							FillArrayObject(ref bitmapArray);
							bitmapArray.TypeOfData = (ushort)S_CFOBJECTTYPE.CF_DT_BITMAP;
							if (button.BitmapNormalId >= 0)
							{
								bitmapArray.Element[0] = Writer.configData.GetBitmap(button.BitmapNormalId).Offset;
							}
							if (button.BitmapPressedId >= 0)
							{
								bitmapArray.Element[1] = Writer.configData.GetBitmap(button.BitmapPressedId).Offset;
							}
							// The bitmap array is placed right after the button struct.
							buttonStruct.VisualObject.cfImages = button_ofs + bitmapArraySize;
						}

						if (button.ProntoScriptNameId >= 0)
						{
							buttonStruct.cfScriptName = Writer.configData.GetLabel(button.ProntoScriptNameId).Offset;
						}

						if (button.IsProntoScriptActive && button.ProntoScriptId >= 0)
						{
							buttonStruct.cfScript = Writer.configData.GetScriptObject(button.ProntoScriptId).Offset;
						}

						// The returned position is where the bitmap array goes.
						button_ofs = WriteStructure(buttonStruct, button_ofs);
						
						/* log */
						if (logFile != null)
						{
							int offset = button.Offset + itemOffset;
							int size = bitmapArraySize;
							logFile.Write("{0:X8}:{1,3}:",offset ,size);
							for(int j=offset; j<offset+size; j++)
							{
								logFile.Write("{0:X2} ",(byte)CFbuffer[j]);
							}
							logFile.WriteLine(":{0}:BUTTON", button.XmlID);
						}

						if ((button.BitmapNormalId >= 0) || (button.BitmapPressedId >= 0))
						{
							WriteStructure(bitmapArray, button_ofs);

							if (logFile != null)
							{
								int offset = button_ofs;
								int size = GetStructureSize(bitmapArray);
								logFile.Write("{0:X8}:{1,3}:", offset, size);
								for(int j=offset; j<offset+size; j++)
								{
									logFile.Write("{0:X2} ", (byte)CFbuffer[j]);
								}
								logFile.WriteLine(":{0}:BITMAPARRAY", button.XmlID);
							}
						}
					
						button.alreadyStored = true;
					}
				}
				catch(Exception e)
				{
					throw new ConfigBinaryWriterException("{0}\nException in {1}",e.Message, DebugSupport.Trace.Function (this));
				}
			}

			/// <summary>
			/// Writes the panel struct at itemOffset plus panel.Offset and, when BitmapId is set, a
			/// one-element bitmap array right after it. No stored-flag is checked, so each visit
			/// writes the same bytes again at the same place.
			/// </summary>
			public override void VisitRealPanel(ConfigData.RealPanel panel)
			{
				try
				{
					S_CFPANEL panelStruct = new S_CFPANEL();
					
					// As in VisitRealButton, this is the panel struct's size, which is where the
					// bitmap array starts relative to the panel.
					int bitmapArraySize = Marshal.SizeOf(panelStruct);
					
					VisitVisualObject(ref panelStruct.VisualObject, panel);
					
					// Despite the name this is the panel's absolute position in the buffer.
					int button_ofs = itemOffset + panel.Offset;

					//add array of bitmaps
					int arraySize = 1;
					S_CFARRAY bitmapArray = new S_CFARRAY(arraySize);

					if (panel.BitmapId >= 0)
					{
						FillArrayObject(ref bitmapArray);
						bitmapArray.TypeOfData = (ushort)S_CFOBJECTTYPE.CF_DT_BITMAP;
						bitmapArray.Element[0] = Writer.configData.GetBitmap(panel.BitmapId).Offset;
							
						panelStruct.VisualObject.cfImages = button_ofs + bitmapArraySize;
					}

					panelStruct.IsTransparent = (byte)( panel.IsTransparent ? 1 : 0 );
					
					if (panel.HasGID)
					{
						panelStruct.Gid = (ushort)panel.GID;	
					} 

					panelStruct.VisualObject.cfObj.Object.ExtensionCount |= (byte)S_CFOBJECT.enumExtensionFlags.HAS_IMAGES;

					if ( panel.ProntoScriptNameId >= 0)
					{
						panelStruct.cfScriptName = Writer.configData.GetLabel ( panel.ProntoScriptNameId ).Offset;
					}

					// The returned position is where the bitmap array goes.
					button_ofs = WriteStructure( panelStruct, button_ofs );
						
					/* write log */
					if (logFile != null)
					{
						int offset = panel.Offset + itemOffset;
						int size = bitmapArraySize;
                        logFile.Write("{0:X8}:{1,3}:", offset, size);
						for(int j=offset; j<offset+size; j++)
						{
							logFile.Write("{0:X2} ",(byte)CFbuffer[j]);
						}
						logFile.WriteLine(":{0}:PANEL", panel.XmlID);
					}

					if (panel.BitmapId >= 0)
					{
						WriteStructure( bitmapArray, button_ofs );

						if (logFile != null)
						{
							int offset = button_ofs;
							int size = GetStructureSize( bitmapArray);
							logFile.Write("{0:X8}:{1,3}:",offset ,size);
							for(int j=offset; j<offset+size; j++)
							{
								logFile.Write("{0:X2} ", (byte)CFbuffer[j]);
							}
							logFile.WriteLine(":{0}:BITMAPARRAY", panel.XmlID);
						}
					}
				}
				catch(Exception e)
				{
					throw new ConfigBinaryWriterException("{0}\nException in {1}", e.Message, DebugSupport.Trace.Function (this));
				}
			}

			/// <summary>
			/// Writes one IO command at actionOffset and advances the cursor past it. OPEN gives a
			/// restricted command with state false, CLOSE gives a restricted command with state
			/// true, and TOGGLE gives a restricted-toggle command whose state is not used. Any
			/// other value matches no case and leaves both fields at their defaults.
			/// </summary>
			public override void VisitRelayAction(ConfigData.ConfigRelayAction configRelayAction)
			{
				try
				{
					S_CFIOCOMMAND fillStruct = new S_CFIOCOMMAND();
					
					configRelayAction.Offset  = actionOffset;
					FillFunction (ref fillStruct.Statement, configRelayAction, false);
					
					switch(configRelayAction.RelayCmdType)
					{
						case ConfigData.ConfigRelayAction.enumRelayCommandType.RELAY_CMD_OPEN:
						{
							fillStruct.IOStatementType = (int) DebugSupport.enumControlType.CF_IO_COMMAND_RESTRICTED;		
							fillStruct.State = (int)DebugSupport.enumBool.CFFALSE;
							break;
						}
						case ConfigData.ConfigRelayAction.enumRelayCommandType.RELAY_CMD_CLOSE:
						{
							fillStruct.IOStatementType = (int) DebugSupport.enumControlType.CF_IO_COMMAND_RESTRICTED;		
							fillStruct.State = (int)DebugSupport.enumBool.CFTRUE;
							break;
						}
						case ConfigData.ConfigRelayAction.enumRelayCommandType.RELAY_CMD_TOGGLE:
						{
							fillStruct.IOStatementType = (int) DebugSupport.enumControlType.CF_IO_COMMAND_RESTRICTED_TOGGLE;		
							fillStruct.State = (int)DebugSupport.enumBool.CFFALSE;			//do not care
							break;
						}
					}
					
					// TimeOut is always written as zero for relay commands.
					fillStruct.TimeOut = 0;
						
					actionOffset = WriteStructure ( fillStruct, actionOffset);
					
					//log
					if(logFile != null)
					{
						int offset = configRelayAction.Offset;
						int size = System.Runtime.InteropServices.Marshal.SizeOf( fillStruct );
						logFile.Write("{0:X8}:{1,3}:", offset, size);
						for(int i=offset; i<offset+size; i++)
						{
							logFile.Write("{0:X2} ",(byte)CFbuffer[i]);
						}
						logFile.WriteLine(":{0}:RELAYACTION", configRelayAction.XmlID);
					}
				}
				catch(Exception e)
				{
					throw new ConfigBinaryWriterException("{0}\nException in {1}",e.Message, DebugSupport.Trace.Function (this));
				}
			}

			/// <summary>
			/// Fills the caller's root struct in place without writing anything to the buffer; the
			/// caller writes it. The OEM and product id pointers are set only when those label
			/// objects exist.
			/// </summary>
			private void VisitRoot( ref S_CFROOT s_cfRoot, ConfigData.ConfigRoot cfRoot)
			{
				try
				{
					VisitObject(ref s_cfRoot.Object, cfRoot);
					
					s_cfRoot.Signature = rootSignature;
					s_cfRoot.CF_Version_Major = cfRoot.VersionMajor;
					s_cfRoot.CF_Version_Minor = cfRoot.VersionMinor;

					if (cfRoot.CFoemId != null)
					{
						s_cfRoot.OemId = cfRoot.CFoemId.Offset;
					}

					if (cfRoot.CFproductId != null)
					{
						s_cfRoot.ProductId = cfRoot.CFproductId.Offset;
					}
				}
				catch(Exception e)
				{
					throw new ConfigBinaryWriterException("{0}\nException in {1}()", e.Message, DebugSupport.Trace.Function (this));
				}
			}

			/// <summary>
			/// Writes the script header at scriptOffset and the script data directly after it,
			/// padded to a 4-byte boundary. With a null Script only the header is written, and
			/// Length and cfData keep their defaults.
			/// </summary>
			public override void VisitScript(ConfigData.ConfigScriptObject scriptObject)
			{
				try
				{
					S_CFSCRIPT fillStruct = new S_CFSCRIPT();

					//if the script is empty, we dont need any place for the data
					int len = 0;

					scriptObject.Offset = scriptOffset;
					VisitObject ( ref fillStruct.Object, scriptObject);

					// The length counts one more than Script.Length, and that extra position is
					// included in Length and in the padding.
					int sLen = scriptObject.Script != null ? scriptObject.Script.Length + 1 : 0;

					if(scriptObject.Script != null)
					{
						fillStruct.Length = (uint)sLen;
						len = sLen;
						// The data starts right after the header, which is where the copy below
						// writes it.
						fillStruct.cfData = scriptOffset + System.Runtime.InteropServices.Marshal.SizeOf( fillStruct );
					}
						
					// scriptOffset now points past the header, so the copy below writes right
					// after it.
					scriptOffset = WriteStructure ( fillStruct, scriptOffset);
					
					// log
					if(logFile != null)
					{
						int offset = scriptObject.Offset;
						int size = System.Runtime.InteropServices.Marshal.SizeOf( fillStruct );
						logFile.Write("{0:X8}:{1,3}:", offset, size);
						for(int i=offset; i<offset+size; i++)
						{
							logFile.Write("{0:X2} ",(byte)CFbuffer[i]);
						}
						logFile.WriteLine(":{0}:SCRIPT", scriptObject.XmlID );
					}

					if (scriptObject.Script != null)
					{
						// The copy fills only Script.Length entries; the extra counted position is
						// not written here.
						scriptObject.Script.CopyTo(CFbuffer, scriptOffset);

						// Example: Script.Length 10 gives len 11, padded to 12; Script.Length 11
						// gives exactly 12 and no padding; an empty Script still takes 4.
						if (len % 4 != 0)
						{
							len += 4 - len % 4;
						}
						scriptOffset += len;

					}
				}
				catch(Exception e)
				{
					throw new ConfigBinaryWriterException("{0}\nException in {1}",e.Message, DebugSupport.Trace.Function (this));
				}
			}

			/// <summary>
			/// Writes a serial command header at actionOffset followed by the raw command bytes,
			/// padded to a 4-byte boundary, and advances actionOffset past both. alreadyStored
			/// makes later visits no-ops, so the action keeps its first offset.
			/// </summary>
			public override void VisitSerialAction(ConfigData.ConfigSerialAction configSerialAction)
			{
				try
				{
					if(!configSerialAction.alreadyStored)
					{
						//
						// write IO command struct w/ discrete device parameters
						//

						S_CFSERIALCOMMAND fillStruct = new S_CFSERIALCOMMAND();
					
						configSerialAction.Offset  = actionOffset;
						FillFunction (ref fillStruct.Statement, configSerialAction, false);
						// Both extension flags are set whether or not a name id is present.
						fillStruct.Statement.Action.ExtensionCount |= (byte)(S_CFOBJECT.enumExtensionFlags.HAS_NAME | S_CFOBJECT.enumExtensionFlags.HAS_EXTRAOBJECT);

						if (configSerialAction.NameId >= 0)
						{
							fillStruct.Statement.Name = Writer.configData.GetLabel(configSerialAction.NameId).Offset;
						}

						fillStruct.Speed = (byte)configSerialAction.Speed;
						fillStruct.Parity = (byte)configSerialAction.Parity;
						fillStruct.DataBits = (byte)configSerialAction.DataBits;
						fillStruct.StopBits = (byte)configSerialAction.StopBits;
					
						//If action is a READ make sure LEN tag is filled correctly
						if(configSerialAction.CommandType == ConfigData.ConfigSerialAction.CF_SerialStatementTypes.SERIAL_READ)
						{
							// Length is filled only for SERIAL_READ; other command types keep its
							// default.
							fillStruct.Length = (ushort)configSerialAction.CommandLen;
						}
					
						fillStruct.Expire = (uint)configSerialAction.CommandExpiryTime;
						fillStruct.SerialStatementType = (byte)configSerialAction.CommandType;
						fillStruct.TimeOut = (uint)configSerialAction.CommandTimeOut;
						// Count is always 1 here.
						fillStruct.Count = 1;
						fillStruct.WhilePressed = configSerialAction.WhilePressed;
						// DataSize is the unpadded byte count, and 0 when there is no command.
						fillStruct.DataSize = (ushort)(configSerialAction.SerialCommand != null ? configSerialAction.SerialCommand.Length : 0);
						fillStruct.Delay = (ushort)configSerialAction.RepeatDelay;

						// Needed only for UIRC ops
						fillStruct.cfData = actionOffset + System.Runtime.InteropServices.Marshal.SizeOf( fillStruct );

						// no PE device so far, GC and CF use CID ;
						fillStruct.cfDevice = deviceOffset + Writer.configData.GetDevice(configSerialAction.DeviceId).Offset;	
					
						// The returned cursor is the cfData position set above, where the command
						// bytes are copied next.
						actionOffset = WriteStructure ( fillStruct, actionOffset);
					
						// log
						if(logFile != null)
						{
							int offset = configSerialAction.Offset;
							int size = System.Runtime.InteropServices.Marshal.SizeOf( fillStruct );
							logFile.Write("{0:X8}:{1,3}:", offset, size);
							for(int i=offset; i<offset+size; i++)
							{
								logFile.Write("{0:X2} ",(byte)CFbuffer[i]);
							}
							logFile.WriteLine(":{0}:SERIALACTION", configSerialAction.XmlID);
						}

						if(configSerialAction.SerialCommand != null)
						{
							configSerialAction.SerialCommand.CopyTo(CFbuffer, actionOffset);

							int len = configSerialAction.SerialCommand.Length;
							// resize to next aligned address
							if (len%4 > 0)
							{
								// Example: a 5-byte command takes 8 bytes, and an 8-byte one stays
								// at 8.
								len += 4-(len%4);
							}

							if(logFile != null)
							{
								int offset = actionOffset;
								int size = len;
								logFile.Write("{0:X8}:{1,3}:", offset, size);
								for(int i=offset; i<offset+size; i++)
								{
									logFile.Write("{0:X2} ",(byte)CFbuffer[i]);
								}
								logFile.WriteLine(":{0}:SERIALACTIONCOMMAND", configSerialAction.XmlID);
							}
										
							// Moving past the padded length keeps the next action 4-byte aligned.
							actionOffset += (int)len;
						}

						configSerialAction.alreadyStored = true;
					}
				}
				catch(Exception e)
				{
					throw new ConfigBinaryWriterException("{0}\nException in {1}",e.Message, DebugSupport.Trace.Function (this));
				}
			}
		}
	}
}
