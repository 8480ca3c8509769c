using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Drawing;

using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.CFInterfaces;

namespace Zentevik.Pronto.Editor
{
	public sealed class SystemActivity : Activity, ICfSystemActivity
	{
		/// <summary>
		/// The system page always sits at index 0.
		/// </summary>
		public static int Index { get { return 0; } }
        public event EventHandler<SystemActivityAttributeChangeEventArgs> SystemActivityAttributeChanged;

        /// <summary>
        /// Like SystemItem, events are held back until Notify sets isUpdating.
        /// </summary>
        private void OnSystemActivityAttributeChanged(object sender, SystemActivityAttributeChangeEventArgs e)
        {
            if (isUpdating && SystemActivityAttributeChanged != null)
            {
                SystemActivityAttributeChanged(sender, e);
            }
        }

		#region Private data members
        private ControlPanelSettings controlpanelSettings;
        private string fontName;
		#endregion Private data members

		#region Constructor and destructor
        public SystemActivity(DataManager dataManager, uint id)
            : base(dataManager, id)
		{
			controlpanelSettings = new ControlPanelSettings();
            controlpanelSettings.Parent = this;
            // Default font name for a new system section.
            fontName = "ProntoMaestro";
		}
		#endregion

		#region Model
		public override ActivityType Type
		{
			get { return ActivityType.System; }
		}

        public void GetControlPanelSettings(out ICfControlPanelSettings cfSettings)
        {
            cfSettings = controlpanelSettings;
        }

        public string FontName
        {
            get { return this.fontName; }

            set
            {
                // The event is raised even when the name has not changed.
                this.fontName = value;
                SystemActivityAttributeChangeEventArgs args = new SystemActivityAttributeChangeEventArgs(SystemActivityAttributeChangeEventArgs.ChangeFlags.Font);
                OnSystemActivityAttributeChanged(this, args);
            }
        }
		#endregion Model

		#region Controller
        public override void ResolveAfterLoad()
        {
            // Base loading runs first; then everything past the first page is detached and
            // removed, so only one system page survives a load.
            base.ResolveAfterLoad();
            while (pages.Count > 1)
            {
                pages[1].Parent = null;
                pages.RemoveAt(1);
            }
            // Index 0 is used right after the assert, so an empty page list would throw here.
            Log.Assert(PageCount != 0, "System Activity should have at least one page.");
            // Whatever type was loaded, the remaining page is forced to be the system page.
            pages[0].Type = PageType.System;
            Name = Program.RM.GetString("SystemActivityName");

            // Setup the control panel settings
            this.ControlPanelSettings.ResolveAfterLoad();
        }

		#region state management
		public override ElementType ElementType
		{
			get { return ElementType.SystemActivity; }
		}

		public override string ValidityReason
		{
			get
			{
				if (!base.Valid)
				{
					return base.ValidityReason;
				}

				if (ControlPanelSettingsNotValid)
				{
					return Program.RM.GetString("Warning_SystemActivity_ControlPanelSettingsNotValid");
				}

				return "";
			}
		}

		public override bool Valid
		{
			get
			{
				if (!base.Valid)
				{
					return false;
				}

				if (ControlPanelSettingsNotValid)
				{
					return false;
				}

				return true;
			}
		}
		#endregion state management

		#region specific to this subclass
		public ControlPanelSettings ControlPanelSettings
		{
			get { return controlpanelSettings; }
		}
		#endregion specific to this subclass

		#region specific to Page
		public override int PageCount
		{
			// At most one page is ever reported, whatever the list holds.
			get
			{
				if (pages.Count > 0)
					return 1;
				else
					return 0;
			}
		}

		/// <summary>
		/// Adds the specified page.
		/// </summary>
		public override int AddPage(Page page)
		{
			// Exit if null pointer.
			if (page == null)
			{
				return -1;
			}

			// Exit if the system page already exists.
			if (pages.Count == 1)
			{
				return -1;
			}

			// Exit if wrong type.
			if (page.Type != PageType.System)
			{
				return -1;
			}

			// Returns the base result, which is -1 on failure like the other checks.
			return base.AddPage(page);
		}

		/// <summary>
		/// Removes the specified page.
		/// </summary>
		public override int RemovePage(Page page)
		{
			// The system activity cannot remove the system page!
			return -1;
		}

		/// <summary>
		/// Deletes the specified page.
		/// </summary>
		public override int DeletePage(Page page)
		{
			// The system activity cannot delete the system page!
			return -1;
		}
		/// <summary>
		/// Restores the specified page.
		/// </summary>
		public override int RestorePage(Page page)
		{
			return -1;
		}
		#endregion

