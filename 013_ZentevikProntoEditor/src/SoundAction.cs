using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;

using Zentevik.Pronto.Common;

using Zentevik.Pronto.Editor.CFInterfaces;                           //20061005

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// Summary description for SoundAction.
	/// </summary>
	[Serializable()]
	public class SoundAction : Action, ICfSoundAction
	{
        #region Notify functions. Non-virtual

        /// <summary>
        /// Notify - which in this case jsut triggers a refresh of the display.
        /// </summary>
        /// <param name="args">any</param>
        public virtual void Notify(SoundActionAttributeChangeEventArgs args)
        {
            Actionstate = true;
            OnSoundActionChanged(this, args);
        }

        #endregion      

		#region Attributes
		
		/// <summary>
		/// Adds n additional "Elementproblems" to the "existing" elementproblems reson(nostate)  for the sound action. 
		/// </summary>
		/// <param name="more">reason </param>
		void SetState(SoundStateFlags more)
		{
			// Adds flags to the state and propagates only when the state actually changes.
			SoundStateFlags reason = soundstate; // get reson 

            reason |= more; // add the new problem 

			// and OR it with the "old" state.
			if (this.soundstate != reason) // all OK then break out
			{
				this.soundstate = reason; // Set state to new 
                this.PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.ValidityCheck, this));
			}
			return;

		}

		/// <summary>
		/// Removes n "Elementproblems" from the "existing" elementproblems reson(nostate)  for the sound action. 
		/// </summary>
		/// <param name="less">reason </param>
		void ResetState(SoundStateFlags less)
		{
			SoundStateFlags reason = soundstate; // get reson 

            // Clears the given bits; propagates only on a change.
            reason &= (reason & ~less); // remove the reson

			// and Remove the "old" state.
			if (this.soundstate != reason) // all OK then break out
			{
				this.soundstate = reason; // Set state to new 
                this.PropagateState(new ElementEventArgs(ElementEventArgs.ChangeFlags.ValidityCheck, this));
			}
			return;
		}

		//****Internal State Management for the SoundAction

		/// <summary>
		/// Datamembers that contains the SoundStateFlags value of this sound action 
		/// </summary>
		SoundStateFlags soundstate = SoundStateFlags.FileNotValid;
		
		/// <summary>
		/// Enumib of different sound action state problems. 
		/// Note 1: since the element is "serializable" this enum must be but in front
		/// of the element in the file.
		/// Note 2:
        /// cannot use flags in flags see[http://www.codeproject.com/csharp/enumgenerics.asp],[http://www.codeproject.com/csharp/enumbyname.asp].
		/// </summary>
		[Flags]
		protected enum SoundStateFlags : short
		{
            ///<summary>No sound action problems</summary>
            None = 0,
            ///<summary>the file name is invalid</summary>
            FileNotValid = 0x0001,
		}

		///<summary> 
		/// Returns the warning text for a sound action problem. 
		/// </summary> 
		protected string GetValidityReason(SoundStateFlags reason)
		{
			// Only a single flag value maps to a text; combined flags give an empty string.
			switch(reason)
			{
				case SoundStateFlags.FileNotValid:
					return Program.RM.GetString("Warning_Sound_FileNotValid");

				default:
					return "";
			}
		}


		/// <summary>
		/// Property that returns the element type of the current element.
		/// </summary>
		public override ElementType ElementType
		{
			get{return ElementType.SoundAction;}
		}

		public override string ValidityReason
		{
			get
			{
				// Base problems take priority over the file problem in the reason text.
				if (!base.Valid)
				{
					return base.ValidityReason;
				}
				else
				{   
					if (this.FileNotValid)
					{
						return GetValidityReason(SoundStateFlags.FileNotValid);
					}
					else
					{
						return "";
					}
				}
			}
		}

        /// <summary>
        /// Property that returns valid if the SoundAction is Valid
        /// </summary>
        public override bool Valid
        {
            get
            {
                if (!base.Valid)
                    return false;

                else if (this.soundstate == SoundStateFlags.None)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        #endregion 
	/// <summary>
	/// Added to the file name only when a sounds folder is configured.
	/// </summary>
	const string fileExtension= ".wav";

		/// <summary>
		/// The constructor function for Sound action.
		/// </summary>
		/// <param name="dataManager">The parent datamanager instance.</param>
		/// <param name="id">The id of this soundAction.</param>
		public SoundAction (DataManager dataManager, uint id) : base (dataManager,id) 
		{		
           
			// Initialised so the case-insensitive comparison in the setter never meets a null
			// field.
			fileName = "";
		}

		#region Eventhandling related

		/// <summary>
		/// Raised when an attribute of the sound action changes.
		/// </summary>
		public event EventHandler<SoundActionAttributeChangeEventArgs> SoundActionChanged;

		protected virtual void OnSoundActionChanged(object sender, SoundActionAttributeChangeEventArgs e)
		{
			if (this.Actionstate && SoundActionChanged != null)
			{
                
                SoundActionChanged(sender, e); 
			}
		}

		#endregion Eventhandling related

		#region Attributes & relations
		string fileName;

		public string FileName 
		{ 
			get{ return this.fileName;}
			set
			{
				// The comparison ignores case, so a change only in letter case is not stored. A
				// null value throws here.
				if (this.fileName.ToLower().Equals(value.ToLower()))
				{
					// nothing to change:
					return;
				}
				this.fileName = value;
                // Validity is re-checked against the disk on every real change.
                if (File.Exists(this.FileNameWithPath)) 
                { 
                    this.ResetState(SoundStateFlags.FileNotValid); 
                } 
                else 
                {
                    SetState(SoundStateFlags.FileNotValid);
                }

				SoundActionAttributeChangeEventArgs args = new SoundActionAttributeChangeEventArgs(SoundActionAttributeChangeEventArgs.ChangeFlags.FileName);
				this.OnSoundActionChanged(this,args);
			}
		}

        public string FileNameWithPath
        {
            get
            {
                string path = null;
                // Without a configured folder the bare name is checked, with no extension added.
                // Example: folder C:\s and name beep give C:\s\beep.wav.
                Zentevik.Pronto.Common.AppConfiguration.GetValue("SoundsFolder Path", out path);
                if (string.IsNullOrEmpty(path))
                {
                    return this.fileName;
                }
                path += Path.DirectorySeparatorChar;
                path += this.fileName;
                path += fileExtension;
                return path;
            }
        }
		#endregion

		/// <summary>
		/// The <code>CreateCopy</code> method creates a new instance
		/// </summary>
        public override Element CreateCopy(DataManager usedatamanager)
		{
            if (usedatamanager == null)
                return null;

            SoundAction soundActionCopy = usedatamanager.CreateSoundAction();
            // Goes through the setter, so the copy checks its file on disk and sets its own state.
            soundActionCopy.FileName = this.fileName;
            return soundActionCopy;
		}


        /// <summary>
        /// The <code>CreateCopy</code> method creates a new instance
        /// </summary>
        public override Element CreateCopy(DataManager usedatamanager, Dictionary<Element, Element> substitutiontable)
        {
            // A sound action has no links, so the table is not used.
            return this.CreateCopy(usedatamanager);
        }

		/// <summary>
		/// The <code>SubstituteLinks</code> method substitutes all external links to links inside this part of the data tree.
		/// </summary>
		/// <param name="substitutiontable">A Hashtable obejct containing the substituion table</param>
		public override void SubstituteLinks(Dictionary<Element, Element> substitutiontable)
		{
			// nothing to substitute
		}

		/// <summary>
		/// The <code>ClearExternalLinks</code> method simply cleans the old external link references.
		/// </summary>
		public override void ClearExternalLinks()
		{
		}

		/// <summary>
		/// Property of Type - used to determine types without using a cast
		/// </summary>
		public override ActionType Type
		{
			get
			{
				return ActionType.Sound;
			}
		}

		// Sound¸s are not managed on the function and action level.
                
		#region ONUpdateFromState functions	

		/// <summary>
		/// The method CheckAndSetState. 
		/// Checks if the fileName returns true when calling File.Exist "method". 
        /// if not true SetState(SoundStateFlags.FileNotValid) 
        /// else
        /// ResetState(SoundStateFlags.FileNotValid);
        /// also checking for valid name. Since a name is always valid  no   code is
		/// </summary>
		
		protected override ElementEventArgs CheckAndSetState()
		{
            ElementEventArgs args;

            //First get the base implementation
            args =base.CheckAndSetState();

            // Recomputed from scratch, so a file that has appeared since the last check clears the
            // flag.
            SoundStateFlags SoundState = SoundStateFlags.None;

			//Set SoundState.FileName		
			if (!File.Exists(this.FileNameWithPath))
			{
				SoundState |= SoundStateFlags.FileNotValid;
			}


			if(this.soundstate != SoundState)
			{
				this.soundstate = SoundState;
                args.WhatChanged |= ElementEventArgs.ChangeFlags.ValidityCheck;
			}
		
			//Propagate up in the tree hierarchy:
			if(args.WhatChanged != ElementEventArgs.ChangeFlags.NoChange)
				PropagateState(args);
            return args;
		}

		/// <summary>
		/// Call the parents UpdateFromState method and then trigger/call the OnElementState event.
		/// </summary>
		protected override void PropagateState(ElementEventArgs e)
		{
			if(this.parent != null)
			{             
                parent.ChildStateChanged(e);
			}
			// The parent is told before this element's own event is raised.
			OnElementStateChanged(this, e);
        }

        /// <summary>
        /// Property that returns the FileNotValid boolean from soundstate
        /// </summary>
		private bool FileNotValid
		{
			get
			{
                // Bit test on the stored state.
                return (((short)this.soundstate & (short)SoundStateFlags.FileNotValid) == (short)SoundStateFlags.FileNotValid) ? true : false;
			}
		}

		#endregion

	} // end class soundAction
}
