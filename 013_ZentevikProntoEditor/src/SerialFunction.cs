using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Zentevik.Pronto.Common;
using Zentevik.Pronto.Editor.DbInterfaces;

using Zentevik.Pronto.Editor.CFInterfaces;                               //20061005

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// Summary description for SerialFunction.
	/// </summary>
	[Serializable()]

	public class SerialFunction : Function, ICfSerialFunction, IDbSerialFunction
	{
		/// <summary>
		/// The contructor function for serialFunction
		/// </summary>
		/// <param name="dataManager">The parent datamanager instance.</param>
		/// <param name="id">The id of this serialFunction</param>
		public SerialFunction(DataManager dataManager, uint id) : base(dataManager, id)
		{
			// Starts as an empty command, so a new serial function is invalid until a command is
			// set.
			command = "";
			commandType = SerialCommandType.Ascii;
			commandRepeatFlag = false;
			commandRepeatDelay = 0;
		}

		#region state mechanism
		/// <summary>
		/// Enumib of different SerialFunctions's RS state problems. 
        /// () cannot use flags in flags
        /// see[http://www.codeproject.com/csharp/enumgenerics.asp]
        /// see[http://www.codeproject.com/csharp/enumbyname.asp]
		/// </summary>
		[Flags]
		public enum RsFunctionStateFlags : short
		{
            ///<summary>No RS command errors</summary>
            None = 0,
            ///<summary>The RSCommand is invalid</summary>
            RsCodeNotValid = 0x0001,
		}


		/// <summary>
		/// Defaults to None until CheckAndSetState runs, which the Command setter triggers.
		/// </summary>
		RsFunctionStateFlags rsfunctionstate;

		#endregion

		
		#region Attributes

		string command;
		SerialCommandType commandType;
		/// <summary>To Repeat the Command?</summary>
		bool commandRepeatFlag;
		/// <summary>Duration</summary>
		uint commandRepeatDelay;


		/// <summary>
		/// Rs command !
		/// </summary>
		public string Command
		{
			get { return command; }
			set
			{
                // Null is stored as an empty string, so the command is never null after it is set.
                if( string.IsNullOrEmpty( value ) )
                {
					value = "";							
				}
                // redmine[962] Trailing spaces in Serial Function command field, cause strange problrms like no sending.
                value = value.Trim( );
				command = value;

				// Every assignment re-checks validity and may raise a state change up the tree.
				CheckAndSetState();
				return;
			}
		}
		/// <summary>
		/// Read/Write SerialCommandType
		/// </summary>
		public SerialCommandType CommandType
		{
			get { return commandType; }
			set { commandType = value; }
		}

		/// <summary>
		/// Read/Write Command Repeat reference
		/// </summary>
		public bool CommandRepeat
		{
			get { return commandRepeatFlag; }
			set { commandRepeatFlag = value; }
		}

		/// <summary>
		/// Read/Write Command Repeat Delay
		/// </summary>
		public uint CommandRepeatDelay
		{
			get { return commandRepeatDelay; }
			set { commandRepeatDelay = value; }
		}

		#endregion
		/// <summary>
		/// Property that returns the element type of the current element.
		/// </summary>
		public override ElementType ElementType
		{
			get{return ElementType.SerialFunction;}
		}

		public override string ValidityReason
		{
			get
			{
				// Differences reported by the base class take priority over the RS command problem
				// in the reason text.
				if(this.CommandDiffers || this.DurationDiffers || this.RepeatDiffers)
				{
					return base.ValidityReason;
				}
                else if (this.RsCodeNotValid)
				{
                    return GetValidityReason();
				}
				else
				{
					return "";
				}
			}
		}

        protected string GetValidityReason()
		{
            // Compared by equality, not by testing the bit, so this text appears only when
            // RsCodeNotValid is the only flag set.
            RsFunctionStateFlags rsreason = rsfunctionstate;
            //based on the bit combination
            if ((rsreason == RsFunctionStateFlags.RsCodeNotValid))
            {
                return "The RS Command is invalid. Please examine the command details in My Database";
            }
            else
            {
                return "";
            }
		}

		/// <summary>
		/// Property that returns true if the current element is valid
		/// </summary>
		public override bool Valid
		{
			get
			{
				// Valid only when the base is valid and no RS flag is set.
				if(!base.Valid)
					return false;

                else if (this.rsfunctionstate == RsFunctionStateFlags.None)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		///The read-only property Type returns an enum value that reflects the type of the Function.
		/// </summary>
		public override FunctionType Type
		{
			get {return FunctionType.Serial;}
		}
		
		
		/// <summary>
		/// The <code>CreateCopy</code> creates a new SerialFunction with all parameters copied from this instance.
		/// Copies commandstring,type,repeatflag & repeatdelay.
		/// </summary>
		/// <param name="usedatamanager">The datamanager instance</param>
		/// <returns> The SerialFunction Copy</returns>
		public override Element CreateCopy(DataManager usedatamanager)
		{
			// Goes through the two-argument overload with no table, so the copy is not registered
			// anywhere.
			return CreateCopy(usedatamanager,null);
		}


		public override Element CreateCopy(DataManager usedatamanager, Dictionary<Element, Element> substitutiontable)
		{
            if (usedatamanager == null)
                return null;

            SerialFunction serial = usedatamanager.CreateSerialFunction();
            serial.Name = this.name;
            

            // Goes through the setter, so the copy trims its command and checks its own state.
            serial.Command = this.Command;
            serial.CommandType = this.commandType;
            serial.CommandRepeat = this.commandRepeatFlag;
            serial.CommandRepeatDelay = this.commandRepeatDelay;

            // Registered only when a table is given; registering this element twice throws because
            // the key already exists.
            if (substitutiontable != null)
            {
                substitutiontable.Add(this, serial);
            }
            return serial;
		}


		//*************OnUpdateFromState functions*******************
		/// <summary>
		/// The method CheckAndSetState check the validity state of this SerialFunction. 
		/// Marks the RS command invalid when the command is empty.
		/// </summary>
		protected override ElementEventArgs CheckAndSetState()
		{
			ElementEventArgs a;
            //First get the base implementation
			a =base.CheckAndSetState();

			// Only an empty command marks the RS code invalid; the content of the command is not
			// checked here.
			Boolean missingCommand = false;
                        
			RsFunctionStateFlags rsFunctionState = RsFunctionStateFlags.None;

			if(command == null || command == string.Empty)
				missingCommand = true;
			if(missingCommand)
                rsFunctionState |= RsFunctionStateFlags.RsCodeNotValid;

			// The ValidityCheck flag is added only when the RS state actually changes, to avoid
			// needless propagation.
			if(this.rsfunctionstate != rsFunctionState)
			{
                this.rsfunctionstate = rsFunctionState;
				a.WhatChanged |= ElementEventArgs.ChangeFlags.ValidityCheck; 
			}

			//Propagate up in the tree hierarchy:
			if(a.WhatChanged != ElementEventArgs.ChangeFlags.NoChange)
				PropagateState(a);

			return a;
		}
		protected bool RsCodeNotValid
		{
			get
			{
                // Bit test: true whenever the RsCodeNotValid bit is set, whatever other bits are
                // set.
                return (((short)this.rsfunctionstate & (short)RsFunctionStateFlags.RsCodeNotValid) == (short)RsFunctionStateFlags.RsCodeNotValid) ? true : false;
			}
		}
	}
}
