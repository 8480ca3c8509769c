/*
 * Defines several configuration node classes, the abstract visitor that walks them, and a visitor
 * that computes the byte size of each binary memory section. Each node's Accept passes the node to
 * the matching Visit method and rewraps any exception with the failing function's trace, so a
 * failure deep in the tree reports every level it passed through. The Visitor base holds the
 * writer and its log and provides GetStructureSize, which turns a binary struct instance into a
 * byte count by matching on its type name. SizeVisitor keeps one running total per section. It
 * stores each item's offset as that section's total before the item's own size is added. Several
 * of its methods set an already-sized flag on the node so that an object reached from more than
 * one place is counted once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Zentevik.Pronto.Common;

using Trace = DebugSupport.Trace;

namespace Zentevik.Pronto.Editor.BinaryTranslate
{
  public partial class ConfigBinaryWriter
  {
    #region Embedded classes
    #region ConfigData
    public partial class ConfigData
    { // The embedded classes of class ConfigData do not necessarilly correspond with binary objects.
      // They are used to store and organize data that are needed to calculate the sizes of different memory sections.

      public enum ActivityType { ACTIVITY_TYPE_NORMAL, ACTIVITY_TYPE_LUTRON, ACTIVITY_TYPE_ESCIENT, ACTIVITY_TYPE_IMERGE, ACTIVITY_TYPE_WMCEPC, ACTIVITY_TYPE_MACRO };

      public enum enumTestType { TEST_BOOLEAN, TEST_VARIABLE };

      #region Embedded CFobject classes.
      public partial class CFstring : CFobject
      { 
        public string Label
        {
          get { return GetLabel(); }
          set { SetLabel(value); }
        }
        
        #region Accept
        /// <summary>
        /// Double dispatch into VisitString. Any exception is rethrown as a
        /// ConfigBinaryWriterException that carries only the original message plus this function's
        /// trace, so each enclosing Accept or Visit adds one more line to the message.
        /// </summary>
        public override void Accept(Visitor visitor)
        {
          try { visitor.VisitString(this); }
          catch (Exception e) { throw new ConfigBinaryWriterException("{0}\nException in {1}",e.Message,Trace.Function(this)); }
        }
        #endregion Accept
      } // endof class CFstring
      
      /// <summary>
      /// Carries a test kind and a boolean condition. VisitPowerSenseAction reads TestCondition to
      /// decide which extra command structs are sized for a power-sense start.
      /// </summary>
      public class TestElement : CFobject
      {
        public enumTestType TestType;
        public bool TestCondition;

        #region Constructor
        public TestElement(ConfigData configData) : base(configData)
        {
        }
        #endregion Constructor

        #region Accept
        public override void Accept(Visitor visitor)
        {
          try { visitor.VisitTestElement(this); }
          catch (Exception e) { throw new ConfigBinaryWriterException("{0}\nException in {1}",e.Message,Trace.Function(this)); }
        }
        #endregion Accept
      } //endof class TestElement

      /// <summary>
      /// Node for Wi-Fi tuning data. The AlreadySized and AlreadyStored flags and InterfaceIndex
      /// are bookkeeping for the writer. The remaining fields mirror the binary struct, whose size
      /// GetStructureSize takes as a whole from S_CFWIFITUNING.
      /// </summary>
      public class CFwifiTuning : CFobject
      { 
        //Internal variables
        public bool AlreadySized;
        public bool AlreadyStored;
        public byte InterfaceIndex;
        //Binary struct variables
        public byte wifiBitmask;
        public byte[] bssid;
        public WifiRoamingMode roamingMode;
        public WifiChannelSelectionMode roamingChannelSelectionMode;
        public BitArray roamingChannels;
        public uint rescanInterval;

        #region Constructor
        public CFwifiTuning(ConfigData configData) : base(configData)
        {
          CFtype = (int)S_CFOBJECTTYPE.OBJECT_WIFI_TUNING;
          // A BSSID is a six-byte hardware address, so the array is allocated at that fixed length
          // up front.
          bssid = new byte[6];
        }
        #endregion Constructor

        #region Accept
        public override void Accept(Visitor visitor)
        {
          try { visitor.VisitWifiTuning(this); }
          catch (Exception e) { throw new ConfigBinaryWriterException("{0}\nException in {1}",e.Message,Trace.Function(this)); }
        }
        #endregion Accept
      } // endof class CFwifiTuning

      public class ConfigExtender : CFobject
      { 
        #region Constructor

        /// <summary>
        /// nameId starts at -1, which Accept treats as "no label" and skips. Ports starts empty and
        /// is filled through AddPort.
        /// </summary>
        public ConfigExtender(ConfigData configData) : base(configData)
        {
          Ports = new List<CFport>();
          nameId = -1;
        }

        #endregion Constructor

        public enumExtenderType ExtenderType;

        public string IPaddress;
        public List<CFport> Ports;
        public bool InUse;
        public bool AlreadySized;
        public bool AlreadyStored;

        private int nameId;
        /// <summary>
        /// LabelId is backed by the private nameId, so setting it to zero or more makes Accept also
        /// visit the label that the writer's configData returns for that id.
        /// </summary>
        public override int LabelId { get { return nameId; } set { nameId = value; } }

        private CFstring cfExtenderIdentifierString;

        #region ExtenderIdentifierString
        public string ExtenderIdentifierString
        {
          // Returns null both when no identifier string was ever set and when its label is empty,
          // so callers only ever see null or a non-empty string.
          get
          {
            string result = null;
            if (cfExtenderIdentifierString!=null && cfExtenderIdentifierString.GetLabel().Length > 0)
              result = cfExtenderIdentifierString.GetLabel();
            return result;
          }
          set
          {
            // A null or empty value is ignored and leaves any earlier identifier in place, so this
            // setter cannot clear it. Each non-empty value replaces the stored CFstring with a new
            // one typed OBJECT_COMMENT.
            if (value!=null && value.Length > 0)
            {
              cfExtenderIdentifierString = new CFstring(configData);
              cfExtenderIdentifierString.CFtype = (int)S_CFOBJECTTYPE.OBJECT_COMMENT;
              cfExtenderIdentifierString.SetLabel(value);
            }
          }
        }
        #endregion ExtenderIdentifierString

        #region CFextenderIdentifierString
        public CFstring CFextenderIdentifierString
        {
          get { return cfExtenderIdentifierString; }
        }
        #endregion CFextenderIdentifierString

        #region AddPort
        /// <summary>
        /// Creates and adds a port to CFextender struct
        /// </summary>
        public CFport AddPort()
        {
          // The port is created with OBJECT_PORT as its type and appended before it is returned.
          // Callers fill in the returned instance, and it is then visited by this extender's
          // Accept.
          CFport port = new CFport(configData);
          port.CFtype = (int)S_CFOBJECTTYPE.OBJECT_PORT;
          Ports.Add(port);

          return port;
        }
        #endregion AddPort

        #region Accept
        public override void Accept(Visitor visitor)
        {
          try
          {
            // Child objects are visited first: ports, then the label (only when nameId is zero or
            // more), then the identifier string, and the extender itself last. A visitor that
            // accumulates totals has therefore already counted the children when VisitExtender
            // runs.
            foreach (CFport port in Ports) port.Accept(visitor);

            // Label of class CFobject.
            if (nameId >= 0) visitor.Writer.configData.GetLabel(nameId).Accept(visitor);
            
            if (CFextenderIdentifierString != null) CFextenderIdentifierString.Accept(visitor);
            visitor.VisitExtender(this);
          }
          catch (Exception e) { throw new ConfigBinaryWriterException("{0}\nException in {1}",e.Message,Trace.Function(this)); }
        }
        #endregion Accept
      } // endof class ConfigExtender
      #endregion Embedded CFobject classes.
    } // endof class ConfigData
    #endregion ConfigData

    #region Visitor Pattern
    /// <summary>
    /// Base of all traversals. There is one abstract Visit method per node type, which each node's
    /// Accept calls. Shared helpers cover logging and struct sizing.
    /// </summary>
    public abstract class Visitor
    {
      DebugSupport.ILog log;
      ConfigBinaryWriter writer;
      /// <summary>
      /// Internal field left for derived visitors; nothing in this class reads or writes it.
      /// </summary>
      internal int rootType;
      
      public ConfigBinaryWriter Writer
      {
        get { return writer; }
      }
      
      /// <summary>
      /// The log is taken from the writer and may be null. Every ShowError and ShowInfo overload
      /// checks for that and then does nothing.
      /// </summary>
      public Visitor(ConfigBinaryWriter writer)
      {
        this.log = writer.log;
        this.writer = writer;
      }

      /// <summary>
      /// The setter discards the value. Only derived visitors that override it keep track of the
      /// parent module.
      /// </summary>
      public virtual ConfigData.Module ParentModule { set { } }

      public abstract void VisitUserRoot(ConfigData.ConfigRoot root);
      public abstract void VisitSystemRoot(ConfigData.ConfigRoot root);
      public abstract void VisitModule(ConfigData.Module module);

      public abstract void VisitConfigBitmap(ConfigData.ConfigBitmap bitmap);

      public abstract void VisitJump(ConfigData.ConfigJump jump);
      public abstract void VisitActivityJump(ConfigData.ConfigActivityJump activityJump);
      public abstract void VisitIRcode(ConfigData.ConfigIRcode irCode);
      public abstract void VisitDelay(ConfigData.ConfigDelay cfDelay);
      public abstract void VisitSoundAction(ConfigData.ConfigSoundAction soundAction);
      public abstract void VisitSpecialAction(ConfigData.ConfigSpecialAction specialAction);
      public abstract void VisitSerialAction(ConfigData.ConfigSerialAction configSerialAction);
      public abstract void VisitPowerSenseAction(ConfigData.ConfigPowerSenseAction configPowerSenseAction);
      public abstract void VisitRelayAction(ConfigData.ConfigRelayAction configRelayAction);

      public abstract void VisitHardKey(ConfigData.HardKey hardKey);
      public abstract void VisitFirmKey(ConfigData.FirmKey firmKey);

      public abstract void VisitActionList(ConfigData.ActionList actionList);

      public abstract void VisitPage(ConfigData.Page page);

      public abstract void VisitRealButton(ConfigData.RealButton button);
      public abstract void VisitRealPanel(ConfigData.RealPanel panel);
      public abstract void VisitRealStatusField(ConfigData.RealStatusField statusField);
      public abstract void VisitFont(ConfigData.CFfont font);

      public abstract void VisitPort(ConfigData.CFport port);

      public abstract void VisitSoundElement(ConfigData.SoundElement soundElement);

      public abstract void VisitFileElement(ConfigData.FileElement fileElement);

      public abstract void VisitTestElement(ConfigData.TestElement testElement);

      public abstract void VisitSettings(ConfigData.ConfigRoot.Settings settings);
      public abstract void VisitEthernetSettings(ConfigData.CFethernetSettings cfEternetSettings);
      public abstract void VisitIPconfig(ConfigData.CFipConfig cfIPconfig);

      public abstract void VisitString(ConfigData.CFstring cfString);

      public abstract void VisitExtender(ConfigData.ConfigExtender configExtender);

      public abstract void VisitDevice(ConfigData.ConfigDevice configDevice);

      public abstract void VisitScript(ConfigData.ConfigScriptObject scriptObject);

      public abstract void VisitWifiTuning(ConfigData.CFwifiTuning wifiTuning);

      public abstract void VisitButtonAlias(ConfigData.ConfigButtonAlias buttonAlias);

      public abstract void VisitKeyAlias(ConfigData.ConfigKeyAlias keyAlias);

      public void ShowError(string msg)
      {
        if (log != null) log.ShowError(msg);
      }

      public void ShowInfo(string msg)
      {
        if (log != null) log.ShowInfo(msg);
      }

      /// <summary>
      /// The format string is expanded only when a log exists, so without a log a bad format raises
      /// no error here.
      /// </summary>
      public void ShowError(string format, params object [] list)
      {
        if (log != null) log.ShowError(string.Format(format, list));
      }

      public void ShowInfo(string format, params object [] list)
      {
        if (log != null) log.ShowInfo(string.Format(format, list));
      }

      /// <summary>
      /// Returns the number of bytes a binary struct occupies, including the variable parts that
      /// Marshal.SizeOf alone does not cover. The catch logs through Log.Exception and rethrows
      /// with the struct type name, so even the unsupported-type error from the default case comes
      /// out wrapped a second time.
      /// </summary>
      public int GetStructureSize(object CFstruct)
      {
        int CFstructVarSize = 0;

        try
        {
          // The switch compares the runtime type's simple name, not the type itself. A struct that
          // is renamed or not listed below falls into the default case and throws.
          string structName = CFstruct.GetType().Name;

          switch (structName)
          {
            case "S_CFIP_CONF_EXT" :
            {
              // Size of the embedded Object plus 4 bytes for this struct and four 16-byte strings,
              // which is 68 bytes on top of Marshal.SizeOf(Object). VisitIPconfig uses this case.
              S_CFIP_CONF_EXT CFipConfExt = (S_CFIP_CONF_EXT)CFstruct;
              CFstructVarSize = Marshal.SizeOf(CFipConfExt.Object);
              CFstructVarSize += 4+16+16+16+16;                 // 4 bytes for S_CFIP_CONF_EXT, 16+16+16+16 bytes for strings
              break;              
            }
            case "S_CFIP_CONF" :
            {
              S_CFIP_CONF CFipConf = (S_CFIP_CONF)CFstruct;
              CFstructVarSize = Marshal.SizeOf(CFipConf.Object);
              CFstructVarSize += 16+16+16;                 // 16+16+16 bytes for strings
              break;
            }
            case "S_CFWIFI" :
            {
              S_CFWIFI CFwifi = (S_CFWIFI)CFstruct;
              // Object size plus fixed byte counts, plus the recursively computed size of
              // ip_config. The struct held in ip_config must itself be one of the cases here, or
              // the whole call fails.
              CFstructVarSize += Marshal.SizeOf(CFwifi.Object);
              CFstructVarSize += 20+48+64+16+16+4;
              CFstructVarSize += GetStructureSize(CFwifi.ip_config);
              break;
            }
            case "S_CFSETTINGS" :
            {
              S_CFSETTINGS CFsettings = (S_CFSETTINGS)CFstruct;
              CFstructVarSize += Marshal.SizeOf(CFsettings.Object);
              CFstructVarSize += 40+4;    // 40 bytes for strings (reduced by new pad bytes), 4 bytes for an IP address (four bytes)
              // Recurses into the Wi-Fi network config in the same way. Its runtime type decides
              // which case sizes it, and the 16 bytes for the resource name are added after it.
              CFstructVarSize += GetStructureSize(CFsettings.WiFiNetworkConfig);
              CFstructVarSize += 16;      // 16 bytes for WiFi resurce name in the bottom
              break;
            }
            case "S_CFARRAY" :
            {
              S_CFARRAY CFarray = (S_CFARRAY)CFstruct;
              // An array is sized as its Object plus 8 bytes, plus 4 bytes for each element after
              // the first. For example, NrOfElements = 3 gives SizeOf(Object) + 8 + 8. For 0 or 1
              // element only the base size plus 8 is returned.
              CFstructVarSize = Marshal.SizeOf(CFarray.Object)+4+4;  // +4 because sometimes an element is one byte too long because of alignment
              if (CFarray.NrOfElements > 1) CFstructVarSize += (CFarray.NrOfElements-1)*4;
              break;
            }
             case "S_CFEXTENDER" :
             {
               S_CFEXTENDER CFextender = (S_CFEXTENDER)CFstruct;
               // Sized from the labelled object plus a fixed 24 bytes (4 + 16 + 4).
               CFstructVarSize = Marshal.SizeOf(CFextender.LabelledObject)+4+16+4;  // added 4 for pad byte
               break;
             }
             case "S_CFCESERVER" :
             {                
               S_CFCESERVER CFceServer = (S_CFCESERVER)CFstruct;
               // Sized from the activity part plus 36 fixed bytes. VisitModule uses this for the
               // Escient, iMerge and WMCE PC activity types.
               CFstructVarSize = Marshal.SizeOf(CFceServer.Activity)+16+4+16 ;
               break;
             }
            case "S_CFWIFITUNING" :
            {
              S_CFWIFITUNING CFwifi = (S_CFWIFITUNING)CFstruct;
              // Unlike the cases above, the whole tuning struct is measured with Marshal.SizeOf
              // and nothing is added.
              CFstructVarSize = Marshal.SizeOf(CFwifi);
              break;
            }
            case "S_CFOBJECT" :
            case "S_CFACTION" :
            case "S_CFSTRING" :
            case "S_CFFUNCTION" :
            case "S_CFDELAY" :
            case "S_CFVISUALOBJECT" :
            case "S_CFACTIVITY" :
            case "S_CFACTIVITY_WITHOUTSCRIPT" :
            case "C_CFROOT" :
						case "S_CFUSERROOT" :
						case "S_CFSYSTEMROOT" :
            case "S_CFHARDKEY" :
            case "S_CFHARDKEY_WITHOUTSCRIPT" :
            case "S_CFFIRMKEY" :
            case "S_CFACTIONLIST" :
            case "S_CFPAGE" :
            case "S_CFFONT" :
            case "S_CFSPECIALACTION" :
            case "S_CFIRCODE" :
            case "S_CFLIGHTING" :
            case "S_CFFILE" :
            case "S_CFACTIVITYALIAS" :
            case "S_CFDEVICE" :
            case "S_CFETHERNETCONFIG" :
              // For every struct named in this group, the marshalled size of the struct itself is
              // the full size, with no variable part.
              CFstructVarSize = Marshal.SizeOf(CFstruct);
              break;

            default:
              throw new ConfigBinaryWriterException("Exception in {1}(). Type '{0}' not supported", CFstruct.GetType().Name, Trace.Function(this));
          }
        }
        catch (Exception e)
        {
          Log.Exception(e);
          throw new ConfigBinaryWriterException("{0}\nException in {2}() for struct of type '{1}'", e.Message, CFstruct.GetType().Name, Trace.Function(this));
        }
        return CFstructVarSize;
      }
      #region Type Visit
      /// <summary>
      /// Fallback for node types without a dedicated method. It computes nothing and only reports
      /// the type name as info.
      /// </summary>
      public void Visit(ConfigData.CFobject cfObject)
      {
        ShowInfo("Type '{0}' handled by Visitor.Visit()", cfObject.GetType().Name);
      }
      #endregion Type Visit
    } // __endof class Visitor
    #endregion Visitor Pattern
    
    #region SizeVisitor
    public partial class SizeVisitor: Visitor
    {
      /// <summary>
      /// Running byte totals, one per binary section. Each starts at zero and is only ever
      /// increased, so the value read just before an item is added is that item's offset within its
      /// section.
      /// </summary>
      internal int totalPageSize;
      internal int totalItemSize;
      internal int totalBitmapSize;
      internal int totalVariableDataSize;
      internal int totalCFRootSize;
      internal int totalModuleSize;
      internal int totalSettingsSize;
      internal int totalActionListSize;
      internal int totalActionSize; 
      internal int totalSoundSize;
      internal int totalFileSize;
      internal int totalDeviceSize;
      internal int totalStringSize;
      internal int totalExtenderSize;
      internal int totalScriptSize;
      
      #region VisitActionList
      /// <summary>
      /// Adds the action-list struct and, when the list has actions, an array sized from their
      /// count. This method adds its size without checking alreadySized; it only sets the flag
      /// afterwards for others to read.
      /// </summary>
      public override void VisitActionList(ConfigData.ActionList actionList)
      {
        try
        {
          totalActionListSize += Marshal.SizeOf(new S_CFACTIONLIST());
          int actionsCount = actionList.Length;
          // With no actions, no array is added at all, not even an empty one.
          if (actionsCount > 0) totalActionListSize += GetStructureSize(new S_CFARRAY(actionsCount));
          actionList.alreadySized = true;
        }
        catch (Exception e) { throw new ConfigBinaryWriterException("{0}\nException in {1}()",e.Message,Trace.Function(this)); }
      }
      #endregion VisitActionList

      #region VisitActivityJump
      public override void VisitActivityJump(ConfigData.ConfigActivityJump activityJump)
      {
        totalActionSize += Marshal.SizeOf(new S_CFACTIVITYALIAS());
      }
      #endregion VisitActivityJump

      #region VisitConfigBitmap
      /// <summary>
      /// Counted once per bitmap through alreadySized. Both bitmap and PNG kinds are counted under
      /// totalBitmapSize, each with its own header struct followed by the padded data.
      /// </summary>
      public override void VisitConfigBitmap(ConfigData.ConfigBitmap bitmap)
      {
        try
        {
          if (!bitmap.alreadySized)
          {
            int dataLenPadded = 0;
            if (bitmap.Data != null) 
            {
              dataLenPadded = bitmap.Data.Length;
              // Data is rounded up to a multiple of 4. For example, 10 bytes gives 10 % 4 = 2, so
              // 2 are added for 12. A length of 8 stays 8, and null data counts as 0.
              if ((dataLenPadded % 4) > 0) dataLenPadded += (4 - (dataLenPadded % 4));

            }
            if (bitmap.CFtype == (int)S_CFOBJECTTYPE.OBJECT_BITMAP) totalBitmapSize += Marshal.SizeOf(new S_CFBITMAP()) + dataLenPadded;
            else if (bitmap.CFtype == (int)S_CFOBJECTTYPE.OBJECT_PNG_BITMAP) totalBitmapSize += Marshal.SizeOf(new S_CFPNG()) + dataLenPadded;
            else throw new ConfigBinaryWriterException("Unsupported bitmap type {0} in {1}", bitmap.CFtype, Trace.Function(this));
            bitmap.alreadySized = true;
          }
        }
        catch (Exception e) { throw new ConfigBinaryWriterException("{0}\nException in {1}",e.Message,Trace.Function(this)); }
      }
      #endregion VisitConfigBitmap

      #region VisitButtonAlias
      public override void VisitButtonAlias(ConfigData.ConfigButtonAlias configButtonAlias)
      {
        try
        {
          totalActionSize += Marshal.SizeOf(new S_CFBUTTONALIAS());
        }
        catch (Exception e) { throw new ConfigBinaryWriterException("{0}\nException in {1}",e.Message,Trace.Function(this)); }
      }
      #endregion VisitButtonAlias

      #region VisitDelay
      public override void VisitDelay(ConfigData.ConfigDelay cfDelay)
      {
        try
        {
          totalActionSize += Marshal.SizeOf(new S_CFDELAY());
        }
        catch (Exception e) { throw new ConfigBinaryWriterException("{0}\nException in {1}",e.Message,Trace.Function(this)); }
      }
      #endregion VisitDelay
      
      #region VisitDevice
      /// <summary>
      /// The device's offset is the device-section total before this device's struct is added. Each
      /// device is counted every time it is visited, because no already-sized flag is checked.
      /// </summary>
      public override void VisitDevice(ConfigData.ConfigDevice configDevice)
      {
        try
        {
          // Remember offset to the first device object.
          configDevice.Offset = totalDeviceSize;
          // size of device struct
          totalDeviceSize += GetStructureSize(new S_CFDEVICE());

          // Array of IRcode objects. 
          int nrOfIRcodeElements = configDevice.IRcodeOffsets.Count;
          int nrOfSerialElements = configDevice.SerialFunctionOffsets.Count;
          // At most one offset array is counted per device. IR codes take precedence, so when both
          // lists are non-empty only the IR count sizes the array. When both are empty, no array
          // is added.
          if (nrOfIRcodeElements > 0)
            totalDeviceSize += GetStructureSize(new S_CFARRAY(nrOfIRcodeElements));
          else if (nrOfSerialElements > 0)
            totalDeviceSize += GetStructureSize(new S_CFARRAY(nrOfSerialElements));
        }
        catch (Exception e) { throw new ConfigBinaryWriterException("{0}\nException in {1}",e.Message,Trace.Function(this)); }
      }
      #endregion VisitDevice

      #region VisitEthernetSettings
      public override void VisitEthernetSettings(ConfigData.CFethernetSettings cfEternetSettings)
      {
        try
        {
          if (!cfEternetSettings.AlreadySized)
          {
            totalSettingsSize += Marshal.SizeOf(new S_CFETHERNETCONFIG());
            cfEternetSettings.AlreadySized = true;
          }
        }
        catch (Exception e) { throw new ConfigBinaryWriterException("{0}\nException in {1}",e.Message,Trace.Function(this)); }
      }
      #endregion VisitEthernetSettings

      #region VisitFirmKey
      /// <summary>
      /// Hard keys, firm keys and buttons share totalItemSize, so their offsets interleave in the
      /// order they are visited.
      /// </summary>
      public override void VisitFirmKey(ConfigData.FirmKey firmKey)
      {
        try
        {
          // Remember offset.
          firmKey.Offset = totalItemSize;
          // Get size of control items belonging to this page.
          totalItemSize += Marshal.SizeOf(new S_CFFIRMKEY());
        }
        catch (Exception e) { throw new ConfigBinaryWriterException("{0}\nException in {1}",e.Message,Trace.Function(this)); }
      }
      #endregion VisitFirmKey

      #region VisitFont
      public override void VisitFont(ConfigData.CFfont cfFont)
      {
        try
        {
          // Fonts and ports are both counted under totalVariableDataSize, each only once through
          // its flag.
          if (!cfFont.alreadySized)
          {
            totalVariableDataSize += Marshal.SizeOf(new S_CFFONT());
              cfFont.alreadySized = true;
            }
        }
        catch (Exception e) { throw new ConfigBinaryWriterException("{0}\nException in {1}",e.Message,Trace.Function(this)); }
      }
      #endregion VisitFont

      #region VisitFileElement
      public override void VisitFileElement(ConfigData.FileElement fileElement)
      {
        try
        {
          // The file payload is padded like bitmap data. For example, a Size of 13 gives 13 + 4 -
          // 1 = 16, while 16 stays 16. The S_CFFILE header is added on top.
          if (!fileElement.AllreadySized)
          {
            int fileSize = fileElement.Size;
            if (((fileSize) % 4) > 0) fileSize = fileSize+4-(fileSize % 4);

            totalFileSize += Marshal.SizeOf(new S_CFFILE()) + fileSize;
            fileElement.AllreadySized = true;
          }
        }
        catch (Exception e) { throw new ConfigBinaryWriterException("{0}\nException in {1}",e.Message,Trace.Function(this)); }
      }
      #endregion VisitFileElement
      
      #region VisitHardKey
      public override void VisitHardKey(ConfigData.HardKey hardKey)
      {
        try
        {
          // Remember offset.
          hardKey.Offset = totalItemSize;
          // Get size of control items belonging to this page.
          totalItemSize += Marshal.SizeOf(new S_CFHARDKEY());
        }
        catch (Exception e) { throw new ConfigBinaryWriterException("{0}\nException in {1}",e.Message,Trace.Function(this)); }
      }
      #endregion VisitHardKey

      #region VisitIPconfig
      /// <summary>
      /// An IP configuration is counted under the settings section using the extended struct
      /// layout, at most once per object.
      /// </summary>
      public override void VisitIPconfig(ConfigData.CFipConfig cfIPconfig)
      {
        try
        {
          if (!cfIPconfig.AlreadySized)
          {
            totalSettingsSize += GetStructureSize(new S_CFIP_CONF_EXT());
            cfIPconfig.AlreadySized = true;
          }
        }
        catch (Exception e) { throw new ConfigBinaryWriterException("{0}\nException in {1}",e.Message,Trace.Function(this)); }
      }
      #endregion VisitIPconfig

      #region VisitIRcode
      public override void VisitIRcode(ConfigData.ConfigIRcode configIRcode)
      {
        try
        {
          // Counted once per IR code object. The S_CFIRCODE struct always counts, and the code
          // bytes count only when present and non-empty.
          if (!configIRcode.alreadySized)
          {
            // Structure.
            totalActionSize += GetStructureSize(new S_CFIRCODE());
            // Array of IRcode objects. 
            if (configIRcode.IRcode != null) 
            {
              int irCodeSize = configIRcode.IRcode.Length;
              if (irCodeSize > 0)
              {
                // Padding example: 5 bytes of code gives 5 % 4 = 1, so 3 are added for 8.
                if ((irCodeSize % 4) > 0) irCodeSize += (4 - (irCodeSize % 4));
                totalActionSize += irCodeSize;
              }
            }
            configIRcode.alreadySized = true;
          }
        }
        catch (Exception e) { throw new ConfigBinaryWriterException("{0}\nException in {1}",e.Message,Trace.Function(this)); }
      }
      #endregion VisitIRcode
      
      #region VisitJump
      public override void VisitJump(ConfigData.ConfigJump jump)
      {
        totalActionSize += Marshal.SizeOf(new S_CFJUMPALIAS());
      }
      #endregion VisitJump

      #region VisitKeyAlias
      public override void VisitKeyAlias(ConfigData.ConfigKeyAlias keyAlias)
      {
        try
        {
          totalActionSize += Marshal.SizeOf(new S_CFKEYALIAS());
        }
        catch (Exception e) { throw new ConfigBinaryWriterException("{0}\nException in {1}",e.Message,Trace.Function(this)); }
      }
      #endregion VisitKeyAlias
      
      #region VisitModule
      public override void VisitModule(ConfigData.Module module)
      {
        try
        {
          // Remember module offset.
          module.Offset = totalModuleSize;
          int nrOfKeys = module.Keys.Count;
            
          // Size of the object struct
          switch (module.activityType)
          {
            // Normal and macro activities share the plain activity struct. An unknown type is
            // logged and thrown, which leaves the module's offset set but nothing added.
            case ConfigData.ActivityType.ACTIVITY_TYPE_NORMAL:
            case ConfigData.ActivityType.ACTIVITY_TYPE_MACRO:
              totalModuleSize += Marshal.SizeOf(new S_CFACTIVITY());
              break;
            case ConfigData.ActivityType.ACTIVITY_TYPE_LUTRON:
              totalModuleSize += Marshal.SizeOf(new S_CFLIGHTING());
              // Scene names and scene numbers each get their own array when non-empty, sized
              // directly as S_CFARRAY plus 4 bytes per element after the first. These do not
              // include the extra 8 bytes that GetStructureSize adds. For example, 3 scene names
              // add SizeOf(S_CFARRAY) + 8.
              if (module.SceneNameList.Count > 0)
              {
                int sceneSize = Marshal.SizeOf(new S_CFARRAY()) + (module.SceneNameList.Count-1)*4;  
                totalModuleSize += sceneSize;
              }
              if (module.SceneNumberList.Count > 0)
              {
                int sceneNumSize = Marshal.SizeOf(new S_CFARRAY()) + ((module.SceneNumberList.Count-1) * 4);  
                totalModuleSize += sceneNumSize;
              }
              break;
            case ConfigData.ActivityType.ACTIVITY_TYPE_ESCIENT:
            case ConfigData.ActivityType.ACTIVITY_TYPE_IMERGE:
            case ConfigData.ActivityType.ACTIVITY_TYPE_WMCEPC:
              totalModuleSize += GetStructureSize(new S_CFCESERVER());
              break;
            default:
              Log.Error("Default case reached with value " + module.activityType);
              throw new ConfigBinaryWriterException("Unsupported activity type {0}", module.activityType);
          }
           
          // Array of control items. If more than 1, then add the array struct
          if (nrOfKeys > 0) totalModuleSize += GetStructureSize(new S_CFARRAY(nrOfKeys));

          // Array of page objects.
          int nrOfPages = 0;
          // Counts pages by following NextPageId from FirstPageId until an id below zero is
          // reached. Every id in the chain must resolve through GetPage, and the chain must end
          // with a negative id for the loop to finish.
          int pageId = module.FirstPageId;
          while (pageId >= 0)
          {
            nrOfPages++;
            ConfigData.Page page = Writer.configData.GetPage(pageId);
            pageId = page.NextPageId;
          }
          if (nrOfPages > 0) totalModuleSize += GetStructureSize(new S_CFARRAY(nrOfPages));

          // If automatic script includes are required, then add the array struct
          if (module.automaticScriptIncludes.Count > 0) totalModuleSize += GetStructureSize(new S_CFARRAY(module.automaticScriptIncludes.Count));
        }
        catch (Exception e) { throw new ConfigBinaryWriterException("{0}\nException in {1}(), xmlID = {2}",e.Message,Trace.Function(this),module.XmlID); }
      }
      #endregion VisitModule

      #region VisitPage
      /// <summary>
      /// The page's offset is the page-section total before it. Each page adds its struct plus,
      /// when it has items, an item array sized from ItemIDs.Count.
      /// </summary>
      public override void VisitPage(ConfigData.Page page)
      {
        try
        {
          // Remember page offset.
          page.Offset = totalPageSize;
          // Get size of page.
          totalPageSize += GetStructureSize(new S_CFPAGE());

          // Array of control items within this page.
          int nrOfItems = page.ItemIDs.Count;

          if (nrOfItems > 0) totalPageSize += GetStructureSize(new S_CFARRAY(nrOfItems));
        }
        catch (Exception e) { throw new ConfigBinaryWriterException("{0}\nException in {1}",e.Message,Trace.Function(this)); }
      }
      #endregion VisitPage

      #region VisitPort
      public override void VisitPort(ConfigData.CFport cfPort)
      {
        try
        {
          if (!cfPort.AlreadySized)
          {
            totalVariableDataSize += Marshal.SizeOf(new S_CFPORT());
              cfPort.AlreadySized = true;
            }
        }
        catch (Exception e) { throw new ConfigBinaryWriterException("{0}\nException in {1}",e.Message,Trace.Function(this)); }
      }
      #endregion VisitPort
      
      #region VisitPowerSenseAction
      /// <summary>
      /// Every power-sense action adds one control-flow struct. A start with a test whose condition
      /// is true adds an I/O command. A start whose test condition is false also adds a boolean
      /// statement. A start without a test, or an end, adds nothing more.
      /// </summary>
      public override void VisitPowerSenseAction(ConfigData.ConfigPowerSenseAction configPowerSenseAction)
      {
        try
        {
          totalActionSize += Marshal.SizeOf(new S_CFCONTROLFLOW());
          
          switch (configPowerSenseAction.powerSenseStatus)
          {
            case ConfigData.ConfigPowerSenseAction.enumPowerSenseStatus.POWERSENSE_START:
              if ((configPowerSenseAction.Test != null) && (configPowerSenseAction.Test.TestCondition == true))
                totalActionSize += Marshal.SizeOf(new S_CFIOCOMMAND());
              else if ((configPowerSenseAction.Test != null) &&
                       (configPowerSenseAction.Test.TestCondition == false))
                totalActionSize += Marshal.SizeOf(new S_CFIOCOMMAND()) + Marshal.SizeOf(new S_CFBOOLEANSTATEMENT());
              break;
            case ConfigData.ConfigPowerSenseAction.enumPowerSenseStatus.POWERSENSE_END:
              break;
            default:
              // Any status other than start or end throws, after the control-flow size has already
              // been added to totalActionSize.
              throw new ConfigBinaryWriterException("Unsupported {0} in {1}", configPowerSenseAction.powerSenseStatus, Trace.Function(this));
          }
        }
        catch (Exception e) { throw new ConfigBinaryWriterException("{0}\nException in {1}",e.Message,Trace.Function(this)); }
      }
      #endregion VisitPowerSenseAction

      #region VisitRealButton
      public override void VisitRealButton(ConfigData.RealButton button)
      {
        try
        {
          // Counted once through alreadySized, so the offset recorded the first time stays fixed
          // even if the button is reached again from another page.
          if (!button.alreadySized)
          {  
            // Remember offset.
            button.Offset = totalItemSize;
            // Get size of control items belonging to this page.
            totalItemSize += Marshal.SizeOf(new S_CFBUTTON());
            // If either the normal or the pressed bitmap id is zero or more, a two-slot array is
            // always reserved, so one bitmap costs as much as two. GetStructureSize adds 4 bytes
            // for the element after the first.
            if (button.BitmapNormalId >= 0 || button.BitmapPressedId >= 0)
            {
              int arrayElements = 2;
              totalItemSize += GetStructureSize(new S_CFARRAY(arrayElements));
            }
            button.alreadySized = true;
          }
        }
        catch (Exception e) { throw new ConfigBinaryWriterException("{0}\nException in {1}",e.Message,Trace.Function(this)); }
      }
      #endregion VisitRealButton
    } // __endof class SizeVisitor
    #endregion SizeVisitor
    #endregion Embedded classes
  } // endof class ConfigBinaryWriter
} // endof namespace Zentevik.Pronto.Editor.BinaryTranslate
