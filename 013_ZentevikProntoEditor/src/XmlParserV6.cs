/*
 * Reads and writes the version 6 configuration XML for the editor's data model. It replaces the
 * version 5 handling of activities, pages, library includes, keys, action lists, button items,
 * jump actions and control panel settings. Each Read method is a forward-only loop over an
 * XmlTextReader: it matches element names, remembers the Id attribute of a wrapper element, and
 * fetches the matching object from dataManager when a type element appears. It then fills that
 * object from later child elements and returns at its own closing tag. Each Write method emits
 * elements in the order its reader depends on, so a type element comes before the data it
 * qualifies.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;
using Zentevik.Pronto.Editor.CFInterfaces;
using Zentevik.Pronto.Editor.XmlParser;
using Zentevik.Pronto.Common;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// This class implements the configuration file reading and writing
    /// functionality for the major version 6.
    /// </summary>
    public class XmlParserV6 : XmlParserV5
    {
        #region Properties

        /// <summary>
        /// Reports 6 as the major version of the file format this parser handles; the minor version
        /// is passed through the constructor to the base class.
        /// </summary>
        public override int MajorVersion
        {
            get { return 6; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Holds no state of its own: dataManager and the minor version are kept by the base
        /// parser, and every lookup by Id below goes through that dataManager.
        /// </summary>
        public XmlParserV6(ICfDataManager dataManager, int minorVersion) : base(dataManager, minorVersion)
        {
        }

        #endregion

        #region Member functions
        /// <summary>
        /// Clearing InvalidLibrariesValidated before the base Load makes the flag describe only
        /// this load, because ReadActivityIncludes raises it to true the first time it creates a
        /// library whose Valid property is false.
        /// </summary>
        public override bool Load(string xmlFilePath)
        {
            // Get the hint to only validate invalid libraries because
            // all of the libraries are going to be checked
            InvalidLibrariesValidated = false;

            return base.Load(xmlFilePath);
        }

        #region Strored Item and Activity Information

        #region Activity
        /// <summary>
        /// Walks the children of an Activities element. An Activity element only records its Id.
        /// The following type element (System, Home, Normal, LutronLighting, EscientServer,
        /// IMergeServer, WindowsMediaCenter, Macros or SpecialPages) looks the object up by that Id
        /// and makes it the target. Later elements such as Name, Pages or Keys are applied to that
        /// target. Returns false when an include or a ProntoType fails to read, otherwise true at
        /// the closing Activities tag or at the end of input.
        /// </summary>
        protected override bool ReadActivities(XmlTextReader reader)
        {
            // A self-closing Activities element holds nothing; returning true keeps an empty list
            // from counting as a read failure and stops the loop from consuming the following
            // siblings.
            if (reader.IsEmptyElement)
            {
                return true;
            }

            // Target for the child elements of the current Activity. It stays null until a
            // recognised type element resolves the Id, so data elements that come before the type
            // element are not applied.
            ICfActivity lastReadActivity = null;

            // Id from the most recent Activity element; it is reset to 0 at each closing Activity
            // tag, so a type element without a preceding Id attribute looks up Id 0.
            uint id = 0;

            // Keep track of whether reading was successful or not.
            bool readSuccessful = true;

            // Each element name is compared with the string the reader's NameTable holds for it;
            // Get returns null for a name the reader has not met yet, so such a branch cannot
            // match before that element appears.
            while (reader.Read() && readSuccessful)
            {
                if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Activity"))
                {
                    // Only the Id attribute is used here. If it is missing, id keeps its previous
                    // value, which after a closing Activity tag is 0. XmlConvert.ToUInt32 throws
                    // on text that is not an unsigned number, and nothing in this method catches
                    // it.
                    if (reader.MoveToAttribute("Id"))
                    {
                        id = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("System"))
                {
                    // System activities carry extra data, so ReadSystemActivity consumes it before
                    // the activity becomes the target, whereas Home, Normal, Macros and
                    // SpecialPages have only a marker element and are just looked up.
                    ICfSystemActivity systemActivity = dataManager.GetSystemActivity(id);
                    // The assertion only logs. When the lookup fails the branch does nothing, and
                    // lastReadActivity keeps its previous value, which is null at the start of an
                    // Activity.
                    Log.Assert(systemActivity != null, "Null reference detected due to possible invalid Id.");
                    if (systemActivity != null)
                    {
                        ReadSystemActivity(reader, systemActivity);

                        lastReadActivity = systemActivity;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Home"))
                {
                    ICfHomeActivity homeActivity = dataManager.GetHomeActivity(id);
                    Log.Assert(homeActivity != null, "Null reference detected due to possible invalid Id.");
                    if (homeActivity != null)
                    {
                        lastReadActivity = homeActivity;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Normal"))
                {
                    ICfActivity normalActivity = dataManager.GetActivity(id);
                    Log.Assert(normalActivity != null, "Null reference detected due to possible invalid Id.");
                    if (normalActivity != null)
                    {
                        lastReadActivity = normalActivity;
                    }
                }
                else if (lastReadActivity != null
                    && reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Includes")
                    && (lastReadActivity.Type == ActivityType.Home || lastReadActivity.Type == ActivityType.Normal || lastReadActivity.Type == ActivityType.System))
                {
                    // Includes are only handed to ReadActivityIncludes for Home, Normal and System
                    // activities, the same three types WriteActivityIncludes writes them for; a
                    // false result ends the loop and becomes this method's return value.
                    readSuccessful = ReadActivityIncludes(reader, lastReadActivity);
                    continue;
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("LutronLighting"))
                {
                    // LutronLighting, EscientServer, IMergeServer and WindowsMediaCenter each have
                    // a dedicated reader that consumes their type-specific content before the
                    // activity becomes the target for the common child elements.
                    ICfLutronLightingActivity lutronLightingActivity = dataManager.GetLutronLightingActivity(id);
                    Log.Assert(lutronLightingActivity != null, "Null reference detected due to possible invalid Id.");
                    if (lutronLightingActivity != null)
                    {
                        ReadLutronLightingActivity(reader, lutronLightingActivity);

                        lastReadActivity = lutronLightingActivity;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("EscientServer"))
                {
                    ICfEscientServerActivity escientServerActivity = dataManager.GetEscientServerActivity(id);
                    Log.Assert(escientServerActivity != null, "Null reference detected due to possible invalid Id.");
                    if (escientServerActivity != null)
                    {
                        ReadEscientServerActivity(reader, escientServerActivity);

                        lastReadActivity = escientServerActivity;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("IMergeServer"))
                {
                    ICfIMergeServerActivity iMergeServerActivity = dataManager.GetIMergeServerActivity(id);
                    Log.Assert(iMergeServerActivity != null, "Null reference detected due to possible invalid Id.");
                    if (iMergeServerActivity != null)
                    {
                        ReadIMergeServerActivity(reader, iMergeServerActivity);

                        lastReadActivity = iMergeServerActivity;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("WindowsMediaCenter"))
                {
                    ICfWindowsMediaCenterActivity activity = dataManager.GetWindowsMediaCenterActivity(id);
                    Log.Assert(activity != null, "Null reference detected due to possible invalid Id.");
                    if (activity != null)
                    {
                        ReadWindowsMediaCenterActivity(reader, activity);

                        lastReadActivity = activity;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Macros"))
                {
                    // A Macros element resolves the activity through GetReusableMacrosActivity;
                    // its pages are later read as reusable macro categories because ReadPages
                    // switches on ActivityType.Macro.
                    ICFMacroActivity macroActivity = dataManager.GetReusableMacrosActivity(id);
                    Log.Assert(macroActivity != null, "Null reference detected due to possible invalid Id.");
                    if (macroActivity != null)
                    {
                        lastReadActivity = macroActivity;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("SpecialPages"))
                {
                    // SpecialPages activities are looked up by the same Id and, like Home and
                    // Normal, carry no data of their own in this element.
                    ICfSpecialPagesActivity specialPagesActivity = dataManager.GetSpecialPagesActivity(id);
                    Log.Assert(specialPagesActivity != null, "Null reference detected due to possible invalid Id.");
                    if (specialPagesActivity != null)
                    {
                        lastReadActivity = specialPagesActivity;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("ProntoType"))
                {
                    // The ProntoType text must match an enum member name exactly, since Enum.Parse
                    // is called without ignoring case, and WriteActivities writes it with
                    // ToString, which yields that name. An unparsable value aborts the whole
                    // activities read with false rather than skipping only this element.
                    if (ReadElement(reader))
                    {
                        Log.Assert(lastReadActivity != null, "Null reference detected due to possible invalid Id.");

                        try
                        {
                            ProntoType prontoType = (ProntoType)(Enum.Parse(typeof(ProntoType), reader.Value));
                            lastReadActivity.ProntoType = prontoType;
                        }
                        catch (Exception ex)
                        {
                            Log.Exception("Invalid ProntoType specified", ex);
                            return false;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Name"))
                {
                    // When ReadElement reports no value, the activity's name is set to an empty
                    // string, so the name is assigned whether or not the element has text;
                    // otherwise reader.Value is taken as the name.
                    if (!ReadElement(reader))
                    {
                        if (lastReadActivity != null)
                        {
                            lastReadActivity.Name = "";
                        }
                    }
                    else
                    {
                        Log.Assert(lastReadActivity != null, "Null reference detected due to possible invalid Id.");
                        if (lastReadActivity != null)
                        {
                            lastReadActivity.Name = reader.Value;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("ScriptName"))
                {
                    if (ReadElement(reader))
                    {
                        Log.Assert(lastReadActivity != null, "Null reference detected due to possible invalid Id.");
                        if (lastReadActivity != null)
                        {
                            lastReadActivity.ProntoScriptName = reader.Value;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Script"))
                {
                    // The script is only taken when ReadElement leaves the reader on a CDATA node,
                    // whose text ReadString then returns; script text that is not in CDATA is
                    // ignored.
                    if (ReadElement(reader) && reader.NodeType == XmlNodeType.CDATA)
                    {
                        Log.Assert(lastReadActivity != null, "Null reference detected due to possible invalid Id.");
                        if (lastReadActivity != null)
                        {
                            lastReadActivity.ProntoScript = reader.ReadString();
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("ActionList"))
                {
                    // ReadActionList returns null for an empty element, a missing Id attribute or
                    // an Id unknown to dataManager, and in those cases SetActionList is not
                    // called.
                    Log.Assert(lastReadActivity != null, "Null reference detected due to possible invalid Id.");
                    if (lastReadActivity != null)
                    {
                        ICfActionList actionList = ReadActionList(reader);
                        if (actionList != null)
                        {
                            lastReadActivity.SetActionList(actionList);
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Pages"))
                {
                    Log.Assert(lastReadActivity != null, "Null reference detected due to possible invalid Id.");
                    if (lastReadActivity != null)
                    {
                        // ReadPages consumes everything up to the closing Pages tag, so page
                        // children such as Name or Script never reach this loop and cannot be
                        // mistaken for activity elements.
                        ReadPages(reader, lastReadActivity);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Keys"))
                {
                    Log.Assert(lastReadActivity != null, "Null reference detected due to possible invalid Id.");
                    if (lastReadActivity != null)
                    {
                        // ReadKeys likewise reads up to the closing Keys tag before this loop
                        // resumes.
                        ReadKeys(reader, lastReadActivity);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("BackgroundImageId"))
                {
                    if (ReadElement(reader))
                    {
                        Log.Assert(lastReadActivity != null, "Null reference detected due to possible invalid Id.");
                        if (lastReadActivity != null)
                        {
                            // WriteActivities writes this element only for a non-zero id, so when
                            // it is absent the activity's BackgroundImageId is left untouched.
                            lastReadActivity.BackgroundImageId = XmlConvert.ToUInt32(reader.Value);
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("StretchBackground"))
                {
                    Log.Assert(lastReadActivity != null, "Null reference detected due to possible invalid Id.");
                    if (lastReadActivity != null)
                    {
                        // StretchBackground is a flag element: its presence means true and its
                        // content is not read, and its absence never sets the property to false.
                        lastReadActivity.StretchBackground = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement
                    && reader.Name == reader.NameTable.Get("Activity"))
                {
                    // Closing an Activity clears the target and the Id, so elements of the next
                    // Activity cannot be applied to this one before its own type element is read.
                    lastReadActivity = null;
                    id = 0;
                }
                else if (reader.NodeType == XmlNodeType.EndElement
                    && reader.Name == reader.NameTable.Get("Activities"))
                {
                    // Normal exit at the closing Activities tag, leaving the reader on that tag
                    // for the caller.
                    return readSuccessful;
                }
            }

            // Reached when the input ends before the closing Activities tag, or after a failed
            // include read ended the loop.
            return readSuccessful;
        }

        /// <summary>
        /// Writes one Activity element per non-null activity. Its contents are the Id attribute,
        /// the type element, then Name, ProntoType, Includes, ActionList, Pages and Keys, the
        /// optional background elements, ScriptName and Script. The type element must come first
        /// because ReadActivities resolves the activity from it and ignores data met before it.
        /// </summary>
        protected override void WriteActivities(XmlTextWriter writer)
        {
            Collection<ICfActivity> activities;
            dataManager.GetActivities(out activities);
            Log.Assert(activities != null, "Activities collection reference cannot be null.");
            // A null or empty collection writes no Activities element at all and reports no
            // progress.
            if (activities == null || activities.Count == 0)
            {
                return;
            }
            writer.WriteStartElement("Activities");

            ICfActivity activity = null;
            for (int index = 0; index < activities.Count; index++)
            {
                activity = activities[index];
                if (activity != null)
                {
                    writer.WriteStartElement("Activity");

                    writer.WriteAttributeString("Id", activity.Id.ToString());

                    // Normal, Home and Macro get an empty marker element that ReadActivities only
                    // needs for the lookup. The other listed types go to type-specific writers,
                    // using the as cast to reach the interface each writer takes.
                    switch (activity.Type)
                    {
                        case ActivityType.Normal:
                            writer.WriteStartElement("Normal");
                            // no data represented in the config file for a normal activity
                            writer.WriteEndElement();
                            break;
                        case ActivityType.LutronLighting:
                            WriteLutronLightingActivity(writer, activity as ICfLutronLightingActivity);
                            break;
                        case ActivityType.EscientServer:
                            WriteEscientServerActivity(writer, activity as ICfEscientServerActivity);
                            break;
                        case ActivityType.System:
                            WriteSystemActivity(writer, activity as ICfSystemActivity);
                            break;
                        case ActivityType.IMergeServer:
                            WriteIMergeServerActivity(writer, activity as ICfIMergeServerActivity);
                            break;
                        case ActivityType.WindowsMediaCenter:
                            WriteWindowsMediaCenterActivity(writer, activity as ICfWindowsMediaCenterActivity);
                            break;
                        case ActivityType.Home:
                            writer.WriteStartElement("Home");
                            // no data represented in the config file for a home activity
                            writer.WriteEndElement();
                            break;
                        case ActivityType.Macro:
                            writer.WriteStartElement("Macros");
                            // no data represented in the config file for a macros activity
                            writer.WriteEndElement();
                            break;
                        default:
                            // no data represented in the config file for this activity type
                            break;
                    }

                    // Write name of this activity.
                    writer.WriteElementString("Name", activity.Name);

                    // ProntoType is written by enum name, which is the form the case-sensitive
                    // Enum.Parse in ReadActivities accepts.
                    writer.WriteElementString("ProntoType", activity.ProntoType.ToString());

                    // Write the includes found in this activity to the file
                    WriteActivityIncludes(writer, activity);

                    // Write the actionlist belonging to this activity to the file
                    ICfActionList tempActionList;

                    // The action list is optional; ReadActivities assigns one only when it finds
                    // an ActionList element.
                    activity.GetActionList(out tempActionList);
                    if (tempActionList != null)
                    {
                        WriteActionList(writer, tempActionList);
                    }

                    // Write the pages to the stream.
                    WritePages(writer, activity);

                    // Write the keys to the stream.
                    WriteKeys(writer, activity);

                    // write background and related information to the stream
                    if (activity.BackgroundImageId != 0)
                    {
                        // A BackgroundImageId of 0 is treated as no image and left out of the
                        // file.
                        writer.WriteElementString("BackgroundImageId", activity.BackgroundImageId.ToString());
                    }
                    if (activity.StretchBackground)
                    {
                        // An empty element acts as the true flag; false is expressed by leaving it
                        // out.
                        writer.WriteElementString("StretchBackground", "");
                    }

                    // Write the ProntoScriptname
                    writer.WriteElementString("ScriptName", activity.ProntoScriptName);

                    // Write the Pronto script
                    WriteProntoScript(writer, activity.ProntoScript);

                    // Closes this Activity, then reports progress scaled into 10 to 100 with
                    // integer division. For 3 activities, index 0 gives 1*90/3+10 = 40, index 1
                    // gives 70 and index 2 gives 100. Null entries are skipped and report nothing.
                    writer.WriteEndElement();

                    // Send an update back to the process thread of the (Save/Upgrade) wizard
                    OnXmlProgress(new System.ComponentModel.ProgressChangedEventArgs(((index + 1) * 90 / activities.Count) + 10, "Xml"));
                }
            }

            // Closes the Activities element, which is only opened when at least one activity
            // exists.
            writer.WriteEndElement();
        }
        #endregion //Acivity

        #region Page

        /// <summary>
        /// All pages share the Page tag, so the page kind is worked out in steps. The Page Id
        /// attribute sets Macro for a Macro activity and Normal otherwise, and an Overlay or Macro
        /// child overrides it. Finally the Name element looks the page up by Id and kind and adds
        /// it to the activity. Name must therefore follow the type element, which is the order
        /// WritePages writes them in.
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
            // Page whose children are currently applied. It is null until a Name element resolves
            // it and again after each closing Page tag, so Hidden, Script or Items before Name are
            // not applied.
            ICfPage lastReadPage = null;

            // Determines what kind of page we are reading since all pages have the same tag
            PageType pageType = PageType.Normal;

            uint id = 0;

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Page"))
                {
                    // pageType is reset only when a Page carries an Id attribute; without one, id
                    // stays 0 from the previous closing Page tag and pageType keeps its last
                    // value.
                    if (reader.MoveToAttribute("Id"))
                    {
                        id = XmlConvert.ToUInt32(reader.Value);
                        if (activity.Type == ActivityType.Macro)
                        {
                            pageType = PageType.Macro;
                        }
                        else
                        {
                            pageType = PageType.Normal;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Overlay"))
                {
                    // Overlay and Macro are the only type elements acted on. Other type names
                    // written by WritePages, such as Normal, match no branch and leave the kind
                    // set from the Page attribute.
                    pageType = PageType.Overlay;
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Macro"))
                {
                    pageType = PageType.Macro;
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Name"))
                {
                    // Overlay pages and reusable macro categories come from their own lookups, and
                    // every other listed kind uses GetPage. An unexpected kind is logged as an
                    // error and still falls back to GetPage.
                    switch (pageType)
                    {
                        case PageType.Overlay:
                            lastReadPage = dataManager.GetOverlayPage(id);
                            break;
                        case PageType.Macro:
                            lastReadPage = dataManager.GetReusableMacroCategory(id);
                            break;
                        case PageType.Normal:
                        case PageType.System:
                        case PageType.Home:
                        case PageType.EscientServer:
                        case PageType.LutronLighting:
                        case PageType.IMergeServer:
                        case PageType.WindowsMediaCenter:
                            lastReadPage = dataManager.GetPage(id);
                            break;
                        default:
                            Log.Error("Default case reached with value " + pageType);
                            lastReadPage = dataManager.GetPage(id);
                            break;
                    }

                    if (lastReadPage != null)
                    {
                        // The page is added to the activity before its name is read, so it is
                        // attached even when its Name element is empty. If the lookup returned
                        // null, nothing is added, and the rest of this Page's children are ignored
                        // because lastReadPage is null.
                        activity.AddPage(lastReadPage);

                        // An empty Name leaves ReadElement false and the page name is cleared to
                        // an empty string rather than keeping any earlier value.
                        if (!ReadElement(reader))
                        {
                            lastReadPage.Name = "";
                        }
                        else
                        {
                            Log.Assert(lastReadPage != null, "Null reference detected due to possible invalid Id.");
                            if (lastReadPage != null)
                            {
                                lastReadPage.Name = reader.Value;
                            }
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Hidden"))
                {
                    // Hidden and Locked are flag elements: presence sets true, and absence leaves
                    // the property as the looked-up page had it.
                    Log.Assert(lastReadPage != null, "Null reference detected due to possible invalid Id.");
                    if (lastReadPage != null)
                    {
                        lastReadPage.Hidden = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Locked"))
                {
                    if (lastReadPage != null)
                    {
                        lastReadPage.Locked = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("ScriptName"))
                {
                    // The ReadOnly attribute is read first, and MoveToElement returns the reader
                    // from the attribute to the ScriptName element before ReadElement continues.
                    // Convert.ToBoolean accepts the True or False text that bool.ToString produces
                    // in WritePages. The flag is applied only together with a name that
                    // ReadElement returns.
                    bool scriptNameReadOnly = false;
                    if (reader.MoveToAttribute("ReadOnly"))
                    {
                        scriptNameReadOnly = Convert.ToBoolean(reader.Value);
                        reader.MoveToElement();
                    }

                    if (ReadElement(reader))
                    {
                        Log.Assert(lastReadPage != null, "Null reference detected due to possible invalid Id.");
                        if (lastReadPage != null)
                        {
                            lastReadPage.ProntoScriptName = reader.Value;
                            lastReadPage.ProntoScriptNameReadOnly = scriptNameReadOnly;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Script"))
                {
                    // As for activities, the page script is accepted only from a CDATA node.
                    if (ReadElement(reader) && reader.NodeType == XmlNodeType.CDATA)
                    {
                        Log.Assert(lastReadPage != null, "Null reference detected due to possible invalid Id.");
                        if (lastReadPage != null)
                        {
                            lastReadPage.ProntoScript = reader.ReadString();
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("ScriptRepeatInterval"))
                {
                    if (ReadElement(reader))
                    {
                        Log.Assert(lastReadPage != null, "Null reference detected due to possible invalid Id.");
                        if (lastReadPage != null)
                        {
                            // WritePages always writes ScriptRepeatInterval, so for a file from
                            // that writer every page gets its interval assigned;
                            // XmlConvert.ToInt32 throws on text that is not an integer.
                            lastReadPage.ProntoScriptRepeatInterval = XmlConvert.ToInt32(reader.Value);
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Items"))
                {
                    Log.Assert(lastReadPage != null, "Null reference detected due to possible invalid Id.");
                    if (lastReadPage != null)
                    {
                        // ReadItems reads up to the closing Items tag and adds each resolved item
                        // to this page.
                        ReadItems(reader, lastReadPage);
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement
                    && reader.Name == reader.NameTable.Get("Page"))
                {
                    // A closing Page clears the current page and Id; pageType is left as is and is
                    // set again by the next Page Id attribute.
                    lastReadPage = null;
                    id = 0;
                }
                // is pages ending tag?
                else if (reader.NodeType == XmlNodeType.EndElement
                    && reader.Name == reader.NameTable.Get("Pages"))
                {
                    // Returns with the reader on the closing Pages tag, so ReadActivities
                    // continues with the next sibling of Pages.
                    return;
                }
            }
        }

        /// <summary>
        /// Writes only pages with a non-zero Id. Each Page carries the Id attribute and an empty
        /// element named by the page type, and Name comes before any other child because ReadPages
        /// resolves the page when it reaches Name.
        /// </summary>
        protected override void WritePages(XmlTextWriter writer, ICfActivity activity)
        {
            Collection<ICfPage> pages;
            activity.GetPages(out pages);
            Log.Assert(pages != null, "Page collection reference cannot be null.");
            // A null or empty page collection writes no Pages element, and the activity then
            // simply has no pages when read back.
            if (pages == null || pages.Count == 0)
            {
                return;
            }

            writer.WriteStartElement("Pages");
            for (int index = 0; index < pages.Count; index++)
            {
                if (pages[index].Id != 0) // Ignore pages without a valid id
                {
                    writer.WriteStartElement("Page");

                    writer.WriteAttributeString("Id", pages[index].Id.ToString());

                    // write the type
                    writer.WriteElementString(pages[index].Type.ToString(), "");

                    // The empty element written just before this is named by PageType.ToString,
                    // for example Overlay or Macro, which ReadPages turns into the page kind
                    // before this Name triggers the lookup.
                    writer.WriteElementString("Name", pages[index].Name);

                    // if flagged as hidden, mark this in document
                    if (pages[index].Hidden)
                    {
                        writer.WriteElementString("Hidden", "");
                    }

                    // if flagged as locked, mark this in document
                    if (pages[index].Locked)
                    {
                        writer.WriteElementString("Locked", "");
                    }

                    // Write the ProntoScriptname
                    writer.WriteStartElement("ScriptName");
                    // ReadOnly is written as True or False by bool.ToString and read back with
                    // Convert.ToBoolean in ReadPages.
                    writer.WriteAttributeString("ReadOnly", pages[index].ProntoScriptNameReadOnly.ToString());
                    writer.WriteString(pages[index].ProntoScriptName);
                    writer.WriteEndElement();

                    // if script available, stream them
                    WriteProntoScript(writer, pages[index].ProntoScript);
                    // Write the Pronto script run interval
                    writer.WriteElementString("ScriptRepeatInterval", pages[index].ProntoScriptRepeatInterval.ToString());

                    // Write the items to the stream.
                    WriteItems(writer, pages[index]);

                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();

        }

        #endregion // Page

        #region Includes

        /// <summary>
        /// reads the included libraries of an activity (enclosed between includes tags)
        /// </summary>
        /// <param name="reader">XmlTextReader stream position is at the beginning of the includes tag</param>
        /// <param name="lastReadActivity">The activity the read includes will be added to</param>
        /// <returns>true if reading was successful, otherwise false</returns>
        protected virtual bool ReadActivityIncludes(XmlTextReader reader, ICfActivity lastReadActivity)
        {
            // Each include is a Script, Sound or Font element with an Id attribute, followed by a
            // FileName child. The library element sets id and lastLibraryType, and FileName does
            // the work. It builds the library file path, creates the library, imports it into the
            // project if needed, attaches it to the include and adds the include to the activity.
            // An empty Includes element counts as a successful read.
            if (reader.IsEmptyElement)
            {
                return true;
            }

            // Check if an include is being read.
            if (lastReadActivity == null)
            {
                // A null activity counts as a failure, unlike an activity of another type, which
                // returns true below.
                return false;
            }

            if (lastReadActivity.Type != ActivityType.Home
                && lastReadActivity.Type != ActivityType.Normal
                && lastReadActivity.Type != ActivityType.System)
            {
                // Other activity types keep no includes, and this is not treated as an error.
                return true;
            }

            // Null until a Script, Sound or Font element with an Id is met, and cleared by any
            // element not matched above, so a FileName is only tied to a library element that
            // immediately encloses it.
            LibraryType? lastLibraryType = null;
            uint id = 0;

            bool readSuccessful = true;

            // The script include auto include field will be stored here temporarily
            bool autoInclude = false;

            while (reader.Read() && readSuccessful)
            {
                if (reader.NodeType == XmlNodeType.Element &&
                    reader.Name == reader.NameTable.Get("Script"))
                {
                    // AutoInclude is only looked for when the Id attribute exists. Its text is
                    // lowercased because WriteActivityIncludes writes bool.ToString, which yields
                    // True or False, while XmlConvert.ToBoolean accepts only lowercase true or
                    // false, or 1 or 0.
                    if (reader.MoveToAttribute("Id"))
                    {
                        lastLibraryType = LibraryType.Script;
                        id = XmlConvert.ToUInt32(reader.Value);
                        if (reader.MoveToAttribute("AutoInclude"))
                        {
                            autoInclude = XmlConvert.ToBoolean(reader.Value.ToLower());
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Sound"))
                {
                    if (reader.MoveToAttribute("Id"))
                    {
                        // Sound elements here describe audio libraries; WriteActivityIncludes
                        // writes LibraryType.Audio under this tag and every other type under its
                        // enum name.
                        lastLibraryType = LibraryType.Audio;
                        id = XmlConvert.ToUInt32(reader.Value);

                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Font"))
                {
                    if (reader.MoveToAttribute("Id"))
                    {
                        lastLibraryType = LibraryType.Font;
                        id = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("FileName"))
                {
                    // FileName requires lastLibraryType to be set by a preceding Script, Sound or
                    // Font element with an Id; reading Value of a null LibraryType? throws
                    // InvalidOperationException.
                    LibraryManager libraryManager = MainForm.LibraryManager;
                    
                    // Get the subfolder of the respective LibraryType.
                    string subFolder = libraryManager.GetLibrarySubFolder(lastLibraryType.Value);

                    // Build the relative path to the library by checking:
                    // - The Library File Type (stored as a directory name).
                    // - The Library filename (which is unique since it is stored with the ID as part of
                    //   the filename by the LibraryManager).
                    reader.Read();                   
                    // The Read just before moves from the FileName start tag to its text node,
                    // whose Value is the stored file name. Path.Combine then joins TempFolderPath,
                    // the subfolder for the library type and that file name.
                    string path = System.IO.Path.Combine(Project.TempFolderPath, subFolder, reader.Value);

                    // The include object is fetched by the Id taken from the enclosing library
                    // element.
                    ICfInclude lastReadInclude = dataManager.GetScriptInclude(id);

                    LibraryObjectBase tempLibraryObject = LibraryFactory.CreateLibrary(path);
                    // The first invalid library met raises InvalidLibrariesValidated, and later
                    // ones leave it true until Load resets it.
                    if (tempLibraryObject != null && !tempLibraryObject.Valid && !InvalidLibrariesValidated)
                    {
                        InvalidLibrariesValidated = true;
                    }

                    if (tempLibraryObject == null)
                    {
                        Log.Warning("LibraryFactory did not create a valid Library instance.");
                        // A library that cannot be created fails the whole includes read, and
                        // through ReadActivities the whole activities read.
                        return false;
                    }
                    else
                    {
                        // Import libraries that are not part of this project yet.
                        LibraryObjectBase localLibrary;
                        // ImportIfNeeded hands back the project's own library object in
                        // localLibrary, and a null result is treated like a creation failure.
                        MainForm.LibraryManager.ImportIfNeeded(tempLibraryObject, out localLibrary);
                       
                        if (localLibrary == null)
                        {
                            Log.Error("Error occurred: localLibrary is null");
                            return false;
                        }

                        // The include is given the library object returned by ImportIfNeeded
                        // rather than the one created from the temp path.
                        lastReadInclude.LibraryObject = localLibrary;
                                             
                        // if script include, set the autoinclude property
                        if (lastLibraryType.Value == LibraryType.Script)
                        {
                            ((ScriptInclude)lastReadInclude).AutoInclude = autoInclude;
                        }

                        // Script includes also receive the AutoInclude value read from their
                        // Script element's attribute before the include is added to the activity.
                        lastReadActivity.AddInclude(lastReadInclude);
                    }
                }
                // is include ending tag?
                else if (reader.NodeType == XmlNodeType.EndElement
                    && reader.Name == reader.NameTable.Get("Includes"))
                {
                    // Normal exit, leaving the reader on the closing Includes tag.
                    return readSuccessful;
                }
                // Unknown element: forget the library type
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    lastLibraryType = null;
                }
            }

            return readSuccessful;
        }

        /// <summary>
        /// writes the included libraries of an activity (enclosed between includes tags)
        /// </summary>
        /// <param name="writer">XmlStreamWriter by which the includes will be streamed to disk</param>
        /// <param name="activity">The activity whose includes are saved to stream</param>
        protected virtual void WriteActivityIncludes(XmlTextWriter writer, ICfActivity activity)
        {
            // only home, normal and system activities hold includes
            if (   activity.Type != ActivityType.Home
                && activity.Type != ActivityType.Normal
                && activity.Type != ActivityType.System)
            {
                return;
            }

            // includes are only written when a library manager is available
            LibraryManager manager = MainForm.LibraryManager;
            if (manager == null)
            {
                return;
            }

            // Includes is written even when the activity has no includes; the resulting childless
            // element is read back as an empty list.
            writer.WriteStartElement("Includes");

            Collection<ICfInclude> includes;
            activity.GetIncludes(out includes);
            // Each include is treated as the concrete Include type to reach LibraryType and
            // Filename. The element name, Id attribute and FileName child mirror what
            // ReadActivityIncludes expects.
            foreach (Include include in includes)
            {
                string scriptTag = include.LibraryType == LibraryType.Audio ? "Sound" : include.LibraryType.ToString();

                writer.WriteStartElement(scriptTag);
                writer.WriteAttributeString("Id", include.Id.ToString());

                if (include.LibraryType == LibraryType.Script)
                {
                    // bool.ToString writes True or False here, which is why ReadActivityIncludes
                    // lowercases the value before XmlConvert.ToBoolean.
                    writer.WriteAttributeString("AutoInclude", ((ScriptInclude)include).AutoInclude.ToString());
                }

                // add filename reference
                {
                    writer.WriteStartElement("FileName");
                    writer.WriteString(include.Filename);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }
        #endregion // Resource

        #region Control Panel Settings

        /// <summary>
        /// Write the wifi settings to the stream
        /// </summary>
        /// <param name="writer">XmlStreamWriter by which the actionlist will be streamed to disk</param>
        /// <param name="controlPanelSettings">The controlpanelsettings that hold the wifisettings</param>
        protected override void WriteWiFiSettings(XmlTextWriter writer, ICfControlPanelSettings controlPanelSettings)
        {
            // The WiFiSettings element wraps whatever WifiSettings.WriteXml emits; this method
            // adds only the enclosing tag.
            writer.WriteStartElement("WiFiSettings");

            ICfWifiSettings wifiSettings = null;
            // The settings are obtained from the control panel settings and cast to the concrete
            // WifiSettings to reach WriteXml.
            controlPanelSettings.GetWifiSettings(out wifiSettings);
            (wifiSettings as WifiSettings).WriteXml(writer);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the wifi sttings (enclosed between wifisettings tags. Must be sub element of controlpanelsettings)
        /// </summary>
        /// <param name="reader">XmlTextReader stream position is at the beginning of the wifisettings tag</param>
        /// <param name="wifiSettings">The wifi settings which will hold the read values</param>
        protected override void ReadWiFiSettings(XmlTextReader reader, ICfWifiSettings wifiSettings)
        {
            // An empty element leaves the settings unchanged; otherwise WifiSettings.ReadXml reads
            // on from the current reader position.
            if (reader.IsEmptyElement)
            {
                return;
            }

            Log.Assert(wifiSettings != null, "WifiSettings cannot be null");
            if (wifiSettings == null)
            {
                return;
            }

            (wifiSettings as WifiSettings).ReadXml(reader);
        }

        #endregion //Control Panel Settings

        #endregion // Item and Activity specific themed resources

        #region Keys

        /// <summary>
        /// Reads the key definitions (enclosed between key tags)
        /// </summary>
        /// <param name="reader">XmlTextReader stream position is at the beginning of the key tag</param>
        /// <param name="activity">The objectspace the read item(s) will be added to</param>
        protected override void ReadKeys(XmlTextReader reader, ICfActivity activity)
        {
            // Each Key element gives its Id. KeyID decides between a rotary and an ordinary hard
            // key, NoPunchThrough clears the punch-through flag, and the HardKey or FirmKey
            // element fetches and reads the key. The key is finished only at the closing Key tag,
            // where KeyId and, for hard keys, PunchThrough are applied and the key is added to the
            // activity.
            if (reader.IsEmptyElement)
            {
                return;
            }

            Log.Assert(activity != null, "Null reference cannot be passed as parameter.l");
            if (activity == null)
            {
                return;
            }

            ICfKey lastReadKey = null;
            uint id = 0;
            // Starts as KeyId.Invalid and is reset at every closing Key tag, so a Key without a
            // KeyID element gets Invalid.
            KeyId keyId = KeyId.Invalid;

            // The default of true matches WriteKeys, which writes NoPunchThrough only for hard
            // keys that do not punch through.
            bool punchThroughKey = true;
            
            // temporary variable to test for rotary key. 
            bool rotaryKey = false;

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Key"))
                {
                    if (reader.MoveToAttribute("Id"))
                    {
                        id = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("KeyID"))
                {
                    if (ReadElement(reader))
                    {
                        // KeyID holds the enum's integer value, as WriteKeys writes it. RotaryCW
                        // and RotaryCCW make the following HardKey element resolve through
                        // GetRotaryKey. The flag comes from the last KeyID read, so KeyID has to
                        // precede HardKey, which is the order WriteKeys uses.
                        keyId = (KeyId)XmlConvert.ToUInt32(reader.Value);
                        // test for rotary key
                        if ((keyId == KeyId.RotaryCW) || (keyId == KeyId.RotaryCCW))
                        {
                            rotaryKey = true;
                        }
                        else
                        {
                            rotaryKey = false;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("NoPunchThrough"))
                {
                    punchThroughKey = false;
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("HardKey"))
                {
                    // Rotary keys share the HardKey element with hard keys and differ only in
                    // which dataManager lookup resolves the Id.
                    ICfHardKey hardKey = rotaryKey ? dataManager.GetRotaryKey(id) : dataManager.GetHardKey(id);
                    Log.Assert(hardKey != null, "Null reference detected due to possible invalid Id.");
                    if (hardKey != null)
                    {
                        ReadHardKey(reader, hardKey);

                        lastReadKey = hardKey;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("FirmKey"))
                {
                    ICfFirmKey firmKey = dataManager.GetFirmKey(id);
                    Log.Assert(firmKey != null, "Null reference detected due to possible invalid Id.");
                    if (firmKey != null)
                    {
                        ReadFirmKey(reader, firmKey);

                        lastReadKey = firmKey;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement
                    && reader.Name == reader.NameTable.Get("Key"))
                {
                    if (lastReadKey != null)
                    {
                        // KeyId and punch-through are applied at the closing Key tag because the
                        // key object exists only once its HardKey or FirmKey element has been
                        // read.
                        lastReadKey.KeyId = keyId;

                        // Only hard keys, rotary ones included, take the punch-through flag here;
                        // firm keys are left as ReadFirmKey set them.
                        if (lastReadKey is ICfHardKey)
                        {
                            (lastReadKey as ICfHardKey).PunchThrough = punchThroughKey;
                        }

                        // A Key whose lookup failed is not added, and the per-key state is reset
                        // either way.
                        activity.AddKey(lastReadKey);
                    }

                    lastReadKey = null;
                    id = 0;
                    keyId = KeyId.Invalid;
                    punchThroughKey = true;
                }
                else if (reader.NodeType == XmlNodeType.EndElement
                    && reader.Name == reader.NameTable.Get("Keys"))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Writes keys with a non-zero Id. Firm keys are written only when they do not punch
        /// through, with position, size, colours, images and label. Hard and rotary keys are always
        /// written, but their action list, script name, script and ActiveScript flag appear only
        /// when they do not punch through.
        /// </summary>
        protected override void WriteKeys(XmlTextWriter writer, ICfActivity activity)
        {
            Log.Assert(activity != null, "Null reference cannot be passed as parameter.l");
            if (activity == null)
            {
                return;
            }
            Collection<ICfKey> keys;
            activity.GetKeys(out keys);
            Log.Assert(keys != null, "Key collection reference cannot be null.");
            if (keys == null || keys.Count == 0)
            {
                return;
            }

            writer.WriteStartElement("Keys");

            ICfKey key = null;
            for (int index = 0; index < keys.Count; index++)
            {
                key = keys[index];
                // Only save keys with valid id's
                if (key.Id != 0)
                {
                    switch (key.Type)
                    {
                        case KeyType.FirmKey:
                            // A firm key that punches through is skipped entirely, so no Key
                            // element is written for it and ReadKeys adds no such key on reading.
                            ICfFirmKey firmKey = (ICfFirmKey)key;
                            if (firmKey == null || firmKey.PunchThrough)
                            {
                                continue;
                            }

                            {
                                // The inner braces only scope the FirmKey element: its end tag is
                                // written inside them, and the Key end tag follows after.
                                writer.WriteStartElement("Key");

                                writer.WriteAttributeString("Id", key.Id.ToString());
                                // KeyID is written as the integer value of the enum, which
                                // ReadKeys casts back to KeyId.
                                writer.WriteElementString("KeyID", ((int)key.KeyId).ToString());
                                writer.WriteStartElement("FirmKey");

                                // write position
                                WritePoint(writer, "Position", firmKey.Position);

                                // write size
                                WriteSize(writer, "Dimension", firmKey.Dimension);

                                // write colors
                                WriteColor(writer, "BackgroundColor", firmKey.BackgroundColor);
                                WriteColor(writer, "BackgroundColorPressed", firmKey.BackgroundColorPressed);

                                // write the image references
                                if (firmKey.ImageId != 0)
                                {
                                    // Image ids of 0 mean no image and are left out.
                                    writer.WriteElementString("ImageId", firmKey.ImageId.ToString());
                                }

                                if (firmKey.PressedImageId != 0)
                                {
                                    writer.WriteElementString("ImagePressedId", firmKey.PressedImageId.ToString());
                                }

                                // write label
                                ICfLabel tempLabel = null;

                                firmKey.GetLabel(out tempLabel);
                                WriteLabel(writer, tempLabel);

                                writer.WriteEndElement();
                            }

                            writer.WriteEndElement();
                            break;

                        // Entries for Hardkeys are saved together with Rotary keys
                        case KeyType.HardKey:
                        case KeyType.RotaryKey:
                            writer.WriteStartElement("Key");

                            writer.WriteAttributeString("Id", key.Id.ToString());
                            writer.WriteElementString("KeyID", ((int)key.KeyId).ToString());

                            ICfHardKey hardKey = (ICfHardKey)key;
                            if (hardKey != null)
                            {
                                // NoPunchThrough is written inside Key beside HardKey, not inside
                                // it, so ReadKeys sees it in its own loop rather than inside
                                // ReadHardKey.
                                if (!hardKey.PunchThrough)
                                {
                                    writer.WriteElementString("NoPunchThrough", "");
                                }

                                writer.WriteStartElement("HardKey");

                                // A punch-through hard key is written as an empty HardKey element
                                // with no action list or script.
                                if (!hardKey.PunchThrough)
                                {
                                    // write actionlist (if any) connected to hardkey
                                    ICfActionList actionList = null;
                                    hardKey.GetActionList(out actionList);
                                    if (actionList != null)
                                    {
                                        WriteActionList(writer, actionList);
                                    }

                                    // write pronto script (if any) connected to hardkey
                                    writer.WriteElementString("ScriptName", hardKey.ProntoScriptName);
                                    WriteProntoScript(writer, hardKey.ProntoScript);

                                    // ActiveScript is an empty flag element written only when the
                                    // script is active, and ReadButtonItem treats its presence as
                                    // true.
                                    if (hardKey.IsProntoScriptActive)
                                    {
                                        writer.WriteStartElement("ActiveScript");
                                        writer.WriteEndElement();
                                    }
                                }
                                writer.WriteEndElement();
                            }
                            writer.WriteEndElement();
                            break;
                    }
                }
            }

            // Closes the Keys element, which is opened only when the activity has at least one
            // key.
            writer.WriteEndElement();
        }
        #endregion // Key

        #region ActionList

        /// <summary>
        /// reads the actionlist (enclosed between actionlist tags)
        /// </summary>
        /// <param name="reader">XmlTextReader stream position is at the beginning of the actionlist tag</param>
        /// <returns>if successful, the readactionlist, otherwise NULL</returns>
        protected override ICfActionList ReadActionList(XmlTextReader reader)
        {
            // Returns null for an empty element, a missing Id attribute or an Id dataManager does
            // not know, so the owner is given no new action list. Otherwise each recognised action
            // child is read by its own method and added in document order, and the list is
            // returned at the closing ActionList tag.
            if (reader.IsEmptyElement)
            {
                return null;
            }

            // Get the unique identifier of this ActionList and try to get a mvcActionList.
            if (!reader.MoveToAttribute("Id"))
            {
                return null;
            }

            uint id = XmlConvert.ToUInt32(reader.Value);
            // The list object comes from dataManager by Id, and the actions read below are added
            // to that object.
            ICfActionList actionList = dataManager.GetActionList(id);
            Log.Assert(actionList != null, "ActionList cannot be null. Invalid ID found.");
            if (actionList == null)
            {
                return null;
            }

            while (reader.Read())
            {
                // Read function action tag.
                if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Function"))
                {
                    ICfFunctionAction functionAction = ReadFunctionAction(reader);
                    if (functionAction != null)
                    {
                        actionList.AddAction(functionAction);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Relay"))
                {
                    ICfRelayAction relayAction = ReadRelayAction(reader);
                    if (relayAction != null)
                    {
                        actionList.AddAction(relayAction);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Delay"))
                {
                    ICfDelayAction delayAction = ReadDelayAction(reader);
                    if (delayAction != null)
                    {
                        actionList.AddAction(delayAction);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Sound"))
                {
                    // Sound inside an ActionList is a sound action; the same tag name inside
                    // Includes denotes an audio library and is handled by ReadActivityIncludes.
                    ICfSoundAction soundAction = ReadSoundAction(reader);
                    if (soundAction != null)
                    {
                        actionList.AddAction(soundAction);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Jump"))
                {
                    ICfJumpAction jumpAction = ReadJumpAction(reader);
                    if (jumpAction != null)
                    {
                        actionList.AddAction(jumpAction);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("ChannelMacro"))
                {
                    ICfChannelMacroAction channelMacroAction = ReadChannelMacroAction(reader);
                    if (channelMacroAction != null)
                    {
                        actionList.AddAction(channelMacroAction);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("ButtonAlias"))
                {
                    //externalmacro
                    ICfMacroAction macroAction = ReadMacroAction(reader);
                    if (macroAction != null)
                    {
                        actionList.AddAction(macroAction);
                    }
                }
                // is actiondefinitionlist ending tag?
                else if (reader.NodeType == XmlNodeType.EndElement
                    && reader.Name == reader.NameTable.Get("ActionList"))
                {
                    // Returns on the closing ActionList tag so the caller's loop resumes after it.
                    return actionList;
                }
            }

            return actionList;
        }

        /// <summary>
        /// writes the actionlist (enclosed between actionlist tags)
        /// </summary>
        /// <param name="writer">XmlTextWriter by which the actionlist will be streamed to disk</param>
        /// <param name="actionList">The actionlist to save to stream</param>
        protected override void WriteActionList(XmlTextWriter writer, ICfActionList actionList)
        {
            // Writes the list's Id attribute and then each action through the writer for its
            // ActionType, in collection order, which is the order ReadActionList adds them back.
            // An empty action collection still produces an ActionList element carrying just its
            // Id.
            Log.Assert(actionList != null, "ActionList cannot be null. Invalid object passed as parameter.");
            if (actionList == null)
            {
                return;
            }

            Collection<ICfAction> actions;
            actionList.GetActions(out actions);
            Log.Assert(actions != null, "Action collection cannot be null. Invalid return type.");
            if (actions == null)
            {
                return;
            }

            writer.WriteStartElement("ActionList");

            writer.WriteAttributeString("Id", actionList.Id.ToString());

            for (int index = 0; index < actions.Count; index++)
            {
                switch (actions[index].Type)
                {
                    case ActionType.Function:
                        WriteFunctionAction(writer, actions[index] as ICfFunctionAction);
                        break;
                    case ActionType.Jump:
                    // Overlay actions share WriteJumpAction, which marks them with a Type
                    // attribute so ReadJumpAction can tell them apart.
                    case ActionType.Overlay:
                        WriteJumpAction(writer, actions[index] as ICfJumpAction);
                        break;
                    case ActionType.Delay:
                        WriteDelayAction(writer, actions[index] as ICfDelayAction);
                        break;
                    case ActionType.ChannelMacro:
                        WriteChannelMacroAction(writer, actions[index] as ICfChannelMacroAction);
                        break;
                    case ActionType.Relay:
                        WriteRelayAction(writer, actions[index] as ICfRelayAction);
                        break;
                    case ActionType.Sound:
                        WriteSoundAction(writer, actions[index] as ICfSoundAction);
                        break;
                    case ActionType.Macro:
                        // Macro actions are written under the ButtonAlias tag by WriteMacroAction,
                        // which ReadActionList maps back to ReadMacroAction.
                        WriteMacroAction(writer, actions[index] as MacroAction);
                        break;
                    default:
                        // Action types without a case are left out of the file with a warning, so
                        // they are gone after reading the file back.
                        Log.Warning("Not storing action of type: " + actions[index].Type.ToString());
                        break;
                }
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// reads the action definition from actionlist tag
        /// </summary>
        /// <param name="reader">XmlTextReader by which the actionlist will be drawn from disk</param>
        protected virtual ICfMacroAction ReadMacroAction(XmlTextReader reader)
        {
            // A macro action comes from a ButtonAlias element with an Id attribute, and its
            // CategoryId and MacroId children say which macro it refers to. An empty element, a
            // missing Id or an unknown Id returns null.
            if (reader.IsEmptyElement)
            {
                return null;
            }

            // get the unique identifier of this macro action
            if (!reader.MoveToAttribute("Id"))
            {
                return null;
            }

            uint id = XmlConvert.ToUInt32(reader.Value);
            ICfMacroAction macroAction = dataManager.GetMacroAction(id);
            Log.Assert(macroAction != null, "Macro action cannot be null. Invalid ID found.");
            if (macroAction == null)
            {
                return null;
            }

            while (reader.Read())
            {
                // Read category id tag.
                if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("CategoryId"))
                {
                    if (ReadElement(reader))
                    {
                        macroAction.CategoryId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                // Read macro id tag.
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("MacroId"))
                {
                    if (ReadElement(reader))
                    {
                        macroAction.MacroId = XmlConvert.ToUInt32(reader.Value);
                    }
                }

                // is actiondefinitionlist ending tag?
                else if (reader.NodeType == XmlNodeType.EndElement
                    && reader.Name == reader.NameTable.Get("ButtonAlias"))
                {
                    // Returns at the closing ButtonAlias tag so ReadActionList continues with the
                    // next action.
                    return macroAction;
                }
            }

            return macroAction;
        }

        /// <summary>
        /// writes the action definition in actionlist tag
        /// </summary>
        /// <param name="writer">XmlTextWriter by which the actionlist will be streamed to disk</param>
        /// <param name="macroAction">The macro action to save to stream</param>
        protected virtual void WriteMacroAction(XmlTextWriter writer, ICfMacroAction macroAction)
        {
            Log.Assert(macroAction != null, "Macro action cannot be null.");
            if (macroAction == null)
            {
                return;
            }
            writer.WriteStartElement("ButtonAlias");

            writer.WriteAttributeString("Id", macroAction.Id.ToString());
            // write reference to external actionlist position
            if (macroAction.MacroId != 0 && macroAction.CategoryId != 0)
            {
                // CategoryId and MacroId are written only together and only when both are
                // non-zero. For example, CategoryId 4 with MacroId 0 writes neither, so after
                // reading, the action keeps whatever values dataManager gave it for its Id.
                writer.WriteElementString("CategoryId", macroAction.CategoryId.ToString());
                writer.WriteElementString("MacroId", macroAction.MacroId.ToString());
            }

            writer.WriteEndElement();
        }
        #endregion // ActionList

        #region ButtonItems

        /// <summary>
        /// Each Item element gives the Id, and the Button, Panel, SystemItem or Group element
        /// inside it looks the item up, adds it to the page and reads its content. Buttons are
        /// fetched as macros only when the page's runtime type is exactly MacroCategory, since the
        /// check compares GetType with typeof rather than testing with is.
        /// </summary>
        protected override void ReadItems(XmlTextReader reader, ICfPage page)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            Log.Assert(page != null, "Null reference cannot be passed as parameter.");
            if (page == null)
            {
                return;
            }

            ICfButtonItem lastReadVisibleItem = null;

            // id of the item currently being read
            uint id = 0;

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Item"))
                {
                    if (reader.MoveToAttribute("Id"))
                    {
                        // The Id from the attribute is used by the next item-kind element, and a
                        // closing Item tag resets it to 0.
                        id = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Button"))
                {
                    if (page.GetType() == typeof(MacroCategory))
                    {
                        // Macros on a macro category come from GetMacro; buttons on every other
                        // page come from GetButtonItem.
                        lastReadVisibleItem = dataManager.GetMacro(id);
                    }
                    else
                    {
                        lastReadVisibleItem = dataManager.GetButtonItem(id);
                    }
                    Log.Assert(lastReadVisibleItem != null, "Null reference detected due to possible invalid Id.");
                    if (lastReadVisibleItem != null)
                    {
                        // Items are added to the page before their content is read, so page order
                        // follows document order even when reading the content changes nothing.
                        page.AddItem(lastReadVisibleItem);

                        ReadButtonItem(reader, lastReadVisibleItem);
                    }

                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Panel"))
                {
                    // Panel, SystemItem and Group items each have a dedicated reader that consumes
                    // their element after the item has been added to the page.
                    ICfPanelItem panelItem = dataManager.GetPanelItem(id);
                    Log.Assert(panelItem != null, "Null reference detected due to possible invalid Id.");
                    if (panelItem != null)
                    {
                        page.AddItem(panelItem);

                        ReadPanelItem(reader, panelItem);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("SystemItem"))
                {
                    ICfSystemItem systemItem = dataManager.GetSystemItem(id);
                    Log.Assert(systemItem != null, "Null reference detected due to possible invalid Id.");
                    if (systemItem != null)
                    {
                        page.AddItem(systemItem);

                        ReadSystemItem(reader, systemItem);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Group"))
                {
                    ICfGroupItem groupItem = dataManager.GetGroupItem(id);
                    Log.Assert(groupItem != null, "Null reference detected due to possible invalid Id.");
                    if (groupItem != null)
                    {
                        page.AddItem(groupItem);

                        ReadGroupItem(reader, groupItem);
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement
                    && reader.Name == reader.NameTable.Get("Item"))
                {
                    id = 0;
                }
                // Stop reading at the end of the items node.
                else if (reader.NodeType == XmlNodeType.EndElement
                    && reader.Name == reader.NameTable.Get("Items"))
                {
                    // Returns on the closing Items tag, leaving ReadPages to continue with the
                    // rest of the Page.
                    return;
                }
            }
        }

        /// <summary>
        /// reads the button definition (enclosed between button tags) and sets properties within the newbutton object
        /// </summary>
        /// <param name="reader">XmlTextReader stream position is at the beginning of the button tag</param>
        /// <param name="buttonItem">The button item whose properties will be set</param>
        protected override void ReadButtonItem(XmlTextReader reader, ICfButtonItem buttonItem)
        {
            // Applies each known child of a Button to buttonItem until the closing Button tag.
            // Position, Dimension and the colours are parsed by helpers, and the image ids,
            // HardKeyLinkEnabled and KeyId are parsed from the text ReadElement reaches. The label
            // is read into the object the button already holds instead of being replaced.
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
                if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Position"))
                {
                    // ReadPoint, ReadSize and ReadColor each parse the element the reader is on
                    // and return the value assigned here.
                    buttonItem.Position = ReadPoint(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Dimension"))
                {
                    buttonItem.Dimension = ReadSize(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("BackgroundColor"))
                {
                    buttonItem.BackgroundColor = ReadColor(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("BackgroundColorPressed"))
                {
                    buttonItem.BackgroundColorPressed = ReadColor(reader);
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("ImageId"))
                {
                    if (ReadElement(reader))
                    {
                        buttonItem.ImageId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("ImagePressedId"))
                {
                    if (ReadElement(reader))
                    {
                        buttonItem.PressedImageId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Label"))
                {
                    ICfLabel label;
                    buttonItem.GetLabel(out label);
                    // The label returned by GetLabel is passed to ReadLabel, so the button's
                    // existing label is filled in place.
                    ReadLabel(reader, label);
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("ActionList"))
                {
                    // read the button's actionlist
                    ICfActionList actionlist = ReadActionList(reader);
                    if (actionlist != null)
                    {
                        buttonItem.SetActionList(actionlist);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("ScriptName"))
                {
                    bool scriptNameReadOnly = false;
                    // As in ReadPages, ReadOnly is read from the attribute before the reader moves
                    // back to the element, and it is applied only together with a returned name.
                    if (reader.MoveToAttribute("ReadOnly"))
                    {
                        scriptNameReadOnly = Convert.ToBoolean(reader.Value);
                        reader.MoveToElement();
                    }

                    if (ReadElement(reader))
                    {
                        buttonItem.ProntoScriptName = reader.Value;
                        buttonItem.ProntoScriptNameReadOnly = scriptNameReadOnly;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("Script"))
                {
                    // read the button's script
                    if (ReadElement(reader) && reader.NodeType == XmlNodeType.CDATA)
                    {
                        // The button script is accepted only from a CDATA node, as for pages and
                        // activities.
                        buttonItem.ProntoScript = reader.ReadString();
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("ActiveScript"))
                {
                    // ActiveScript is a flag element: presence sets true, and absence does not
                    // clear an earlier true.
                    buttonItem.IsProntoScriptActive = true;
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("HardKeyLinkEnabled"))
                {
                    if (ReadElement(reader))
                    {
                        // bool.Parse accepts the True or False text written by Convert.ToString in
                        // WriteButtonItem.
                        buttonItem.IsLinkedToHardKey = bool.Parse(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("KeyId"))
                {
                    if (ReadElement(reader))
                    {
                        // KeyId is written by name here, unlike the integer KeyID inside Keys.
                        // Enum.Parse reads the name back case-sensitively, and an unknown name
                        // throws out of this method.
                        buttonItem.KeyId = (KeyId)Enum.Parse(typeof(KeyId), reader.Value);
                    }
                }
                // is button ending tag?
                else if (reader.NodeType == XmlNodeType.EndElement
                    && reader.Name == reader.NameTable.Get("Button"))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Writes a Button element whose children mirror ReadButtonItem. It writes position,
        /// dimension and colours, the non-zero image ids, the label, ScriptName with its ReadOnly
        /// attribute, the script and the ActiveScript flag. Then come the optional action list and
        /// HardKeyLinkEnabled and KeyId, which are always written.
        /// </summary>
        protected override void WriteButtonItem(XmlTextWriter writer, ICfButtonItem button)
        {
            Log.Assert(button != null, "Button Item cannot be null");
            if (button == null)
            {
                return;
            }

            writer.WriteStartElement("Button");

            // write position
            WritePoint(writer, "Position", button.Position);

            // write dimension
            WriteSize(writer, "Dimension", button.Dimension);

            // write colors
            WriteColor(writer, "BackgroundColor", button.BackgroundColor);
            WriteColor(writer, "BackgroundColorPressed", button.BackgroundColorPressed);

            // write icon
            if (button.ImageId != 0)
            {
                writer.WriteElementString("ImageId", button.ImageId.ToString());
            }

            if (button.PressedImageId != 0)
            {
                writer.WriteElementString("ImagePressedId", button.PressedImageId.ToString());
            }

            // write label
            ICfLabel label;
            button.GetLabel(out label);
            WriteLabel(writer, label);
            writer.WriteStartElement("ScriptName");
            writer.WriteAttributeString("ReadOnly", button.ProntoScriptNameReadOnly.ToString());
            writer.WriteString(button.ProntoScriptName);
            writer.WriteEndElement();
            // write pronto script (if any) connected to button
            WriteProntoScript(writer, button.ProntoScript);
            // ActiveScript is written as an empty flag element only for an active script.
            if (button.IsProntoScriptActive)
            {
                writer.WriteStartElement("ActiveScript");
                writer.WriteEndElement();
            }

            // write actionlist to stream
            ICfActionList actionlist;
            // The action list is optional, and ReadButtonItem sets one only when it meets an
            // ActionList element.
            button.GetActionList(out actionlist);
            if (actionlist != null)
            {
                WriteActionList(writer, actionlist);
            }

            // Write if the button is linked to a hardkey
            writer.WriteElementString("HardKeyLinkEnabled", System.Convert.ToString(button.IsLinkedToHardKey));

            // Write defined key id
            writer.WriteElementString("KeyId", button.KeyId.ToString());

            // close the button element
            writer.WriteEndElement();
        }
        #endregion // ButtonItems

        #region ControlPanelSettings

        /// <summary>
        /// The settings are cast to the concrete ControlPanelSettings and write their own content
        /// inside the ControlPanelSettings element; ReadControlPanelSettings hands the reader to
        /// the matching ReadXml.
        /// </summary>
        protected override void WriteControlPanelSettings(XmlTextWriter writer, ICfControlPanelSettings controlPanelSettings)
        {
            Log.Assert(controlPanelSettings != null, "Control Panel Settings cannot be null. Invalid ID found.");
            if (controlPanelSettings == null)
            {
                return;
            }

            writer.WriteStartElement("ControlPanelSettings");

            (controlPanelSettings as ControlPanelSettings).WriteXml(writer);

            writer.WriteEndElement();
        }

        protected override void ReadControlPanelSettings(XmlTextReader reader, ICfControlPanelSettings controlPanelSettings)
        {
            // An empty element means there is nothing to read, so the settings object keeps its
            // current values.
            if (reader.IsEmptyElement)
            {
                return;
            }

            Log.Assert(controlPanelSettings != null, "ControlPanelSettings cannot be null");
            if (controlPanelSettings == null)
            {
                return;
            }

            (controlPanelSettings as ControlPanelSettings).ReadXml(reader);
        }

        #endregion // ControlPanelSettings

        #region Jump Action

        /// <summary>
        /// reads the jump action (enclosed between jump tags)
        /// </summary>
        /// <param name="reader">XmlTextReader stream position is at the beginning of the jumpaction tag</param>
        /// <returns>the read jump action, or null if none was read</returns>
        protected override ICfJumpAction ReadJumpAction(XmlTextReader reader)
        {
            // A jump action is looked up as an overlay action when its Type attribute equals
            // Overlay, ignoring case. Otherwise, or when that lookup fails, it is looked up as a
            // plain jump action by the same Id. Marker elements such as PageJump set the jump
            // type, ActivityId and PageId set targets, and the overlay-only elements set display
            // and transition modes.
            if (reader.IsEmptyElement)
            {
                return null;
            }

            // get the unique identifier of this jump action
            if (!reader.MoveToAttribute("Id"))
            {
                return null;
            }

            ICfJumpAction jumpAction = null;

            uint id = XmlConvert.ToUInt32(reader.Value);
            if (reader.MoveToAttribute("Type"))
            {
                if (String.Compare(reader.Value, "Overlay", true) == 0)
                {
                    jumpAction = dataManager.GetOverlayAction(id);
                }
            }
            // Also reached when GetOverlayAction returns null, so an Id not known as an overlay
            // action is tried as a plain jump action.
            if (jumpAction == null)
            {
                jumpAction = dataManager.GetJumpAction(id);
            }
            Log.Assert(jumpAction != null, "Jump action cannot be null. Invalid ID found.");
            if (jumpAction == null)
            {
                return null;
            }

            while (reader.Read())
            {
                // read function action keyword
                if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("ActivityId"))
                {
                    if (ReadElement(reader))
                    {
                        jumpAction.ActivityId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("PageId"))
                {
                    if (ReadElement(reader))
                    {
                        jumpAction.PageId = XmlConvert.ToUInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("ActivityJump"))
                {
                    // Each jump kind is an empty marker element, and the last one met decides the
                    // JumpType.
                    jumpAction.JumpType = JumpActionType.Activity;
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("PageJump"))
                {
                    jumpAction.JumpType = JumpActionType.Page;
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("BrowseBackwardJump"))
                {
                    jumpAction.JumpType = JumpActionType.BrowseBackward;
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("BrowseForwardJump"))
                {
                    jumpAction.JumpType = JumpActionType.BrowseForward;
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("HomeJump"))
                {
                    jumpAction.JumpType = JumpActionType.Home;
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("PageDownJump"))
                {
                    jumpAction.JumpType = JumpActionType.PageDown;
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("PageUpJump"))
                {
                    jumpAction.JumpType = JumpActionType.PageUp;
                }
                // Overlay specific actions.
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("OverlayDisplayMode"))
                {
                    if (ReadElement(reader))
                    {
                        // Enum.Parse ignores case here. Any failure in parsing or assigning is
                        // logged as a warning and leaves the action unchanged, so one bad value
                        // does not stop reading the jump.
                        try
                        {
                            (jumpAction as ICfOverlayAction).OverlayDisplayMode = (OverlayDisplayMode)Enum.Parse(typeof(OverlayDisplayMode), reader.Value, true);
                        }
                        catch (Exception ex)
                        {
                            Log.Warning("Error occurred: " + ex.Message);
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == reader.NameTable.Get("TransitionMode"))
                {
                    if (ReadElement(reader))
                    {
                        try
                        {
                            (jumpAction as ICfOverlayAction).JumpTransitionMode = (JumpTransitionMode)Enum.Parse(typeof(JumpTransitionMode), reader.Value, true);
                        }
                        catch (Exception ex)
                        {
                            Log.Warning("Error occurred: " + ex.Message);
                        }
                    }
                }
                // is jumpaction ending tag?
                else if (reader.NodeType == XmlNodeType.EndElement
                    && reader.Name == reader.NameTable.Get("Jump"))
                {
                    // Returns at the closing Jump tag so ReadActionList continues with the next
                    // action.
                    return jumpAction;
                }
            }

            return jumpAction;
        }

        /// <summary>
        /// write the jump action (enclosed between jump tags)
        /// </summary>
        /// <param name="writer">XmlStreamWriter by which the signalobject will be streamed to disk</param>
        /// <param name="jumpAction">Discrete Jump Action object</param>
        protected override void WriteJumpAction(XmlTextWriter writer, ICfJumpAction jumpAction)
        {
            // Writes the Id attribute, a Type attribute of Overlay for overlay actions, a marker
            // element for the jump kind and the ids that kind uses. Ids of 0 are left out. For
            // example, a page jump with ActivityId 0 and PageId 7 writes PageJump and PageId 7
            // only, and after reading, ActivityId keeps the value the looked-up object had.
            Log.Assert(jumpAction != null, "Jump action cannot be null.");
            if (jumpAction == null)
            {
                return;
            }

            writer.WriteStartElement("Jump");

            writer.WriteAttributeString("Id", jumpAction.Id.ToString());
            bool overlayAction = jumpAction is ICfOverlayAction;
            if (overlayAction)
            {
                // ReadJumpAction uses this attribute to choose GetOverlayAction; without it an
                // overlay action would be looked up as a plain jump action when read back.
                writer.WriteAttributeString("Type", "Overlay");
            }

            // write unique identifier and possibly therefore reference to external jumpaction position
            switch (jumpAction.JumpType)
            {
                case JumpActionType.Activity:
                    writer.WriteElementString("ActivityJump", "");
                    // Activity jumps store only the activity id; PageId is not written for them.
                    if (jumpAction.ActivityId != 0)
                    {
                        writer.WriteElementString("ActivityId", jumpAction.ActivityId.ToString());
                    }
                    break;
                case JumpActionType.Page:
                    writer.WriteElementString("PageJump", "");
                    if (overlayAction)
                    {
                        // Display and transition modes are written by enum name only for page
                        // jumps of overlay actions, and ReadJumpAction parses them back ignoring
                        // case.
                        writer.WriteElementString("OverlayDisplayMode", jumpAction.OverlayDisplayMode.ToString());
                        writer.WriteElementString("TransitionMode", jumpAction.JumpTransitionMode.ToString());
                    }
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
            }

            writer.WriteEndElement();
        }
        #endregion // Jump Action

        #endregion // Member functions
    }
}
