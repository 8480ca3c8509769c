using System;

namespace Zentevik.Pronto.Editor {
	
	/// <summary>
	/// Descriptes Function Changed Arguments,
	/// The arguments are flags and can be used to decode what was changed in the changeset.
	///  <remarks>Allows the changeset to be combined by the developer.</remarks>
	/// </summary>
	public class DatabaseFunctionEventArgs : EventArgs {

		/// <summary>
		/// Defines changes to Functions in the Database,
		/// multiple flags can be combined to create a "changeset"
		/// </summary>
		[Flags]
		public enum FunctionChange : short {
			/// <summary>
			/// Just to see what the default is. Should be not used.
			/// </summary>
			NothingChanged		= 0,

			/// <summary>
			/// Name of the Table Entry Changed
			/// </summary>
			NameChanged			= 0x0001,

			/// <summary>
			/// IR Code of Table Entry Changed
			/// </summary>
			CodeChanged			= 0x0002,
            
			/// <summary>
			/// Protected state of Table Entry Changed
			/// </summary>
			ProtectionChanged	= 0x0004,
            
			/// <summary>
			/// Duration of Table Entry Changed
			/// </summary>
			DurationChanged		= 0x0008,
            
			/// <summary>
			/// Serial Type of Table Entry Changed
			/// </summary>
			SerialTypeChanged	= 0x0010,

			/// <summary>
			/// Serial Repeat of Table Entry Changed
			/// </summary>
			SerialRepeatChanged	= 0x0020,

			/// <summary>
			/// Delete State of Table Entry Changed,
			/// this will be a soft delete.
			/// </summary>
			DeleteState			= 0x0040,

			/// <summary>
			/// New Entry into Table Entry Changed
			/// </summary>
			Insert				= 0x0080,
			
            /// <summary>
            /// Every field of an entry changed (NameChanged through SerialRepeatChanged); an
            /// update of a function sends it. Neither DeleteState nor Insert is part of it.
            /// </summary>
            AllNew		        = 0x003F
		}

		/// <summary>
		/// Both ids start at -1 so a value is always present, but every constructor overwrites them
		/// with the caller's ids.
		/// </summary>
		public int ComponentId				= -1;
		public int FunctionId				= -1;

		/// <summary>
		/// Text fields start as empty strings rather than null, so listeners can read them without
		/// a null check when the sender does not fill them.
		/// </summary>
		public string FunctionName			= "";
		public string IrCode				= "";
		public bool IsProtected;
		/// <summary>
		/// A fresh IrDuration is created for every instance so the field is never null on a newly
		/// built argument object.
		/// </summary>
		public IrDuration IrDuration		= new IrDuration();

		public uint RepeatDelay;
		public bool RepeatFlag;
		public SerialCommandType SerialType;
		public string SerialCommand			= "";

		public bool IsDeleted;
		public FunctionChange WhatChanged;

		/// <summary>
		/// Constructor for Changes to Functions,
		/// this is usually ready in the Changes
		/// </summary>
		public DatabaseFunctionEventArgs( int componentId, int functionId, FunctionChange changes) {
			ComponentId		= componentId;
			FunctionId		= functionId;
			// The changeset is stored exactly as passed; with NothingChanged every property below
			// returns false, and the payload fields stay at their defaults unless the sender
			// assigns them after construction.
			WhatChanged		= changes;
		}

		/// <summary>
		/// Constructor for Deletion of a particular Function
		/// </summary>
		public DatabaseFunctionEventArgs( int componentId, int functionId, bool deleted) {
			// The DeleteState flag is set whatever the value of deleted, so listeners must read
			// IsDeleted to tell a deletion from a reversal of one.
			ComponentId		= componentId;
			FunctionId		= functionId;
			IsDeleted		= deleted;
			// Only DeleteState is recorded here; the name, code and other payload fields keep
			// their initial defaults and should not be read as new values.
			WhatChanged		= FunctionChange.DeleteState;
		}

		// these following properties allows the developper
		// to find out what was changed, assumes that the values stored in
		// the instance variables are new.

		public bool NameChanged {
			get {
				// Tests one bit of a combined changeset; for example NameChanged | CodeChanged is
				// 0x0003, and 0x0003 & 0x0001 gives 0x0001, so this returns true while
				// ProtectionChanged returns false.
				return (WhatChanged & FunctionChange.NameChanged) == FunctionChange.NameChanged;
			}
		} // end of NameChanged()

