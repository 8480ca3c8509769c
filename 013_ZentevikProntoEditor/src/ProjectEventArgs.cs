namespace Zentevik.Pronto.Editor {
    #region Using Directives

    using System;

    #endregion Using Directives

    /// <summary>
    /// Raised when a project's remote model changes; prontoType holds the model that replaces the
    /// current one.
    /// </summary>
    public class ProjectProntoTypeChangeEventArgs : EventArgs {
        [Flags]
        public enum ChangeFlags : short {
            NoChange = 0x00,
            ProntoType = 0x01,
        }

        /// <summary>
        /// WHich all things have been changed?
        /// </summary>
        public ChangeFlags WhatChanged;

        /// <summary>
        /// Pointer to the object that made the changes, can be null
        /// </summary>
        public object Initiator;

        /// <summary>
        /// The Pronto type which replaces the older (current) one.
        /// </summary>
        public ProntoType prontoType;

        /// <summary>
        /// Can the call out views take up the responsibility to update the view
        /// </summary>
        public bool updateView;

        public ProjectProntoTypeChangeEventArgs(ChangeFlags change, ProntoType type) {
            WhatChanged = change;
            this.prontoType = type;
        }

        public bool ProntoTypeChanged {
            get {
                // Masks out the one bit, so any other flags set alongside ProntoType do not hide
                // the change.
                return (ChangeFlags.ProntoType == (WhatChanged & ChangeFlags.ProntoType));
            }
        }
    }

    /// <summary>
    /// Describes which project attributes changed; any attribute other than Name is reported
    /// through AllNew.
    /// </summary>
    public class ProjectAttributeChangeEventArgs : EventArgs {
        /// <summary>
        /// All possible ways of changes to the Attributes of a Project object.
        /// NOTE: if any other attribute is changed, AllNew flag has to be set.
        /// </summary>
        [Flags]
        public enum ChangeFlags : short {
            NoChange = 0x00,
            Name = 0x01,
            /// <summary>
            /// AllNew sets all eight low bits, so NameChanged is also true for it, since 0xff &amp;
            /// 0x01 = 0x01.
            /// </summary>
            AllNew = 0xff,
        }

        /// <summary>
        /// Which all attributes have been changed?
        /// </summary>
        public ChangeFlags WhatChanged;

        /// <summary>
        /// Pointer to the object that made the changes, can be null
        /// </summary>
        public object Initiator;

        public ProjectAttributeChangeEventArgs(ChangeFlags change) {
            WhatChanged = change;
        }

        public bool NameChanged {
            get {
                return (ChangeFlags.Name == (WhatChanged & ChangeFlags.Name));
            }
        }
    }
}
