/*
 * Holds the editor's user preferences as a single shared instance that is created lazily through
 * Instance. Most properties read and write a named key in AppConfiguration on every access and
 * cache nothing. Numeric values are clamped when read, and enum values are stored as ints. Setting
 * a property raises no event. Callers that want listeners to react must call Notify with a
 * ChangedPreference value, which raises PreferencesChanged with this instance as sender. TabIndex
 * is kept only in memory and is not written to the configuration.
 */
using System;
using System.Collections.ObjectModel;

using Zentevik.Pronto.Common;

namespace Zentevik.Pronto.Editor
{
	public sealed class UserPreferences
	{
        /// <summary>
        /// Created on the first read of Instance; the private constructor prevents any other
        /// instance.
        /// </summary>
        private static UserPreferences userPreferences;  // Singleton instance.

        /// <summary>
        /// Contains information when a preferences is changed, so other objects can update them themselves
        /// </summary>
        public class PreferencesChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Contains information when a preferences is changed, so other objects can update them themselves
            /// </summary>
            /// <param name="initiator">the object that triggered the event</param>
            /// <param name="changedPreference">the preference that was changed</param>
            public PreferencesChangedEventArgs(object initiator, ChangedPreference changedPreference)
            {
                // Both fields are public and writable, so handlers can see or change what later
                // handlers receive.
                ChangedPreference = changedPreference;
                Initiator = initiator;
            }

            /// <summary>
            /// the preference that was changed
            /// </summary>
            public ChangedPreference ChangedPreference;
            /// <summary>
            /// the object that triggered the event
            /// </summary>
            public object Initiator;
        }

        /// <summary>
        /// Notifies the object that a preference has been changed
        /// </summary>
        public event EventHandler<PreferencesChangedEventArgs> PreferencesChanged;

        /// <summary>
        /// Trigger the PreferencesChanged event
        /// </summary>
        public void OnPreferencesChanged(object sender, PreferencesChangedEventArgs e)
        {
            // With no subscribers the event is null, so the check avoids a NullReferenceException.
            // Handlers run synchronously in subscription order before this returns.
            if (this.PreferencesChanged != null)
                this.PreferencesChanged(sender, e);
        }
	
        /// <summary>
        /// Which tab is selected in the configuration options
        /// </summary>
        public int TabIndex
        {
            // Only held in memory for the life of the instance; it starts at 0 and is not saved to
            // the configuration.
            get { return tabIndex; }
            set { tabIndex = value; }
        }
        /// <summary>
        /// Lower bound applied when GridInterval is read. The setter stores values below it
        /// unchanged.
        /// </summary>
        readonly public int MinGridInterval = 2;
        /// <summary>
        /// Bounds applied when BorderMargin is read. The stored value itself is not clamped.
        /// </summary>
        readonly public int MinBorderMargin = 1;
        readonly public int MaxBorderMargin = 100;

        private int tabIndex = 0;

        /// <summary>
        /// Get the one and only instance of this class
        /// </summary>
        public static UserPreferences Instance
        {
			get
			{
				// The check and creation are not locked.
				if (userPreferences == null)
					userPreferences = new UserPreferences();
				return userPreferences;
			}
        }

        private UserPreferences()
        {
        }
    
        /// <summary>
        /// Notifies other objects about a changed preference. <br></br>
        /// Implements the Observer pattern, but instead of a specific interface a string
        /// containing the name of the preference is used so we only need one method in the
        /// sonsumer class.
        /// </summary>
        /// <param name="initiator">The object that changes or toggles the preference.</param>
        /// <param name="changedPreference">the preference that has been changed</param>
        public void Notify(object initiator, ChangedPreference changedPreference)
        {
            // The sender of the event is always this instance; the object that made the change
            // travels separately as Initiator in the args.
            PreferencesChangedEventArgs pea = new PreferencesChangedEventArgs(initiator, changedPreference);
            OnPreferencesChanged(this, pea);
        }

        #region ============== Preferences ==================

        public bool ShowGrid
        {
            get
            {
                bool b;
                // The result is whatever AppConfiguration yields for the key; it is read again on
                // every access.
                AppConfiguration.GetValue("ShowGrid", out b);
                return b;
            }

            set { AppConfiguration.SetValue("ShowGrid", value); }
        }


        public bool DrawGridAboveItem
        {
            get
            {
                bool b;
                AppConfiguration.GetValue("DrawGridAboveItem", out b);
                return b;
            }

            set { AppConfiguration.SetValue("DrawGridAboveItem", value); }
        }
        
        public bool SnapToGrid
        {
            get
            {
                bool b;
                AppConfiguration.GetValue("SnapToGrid", out b);
                return b;
            }

            set { AppConfiguration.SetValue("SnapToGrid", value); }
        }

