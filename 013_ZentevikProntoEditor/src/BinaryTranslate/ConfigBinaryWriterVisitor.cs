/*
 * Lays out a binary configuration image in two passes over the configuration tree, carried out by
 * two visitor classes. SizeVisitor adds up byte totals for each section (items, actions, scripts,
 * sounds, strings, settings, root, extenders). Along the way it gives panels, status fields and
 * extenders their starting offset within their section. StoreVisitor then marshals each object's
 * structure into CFbuffer at a running offset for its section and records that offset on the
 * object. Its pointer fields are taken from offsets already recorded on other objects, so those
 * objects must have their offsets set first. Guard flags such as alreadySized and alreadyStored
 * keep shared objects from being counted or written twice.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

using Zentevik.Pronto.Editor.BinaryTranslate;

namespace Zentevik.Pronto.Editor.BinaryTranslate
{
  public partial class ConfigBinaryWriter
  {
    public partial class SizeVisitor : Visitor
    {
      // This is a visitor that calculates the sizes of the structures for the real panels and status fields.
      // Also when images are reached, they are sized. (they need an extra array)
      // An array structure has to be added when a bitmapId is linked to a structure.

      public SizeVisitor(ConfigBinaryWriter writer)
        : base(writer)
      {
      }

      /// <summary>
      /// Records the panel's offset before adding its size, so Offset is where the panel starts in
      /// the item section. For example, with totalItemSize at 0 the panel gets Offset 0 and the
      /// total grows by the size of S_CFPANEL.
      /// </summary>
      public override void VisitRealPanel(ConfigData.RealPanel panel)
      {
        try
        {
          panel.Offset = totalItemSize;
          totalItemSize += Marshal.SizeOf(typeof (S_CFPANEL));
          // Only one bitmap id is held here, so the array is sized for a single element. A
          // negative BitmapId adds no array at all.
          if (panel.BitmapId >= 0) // There is at least 1 bitmap
          {
            // We did not allocate an extra array object yet. So a bitmaparray object has to be created
            totalItemSize += GetStructureSize(new S_CFARRAY(1));
          }
        }
        catch (Exception exception)
        {
          // Wraps any failure in a ConfigBinaryWriterException that carries the original message
          // plus the calling function. Every visit method here uses this same pattern.
          throw new ConfigBinaryWriterException("{0}\nException in {1}",
                                                exception.Message,
                                                DebugSupport.Trace.Function(this));
        }
      }

      /// <summary>
      /// There is no already-sized guard here, so each visit of a relay action adds one more
      /// S_CFIOCOMMAND to the action total.
      /// </summary>
      public override void VisitRelayAction(ConfigData.ConfigRelayAction configRelayAction)
      {
        try
        {
          totalActionSize += Marshal.SizeOf(typeof (S_CFIOCOMMAND));
        }
        catch (Exception exception)
        {
          throw new ConfigBinaryWriterException("{0}\nException in {1}",
                                                exception.Message,
                                                DebugSupport.Trace.Function(this));
        }
      }

      /// <summary>
      /// Adds the script header plus the script text, including its terminator, rounded up to a
      /// multiple of 4. Example: a 5-character script becomes 6 with the terminator and is padded
      /// to 8.
      /// </summary>
      public override void VisitScript(ConfigData.ConfigScriptObject scriptObject)
      {
        try
        {
          totalScriptSize += Marshal.SizeOf(typeof (S_CFSCRIPT));
          int length = scriptObject.Script.Length;
          length ++; // terminator
          if (length % 4 > 0) // Add allignment
          {
            length += (4 - length % 4);
          }
          totalScriptSize += length;
        }
        catch (Exception exception)
        {
          throw new ConfigBinaryWriterException("{0}\nException in {1}",
                                                exception.Message,
                                                DebugSupport.Trace.Function(this));
        }
      }

      /// <summary>
      /// The alreadySized flag makes a serial action count only once, however often the tree
      /// reaches it.
      /// </summary>
      public override void VisitSerialAction(ConfigData.ConfigSerialAction configSerialAction)
      {
        try
        {
          if (!configSerialAction.alreadySized)
          {
            totalActionSize += Marshal.SizeOf(typeof (S_CFSERIALCOMMAND));
            if (configSerialAction.SerialCommand != null)
            {
              // No terminator is added here, unlike strings and scripts. A 6-byte command pads to
              // 8, and an 8-byte command stays 8. A null SerialCommand adds only the header.
              int size = configSerialAction.SerialCommand.Length;
              if (size % 4 > 0) // Add allignment
              {
                size += (4 - size % 4);
              }
              totalActionSize += size;
            }
            // All serial commands, which are not yet stored, are not cached until now.
            configSerialAction.alreadySized = true;
          }
        }
        catch (Exception exception)
        {
          throw new ConfigBinaryWriterException("{0}\nException in {1}",
                                                exception.Message,
                                                DebugSupport.Trace.Function(this));
        }
      }

      public override void VisitSettings(ConfigData.ConfigRoot.Settings settings)
      {
        // The settings belong in the ConfigRoot.
        try
        {
          totalSettingsSize += GetStructureSize(new S_CFSETTINGS());
        }
        catch (Exception exception)
        {
          throw new ConfigBinaryWriterException("{0}\nException in {1}",
                                                exception.Message,
                                                DebugSupport.Trace.Function(this));
        }
      }

      public override void VisitSoundAction(ConfigData.ConfigSoundAction configSoundAction)
      {
        try
        {
          totalActionSize += Marshal.SizeOf(typeof (S_CFSOUNDACTION));
        }
        catch (Exception exception)
        {
          throw new ConfigBinaryWriterException("{0}\nException in {1}",
                                                exception.Message,
                                                DebugSupport.Trace.Function(this));
        }
      }

      /// <summary>
      /// Adds the S_CFSOUND header plus the sound data padded to 4 bytes. For example, a 10-byte
      /// sound adds the header plus 12. AllreadySized keeps a shared sound from being counted
      /// twice.
      /// </summary>
      public override void VisitSoundElement(ConfigData.SoundElement soundElement)
      {
        try
        {
          if (!soundElement.AllreadySized)
          {
            // Storing an object is done in a seperate visitor (the StoreVisitor).
            int size = soundElement.Size;
            if (size % 4 > 0)
            {
              // add alligment
              size += (4 - size % 4);
            }
            totalSoundSize += Marshal.SizeOf(typeof (S_CFSOUND)) + size;
            soundElement.AllreadySized = true;
          }
        }
        catch (Exception exception)
        {
          throw new ConfigBinaryWriterException("{0}\nException in {1}",
                                                exception.Message,
                                                DebugSupport.Trace.Function(this));
        }
      }

      public override void VisitSpecialAction(ConfigData.ConfigSpecialAction specialAction)
      {
        try
        {
          totalActionSize += Marshal.SizeOf(typeof (S_CFSPECIALACTION));
        }
        catch (Exception exception)
        {
          throw new ConfigBinaryWriterException("{0}\nException in {1}",
                                                exception.Message,
                                                DebugSupport.Trace.Function(this));
        }
      }

      /// <summary>
      /// Gives the status field its start offset in the item section, then adds its structure. It
      /// also adds an array sized for all of its bitmap ids when it has any.
      /// </summary>
      public override void VisitRealStatusField(ConfigData.RealStatusField statusField)
      {
        try
        {
          statusField.Offset = totalItemSize;
          totalItemSize += Marshal.SizeOf(typeof (S_CFSTATUSFIELD));
          int bitmapCount = statusField.bitmapIds.Count;
          if (bitmapCount > 0) // Not less then one bitmapId
          {
            totalItemSize += GetStructureSize(new S_CFARRAY(bitmapCount));
          }
        }
        catch (Exception exception)
        {
          throw new ConfigBinaryWriterException("{0}\nException in {1}",
                                                exception.Message,
                                                DebugSupport.Trace.Function(this));
        }
      }

      /// <summary>
      /// Adds the string header plus the label bytes, a terminator and padding. For example, 3
      /// label bytes become 4 and need no padding, while 4 label bytes become 5 and pad to 8. Each
      /// string counts only once.
      /// </summary>
      public override void VisitString(ConfigData.CFstring cfString)
      {
        try
        {
          if (!cfString.alreadySized)
          {
            totalStringSize += Marshal.SizeOf(typeof (S_CFSTRING));
            int size = cfString.LabelBytes.Length;
            size ++; // For the label terminator
            if (size % 4 > 0)
            {
              // add alligment
              size += (4 - size % 4);
            }
            totalStringSize += size;
            cfString.alreadySized = true;
          }
        }
        catch (Exception exception)
        {
          // Unlike the other handlers, this message also includes the string's label to identify
          // the string that failed.
          throw new ConfigBinaryWriterException("{0}\nException in {2}() for string '{1}'",
                                                exception.Message, cfString.GetLabel(), DebugSupport.Trace.Function(this));
        }
      }

      /// <summary>
      /// The system root only records its root type for later use and logs it; it adds nothing to
      /// any size total.
      /// </summary>
      public override void VisitSystemRoot(ConfigData.ConfigRoot root)
      {
        rootType = root.RootType;
        ShowInfo("SizeVisitor.VisitSystemRoot, extracted root type = {0}", rootType);
      }

      public override void VisitTestElement(ConfigData.TestElement soundElement)
      {
      }

      /// <summary>
      /// Adds the root header plus one array for each non-empty list: activity modules, used
      /// extenders, fonts, script libraries and devices. Only the counts are used, and an empty
      /// list adds no array.
      /// </summary>
      public override void VisitUserRoot(ConfigData.ConfigRoot cfroot)
      {
        try
        {
          // We calculate the total size here, but it is not yet needed as an offset for the config bofy sections.
          // The total size of the ConfigBody is needed for that, however is not yet known

          ConfigData.ConfigRoot root = cfroot;
          rootType = root.RootType;
          // Add CFRoot structure
          totalCFRootSize += GetStructureSize(new S_CFUSERROOT());
          // Add array structure for activity list
          List<ConfigData.Module> activityList = new List<ConfigData.Module>();
          // The activity list is gathered from this root. The extender, font, script-library and
          // device lists below come from the writer's whole configData.
          cfroot.GetActivityList(activityList);
          int itemCount = activityList.Count;
          if (itemCount > 0)
          {
            totalCFRootSize += GetStructureSize(new S_CFARRAY(itemCount));
          }

          List<ConfigData.ConfigExtender> extenderList = new List<ConfigData.ConfigExtender>();
          Writer.configData.GetUsedExtenders(ref extenderList);
          int extenderCount = extenderList.Count;
          if (extenderCount > 0)
          {
            totalCFRootSize += GetStructureSize(new S_CFARRAY(extenderCount));
          }

          // Add fonts
          List<ConfigData.FontFileElement> fontList = new List<ConfigData.FontFileElement>();
          Writer.configData.GetAllFontElements(ref fontList);
          int fontCount = fontList.Count;
          if (fontCount > 0)
          {
            totalCFRootSize += GetStructureSize(new S_CFARRAY(fontCount));
          }

          // Add script libraries
          List<ConfigData.ScriptFileElement> scriptList = new List<ConfigData.ScriptFileElement>();
          Writer.configData.GetAllScriptLibraries(ref scriptList);
          int scriptCount = scriptList.Count;
          if (scriptCount > 0)
          {
            totalCFRootSize += GetStructureSize(new S_CFARRAY(scriptCount));
          }

          // Add device array
          List<ConfigData.ConfigDevice> deviceList = new List<ConfigData.ConfigDevice>();
          Writer.configData.GetAllDevices(ref deviceList);
          int deviceCount = deviceList.Count;
          if (deviceCount > 0)
          {
            totalCFRootSize += GetStructureSize(new S_CFARRAY(deviceCount));
          }
        }
        catch (Exception exception)
        {
          throw new ConfigBinaryWriterException("{0}\nException in {1}()",
                                                exception.Message,
                                                DebugSupport.Trace.Function(this));
        }
      }

      /// <summary>
      /// Wifi tuning is counted in the settings section, once per object thanks to AlreadySized.
      /// </summary>
      public override void VisitWifiTuning(ConfigData.CFwifiTuning wifiTuning)
      {
        // The tuning structure is calculated with the settings.
        try
        {
          if (!wifiTuning.AlreadySized)
          {
            totalSettingsSize += Marshal.SizeOf(typeof (S_CFWIFITUNING));
            // All tuning commands, which are not yet stored, are not cached until now.
            wifiTuning.AlreadySized = true;
          }
        }
        catch (Exception exception)
        {
          throw new ConfigBinaryWriterException("{0}\nException in {1}",
                                                exception.Message,
                                                DebugSupport.Trace.Function(this));
        }
      }

      /// <summary>
      /// Sets the extender's offset within the extender section before adding its size. It then
      /// adds an array sized for the extender's ports, if it has any.
      /// </summary>
      public override void VisitExtender(ConfigData.ConfigExtender configExtender)
      {
        // Extenders do not need their offset in the linking phase. They are pointers in the RootsWithExtender.
        // But offsets are set to find them faster, but not mandatory needed.
        try
        {
          if (!configExtender.AlreadySized)
          {
            configExtender.Offset = totalExtenderSize;
            totalExtenderSize += GetStructureSize(new S_CFEXTENDER());
            // CFExtender points to an array of CFPort. So add extra array size.
            int count = configExtender.Ports.Count;
            if (count > 0)
            {
              totalExtenderSize += GetStructureSize(new S_CFARRAY(count));
            }
            configExtender.AlreadySized = true;
          }
        }
        catch (Exception exception)
        {
          throw new ConfigBinaryWriterException("{0}\nException in {1}",
                                                exception.Message,
                                                DebugSupport.Trace.Function(this));
        }
      }

    }

    public partial class StoreVisitor : Visitor
    {
      // Forward references
      private ConfigData.Module parentModule;

      // The structures are written in their own section starting from offset zero.
      // This is calculated with abstract offsets. In the WriteVisitor these are completed with the real 
      // used section offsets.
      private int cfRootOffset = 0;
      /// <summary>
      /// Each of these fields is the running write position in its section. A visit method usually
      /// sets an object's Offset to the current value and then moves the field past what it wrote.
      /// </summary>
      private int settingsOffset = 0;
      private int moduleOffset = 0;
      private int pageOffset = 0;
      private int itemOffset = 0;
      private int bitmapOffset = 0;
      private int soundOffset = 0;
      private int fontOffset = 0;
      private int deviceOffset = 0;
      private int actionListOffset = 0;
      private int actionOffset = 0;
      private int stringOffset = 0;
      private int variableDataOffset = 0;
      private int extenderOffset = 0;
      private int scriptOffset = 0;
      private int totalCFSize = 0;
      private int totalScriptSize = 0;

      /// <summary>
      /// Destination buffer for all structures. The hex dumps read it at the same offsets that are
      /// passed to WriteStructure.
      /// </summary>
      private byte[] CFbuffer;
      /// <summary>
      /// When this is null no hex dump is written. Otherwise each stored structure is logged as
      /// start offset, size, bytes, XmlID and a tag.
      /// </summary>
      private StreamWriter logFile = null;

      /// <summary>
      /// Writes the action-list structure, followed directly by an array of the offsets of its
      /// actions. Each action's Offset must already be set, because the array copies those values.
      /// </summary>
      public override void VisitActionList(ConfigData.ActionList actionList)
      {
        try
        {
          S_CFACTIONLIST cfActionList = new S_CFACTIONLIST();
          int count = actionList.Length;
          S_CFARRAY cfArray = new S_CFARRAY(count);
          actionList.Offset = actionListOffset;

          VisitObject(ref cfActionList.Object, actionList);
          if (count > 0)
          {
            // Set array
            FillArrayObject(ref cfArray);
            cfArray.TypeOfData = 300;
            for (int i = 0; i < count; i ++)
            {
              cfArray.Element[i] = actionList.Actions[i].Offset;
            }
            // The array is placed right after the list structure, so this pointer is the list's
            // start plus the list structure's size. When count is 0, cfActions keeps its default
            // value and no array is written.
            cfActionList.cfActions = actionListOffset + GetStructureSize(cfActionList);
          }
          // Write the structures except the Bitmaparray
          actionListOffset = WriteStructure(cfActionList, actionListOffset);
          if (logFile != null)
          {
            // For logging purposes do it seperately
            int size = GetStructureSize(cfActionList);
            logFile.Write("{0:X8}:{1,3}:", actionList.Offset, size);
            for (int j = actionList.Offset; j < actionList.Offset + size; j ++)
            {
              logFile.Write("{0:X2} ", CFbuffer[j]);
            }
            logFile.WriteLine(":{0}:ACTIONLIST", actionList.XmlID);
          }

          if (count > 0)
          {
            actionListOffset = WriteStructure(cfArray, actionListOffset);
            if (logFile != null)
            {
              // For logging purposes do it seperately
              int size = GetStructureSize(cfArray);
              // The array's log offset is computed again from the list's start, because
              // actionListOffset has already moved past the array.
              int offset = actionList.Offset + GetStructureSize(cfActionList);
              logFile.Write("{0:X8}:{1,3}:", offset, size);
              for (int j = offset; j < offset + size; j ++)
              {
                logFile.Write("{0:X2} ", CFbuffer[j]);
              }
              logFile.WriteLine(":{0}:ACTIONLISTACTIONARRAY", actionList.XmlID);
            }
          }

          actionList.alreadyStored = true;
        }
        catch (Exception exception)
        {
          throw new ConfigBinaryWriterException("{0}\nException in {1}()",
                                                exception.Message,
                                                DebugSupport.Trace.Function(this));
        }
      }

      /// <summary>
      /// A negative ModuleRef leaves cfActivity at its default value. Otherwise the pointer is
      /// moduleOffset plus the target module's own Offset, so the module must already have its
      /// Offset set.
      /// </summary>
      public override void VisitActivityJump(ConfigData.ConfigActivityJump activityJump)
      {
        try
        {
          S_CFACTIVITYALIAS cfObject = new S_CFACTIVITYALIAS();

          activityJump.Offset = actionOffset;
          VisitObject(ref cfObject.Action, activityJump);
          ConfigData.Module module = null;
          if (activityJump.ModuleRef >= 0)
          {
            module = Writer.configData.GetModule(activityJump.ModuleRef);
            cfObject.cfActivity = moduleOffset + module.Offset;
          }

          // Write action structure
          actionOffset = WriteStructure(cfObject, actionOffset);
          if (logFile != null)
          {
            // For logging purposes do it seperately
            int size = Marshal.SizeOf(cfObject);
            int offset = activityJump.Offset;
            logFile.Write("{0:X8}:{1,3}:", offset, size);
            for (int j = offset; j < offset + size; j++)
            {
              logFile.Write("{0:X2} ", CFbuffer[j]);
            }
            logFile.WriteLine(":{0}:ACTIVITYJUMP", activityJump.XmlID);
          }
        }
        catch (Exception exception)
        {
          throw new ConfigBinaryWriterException("{0}\nException in {1}, xmlID = {2}",
                                                exception.Message, DebugSupport.Trace.Function(this), activityJump.XmlID);
        }
      }

      /// <summary>
      /// Only bitmaps whose CFtype is 202 and that are not yet stored are written. Any other bitmap
      /// passes through with no output and no change to bitmapOffset.
      /// </summary>
      public override void VisitConfigBitmap(ConfigData.ConfigBitmap bitmap)
      {
        // Add since 1.10 to support the new table item storage
        try
        {
          if ((bitmap.CFtype == 202) && (! bitmap.alreadyStored))
          {
            bitmap.Offset = bitmapOffset;
            S_CFPNG cfPNG = new S_CFPNG();
            // Let visitor VisitImage handle the image
            int imageSize = Marshal.SizeOf(cfPNG);
            FillImage(ref cfPNG.Image, bitmap);
            cfPNG.TransparencyColor = bitmap.TransparencyColor;
            cfPNG.IsAlphaTransparent = (byte)(bitmap.AlphaBlendedTransparency ? 1 : 0);
            // image.cfData pointer value has to refer to the imagedata,
            // which starts immediately after the S_CFIMAGE structure.
            int imageDataOffset = bitmapOffset + imageSize;
            cfPNG.Image.cfData = imageDataOffset;

            // After this call bitmapOffset equals imageDataOffset, so the Array.Copy below puts
            // the bytes exactly where cfData points.
            bitmapOffset = WriteStructure(cfPNG, bitmapOffset);
            if (logFile != null)
            {
              // For logging purposes do it seperately
              int offset = bitmap.Offset;
              int size = imageSize;
              logFile.Write("{0:X8}:{1,3}:", offset, size);
              for (int j = offset; j < offset + size; j++)
              {
                logFile.Write("{0:X2} ", CFbuffer[j]);
              }
              logFile.WriteLine(":{0}:PNGIMAGE", bitmap.XmlID);
            }

            // Image data have to copied manually because it is a pointer to a byte array and cannot be
            // handled by the marshal write facility.
            if (bitmap.Data != null)
            {
              // The bytes are copied unpadded, but the offset moves past the padded length below.
              // For example, 1001 data bytes advance bitmapOffset by 1004.
              Array.Copy(bitmap.Data, 0, CFbuffer, bitmapOffset, bitmap.Data.Length);

              if (logFile != null)
              {
                // For logging purposes do it seperately
                int offset = imageDataOffset;
                int size = bitmap.Data.Length;
                logFile.Write("{0:X8}:{1,3}:", offset, size);
                for (int j = offset; j < offset + size; ++j)
                {
                  logFile.Write("{0:X2} ", CFbuffer[j]);
                }
                logFile.WriteLine(":{0}:IMAGEDATA", bitmap.XmlID);
              }

              // When Data is null, only the header is written and cfData still points just past
              // it.
              int nBytesImageData = bitmap.Data.Length;
              if (nBytesImageData % 4 > 0) // Add alignment
              {
                nBytesImageData += 4 - nBytesImageData % 4;
              }
              bitmapOffset += nBytesImageData;
            }
            bitmap.alreadyStored = true;
          }
        }
        catch (Exception exception)
        {
          throw new ConfigBinaryWriterException("{0}\nException in {1}",
                                                exception.Message,
                                                DebugSupport.Trace.Function(this));
        }
      }

      /// <summary>
      /// References are only filled when ActivityRef names an existing module; otherwise the alias
      /// is written with default pointers. Both pointers are section bases plus the target's
      /// Offset.
      /// </summary>
      public override void VisitButtonAlias(ConfigData.ConfigButtonAlias configButtonAlias)
      {
        try
        {
          // We use a special execute action to handle the goto panel command, because we
          // need to calculate the element pointer for that.
          S_CFBUTTONALIAS cfObject = new S_CFBUTTONALIAS();
          configButtonAlias.Offset = actionOffset;
          VisitObject(ref cfObject.Action, configButtonAlias);
          if (Writer.configData.ModuleExists(configButtonAlias.ActivityRef))
          {
            ConfigData.Module module = null;
            if (configButtonAlias.ActivityRef >= 0)
            {
              module = Writer.configData.GetModule(configButtonAlias.ActivityRef);
              cfObject.cfActivity = moduleOffset + module.Offset;
            }
            ConfigData.RealButton configButton = null;
            if (configButtonAlias.ButtonRef >= 0)
            {
              // If the referenced item is not a RealButton, the cast gives null, reading its
              // Offset throws, and the catch below wraps that exception.
              configButton = Writer.configData.GetItem(configButtonAlias.ButtonRef) as ConfigData.RealButton;
              cfObject.cfButton = itemOffset + configButton.Offset;
            }
          }

          // Write action structure
          actionOffset = WriteStructure(cfObject, actionOffset);
          if (logFile != null)
          {
            // For logging purposes do it seperately
            int size = Marshal.SizeOf(cfObject);
            int offset = configButtonAlias.Offset;
            logFile.Write("{0:X8}:{1,3}:", offset, size);
            for (int j = offset; j < offset + size; j ++)
            {
              logFile.Write("{0:X2} ", CFbuffer[j]);
            }
            logFile.WriteLine(":{0}:JUMP", configButtonAlias.XmlID);
          }
        }
        catch (Exception exception)
        {
          throw new ConfigBinaryWriterException("{0}\nException in {1}",
                                                exception.Message,
                                                DebugSupport.Trace.Function(this));
        }
      }

      /// <summary>
      /// The delay is written at the current action position. FillFunction is given false here, and
      /// the delay value is cast to int for Duration.
      /// </summary>
      public override void VisitDelay(ConfigData.ConfigDelay cfDelay)
      {
        try
        {
          S_CFDELAY cfObject = new S_CFDELAY();

          cfDelay.Offset = actionOffset;
          FillFunction(ref cfObject.Function, cfDelay, false);
          cfObject.Duration = (int)cfDelay.Delay;

          // write structure
          actionOffset = WriteStructure(cfObject, actionOffset);
          if (logFile != null)
          {
            // For logging purposes do it seperately
            int size = GetStructureSize(cfObject);
            logFile.Write("{0:X8}:{1,3}:", cfDelay.Offset, size);
            // The dump runs up to the new actionOffset, so it covers exactly the bytes just
            // written.
            for (int j = cfDelay.Offset; j < actionOffset; j++)
            {
              logFile.Write("{0:X2} ", CFbuffer[j]);
            }
            logFile.WriteLine(":{0}:DELAY", cfDelay.XmlID);
          }
        }
        catch (Exception exception)
        {
          throw new ConfigBinaryWriterException("{0}\nException in {1}",
                                                exception.Message,
                                                DebugSupport.Trace.Function(this));
        }
      }

      /// <summary>
      /// The write position is the device's existing Offset plus deviceOffset. This method neither
      /// sets that Offset nor advances deviceOffset.
      /// </summary>
      public override void VisitDevice(ConfigData.ConfigDevice configDevice)
      {
        // Find offset in array
        try
        {
          S_CFDEVICE cfDevice = new S_CFDEVICE();
          int deviceSize = Marshal.SizeOf(cfDevice);
          int arrayOffset = configDevice.Offset + deviceOffset;
          VisitLabelledObject(ref cfDevice.LabelledObject, configDevice);
          if (configDevice.ExtenderId >= 0)
          {
            ConfigData.ConfigExtender configExtender = Writer.configData.GetExtender(configDevice.ExtenderId);
            if (configExtender != null)
            {
              cfDevice.cfExtender = extenderOffset + configExtender.Offset;
              // The first port whose PortNumber matches the device's is used. Its Offset is stored
              // without adding any section base. If no port matches, cfPort keeps its default
              // value.
              foreach (ConfigData.CFport cfPort in configExtender.Ports)
              {
                if (cfPort.PortNumber == configDevice.PortNumber)
                {
                  cfDevice.cfPort = cfPort.Offset;
                  break;
                }
              }
            }
          }
          // Both arrays are built and sized, but only one is filled. cfFunctions points just past
          // the device structure, where that array is then written.
          int IRcodeCount = configDevice.IRcodeOffsets.Count;
          S_CFARRAY cfIRCodeArray = new S_CFARRAY(IRcodeCount);
          int SerialFunctionCount = configDevice.SerialFunctionOffsets.Count;
          int arraySize = GetStructureSize(cfIRCodeArray);
          S_CFARRAY cfSerialFunctionArray = new S_CFARRAY(SerialFunctionCount);
          int serialArraySize = GetStructureSize(cfSerialFunctionArray);

          if (IRcodeCount > 0)
          {
            FillArrayObject(ref cfIRCodeArray);
            cfIRCodeArray.TypeOfData = 351; // CF_ARRAY_OF_IRCODE
            for (int i = 0; i < IRcodeCount; i ++)
            {
              cfIRCodeArray.Element[i] = configDevice.IRcodeOffsets[i];
            }
            cfDevice.cfFunctions = arrayOffset + deviceSize;
          }
          else if (SerialFunctionCount > 0)
          {
            FillArrayObject(ref cfSerialFunctionArray);
            cfSerialFunctionArray.TypeOfData = 354; // CF_ARRAY_OF_EXSTERNAL_SERIAL_COMMAND
            for (int i = 0; i < SerialFunctionCount; i ++)
            {
              cfSerialFunctionArray.Element[i] = configDevice.SerialFunctionOffsets[i];
            }
            cfDevice.cfFunctions = arrayOffset + deviceSize;
          }

          // Write cfdevice
          arrayOffset = WriteStructure(cfDevice, arrayOffset);
          if (logFile != null)
          {
            int offset = configDevice.Offset + deviceOffset;
            int size = deviceSize;
            logFile.Write("{0:X8}:{1,3}:", offset, size);
            for (int i = offset; i < offset + size; i ++)
            {
              logFile.Write("{0:X2} ", CFbuffer[i]);
            }
            logFile.WriteLine(":{0}:DEVICE", configDevice.XmlID);
          }

          // Both arrays would use the same position. Only the array that cfFunctions refers to is
          // written, so the IR array takes precedence over the serial array.
          if (IRcodeCount > 0)
          {
            // Write extra array structure
            WriteStructure(cfIRCodeArray, arrayOffset);
            if (logFile != null)
            {
              int offset = arrayOffset;
              int size = arraySize;
              logFile.Write("{0:X8}:{1,3}:", offset, size);
              for (int i = offset; i < offset + size; i ++)
              {
                logFile.Write("{0:X2} ", CFbuffer[i]);
              }
              logFile.WriteLine(":DEVICEIRCODEARRAY");
            }
          }
          else if (SerialFunctionCount > 0)
          {
            // Write extra array structure
            WriteStructure(cfSerialFunctionArray, arrayOffset);
            if (logFile != null)
            {
              int offset = arrayOffset;
              int size = serialArraySize;
              logFile.Write("{0:X8}:{1,3}:", offset, size);
              for (int i = offset; i < offset + size; i ++)
              {
                logFile.Write("{0:X2} ", CFbuffer[i]);
              }
              logFile.WriteLine(":DEVICESERIALCOMMANDEARRAY");
            }
          }
        }
        catch (Exception exception)
        {
          throw new ConfigBinaryWriterException("{0}\nException in {1}",
                                                exception.Message,
                                                DebugSupport.Trace.Function(this));
        }
      }
      /// <summary>
      /// Written once per object into the settings section. The ip_config pointer is taken from
      /// ipConfig's existing Offset, and a null ipConfig leaves the pointer at its default value.
      /// </summary>
      public override void VisitEthernetSettings(ConfigData.CFethernetSettings cfEternetSettings)
      {
        try
        {
          if (!cfEternetSettings.AlreadyStored)
          {
            S_CFETHERNETCONFIG cfObject = new S_CFETHERNETCONFIG();
            cfEternetSettings.Offset = settingsOffset;
            // Fill object
            VisitObject(ref cfObject.Object, cfEternetSettings);
            cfObject.enabled = (byte)(cfEternetSettings.EthernetEnabled ? 1 : 0);

            cfObject.interfaceIndex = cfEternetSettings.InterfaceIndex;

            if (cfEternetSettings.ipConfig != null)
            {
              cfObject.ip_config = cfEternetSettings.ipConfig.Offset;
            }

            // Write structure
            settingsOffset = WriteStructure(cfObject, settingsOffset);
            if (logFile != null)
            {
              // For logging purposes do it seperately
              int size = GetStructureSize(cfObject);
              logFile.Write("{0:X8}:{1,3}:", cfEternetSettings.Offset, size);
              for (int j = cfEternetSettings.Offset; j < settingsOffset; j++)
              {
                logFile.Write("{0:X2} ", CFbuffer[j]);
              }
              // These settings are logged with an XmlID of 0.
              int xmlID = 0;
              logFile.WriteLine(":{0}:ETHERNET", xmlID);
            }
            cfEternetSettings.AlreadyStored = true;
          }
        }
        catch (Exception exception)
        {
          throw new ConfigBinaryWriterException("{0}\nException in {1}",
                                                exception.Message,
                                                DebugSupport.Trace.Function(this));
        }
      }

      /// <summary>
      /// The firm key is written at itemOffset plus its own Offset, and itemOffset is not advanced.
      /// The return value of WriteStructure is ignored.
      /// </summary>
      public override void VisitFirmKey(ConfigData.FirmKey firmKey)
      {
        try
        {
          S_CFFIRMKEY cfFirmKey = new S_CFFIRMKEY();
          int firmKeyOffset = itemOffset + firmKey.Offset;

          // We use an extension structure to store hard keys, because they
          // need a reference to another item.
          FillHardKey(ref cfFirmKey.HardKey, firmKey);
          // The script pointer is set only when the script is active and has a non-negative id. It
          // uses that script object's Offset.
          if (firmKey.IsProntoScriptActive && (firmKey.ProntoScriptId >= 0))
          {
            cfFirmKey.cfScript = Writer.configData.GetScriptObject(firmKey.ProntoScriptId).Offset;
          }
          // Sets bit 1 of ExtensionCount and leaves any other bits that FillHardKey set unchanged.
          cfFirmKey.HardKey.Object.ExtensionCount |= 1 << 1;

          if (firmKey.LabelId != -1)
          {
            cfFirmKey.cfLabel = Writer.configData.GetLabel(firmKey.LabelId).Offset;
          }
          ConfigData.Item cfButton = firmKey.FirmKeyButton;
          // The button pointer is only set when the referenced item has CFtype 501. It is stored
          // as the button's Offset plus itemOffset.
          if (cfButton != null && (cfButton.CFtype == 501))
          {
            ConfigData.RealButton configButton = cfButton as ConfigData.RealButton;
            cfFirmKey.cfFirmKeyButton = configButton.Offset + itemOffset; // CF_RULE_COF_ITEM
          }

          // Write firmkey structure
          WriteStructure(cfFirmKey, firmKeyOffset);
          if (logFile != null)
          {
            // For logging purposes do it seperately
            int size = GetStructureSize(cfFirmKey);
            logFile.Write("{0:X8}:{1,3}:", firmKeyOffset, size);
            for (int j = firmKeyOffset; j < firmKeyOffset + size; j++)
            {
              logFile.Write("{0:X2} ", CFbuffer[j]);
            }
            logFile.WriteLine(":{0}:FIRMKEY", firmKey.XmlID);
          }
        }
        catch (Exception exception)
        {
          throw new ConfigBinaryWriterException("{0}\nException in {1}",
                                                exception.Message,
                                                DebugSupport.Trace.Function(this));
        }
      }

      /// <summary>
      /// Fonts go into the variable-data section, and each font is written only once. The FontFile
      /// and cfName pointers come from Offsets already recorded on the font element and the label.
      /// </summary>
      public override void VisitFont(ConfigData.CFfont cfFont)
      {
        try
        {
          if (!cfFont.alreadyStored)
          {
            S_CFFONT cfObject = new S_CFFONT();
            cfFont.Offset = variableDataOffset;
            // Fill object
            VisitObject(ref cfObject.Object, cfFont);
            // Sets bit 0 of ExtensionCount, leaving the other bits as VisitObject left them.
            cfObject.Object.ExtensionCount |= 1 << 0;
            if (cfFont.fontElement != null)
            {
              cfObject.FontFile = cfFont.fontElement.Offset;
            }
            if (cfFont.NameId >= 0)
            {
              cfObject.cfName = Writer.configData.GetLabel(cfFont.NameId).Offset;
            }
            cfObject.Size = (byte)cfFont.Size;

            // Write structure
            variableDataOffset = WriteStructure(cfObject, variableDataOffset);
            if (logFile != null)
            {
              // For logging purposes do it seperately
              int size = Marshal.SizeOf(cfObject);
              // The start is found by subtracting the size from the returned end position, since
              // cfFont.Offset is not reused here.
              int offset = variableDataOffset - size;
              logFile.Write("{0:X8}:{1,3}:", offset, size);
              for (int j = offset; j < offset + size; j ++)
              {
                logFile.Write("{0:X2} ", CFbuffer[j]);
              }
              int xmlID = 0;
              logFile.WriteLine(":{0}:FONT", xmlID);
            }
          }
          // This is set outside the guard, so it is also reassigned on visits where the font was
          // already stored.
          cfFont.alreadyStored = true;
        }
        catch (Exception exception)
        {
          throw new ConfigBinaryWriterException("{0}\nException in {1}",
                                                exception.Message,
                                                DebugSupport.Trace.Function(this));
        }
      }
    }
  }
}