		#region Virtual Functions
		public override Element CreateCopy(DataManager usedatamanager, Dictionary<Element, Element> substitutiontable)
		{
			// Sanity check...
			if (usedatamanager == null || substitutiontable == null)
				return null;

			// Create a copy of the SystemActivity.
			SystemActivity copy = usedatamanager.CreateBlankSystemActivity();

			// Save in translation table.
			substitutiontable.Add(this, copy);

            copy.ControlPanelSettings.Copy(controlpanelSettings);
            copy.FontName = fontName;
			copy.Name = Name;
			copy.ProntoScriptName = ProntoScriptName;
			copy.ProntoScript = ProntoScript;
            copy.ProntoType = ProntoType;

			copy.StretchBackground = StretchBackground;
			if (backgroundImage != null)
            {
                copy.BackgroundImage = usedatamanager.CreateImageElement(backgroundImage); 
            }

            // Pages made by the blank constructor are disposed and the copy's page list is cleared,
            // since RemovePage always fails for the system activity.
            Collection<Page> allPages = copy.GetPagesIncludingDeleted();
			if (allPages != null)
			{
				for (int index = 0; index < allPages.Count; index++)
				{
					copy.RemovePage(allPages[index]);
					allPages[index].Dispose();
					allPages[index] = null;
				}
			}
			copy.pages.Clear();

			// Copy all pages.
			Page page = null;
			for (int index = 0; index < pages.Count; index++)
			{
				page = pages[index];
				if (page != null && !page.Deleted)
				{
                    // Because of the single-page rule, only the first page that is not deleted can
                    // be added.
                    copy.AddPage(page.CreateCopy(usedatamanager,substitutiontable) as Page);
				}
			}

			// Copy hardkeys.
			HardKey hardKey = null;
			for (int index = 0; index < hardKeys.Count; index++)
			{
				hardKey = hardKeys[index];
				if (hardKey != null && !hardKey.Deleted)
				{
					if (hardKey.ElementType == ElementType.HardKey)
					{
                        copy.AddHardKey(hardKey.CreateCopy(usedatamanager, substitutiontable) as HardKey);
					}
					else
					{
                        copy.AddHardKey(hardKey.CreateCopy(usedatamanager, substitutiontable) as RotaryKey);
					}
				}
			}

			// Copy firmkeys.
			FirmKey firmKey = null;
			for (int index = 0; index < firmKeys.Count; index++)
			{
				firmKey = firmKeys[index];
				if (firmKey != null && !firmKey.Deleted)
				{
                    copy.AddFirmKey(firmKey.CreateCopy(usedatamanager, substitutiontable) as FirmKey);
				}
			}
			// Copy virtual items.
            Collection<ICfInclude> virtualItems = GetIncludes();
			for (int index = 0; index < virtualItems.Count; index++)
			{
				Include virtualItem = virtualItems[index] as Include;
				if (virtualItem != null)
				{
					Include copyVirtualItem = virtualItem.CreateCopy(usedatamanager) as Include;
					copy.AddInclude(copyVirtualItem);
				}
			}
			// Add missing default hardkeys.
			copy.AddDefaultHardKeys();

			// Add Missing Firmkeys.
			copy.AddMissingFirmKeys();

			copy.ActionList = ActionList.CreateCopy(usedatamanager, substitutiontable) as ActionList;

			return copy;
		}

		public override bool IsDragAllowed()
		{
			// Drag from system activity not allowed.
			return false;
		}

		public override bool IsCutAllowed()
		{
			// Cut from system activity not allowed.
			return false;
		}

		public override bool IsCopyAllowed()
		{
			// Copy from system activity not allowed.
			return false;
		}

		/// <summary>
		/// Pasting a page is refused, since the system section holds exactly one page.
		/// </summary>
		public override bool IsPasteAllowed(ClipboardContentType contentType)
		{
			if (!base.IsPasteAllowed(contentType))
			{
				return false;
			}

			// Currently not allowed to paste a page into system activity.
			switch (contentType)
			{
				case ClipboardContentType.Page:
					return false;
				default:
					return true;
			}
		}

		public override bool IsDeleteAllowed()
		{
			// Delete from system activity not allowed.
			return false;
		}

		public override bool IsMoveUpAllowed()
		{
			// Move up in list for system activity not allowed.
			return false;
		}

		public override bool IsMoveDownAllowed()
		{
			// Move down in list for system activity not allowed.
			return false;
		}
		#endregion Virtual Functions
		#region Observer Interfaces
		public void Notify(SystemActivityAttributeChangeEventArgs args)
		{
			isUpdating = true;

            OnSystemActivityAttributeChanged(this, args);
        }
		#endregion Observer Interfaces

		#region Specific to this subclass
		private bool ControlPanelSettingsNotValid
		{
			get
			{
				if (controlpanelSettings.Valid)
				{
					return false;
				}

				return true;
			}
		}

		public override Icon Icon
		{
			get
			{
			    System.Drawing.Bitmap bitmap;
				if (Valid)
				{
					if (IsScaled == false)
					{
						bitmap = Properties.Resources.activitySystem;
					}
					else
					{
						bitmap = Properties.Resources.activitySystemScaled;
					}
				}
				else
				{
					bitmap = Properties.Resources.warningActivitySystem;
				}

				// GetHicon creates an unmanaged handle that the returned Icon does not own; the
				// icon is cloned so it owns its own handle, and the original handle is destroyed.
				IntPtr hIcon = bitmap.GetHicon();
				System.Drawing.Icon icon = (System.Drawing.Icon)Icon.FromHandle(hIcon).Clone();
				DestroyIcon(hIcon);
			    bitmap.Dispose();
			    return icon;
			}
		}
		#endregion Specific to this subclass
		#endregion Controller

        public override bool ConvertToWallPanel(KeyId overlayFirmKey)
        {
            return true;
        }
    }
}
