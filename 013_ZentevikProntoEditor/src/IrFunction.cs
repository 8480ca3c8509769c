using System;
using System.Collections.Generic;
using System.Text;

using Zentevik.Pronto.Editor.CFInterfaces;
using Zentevik.Pronto.Editor.DbInterfaces;
using Zentevik.Pronto.Common;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// An infrared command function whose code is kept as a parsed BasicIrCode, or as the raw
	/// trimmed text once the code is protected, together with a validity state that is pushed to
	/// the parent when it changes.
	/// </summary>
	public class IrFunction : Function,
							  ICfIrFunction,
							  IDbIrFunction
	{
		private BasicIrCode irCode;
		private bool        protectedCode;
		private string      protectedCodeData;
		private IrDuration  duration;

        #region IFunction State Flags

        [Flags]
        public enum IrFunctionStateFlags : short
        {
            None = 0x0000,
            IrCodeNotValid = 0x0001,
            IrCodeNotValidForTSU9300 = 0x0002,
        }

        #endregion

        /// <summary>
        /// stores the current state of the IR Code w.r.t its validity
        /// </summary>
        private IrFunctionStateFlags irfunctionstate;

        /// <summary>
        /// true if the ir code is valid for tsu9300
        /// </summary>
        private bool isValidForTSU9300 = true;

		/// <summary>
		/// The duration is set straight on the field here, so the 10 floor that the IrDuration
		/// setter applies is skipped and a new function starts at 0.
		/// </summary>
		public IrFunction(DataManager dataManager, uint id) : base(dataManager, id)
		{
			this.irCode = new BasicIrCode();
			
            this.protectedCode = false;
            this.protectedCodeData = "";
			
			duration.Type = IrDurationType.Duration;
			duration.Duration = 0;
		}
		
		/// <summary>
		/// The base dispose and the disposed flag run in finally, so a throw from irCode.Dispose
		/// still marks the element as disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				try
				{
					// Release managed resources
					this.irCode.Dispose();
				}
				finally
				{
					base.Dispose(disposing);
					this.disposed = true;
				}
			}
		}
		
		#region Properties

		public bool ProtectedCode
		{
			get { return this.protectedCode; }
			set { this.protectedCode = value; }
		}
		
		public string IrCode
		{
			get
			{
				// If this is a protected code then return the unchecked content
                if (this.ProtectedCode) return this.protectedCodeData;

                // Returns canonical form of code (the normalised ASCII string). 
				string irCodeAsString = this.irCode.ToString();
				if (string.IsNullOrEmpty(irCodeAsString)) return "";
				return irCodeAsString;
			}
			// Once ProtectedCode is true this setter never clears it, so a later non-protected
			// code still reads back as the stored raw text.
			set
			{
				// Store the new value in raw form
				value = value.Trim();

                // Check if the NEW ir code is valid or not
                bool validity = this.irCode.FromString(value);

                // Keep protected code data same as irCode regardless of validity
                if (this.ProtectedCode) { this.protectedCodeData = value; }

                // A successfully parsed code of the protected format switches the function to
                // protected mode and stores the trimmed text, not the canonical form.
                if (validity && irCode.GetIrCodeType() == IrFormat.Protected)
				{
					// Mark it as a protected code
					this.ProtectedCode = true;
					// Update the data to the new form
					this.protectedCodeData = value;
				}

                // Have our state set to invalid or valid according to the validity of the new iR code
                this.CheckAndSetState();
			}
		}
		
		public IrDuration IrDuration
		{
			get { return this.duration; }
			// A plain duration below 10 is raised to 10, so for example 3 is stored as 10; other
			// duration types keep their value unchanged.
			set
			{
				this.duration = value;
				if (this.duration.Type == IrDurationType.Duration)
				{
					uint minimumSignalDuration = 10;
					if (this.duration.Duration < minimumSignalDuration)
					{
						this.duration.Duration = minimumSignalDuration;
					}
				}
			}		
		}

		public bool ValidForTSU9300
		{
			get { return this.isValidForTSU9300; }
		}
        
        #endregion 

        #region Element Validity Implementation

        public override ElementType ElementType
        {
            get { return Zentevik.Pronto.Editor.ElementType.IrFunction; }
        }
        
        /// <summary>
        /// after the call to validity only reason is valid
        /// </summary>
        public override string ValidityReason
        {
            get
            {
                // A difference in command, duration or repeat takes priority over the IR code
                // reason.
                if (this.CommandDiffers || this.DurationDiffers || this.RepeatDiffers)
                    return base.ValidityReason;

                
                if (this.IrCodeNotValid)
                    return GetValidityReason(); 
                else
                    return "";
            }
        }

        protected string GetValidityReason()
        {
            IrFunctionStateFlags state = this.irfunctionstate;
            // The match is on the whole state, so a state holding IrCodeNotValid together with any
            // other flag would give an empty reason.
            switch (state)
            {
                case IrFunctionStateFlags.IrCodeNotValid: return Program.RM.GetString("Warning_Function_IrCodeNotValid");
                default: return "";
            }
        }

        /// <summary>
        /// checks for the validity ,simple union of the validity of various states
        /// </summary>
        public override Boolean Valid   
        {
            get
            {
                if (base.Valid == false)
                    return false;

                // Only a state that equals IrCodeNotValid exactly makes this false; the TSU9300
                // flag alone leaves the function valid.
                return (this.irfunctionstate == IrFunctionStateFlags.IrCodeNotValid) ? false : true; 
            }
        }
        
        #endregion
		
		#region Function

        public override FunctionType Type
		{
			get {return FunctionType.IR; }
		}
		
		public override Element CreateCopy(DataManager usedatamanager)
		{
			return this.CreateCopy(usedatamanager, null);
		}

        
		/// <summary>
		/// Returns null for a null data manager. When a table is given, the pair is added to it,
		/// and Dictionary.Add throws if this element is already a key.
		/// </summary>
		public override Element CreateCopy(DataManager usedatamanager, Dictionary <Element, Element> substitutiontable)
		{
            if (usedatamanager == null)
            {
                return null;
            }
            
			IrFunction func = (IrFunction)usedatamanager.CreateIrFunction();
			func.Name = this.name;
			
			// Copy Ir Data
			func.ProtectedCode = this.protectedCode;
			// A protected code is copied through the setter as raw text, while a parsed code is
			// copied directly so that the canonical form is kept.
			if (this.protectedCode)
			{
				func.IrCode = this.IrCode;
			}
			else
			{
				func.irCode.CopyFrom(this.irCode);
			}
			// This goes through the setter, so the copy's duration is raised to 10 if it is lower.
			func.IrDuration = this.duration;

			if (substitutiontable != null)
			{
				substitutiontable.Add(this, func);
			}
			return func;
		}
        #endregion

        #region Element Validity Implementation

        /// <summary>
        /// sets the state flags and if the flags dont match the previous flags
        /// a state change occured , call propagate state
        /// </summary>
        private void SetState(IrFunctionStateFlags more)
        {
            IrFunctionStateFlags tempfunctionState = this.irfunctionstate;
            
            unchecked 
            {
                // SetState ORs the given flags in, and ResetState below clears them; either one
                // raises a ValidityChange only when the value actually changes.
                tempfunctionState = (IrFunctionStateFlags)((short)tempfunctionState | (short)more);
            }

            if (this.irfunctionstate != tempfunctionState)
            {
                this.irfunctionstate = tempfunctionState;
                PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.ValidityChange, this));
            }
        }
        
        /// <summary>
        /// resets the state flags and if the old flags and new flags dont match the 
        /// call propagate state eventually states spread to the parent
        /// </summary>
        private void ResetState(IrFunctionStateFlags less)
        {
            IrFunctionStateFlags tempfunctionState = this.irfunctionstate;
            
            unchecked
            {
                tempfunctionState = (IrFunctionStateFlags)((short)tempfunctionState & ~(short)less);
            }

            if (this.irfunctionstate != tempfunctionState)
            {
                this.irfunctionstate = tempfunctionState;

                PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.ValidityChange, this));
            }
        }

        /// <summary>
        /// The state is recomputed from scratch, replacing any earlier flags, and the invalid-code
        /// flag takes precedence over the TSU9300 flag.
        /// </summary>
        protected override ElementEventArgs CheckAndSetState()
        {
            ElementEventArgs args = base.CheckAndSetState();
            IrFunctionStateFlags temppageState = IrFunctionStateFlags.None;

            if (irCode == null || irCode.IsValidIr() == false)
            {
                temppageState |= IrFunctionStateFlags.IrCodeNotValid;
            }
            else if (irCode.IsValidIrForTSU9300() == false)
            {
                this.isValidForTSU9300 = false;
                temppageState |= IrFunctionStateFlags.IrCodeNotValidForTSU9300;
            }
            else
            {
                this.isValidForTSU9300 = true;
                temppageState |= IrFunctionStateFlags.None;
            }


            if (this.irfunctionstate != temppageState)
            {
                this.irfunctionstate = temppageState;
                // Our own validity change is merged into the base arguments, so the parent
                // receives a single notification that carries both.
                args.WhatChanged |= ElementEventArgs.ChangeFlags.ValidityChange;
            }

            if (args.WhatChanged != ElementEventArgs.ChangeFlags.NoChange)
                PropagateState(args);

            return args;
        }

        /// <summary>
        /// ir codeisvalid check
        /// </summary>
        protected bool IrCodeNotValid
        {
            get
            {
                if ((this.irfunctionstate & IrFunctionStateFlags.IrCodeNotValid) == IrFunctionStateFlags.IrCodeNotValid) return true;
                return false;
            }
        }
        #endregion

	}

}
