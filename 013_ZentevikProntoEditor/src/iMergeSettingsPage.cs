/*
 * Keeps a tab page's host-name, IP-address and output-zone controls in step with one
 * IMergeServerActivity and turns user edits into commands submitted through the active project's
 * CommandManager. RefreshPage binds the page to an activity, looks up and wires the child controls
 * on first use, and subscribes to the activity's attribute-changed event so changes made elsewhere
 * are written back into the controls. Edits are submitted when a box loses focus, when the radio
 * selection or output zone changes, or through CommitUnsavedWork before an undo. The submit flag
 * is cleared while the page writes to its own controls, so those writes are not sent back as new
 * commands.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Zentevik.Pronto.Editor;
using Microsoft.Win32;
using Zentevik.Pronto.Controls;
namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// Settings page for an iMerge server activity.
	/// </summary>
	public class iMergeSettingsPage : TabPage
	{
		/// <summary>
		/// Taken from the active project each time RefreshPage binds an activity; every command and
		/// every undo or redo goes through it.
		/// </summary>
		private CommandManager commandManager;
		/// <summary>
		/// Activity currently shown; while null, CommitUnsavedWork and the submit methods return
		/// without doing anything.
		/// </summary>
		private IMergeServerActivity curIMergeServer;
		/// <summary>
		/// Set once the child controls have been looked up and wired, so handlers are attached only
		/// once however often the page is refreshed.
		/// </summary>
		private bool initializeControls;
		private RadioButton iMergeHostNameRadioButton;
		private RadioButton iMergeIPAddressRadioButton;
		private TextBoxControl iMergeHostNameTextBox;
		private IPTextBoxControl iMergeIPBox;
		private ComboBox iMergeOutputzoneComboBox;
		/// <summary>
		/// While false, the control change handlers still adjust enabled state and text but submit
		/// no command.
		/// </summary>
		private bool submit = true;

		public void RefreshPage( Activity activity )
		{
			// Refreshing with the same activity changes nothing; passing a non-iMerge activity
			// while none is bound also returns here, because both sides are null.
			if( curIMergeServer == activity as IMergeServerActivity ) return;
			// Detach from the previous activity before replacing it, or its changes would keep
			// updating this page.
			UnSubscribeToPrevElementEvents();

			this.submit = true;
			this.curIMergeServer = activity as IMergeServerActivity; 
			if( this.curIMergeServer == null ) { this.submit = false; return; }
			SubscribeToIMergeSettingsEvents();

			CheckAndInitializeControls();
			commandManager = SolutionManager.Instance.ActiveProject.CommandManager;

			// Setting the radio buttons and text below fires their change handlers; with submit
			// false those handlers only adjust enabled state instead of sending the loaded values
			// back as commands.
			this.submit = false;

			if( curIMergeServer.NetworkAddress.Type == NetworkAddressType.HostName )
			{
				this.iMergeHostNameRadioButton.Checked = true;
				this.iMergeHostNameTextBox.Enabled = true;

				this.iMergeHostNameTextBox.Text = curIMergeServer.NetworkAddress.HostName;
			}
			else
			{
				this.iMergeIPAddressRadioButton.Checked = true;
				this.iMergeIPBox.Enabled = true;

				this.iMergeIPBox.Text = curIMergeServer.NetworkAddress.IpAddress;
			}

			// The zone is shown as decimal text, for example 3 becomes "3", which the combo box
			// handler later parses back with uint.Parse.
			this.iMergeOutputzoneComboBox.Text = curIMergeServer.OutputZone.ToString();

			this.submit = true;
		}

		public void CommitUnsavedWork()
		{
			if( this.curIMergeServer == null ) return;

			// Only the control holding focus can have text not yet submitted, because the others
			// submit on Leave; ContainsFocus also counts focus held by the IP box's child
			// controls.
			if( this.iMergeHostNameTextBox.Focused )
			{
				if( this.iMergeHostNameTextBox.Text != this.curIMergeServer.NetworkAddress.HostName ) SubmitHostNameChangedCommand();
			}
			else if( this.iMergeIPBox.ContainsFocus )
			{
				if( this.iMergeIPBox.Text != this.curIMergeServer.NetworkAddress.HostName ) SubmitIPAddressChangedCommand();
			}
		}

		#region Event Handlers
		/// <summary>
		/// Event handler for Undo and Redo events coming from child controls.
		/// Controls which are registered for "HandleUndoRedo" event in "CheckAndInitializeControls" method
		/// will trigger this function.
		/// </summary>
		public void HandleUndoRedo( object sender, UndoRedoEventArgs e )
		{
			if( e.curOperation.Equals("Undo") )
			{
				// Pending text is submitted first, so the typed value is recorded as a command
				// before Undo runs.
				CommitUnsavedWork();
				if( commandManager.CanUndo ) commandManager.Undo();
			}
			else if( e.curOperation.Equals("Redo") )
			{
				if( commandManager.CanRedo ) commandManager.Redo();
			}
		}

		/// <summary>
		/// Reset the page controls.
		/// </summary>
		public void Reset()
		{
			// Unlike RefreshPage, this leaves the control values as they are and clears only the
			// binding and the submit flag.
			UnSubscribeToPrevElementEvents();
			this.curIMergeServer = null;
			this.submit = false;
		}

		#endregion

		#region Private Methods
		/// <summary>
		/// Attach Event Handler to listen to iMergeActivity changed event
		/// </summary>
		private void SubscribeToIMergeSettingsEvents()
		{
			if( curIMergeServer == null ) return;
			curIMergeServer.IMergeActivityAttributeChanged += new EventHandler<IMergeActivityAttributeChangeEventArgs>(imerge_imergeServerSettingsChanged);
		}


		/// <summary>
		/// Detach Event Handler from iMergeActivity changed event
		/// </summary>
		private void UnSubscribeToPrevElementEvents()
		{
			if( curIMergeServer == null ) return;
			// Removing a freshly created delegate works because delegates with the same target and
			// method compare equal.
			curIMergeServer.IMergeActivityAttributeChanged -= new EventHandler<IMergeActivityAttributeChangeEventArgs>(imerge_imergeServerSettingsChanged);
		}

		#region iMerge Setting Event
		private void imerge_imergeServerSettingsChanged(object sender, IMergeActivityAttributeChangeEventArgs e)
		{
			// Changes that this page submitted itself are skipped, since its controls already hold
			// those values.
			if( e.Initiator == this ) return;

			IMergeServerActivity imergeServer = sender as IMergeServerActivity;

			// The radio and text updates below raise this page's change handlers; submit false
			// keeps those handlers from issuing commands.
			this.submit = false;

			if( e.NetworkAddressChanged )
			{
				if( imergeServer.NetworkAddress.Type == NetworkAddressType.HostName )
				{
					this.iMergeHostNameRadioButton.Checked = true;
					this.iMergeHostNameTextBox.Text = imergeServer.NetworkAddress.HostName;
				}
				else
				{
					this.iMergeIPAddressRadioButton.Checked = true;
					this.iMergeIPBox.Text = imergeServer.NetworkAddress.IpAddress;
				}
			}

			if( e.OutputZoneChanged )
			{
				this.iMergeOutputzoneComboBox.Text = imergeServer.OutputZone.ToString();
			}

			this.submit = true;
		}
		#endregion
		/// <summary>
		/// Initializes the controls.
		/// </summary>
		private void CheckAndInitializeControls()
		{
			if( !initializeControls )
			{
				initializeControls = true;

				// initialize controls
				iMergeHostNameRadioButton = (RadioButton)this.Controls["iMergeGroupBox"].Controls["iMergePanel"].Controls["iMergeHostNameRadioButton"];
				iMergeIPAddressRadioButton = (RadioButton)this.Controls["iMergeGroupBox"].Controls["iMergePanel"].Controls["iMergeIPAddressRadioButton"];
				iMergeHostNameTextBox = (TextBoxControl)this.Controls["iMergeGroupBox"].Controls["iMergeHostNameTextBox"];
				iMergeIPBox = (IPTextBoxControl)this.Controls["iMergeGroupBox"].Controls["iMergeIPBox"];
				iMergeOutputzoneComboBox = (ComboBox)this.Controls["iMergeOutputzoneComboBox"];

				// initialize event handlers
				iMergeIPAddressRadioButton.CheckedChanged += new EventHandler(iMergeIPAddressRadioButton_CheckedChanged);
				iMergeHostNameRadioButton.CheckedChanged += new EventHandler(iMergeHostNameRadioButton_CheckedChanged);

				iMergeIPBox.KeyDown += new KeyEventHandler(iMergeIPBox_KeyDown);
				iMergeIPBox.Leave += new EventHandler(iMergeIPBox_Leave);

				iMergeHostNameTextBox.KeyDown += new KeyEventHandler(iMergeHostNameTextBox_KeyDown);
				iMergeHostNameTextBox.Leave += new EventHandler(iMergeHostNameTextBox_Leave);

				iMergeHostNameTextBox.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>(HandleUndoRedo);
				iMergeOutputzoneComboBox.SelectedIndexChanged += new EventHandler(iMergeOutputzoneComboBox_SelectedIndexChanged);

				iMergeIPBox.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>(HandleUndoRedo);
			}
		}

		private void SubmitHostNameChangedCommand()
		{
			if( curIMergeServer == null ) return;

			if( submit )
			{
				NetworkAddress currentAddress = curIMergeServer.NetworkAddress;

				// Text equal to the stored host name submits nothing, so leaving the box without
				// editing adds nothing to the undo history.
				if( currentAddress.HostName == iMergeHostNameTextBox.Text ) return;

				NetworkAddress Address = new NetworkAddress();
				Address.Type = NetworkAddressType.HostName;
				Address.HostName = iMergeHostNameTextBox.Text;

				IMergeActivityNetworkAddressCommand cmd = new IMergeActivityNetworkAddressCommand( curIMergeServer, Address );

				// If the command is rejected, it is disposed and the box goes back to the stored
				// host name.
				if( !commandManager.SubmitCommand( this, cmd ) )
				{
					cmd.Dispose(); cmd = null;
					iMergeHostNameTextBox.Text = curIMergeServer.NetworkAddress.HostName;
				}
			}
		}

		private void SubmitIPAddressChangedCommand()
		{
			if( curIMergeServer == null ) return;

			if( submit )
			{
				NetworkAddress currentAddress = curIMergeServer.NetworkAddress;

				// As with the host name, unchanged text submits no command, and a rejected command
				// restores the stored IP address.
				if( currentAddress.IpAddress == iMergeIPBox.Text ) return;

				NetworkAddress Address = new NetworkAddress();
				Address.Type = NetworkAddressType.IpAddress;
				Address.IpAddress = iMergeIPBox.Text;

				IMergeActivityNetworkAddressCommand cmd = new IMergeActivityNetworkAddressCommand( curIMergeServer, Address );

				if( !commandManager.SubmitCommand( this, cmd ) )
				{
					cmd.Dispose(); cmd = null;
					iMergeIPBox.Text = curIMergeServer.NetworkAddress.IpAddress;
				}
			}
		}

		private void iMergeOutputzoneComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if( submit )
			{
				// The combo text is parsed with uint.Parse, so it must be a decimal number in the
				// uint range; text equal to the stored zone submits nothing.
				uint currentOutputZone = curIMergeServer.OutputZone;
				if( currentOutputZone.ToString() == iMergeOutputzoneComboBox.Text ) return;

				IMergeActivityOutputZoneCommand cmd = new IMergeActivityOutputZoneCommand( curIMergeServer, uint.Parse(iMergeOutputzoneComboBox.Text) );
				if( !commandManager.SubmitCommand( this, cmd ) )
				{
					cmd.Dispose(); cmd = null;
					// Writing the text back raises this handler again, but the text now equals the
					// stored zone, so that call returns early.
					iMergeOutputzoneComboBox.Text = curIMergeServer.OutputZone.ToString();
				}
			}
		}

		private void iMergeIPAddressRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			if(iMergeIPAddressRadioButton.Checked)
			{
				iMergeHostNameTextBox.Enabled = false;
				iMergeIPBox.Enabled = true;
				// Switching to IP clears the host name box, so a later switch back to host name
				// starts from empty text unless a server change refills it.
				iMergeHostNameTextBox.Text = "";

				if(submit)
				{
					//Discard the radiobutton state change...
					//if it's the same as the current value
					if(curIMergeServer != null&& curIMergeServer.NetworkAddress.Type == NetworkAddressType.IpAddress) return;

					// The new address takes whatever the IP box holds at this moment, which may be
					// empty after an earlier switch cleared it.
					NetworkAddress networkAddress = new NetworkAddress();
					networkAddress.Type = NetworkAddressType.IpAddress;
					networkAddress.IpAddress = iMergeIPBox.Text;

					IMergeActivityNetworkAddressCommand networkAddressChangeCommand = new IMergeActivityNetworkAddressCommand( curIMergeServer, networkAddress );
					if( !commandManager.SubmitCommand( this, networkAddressChangeCommand ) )
					{
						networkAddressChangeCommand.Dispose(); networkAddressChangeCommand = null;
						
						// On rejection the button is unchecked; this raises CheckedChanged again,
						// but the Checked test at the top makes that call do nothing.
						iMergeIPAddressRadioButton.Checked = false;
					}					
				}
			}
		}

		private void iMergeHostNameRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			if(iMergeHostNameRadioButton.Checked)
			{
				iMergeHostNameTextBox.Enabled = true;
				iMergeIPBox.Enabled = false;
				// Clearing the IP box here mirrors the IP handler clearing the host name, so only
				// the selected kind of address keeps text.
				iMergeIPBox.Clear();

				if(submit)
				{
					if(curIMergeServer != null&& curIMergeServer.NetworkAddress.Type == NetworkAddressType.HostName) return;

					NetworkAddress networkAddress = new NetworkAddress();
					networkAddress.Type = NetworkAddressType.HostName;
					// The address takes whatever the host name box holds now, possibly empty text
					// after the IP handler cleared it.
					networkAddress.HostName = iMergeHostNameTextBox.Text;

					IMergeActivityNetworkAddressCommand networkAddressChangeCommand = new IMergeActivityNetworkAddressCommand( curIMergeServer, networkAddress );
					if( !commandManager.SubmitCommand( this, networkAddressChangeCommand ) )
					{
						networkAddressChangeCommand.Dispose(); networkAddressChangeCommand = null;
						
						// On rejection the host name button is unchecked, and the re-raised
						// CheckedChanged is ignored by the Checked test above.
						iMergeHostNameRadioButton.Checked = false;
					}
				}
			}
		}

		private void iMergeIPBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Return moves focus to the next control, which raises Leave and so submits the
			// address; nested is true here, while the host name box passes false.
			if(e.KeyData == Keys.Return)
				SelectNextControl(iMergeIPBox,true,true,true,true);
		}

		private void iMergeIPBox_Leave(object sender, EventArgs e)
		{
			// Submission happens only on Leave, not on every keystroke, so each edit becomes one
			// command.
			SubmitIPAddressChangedCommand();
		}

		private void iMergeHostNameTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Moving focus on Return raises Leave, which submits the host name as one command.
			if(e.KeyData == Keys.Return)
				SelectNextControl(iMergeHostNameTextBox,true,true,true,false);
		}

		private void iMergeHostNameTextBox_Leave(object sender, EventArgs e)
		{
			SubmitHostNameChangedCommand();
		}
		#endregion
	}
}