		public bool CodeChanged {
			get {
				return (WhatChanged & FunctionChange.CodeChanged) == FunctionChange.CodeChanged;
			}
		} // end of CodeChanged()

		public bool ProtectionChanged {
			get {
				return (WhatChanged & FunctionChange.ProtectionChanged) == FunctionChange.ProtectionChanged;
			}
		} // end of ProtectionChanged()

		public bool DurationChanged {
			get {
				return (WhatChanged & FunctionChange.DurationChanged) == FunctionChange.DurationChanged;
			}
		} // end of DurationChanged()

		public bool SerialTypeChanged {
			get {
				return (WhatChanged & FunctionChange.SerialTypeChanged) == FunctionChange.SerialTypeChanged;
			}
		} // end of SerialTypeChanged()

		public bool SerialRepeatChanged {
			get {
				return (WhatChanged & FunctionChange.SerialRepeatChanged) == FunctionChange.SerialRepeatChanged;
			}
		} // end of SerialRepeatChanged()

		public bool DeleteState{
			get {
				return (WhatChanged & FunctionChange.DeleteState) == FunctionChange.DeleteState;
			}
		} // end of DeleteState()

		public bool Insert {
			get {
				return (WhatChanged & FunctionChange.Insert) == FunctionChange.Insert;
			}
		} // end of Insert()
	} // end of DatabaseFunctionEventArgs class

	/// <summary>
	/// Descriptes Component Changed Arguments,
	/// The arguments are flags and can be used to decode what was changed in the changeset.
	///  <remarks>Allows the changeset to be combined by the developer.</remarks>
	/// </summary>
	public class DatabaseComponentEventArgs : EventArgs {

		/// <summary>
		/// Defines changes to Components in the Database,
		/// multiple flags can be combined to create a "changeset"
		/// </summary>
		[Flags]
		public enum ComponentChange : short {
			/// <summary>
			/// No Changes Made
			/// </summary>
			NothingChanged      = 0,

				/// <summary>
				/// Device Brand of Table Entry Changed
				/// </summary>
			BrandChanged		= 0x0001,

				/// <summary>
				/// Device Type of Table Entry Changed
				/// </summary>
			DeviceTypeChanged	= 0x0002,

				/// <summary>
				/// Device Model of Table Entry Changed
				/// </summary>
			ModelChanged		= 0x0004,

				/// <summary>
				/// Control Type of Table Entry Changed
				/// </summary>
			ControlTypeChanged	= 0x0008,

				/// <summary>
				/// General Delay of Table Entry Changed
				/// </summary>
			GeneralDelayChanged	= 0x0010,

				/// <summary>
				/// Power On Delay of Table Entry Changed
				/// </summary>
			PowerOnDelayChanged	= 0x0020,

				/// <summary>
				/// COM, IP Settings etc of Table Entry Changed
				/// </summary>
			PortSettingsChanged	= 0x0040,

				/// <summary>
				/// Table Entry Deleted State Changed
				/// </summary>
			DeleteState			= 0x0080,

				/// <summary>
				/// Comment Changed
				/// </summary>
			CommentChanged		= 0x0100,

            /// <summary>
            /// Value used to test of all flags are set
            /// </summary>
			AllNew				= 0xFFF
		}

		// the following variables can contain old values,
		// it is up to the developer to compare the new vs old
		// and find the changing flags.
		public string	Brand		= "";
		/// <summary>
		/// Strings default to empty so unchanged fields read as "" rather than null.
		/// </summary>
		public string	DeviceType	= "";
		public string	Model		= "";

		public DeviceControlType ControlType;

		public uint GeneralDelay;
		public uint PowerOnDelay;

		/// <summary>
		/// Each instance gets its own DevicePortSettings object, so the field is non-null even when
		/// port settings were not part of the change.
		/// </summary>
		public DevicePortSettings PortSettings = new DevicePortSettings();

		public int ComponentId			= -1;

		public bool IsDeleted;
		public string Comments = "";
		public ComponentChange WhatChanged;

		/// <summary>Change caused by changing an item</summary>
		public DatabaseComponentEventArgs(int id, ComponentChange changes ) {
			// The ids and the changeset are the only values set here; the sender fills in the
			// fields that match the flags it passes.
			ComponentId		= id;
			WhatChanged		= changes;
		}

