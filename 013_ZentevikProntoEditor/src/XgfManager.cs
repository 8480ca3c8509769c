/*
 * Packs an activity or a single page into a zipped XGF file and loads one back, using the
 * project's temp folder as the shared staging area for both directions. Saving clears that folder,
 * writes images, libraries (activities only) and a preview into it, has a version 5/6 XML parser
 * write ConfigEdit.xml there, then zips the whole folder with a comment holding the type and XML
 * version. Loading unzips into the same folder, reads that comment to pick the parser, and fills a
 * separate throwaway DataManager. The loaded objects are then copied into this manager's
 * DataManager and their links are re-pointed from the originals to the copies.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.CFInterfaces;
using Zentevik.Pronto.Editor.Framework;
using Zentevik.Pronto.Editor.XmlParser;

namespace Zentevik.Pronto.Editor
{
	public class XgfManager
	{
		public DataManager dataManager;
		private Collection<ImageElement> images;
		private ProntoType prontoType;
		/// <summary>
		/// Only one of these is set by a save call, and the parser is handed this manager so it can
		/// reach them through the Activity and Page properties.
		/// </summary>
		Activity activityToSave = null;
		Page pageToSave = null;
		int? xmlMajorVersion = null, xmlMinorVersion = null;

		public DataManager DataManager
		{
			get { return this.dataManager; }
		}

		public Collection<ImageElement> Images
		{
			// Callers get null rather than an empty collection when no images were collected.
			get { return (this.images == null || this.images.Count == 0) ? null : this.images; }
		}

		public Activity Activity
		{
			get { return this.activityToSave; }
		}

		public Page Page
		{
			get { return this.pageToSave; }
		}

		public int XmlMajorVersion
		{
			get
			{
				// The latest supported version is asked for once and cached, so later reads and
				// both properties agree.
				if (!this.xmlMajorVersion.HasValue)
				{
					int majorVersion, minorVersion;
					XmlParserFactory.GetLatestSupportedVersion(out majorVersion, out minorVersion);
					this.xmlMajorVersion = majorVersion;
					this.xmlMinorVersion = minorVersion;
				}

				return this.xmlMajorVersion.Value;
			}
		}

		public int XmlMinorVersion
		{
			get
			{
				if (!this.xmlMinorVersion.HasValue)
				{
					// Reading XmlMajorVersion fills both cached fields, so after this line
					// xmlMinorVersion has a value.
					int majorVersion = this.XmlMajorVersion;
				}

				return this.xmlMinorVersion.Value;
			}
		}

		public XgfManager(DataManager dataManager)
		{
			this.dataManager = dataManager;
			this.activityToSave = null;
			this.pageToSave = null;
		}

		public bool SaveActivity(Activity activity, string outputXgfFile, ProntoType prontoType)
		{
			if (activity == null || string.IsNullOrEmpty(outputXgfFile))
				return false;

			// The temp folder must start empty because SaveXgf zips everything in it; leftovers
			// from an earlier save or load would end up in the new file.
			if (!EmptyTempFolder())
				return false;

			this.activityToSave = activity;
			this.prontoType = prontoType;

			// Images are written into the temp folder here and kept in Images for the parser.
			this.images = this.dataManager.ResolveAndSaveAllImages(activity);

			bool userStop;
			// Libraries are written only for activity saves, which is also why SaveXgf is called
			// with addIncludes true below and false for pages.
			this.dataManager.SaveLibraries(Project.TempFolderPath, activity, out userStop);

			PreviewImageGenerator previewImageGenerator = new PreviewImageGenerator();
			// The preview is written into the temp folder so it is packed into the XGF along with
			// the XML.
			previewImageGenerator.Generate(activity, Path.Combine(Project.TempFolderPath, "preview.png"));
			previewImageGenerator.Dispose();

			bool ret = SaveXgf(outputXgfFile, true);

			return ret;
		}

		public bool SavePage(Page page, string outputXgfFile, ProntoType prontoType)
		{
			if (page == null || string.IsNullOrEmpty(outputXgfFile))
				return false;

			if (!EmptyTempFolder())
				return false;

			this.pageToSave = page;
			this.prontoType = prontoType;

			this.images = this.dataManager.ResolveAndSaveAllImages(page);

			PreviewImageGenerator previewImageGenerator = new PreviewImageGenerator();
			previewImageGenerator.Generate(page, Path.Combine(Project.TempFolderPath, "preview.png"));
			previewImageGenerator.Dispose();

			bool ret = SaveXgf(outputXgfFile, false);

			return ret;
		}

		protected bool SaveXgf(string outputXgfFile, bool addIncludes)
		{
			bool result = false;
			string xmlFileName = Path.Combine(Project.TempFolderPath, "ConfigEdit.xml");

			// The XML is always written with the latest supported version, and only majors 5 and 6
			// have a writer; any other major leaves result false and nothing is zipped.
			switch (this.XmlMajorVersion)
			{
				case 5:
				case 6:
					result = new XgfParserV6(this, this.dataManager, this.XmlMinorVersion, addIncludes).Save(xmlFileName);
					break;
			}

			if (result)
			{
				string comments = null;
                this.ConstructCommentString(out comments);

				string parentPath = Path.GetDirectoryName(outputXgfFile);
				if(!Directory.Exists(parentPath))
					Directory.CreateDirectory(parentPath);

				// The zip comment carries the type and version, which Load reads back through
				// Project.ReadConfigFileMetadataFromComments to choose a parser.
				ZipError error = Zip.ZipFiles(Project.TempFolderPath, outputXgfFile, comments);
				if(error != ZipError.Success) return false;
			}			
			
			return result;
		}

        private void ConstructCommentString(out string comments)
        {
            string prontoTypeString = Project.GetStringFromProntoType(this.prontoType);
            // For major 6 and minor 2 this yields "006.002", and the comment becomes
            // "Type:<type>\nVersion:006.002".
            string version = string.Format("00{0}.00{1}", this.XmlMajorVersion, this.XmlMinorVersion);
          
            comments = string.Format("Type:{0}\nVersion:{1}", prontoTypeString, version);
        }

		public Activity GetActivityAndDevices(string xgfFilePath, out Collection<Device> newDevices, out Dictionary<MacroCategory, Collection<Macro>> categoryDictionary)
		{
			// A separate DataManager receives the raw load, so parsing never touches
			// this.dataManager; only copies made with CreateCopy(this.dataManager) move over.
			DataManager loadManager = new DataManager();
			Activity newActivity = null;

			// 2. Load XGF with the load managers
			newDevices = new Collection<Device>();
			categoryDictionary = new Dictionary<MacroCategory, Collection<Macro>>();

			if (Load(xgfFilePath, loadManager))
			{
				if (loadManager.ActivityCount != 0)
				{
					// Only the first loaded activity is used.
					Activity activity = loadManager.GetActivities()[0] ;
					// copy reusable macros to be to be used in this activty and page
					MacroActivity mactivity = loadManager.GetReusableMacrosActivity();
					if (mactivity != null)
					{
						foreach (MacroCategory catg in mactivity .GetMacroCategories())
						{                            
							if(catg != null)
							{
								MacroCategory newCatg = catg.CreateCopy(this.dataManager) as MacroCategory;			
								if(newCatg != null)
								{								
									// Each copied category has its macros rewired from the loaded
									// originals to the copies before being returned through
									// categoryDictionary.
									this.dataManager.ReconnectMacros(catg, newCatg, 0);
                                    categoryDictionary.Add(newCatg, newCatg.GetMacros());								
								}
							}
						}
					}
					newActivity = activity.CreateCopy(this.dataManager) as Activity;

					// Restore broken links
					newActivity.RestoreLinkToHardKeyUpdates();
					// Jumps are reconnected after the copy so they point into the new activity
					// rather than into loadManager's objects.
					this.dataManager.ReconnectJumps(activity, newActivity);
				}

				Collection<Device> loadedDevices = loadManager.GetDevices();
				for(int deviceIndex = 0; deviceIndex < loadedDevices.Count; deviceIndex++)
				{
					Device newDevice = loadedDevices[deviceIndex].CreateCopy(this.dataManager) as Device;
					if(newDevice != null)
					{
						newDevices.Add(newDevice);
						// Deleted functions are included so links that still target them are moved
						// too.
						Collection<Function> oldFunctions = loadedDevices[deviceIndex].GetFunctionsIncludingDeleted();
						Dictionary<FunctionAction, Function> fixedActions = loadedDevices[deviceIndex].ReconnectBrokenLinks(newDevice);
						Dictionary<Function, Function> functionMap = Device.GetEquivalentFunctions(loadedDevices[deviceIndex], newDevice);

						// Make a copy of the LINKS from OLD to NEW
						Collection<ILink<Device, DeviceAttributeChangeEventArgs>> deviceLinks = loadedDevices[deviceIndex].GetLinks();
						// Every function's links are collected up front, before any target is
						// replaced below.
						Dictionary<Function, Collection<ILink<Function, ElementEventArgs>>> functionLinks = new Dictionary<Function, Collection<ILink<Function, ElementEventArgs>>>();
						foreach(Function key in oldFunctions)
							functionLinks.Add(key, key.GetLinks());

						// Reconnect oldDevice --> newDevice and oldFunction --> newFunction
						foreach(ILink<Device, DeviceAttributeChangeEventArgs> deviceLink in deviceLinks)
							deviceLink.ReplaceTarget(loadedDevices[deviceIndex], newDevice);
						foreach(Function oldFunction in oldFunctions)
							foreach(ILink<Function, ElementEventArgs> functionLink in functionLinks[oldFunction])
								functionLink.ReplaceTarget(oldFunction, functionMap[oldFunction]);

						// Set the fixed actions in the fixed Devices
						foreach(KeyValuePair<FunctionAction, Function> fixMe in fixedActions)
							fixMe.Key.Function = fixMe.Value;

						if (oldFunctions != null)
						{
							oldFunctions.Clear();
						}
						if (fixedActions != null)
						{
							fixedActions.Clear();
						}
						if (functionMap != null)
						{
							functionMap.Clear();
						}
						if (deviceLinks != null)
						{
							deviceLinks.Clear();
						}
						if (functionLinks != null)
						{
							foreach (KeyValuePair<Function, Collection<ILink<Function, ElementEventArgs>>> kvp in functionLinks)
							{
								kvp.Value.Clear();
							}
							functionLinks.Clear();
						}
					}
				}
			}

			// The load manager is closed on every path, even when loading failed and null is
			// returned.
			loadManager.Close();
			return newActivity;
		}

		public Page GetPage(string xgfFilePath)
		{
			DataManager loadManager = new DataManager();
			Page newPage = null;

			// 2. Load XGF with the load managers
			if(Load(xgfFilePath, loadManager) && loadManager.ActivityCount != 0)
			{
				Activity activity = loadManager.GetActivities()[0] ;

				// System activities and activities without pages give no page; the first page of
				// any other activity is copied.
				if (activity != null && activity.PageCount != 0 && activity.Type != ActivityType.System)
				{
					Page page = activity.GetPage(0);
					if(page != null)
						newPage = page.CreateCopy(this.dataManager) as Page;
				}
				else
				{
					loadManager.Close();
					return null;
				}
			}

			loadManager.Close();
			return newPage;
		}

		private bool Load(string xgfFilePath, DataManager loadManager)
		{
			bool result = false;

			// 0. Clean up for new data to load
			try
			{
				// Any failure deleting or recreating the temp folder makes Load return false
				// before unzipping.
				if(Directory.Exists(Project.TempFolderPath))
					Directory.Delete(Project.TempFolderPath, true);
				Directory.CreateDirectory(Project.TempFolderPath);
			}
			catch
			{
				return result;
			}

			string comments;
			int nMsg;

            // 1. Unzip the Xgf file to Project's Temp Folder
            ZipError error = Zip.UnzipFile(xgfFilePath, Project.TempFolderPath, out comments, out nMsg);
            if (error != ZipError.Success) 
                return result;

            // Read "comments" and use it to determine how to deserialize
			ConfigFileMetadata configFileMetadata = Project.ReadConfigFileMetadataFromComments(comments);
			loadManager.ProntoType = configFileMetadata.ProntoType;

            bool isSupported, isPartiallySupported;
            XmlParserFactory.IsSupportedXmlVersion(configFileMetadata.XmlMajorVersion, configFileMetadata.XmlMinorVersion, out isSupported, out isPartiallySupported);
            // A version that is not supported at all is refused with an error dialog; a version
            // that is not partially supported only warns, and the user can still go on by choosing
            // Yes.
            if (!isSupported)
            {
                MessageBox.Show(Program.RM.GetString("UnSupportedXGFLoadMessage"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            if (!isPartiallySupported)
            {
                if (MessageBox.Show(Program.RM.GetString("UnSupportedXGFMinorVersionLoadMessage"), Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                    return false;
            }

            // 2. Deserialize and populate the Xml into a ICfActivity object
			string xmlFileName = Path.Combine(Project.TempFolderPath, "ConfigEdit.xml");
            // Major 5 is read with the V5 parser and major 6 with the V6 parser; any other major
            // leaves result false.
            switch (configFileMetadata.XmlMajorVersion)
            {
                case 5:
                    XgfParserV5 xgfParserV5 = new XgfParserV5(this, loadManager, configFileMetadata.XmlMinorVersion);
                    result = xgfParserV5.Load(xmlFileName);
                    break;
                case 6:
                    XgfParserV6 xgfParserV6 = new XgfParserV6(this, loadManager, configFileMetadata.XmlMinorVersion, true);
                    result = xgfParserV6.Load(xmlFileName);
                    break;
            }

            // 3. Resolve after loading
			if(result)
				loadManager.ResolveAfterLoadXgf();

			return result;
		}

		protected bool EmptyTempFolder()
		{
            try
            {
                // Deletes the folder recursively and recreates it; any exception gives false
                // instead of propagating.
                if (Directory.Exists(Project.TempFolderPath))
                    Directory.Delete(Project.TempFolderPath, true);
                Directory.CreateDirectory(Project.TempFolderPath);
            }
            catch
            {
                return false;
            }

            return true;
		}
    }
}
