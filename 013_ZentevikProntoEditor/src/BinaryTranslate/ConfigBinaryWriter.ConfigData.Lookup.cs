/*
 * Keeps the configuration's objects in per-kind maps: labels, actions, pages, items, bitmaps,
 * scripts, fonts and devices are keyed by integer ID, while sound files, font files and script
 * libraries are keyed by file path. Each ID-keyed kind has a parallel "Initialized" map, so a
 * lookup with an initialize flag can either create a placeholder for a forward reference or mark
 * the entry as defined, and it reports a second definition through alreadyInitialized. Strict
 * getters throw for unknown IDs, content searches scan the values, and new IDs are one above the
 * largest key. FindOrCreate helpers chain search, ID allocation and creation, and CheckActions
 * prunes actions whose targets are missing. Every failure is rethrown as
 * ConfigBinaryWriterException carrying the caller trace and the key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Reflection;

using System.Drawing.Design;

using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;


namespace Zentevik.Pronto.Editor.BinaryTranslate
{
    public partial class ConfigBinaryWriter
    {
        public partial class ConfigData
        {
            /// <summary>
            /// Returns the label for labelID and creates an empty one with CFtype 100 if the ID is
            /// unknown. Calls with initialize false only make sure the entry exists. A call with
            /// initialize true marks it as defined, and a later call with initialize true sets
            /// alreadyInitialized. For example, a reference creates ID 5 with a flag of false, the
            /// first definition turns the flag to true, and a second definition reports
            /// alreadyInitialized = true.
            /// </summary>
            public CFstring GetLabel(int labelID, bool initialize, out bool alreadyInitialized)
            {
                try
                {
                    CFstring item = null;
                    bool alreadyInitialized2 = false;

                    alreadyInitialized = false;
                    // A missing ID gets a new object whose flag is the caller's initialize value,
                    // so the new entry is never reported as already initialized.
                    if(labels.TryGetValue(labelID, out item) == false)
                    {
                        item = new CFstring(this);
                        item.XmlID = labelID;
                        item.CFtype = 100;
                        labels.Add(labelID, item);
                        labelsInitialized.Add(labelID, initialize);
                    }
                    else
                    {
                        // For an existing entry a call with initialize false changes nothing; only
                        // a definition checks and updates the flag.
                        if(initialize == true)
                        {
                            // If the flag map has no entry, TryGetValue leaves alreadyInitialized2
                            // false, and the label is then treated as not yet defined.
                            labelsInitialized.TryGetValue(labelID, out alreadyInitialized2);
                            if(alreadyInitialized2 == true)
                            {
                                alreadyInitialized = true;
                            }
                            else
                            {
                                labelsInitialized[labelID] = initialize;
                            }
                        }
                    }
                    return item;
                }
                catch(Exception ex)
                {
                    // Errors, including the ones thrown inside this try, are wrapped again with
                    // the original message first, so nested calls build up a chain of trace lines.
                    throw new ConfigBinaryWriterException("{0}\nException in {1}, 'labelID' = {2}", ex.Message, DebugSupport.Trace.Function(this), labelID);
                }
            }
            /// <summary>
            /// Strict lookup that never creates anything; use it only after the label has been
            /// registered through one of the creating calls.
            /// </summary>
            public CFstring GetLabel(int labelID)
            {
                try
                {
                    CFstring    item;

                    if(labels.TryGetValue(labelID, out item) == false)
                    {
                        // This exception is caught by the catch below and rethrown with the trace
                        // and ID added.
                        throw new ConfigBinaryWriterException("Uninitialised label requested with ID  {0}", labelID);
                    }
                    return item;
                }
                catch(Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}, 'labelID' = {2}", ex.Message, DebugSupport.Trace.Function(this), labelID);
                }
            }
            /// <summary>
            /// Linear search by text through all labels, comparing GetLabel() with ==, which is an
            /// ordinal string comparison. When several labels hold the same text, the one the scan
            /// meets first wins. With no match the result is null and id is 0, so callers must test
            /// for null and not for id.
            /// </summary>
            public CFstring GetLabel(string label, out int id)
            {
                CFstring    item;

                try
                {
                    item = null;
                    id = 0;
                    
                    foreach(int idx in labels.Keys)
                    {
                        if(labels[idx].GetLabel() == label)
                        {
                            item = labels[idx];
                            id = idx;
                            break;
                        }
                    }
                    return item;
                }
                catch(Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}, 'label' = {2}", ex.Message, DebugSupport.Trace.Function(this), label);
                }
            }
            /// <summary>
            /// Allocates the next free label ID as the largest existing key plus one. An empty
            /// table gives 1, and keys {3, 7} give 8. Gaps are never reused, and because the scan
            /// starts from 0, negative keys never affect the result.
            /// </summary>
            public int GetNewLabelId()
            {
                int itemID = 0;
                
                foreach(int idx in labels.Keys)
                {
                    if(idx > itemID)
                    {
                        itemID = idx;
                    }
                }
                return itemID + 1;
            }
            /// <summary>
            /// Returns the ID of the label with this text and adds one when none exists. Null or
            /// empty text returns -1 and adds nothing, so callers store -1 for an absent name.
            /// </summary>
            public int FindOrCreateLabel(string label)
            {
                int labelIdx;
                try
                {
                    labelIdx = -1;
                    if(label != null && label.Length > 0)
                    {
                        // On a miss the search sets labelIdx to 0, which the next line replaces
                        // with a fresh ID.
                        if(GetLabel(label, out labelIdx) == null)
                        {
                            labelIdx = GetNewLabelId();
                            bool    initialize = true, alreadyInitialized;
                            // Passing initialize true registers the new label as defined at once,
                            // so a later definition with the same ID would be reported as a
                            // duplicate.
                            CFstring    labelItem = GetLabel(labelIdx, initialize, out alreadyInitialized);
                            labelItem.SetLabel(label);
                        }
                    }
                    return labelIdx;
                }
                catch(Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1} for label '{2}'", ex.Message, DebugSupport.Trace.Function(this), label);
                }
            }

            /// <summary>
            /// Same placeholder and definition scheme as the label lookup, but the class that is
            /// created depends on actionType. The type code is checked only when the ID is new, so
            /// an unknown code for an existing ID does not throw.
            /// </summary>
            public Action GetAction(int actionID, int actionType, bool initialize, out bool alreadyInitialized)
            {
                Action      item;
                bool        alreadyInitialized2;

                try
                {
                    alreadyInitialized2 = false;
                    alreadyInitialized = false;
                    if(actions.TryGetValue(actionID, out item) == false)
                    {
                        // Maps each action type code to its class; any code not listed here
                        // throws, and nothing is added to either map.
                        switch(actionType)
                        {
                            case 306 :
                                item = new ConfigDelay(this);
                                break;
                            case 305 :
                                item = new ConfigJump(this);
                                break;
                            case 308 :
                                item = new ConfigActivityJump(this);
                                break;
                            case 304 :
                                item = new ConfigSpecialAction(this);
                                break;
                            case 354 :
                                item = new ConfigSerialAction(this);
                                break;
                            case 351 :
                                item = new ConfigIRcode(this);
                                break;
                            case 307 :
                                item = new ConfigSoundAction(this);
                                break;
                            case 356 :
                                item = new ConfigPowerSenseAction(this);
                                break;
                            case 355 :
                                item = new ConfigRelayAction(this);
                                break;
                            case 302 :
                                item = new ConfigButtonAlias(this);
                                break;
                            case 303 :
                                item = new ConfigKeyAlias(this);
                                break;
                            default :
                                throw new ConfigBinaryWriterException("Error in {0}\nunknown action type {1}", DebugSupport.Trace.Function(this), actionType);
                        }
                        // The type code is stored on the object so it always matches the class
                        // chosen above.
                        item.CFtype = actionType;
                        item.XmlID = actionID;
                        actions.Add(actionID, item);
                        actionsInitialized.Add(actionID, initialize);
                    }
                    else
                    {
                        if(initialize == true)
                        {
                            actionsInitialized.TryGetValue(actionID, out alreadyInitialized2);
                            if(alreadyInitialized2 == true)
                            {
                                alreadyInitialized = true;
                            }
                            else
                            {
                                // A placeholder created earlier by a reference keeps its original
                                // class, but on its first definition its CFtype takes the defining
                                // call's type. For example, a placeholder created as 305 and then
                                // defined with 306 stays a ConfigJump object with CFtype 306.
                                item.CFtype = actionType;
                                actionsInitialized[actionID] = initialize;
                            }
                        }
                    }
                    return item;
                }
                catch(Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}, 'actionID' = {2}", ex.Message, DebugSupport.Trace.Function(this), actionID);
                }
            }
            /// <summary>
            /// Strict lookup; an unknown ID throws and is wrapped again by the catch with the
            /// trace.
            /// </summary>
            public Action GetAction(int actionID)
            {
                try
                {
                    Action      item;

                    if(actions.TryGetValue(actionID, out item) == false)
                    {
                        throw new ConfigBinaryWriterException("Error in {0}. Action with id = {1} not found", DebugSupport.Trace.Function(this), actionID);
                    }
                    return item;
                }
                catch(Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}, 'actionID' = {2}", ex.Message, DebugSupport.Trace.Function(this), actionID);
                }
            }
            /// <summary>
            /// Largest action key plus one; an empty table gives 1.
            /// </summary>
            public int GetNewActionId()
            {
                int id = 0;

                foreach(int idx in actions.Keys)
                {
                    if(idx > id)
                    {
                        id = idx;
                    }
                }
                return id + 1;
            }

            /// <summary>
            /// Walks all keys one by one and returns true on the first equal ID, and false for an
            /// empty table.
            /// </summary>
            public bool ActionIdExists(int id)
            {
                bool exists = false;
                
                foreach(int idx in actions.Keys)
                {
                    if(id == idx)
                    {
                        exists = true;
                        break;
                    }
                }
                return exists;
            }

            /// <summary>
            /// Removes the action from both the object map and the flag map, so a later lookup for
            /// this ID creates a fresh placeholder.
            /// </summary>
            public void RemoveAction(int actionId)
            {
                try
                {
                    actions.Remove(actionId);
                    actionsInitialized.Remove(actionId);
                }
                catch(Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}, 'moduleId' = {2}", ex.Message, DebugSupport.Trace.Function(this), actionId);
                }
            }

            /*----- PAGES --------------------------------------------------------------------------------------------*/
            /*--------------------------------------------------------------------------------------------------------*/
            private Page GetPage(int pageID, bool initialize, out bool alreadyInitialized)
            {
                // Page lookup for internal callers with the same placeholder and definition flags
                // as labels. A new page always gets CFtype 403.
                try
                {
                    Page    item = null;
                    bool    alreadyInitialized2 = false;

                    alreadyInitialized = false;
                    // Unknown page IDs are added at once, so a jump can name a page before the
                    // page itself is read.
                    if(pages.TryGetValue(pageID, out item) == false)
                    {
                        item = new Page(this);
                        item.XmlID = pageID;
                        item.CFtype = 403;  // PageTriplet
                        pages.Add(pageID, item);
                        pagesInitialized.Add(pageID, initialize);
                    }
                    else
                    {
                        if(initialize == true)
                        {
                            pagesInitialized.TryGetValue(pageID, out alreadyInitialized2);
                            if(alreadyInitialized2 == true)
                            {
                                alreadyInitialized = true;
                            }
                            else
                            {
                                pagesInitialized[pageID] = initialize;
                            }
                        }                        
                    }
                    return item;
                }
                catch(Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}, 'pageID' = {2}", ex.Message, DebugSupport.Trace.Function(this), pageID);
                }
            }
            /// <summary>
            /// Public strict page lookup; it throws for IDs that were never created by the private
            /// overload.
            /// </summary>
            public Page GetPage(int pageID)
            {
                try
                {
                    Page        item;

                    if(pages.TryGetValue(pageID, out item) == false)
                    {
                        throw new ConfigBinaryWriterException("Uninitialised page requested with ID  {0}", pageID);
                    }
                    return item;
                }
                catch(Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}, 'pageID' = {2}", ex.Message, DebugSupport.Trace.Function(this), pageID);
                }
            }
            /// <summary>
            /// Largest page key plus one; an empty table gives 1.
            /// </summary>
            public int GetNewPageId()
            {
                int id = 0;

                foreach(int idx in pages.Keys)
                {
                    if(idx > id)
                    {
                        id = idx;
                    }
                }
                return id + 1;
            }

            /*----- ITEMS --------------------------------------------------------------------------------------------*/
            /*--------------------------------------------------------------------------------------------------------*/
            private Item GetItem(int itemID, int itemType, bool initialize, out bool alreadyInitialized)
            {
                // Item lookup for internal callers; the class is chosen from itemType only when
                // the ID is new.
                Item    item = null;
                bool    alreadyInitialized2 = false;

                try
                {
                    alreadyInitialized = false;
                    if(items.TryGetValue(itemID, out item) == false)
                    {
                        // Only three item type codes are known here, and every other code throws.
                        switch (itemType)
                        {
                            case 501 :
                                item = new RealButton(this);
                                break;
                            case 507 :
                                item = new RealPanel(this);
                                break;
                            case 508 :
                                item = new RealStatusField(this);
                                break;
                            default :
                                throw new ConfigBinaryWriterException("Error in {0}\nunknown item type {1}", DebugSupport.Trace.Function(this), itemType);
                        }
                        item.CFtype = itemType;
                        item.XmlID = itemID;
                        items.Add(itemID, item);
                        itemsInitialized.Add(itemID, initialize);
                    }
                    else
                    {
                        if(initialize == true)
                        {
                            itemsInitialized.TryGetValue(itemID, out alreadyInitialized2);
                            if(alreadyInitialized2 == true)
                            {
                                alreadyInitialized = true;
                            }
                            else
                            {
                                // As with actions, the first definition replaces the type code of
                                // a placeholder but keeps the object created at reference time.
                                item.CFtype = itemType;
                                itemsInitialized[itemID] = initialize;
                            }
                        }
                    }
                    return item;
                }
                catch(Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}, 'itemID' = {2}", ex.Message, DebugSupport.Trace.Function(this), itemID);
                }
            }
            /// <summary>
            /// Strict item lookup; it throws for unknown IDs.
            /// </summary>
            public Item GetItem(int itemID)
            {
                try
                {
                    Item    item;

                    if(items.TryGetValue(itemID, out item) == false)
                    {
                        throw new ConfigBinaryWriterException("Uninitialised item requested with ID  {0}", itemID);
                    }
                    return item;
                }
                catch(Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}, 'itemID' = {2}", ex.Message, DebugSupport.Trace.Function(this), itemID);
                }
            }
            /// <summary>
            /// Largest item key plus one; an empty table gives 1.
            /// </summary>
            public int GetNewItemId()
            {
                int id = 0;

                foreach(int idx in items.Keys)
                {
                    if(idx > id)
                    {
                        id = idx;
                    }
                }
                return id + 1;
            }
            /*----- BITMAPS --------------------------------------------------------------------------------------------*/
            /*--------------------------------------------------------------------------------------------------------*/
            private ConfigBitmap GetBitmap(int bitmapID, bool initialize, out bool alreadyInitialized)
            {
                // Bitmap lookup for internal callers with placeholder and definition flags; a new
                // bitmap gets only its XmlID here.
                try
                {
                    ConfigBitmap    item = null;
                    bool    alreadyInitialized2 = false;

                    alreadyInitialized = false;
                    if(bitmaps.TryGetValue(bitmapID, out item) == false)
                    {
                        item = new ConfigBitmap(this);
                        item.XmlID = bitmapID;
                        bitmaps.Add(bitmapID, item);
                        bitmapsInitialized.Add(bitmapID, initialize);
                    }
                    else
                    {
                        if(initialize == true)
                        {
                            bitmapsInitialized.TryGetValue(bitmapID, out alreadyInitialized2);
                            if(alreadyInitialized2 == true)
                            {
                                alreadyInitialized = true;
                            }
                            else
                            {
                                bitmapsInitialized[bitmapID] = initialize;
                            }
                        }                        
                    }
                    return item;
                }
                catch(Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}, 'bitmapID' = {2}", ex.Message, DebugSupport.Trace.Function(this), bitmapID);
                }
            }
            /// <summary>
            /// Strict bitmap lookup; it throws for unknown IDs.
            /// </summary>
            public ConfigBitmap GetBitmap(int bitmapID)
            {
                try
                {
                    ConfigBitmap    item;
                   
                    if(bitmaps.TryGetValue(bitmapID, out item) == false)
                    {
                        throw new ConfigBinaryWriterException("Uninitialised bitmap requested with ID  {0}", bitmapID);
                    }
                    return item;
                }
                catch(Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}, 'bitmapID' = {2}", ex.Message, DebugSupport.Trace.Function(this), bitmapID);
                }
            }
            /// <summary>
            /// Finds a bitmap by source file and requested resize size, so one file used at two
            /// sizes gives two separate entries. For example, "a.png" at 100x50 does not match an
            /// entry for "a.png" at 200x100. With no match the result is null and id is 0.
            /// </summary>
            public ConfigBitmap GetBitmap(string filename, int resizeWidth, int resizeHeight, out int id)
            {
                try
                {
                    ConfigBitmap item = null;
                    id = 0;
                    
                    foreach(int idx in bitmaps.Keys)
                    {
                        item = bitmaps[idx];
                        // All three values must match; filenames are compared with ==, which is
                        // ordinal and case-sensitive.
                        if(item.DataFilename == filename && item.ResizeWidth == resizeWidth && item.ResizeHeight == resizeHeight)
                        {
                            id = idx;
                            break;
                        }
                        // Clearing item after each miss is what makes the method return null when
                        // the loop ends without a match.
                        item = null;
                    }
                    return item;
                }
                catch(Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}, 'filename' = {2}", ex.Message, DebugSupport.Trace.Function(this), filename);
                }                    
            }
            /// <summary>
            /// Largest bitmap key plus one; an empty table gives 1.
            /// </summary>
            public int GetNewBitmpaId()
            {
                int id = 0;

                foreach(int idx in bitmaps.Keys)
                {
                    if(idx > id)
                    {
                        id = idx;
                    }
                }
                return id + 1;
            }
            /*----- SCRIPTS --------------------------------------------------------------------------------------------*/
            /*----------------------------------------------------------------------------------------------------------*/
            private ConfigScriptObject GetScriptObject(int scriptID, bool initialize, out bool alreadyInitialized)
            {
                // Script lookup for internal callers; a new script object gets CFtype 107 and the
                // usual flags.
                try
                {
                    ConfigScriptObject  item = null;
                    bool    alreadyInitialized2 = false;

                    alreadyInitialized = false;
                    if(scripts.TryGetValue(scriptID, out item) == false)
                    {
                        item = new ConfigScriptObject(this);
                        item.CFtype = 107;
                        item.XmlID = scriptID;
                        scripts.Add(scriptID, item);
                        scriptsInitialized.Add(scriptID, initialize);
                    }
                    else
                    {
                        if(initialize == true)
                        {
                            scriptsInitialized.TryGetValue(scriptID, out alreadyInitialized2);
                            if(alreadyInitialized2 == true)
                            {
                                alreadyInitialized = true;
                            }
                            else
                            {
                                scriptsInitialized[scriptID] = initialize;
                            }
                        }                        
                    }
                    return item;
                }
                catch(Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}, 'scriptID' = {2}", ex.Message, DebugSupport.Trace.Function(this), scriptID);
                }
            }
            /// <summary>
            /// Strict script lookup; it throws for unknown IDs.
            /// </summary>
            public ConfigScriptObject GetScriptObject(int scriptID)
            {
                try
                {
                    ConfigScriptObject      item;

                    if(scripts.TryGetValue(scriptID, out item) == false)
                    {
                        throw new ConfigBinaryWriterException("Uninitialised script requested with ID  {0}", scriptID);
                    }
                    return item;
                }
                catch(Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}, 'scriptID' = {2}", ex.Message, DebugSupport.Trace.Function(this), scriptID);
                }
            }
            /// <summary>
            /// Finds a script object whose text equals the given script, so identical script texts
            /// can share one ID. With no match the result is null and id is 0.
            /// </summary>
            public ConfigScriptObject GetScriptObject(string script, out int id)
            {
                try
                {
                    ConfigScriptObject item = null;
                    id = 0;

                    foreach(int idx in scripts.Keys)
                    {
                        item = scripts[idx];
                        // The comparison is exact and ordinal, so scripts that differ only in
                        // whitespace or case count as different.
                        if(item.ScriptText == script)
                        {
                            id = idx;
                            break;
                        }
                        item = null;
                    }
                    return item;
                }
                catch(Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}, 'script' = {2}", ex.Message, DebugSupport.Trace.Function(this), script);
                }
            }
            /// <summary>
            /// Largest script key plus one; an empty table gives 1.
            /// </summary>
            public int GetNewScriptId()
            {
                int id = 0;

                foreach(int idx in scripts.Keys)
                {
                    if(idx > id)
                    {
                        id = idx;
                    }
                }
                return id + 1;
            }

            /*----- FONTS --------------------------------------------------------------------------------------------*/
            /*----------------------------------------------------------------------------------------------------------*/
            public CFfont GetFont(int fontID, bool initialize, out bool alreadyInitialized)
            {
                // Font lookup with placeholder and definition flags; a new font gets CFtype 106
                // and no name, size or path yet.
                try
                {
                    CFfont  item = null;
                    bool    alreadyInitialized2 = false;

                    alreadyInitialized = false;
                    if(fonts.TryGetValue(fontID, out item) == false)
                    {
                        item = new CFfont(this);
                        item.XmlID = fontID;
                        item.CFtype = 106;
                        fonts.Add(fontID, item);
                        fontsInitialized.Add(fontID, initialize);
                    }
                    else
                    {
                        if(initialize == true)
                        {
                            fontsInitialized.TryGetValue(fontID, out alreadyInitialized2);
                            if(alreadyInitialized2 == true)
                            {
                                alreadyInitialized = true;
                            }
                            else
                            {
                                fontsInitialized[fontID] = initialize;
                            }
                        }
                    }
                    return item;
                }
                catch(Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}, 'fontID' = {2}", ex.Message, DebugSupport.Trace.Function(this), fontID);
                }
            }
            /// <summary>
            /// Strict font lookup; it throws for unknown IDs.
            /// </summary>
            public CFfont GetFont(int fontID)
            {
                try
                {
                    CFfont      item;

                    if(fonts.TryGetValue(fontID, out item) == false)
                    {
                        throw new ConfigBinaryWriterException("Uninitialised font requested with ID  {0}", fontID);
                    }
                    return item;
                }
                catch(Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}, 'fontID' = {2}", ex.Message, DebugSupport.Trace.Function(this), fontID);
                }
            }
            /// <summary>
            /// Finds a font by name, size and file path. The name is resolved through the label
            /// table, so every stored font must already have a registered NameId.
            /// </summary>
            public CFfont GetFont(string fontName, int fontSize, string fontFilePath, out int id)
            {
                try
                {
                    CFfont item = null;
                    id = 0;

                    foreach(int idx in fonts.Keys)
                    {
                        item = fonts[idx];
                        // GetLabel(int) throws for an unregistered NameId, and the catch then
                        // turns the whole search into an exception instead of a null result.
                        if(GetLabel(item.NameId).Label == fontName && item.Size == fontSize && item.FontFilePath == fontFilePath)
                        {
                            id = idx;
                            break;
                        }
                        item = null;
                    }
                    return item;
                }
                catch(Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}, 'font name' = {2}, font size = {3}", ex.Message, DebugSupport.Trace.Function(this), fontName, fontSize);
                }
            }
            /// <summary>
            /// Largest font key plus one; an empty table gives 1.
            /// </summary>
            public int GetNewFontId()
            {
                int id = 0;

                foreach(int idx in fonts.Keys)
                {
                    if(idx > id)
                    {
                        id = idx;
                    }
                }
                return id + 1;
            }
            /// <summary>
            /// Returns the ID of a matching font or builds a new one, with its name and file name
            /// stored as label IDs. A null or empty fontName returns -1 and creates nothing.
            /// </summary>
            public int FindOrCreateFont(string fontName, int fontSize, string fontFilePath, string fontFilename)
            {
                int fontIdx;
                try
                {
                    fontIdx = -1;
                    bool initialize;
                    if(fontName != null && fontName.Length > 0)
                    {
                        // On a miss the search sets fontIdx to 0, which is then replaced with a
                        // fresh ID.
                        if(GetFont(fontName, fontSize, fontFilePath, out fontIdx) == null)
                        {
                            fontIdx = GetNewFontId();
                            initialize = true;
                            bool alreadyInitialized;
                            // The font is registered as defined before its fields are filled, so a
                            // repeat call with the same values finds this entry in the search.
                            CFfont fontItem = GetFont(fontIdx, initialize, out alreadyInitialized);
                            // FindOrCreateLabel reuses an existing label with the same text, so
                            // fonts sharing a name share one label ID.
                            fontItem.NameId = FindOrCreateLabel(fontName);
                            fontItem.Size = fontSize;
                            // An empty or null fontFilename gives -1 here, because
                            // FindOrCreateLabel returns -1 for such text.
                            fontItem.FontFilenameId = FindOrCreateLabel(fontFilename);
                            fontItem.FontFilePath = fontFilePath;
                        }
                    }
                    return fontIdx;
                }
                catch(Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}, 'font name' = {2}, font size = {3}", ex.Message, DebugSupport.Trace.Function(this), fontName, fontSize);
                }
            }

            /// <summary>
            /// Clears the caller's list and then fills it with the font file elements keyed by
            /// path, not with the CFfont entries.
            /// </summary>
            public void GetAllFontElements(ref List<FontFileElement> fontElements)  // no exception
            {
                fontElements.Clear();
                foreach(FontFileElement fontElement in filePathsAndFonts.Values)
                {
                    fontElements.Add(fontElement);
                }
            }

            /*----- Sounds ------------------------------------------------------------------------------------------*/
            /*-------------------------------------------------------------------------------------------------------*/
            public SoundElement GetSoundElement(string filePath)
            {
                // Returns the sound for a file path and creates it on first use, with its size
                // read from the file. For an empty path, or for a file that does not exist, it
                // returns null and keeps nothing in the map, so a later call checks the disk
                // again.
                try
                {
                    SoundElement    sound;

                    if(filenamesAndSounds.TryGetValue(filePath, out sound) == false)
                    {
                        // The path check comes after the map lookup, so an empty path that is not
                        // in the map falls through and returns null.
                        if(filePath != null && filePath.Length > 0)
                        {
                            sound = new SoundElement(this);
                            filenamesAndSounds.Add(filePath, sound);
                            sound.CFtype = 103;
                            sound.FilePath = filePath;
                            // The entry is added before the existence check and is taken out again
                            // below when the file is missing.
                            FileInfo info = new FileInfo(filePath);
                            if(info.Exists)
                            {
                                // The file length is cast to int; this covers files up to
                                // int.MaxValue bytes.
                                sound.Size = (int)info.Length;
                            }
                            else
                            {
                                filenamesAndSounds.Remove(filePath);
                                sound = null;
                            }
                        }
                    }
                    return sound;
                }
                catch(Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}\n'filePath' = {2}", ex.Message, DebugSupport.Trace.Function(this), filePath);
                }
            }
            /// <summary>
            /// Returns the font file element for a path and creates it on first use. The
            /// fontFilenameId given on later calls for the same path is ignored.
            /// </summary>
            public FontFileElement GetFontElement(string filePath, int fontFilenameId)
            {
                try
                {
                    FontFileElement fontElement;

                    if(filePathsAndFonts.TryGetValue(filePath, out fontElement) == false)
                    {
                        fontElement = new FontFileElement(this);
                        filePathsAndFonts.Add(filePath, fontElement);
                        // Font files use CFtype 108, the same code given to script libraries
                        // below.
                        fontElement.CFtype = 108;
                        fontElement.FilePath = filePath;
                        // There is no existence check here; reading Length on a missing file
                        // throws, and the catch reports it with the path.
                        FileInfo info = new FileInfo(filePath);
                        fontElement.Size = (int)info.Length;
                        fontElement.FilenameId = fontFilenameId;
                    }
                    return fontElement;
                }
                catch(Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}\n'filePath' = {2}", ex.Message, DebugSupport.Trace.Function(this), filePath);
                }
            }
            /*----- DEVICES --------------------------------------------------------------------------------------------*/
            /*----------------------------------------------------------------------------------------------------------*/
            public ConfigDevice GetDevice(int deviceID, DeviceControlType deviceType, bool initialize, out bool alreadyInitialized)
            {
                // Device lookup with placeholder and definition flags. The control type sets
                // CFtype only when the device is new, and for an existing ID the deviceType is not
                // checked.
                try
                {
                    ConfigDevice item = null;
                    bool alreadyInitialized2 = false;

                    alreadyInitialized = false;
                    if(devices.TryGetValue(deviceID, out item) == false)
                    {
                        item = new ConfigDevice(this);
                        item.XmlID = deviceID;
                        // Only IR and serial control types can create a device; any other value
                        // throws before anything is added.
                        if(deviceType == DeviceControlType.IR)
                        {
                            item.CFtype = 408;  // DeviceTripletIR
                        }
                        else if(deviceType == DeviceControlType.Serial)
                        {
                            item.CFtype = 407;  // DeviceTripletSerial
                        }
                        else
                        {
                            throw new ConfigBinaryWriterException("Invalid DeviceControlType {0}", deviceType);
                        }
                        devices.Add(deviceID, item);
                        devicesInitialized.Add(deviceID, initialize);
                    }
                    else
                    {
                        if(initialize == true)
                        {
                            devicesInitialized.TryGetValue(deviceID, out alreadyInitialized2);
                            if(alreadyInitialized2 == true)
                            {
                                alreadyInitialized = true;
                            }
                            else
                            {
                                devicesInitialized[deviceID] = initialize;
                            }
                        }
                    }
                    return item;
                }
                catch(Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}, 'deviceID' = {2}", ex.Message, DebugSupport.Trace.Function(this), deviceID);
                }
            }
            /// <summary>
            /// Strict device lookup; it throws for unknown IDs.
            /// </summary>
            public ConfigDevice GetDevice(int deviceID)
            {
                try
                {
                    ConfigDevice device;

                    if(devices.TryGetValue(deviceID, out device) == false)
                    {
                        throw new ConfigBinaryWriterException("Uninitialised device requested with ID  {0}", deviceID);
                    }
                    return device;
                }
                catch(Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}, 'deviceID' = {2}", ex.Message, DebugSupport.Trace.Function(this), deviceID);
                }
            }
            /// <summary>
            /// The parameter has the same name as the field, so the field is reached through
            /// this.devices; the caller's list is cleared and then filled with every device.
            /// </summary>
            public void GetAllDevices(ref List<ConfigDevice> devices)  // no exception
            {
                devices.Clear();
                foreach(ConfigDevice device in this.devices.Values)
                {
                    devices.Add(device);
                }
            }

            /*----- Libraries ------------------------------------------------------------------------------------------*/
            /*----------------------------------------------------------------------------------------------------------*/
            public ScriptFileElement GetScriptLibrary(string filePath)
            {
                // Returns the script library for a file path and creates it on first use, with its
                // size taken from the file and its file name added as a label.
                try
                {
                    ScriptFileElement    library;

                    if(libraries.TryGetValue(filePath, out library) == false)
                    {
                        FileInfo info = new FileInfo(filePath);
                        // Extension includes the leading dot, so Substring(1) drops it before a
                        // case-insensitive match against the protected library extension. For
                        // example, "lib.ABC" is compared as "ABC". A path with no extension yields
                        // an empty Extension, and Substring(1) then throws.
                        if(info.Extension.Substring(1).Equals(LibraryScriptProtected.EXTENSION, StringComparison.InvariantCultureIgnoreCase))
                        {
                            library = new ScriptUTF8EncryptedFileElement(this);
                        }
                        else
                        {
                            library = new ScriptUTF8FileElement(this);
                        }
                        libraries.Add(filePath, library);
                        library.CFtype = 108;
                        library.FilePath = filePath;
                        library.Size = (int)info.Length;
                        // The label holds the file name with its extension but without the
                        // directory, for example "lib.abc" for "C:\x\lib.abc".
                        library.FilenameId = FindOrCreateLabel(info.Name);
                    }
                    return library;
                }
                catch(Exception ex)
                {
                    throw new ConfigBinaryWriterException("{0}\nException in {1}\n'filePath' = {2}", ex.Message, DebugSupport.Trace.Function(this), filePath);
                }
            }
            /// <summary>
            /// Clears the caller's list and then fills it with every registered script library.
            /// </summary>
            public void GetAllScriptLibraries(ref List<ScriptFileElement> scriptLibraries)  // no exception
            {
                scriptLibraries.Clear();
                foreach(ScriptFileElement library in libraries.Values)
                {
                    scriptLibraries.Add(library);
                }
            }

            /// <summary>
            /// Removes actions whose targets are missing or empty: jumps to unknown modules or
            /// pages, IR codes with no code, and key aliases to unknown modules. Run it after all
            /// modules and pages are loaded, or valid forward references will be dropped.
            /// </summary>
            public void CheckActions()
            {
                try
                {
                    foreach(ActionList actionList in actionLists.Values)
                    {
                        foreach(Action action in actionList.Actions)
                        {
                            // The test uses the exact runtime type, so subclasses of these three
                            // classes are not checked.
                            if(action.GetType() == typeof(ConfigJump))
                            {
                                ConfigJump jump = action as ConfigJump;
                                Module    module;
                                Page      page;
                                // Only positive references are checked against the module map; 0
                                // and negative values pass unchanged.
                                if(jump.ModuleRef > 0)   // 0 is current module
                                {
                                    if(modules.TryGetValue(jump.ModuleRef, out module) == false)
                                    {
                                        // The action is removed and logged, and then the inner
                                        // loop stops, so each list loses at most one action per
                                        // call. Further bad actions in the same list stay until
                                        // CheckActions runs again.
                                        actionList.Actions.Remove(action);
                                        LogRemoveActionFromActionlist(action, actionList);
                                        break;
                                    }
                                }
                                // This runs only when the module check did not remove the action,
                                // so a jump with both a bad module and a bad page is logged once.
                                if(jump.PageRef > 0)
                                {
                                    if(pages.TryGetValue(jump.PageRef, out page) == false)
                                    {
                                        actionList.Actions.Remove(action);
                                        LogRemoveActionFromActionlist(action, actionList);
                                        break;
                                    }
                                }
                            }
                            else if(action.GetType() == typeof(ConfigIRcode))
                            {
                                ConfigIRcode    IRcode = action as ConfigIRcode;
                                // An IR action whose IRcode was never set is dropped, using the
                                // same remove, log and stop steps as a bad jump.
                                if(IRcode.IRcode == null)
                                {
                                    actionList.Actions.Remove(action);
                                    LogRemoveActionFromActionlist(action, actionList);
                                    break;
                                }
                            }
                            else if(action.GetType() == typeof(ConfigKeyAlias))
                            {
                                // Key aliases are checked only for their module reference, with
                                // the same rule that 0 or less is left alone.
                                ConfigKeyAlias  alias = action as ConfigKeyAlias;
                                Module          module;
                                if(alias.ModuleRef > 0)     // 0 is current module
                                {
                                    if(modules.TryGetValue(alias.ModuleRef, out module) == false)
                                    {
                                        actionList.Actions.Remove(action);
                                        LogRemoveActionFromActionlist(action, actionList);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                catch(Exception ex)
                {
                    // Any failure while scanning, including one from logging, is rethrown with
                    // only the trace and no ID.
                    throw new ConfigBinaryWriterException("{0}\nException in {1}", ex.Message, DebugSupport.Trace.Function(this));
                }
            }
        }
    }
}