        public int GridInterval
        {
            get
            {
                int i;
                AppConfiguration.GetValue("GridInterval", out i);

                // Reads below the minimum report the minimum. For example, a stored 1 or 0 reads
                // as 2, while a stored 10 reads as 10.
                if (i < MinGridInterval)
                    return MinGridInterval;
                else
                    return i;
            }

            set { AppConfiguration.SetValue("GridInterval", value); }
        }

        public bool ShowBorder
        {
            get
            {
                bool b;
                AppConfiguration.GetValue("ShowBorder", out b);
                return b;
            }

            set { AppConfiguration.SetValue("ShowBorder", value); }
        }

        public int BorderMargin
        {
            get
            {
                int i;
                AppConfiguration.GetValue("BorderMargin", out i);

                // Reads are clamped to 1..100. For example, a stored 0 reads as 1, 250 reads as
                // 100, and 40 reads as 40.
                if (i < MinBorderMargin)
                    return MinBorderMargin;
                else if (i > MaxBorderMargin)
                    return MaxBorderMargin;
                else
                    return i;
            }

            set { AppConfiguration.SetValue("BorderMargin", value); }
        }

        public Collection<ProntoType> GetSupportedProntoTypes()
        {
            string strprontotypes;
            AppConfiguration.GetValue("AvailableProntoTypes", out strprontotypes);

            Collection<ProntoType> myProntoTypes = new Collection<ProntoType>();
            try
            {
                // The setting is a space-separated list. Consecutive spaces produce empty tokens,
                // which are also passed to the converter.
                string[] strArray = strprontotypes.Split(new char[] { ' ' });

                foreach (string s in strArray)
                {
                    // Each token is converted in order. If a conversion throws
                    // ArgumentOutOfRangeException, the loop stops and only the types converted
                    // before it are returned.
                    myProntoTypes.Add(Project.GetProntoTypeFromString(s));
                }
            }
            catch (ArgumentOutOfRangeException)
            { }

            return myProntoTypes;
        }

        public OpenFileDialogMode OpenFileDialog
        {
            get
            {
                int i;
                AppConfiguration.GetValue("OpenFileDialogMode", out i);
                // The stored int is cast without a range check, so a value other than 0 or 1 gives
                // an enum value with no named member.
                return (OpenFileDialogMode)i;
            }

            set { AppConfiguration.SetValue("OpenFileDialogMode", (int)value); }
        }

        /// <summary>
        /// Get or set the viewing mode (landscape or portrait)
        /// </summary>
        public PageViewMode ViewMode
        {
            get
            {
                int i;
                AppConfiguration.GetValue("ViewMode", out i);
                // Stored as the int value of PageViewMode: 0 is Landscape and 1 is Portrait.
                return (PageViewMode)i;
            }

            set { AppConfiguration.SetValue("ViewMode", (int)value); }
        }

        /// <summary>
        /// Each ShowAction flag below is stored under its own key and read independently, so any
        /// combination of action icons can be on.
        /// </summary>
        public bool ShowActionIcons
        {
            get
            {
                bool b;
                AppConfiguration.GetValue("ShowActionIcons", out b);
                return b;
            }

            set { AppConfiguration.SetValue("ShowActionIcons", value); }
        }

        public bool ShowActionJumpIcon
        {
            get
            {
                bool b;
                AppConfiguration.GetValue("ShowActionJumpIcon", out b);
                return b;
            }

            set { AppConfiguration.SetValue("ShowActionJumpIcon", value); }
        }

        public bool ShowActionMacroIcon
        {
            get
            {
                bool b;
                AppConfiguration.GetValue("ShowActionMacroIcon", out b);
                return b;
            }

            set { AppConfiguration.SetValue("ShowActionMacroIcon", value); }
        }

        public bool ShowActionEmptyIcon
        {
            get
            {
                bool b;
                AppConfiguration.GetValue("ShowActionEmptyIcon", out b);
                return b;
            }

            set { AppConfiguration.SetValue("ShowActionEmptyIcon", value); }
        }

        public bool ShowActionProntoIcon
        {
            get
            {
                bool b;
                AppConfiguration.GetValue("ShowActionProntoIcon", out b);
                return b;
            }

            set { AppConfiguration.SetValue("ShowActionProntoIcon", value); }
        }

