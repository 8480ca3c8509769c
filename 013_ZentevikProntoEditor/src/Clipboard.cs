/*
 * Keeps a private, in-memory clipboard of editor elements. Each Copy overload follows the same
 * sequence: it calls Clear, returns 0 for a null or empty source, takes the ProntoType from the
 * source, adds copies made with CreateCopy against the clipboard's own DataManager, records a
 * ClipboardContentType and returns how many elements it holds. Clear undoes that state by
 * unlinking and removing every stored element, closing the DataManager and setting the type back
 * to Unknown. Content, Contents and ContentType read whatever the last Copy or Clear left behind.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Remoting;
using Zentevik.Pronto.Editor.Properties;

namespace Zentevik.Pronto.Editor
{
  /// <summary>
  /// The central portion of the clipboard implementation for copy/pasting all
  /// pronto editor structures. 
  /// 
  /// The main issues with implementing the clipboard via the Windows clipboard is
  /// that everything on that has to be serialized (at least) - which totally pulls
  /// apart the model of objects.
  /// 
  /// So, instead an internal clipboard approach is taken whereby we copy the elements
  /// to a private area of memory.
  /// </summary>
  public class Clipboard
  {
    /// <summary>
    /// Only the Copy overloads set this, and Clear sets it back to Unknown, so it always describes
    /// the elements currently in dataElementCollection.
    /// </summary>
    private ClipboardContentType clipboardContentType;
    private bool allowWindowsClipboard;
    /// <summary>
    /// Holds the copies, not the source elements. The Copy overloads skip null sources, so every
    /// stored entry comes from a non-null source.
    /// </summary>
    private Collection<Element> dataElementCollection = new Collection<Element>();
    /// <summary>
    /// Created once per clipboard and reused for every copy. Clear closes it, and the next Copy
    /// sets its ProntoType again before it creates new copies in it.
    /// </summary>
    private DataManager dataManager = new DataManager();

    public Clipboard()
    {
    }

    public bool AllowWindowsClipboard
    {
      get { return allowWindowsClipboard; }
      set { allowWindowsClipboard = value; }
    }

    public Element Content
    {
      get 
      {
        // This yields an element only when exactly one is held. A multi-selection of two items
        // therefore gives null here, and callers must use Contents instead.
        if (dataElementCollection.Count == 1 && dataElementCollection[0] != null)
        {
          return dataElementCollection[0];
        }
        
          return null;
      }
    }

    public Collection<Element> Contents
    {
      // This returns the live collection, not a snapshot, so any change a caller makes to it
      // changes the clipboard's contents directly.
      get { return this.dataElementCollection; }
    }
        
    
    public ClipboardContentType ContentType
    {
      get { return this.clipboardContentType; }
    }

    public void Clear()
    {
      // The count is taken once because the second loop shrinks the collection while it runs.
      int cnt = this.dataElementCollection.Count;
      for (int i = 0; i < cnt; i++)
      {
        // Every element is unlinked before any is removed, so no element is dropped while it still
        // holds external links.
        this.dataElementCollection[i].ClearExternalLinks();
      }
      // Removing from the end keeps the indices of the remaining entries from shifting. For three
      // entries it removes index 2, then 1, then 0.
      for (int i = cnt-1; i >= 0; i--)
      {
        this.dataElementCollection.RemoveAt(i);
      }
      
      // The DataManager is closed only after the copies that were created in it have been unlinked
      // and removed.
      this.dataManager.Close();
      this.clipboardContentType = ClipboardContentType.Unknown;
    }

    public ProntoType ProntoType
    {
      get { return this.dataManager.ProntoType; }
      // The setter is private and writes straight into the clipboard's DataManager. The Copy
      // overloads set it after Clear and before any CreateCopy call.
      private set { this.dataManager.ProntoType = value; }
    }

    public int Copy(Collection<Item> items)
    {
      //actually, the hypotheses should always be true, but...no harm in checking
      this.Clear();
      
      // An empty collection still clears the previous contents first, so the caller gets 0 and the
      // content type is left as Unknown.
      if (items.Count <= 0)
      {
        return 0;
      }

      // The type comes from the first entry alone, so that entry must be non-null. The remaining
      // items are assumed to share the same ProntoType.
      this.ProntoType = items[0].DataManager.ProntoType;

      Item item = null;
      for (int i = 0; i < items.Count; ++i)
      {
        item = items[i];
        // Null entries are skipped rather than stored. Items [a, null, b] therefore store two
        // copies and return 2.
        if (item != null)
        {
          // Each copy is built in the clipboard's own DataManager, which keeps it apart from the
          // document the original belongs to.
          this.dataElementCollection.Add(item.CreateCopy(this.dataManager));
        }
      }

      this.clipboardContentType = ClipboardContentType.MultipleSelectionWithItems;

      // The return value counts the copies actually stored, which can be less than items.Count
      // when there are nulls.
      return this.dataElementCollection.Count;
    }

    /// <summary>
    /// This follows the same pattern as the Item overload: it clears, reads the type from the first
    /// key, skips nulls, copies into the clipboard's manager and returns how many keys were stored.
    /// </summary>
    public int Copy(Collection<FirmKey> keys)
    {
      //actually, the hypotheses should always be true, but...no harm in checking
      this.Clear();
      
      if (keys.Count <= 0)
      {
        return 0;
      }

      this.ProntoType = keys[0].DataManager.ProntoType;

      FirmKey key = null;
      for (int i = 0; i < keys.Count; ++i)
      {
        key = keys[i];
        if (key != null)
        {
          this.dataElementCollection.Add(key.CreateCopy(this.dataManager));
        }
      }

      this.clipboardContentType = ClipboardContentType.MultipleSelectionWithFirmKeys;

      return this.dataElementCollection.Count;
    }

    /// <summary>
    /// The Action and Include collection overloads repeat the Item overload step for step and
    /// differ only in the content type they record.
    /// </summary>
    public int Copy(Collection<Action> actions)
    {
      //actually, the hypotheses should always be true, but...no harm in checking
      this.Clear();
      
      if (actions.Count <= 0)
      {
        return 0;
      }

      this.ProntoType = actions[0].DataManager.ProntoType;

      Action action = null;
      for (int i = 0; i < actions.Count; ++i)
      {
        action = actions[i];
        if (action != null)
        {
          this.dataElementCollection.Add(action.CreateCopy(this.dataManager));
        }
      }

      this.clipboardContentType = ClipboardContentType.MultipleSelectionWithActions;

      return this.dataElementCollection.Count;
    }

    public int Copy(Collection<Include> includes)
    {
      //actually, the hypotheses should always be true, but...no harm in checking
      this.Clear();
      
      if (includes.Count <= 0)
      {
        return 0;
      }

      this.ProntoType = includes[0].DataManager.ProntoType;

      Include include = null;
      for (int i = 0; i < includes.Count; ++i)
      {
        include = includes[i];
        if (include != null)
        {
          this.dataElementCollection.Add(include.CreateCopy(this.dataManager));
        }
      }

      this.clipboardContentType = ClipboardContentType.MultipleSelectionWithIncludes;

      return this.dataElementCollection.Count;
    }

    /// <summary>
    /// The Project case differs from the others in two ways: it takes ProntoType from the project
    /// itself rather than from a DataManager, and it uses the parameterless CreateCopy.
    /// </summary>
    public int Copy(Project project)
    {
      this.Clear();
      if (project == null)
      {
        return 0;
      }

      this.ProntoType = project.ProntoType;
      // The result of CreateCopy is cast to Element so that it can be stored with the other
      // clipboard contents.
      this.dataElementCollection.Add((Element)project.CreateCopy());
      this.clipboardContentType = ClipboardContentType.Project;

      return this.dataElementCollection.Count;
    }

    /// <summary>
    /// Each single-element overload from here on stores at most one copy. It returns 1 on success
    /// and 0 for null, and in both cases the earlier contents are gone.
    /// </summary>
    public int Copy(Activity activity)
    {
      this.Clear();
      if (activity == null)
      {
        return 0;
      }

      this.ProntoType = activity.DataManager.ProntoType;
      this.dataElementCollection.Add(activity.CreateCopy(this.dataManager));
      this.clipboardContentType = ClipboardContentType.Activity;

      return this.dataElementCollection.Count;
    }

    /// <summary>
    /// Each activity kind records its own content type, so a paste can tell a lighting activity
    /// apart from a plain Activity.
    /// </summary>
    public int Copy(LutronLightingActivity activity)
    {
      this.Clear();
      if (activity == null)
      {
        return 0;
      }

      this.ProntoType = activity.DataManager.ProntoType;
      this.dataElementCollection.Add(activity.CreateCopy(this.dataManager));
      this.clipboardContentType = ClipboardContentType.LutronLightingControlActivity;

      return this.dataElementCollection.Count;
    }

    public int Copy(EscientServerActivity activity)
    {
      this.Clear();
      if (activity == null)
      {
        return 0;
      }

      this.ProntoType = activity.DataManager.ProntoType;
      this.dataElementCollection.Add(activity.CreateCopy(this.dataManager));
      this.clipboardContentType = ClipboardContentType.EscientServerActivity;

      return this.dataElementCollection.Count;
    }

    public int Copy(IMergeServerActivity activity)
    {
      this.Clear();
      if (activity == null)
      {
        return 0;
      }

      this.ProntoType = activity.DataManager.ProntoType;
      this.dataElementCollection.Add(activity.CreateCopy(this.dataManager));
      this.clipboardContentType = ClipboardContentType.IMergeServerActivity;

      return this.dataElementCollection.Count;
    }

    public int Copy(WindowsMediaCenterActivity activity)
    {
      this.Clear();
      if (activity == null)
      {
        return 0;
      }

      this.ProntoType = activity.DataManager.ProntoType;
      this.dataElementCollection.Add(activity.CreateCopy(this.dataManager));
      this.clipboardContentType = ClipboardContentType.WindowsMediaCenterActivity;

      return this.dataElementCollection.Count;
    }

    /// <summary>
    /// A device is copied in the clipboard's DataManager just as the activities are. Only the
    /// ContentType recorded here marks it as a device.
    /// </summary>
    public int Copy(Device device)
    {
      this.Clear();
      if (device == null)
      {
        return 0;
      }

      this.ProntoType = device.DataManager.ProntoType;
      this.dataElementCollection.Add(device.CreateCopy(this.dataManager));
      this.clipboardContentType = ClipboardContentType.Device;

      return this.dataElementCollection.Count;
    }

    public int Copy(Page page)
    {
      this.Clear();
      if (page == null)
      {
        return 0;
      }

      this.ProntoType = page.DataManager.ProntoType;
      this.dataElementCollection.Add(page.CreateCopy(this.dataManager));
      this.clipboardContentType = ClipboardContentType.Page;

      return this.dataElementCollection.Count;
    }

    /// <summary>
    /// The Button, Panel, SystemItem and Group overloads each record a distinct content type,
    /// unlike the multi-item overload, which records MultipleSelectionWithItems.
    /// </summary>
    public int Copy(ButtonItem item)
    {
      this.Clear();
      if (item == null)
      {
        return 0;
      }

      this.ProntoType = item.DataManager.ProntoType;
      this.dataElementCollection.Add(item.CreateCopy(this.dataManager));
      this.clipboardContentType = ClipboardContentType.Button;

      return this.dataElementCollection.Count;
    }

    public int Copy(PanelItem item)
    {
      this.Clear();
      if (item == null)
      {
        return 0;
      }

      this.ProntoType = item.DataManager.ProntoType;
      this.dataElementCollection.Add(item.CreateCopy(this.dataManager));
      this.clipboardContentType = ClipboardContentType.Panel;

      return this.dataElementCollection.Count;
    }

    public int Copy(SystemItem item)
    {
      this.Clear();
      if (item == null)
      {
        return 0;
      }

      this.ProntoType = item.DataManager.ProntoType;
      this.dataElementCollection.Add(item.CreateCopy(this.dataManager));
      this.clipboardContentType = ClipboardContentType.SystemItem;

      return this.dataElementCollection.Count;
    }

    public int Copy(GroupItem item)
    {
      this.Clear();
      if (item == null)
      {
        return 0;
      }

      this.ProntoType = item.DataManager.ProntoType;
      this.dataElementCollection.Add(item.CreateCopy(this.dataManager));
      this.clipboardContentType = ClipboardContentType.Group;

      return this.dataElementCollection.Count;
    }

    /// <summary>
    /// A single FirmKey records FirmKey, while a collection of keys records
    /// MultipleSelectionWithFirmKeys, even when that collection holds only one key.
    /// </summary>
    public int Copy(FirmKey item)
    {
      this.Clear();
      if (item == null)
      {
        return 0;
      }

      this.ProntoType = item.DataManager.ProntoType;
      this.dataElementCollection.Add(item.CreateCopy(this.dataManager));
      this.clipboardContentType = ClipboardContentType.FirmKey;

      return this.dataElementCollection.Count;
    }

    public int Copy(DelayAction action)
    {
      this.Clear();
      if (action == null)
      {
        return 0;
      }

      this.ProntoType = action.DataManager.ProntoType;
      this.dataElementCollection.Add(action.CreateCopy(this.dataManager));
      // The Delay, Sound, Relay, Jump, ChannelMacro and Function overloads all record the same
      // Action type, so ContentType cannot tell these action kinds apart.
      this.clipboardContentType = ClipboardContentType.Action;

      return this.dataElementCollection.Count;
    }

    public int Copy(SoundAction action)
    {
      this.Clear();
      if (action == null)
      {
        return 0;
      }

      this.ProntoType = action.DataManager.ProntoType;
      this.dataElementCollection.Add(action.CreateCopy(this.dataManager));
      this.clipboardContentType = ClipboardContentType.Action;

      return this.dataElementCollection.Count;
    }

    public int Copy(RelayAction action)
    {
      this.Clear();
      if (action == null)
      {
        return 0;
      }

      this.ProntoType = action.DataManager.ProntoType;
      this.dataElementCollection.Add(action.CreateCopy(this.dataManager));
      this.clipboardContentType = ClipboardContentType.Action;

      return this.dataElementCollection.Count;
    }

    public int Copy(JumpAction action)
    {
      this.Clear();
      if (action == null)
      {
        return 0;
      }

      this.ProntoType = action.DataManager.ProntoType;
      this.dataElementCollection.Add(action.CreateCopy(this.dataManager));
      this.clipboardContentType = ClipboardContentType.Action;

      return this.dataElementCollection.Count;
    }

    public int Copy(ChannelMacroAction action)
    {
      this.Clear();
      if (action == null)
      {
        return 0;
      }

      this.ProntoType = action.DataManager.ProntoType;
      this.dataElementCollection.Add(action.CreateCopy(this.dataManager));
      this.clipboardContentType = ClipboardContentType.Action;

      return this.dataElementCollection.Count;
    }

    public int Copy(FunctionAction action)
    {
      this.Clear();
      if (action == null)
      {
        return 0;
      }

      this.ProntoType = action.DataManager.ProntoType;
      this.dataElementCollection.Add(action.CreateCopy(this.dataManager));
      this.clipboardContentType = ClipboardContentType.Action;

      return this.dataElementCollection.Count;
    }

    /// <summary>
    /// A macro category and a single macro each get their own content type, separate from the
    /// action types.
    /// </summary>
    public int Copy(MacroCategory category)
    {
      this.Clear();
      if (category == null)
      {
        return 0;
      }

      this.ProntoType = category.DataManager.ProntoType;
      this.dataElementCollection.Add(category.CreateCopy(this.dataManager));
      this.clipboardContentType = ClipboardContentType.MacroCategory;

      return this.dataElementCollection.Count;
    }

    public int Copy(Macro macro)
    {
      this.Clear();
      if (macro == null)
      {
        return 0;
      }

      this.ProntoType = macro.DataManager.ProntoType;
      this.dataElementCollection.Add(macro.CreateCopy(this.dataManager));
      // As in every overload, the content type is set only after the copy has been added, so if
      // CreateCopy throws, the type stays as Unknown from Clear.
      this.clipboardContentType = ClipboardContentType.Macro;

      return this.dataElementCollection.Count;
    }
  }
}