		/// <summary>Change caused by deleting an item</summary>
		public DatabaseComponentEventArgs(int id, bool deleted){
			ComponentId		= id;
			// As in the function case, DeleteState is set whether deleted is true or false;
			// IsDeleted carries the direction of the change.
			WhatChanged		= ComponentChange.DeleteState;
			IsDeleted		= deleted;
		}

		// This is a workaround for an urgent change to add
		// control type type type to a device. U2 now allows the control type to be embedded into the router code and macro markers
		///<summary>Change caused by changing control type</summary>
		public DatabaseComponentEventArgs(int id, DeviceControlType type){
			// Only ControlTypeChanged is set, so Brand, Model, delays and PortSettings keep their
			// defaults and must not be taken as the device's current values.
			ComponentId		= id;
			WhatChanged		= ComponentChange.ControlTypeChanged;
			ControlType		= type;
		}

		// These properties exist to allow the developer to
		// identify what has changed,
		// It assumes that the barring instance variables contain the new value.

		public bool BrandChanged	{
			// Each property masks out a single flag, so any combination of flags can be tested one
			// at a time; for example BrandChanged | ModelChanged is 0x0005, which makes
			// BrandChanged and ModelChanged true and DeviceTypeChanged false.
			get { return (WhatChanged & ComponentChange.BrandChanged) == ComponentChange.BrandChanged; }
		} // end of BrandChanged()

		public bool DeviceTypeChanged {
			get { return (WhatChanged & ComponentChange.DeviceTypeChanged) == ComponentChange.DeviceTypeChanged; }
		} // end of DeviceTypeChanged()

		public bool ModelChanged {
			get { return (WhatChanged & ComponentChange.ModelChanged) == ComponentChange.ModelChanged; }
		} // end of ModelChanged()

		public bool ControlTypeChanged {
			get { return (WhatChanged & ComponentChange.ControlTypeChanged) == ComponentChange.ControlTypeChanged; }
		} // end of ControlTypeChanged()

		public bool GeneralDelayChanged {
			get { return (WhatChanged & ComponentChange.GeneralDelayChanged) == ComponentChange.GeneralDelayChanged; }
		}

		public bool PowerOnDelayChanged {
			get { return (WhatChanged & ComponentChange.PowerOnDelayChanged) == ComponentChange.PowerOnDelayChanged; }
		}

		public bool PortSettingsChanged {
			get { return (WhatChanged & ComponentChange.PortSettingsChanged) == ComponentChange.PortSettingsChanged; }
		}

		public bool DeleteState {
			get { return (WhatChanged & ComponentChange.DeleteState) == ComponentChange.DeleteState; }
		}

		public bool CommentChanged {
			get { return (WhatChanged & ComponentChange.CommentChanged) == ComponentChange.CommentChanged; }
		}

		public bool AllNew {
			get { return (WhatChanged & ComponentChange.AllNew) == ComponentChange.AllNew; }
		}


	} // end of DatabaseComponentEventArgs class

    /// <summary>
    /// for database restore things
    /// </summary>
    public class DatabaseRestoreEventArgs : System.EventArgs
    {

        /// <summary>
		/// Defines changes to Non Editable Components in the Database,
		/// multiple flags can be combined to create a "changeset"
		/// </summary>
		[Flags] 
        public enum DbChanged : short
        {
			/// <summary>
			/// No Changes Made
			/// </summary>
			NothingChanged      = 0,

            /// <summary>
            /// new serviceinfo record added or an existing one changed
            /// </summary>
			Restored		= 0x0001,
        }


        public DbChanged WhatChanged;

        /// <summary>
        /// has new serviceinfo been changed
        /// </summary>
        /// <param name="changed">was the serviceinfo restored</param>
        public DatabaseRestoreEventArgs(DbChanged changed)
        {
            // The value is stored as given; NothingChanged makes Restored return false.
            WhatChanged = changed;
        }


        /// <summary>
        /// was the serviceinfo table restored?
        /// </summary>
        public bool Restored
        {
            get
            {
                // True only when the Restored bit (0x0001) is set in WhatChanged.
                return (WhatChanged & DbChanged.Restored) == DbChanged.Restored;
            }
        }


    }

} // end of Pronto Namespace