        public bool ShowActionExtenderIcon
        {
            get
            {
                bool b;
                AppConfiguration.GetValue("ShowActionExtenderIcon", out b);
                return b;
            }

            set { AppConfiguration.SetValue("ShowActionExtenderIcon", value); }
        }

        
        public bool ShowActionFunctionIcon
        {
            get
            {
                bool b;
                AppConfiguration.GetValue("ShowActionFunctionIcon", out b);
                return b;
            }

            set { AppConfiguration.SetValue("ShowActionFunctionIcon", value); }
        }
        public bool ShowActionChannelIcon
        {
            get
            {
                bool b;
                AppConfiguration.GetValue("ShowActionChannelIcon", out b);
                return b;
            }

            set { AppConfiguration.SetValue("ShowActionChannelIcon", value); }
        }
        public bool ShowActionWarningIcon
        {
            get
            {
                bool b;
                AppConfiguration.GetValue("ShowActionWarningIcon", out b);
                return b;
            }

            set { AppConfiguration.SetValue("ShowActionWarningIcon", value); }
        }

        public bool ShowRulers
        {
            get
            {
                bool b;
                AppConfiguration.GetValue("ShowRulers", out b);
                return b;
            }

            set { AppConfiguration.SetValue("ShowRulers", value); }
        }

        public bool ShowGuides
        {
            get
            {
                bool b;
                AppConfiguration.GetValue("ShowGuides", out b);
                return b;
            }

            set { AppConfiguration.SetValue("ShowGuides", value); }
        }
        
        
        /// <summary>
        /// Get or set the file name of the Quick Start Wizard 
        /// </summary>
        public string QuickStartWizardFile
        {
            get
            {
                string s;
                AppConfiguration.GetValue("QuickStartWizardFile", out s);
                // Returned as stored; no path check or existence check is made.
                return s;
            }

            set { AppConfiguration.SetValue("QuickStartWizardFile", value); }
        }

        /// <summary>
        /// Get or set whether date stamp should be added in Quick Start Wizard 
        /// </summary>
        public bool QSWAddDateStamp
        {
            get
            {
                bool b;
                AppConfiguration.GetValue("QSWAddDateStamp", out b);
                return b;
            }

            set { AppConfiguration.SetValue("QSWAddDateStamp", value); }
        }

        public bool ResizeGalleryToPage
        {
            get
            {
                bool b;
                AppConfiguration.GetValue("ResizeGalleryToPage", out b);
                return b;
            }

            set { AppConfiguration.SetValue("ResizeGalleryToPage", value); }
        }

        /// <summary>
        /// Determine whether to use a standard open and save dialog or use the open and save method of the Content Manager
        /// </summary>
        public bool ShowAdvancedFileDialog
        {
            get
            {
                bool b;
                // Stored under its own key, separate from the OpenFileDialogMode value kept by the
                // OpenFileDialog property.
                AppConfiguration.GetValue("ShowAdvancedFileDialog", out b);
                return b;
            }

            set { AppConfiguration.SetValue("ShowAdvancedFileDialog", value); }
        }

        public string ProntoProjectsPath
        {
            get
            {
                string s;
                // This key contains spaces, unlike the other keys, and must match exactly.
                Common.AppConfiguration.GetValue("Pronto Projects Path", out s);
                return s;
            }

            set { Common.AppConfiguration.SetValue("Pronto Projects Path", value); }
        }

        public ApplicationViewModeEnum ApplicationViewMode
        {
            get
            {
                int i;
                AppConfiguration.GetValue("ApplicationViewMode", out i);
                // Cast from the stored int without a range check: 0 is Standard and 1 is Advanced.
                return (ApplicationViewModeEnum)i;
            }

            set { AppConfiguration.SetValue("ApplicationViewMode", (int)value); }
        }
        #endregion

        /// <summary>
        /// These numbers are what is persisted, so renumbering them changes the meaning of settings
        /// already saved.
        /// </summary>
        public enum PageViewMode
        {
            Landscape = 0,
            Portrait = 1
        }

        /// <summary>
        /// Passed to Notify to tell listeners which group of settings changed; the values are not
        /// tied to any one property setter.
        /// </summary>
        public enum ChangedPreference
		{
			Grid = 0,
			Border = 1,
			ActionIcons = 2,
			RulersAndGuides = 3,
			Warnings = 4,
			ProntoType = 5,
			ViewMode = 6,
			DefaultFont = 7,
			DefaultTextSize = 8,
            QuickStartWizardFile = 9,
            OpenFileDialog = 10,
            ApplicationViewMode  = 11
		}

        /// <summary>
        /// Stored as an int under the "OpenFileDialogMode" key, so the numeric values must stay
        /// stable.
        /// </summary>
        public enum OpenFileDialogMode
        {
            ClassicFileDialog = 0,
            AdvancedFileDialog = 1
        }

        public enum ApplicationViewModeEnum
        { Standard = 0, Advanced = 1 }

    }
}
